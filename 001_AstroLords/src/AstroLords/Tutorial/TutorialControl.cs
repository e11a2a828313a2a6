using UnityEngine;

namespace AstroLords.Tutorial
{
    public class TutorialControl : MonoBehaviour
    {
    }
}
