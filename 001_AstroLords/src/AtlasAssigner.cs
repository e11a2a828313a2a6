/*
 * In edit mode, setting trigger makes the next Update point every child sprite, inactive ones
 * included, at the chosen atlas and every child label at the chosen font. Update then clears
 * trigger, so the pass runs once.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AtlasAssigner : MonoBehaviour
{
    [SerializeField]
    private UIAtlas _atlas;

    [SerializeField]
    private UIFont _font;
    
    public bool trigger;
    
    private void Update()
    {
        if (trigger)
        {
            Assign();
            trigger = false;
        }
    }
    
    private void Assign()
    {
        var sprites = transform.GetComponentsInChildren<UISprite>(true);
        foreach(var sprite in sprites)
            sprite.atlas = _atlas;
        
        var labels = transform.GetComponentsInChildren<UILabel>(true);
        foreach(var label in labels)
            label.font = _font;
    }
}
