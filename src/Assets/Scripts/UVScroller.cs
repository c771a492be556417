using UnityEngine;

public class UVScroller : MonoBehaviour 
{
	public enum ScrollDirection {None, Up, Left, Right}
	public ScrollDirection direction;
	public float scrollSpeed = 0.1f;
	
	// Update is called once per frame
	void Update () 
	{
		float delta = scrollSpeed * Time.smoothDeltaTime;
		switch(direction)
		{
		case ScrollDirection.Up:
			renderer.material.mainTextureOffset += new Vector2(0, delta);
			break;
		case ScrollDirection.Left:
			renderer.material.mainTextureOffset += new Vector2(-delta, 0);
			break;
		case ScrollDirection.Right:
			renderer.material.mainTextureOffset += new Vector2(delta, 0);
			break;
		default:
			break;
		}
	}
}
