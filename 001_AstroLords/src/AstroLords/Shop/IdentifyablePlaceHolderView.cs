/*
 * Shows one placeholder object chosen by card type. Init activates the one matching Artifact,
 * Officer or Improve and deactivates the others, so any other type leaves all three hidden.
 */
using AstroLords.Domain;
using UnityEngine;

namespace AstroLords.Shop
{
	public class IdentifyablePlaceHolderView : MonoBehaviour
	{
		[SerializeField]
		private GameObject _artifactPlaceHolder;
		[SerializeField]
		private GameObject _officerPlaceHolder;
		[SerializeField]
		private GameObject _improvePlaceHolder;
		
		public void Init(EntityType cardType)
		{
			_artifactPlaceHolder.SetActive(cardType == EntityType.Artifact);
			_officerPlaceHolder.SetActive(cardType == EntityType.Officer);
			_improvePlaceHolder.SetActive(cardType == EntityType.Improve);
		}
	}
}
