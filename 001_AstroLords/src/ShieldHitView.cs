/*
 * The flash of a hit on a ship's shield: Play shows it in the shield's colour, and it returns
 * itself to the pool after _duration seconds (or at once through Destroy).
 */
using UnityEngine;

public class ShieldHitView : PoolItemByName
{
    [SerializeField]
    private float _duration = 1f;

    private float _remaining;

    public Color PlayedColor { get; private set; }

    public void Play(Color color)
    {
        PlayedColor = color;
        _remaining = _duration;
        foreach (Renderer hitRenderer in GetComponentsInChildren<Renderer>())
        {
            if (hitRenderer.material != null)
            {
                hitRenderer.material.color = color;
            }
        }
    }

    public void Destroy()
    {
        if (!IsInPool)
        {
            Pool.Instance.Push(this);
        }
    }

    private void Update()
    {
        if (IsInPool)
        {
            return;
        }
        _remaining -= Time.deltaTime;
        if (_remaining <= 0f)
        {
            Destroy();
        }
    }
}
