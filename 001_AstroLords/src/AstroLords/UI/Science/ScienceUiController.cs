/*
 * Handles the science screen's button and drop actions: it opens info, confirm and premium popups,
 * edits the local study queue and sends learn, queue and activate requests to ScienceService.
 * Queue edits change the model's storage first, call updateScienceQueue and then send the whole
 * queue as a name list. The controller observes premium services from Init to Dealloc and
 * refreshes the premium binding on each notification; ScienceConfirmAcceleratePopUpData carries
 * the prepared message and science to the activation confirm popup.
 */
using System;
using System.Collections.Generic;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Services;
using UnityEngine;
using AstroLords.Observers;
using AstroLords.Premium;
using AstroLords.UI.Premium;
using AstroLords.UI.Science;
using Assets.Scripts.Base.Logic;

namespace AstroLords.UI.Science
{
    public class ScienceConfirmAcceleratePopUpData
    {
        public readonly ScienceInfo science;
        public readonly string message;

        public ScienceConfirmAcceleratePopUpData(string message, ScienceInfo science)
        {
            this.message = message;
            this.science = science;
        }
    }

}

public class ScienceUiController : BaseInternalController<AstroLords.Science.ScienceController>, IObserver
{
	public ScienceUiController()
		: base()
	{

	}

	public override void Init()
	{
		base.Init();
		BaseModel.PremiumServices.AddObserver(this);
	}

	public override void Dealloc()
	{
		base.Dealloc();
		BaseModel.PremiumServices.RemoveObserver(this);
	}

    public void updateActivePopUp()
    {
        GameObject popup = PopUpController.Instance.getActivePopUp();
        if (null == popup)
        {
            return;
        }

        // The active popup is refreshed by replaying its own key and data into DataChanged; a
        // popup without this behaviour is left as is.
        BaseObserverBehaviour behaviour = popup.GetComponent<BaseObserverBehaviour>();
        if (null == behaviour)
        {
            return;
        }

        behaviour.DataChanged(behaviour.Key, behaviour.Data);
    }

	public void onShowAllSciencesPopUpClick()
	{
		// Buffs are gathered first so the model's findedBuffs is current when the popup opens.
		controller.findScienceBuffs();
		PopUpController.Instance.showPopUp("Science/Science_ALL_popup");
	}

	public void onShowLearnSciencePopUpClick(ScienceQueueInfo science)
	{

	}

	public void onShowLearnSciencePopUpClick(ScienceInfo science)
	{
		// The studied science keeps its running times; any other science gets a start time
		// calculated before the popup shows it.
		if (!controller.model.isStudiedScience(science))
		{
			ScienceService.instance.calculateStartTimeForScience(science);
		}
		
		PopUpController.Instance.showPopUpWithData("Science/ScienceInfoPopup", science);
	}

	public void onLearnScienceClick(ScienceInfo science)
	{
		onLearnScienceClick(new ScienceQueueInfo(science));
	}

	public void onLearnScienceClick(ScienceQueueInfo scienceQueue)
	{
		// Confirmation is asked only when a different science is already being studied; with none
		// studied, or the same one, learning starts at once.
		if (null != controller.model.scienceStore.studiedScience && scienceQueue.science != controller.model.scienceStore.studiedScience)
		{
			PopUpController.Instance.showPopUpWithData("Science/Science_confirm_popup", scienceQueue);
			return;
		}
		
		OnLearnScienceConfirmed(scienceQueue);
	}
	
	public void onLearnScienceConfirmClick(ScienceQueueInfo science)
	{
		PopUpController.Instance.closePopup();

		OnLearnScienceConfirmed(science);
	}
	
	public void OnLearnScienceConfirmed(ScienceQueueInfo science)
	{
	    // Level 0 of astromovement also shows a tip alert; the learn request is sent by name in
	    // every case.
	    if (science.getName == "astromovement" && science.level == 0)
	    {
	        PopUpController.Instance.showAlertWithMessageKey("CHANGE_NAME_TIP");
	    }

		PopUpController.Instance.closePopup();

		ScienceService.instance.SendLearnScience(science.name);
	}
	
	public bool onAddScienceInQueueClick(ScienceInfo science)
	{
		return onAddScienceInQueueClick(science, -1);
	}

