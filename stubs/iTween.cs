// Stand-in for iTween: ColorTo and ScaleTo tween linearly over their time, frame by frame, and end exactly on the target.
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour
{
	bool scale;
	Color fromColor, toColor;
	Vector3 fromScale, toScale;
	float time, passed;

	public static void ColorTo(GameObject target, Color color, float time)
	{
		if(target.renderer != null)
		{
			iTween tween = Get(target, false, time);
			tween.fromColor = target.renderer.material.color;
			tween.toColor = color;
		}
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		iTween tween = Get(target, true, time);
		tween.fromScale = target.transform.localScale;
		tween.toScale = scale;
	}

	// A newer tween of the same kind on an object replaces the older
	static iTween Get(GameObject target, bool scale, float time)
	{
		iTween tween = target.components.OfType<iTween>().FirstOrDefault(t => t.scale == scale) ?? target.AddComponent<iTween>();
		tween.scale = scale;
		tween.time = time;
		tween.passed = 0;
		return tween;
	}

	void Update()
	{
		if(passed >= time)
		{
			return;
		}
		passed += Time.deltaTime;
		float k = passed < time ? passed / time : 1;
		if(scale)
		{
			transform.localScale = k < 1 ? fromScale + (toScale - fromScale) * k : toScale;
		}
		else
		{
			renderer.material.color = k < 1 ? Color.Lerp(fromColor, toColor, k) : toColor;
		}
	}
}
