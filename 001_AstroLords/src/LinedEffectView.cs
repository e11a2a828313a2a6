/*
 * Stretches a pooled effect between two points: line renderers, scaled meshes, tweened lines and
 * objects pinned to either end all follow the segment passed to UpdateView, which also records its
 * length.
 */
using UnityEngine;
using System.Collections.Generic;

public class LinedEffectView : PoolItemWithAftereffect
{
    public float Length { get; private set; }
    public void UpdateView(Vector3 start, Vector3 end)
    {
        _start = start;
        _end = end;

        Length = Vector3.Distance(_start, _end);

        foreach (var line in _linesFromStartToEnd)
        {
            line.SetPosition(0, start);
            line.SetPosition(1, end);
        }

        foreach (var mesh in _meshesFromStartToEnd)
        {
            // Meshes sit at the midpoint, face the end and take the length as z scale, so a mesh
            // one unit long on local z spans the segment. Example: start (0,0,0) and end (0,0,10)
            // give position (0,0,5) and z scale 10.
            mesh.position = (start + end) * 0.5f;
            mesh.LookAt(end, Vector3.forward);
            mesh.localScale = new Vector3(1, 1, Length);
        }

        foreach (var lineTweenr in _lineTweenersFromStartToEnd)
        {
            // Each tweener restarts from the new endpoints on every call.
            lineTweenr.StartTween(start, end);
        }

        // End objects sit at the end and face back toward the start; start objects do the reverse.
        foreach (var objToEnd in _onEnd)
        {
            objToEnd.transform.position = end;
            objToEnd.transform.LookAt(start, Vector3.forward);
        }

        foreach (var objToStart in _onStart)
        {
            objToStart.transform.position = start;
            objToStart.transform.LookAt(end, Vector3.forward);
        }
    }


    [SerializeField]
    private List<LineRenderer> _linesFromStartToEnd;
    [SerializeField]
    private List<Transform> _meshesFromStartToEnd;
    [SerializeField]
    private List<LineRendererTweener> _lineTweenersFromStartToEnd;
    [SerializeField]
    private List<GameObject> _onEnd;
    [SerializeField]
    private List<GameObject> _onStart;

    /// <summary>
    /// Written by UpdateView but not read anywhere else in this class.
    /// </summary>
    private Vector3 _start;
    private Vector3 _end;
}
