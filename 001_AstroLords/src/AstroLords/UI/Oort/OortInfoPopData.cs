/*
 * Carries the entity, camera and model transform for an Oort info popup; item and camera are fixed
 * at construction, while model can be replaced.
 */
using AstroLords.Domain.OortCloud;
using UnityEngine;

namespace AstroLords.UI.Oort {
    public class OortInfoPopData {
        public readonly SectorEntity item;
        public readonly Camera camera;
        public Transform model;

        public OortInfoPopData(Transform model, Camera camera, SectorEntity item) {
            this.model = model;
            this.item = item;
            this.camera = camera;
        }
    }
}
