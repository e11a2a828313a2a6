/*
 * Holds the science scene's state for data binding: references to the view, internal controllers
 * and factory, the current science storage, the found buffs and computed values.
 * allSciencesPointValue, acceleratedScienceValue and isPremuim are read live from services on each
 * get and ignore writes, so their BindingProperty objects serve to tell consumers to read again.
 */
using System;
using System.Collections.Generic;
using AstroLords.Domain;
using AstroLords.Domain.Account;
using AstroLords.Premium;
using UnityEngine;

using AstroLords.UI.Science;

[Serializable]
public class ScienceModel : IBindable, IModelBindable, IDealloc
{
    public ScienceModel()
    {
        // Each BindingProperty wraps a getter and setter lambda over the matching property; the
        // setters have no effect because those properties' setters are empty.
        allSciencesPointValueProperty = new BindingProperty<float>(() => { return allSciencesPointValue; },
                                                                   (value) => { allSciencesPointValue = value; });
        acceleratedScienceValueProperty = new BindingProperty<int>(() => { return acceleratedScienceValue; },
                                                                   (value) => { acceleratedScienceValue = value; });
        IsPremiumProperty = new BindingProperty<bool>(() => { return isPremuim; },
                                         (value) => { isPremuim = value; });
    }

    public void Dealloc()
	{

	}
	
	public ScienceView view {get; set;}
	public ScienceUiController uiController {get; set;}
	public AstroLords.Science.DragDropController dragDropController {get; set;}
	public TimeScienceController timeScienceController {get; set;}
	public AppFactory factory{get; set;}

	/// <summary>
	/// Backing field for scienceStore; ScienceController replaces it with ScienceService's storage
	/// on each storage update event.
	/// </summary>
	[SerializeField]
	private ScienceStorageInfo _scienceStore;
    [Bindable]
    public virtual ScienceStorageInfo scienceStore
    {
        get { return _scienceStore; }
        set { _scienceStore = value; }
    }
    [SerializeField]
    private bool _isAccelerateScience;


	public readonly BindingProperty<float> allSciencesPointValueProperty;

	public readonly BindingProperty<bool> IsPremiumProperty;

	[Bindable] 
	public virtual float allSciencesPointValue
	{
		get { return AstroLords.Services.BaseService<AstroLords.Services.ScienceService>.instance.allSciencesPointValue; }
        set { }
	}
	
	[Bindable] 
	public virtual List<SortedBuffsContainer> findedBuffs { get; set; }

	[Bindable]
	public virtual bool isAccelerateScience { get; set; }

	public readonly BindingProperty<int> acceleratedScienceValueProperty;

    [Bindable]
    public virtual int acceleratedScienceValue
    {
        get
        {
	        int value = 0;
            List<AstroLords.Buffs.Buff> buffs = AppUtils.getBuffsContainsName(ScienceConstants.kAccelerateScienceBuffName);
            foreach (AstroLords.Buffs.Buff buff in buffs)
            {
                if (null != buff.Descriptor && buff.Descriptor.descriptorType == EntityType.PremiumService)
                {
                    // Only buffs whose descriptor is a premium service count; each multiplier is
                    // scaled by 100 and truncated to int.
                    value += (int) (buff.Config.Multiplier * 100);
                }
            }
            
            // The result is never below 25: multipliers 0.1 and 0.05 give 15, reported as 25,
            // while 0.5 gives 50.
            return Mathf.Max(value, 25);
		}
        set { }
	}

    //***********************************
    //************** OPERATIONS 
    //***********************************

	public bool isStudiedScience(ScienceInfo science)
	{
		// Compares references and is false while no storage is set.
		return null != _scienceStore && _scienceStore.studiedScience == science;
	}

    //***********************************
    //************** BINDINGS 
    //***********************************

    [Bindable]
    public virtual bool isPremuim
    {
        get
        {
            PremiumService premiumService = Assets.Scripts.Base.Logic.BaseModel.PremiumServices.GetPremiumAccountOrSubscriptionService();
            // Premium means a premium account or subscription service exists and is not expired.
            if (null == premiumService || (premiumService as DurablePremiumService).Expired)
            {
                return false;
            }
            
            return true;
        }
        set{}
    }
}
