using UnityEngine;

namespace AstroLords.Tutorial
{
    public class TutorialButtonControl : TutorialControl
    {
    }
}
