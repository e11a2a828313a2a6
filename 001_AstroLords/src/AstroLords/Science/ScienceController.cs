/*
 * Runs the science scene: it wires the scene model to its view, three internal controllers and a
 * factory, keeps the model's storage and acceleration state in step with service events, and
 * groups research-point buffs per base for the all-sciences popup. Buff, premium and science
 * service notifications each end in a handler that refreshes model fields, recomputes the studied
 * science's full duration through TimeScienceController and fires binding changes. Each LateUpdate
 * drives the timer controller, which reads the storage this controller places on the model.
 */
using System;
using System.Collections.Generic;
using AstroLords.Buffs;
using AstroLords.Configs;
using AstroLords.Domain.Account;
using AstroLords.Domain.Base;
using AstroLords.Services;
using AstroLords.UI.Science;
using AstroLords.Domain;

using UnityEngine;

using Assets.Scripts.Clean.Configuration;
using AstroLords.Premium;
using AstroLords.Base;
using AstroLords.Player;
using static AstroLords.Services.AppService;
using Assets.Scripts.Base.Logic;
using AstroLords.UI.Premium;

namespace AstroLords.Science
{
	public sealed class ScienceController : BaseTypeSceneController<ScienceModel, ScienceView>
	{
		public ScienceController()
			: base()
		{

		}

		protected override void Init()
		{
			base.Init();

			// Internal controllers reach the factory and each other through the model
			// (DragDropController uses model.factory and model.uiController), so this wiring must
			// happen before any drag or UI call.
			_model.view = _view;
			_model.dragDropController = InitInternalController<DragDropController>();
			_model.timeScienceController = InitInternalController<TimeScienceController>();
			_model.uiController = InitInternalController<ScienceUiController>();
			
			_model.factory = new AppFactory();
        }

		public override void OnDisable()
		{
			base.OnDisable();
		}
		
		public override void mainRequest()
		{
			// Premium state is refreshed first, and its full-delay step returns early while the
			// model has no storage yet; spent points are then caught up from the service's
			// storage, which is finally copied into the model.
			OnLoadPremiumServices();
			TimeScienceController.updateStudiedScienceStartTime(ScienceService.instance.Storage);
			OnScienceStorageUpdated();
		}
		
		public void onCloseScience()
		{
			PopUpController.Instance.closePopup();
		}

		public override void OnClose()
		{
			// Camera, GUI root and this controller's own GameObject are destroyed before the base
			// close logic runs.
			MonoBehaviour.Destroy(_view.mainCamera);
			MonoBehaviour.Destroy(_view.baseGui);

			MonoBehaviour.Destroy(gameObject);

			base.OnClose();
		}

		//***********************************
		//************** NOTIFICATIONS 
		//***********************************

		protected override void registerNotifications()
		{
			// Buff updates and premium-service loads share one handler; each subscription here has
			// a matching removal in unRegisterNotifications.
			BuffsController.OnBuffsUpdated += OnLoadPremiumServices;
			ScienceService.OnScienceStorageUpdated += OnScienceStorageUpdated;
			PremiumServiceOld.OnLoadPremiumServices += OnLoadPremiumServices;
			PremiumServiceOld.OnBuyPremiumService += OnBuyPremiumService;

			base.registerNotifications ();
		}
		
		protected override void unRegisterNotifications()
		{
			BuffsController.OnBuffsUpdated -= OnLoadPremiumServices;
			ScienceService.OnScienceStorageUpdated -= OnScienceStorageUpdated;
			PremiumServiceOld.OnLoadPremiumServices -= OnLoadPremiumServices;
			PremiumServiceOld.OnBuyPremiumService -= OnBuyPremiumService;

			base.unRegisterNotifications ();
		}


		//***********************************
		//************** Public Properties 
		//***********************************

		public TimeScienceController timeScienceController
		{
			get
			{
				return _model.timeScienceController;
			}
		}

		public ScienceUiController uiController
		{
			get
			{
				return _model.uiController;
			}
		}

