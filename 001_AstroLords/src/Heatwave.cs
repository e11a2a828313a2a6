/*
 * Grows the object's uniform scale at growspeed per second, starting from its initial size. When
 * the scale passes maxscale, the count restarts from the current size. With Repeatable set, the
 * object switches to shrinking, and DownScale raises delay to 1000, so growth resumes only after t
 * passes that value.
 */
using UnityEngine;

public class Heatwave : MonoBehaviour
{

    private float grow;
    public float growspeed = 10.0f;
    private float t;
    public float delay;
    private float size;
    private bool GoDown;
    public bool Repeatable = true;
    public float maxscale = 10.0f;

    // Use this for initialization
    void Start()
    {
        t = grow;
        delay = 0;
        GoDown = false;
        size = transform.localScale.x;

    }

    // Update is called once per frame
    void Update()
    {

        if (transform.localScale.x > maxscale)
        {
            if (Repeatable)
            {
                GoDown = true;
            }
            t = 0;
            size = transform.localScale.x;
        }
        grow = Time.deltaTime * growspeed;
        t = t + grow;
        if (GoDown)
        {
            DownScale();
        }
        if (t > delay)
        {
            GrowScale();
            GoDown = false;
        }


    }

    void DownScale()
    {
        delay = 1000.0f;
        transform.localScale = new Vector3(size - t, size - t, size - t);
    }

    void GrowScale()
    {
        transform.localScale = new Vector3(size + t, size + t, size + t);        
    } 
}
