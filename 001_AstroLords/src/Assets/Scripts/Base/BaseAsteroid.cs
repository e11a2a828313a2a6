// WIP base
namespace Assets.Scripts.Base
{
    public class BaseAsteroid : UnityEngine.MonoBehaviour
    {
    }
}
