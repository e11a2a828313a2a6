/*
 * Shows one buffable number: its current value, a title, a marker for whether buffs changed it,
 * and optionally a details table that rebuilds the calculation step by step. The steps are the
 * initial value, then the additions of order First and their subtotal, then the multipliers of
 * order Second, then the multipliers of order Third and the total. Each step's row GameObject is
 * named with a zero-padded counter prefix such as "003", so the names sort in the order the steps
 * are computed. Show must set _buffable before ShowDetails reads it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AstroLords.Buffs
{
    /// <summary>
    /// Accepts visual setup, re-render, buff collection
    /// </summary>
    public class BuffableView : MonoBehaviour
    {
		[SerializeField] private string _buffPredicate;
		[SerializeField] private UILabel _title;
		[SerializeField] private UILabel _value;
		[SerializeField] private UISprite _appliedBuffsInfoView;

	    private BuffableNumber _buffable;

		public void Show(BuffableNumber buffable, string title)
        {
	        _buffable = buffable;

            if (_value != null)
            {
                _value.text = buffable.LongValue.ToString();
            }

            if (_appliedBuffsInfoView)
            {
	            _appliedBuffsInfoView.gameObject.SetActive(buffable.LongValue != buffable.OriginalLongValue);
            }

            if (_title != null)
            {
                _title.text = title;
            }

            ShowDetails();
        }

        /// <summary>
        /// Does nothing until a predicate is set, either in the inspector or through
        /// SetBuffPredicate.
        /// </summary>
        public void OnBuffsClick()
        {
            if (!string.IsNullOrEmpty(_buffPredicate))
            {
	            BuffableInfoPopupView.Show(_buffPredicate);
            }
        }

	    public void SetBuffPredicate(string predicate)
	    {
		    _buffPredicate = predicate;
	    }

		/// <summary>
		/// Builds one message with two lines: the basic value and the buffed value, each after its
		/// localized title.
		/// </summary>
		public static void ShowInitialAndBuffedValue(string initial, string buffed)
		{
            PopUpController.Instance.showMessage(AstroLordsLocalization.getValue("BASIC_VALUE_TITLE") + " " + initial + "\n" + 
                AstroLordsLocalization.getValue("BUFFED_VALUE_TITLE") + " " + buffed);
		}

		/// <summary>
		/// Hides the three template rows, so the templates themselves never appear among the detail
		/// rows.
		/// </summary>
		void Awake()
        {
            if (_additionViewPrefab != null)
            {
                _additionViewPrefab.gameObject.SetActive(false);
            }
            if (_multiplyViewPrefab != null)
            {
                _multiplyViewPrefab.gameObject.SetActive(false);
            }
            if (_multiplyOrder3ViewPrefab != null)
            {
                _multiplyOrder3ViewPrefab.gameObject.SetActive(false);
            }
        }

        #region Details
        [SerializeField] private UITable _detailsTable;

        [SerializeField] private GameObject _initialValueParent;
        [SerializeField] private UILabel _initialValue;

        [SerializeField] private BuffView _additionViewPrefab;
        [SerializeField] private GameObject _sumValueParent;
        [SerializeField] private UILabel _sumValue;

        [SerializeField] private BuffView _multiplyViewPrefab;
        [SerializeField] private GameObject _totalIntermediateParent;
        [SerializeField] private UILabel _totalIntermediateValue;

        [SerializeField] private BuffView _multiplyOrder3ViewPrefab;
        [SerializeField] private GameObject _totalParent;
        [SerializeField] private UILabel _totalValue;

        private readonly List<BuffView> _shownAdditionViews = new List<BuffView>();
        private readonly List<BuffView> _shownMultiplyViews = new List<BuffView>();
        private readonly List<BuffView> _shownMultiplyOrder3Views = new List<BuffView>();

        /// <summary>
        /// Returns at once when there is no details table. Otherwise every other details reference
        /// must be assigned, because they are used without null checks. The counter starts at 1, so
        /// the initial row is "001 Initial".
        /// </summary>
        private void ShowDetails()
        {
            if (_detailsTable == null)
            {
                return;
            }
            int counter = 1;

            float initialValue = _buffable.OriginalFloatValue;
            _initialValue.text = string.Format("{0:f0}", initialValue);
            _initialValueParent.name = counter.ToString("D3") + " Initial";
            var appliedBuffs = _buffable.CalcAppliedBuffs();
            var orderedBuffs = new List<Buff>();
            var orderedBuffsSecond = new List<Buff>();
            var orderedBuffsThird = new List<Buff>();
            // Buffs whose order is none of First, Second or Third are left out of the details.
            foreach (var buff in appliedBuffs)
            {
                switch (buff.Config.Order)
                {
                    case BuffApplyOrder.First:
                        orderedBuffs.Add(buff);
                        break;
                    case BuffApplyOrder.Second:
                        orderedBuffsSecond.Add(buff);
                        break;
                    case BuffApplyOrder.Third:
                        orderedBuffsThird.Add(buff);
                        break;
                }
            }

            AppUtils.AdjustViewsCount(_shownAdditionViews, _detailsTable.gameObject, _additionViewPrefab, orderedBuffs.Count, true, counter);
            float summ = 0f;
            for (int i = 0; i < orderedBuffs.Count; i++)
            {
                _shownAdditionViews[i].Show(orderedBuffs[i].Config, orderedBuffs[i].Descriptor);
                summ += orderedBuffs[i].Config.Addition;
                counter++;
            }
            // Example: initial 100 with additions of 20 and 30 gives 150, shown on the "SumValue"
            // row.
            float valueWithSumm = initialValue + summ;
            if (orderedBuffs.Count > 0)
            {
                _sumValueParent.SetActive(true);
                _sumValue.text = string.Format("{0:f0}", valueWithSumm);
                _sumValueParent.name = counter.ToString("D3") + " SumValue";
                counter++;
            }
            else
            {
                // The subtotal row appears only when there is at least one addition.
                _sumValueParent.SetActive(false);
            }

            AppUtils.AdjustViewsCount(_shownMultiplyViews, _detailsTable.gameObject, _multiplyViewPrefab, orderedBuffsSecond.Count, true, counter);
            float multiplierRatioSum = 0;
            for (int i = 0; i < orderedBuffsSecond.Count; i++)
            {
                _shownMultiplyViews[i].Show(orderedBuffsSecond[i].Config, orderedBuffsSecond[i].Descriptor);
                multiplierRatioSum += orderedBuffsSecond[i].Config.Multiplier;
                counter++;
            }
            // Multipliers of the same order add together before they are applied. Continuing the
            // example, Second multipliers 0.1 and 0.2 give 150 * 1.3 = 195. With no Second buffs
            // the factor is 1 and the value stays 150.
            float totalIntermediateValue = valueWithSumm * (1 + multiplierRatioSum);
            // The intermediate row appears only when Third multipliers follow. With Second alone,
            // the final row already shows this same step.
            if (orderedBuffsSecond.Count > 0 && orderedBuffsThird.Count > 0)
            {
                _totalIntermediateParent.SetActive(true);
                _totalIntermediateValue.text = GetSummingText(valueWithSumm, multiplierRatioSum, totalIntermediateValue);
                _totalIntermediateParent.name = counter.ToString("D3") + " MultiplyValue";
                counter++;
            }
            else
            {
                _totalIntermediateParent.SetActive(false);
            }

            AppUtils.AdjustViewsCount(_shownMultiplyOrder3Views, _detailsTable.gameObject, _multiplyOrder3ViewPrefab, orderedBuffsThird.Count, true, counter);
            float multiplierRatioSum3 = 0;
            for (int i = 0; i < orderedBuffsThird.Count; i++)
            {
                _shownMultiplyOrder3Views[i].Show(orderedBuffsThird[i].Config, orderedBuffsThird[i].Descriptor);
                multiplierRatioSum3 += orderedBuffsThird[i].Config.Multiplier;
                counter++;
            }
            if (orderedBuffsThird.Count > 0 || orderedBuffsSecond.Count > 0)
            {
                _totalParent.SetActive(true);

                float firstV, summV, compV;
                // Example: with a Third multiplier of 0.5 the total is 195 * 1.5 = 292.5, starting
                // from the intermediate value. Without Third, the total row shows the Second step
                // from the subtotal. With no multipliers at all the total row is hidden, and the
                // subtotal (or the initial value) is the last row.
                if (orderedBuffsThird.Count > 0)
                {
                    firstV = totalIntermediateValue;
                    summV = multiplierRatioSum3;
                    compV = totalIntermediateValue * (1 + multiplierRatioSum3);
                }
                else
                {
                    firstV = valueWithSumm;
                    summV = multiplierRatioSum;
                    compV = totalIntermediateValue;
                }
                _totalValue.text = GetSummingText(firstV, summV, compV);
                _totalParent.name = counter.ToString("D3") + " MultiplyValue";
                counter++;
            }
            else
            {
                _totalParent.SetActive(false);
            }

            MonoBehaviourInstance.RepositionAfterSmallDelay(_detailsTable);
        }

		/// <summary>
		/// Only the percentage is formatted with no decimals. The start and result values use
		/// default float formatting. Example: (150, 0.3, 195) gives "150", the sign from
		/// signByValue, "30% = 195".
		/// </summary>
		static string GetSummingText(float initial, float multiply, float res)
		{
			return string.Format("{0} {1} {2:f0}% = {3}", 
				initial, StringUtils.signByValue(multiply), multiply * 100f, res);
		}

	    #endregion
    }
}
