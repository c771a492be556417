using UnityEngine;

public class SliderUI : MonoBehaviour 
{
	public Transform bar;
	
	// value: how full the slider is, 0 to 1
	public void SetValue(float value)
	{
		bar.localScale = new Vector3(value, bar.localScale.y, bar.localScale.z);
	}
}