		//***********************************
		//************** OPERATIONS 
		//***********************************

		public void findScienceBuffs()
		{
			BaseInfo currentBaseInfo;
			List<BuffsContainer> constantBuffsContainerList = new List<BuffsContainer>();
			
			foreach (Buff buff in AstroLords.Player.BaseView2.ShownPlayer.Buffs.GetBuffs())
			{
				if (buff.Config.Name != ScienceConstants.kAccelerateScienceBuffName)
				{
					continue;
				}
				
				// Each acceleration buff becomes a container keyed to its base, or to the wildcard
				// predicate when the buff's BASE_ID predicate type is Any.
				string predicate = "/BASE_ID/" + buff.GetValueByMacrosPredicate(BuffConfig.MacrosPredicate.BASE_ID) + "/RESEARCH_POINTS_GENERATION/";
				if(buff.Config.GetPredicateType(BuffConfig.MacrosPredicate.BASE_ID) == BuffConfig.MacrosConfigType.Any) {
					predicate = string.Format("/BASE_ID/*/RESEARCH_POINTS_GENERATION/");
				}

				BuffsContainer buffContainer = new BuffsContainer(predicate, buff.Config.Addition, buff.Config.Multiplier, buff.Descriptor);
				constantBuffsContainerList.Add(buffContainer);
			}
			
			List<long> baseIdList = new List<long>();
			
			string buffDescriptor;
			foreach (ExtendedBaseInfo baseModelInfo in BasesService.instance.Bases.Values)
			{
				// A base without a main building is described with level 1 and building id 0.
				int mainBuildingLevel = 1;
				var mainBuilding = baseModelInfo.getBuildingByType(EntityType.MainBuilding);
				if (mainBuilding != null)
				{
				    mainBuildingLevel = mainBuilding.Level;
				}

				buffDescriptor = string.Format("/{0}/{1}/{2}/", "BASE_ID", baseModelInfo.id,
				    "RESEARCH_POINTS_GENERATION");
				BuffsContainer buffContainer = new BuffsContainer(buffDescriptor,
				                                                  BasesConfig.Instance.GetBaseConfig(baseModelInfo.Type).ResearchPointsGeneration,
				                                                  0,
				                                                  new BuildingDescriptor(EntityType.MainBuilding, mainBuildingLevel, mainBuilding != null ? mainBuilding.id : 0));
				
				// Once the list is non-empty every later base container goes to the front together
				// with its id, so base containers and baseIdList share indexes. For example buffs
				// [A] and bases 1 then 2 give [base2, base1, A] and ids [2, 1].
				if (constantBuffsContainerList.Count > 0)
				{
					constantBuffsContainerList.Insert(0, buffContainer);
					
					if (baseModelInfo.id == 0)
					{
						Debug.LogError("currentBaseInfo.id was not set.");
					}
					baseIdList.Insert(0, baseModelInfo.id);
				}
				else
				{
					constantBuffsContainerList.Add(buffContainer);
					if (baseModelInfo.id == 0)
					{
						Debug.LogError("currentBaseInfo.id was not set.");
					}
					baseIdList.Add(baseModelInfo.id);
				}
			}
			
			Dictionary<long, SortedBuffsContainer> constantSortedBuffsByBuilding = new Dictionary<long, SortedBuffsContainer>();
			
			foreach (IReadonlyBaseModel baseInfo in PlayerModel.CurrPlayer.Bases)
			{
                // The clone is used only for AppliesTo tests and destroyed after the inner loop.
                BuffableInt scienceGenerationBuff = baseInfo.ScienceGenerationBuffClone;
				
				foreach (BuffsContainer buffsContainer in constantBuffsContainerList)
				{
					if (buffsContainer.FullPredicate.Contains("BASE_ID/*"))
					{
						continue;
					}

					// Each non-wildcard container is wrapped in a Buff with an empty macro map to
					// test it against this base; matches are added under the base's Id, creating
					// the group on first match.
					Buff buff = new Buff(buffsContainer, new Dictionary<BuffConfig.MacrosPredicate, long>());
					if (!buff.AppliesTo(scienceGenerationBuff))
					{
						continue;
					}

					if (!constantSortedBuffsByBuilding.ContainsKey(baseInfo.Id))
					{
						currentBaseInfo = AppUtils.GetBaseInfoByIndex(baseInfo.Index);
						constantSortedBuffsByBuilding.Add(baseInfo.Id, new SortedBuffsContainer(currentBaseInfo));
					}
					
					constantSortedBuffsByBuilding[baseInfo.Id].AddBuff(buffsContainer);
				}
                scienceGenerationBuff.Destroy();
			}
			
			buffDescriptor = string.Format("/{0}/*/{1}/", "BASE_ID", "RESEARCH_POINTS_GENERATION");
			for (int index = 0; index < constantBuffsContainerList.Count; index++)
			{
				BuffsContainer buffsContainer = constantBuffsContainerList[index];
				// Only containers with exactly the wildcard predicate pass; they lie after all
				// base containers, so index is at least baseIdList.Count and they are grouped
				// under long.MaxValue.
				if (!buffsContainer.FullPredicate.Equals(buffDescriptor))
				{
					continue;
				}
				
				long baseId;
				if (baseIdList.Count > index) {
					baseId = baseIdList[index];
				}
				else {
					baseId = long.MaxValue;
				}
				
				if (!constantSortedBuffsByBuilding.ContainsKey(baseId))
				{
					currentBaseInfo = BasesService.instance.GetBaseInfo(baseId);
					constantSortedBuffsByBuilding.Add(baseId, new SortedBuffsContainer(currentBaseInfo));
				}
				
				constantSortedBuffsByBuilding[baseId].AddBuff(buffsContainer);
			}

			// ScienceUiController calls this right before opening the all-sciences popup.
			_model.findedBuffs = DictionaryUtils.convertToList(constantSortedBuffsByBuilding);
		}