	public bool onAddScienceInQueueClick(ScienceInfo science, int index, bool isCheckOnPremium = true)
	{
		// Checks run in order: full queue, closed science, nothing being studied, then premium.
		// With nothing studied the science is learned directly instead of queued, before any
		// premium check.
		if (controller.model.scienceStore.studiedQueue.Count >= ConfigController.Instance.getConfig<ScienceConfig>().maxCountQueue)
		{
			PopUpController.Instance.showLocalizedMessage("SCIENCE_MESSAGES_NOT_ENOUGH_QUEUE");
			return false;
		}

		if (science.isClosed)
		{
			PopUpController.Instance.showLocalizedMessage("SCIENCE_MESSAGES_CLOSED");
			return false;
		}

		ScienceQueueInfo value = new ScienceQueueInfo(science, science.nextLevel);
		if (null == controller.model.scienceStore.studiedScience)
		{
			ScienceService.instance.SendLearnScience(value.name);
			return true;
		}

		// Passing isCheckOnPremium as false lets a non-premium player queue anyway.
		if (!controller.model.isPremuim && isCheckOnPremium)
		{
			string premiumMessage = AstroLordsLocalization.getValue("PREMIUM_BUY_ACCOUNT_FOR_SCINCE_QUEUE");
			PremiumServicesView.ShowBuyPremiumAccountProposition(premiumMessage);
			return false;
		}

        if (science.getName == "astromovement" && science.level == 0)
        {
            PopUpController.Instance.showAlertWithMessageKey("CHANGE_NAME_TIP");
        }
		// Negative or too large indexes append: with 2 queued items index 1 inserts between them,
		// while -1 or 5 adds at the end.
		if (index >= controller.model.scienceStore.studiedQueue.Count || index < 0)
		{
			controller.model.scienceStore.studiedQueue.Add(value);
		}
		else
		{
			controller.model.scienceStore.studiedQueue.Insert(index, value);
		}
		controller.model.scienceStore.updateScienceQueue();

		// The local queue is already changed and true is returned before the server answers; the
		// popup closes only on a successful reply.
		ScienceService.instance.SendSetQueue(GetScienceNamesList(controller.model.scienceStore.studiedQueue), (success) =>
		{
			if (success)
			{
				PopUpController.Instance.closePopup();
			}
		});
		return true;
	}
	
	public void OnPlusClick(GameObject sender)
	{
		string premiumMessage = AstroLordsLocalization.getValue("PREMIUM_BUY_ACCOUNT_FOR_SCINCE_QUEUE");
		PremiumServicesView.ShowBuyPremiumAccountProposition(premiumMessage, OnBuyPremiumResponse);
	}

	private void OnBuyPremiumResponse(bool success)
	{
        // Refreshes the premium binding whether or not the purchase succeeded.
        controller.model.IsPremiumProperty.dataChanged();
	}

	public void replaceSciencesInQueue(ScienceQueueInfo source, ScienceQueueInfo target)
	{
		controller.model.scienceStore.replaceSciencesInQueue(source, target);
		controller.model.scienceStore.updateScienceQueue();
		ScienceService.instance.SendSetQueue(GetScienceNamesList(controller.model.scienceStore.studiedQueue));
	}
	
	public void removeScienceFromQueue(ScienceQueueInfo source)
	{
		controller.model.scienceStore.studiedQueue.Remove(source);
		controller.model.scienceStore.updateScienceQueue();
		ScienceService.instance.SendSetQueue(GetScienceNamesList(controller.model.scienceStore.studiedQueue));
	}

	/// <summary>
	/// Keeps queue order, which is the order SendSetQueue receives.
	/// </summary>
	private static List<string> GetScienceNamesList(List<ScienceQueueInfo> sciences)
	{
		List<string> namesList = new List<string>();
		foreach (ScienceQueueInfo science in sciences)
		{
			namesList.Add(science.name);
		}
		return namesList;
	}

	public void onAccelerateScienceClick()
	{
		PopUpController.Instance.closePopup();
        // The buy proposition is deferred to the next frame, after the current popup has been
        // closed.
        MonoBehaviourInstance.ExecuteAtNextFrame(() =>
        {
            PremiumServicesView.ShowBuyServiceProposition(null, PremiumServicesConfig.AccelerateScienceServiceName, OnScienceAccelerated);
        });
	}

    private void OnScienceAccelerated(bool accelerated)
    {
        if (!accelerated)
        {
            return;
        }

        updateActivePopUp();
    }

	public void onActivateScienceClick(ScienceQueueInfo science)
	{
		
	}
	
	public void onActivateScienceClick(ScienceInfo science)
	{
        string label;
		// The cost comes from showedCurrentLevelConfig before activation and from
		// currentLevelConfig after; both use the same localized template with the science title.
		if (!science.isActivated)
		{
			label = string.Format(AstroLordsLocalization.getValue("ARE_YOU_SURE_TO_ACCELERATE_SCIENCE"),
                                  AstroLordsLocalization.getFormat("SCIENCES_{0}_TITLE", science.name),
                                  science.showedCurrentLevelConfig.deuterium);
		}
		else
        {
            label = string.Format(AstroLordsLocalization.getValue("ARE_YOU_SURE_TO_ACCELERATE_SCIENCE"),
                                  AstroLordsLocalization.getFormat("SCIENCES_{0}_TITLE", science.name),
                                  science.currentLevelConfig.deuterium);
        }

        PopUpController.Instance.showPopUpWithData("Science/Science_confirm_activate_popup", new ScienceConfirmAcceleratePopUpData(label, science));
	}
	
	public void onActivateScienceConfirmClick(ScienceInfo science)
	{
		// All popups are closed, not just the top one, before the activation request is sent.
		PopUpController.Instance.closeAllPopups();
		ScienceService.instance.SendActivateScience(science.name);
	}

	public void onBuyPremiumAccountClick(PremiumPopUpData data)
	{
		Debug.LogError("ScienceUiController.onBuyPremiumAccountClick");
	}

	public void OnTabInDevelopmentPressed()
	{
		PopUpController.Instance.showAlertWithMessageKey("SCIENCE_TAB_IN_DEVELOPMENT");
	}

	public void UpdateData(IObservable data)
	{
	    controller.model.IsPremiumProperty.dataChanged();
	}
}
