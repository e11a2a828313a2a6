// WIP base
public class HexBuilder : UnityEngine.MonoBehaviour
{
}
