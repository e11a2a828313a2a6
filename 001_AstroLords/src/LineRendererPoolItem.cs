/*
 * Pooled item that forwards vertex count and positions to the line renderer on its own object.
 */
using UnityEngine;

public class LineRendererPoolItem : TimeoutPoolItemDestructor
{
	private LineRenderer _lineRenderer;

	protected void Awake()
	{
		_lineRenderer = GetComponent<LineRenderer>();
	}
	
	public void SetVertexCount(int count)
	{
		// Unity's bool conversion skips the call when the object has no LineRenderer.
		if (!_lineRenderer)
			return;

		_lineRenderer.SetVertexCount(count);
	}
	
	public void SetPosition(int index, Vector3 position)
	{
		if (!_lineRenderer)
			return;

		_lineRenderer.SetPosition(index, position);
	}
};
