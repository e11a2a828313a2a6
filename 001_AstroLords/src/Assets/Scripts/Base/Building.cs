// WIP base
namespace Assets.Scripts.Base
{
    public class Building : UnityEngine.MonoBehaviour
    {
    }
}
