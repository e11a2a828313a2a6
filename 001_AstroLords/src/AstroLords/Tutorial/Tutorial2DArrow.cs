using UnityEngine;

namespace AstroLords.Tutorial
{
    public class Tutorial2DArrow : MonoBehaviour
    {
    }
}
