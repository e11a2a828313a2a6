/*
 * Collects every constructed artifact config in the static Instances list. Init must run first,
 * because the constructor adds to the list and Init replaces it with a new empty one.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;
using UnityEngine;

namespace AstroLords.Domain
{
    public class ArtifactConfigInfo : EnhancementConfigInfo
    {
        public static List<ArtifactConfigInfo> Instances;
        public ArtifactConfigInfo(CommandData data) : base(data)
        {
            Instances.Add(this);
        }

        public static void Init()
        {
            Instances = new List<ArtifactConfigInfo>();
        }

    }
}
