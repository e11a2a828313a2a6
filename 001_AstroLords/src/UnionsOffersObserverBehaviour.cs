/*
 * Lists pending union offers as prefab rows in a table, skipping users the player already has a
 * union with, and shows a tip when there are neither offers nor unions. The list is rebuilt on
 * each enable and on every diplomacy change while the object is enabled.
 */
using System.Collections.Generic;
using AstroLords.Domain.Diplomacy;
using AstroLords.Services;
using UnityEngine;

public class UnionsOffersObserverBehaviour : MonoBehaviour
{
		[SerializeField]
		private GameObject _unionOfferPrefab;

		[SerializeField]
		private UITable _table;

		[SerializeField]
		private GameObject _noUnionsTip;

		/// <summary>
		/// Static, so rows are shared across instances; each rebuild destroys every stored row
		/// first.
		/// </summary>
		private static List<GameObject> _unionOfferItems = new List<GameObject> ();

	
		private void Start ()
		{
	
		}

		void OnEnable ()
		{
				Init ();
				DiplomacyService.OnDiplomacyChange += OnOffersUpdated;
		}

		void OnDisable ()
		{
				DiplomacyService.OnDiplomacyChange -= OnOffersUpdated;
		}

		private void Update ()
		{
	
		}

		void OnDestroy ()
		{
				DiplomacyService.OnDiplomacyChange -= OnOffersUpdated;
				_unionOfferItems.Clear ();
		}

		void Init ()
		{	
				foreach (GameObject item in _unionOfferItems) {
						item.SetActive (false);
						Destroy (item);
				}

				_unionOfferItems.Clear ();

				foreach (var item in DiplomacyService.instance.unionOffers) {
						// Offers from users who already have a union with the player get no row.
						if (DiplomacyService.instance.HasUnionWithUser (item.Username))
								continue;

						GameObject unionItem = NGUITools.AddChild (_table.gameObject, _unionOfferPrefab, false);
						unionItem.GetComponent<UnionOfferView> ().Init (item);
						_unionOfferItems.Add (unionItem);
				}
				GetComponent<UITable> ().Reposition ();
	
				// The tip checks the full offer count, including offers skipped above.
				GameObjectUtils.setActive (_noUnionsTip, DiplomacyService.instance.unionOffers.Count == 0 && DiplomacyService.instance.unions.Count == 0);
		}

		void OnOffersUpdated ()
		{
				Init ();
		}
}
