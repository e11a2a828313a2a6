/*
 * An asteroid of the cloud, known by its owner's name and its base id. Two models of the same
 * owner (in any letter case) and base are equal. The base's details come from OortModel2.
 */
using System;
using AstroLords.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.OortCloud;
using AstroLords.Player;
using AstroLords.Services;
using Assets.Scripts.Clean.Configuration;

namespace AstroLords.OortCloud
{
	/// <summary>
	/// Models an asteroid of the cloud by owner name and base id, and looks up its base details on
	/// every read through OortModel2.GetBaseInfo instead of storing them, so Coo, Title and Ico
	/// follow whatever base info is known at that moment. Equality and hashing depend only on the
	/// base id and the owner name, ignoring letter case, so a freshly built model with the same
	/// pair finds an existing one in a dictionary or list; OortView2.GetView relies on this.
	/// GetAsteroidType turns an owner into the type passed to the constructor.
	/// </summary>
	public class OortAsteroidModel : OortEntityModel
	{
		public OortAsteroidModel (OortEntityType type, string ownerName, long asteroidId, string stringId) : base(type)
		{
			// Null becomes empty, so Equals and GetHashCode's ToUpperInvariant never see a null
			// name.
			OwnerName = ownerName ?? string.Empty;
			AsteroidId = asteroidId;
			StringId = stringId ?? string.Empty;
		}

		public string OwnerName { get; private set; }

		public long AsteroidId { get; private set; }

		public string StringId { get; private set; }

		/// <summary>
		/// The base as diplomacy knows it; null while nothing is known of it.
		/// </summary>
		public DiplomacyBaseInfo BaseModel {
			get {
				// Not cached: each read asks OortModel2 again, so base info registered later is
				// picked up without rebuilding the model.
				return OortModel2.GetBaseInfo (OwnerName, AsteroidId);
			}
		}

		public IReadonlyOortLocationModel Coo {
			get {
				DiplomacyBaseInfo baseInfo = BaseModel;
				if (baseInfo == null) {
					// With no base info the asteroid is placed at longitude 0, latitude 0.
					return new OortLocationModel (0f, 0f);
				}
				var location = baseInfo.ShownLocationInfo;
				return new OortLocationModel (location.longitude, location.latitude);
			}
		}

		public bool IsOwnAsteroid {
			get {
				// Ignores letter case, as Equals does; false while no player is current.
				return PlayerModel.CurrPlayer != null && string.Equals (OwnerName, PlayerModel.CurrPlayer.Name, StringComparison.OrdinalIgnoreCase);
			}
		}

		public override string Title {
			get {
				DiplomacyBaseInfo baseInfo = BaseModel;
				// A base without a name falls back to the type's localized title.
				return baseInfo != null && !string.IsNullOrEmpty (baseInfo.name) ? baseInfo.name : base.Title;
			}
		}

		public override string Ico {
			get {
				DiplomacyBaseInfo baseInfo = BaseModel;
				// A known base's own type decides the icon first; only without one do the empty
				// and alien types pick a base icon, and other types use the type's localization
				// key.
				if (baseInfo != null) {
					return AtlasManager.GetBaseIconPicName (baseInfo.Type);
				}
				if (Type == OortEntityType.EMPTY_ASTEROID) {
					return AtlasManager.GetBaseIconPicName (BasesConfig.BaseType.EMPTY);
				}
				return Type == OortEntityType.ALIEN_ASTEROID ? AtlasManager.GetBaseIconPicName (BasesConfig.BaseType.ALIEN) : base.Ico;
			}
		}

		/// <summary>
		/// How the current player sees the owner's asteroids: own, alien, allied, enemy or
		/// neutral.
		/// </summary>
		public static OortEntityType GetAsteroidType (PlayerModel owner)
		{
			if (owner == null) {
				return OortEntityType.EMPTY_ASTEROID;
			}
			// Reference comparison with the current player object, not a name comparison.
			if (owner == PlayerModel.CurrPlayer) {
				return OortEntityType.USER_ASTEROID;
			}
			if (owner.PlayerType == PlayerType.ALIEN) {
				return OortEntityType.ALIEN_ASTEROID;
			}
			// The relation is asked for with the user player type; no relation counts as neutral,
			// and, for example, CONFLICT gives ENEMY_ASTEROID like ENEMY does.
			DiplomacyRelationInfo relation = DiplomacyService.instance.getRelation (owner.Name, PlayerType.USER);
			if (relation == null) {
				return OortEntityType.NEUTRAL_ASTEROID;
			}
			switch (relation.relationship) {
			case DiplomacyRelationship.UNION:
				return OortEntityType.ALLY_ASTEROID;
			case DiplomacyRelationship.ENEMY:
			case DiplomacyRelationship.CONFLICT:
				return OortEntityType.ENEMY_ASTEROID;
			case DiplomacyRelationship.OWN:
				return OortEntityType.USER_ASTEROID;
			case DiplomacyRelationship.AI:
				return OortEntityType.ALIEN_ASTEROID;
			default:
				return OortEntityType.NEUTRAL_ASTEROID;
			}
		}

		public override bool Equals (object obj)
		{
			OortAsteroidModel other = obj as OortAsteroidModel;
			// Type and StringId take no part, so models built with different types for the same
			// base are equal.
			return other != null && other.AsteroidId == AsteroidId && string.Equals (other.OwnerName, OwnerName, StringComparison.OrdinalIgnoreCase);
		}

		public override int GetHashCode ()
		{
			// Upper-casing the name keeps names that differ only in letter case on the same hash,
			// in step with Equals.
			return AsteroidId.GetHashCode () ^ OwnerName.ToUpperInvariant ().GetHashCode ();
		}
	}
}
