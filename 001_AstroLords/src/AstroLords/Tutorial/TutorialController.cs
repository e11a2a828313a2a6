using UnityEngine;

namespace AstroLords.Tutorial
{
    public static class TutorialController
    {
    }
}
