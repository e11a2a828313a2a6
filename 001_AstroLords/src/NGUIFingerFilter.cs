/*
 * FingerGestures touch filter that returns an empty list when there are no touches or NGUI's
 * current camera is on the NGUI layer, and passes the touches through otherwise.
 */
using UnityEngine;

public class NGUIFingerFilter : FingerGestures.ITouchFilter
{
	/// <summary>
	/// One shared list, returned for every filtered call and never filled here.
	/// </summary>
	private FingerGestures.FingerList emptyList = new FingerGestures.FingerList();

	public FingerGestures.IFingerList Apply( FingerGestures.IFingerList touches )
    {
		if(touches.Count == 0 || (UICamera.currentCamera != null && UICamera.currentCamera.gameObject.layer == NGUIUtils.NGUI_LAYER)) 
        {
            Debug.Log("NGUIFingerFilter fired");
			return emptyList;
        }
        else
			return touches;
	}
}
