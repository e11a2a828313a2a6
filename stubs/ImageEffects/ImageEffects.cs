// Stands in for the Unity Standard Assets image effects that the game's cameras carry: components that can be switched on and off and render nothing.
using UnityEngine;

public class BloomAndLensFlares : MonoBehaviour
{
}

public class SunShafts : MonoBehaviour
{
}

public class ContrastEnhance : MonoBehaviour
{
}

public class MotionBlur : MonoBehaviour
{
}

public class DepthOfField34 : MonoBehaviour
{
}

public class GlowEffect : MonoBehaviour
{
}

public class NoiseEffect : MonoBehaviour
{
}
