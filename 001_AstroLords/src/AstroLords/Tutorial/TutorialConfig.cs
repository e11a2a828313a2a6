/*
 * The tutorial scripts by tutorial version ({"versions": {"<version>": {...}}}).
 * InitWithTutorialVersion picks the script of the player's version; an unknown or empty version
 * picks "default".
 */
using AstroLords.Domain;
using Astrolords.Datatypes;
using UnityEngine;

namespace AstroLords.Tutorial
{
    public class TutorialConfig : BaseDataConfigInfo
    {
        public const string DefaultVersion = "default";

        public static TutorialConfig Instance { get; private set; }

        private readonly CommandData _versions;
        private CommandData _currentScript;

        public CommandData CurrentScript { get { return _currentScript; } }

        public TutorialConfig(CommandData data) : base(data)
        {
            // Each config built here replaces the static instance.
            Instance = this;
            // Without "versions" the table is empty, so every lookup falls back to the default
            // version.
            _versions = data.ContainsKey("versions") ? data.GetCommandData("versions") : new CommandData();
        }

        public void InitWithTutorialVersion(string version)
        {
            // An empty or unknown version is logged and replaced by "default".
            if (string.IsNullOrEmpty(version) || !_versions.ContainsKey(version))
            {
                Debug.Log("Tutorial version '" + version + "' not configured, using " + DefaultVersion);
                version = DefaultVersion;
            }
            // If even "default" is not configured the script is null, and TutorialController then
            // builds no chapters and plays nothing.
            _currentScript = _versions.ContainsKey(version) ? _versions.GetCommandData(version) : null;
        }
    }
}
