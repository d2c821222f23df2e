using UnityEngine;

/// <summary>
/// A HUD image drawn by the Renderer on its object (a unit quad seen by the HUD camera, one unit
/// a pixel, origin bottom-left). Its screen rect comes from the layout element when one is named.
/// The texture may be a horizontal strip of frames, one shown at a time.
/// </summary>
public class HUDIcon : MonoBehaviour
{
	public Texture2D texture;
	public float alpha = 1.0f;
	
	//layout id giving the rect; empty to set rect directly
	public string element;
	public Rect rect;
	public float scale = 1.0f;
	public float angle = 0.0f;
	public int frames = 1;
	
	private int _frame = 0;
	public int frame
	{
		get
		{
			return _frame;
		}
	}
	
	public void SetFrame(int f)
	{
		_frame = Mathf.Clamp(f, 0, frames - 1);
	}
	
	void LateUpdate()
	{
		UpdatePosition();
	}
	
	public void UpdatePosition()
	{
		if (!string.IsNullOrEmpty(element))
		{
			rect = Master2D.Rectangle(element);
		}
		
		// GUI rects count down from the top of the screen.
		transform.localPosition = new Vector3(rect.center.x, Screen.height - rect.center.y, transform.localPosition.z);
		transform.localScale = new Vector3(rect.width * scale, rect.height * scale, 1.0f);
		transform.localRotation = Quaternion.Euler(0.0f, 0.0f, angle);
		
		Material m = renderer.material;
		m.mainTexture = texture;
		m.mainTextureScale = new Vector2(1.0f / frames, 1.0f);
		m.mainTextureOffset = new Vector2((float)_frame / frames, 0.0f);
		
		Color c = Utils.GetColor(m);
		c.a = alpha;
		Utils.SetColor(m, c);
		
		renderer.enabled = texture != null && alpha > 0.0f;
	}
}
