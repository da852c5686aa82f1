/*
 * Pages the listener screen sideways, but only while it is the topmost screen. A mouse drag feeds
 * its horizontal offset to the listener's draggable component. Releasing past 200 pixels, or
 * tilting the horizontal axis past 0.75, calls BrowseLeft or BrowseRight.
 */
using UnityEngine;

public class HorizontalBrowserInput : MonoBehaviour
{
	float nextInputTime = 0;
	
	IHorizontalDraggable draggable;
	
	public NGUIScreen_Base listener;
	
	private Vector3 startMousePos;
	
	void Start ()
	{
		draggable = listener.GetComponent(typeof(IHorizontalDraggable)) as IHorizontalDraggable;
	}
	
	void Update(){
		if(listener == null || NGUIManager.TopMostScreen() != listener)
		{
			return;
		}
		
		float now = RealTime.time;
		if(Input.GetMouseButtonDown(0))
		{
			startMousePos = Input.mousePosition;
		}
		else if(Input.GetMouseButton(0))
		{
			Vector3 d = Input.mousePosition - startMousePos;
			d.y = 0;
			draggable.UpdateOffset(d);
		}
		else if(Input.GetMouseButtonUp(0))
		{
			Vector3 d = Input.mousePosition - startMousePos;
			draggable.UpdateOffset(Vector3.zero);
			if(d.x < -200)
			{
				listener.BrowseRight();
			}
			else if(d.x > 200)
			{
				listener.BrowseLeft();
			}
		}
		
		float xAxis = RTSInput.GetAxis("Horiz");
		bool isGoingRight = (xAxis > 0.75f);
		bool isGoingLeft = (xAxis < -0.75f);
		if(isGoingRight || isGoingLeft)
		{
			if(nextInputTime < now)
			{
				// Holding the axis repeats a browse every 0.5 s; returning to neutral resets the
				// timer so the next tilt acts at once.
				nextInputTime = now + 0.5f;
				if(isGoingRight)
				{
					listener.BrowseRight();
				}
				if(isGoingLeft)
				{
					listener.BrowseLeft();
				}
			}
		}
		else
		{
			nextInputTime = now;
		}
	}
}
