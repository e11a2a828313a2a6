/*
 * Reports NGUI labels and sprites whose texture is not in an allowed list. Perform() picks the
 * list for the current scene, and Perform(list) scans every active GameObject. It takes the
 * texture name from a UILabel's font or a UISprite's material, groups offending object names by
 * texture name and writes them in one log message.
 */
using System.Collections.Generic;
using System.Text;

using UnityEngine;

public class NotAllowedAtlasFinder: MonoBehaviour
{
    /// <summary>
    /// Maps a scene name to its allowed atlas names; these are compared with texture names, so they
    /// must match exactly.
    /// </summary>
    private static Dictionary<string, List<string>> AllowedAtlasesByScene = new Dictionary<string, List<string>>()
        { { "base", new List<string>(){ "MainGUIAtlas", "HangarAtlas" } }
        , { "fight", new List<string>(){ "HangarAtlas", "MainGUIAtlas", "ShipGUIAtlas", "BubleButtonsAtlas" } }
        , { "hangar", new List<string>(){ "BubleButtonsAtlas", "GeneralInfoAtlas", "HangarAtlas"
                                          , "MainGUIAtlas", "ShipGUIAtlas" } }
        , { "oortCloud", new List<string>(){ "MainGUIAtlas" } }
    };

    public static void Perform()
    {
        // A scene missing from the table is only logged, not checked.
        if (!AllowedAtlasesByScene.ContainsKey(Scene.CurrentScene))
        {
            Debug.Log(string.Format("Cant perform, curr scene's ({0}) allowe atlases not defined", Scene.CurrentScene));
            return;
        }

        Perform(AllowedAtlasesByScene[Scene.CurrentScene]);
    }

    public static void Perform(List<string> allowedAtlases)
    {
        // Atlas, List<Object with this atlas>
        var notAllowedAtlasesUsage = new Dictionary<string, List<string>>();

        // FindObjectsOfType returns only active objects, so inactive UI is not checked.
        var allSceneObjects = Object.FindObjectsOfType<GameObject>();

        foreach (var obj in allSceneObjects)
        {
            var curObjAtlasAtlasName = string.Empty;

            //Atlas label
            var label = obj.GetComponent<UILabel>();
            if (label != null && label.font != null && label.font.material != null && label.font.material.mainTexture != null)
            {
                curObjAtlasAtlasName = label.font.material.mainTexture.name;
            }

            //Atlas sprite
            var sprite = obj.GetComponent<UISprite>();
            // When an object has both a label and a sprite, the sprite's texture name wins.
            if (sprite != null && sprite.material != null && sprite.material.mainTexture != null)
            {
                curObjAtlasAtlasName = sprite.material.mainTexture.name;
            }

            // An empty name means the object has no label or sprite with a texture, so it is
            // skipped.
            if (!string.IsNullOrEmpty(curObjAtlasAtlasName) && !allowedAtlases.Contains(curObjAtlasAtlasName))
            {
                if (!notAllowedAtlasesUsage.ContainsKey(curObjAtlasAtlasName))
                {
                    notAllowedAtlasesUsage.Add(curObjAtlasAtlasName, new List<string>());
                }

                notAllowedAtlasesUsage[curObjAtlasAtlasName].Add(obj.GetFullName());
            }
        }

        if (notAllowedAtlasesUsage.Count == 0)
        {
            Debug.Log("No not allowed atlases found");
        }
        else
        {
            var sb = new StringBuilder();

            sb.Append("Not allowed atlasses found:\n\n");

            // A sprite using HangarAtlas in oortCloud produces the line "Atlas HangarAtlas", then
            // that object's GetFullName result on its own line.
            foreach (var atlasName in notAllowedAtlasesUsage.Keys)
            {
                sb.Append("Atlas " + atlasName + "\n");

                foreach (var objectName in notAllowedAtlasesUsage[atlasName])
                {
                    sb.Append(string.Format("{0}\n", objectName));
                }

                sb.Append("\n");
            }

            Debug.Log(sb.ToString());
        }
    }
}
