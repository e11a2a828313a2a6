/*
 * Gives a UILabel one of a fixed set of text styles by setting its transform scale, color and font
 * from the static Styles table, keyed by the CurrStyle enum. Because the component runs in edit
 * mode, Update reapplies the style on every editor update so changes show at once, while in play
 * mode it applies only on the first Update.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
 [ExecuteInEditMode]
 public class FontStylesApplier : MonoBehaviour
 {
     public class FontStyle
     {
         public readonly float Scale;
         public readonly Color CurrColor;
         public readonly string FontName;

         public FontStyle(string fontName, float scale, Color color)
         {
             FontName = fontName;
             Scale = scale;
             CurrColor = color;
         }
     }

     public enum StyleNames
     {
         NotSet,

		 None,

         Header,
         TabHeader,
         ButtonTextBig,
         ButtonTextSmall,
         Description,

         ListHeader,

         TitleOrange,
         FilterNameOrange,

         Numbers,

		 TitleDetails,
		 TabHeaderSmall,

		 FilterInsideSmallButton,
         SmallTitleOrange,
		
		 DescriptionTitleWhite,
         MinimumMicraWhite
     }

     public const string FontsFolder = "UI/Mobile/Atlases/";

     public const string Micra = "MobileMicraFont";
     public const string Arial = "MobileArialFont";

     static Color Orange = new Color(255/255f, 179/255f, 0, 1);
     /// <summary>
     /// Every StyleNames value except NotSet and None has an entry here; a new enum value needs one
     /// too, or the indexer in Update throws KeyNotFoundException.
     /// </summary>
     public static Dictionary<StyleNames, FontStyle> Styles = new Dictionary<StyleNames, FontStyle>
     {
         {StyleNames.Header, new FontStyle(Micra, 32f, Color.white)},
         {StyleNames.TabHeader, new FontStyle(Micra, 27f, Color.white)},
         {StyleNames.ButtonTextBig, new FontStyle(Micra, 26f, Color.white)},
         {StyleNames.ButtonTextSmall, new FontStyle(Micra, 22f, Color.white)},
         {StyleNames.Description, new FontStyle(Arial, 26f, Color.white)},

         {StyleNames.ListHeader, new FontStyle(Arial, 28f, Color.white)},
         {StyleNames.TitleOrange, new FontStyle(Arial, 28f, Orange)},
         {StyleNames.FilterNameOrange, new FontStyle(Micra, 21f, Orange)},

         {StyleNames.Numbers, new FontStyle(Arial, 26f, Color.white)},
		 {StyleNames.TitleDetails, new FontStyle(Arial, 28f, Color.white)},
		 {StyleNames.TabHeaderSmall, new FontStyle(Micra, 20, Color.white)},

		 {StyleNames.FilterInsideSmallButton, new FontStyle(Micra, 18f, Color.white)},
         {StyleNames.SmallTitleOrange, new FontStyle(Micra, 18f, Orange)},
		
		 {StyleNames.DescriptionTitleWhite, new FontStyle(Arial, 28f, Color.white)},
         {StyleNames.MinimumMicraWhite, new FontStyle(Micra, 18, Color.white)}
     };

     public StyleNames CurrStyle;

     [SerializeField]
     bool ApplyScale = true;

     [SerializeField]
     bool ApplyColor = true;

     [SerializeField]
     bool ApplyFont = true;

     /// <summary>
     /// Set before the label and style checks, so in play mode a label that is missing, or set to
     /// None or NotSet, on the first Update is never styled later.
     /// </summary>
     bool _applied = false;

     void Update()
     {  
         if (UnityEngine.Application.isPlaying && _applied)
             return;

         _applied = true;

         UILabel label = GetComponent<UILabel>();
         if (CurrStyle == StyleNames.None || CurrStyle == StyleNames.NotSet || label == null)
             return;

         FontStyle r = Styles[CurrStyle];

         if (ApplyScale)
         {
             // Scale is a uniform local scale, not a font size: Header gives localScale (32, 32,
             // 32).
             transform.localScale = Vector3.one * r.Scale;
         }

         if (ApplyColor)
         {
             label.color = r.CurrColor;
         }

         // Loads from Resources only when the current font's name differs; Micra resolves to
         // UI/Mobile/Atlases/MobileMicraFont, and a failed load leaves the label's font null.
         if (ApplyFont && (label.font == null || label.font.name != r.FontName))
         {
             label.font = Resources.Load(FontsFolder + r.FontName, typeof(UIFont)) as UIFont;
         }
     }      
 }
