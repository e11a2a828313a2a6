/*
 * Colours a weapon effect: the colour, given directly or looked up for a weapon sector, replaces
 * the RGB of a particle system's start colour and/or a named material colour. Each SetColor
 * overload first colours this object, then, when _recursive is set, repeats the same virtual call
 * on child tweeners so overrides in derived tweeners run for them too.
 */
using UnityEngine;
using Object = UnityEngine.Object;
using Action = System.Action;
using AstroLords.Domain;

public class EffectColorTweener : MonoBehaviour
{
    [SerializeField] private bool _tweenStartColor;
    [SerializeField] private bool _tweenShaderColor;
    [SerializeField] private string _tweenShaderColorName;
    [SerializeField] private bool _normalizeColor;
    [SerializeField] private bool _recursive;

    public Color CurrColor { get; private set; }

    public virtual void SetColor(WeaponSector weaponSector)
    {
        var color = Battle.Weapons.ShellConfig.GetWeaponSectorColor(weaponSector);
        SetColorPrivate(color);
        SetColorToChildren(tweener => tweener.SetColor(weaponSector));
    }

    public virtual void SetColor(Color color)
    {
        SetColorPrivate(color);
        SetColorToChildren(tweener => tweener.SetColor(color));
    }

    private void SetColorPrivate(Color color)
    {
        if (_normalizeColor)
        {
            // Makes the RGB channels sum to one and keeps alpha: (1, 1, 0) becomes (0.5, 0.5, 0).
            var invSum = 1f / (color.r + color.g + color.b);
            color = new Color(color.r * invSum, color.g * invSum, color.b * invSum, color.a);
        }

        CurrColor = color;

        if (_tweenStartColor)
        {
            var ps = GetComponent<ParticleSystem>();
            // Only RGB changes here and below; the alpha already on the particle system or
            // material is kept.
            color.a = ps.startColor.a;
            ps.startColor = color;
        }

        if (_tweenShaderColor && renderer != null)
        {
            var mat = renderer.material;
            color.a = mat.GetColor(_tweenShaderColorName).a;
            mat.SetColor(_tweenShaderColorName, color);
        }
    }

    private bool IsNearestRecursiveTweener(EffectColorTweener tweener)
    {
        var current = tweener.transform;
        while (current != null)
        {
            foreach (var other in current.GetComponents<EffectColorTweener>())
            {
                if (other != tweener && other._recursive) return other == this;
            }
            current = current.parent;
        }
        return false;
    }

    private void SetColorToChildren(System.Action<EffectColorTweener> SettingColorToChild)
    {
        if (_recursive)
        {
            var tweeners = GetComponentsInChildren<EffectColorTweener>();
            foreach (var tweener in tweeners)
            {
                // GetComponentsInChildren includes this object; descendants of nested recursive
                // tweeners are skipped because those tweeners colour them themselves.
                if (tweener == this) continue;
                if (!IsNearestRecursiveTweener(tweener)) continue;
                SettingColorToChild.Invoke(tweener);
            }
        }
    }
}
