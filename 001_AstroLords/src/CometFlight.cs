/*
 * Moves a comet along a path of transforms by a fixed fraction of the path per second, facing a
 * point 1% further along. Past 80% of the path it speeds up. Past 85% it starts Flash, which hides
 * the flash object, resets the comet to the start after one second, pauses for ten seconds, then
 * resumes and shows the flash again.
 */
using UnityEngine;
using System.Collections;

public class CometFlight : MonoBehaviour
{

    public Transform[] path;
    private Transform[] _CurPath;
    private float currentPathPercent;
    private float startSpeed;
    private bool flashing;
    public float percentsPerSecond = 0.07f;
    public bool moving = true;
    public GameObject flash;
    public Color mycolor;

    void Start()
    {
        SetPath();
        currentPathPercent = 0;
        startSpeed = percentsPerSecond;
    }

    void Update()
    {

            if (moving)
            {
                currentPathPercent += percentsPerSecond * Time.deltaTime;
                iTween.PutOnPath(gameObject, _CurPath, currentPathPercent);
                iTween.LookUpdate(gameObject, iTween.PointOnPath(path, currentPathPercent + 0.01f), 1);
            }

            if (currentPathPercent > .8 && !flashing)
            {
                percentsPerSecond = 0.08f; // ускоряемся 
            }

            // The flashing flag blocks both speed checks until Flash ends, so the comet keeps
            // moving at 0.18 until it resets.
            if (currentPathPercent > .85 && !flashing)
            {
                percentsPerSecond = 0.18f;
                flashing = true;
                StartCoroutine(Flash());
            }

    }

    void OnDrawGizmos()
    {
        iTween.DrawPath(path, mycolor);
    }

    void SetPath()
    {
        _CurPath = path;
    }

    IEnumerator Flash()
    {
        flash.SetActive(false);
        yield return new WaitForSeconds(1.0f);
        currentPathPercent = 0;
        percentsPerSecond = startSpeed;
        moving = false;
        yield return new WaitForSeconds(10.0f);
        moving = true;
        flash.SetActive(true);
        flashing = false;
    }
}
