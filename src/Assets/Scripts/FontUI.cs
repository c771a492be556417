using UnityEngine;

public class FontUI : MonoBehaviour 
{
	public string text;
	
	public void SetText(int number)
	{
		text = number.ToString();
	}
}
