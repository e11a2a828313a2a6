/*
 * Opens the general buffable popup through PopUpController and lists one BuffableView per
 * dictionary entry, with the entry's string as the row title. Static Show is the entry point. It
 * instantiates the popup and then calls the private Init on it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AstroLords.Buffs
{
    public class BuffablePopup : MonoBehaviour
    {
        [SerializeField] private UILabel _title;
        [SerializeField] private UILabel _description;

        [SerializeField] private BuffableView _buffablePrefab;
        [SerializeField] private UITable _buffablesParent;

	    private readonly List<BuffableView> _shownBuffables = new List<BuffableView>();

        public static void Show(string title, string description, Dictionary<BuffableNumber, string> buffables)
        {
            var buffablePopup = PopUpController.Instance.showPopUp("General/BuffablePopup").GetComponent<BuffablePopup>();
            buffablePopup.Init(title, description, buffables);
        }

        void Awake()
        {
            // Hides the template row, so only rows made from it by AdjustViewsCount are meant to
            // show.
            _buffablePrefab.gameObject.SetActive(false);
        }

        private void Init(string title, string description, Dictionary<BuffableNumber, string> buffables)
        {
            _title.text = title;
            _description.text = description;

            // Resizes _shownBuffables to exactly buffables.Count before the loop below indexes
            // into it by counter.
            AppUtils.AdjustViewsCount(_shownBuffables, _buffablesParent.gameObject, _buffablePrefab, buffables.Count, true, 0);
	        int counter = 0;
	        // Rows follow the dictionary's enumeration order.
	        foreach (var pair in buffables)
	        {
		        _shownBuffables[counter].Show(pair.Key, pair.Value);
		        counter++;
	        }
            MonoBehaviourInstance.RepositionAfterSmallDelay(_buffablesParent);
        }

        public void OnClosePressed()
        {
            PopUpController.Instance.closePopup();
        }

    }
}
