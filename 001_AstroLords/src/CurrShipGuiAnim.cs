/*
 * Plays the intro of the current ship's GUI panel. OnEnable hides occupied weapon slots and all
 * first-slot markers, then Animate plays colour tweens, scales the background in from zero and
 * runs the two text strips in sequence. When the background scale-in completes, ShowSlots reveals
 * each occupied slot in turn.
 */
using System.Collections;
using System.Collections.Generic;
using Battle;
using UnityEngine;

public class CurrShipGuiAnim : MonoBehaviour
{
    public GameObject background;
    public GameObject mainBackground;
    public GameObject weaponGrid;
    public GameObject noiseParent;
    public GameObject runningText1;
    public GameObject textHolder1;
    public GameObject runningText2;
    public GameObject textHolder2;
    public GameObject[] noises;
    public ParticleSystem noise;
    public float holderSpeed;
    public float textRange;
    public List<GameObject> slots;
    public List<GameObject> firstSlots;

    void Update()
    {
    }

    void OnEnable()
    {
        // Nothing happens without a current ship.
        if (BattleInstance.CurrentShip == null)
        {
            return;
        }

        background.SetActive(false);
        // Twelve slots are assumed, so slots and firstSlots need at least 12 entries. Empty slots
        // are left as they are.
        for (int i = 0; i < AstroLords.Battle.ShootingHotkeys.WeaponSlotsCount; ++i)
        {
            if (!BattleInstance.CurrentShip.WeaponManager.IsEmptySlot(i))
            {
                slots[i].SetActive(false);
            }

            if (firstSlots[i] != null)
            {
                firstSlots[i].SetActive(false);
            }

        }
        StartCoroutine("Animate");
    }

    IEnumerator Animate()
    {

        // Waiting zero seconds defers the rest of the routine to a later frame.
        yield return new WaitForSeconds(0);
        // The grid's colour tween is played backward and then forward again.
        weaponGrid.GetComponent<TweenColor>().Play(false);
        background.SetActive(true);
        mainBackground.GetComponent<TweenColor>().Play(false);
        weaponGrid.GetComponent<TweenColor>().Play(true);
        iTween.ScaleFrom(background, iTween.Hash("time", 0.5, "scale", Vector3.zero,
                                                 "oncompletetarget", this.gameObject, "oncomplete", "ShowSlots"));
        noise.GetComponent<ParticleSystem>().Play();

        // The second strip finishes before the main background reverses; the first strip then runs
        // without being awaited.
        yield return StartCoroutine(RunText(runningText2, textHolder2, 1f));
        mainBackground.GetComponent<TweenColor>().Play(true);
        StartCoroutine(RunText(runningText1, textHolder1, 1f));
    }

    /// <summary>
    /// For each occupied index, the marker pops in, 0.055 s later the real slot pops in, and 0.055
    /// s after that the marker hides. That is about 0.11 s per slot, or roughly 1.3 s for 12 slots.
    /// </summary>
    IEnumerator ShowSlots()
    {
        int i = 0;
        foreach (GameObject slot in firstSlots)
        {
            bool emptySlot = BattleInstance.CurrentShip.WeaponManager.IsEmptySlot(i);
            if (!emptySlot)
            {
                slot.SetActive(true);
                iTween.ScaleFrom(slot, iTween.Hash("time", 0.1, "scale", Vector3.zero));
            }
            yield return new WaitForSeconds(0.055f);
            if (!emptySlot)
            {
                slots[i].SetActive(true);
                iTween.ScaleFrom(slots[i], iTween.Hash("time", 0.2, "scale", Vector3.zero));
            }
            yield return new WaitForSeconds(0.055f);
            slot.SetActive(false);
            ++i;
        }
    }

    /// <summary>
    /// Seeding the global Random with the loop index makes the blink timings identical on every
    /// run, with each wait up to 1/3 s.
    /// </summary>
    IEnumerator Blink(GameObject go, int blinkCount)
    {
        for (int i = 0; i < blinkCount; ++i)
        {
            go.SetActive(true);
            Random.seed = i;
            yield return new WaitForSeconds(Random.value / 3);
            go.SetActive(false);
            yield return new WaitForSeconds(Random.value / 3);
        }
        go.SetActive(false);
    }

    /// <summary>
    /// Fills the holder at holderSpeed per second, scrolls the text, empties the holder and
    /// restores the text position. range grows by speed per frame, so with speed 1 the scroll lasts
    /// 21 frames whatever the frame time.
    /// </summary>
    IEnumerator RunText(GameObject text, GameObject textHolder, float speed)
    {
        float range = 0;

        textHolder.SetActive(true);

        Vector3 prevPos = text.transform.localPosition;

        textHolder.GetComponent<UIFilledSprite>().fillAmount = 0;
        while (textHolder.GetComponent<UIFilledSprite>().fillAmount < 1)
        {
            textHolder.GetComponent<UIFilledSprite>().fillAmount += holderSpeed * Time.deltaTime;
            yield return null;
        }
        text.SetActive(true);
        while (range <= 20)
        {
            text.transform.Translate(Vector3.up * speed * Time.deltaTime);
            range += speed;
            yield return null;
        }
        text.SetActive(false);
        while (textHolder.GetComponent<UIFilledSprite>().fillAmount > 0)
        {
            textHolder.GetComponent<UIFilledSprite>().fillAmount -= holderSpeed * Time.deltaTime;
            yield return null;
        }
        text.transform.localPosition = prevPos;

    }
}
