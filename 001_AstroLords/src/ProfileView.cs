/*
 * Hands the profile screen's scene objects to BaseView through getViewObjects. After Dealloc drops
 * the array, getViewObjects returns null.
 */
using System;
using UnityEngine;
using AstroLords;
using AstroLords.Domain;
using AstroLords.Domain.InternalMail;
using AstroLords.Domain.Profile;
using AstroLords.UI.Profile.Domain;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.Services;

[Serializable]
public class ProfileView : BaseView
{
    public GameObject[] profileObjects;
    public TextAsset[] configTexts;

    public override GameObject[] getViewObjects { get { return profileObjects; } }

    public override void Dealloc()
    {
        profileObjects = null;
    }
}
