/*
 * Turns a deploying shell into placed constructions. The constructor reads either a
 * "constructionsCreated" array or, when that is absent, the command itself as a single
 * construction, plus the id of the shell that carried them. Execute looks that shell up. If it is
 * a construction shell of barrier type, Execute creates one barrier view per description, facing
 * the shell's current forward direction. It then destroys the shell and raises
 * OnConstructionCreated.
 */
namespace Battle.BattleEvents
{
    using System;
    using AstroLords.Battle;
    using Astrolords.Datatypes;
    using global::Battle;
    using Battle.Weapons;
    using System.Collections.Generic;
    using UnityEngine;

    public class EventConstructionDeployed : BattleEvent
    {
        protected List<ConstructionDescription> _constructionDescriptions;
        private int _shellId;

        public EventConstructionDeployed(CommandData data, long battleServerTime) : base(data, battleServerTime)
        {
            CommandDeserializer.Deserialize(this, data);

            _constructionDescriptions = new List<ConstructionDescription>();

            // The single-object form always yields exactly one description; an empty array yields
            // none.
            if (data.ContainsKey("constructionsCreated"))
            {
                var constructions = data.GetArray("constructionsCreated");

                foreach (CommandData constructionData in constructions)
                {
                    _constructionDescriptions.Add(new ConstructionDescription(constructionData));
                }
            }
            else
            {
                _constructionDescriptions.Add(new ConstructionDescription(data));
            }

            // Without "shellId" the id stays 0, so Execute looks up shell 0.
            if (data.ContainsKey("shellId"))
            {
                _shellId = data.GetInt("shellId");
            }
        }

        public static event Action OnConstructionCreated;

        public override void Execute()
        {
            Shell shell = BattleInstance.Instance.shellManager.GetShell(_shellId, true);
            ConstructionShell constructionShell = shell as ConstructionShell;

            // Any other shell kind, or a shell that is no longer known, leaves the scene unchanged
            // and is not destroyed here.
            if (constructionShell == null)
            {
                return;
            }

            foreach (ConstructionDescription constructionDescription in _constructionDescriptions)
            {
                if (constructionShell.ShellType == EntityType.Barrier)
                {
                    BarrierView.Create(constructionDescription.ConstructionId, constructionDescription.Pos, constructionShell.GetForwardAtServerTime(), constructionDescription.Size);
                }
            }

            BattleInstance.Instance.shellManager.DestroyShell(_shellId, true);

            if (OnConstructionCreated != null)
            {
                OnConstructionCreated();
            }
        }

        /// <summary>
        /// Holds one construction's position, id and size; each keeps its default (zero vector or
        /// 0) when its key is missing.
        /// </summary>
        protected class ConstructionDescription
        {
            public readonly Vector2 Pos;
            public readonly int ConstructionId;
            public readonly int Size;

            public ConstructionDescription(CommandData data)
            {
                if (data.ContainsKey("size"))
                {
                    Size = data.GetInt("size");
                }

                if (data.ContainsKey("constructionId"))
                {
                    ConstructionId = data.GetInt("constructionId");
                }

                if (data.ContainsKey("pos"))
                {
                    Pos = data.GetVector2("pos");
                }
            }
        }
    }
}
