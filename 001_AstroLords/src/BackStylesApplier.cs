/*
 * Gives the attached UISprite a preset colour, and for some styles a preset sprite, looked up by
 * CurrStyle in a static table. In play mode Update applies it once; in the editor it reapplies
 * every frame, so inspector changes show at once.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(UISprite))]
public class BackStylesApplier : MonoBehaviour
{
    public enum BackStyle
    {
        NotSet,
        None,
        HeaderBack,
        ContentBack,
        TabBack,
        Hover,
        ActiveTabBack,
        AlertBack
    }

    public BackStyle CurrStyle;

    /// <summary>
    /// Set on the first Update and checked only while playing, so the editor keeps reapplying.
    /// </summary>
    private bool _applied;

    private static readonly Color Orange = new Color(1f, 0.7019608f, 0f, 1f);
    
    class BackStyleClass
    {
        public BackStyleClass(Color backColor, string backSprite)
        {
            BackColor = backColor;
            BackSprite = backSprite;
        }

        public readonly Color BackColor;
        public readonly string BackSprite;
    }

    /// <summary>
    /// Holds every style except NotSet and None, which Update skips before the lookup, so the
    /// indexer never misses.
    /// </summary>
    static readonly Dictionary<BackStyle, BackStyleClass> Styles = new Dictionary<BackStyle, BackStyleClass>
    {
        { BackStyle.HeaderBack, new BackStyleClass(new Color(8f/255f, 42f/255f, 81f/255f, 0.8627451f), string.Empty) },
        { BackStyle.ContentBack, new BackStyleClass(new Color(9f/255f, 63f/255f, 101f/255f, 0.8627451f), string.Empty) },
        { BackStyle.TabBack, new BackStyleClass(new Color(18f/255f, 109f/255f, 157f/255f, 1f), "tab_NOact") },
        { BackStyle.Hover, new BackStyleClass(new Color(0f/255f, 168f/255f, 1f, 0f), "tab_hover") },
        { BackStyle.ActiveTabBack, new BackStyleClass(new Color(0f/255f, 168f/255f, 1f, 1f), "tab_act") },
        { BackStyle.AlertBack, new BackStyleClass(new Color(1f, 1f, 1f, 150f/255f), "red11") }
    };

    void Update()
    {
        if (Application.isPlaying && _applied) return;
        // Set before the checks below, so in play mode a None style or missing sprite still counts
        // as done and is never retried.
        _applied = true;
        
        var sp = GetComponent<UISprite>(); 
        if (CurrStyle == BackStyle.None || CurrStyle == BackStyle.NotSet || sp == null) return;

        var style = Styles[CurrStyle];
        sp.color = style.BackColor;
        // An empty sprite name keeps the widget's current sprite, and only the colour changes.
        if (!string.IsNullOrEmpty(style.BackSprite))
            sp.spriteName = style.BackSprite;
    }
}
