/*
 * Panel behaviour that holds a serialized tweener panel reference; its Init and Dealloc only pass
 * through to BaseBehaviour.
 */
using UnityEngine;
using AstroLords.Domain.OortCloud;
using AstroLords.Domain.Diplomacy;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Services;
using AstroLords.Domain;

namespace AstroLords.UI.Oort
{
    public class RelationshipPanelBehaviour : BaseBehaviour
    {
        [SerializeField] private GameObject _tweenerPanel;

        public override void Init()
        {
            base.Init();
        }

        public override void Dealloc()
        {
            base.Dealloc();
        }
    }
}
