/*
 * Loops forever over two holder-and-text pairs, one pair at a time. For each pair, the holder's
 * filled sprite grows from empty to full, and the text shows and drifts upward. The text then
 * hides while the fill shrinks back, and returns to its starting local position. Animate yields
 * each RunText, so the second pair starts only when the first finishes.
 */
using UnityEngine;
using System.Collections;

public class NoiseAnimation : MonoBehaviour 
{
	public GameObject runningText1;
	public GameObject textHolder1;

	public GameObject runningText2;
	public GameObject textHolder2;

	public float holderSpeed;

	public float textRange;
	public float textSpeed;

	void Start () 
	{
		StartCoroutine(Animate());
	}
	
	private IEnumerator Animate()
	{
		while(true)
		{
			yield return StartCoroutine(RunText(runningText1, textHolder1, textSpeed));
			yield return StartCoroutine(RunText(runningText2, textHolder2, textSpeed));
		}
	}

	private IEnumerator RunText(GameObject text, GameObject textHolder, float speed)
	{
		float range = 0.0f;
		textHolder.SetActive(true);
		
		Vector3 prevPos = text.transform.localPosition;
		textHolder.GetComponent<UIFilledSprite>().fillAmount = 0.0f;
		while(textHolder.GetComponent<UIFilledSprite>().fillAmount < 1.0f)
		{
			textHolder.GetComponent<UIFilledSprite>().fillAmount += holderSpeed * Time.deltaTime;
			yield return null;
		}

		text.SetActive(true);
		// range grows by speed once per frame rather than by distance moved, so the loop runs a
		// frame count set by textRange/speed. For example, textRange 10 and speed 2 give six
		// frames (range 0, 2, 4, 6, 8, 10).
		while(range <= textRange)
		{
			text.transform.Translate(Vector3.up * speed * Time.deltaTime);
			range += speed;
			yield return null;
		}

		text.SetActive(false);
		while(textHolder.GetComponent<UIFilledSprite>().fillAmount > 0.0f)
		{
			textHolder.GetComponent<UIFilledSprite>().fillAmount -= holderSpeed * Time.deltaTime;
			yield return null;
		}
		text.transform.localPosition = prevPos;
	}
}
