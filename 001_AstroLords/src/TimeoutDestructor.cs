/*
 * Destroys its game object a set number of seconds after Start, five by default. SetLifeDuration
 * only takes effect if it is called before Start begins waiting.
 */
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class TimeoutDestructor : MonoBehaviour
{
    [SerializeField]
    private float _timeToLive = 5.0f;

    public void SetLifeDuration(float duration)
    {
        _timeToLive = duration;
    }

	private IEnumerator Start ()
    {
        yield return new WaitForSeconds(_timeToLive);
        Destroy(gameObject);
    }
}
