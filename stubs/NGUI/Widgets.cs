// Replaces NGUI (a small stand-in written from its callers): the widgets (UIRect, UIWidget, UILabel, UISprite, UITexture) and UIPanel; nothing is drawn.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;

	public override float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}
}

public abstract class UIBasicSprite : UIWidget
{
}

public class UISprite : UIBasicSprite
{
	public string spriteName;
}

public class UITexture : UIBasicSprite
{
	public Texture mainTexture;
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}

public class UILabel : UIWidget
{
	public string text = "";
	public int fontSize = 16;
}

public class UIPanel : UIRect
{
	float mAlpha = 1f;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public void SetDirty()
	{
	}

	public void SortWidgets()
	{
	}

	public void RebuildAllDrawCalls()
	{
	}
}
