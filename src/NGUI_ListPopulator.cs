/*
 * SetListData takes the template out on first use, deletes the current children, builds the rows
 * and repositions them through a UIGrid or, failing that, a UITable. FillRow handles the keys
 * OnClick and Size on the row itself and reads other values by type: a bool toggles the named
 * child, a string sets its label or sprite, a texture or null sets its UITexture. SetupKeys should
 * follow SetListData to chain key navigation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Builds one row per Hashtable from the row template (the list's first child, kept aside and
// inactive). Rows are named by their index; each key fills the row's child of that name.
public class NGUI_ListPopulator : MonoBehaviour
{
	GameObject rowTemplate;

	public void SetListData(List<Hashtable> rows)
	{
		if (!rowTemplate)
		{
			if (transform.childCount == 0)
			{
				Debug.LogError("NGUI_ListPopulator has no row template: " + gameObject.name);
				return;
			}
			rowTemplate = transform.GetChild(0).gameObject;
			rowTemplate.SetActive(false);
			// Unparenting removes the template from this list's children, so it is neither deleted
			// nor counted as a row.
			rowTemplate.transform.parent = null;
		}

		NGUIManager.DeleteAllChildren(gameObject);

		for (int i = 0; i < rows.Count; ++i)
		{
			GameObject row = NGUITools.AddChild(gameObject, rowTemplate);
			row.name = i.ToString();
			row.SetActive(true);

			foreach (DictionaryEntry entry in rows[i])
			{
				FillRow(row, (string)entry.Key, entry.Value);
			}
		}

		UIGrid grid = GetComponent<UIGrid>();
		if (grid)
		{
			grid.Reposition();
		}
		else
		{
			UITable table = GetComponent<UITable>();
			if (table)
			{
				table.Reposition();
			}
		}
	}

	void FillRow(GameObject row, string key, object value)
	{
		if (key == "OnClick")
		{
			// The value must be a UIEventListener.VoidDelegate, or the cast throws.
			UIEventListener.Get(row).onClick = (UIEventListener.VoidDelegate)value;
			return;
		}

		if (key == "Size")
		{
			UILabel sizeLabel = row.GetComponentInChildren<UILabel>();
			if (sizeLabel)
			{
				sizeLabel.fontSize = (int)value;
			}
			return;
		}

		Transform child = FindChild(row.transform, key);
		if (!child)
		{
			return;
		}

		if (value is bool)
		{
			child.gameObject.SetActive((bool)value);
		}
		else if (value is string)
		{
			UILabel label = child.GetComponent<UILabel>();
			if (label)
			{
				label.text = (string)value;
			}
			else
			{
				// A string key whose child has no UILabel is taken as a sprite name.
				child.GetComponent<UISprite>().spriteName = (string)value;
			}
		}
		else if (value == null || value is Texture)
		{
			UITexture tex = child.GetComponent<UITexture>();
			if (tex)
			{
				tex.mainTexture = (Texture)value;
			}
		}
	}

	/// <summary>
	/// Depth-first search: the first match in child order wins, and grandchildren are searched too.
	/// </summary>
	static Transform FindChild(Transform parent, string childName)
	{
		for (int i = 0; i < parent.childCount; ++i)
		{
			Transform child = parent.GetChild(i);
			if (child.name == childName)
			{
				return child;
			}
			Transform found = FindChild(child, childName);
			if (found)
			{
				return found;
			}
		}
		return null;
	}

	// Links the rows' key navigation up and down; the ends keep the template's links.
	public void SetupKeys()
	{
		int count = transform.childCount;
		// Example with three rows: row 1 links up to row 0 and down to row 2, while row 0 keeps
		// its template's up link.
		for (int i = 0; i < count; ++i)
		{
			UIKeyNavigation nav = transform.GetChild(i).GetComponent<UIKeyNavigation>();
			if (!nav)
			{
				continue;
			}
			if (i > 0)
			{
				nav.onUp = transform.GetChild(i - 1).gameObject;
			}
			if (i < count - 1)
			{
				nav.onDown = transform.GetChild(i + 1).gameObject;
			}
		}
	}
}
