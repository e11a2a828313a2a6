using UnityEngine;

namespace AstroLords.Tutorial
{
    public class TutorialFinger : MonoBehaviour
    {
    }
}
