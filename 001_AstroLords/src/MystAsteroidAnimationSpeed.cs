using UnityEngine;

public class MystAsteroidAnimationSpeed : MonoBehaviour
{

    public float speed = 0;

    // Use this for initialization
    void Start()
    {
        animation["_Clip_MystAsteroid"].speed = speed;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
