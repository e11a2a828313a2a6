using UnityEngine;

namespace AstroLords.Tutorial
{
    public abstract class TutorialStep
    {
    }
}
