/*
 * Converts HighlightSettings to and from CommandData so tutorial steps can carry them in the
 * script. Deserialize decides whether the control's settings are overridden from whether
 * "HighlightSize" is present, and Serialize writes the size, shift and shape keys only when they
 * are, so the flag survives a round trip.
 */
using System;
using Astrolords.Datatypes;
using UnityEngine;

namespace AstroLords.Tutorial
{
    /// <summary>
    /// Reads and writes a step's highlight settings: "ArrowDirection" (member name), "ArrowShift",
    /// and, when overridden, "HighlightSize" and "HighlightShift" ({"x", "y"}) and "HighlightIsRound".
    /// </summary>
    public static class HighlightSettingsSerializer
    {
        public static HighlightSettings Deserialize(CommandData data)
        {
            HighlightSettings settings = new HighlightSettings();
            // Without the key, the arrow keeps the default Top.
            if (data.ContainsKey("ArrowDirection"))
            {
                // Case is ignored, so "left" reads as Left; a name that matches no member makes
                // Enum.Parse throw.
                settings.ArrowDirection = (Tutorial2DArrow.ArrowDirection)Enum.Parse(typeof(Tutorial2DArrow.ArrowDirection), data.GetString("ArrowDirection"), true);
            }
            settings.ArrowShift = data.GetFloat("ArrowShift", 0f);
            // The presence of "HighlightSize" alone turns overriding on; "HighlightShift" and
            // "HighlightIsRound" are not read without it.
            if (data.ContainsKey("HighlightSize"))
            {
                settings.TutorialControlParamsOverriden = true;
                settings.HighlightSize = ReadVector(data.GetCommandData("HighlightSize"));
                // A missing shift means the highlight stays centred on the control.
                settings.HighlightShift = data.ContainsKey("HighlightShift") ? ReadVector(data.GetCommandData("HighlightShift")) : Vector2.zero;
                settings.HighlightIsRound = data.GetBool("HighlightIsRound", false);
            }
            return settings;
        }

        public static CommandData Serialize(HighlightSettings settings, CommandData data)
        {
            if (settings == null)
            {
                return data;
            }
            // The direction is written as its member name, which Deserialize parses back.
            data.SetString("ArrowDirection", settings.ArrowDirection.ToString());
            data.SetFloat("ArrowShift", settings.ArrowShift);
            // Settings that don't override write no size keys, so reading them back leaves
            // TutorialControlParamsOverriden false.
            if (settings.TutorialControlParamsOverriden)
            {
                data.SetCommandData("HighlightSize", WriteVector(settings.HighlightSize));
                data.SetCommandData("HighlightShift", WriteVector(settings.HighlightShift));
                data.SetBool("HighlightIsRound", settings.HighlightIsRound);
            }
            return data;
        }

        private static Vector2 ReadVector(CommandData data)
        {
            // A missing coordinate reads as 0.
            return new Vector2(data.GetFloat("x", 0f), data.GetFloat("y", 0f));
        }

        private static CommandData WriteVector(Vector2 vector)
        {
            CommandData data = new CommandData();
            data.SetFloat("x", vector.x);
            data.SetFloat("y", vector.y);
            return data;
        }
    }
}
