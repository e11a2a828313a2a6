/*
 * Fades a sliced-sprite overlay in to about half alpha on enable; Hide fades it out and
 * deactivates it.
 */
using System.Collections;
using UnityEngine;

public class DarkerControl : MonoBehaviour {

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnEnable()
    {
        UISlicedSprite s = gameObject.GetComponent<UISlicedSprite>();
        // Alpha is reset to 0 on every enable, so the fade always starts from fully transparent.
        s.alpha = 0;
        StartCoroutine("Show");
    }

    IEnumerator Show()
    {
        UISlicedSprite _darker = gameObject.GetComponent<UISlicedSprite>();

        // In steps of 0.04 the fade stops after 13 steps, at 0.52; the 0.001 s wait amounts to
        // about one step per frame.
        while (_darker.alpha < 0.5)
        {
            _darker.alpha += 0.04f;
            yield return new WaitForSeconds(0.001f);
        }
    }

    /// <summary>
    /// Callers must run this through StartCoroutine. Starting from 0.52, it stops after 11 steps at
    /// 0.08 and then deactivates the object.
    /// </summary>
    public IEnumerator Hide()
    {
        UISlicedSprite _darker = gameObject.GetComponent<UISlicedSprite>();

        while (_darker.alpha > 0.1)
        {
            _darker.alpha -= 0.04f;
            yield return new WaitForSeconds(0.001f);
        }
        gameObject.SetActive(false);
    }
}
