/*
 * Page navigator that links a slider, a page-number input and prev/next buttons to a zero-based
 * current page. SetItemsCount or SetPagesCount sets the number of pages. With a slider, setup is
 * deferred by 0.3 s to size the collider and thumb before jumping to the page. All navigation goes
 * through SetPage. SetPage clamps the page, updates the widgets with _programmaticalChangeEnabled
 * set so their change callbacks are ignored, and raises OnPageChanged only for user-driven
 * changes. StartInd and EndInd give the item range of the current page.
 */
using UnityEngine;
using System;

public class PaginationView:MonoBehaviour
{
	/// <summary>
	/// -1 means not yet set, so the first SetPagesCount call never hits the early return.
	/// </summary>
	private int _pagesCount = -1;
	private int _currPage;

	[SerializeField] private float _minThumbSize = 10;

	[SerializeField] private UISlider _slider;
	[SerializeField] private UISprite _sliderScalableThumb;
	[SerializeField] private UIInput _currPageInput;
	[SerializeField] private GameObject _prevPageButton;
	[SerializeField] private GameObject _nextPageButton;

	[SerializeField] private bool _hideOrDisableButtons;

	private float _thumbSize;

	private bool _programmaticalChangeEnabled;

	private bool _firstSlliderChanged = true;

	[SerializeField]  private int _pageSize = 20;

	private int _itemsCount;

	public event Action<int> OnPageChanged;

	public int CurrPage
	{
		get {return _currPage;}
	}

	public void SetPagesCount(int pagesCount, int currPage)
	{
		if (_pagesCount == pagesCount && currPage == _currPage) return;
		// There is always at least one page, so the clamp range in SetPage is never empty. For
		// example, 0 items still gives 1 page.
		_pagesCount = Mathf.Max(1, pagesCount);

		if (_slider!=null)
		{
			_slider.enabled = _pagesCount>1;
			_slider.numberOfSteps = Mathf.Max(0, _pagesCount);

			// currPage is captured now and applied after the delay.
			MonoBehaviourInstance.ExecuteAfterDelay(0.3f, () => 
			{
				if (!_slider.gameObject.activeInHierarchy)
				{
					// If the slider is inactive when the delay ends, the count is reset so that
					// the next SetPagesCount call, even with the same values, runs the setup
					// again.
					_pagesCount = -1;
					return;
				}
				NGUITools.AddWidgetCollider(_slider.gameObject);

				var sliderCollider = _slider.GetComponent<BoxCollider>();

                if (_sliderScalableThumb != null)
                {
				    // Thumb width is the collider width divided by the page count, but never below
				    // the minimum. A width of 300 with 10 pages gives 30, and with 100 pages gives
				    // 3, which is raised to _minThumbSize.
				    _thumbSize = Mathf.Max(sliderCollider.size.x / _pagesCount, _minThumbSize);
				    _sliderScalableThumb.transform.localScale  = new Vector3(_thumbSize, _sliderScalableThumb.transform.localScale.y, _sliderScalableThumb.transform.localScale.z);
                }

				_programmaticalChangeEnabled = true;
					_slider.fullSize = sliderCollider.size;
					_slider.ForceInit();
				_programmaticalChangeEnabled = false;

				// Resetting to -1 stops SetPage from returning early when the page is unchanged,
				// so the widgets are redrawn without raising the event.
				_currPage = -1;
				SetPage(currPage, true);
			});
		}
        else
        {
            _currPage = -1;
            SetPage(currPage, true);
        }

		UpdateButtonsVisibility();
	}
	
	public void OnSliderChanged()
	{
		// The first slider change callback is always ignored.
		if (_firstSlliderChanged)
		{
			_firstSlliderChanged = false; return;
		}
		if (_programmaticalChangeEnabled) return;
		// The slider value from 0 to 1 maps to a page. With 5 pages, 0.6 * 4 = 2.4, which rounds
		// to page 2.
		var newPage = Mathf.RoundToInt(_slider.sliderValue * (_pagesCount-1));
		SetPage(newPage, false);
	}