		#region Overrides

		protected override void LateUpdate()
		{
			base.LateUpdate();
			_model.timeScienceController.update();
		}

		#endregion

		#region Notifications

		void OnLoadPremiumServices()
		{
			// The acceleration flag is recomputed, bound values are refreshed and the studied
			// science's full duration is recomputed from the current points rate.
			_model.isAccelerateScience = IsScienceAccelerated();
			_model.allSciencesPointValueProperty.dataChanged();
			_model.acceleratedScienceValueProperty.dataChanged();
			TimeScienceController.updateStudiedScienceFullDelay(_model.scienceStore);
		}

		private bool IsScienceAccelerated()
		{
			// True as soon as one base of the current player has the acceleration service active
			// and not suspended.
			foreach (IReadonlyBaseModel model in PlayerModel.CurrPlayer.Bases)
			{
				if (BaseModel.PremiumServices.IsActiveOnBase(PremiumServicesConfig.AccelerateScienceServiceName, model.Id)
				    && !BaseModel.PremiumServices.IsSuspendedOnBase(PremiumServicesConfig.AccelerateScienceServiceName, model.Id))
				{
					return true;
				}
			}

			return false;
		}

		void OnBuyPremiumService(PremiumPopUpData data)
		{
			// Buying acceleration triggers a base data reload; any other service name is logged as
			// an error.
			if (data.PremiumServiceName == PremiumServicesConfig.AccelerateScienceServiceName)
			{
				BaseService.LoadBaseDatas();
			}
			else
			{
				Debug.LogError("ScienceController.OnBuyPremiumService");
			}			
		}

		void OnScienceStorageUpdated()
		{
			// Takes the new storage, recomputes the full duration, then forces an immediate timer
			// tick without the client update step and refreshes the active popup.
			_model.scienceStore = ScienceService.instance.Storage;

			TimeScienceController.updateStudiedScienceFullDelay(_model.scienceStore);
			_model.timeScienceController.updateNow(false);
			PopUpController.Instance.updateActivePopUpData();
		}

		#endregion
	}
}
