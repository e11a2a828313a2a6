/*
 * Switches a bid input and its up and down arrows on or off together; neither method touches the
 * apply button reference.
 */
using UnityEngine;

namespace AstroLords.UI.Auction
{
	public class AuctionInputBahaviour : MonoBehaviour
	{
		public UIInput input;
		public GameObject arrowUp;
		public GameObject arrowDown;
		public UIButtonMessage applyBtn;

		public void DisableObj()
		{
			input.enabled = false;
			arrowUp.SetActive(false);
			arrowDown.SetActive(false);
		}

		public void EnableObj()
		{
			input.enabled = true;
			arrowUp.SetActive(true);
			arrowDown.SetActive(true);
		}

	}
}
