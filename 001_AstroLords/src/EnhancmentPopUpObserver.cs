/*
 * Adjusts the enhancement pop-up layout to whether a starbase or a captain is being observed, and
 * closes the pop-up once a durable enhancement's delay has run out.
 */
using UnityEngine;
using AstroLords.Observers;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.Cards;

public class EnhancmentPopUpObserver : BaseRecursiveDataTypeObserverBehaviour<object>
{
	[SerializeField]
	private GameObject _hidedObject;
	[SerializeField]
	private GameObject _footer;
	[SerializeField]
	private UISlicedSprite _back;
	
	float _hangarFooterPosition = -365f;
	float _starbaserFooterPosition = -188f;
	
	protected override void DataHasChanged(string key, object data)
	{
		base.DataHasChanged (key, data);
		SetValueToListener(data, gameObject);
		Vector3 pos = _footer.transform.localPosition;
		Vector3 scale = _back.transform.localScale;
		
		// The starbase view hides _hidedObject and places the footer at -188 with the back sprite
		// 188 tall; the captain view shows it and uses -365 and 365.
		if(HangarFacade.uiController.IsStarBaseObserv)
		{
			_hidedObject.SetActive(false);
			pos.y = _starbaserFooterPosition;
			scale.y = Mathf.Abs(_starbaserFooterPosition);
		}
		else
		{
			_hidedObject.SetActive(true);
			pos.y = _hangarFooterPosition;
			scale.y = Mathf.Abs(_hangarFooterPosition);
		}

		_back.transform.localScale = scale;
		_footer.transform.localPosition = pos;

        var slot = data as EnhancementSlot;
        if (slot.enhancement is DurableCardModel)
        {
            // A remaining delay of zero or less closes the pop-up.
            if (slot.delayTime.Ticks <= 0)
            {
                PopUpController.Instance.closePopup();
            }
        }
	}
	
	public void Close()
	{
		PopUpController.Instance.closePopup();
	}
}
