/*
 * Holds the scene references for the science screen as a serializable BaseView. Only baseGui is
 * reported as a view object.
 */
using UnityEngine;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Buildings;
using AstroLords.Buildings.View;
using AstroLords.Domain;
using AstroLords.Services;
using System;
using AstroLords.Tutorial;
using AstroLords.Observers;

namespace AstroLords.UI.Science
{
    [System.Serializable]
    public sealed class ScienceView :  BaseView
    {
        public GameObject popUpWrapper;
        public GameObject baseGui;
        public GameObject mainCamera;
        public TextAsset[] configTexts;

        /// <summary>
        /// A new one-element array is built on every read, so callers get baseGui alone and never
        /// popUpWrapper, mainCamera or configTexts.
        /// </summary>
        public override GameObject[] getViewObjects
        {
            get
            {
                return new GameObject[]
                {
                    baseGui
                };
            }
        }

        /// <summary>
        /// Clears every scene and asset reference so that this view no longer holds them after
        /// teardown.
        /// </summary>
        public override void Dealloc()
        {
            popUpWrapper = null;
            baseGui = null;
            mainCamera = null;
            configTexts = null;
        }

    }
}
