/*
 * The opening of a panel that has no animation of its own: it grows from nothing to its size.
 */
using System.Collections;
using UnityEngine;

public static class open_fake
{
    private const float Duration = 0.2f;

    public static IEnumerator Show(GameObject panel)
    {
        Vector3 size = panel.transform.localScale;
        float passed = 0f;
        while (passed < Duration)
        {
            panel.transform.localScale = size * (passed / Duration);
            yield return null;
            passed += Time.deltaTime;
        }
        panel.transform.localScale = size;
    }
}
