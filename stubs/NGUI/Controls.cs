// Replaces NGUI (a small stand-in written from its callers): buttons, progress bars and sliders, toggles, inputs, scroll views, grids and tables.
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}

public class UIButtonColor : UIWidgetContainer
{
}

public class UIButton : UIButtonColor
{
}

public class UIProgressBar : UIWidgetContainer
{
	public static UIProgressBar current;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	float mValue = 1f;

	// Setting a new value runs onChange with current set to this bar.
	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mValue) return;
			mValue = v;
			UIProgressBar before = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = before;
		}
	}
}

public class UISlider : UIProgressBar
{
}

public class UIToggle : UIWidgetContainer
{
	public bool value;

	void OnClick()
	{
		if (enabled) value = !value;
	}
}

public class UIInput : MonoBehaviour
{
	public UILabel label;
	string mValue = "";

	// The label shows the value; with none given, the first label on or under the input.
	public string value
	{
		get { return mValue; }
		set
		{
			mValue = value ?? "";
			if (!label) label = GetComponentInChildren<UILabel>();
			if (label) label.text = mValue;
		}
	}
}

public class UIScrollView : MonoBehaviour
{
	public void ResetPosition()
	{
	}
}

// Lays its children out in their order, cell by cell along the arrangement, maxPerLine to a line.
public class UIGrid : UIWidgetContainer
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public bool repositionNow;

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	public void Reposition()
	{
		int i = 0;
		foreach (Transform child in transform)
		{
			if (hideInactive && !child.gameObject.activeSelf) continue;
			int line = maxPerLine > 0 ? i / maxPerLine : 0;
			int pos = maxPerLine > 0 ? i % maxPerLine : i;
			bool across = arrangement == Arrangement.Horizontal;
			child.localPosition = new Vector3((across ? pos : line) * cellWidth, -(across ? line : pos) * cellHeight, child.localPosition.z);
			++i;
		}
	}
}

// Lays its children out in their order, each as wide and high as its widget, columns to a row
// (0: one row).
public class UITable : UIWidgetContainer
{
	public int columns;
	public bool hideInactive = true;
	public bool repositionNow;

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	public void Reposition()
	{
		float x = 0f, y = 0f, rowHeight = 0f;
		int column = 0;
		foreach (Transform child in transform)
		{
			if (hideInactive && !child.gameObject.activeSelf) continue;
			UIWidget w = child.GetComponent<UIWidget>();
			child.localPosition = new Vector3(x, -y, child.localPosition.z);
			x += w ? w.width : 0;
			rowHeight = Mathf.Max(rowHeight, w ? w.height : 0);
			if (columns > 0 && ++column >= columns)
			{
				column = 0;
				x = 0f;
				y += rowHeight;
				rowHeight = 0f;
			}
		}
	}
}
