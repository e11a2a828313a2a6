using AstroLords.Domain.Diplomacy;
using UnityEngine;

namespace AstroLords.UI.Oort
{
	/// <summary>
	/// A base on the star map: shown only while the screen's filter lets its relationship
	/// through.
	/// </summary>
	public class StarObserverBehaviour : BaseDataTypeObserverBehaviour<DiplomacyBaseInfo>
	{
		[SerializeField]
		private GameObject _visual;

		public OortModel model { get; set; }

		public bool isVissible {
			get {
				DiplomacyBaseInfo baseInfo = GetData;
				if (baseInfo == null || baseInfo.relationship == null || model == null) {
					return false;
				}
				return OortUtils.isFilterFlag (model.filterFlag, baseInfo.relationship.relationship);
			}
		}

		protected override void DataHasChanged (string key, DiplomacyBaseInfo data)
		{
			base.DataHasChanged (key, data);
			SetValueToListener (data, gameObject);
			GameObjectUtils.setActive (_visual, isVissible);
		}
	}
}