	public void OnPageInputChanged()
	{
		if (_programmaticalChangeEnabled) return;
		int newPage;
		// Text that is not a number is replaced with the current page. Numbers out of range are
		// clamped by SetPage, so 7 with 5 pages becomes 4.
		if (!int.TryParse(_currPageInput.text, out newPage))
		{
			_programmaticalChangeEnabled = true;
			_currPageInput.text = _currPage.ToString();
			_programmaticalChangeEnabled = false;
			return;
		}

		SetPage(newPage, false);
	}

    public void OnNextPagePressed()
    {
		SetPage(_currPage+1, false);
    }

    public void OnPrevPagePressed()
    {
        SetPage(_currPage-1, false);
    }
    
    public void OnFirstPagePressed()
    {
        SetPage(0, false);
    }
    
    public void OnLastPagePressed()
    {
        SetPage(_pagesCount-1, false);
    }

	private void SetPage(int newPage, bool programmaticalChanges)
	{
		// With a single page, every request clamps to 0.
		newPage = Mathf.Clamp(newPage, 0, _pagesCount-1);
		if (newPage == _currPage) return;
		_currPage = newPage;

		_programmaticalChangeEnabled = true;
		if (_currPageInput!=null)
		{
			_currPageInput.text = _currPage.ToString();
		}
		if (_slider != null)
		{
			if (_pagesCount>1)
			{
				// Page 2 of 5 gives 2 / 4 = 0.5.
				_slider.sliderValue = (float) _currPage / (float)(_pagesCount-1);
			}
            else
            {
                _slider.sliderValue = 1;
            }
			if (_sliderScalableThumb !=null)
			{
				// The thumb is shifted by thumbSize * (1 - value), so page 0 is offset by the full
				// thumb width and the last page by 0.
				_sliderScalableThumb.transform.localPosition = new Vector3(_thumbSize*(1-_slider.sliderValue), _sliderScalableThumb.transform.localPosition.y, _sliderScalableThumb.transform.localPosition.z);
			}
		}

        UpdateButtonsVisibility();

        _programmaticalChangeEnabled = false;

		// Only user-driven changes notify listeners. Setup and count changes pass true.
		if (OnPageChanged!=null && !programmaticalChanges) OnPageChanged(_currPage);

	}

    private void UpdateButtonsVisibility()
    {
        // With a single page, both directions are unavailable.
        bool canGoNext = _currPage<_pagesCount-1 && _pagesCount>1;
		bool canGoPrev = _currPage>0 && _pagesCount>1;

		// When false, the buttons stay visible and only their UIButton is enabled or disabled.
		// When true, the whole button objects are shown or hidden.
		if (!_hideOrDisableButtons)
		{		
			if (_prevPageButton!=null)
			{
                var go = _prevPageButton.GetComponentInChildren<UIButton>();
                if (go!=null)
				    go.enabled = canGoPrev;
			}
			if (_nextPageButton!=null)
			{
				var go = _nextPageButton.GetComponentInChildren<UIButton>();
				if (go != null)
				    go.enabled = canGoNext;
			}
		}
		else
		{            
			if (_prevPageButton !=null)
			{
				_prevPageButton.SetActive(canGoPrev);
			}
			if (_nextPageButton!=null)
			{
				_nextPageButton.SetActive(canGoNext);                    
			}
		}
    }

	public void SetItemsCount(int itemsCount, bool resetPage)
	{
		_itemsCount = itemsCount;
		// Pages = ceil(items / pageSize). 45 items with a page size of 20 give 3 pages. resetPage
		// jumps to page 0, otherwise the current page is kept and clamped.
		SetPagesCount(Mathf.CeilToInt((float)itemsCount / (float)_pageSize), resetPage?0:CurrPage);
	}

	public int StartInd
	{
		get {return CurrPage * _pageSize;}
	}

	public int EndInd
	{
		get 
		{
			int start = StartInd;
			// On page 2 with 45 items, start is 40 and min(20, 5) = 5, so EndInd is 44. With 0
			// items it is -1, so CurrPageItemsCount is 0.
			return start + Mathf.Min(_pageSize, _itemsCount-start) - 1;
		}
	}

	public int CurrPageItemsCount
	{
		get {return EndInd-StartInd + 1;}
	}
}
