/*
 * Runs in the editor and uses inspector booleans as one-shot triggers. The triggers assign a new
 * atlas to every child UISprite, assign a new font to every child UILabel, or collect the labels
 * that use a given font. Each flag is cleared after one Update pass, so the action runs once per
 * tick.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class AtlasFontManager : MonoBehaviour
{
    [SerializeField]
    UIAtlas _newAtlas;
    [SerializeField]
    UIFont _newFont;
    [SerializeField]
    bool _setAtlas;
    [SerializeField]
    bool _setFont;
    [SerializeField]
    UIFont _seekingFont;
    [SerializeField]
    bool _searchFont;
    [SerializeField]
    List<GameObject> _fontSearchResults;
	
	void Start () {}

	void Update ()
    {
	    // The flag is cleared even when no atlas is set, so the request is dropped rather than
	    // retried.
	    if (_setAtlas)
        {
            if (_newAtlas != null)
            {
                UISprite[] spriteArray = GetComponentsInChildren<UISprite>();
                foreach (UISprite sprite in spriteArray)
                {
                    sprite.atlas = _newAtlas;
                }
            }
            _setAtlas = false;
        }
        if (_setFont)
        {
            if (_newFont!=null)
            {
                UILabel[] labelArray = GetComponentsInChildren<UILabel>();
                foreach (UILabel label in labelArray)
                {
                        label.font = _newFont;
                }
            }

            _setFont = false;
        }
        if(_searchFont)
        {
            // The results are cleared first, so the list only ever reflects the latest search;
            // inactive children are not searched.
            _fontSearchResults.Clear();

            UILabel[] labelArray = GetComponentsInChildren<UILabel>();
            foreach (UILabel label in labelArray)
            {
                if (label.font == _seekingFont)
                {
                    _fontSearchResults.Add(label.gameObject);
                }
            }
            _searchFont = false;
        }
	}
}
