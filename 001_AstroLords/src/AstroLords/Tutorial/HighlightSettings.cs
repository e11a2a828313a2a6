using UnityEngine;

namespace AstroLords.Tutorial
{
    public class HighlightSettings
    {
    }
}
