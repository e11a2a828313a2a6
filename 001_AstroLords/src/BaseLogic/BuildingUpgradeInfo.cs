/*
 * Serializable, obsolete record pairing an upgrade branch type with icon names per upgrade, both
 * set in the Inspector and exposed read-only.
 */
using System;
using BaseLogic;

/// <summary>
/// Base building information.
/// </summary>
/// <history>
/// created: 06.05.2014
/// </history>
namespace BaseLogic
{
	[Serializable]
    [Obsolete]
	public class BuildingUpgradeInfo
	{
   		[UnityEngine.SerializeField]
		private EntityType _upgradeBranch;
		public EntityType BuildingType { get { return _upgradeBranch; } }
	
		[UnityEngine.SerializeField]
		private string[] _iconsByUpgrade;
		public string[] IconsByUpgrade { get { return _iconsByUpgrade; } }
	}
}
