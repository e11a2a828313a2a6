/*
 * Shows one radar hex from its sector data by switching indicator objects on and off: inspection
 * state, own, enemy, ally and alien presence, asteroid cluster size, selection and exploration.
 * For sectors holding the player's asteroids it also places movement arrows, reusing pooled arrow
 * children and cloning extra ones from the first. The data is then handed to the listener on the
 * same game object, and any tutorial hook is named after the sector index.
 */
namespace AstroLords.UI.Oort
{
	using System.Collections.Generic;
	
	using Assets.Scripts.Base.Logic;
	
	using AstroLords.Domain.Base;
	using AstroLords.Domain.OortCloud;
	using AstroLords.Player;
	using AstroLords.Services;
	using AstroLords.Tutorial;
	
	using UnityEngine;
	
	public class RadarSectorDataObserver : BaseRecursiveDataTypeObserverBehaviour<RadarSectorInfo>
	{
		[SerializeField]
		private GameObject _objAlly;
		
		[SerializeField]
		private GameObject _objChecked;
		
		[SerializeField]
		private GameObject _objEnemy;
		
		[SerializeField]
		private GameObject _objLabel;
		
		[SerializeField]
		private GameObject _objLargeCluster;
		
		[SerializeField]
		private GameObject _objSmallCluster;
		
		[SerializeField]
		private GameObject _objOwn;
		
		[SerializeField]
		private GameObject _objAi;
		
		[SerializeField]
		private GameObject _objSelected;
		
		[SerializeField]
		private GameObject _objExplored;
		
		[SerializeField]
		private GameObject _objUnderExploration;
		
		[SerializeField]
		private GameObject _objInspecting;
		
		protected override void DataHasChanged(string key, RadarSectorInfo data)
		{
			base.DataHasChanged(key, data);
			
			int asts = data.countAsteroids;
			bool isInspected = data.inspected;
			bool isInspecting = data.inspecting;
			bool hasItems = (data.countActiveItems > 0);
			bool containsOwnAsteroid = data.containsItem(OortEntityType.USER_ASTEROID);
			bool containsAsteroids = (asts > 0);
			
			GameObjectUtils.setActive(_objChecked, isInspected);
			GameObjectUtils.setActive(_objInspecting, isInspecting);
			GameObjectUtils.setActive(_objOwn, containsOwnAsteroid);
			GameObjectUtils.setActive(_objEnemy, data.containsItem(OortEntityType.ENEMY_ASTEROID));
			GameObjectUtils.setActive(_objAlly, data.containsItem(OortEntityType.ALLY_ASTEROID));
			GameObjectUtils.setActive(_objAi, data.containsItem(OortEntityType.ALIEN_ASTEROID));
			
			GameObjectUtils.setActive(_objLabel, hasItems);
			// One or two asteroids show the small cluster; three or more show the large one.
			GameObjectUtils.setActive(_objSmallCluster, (containsAsteroids && asts <= 2));
			GameObjectUtils.setActive(_objLargeCluster, (containsAsteroids && asts > 2));
			
			GameObjectUtils.setActive(_objSelected, data.isSelected);
			// The selection tweens under the selection object are reset and replayed on every data
			// update, whether or not the sector is selected.
			List<UITweener> tw = new List<UITweener>(_objSelected.GetComponentsInChildren<UITweener>());
			tw.ForEach(delegate (UITweener t) 
			    {
				t.Reset();
				t.Play(true);
			});
			
			GameObjectUtils.setActive(_objExplored, data.explored);
			// Whether exploration is in progress comes from the current player's missions, not
			// from the sector data.
			GameObjectUtils.setActive(_objUnderExploration, PlayerModel.CurrPlayer.Missions.isSectorUnderExploration(data.id));
			
			handleOwnSector(_objOwn, containsOwnAsteroid, data);
			
			SetValueToListener(data, gameObject);
			
			TutorialControl tc = GetComponent<TutorialControl>();
			// Tutorial controls find this hex by its sector index.
			if(tc != null)
				tc.Name = "" + data.index;
		}
		
		/// <summary>
		/// Arrows are pooled: existing children named "arrow" are queued, one is taken for each own
		/// asteroid that has base info, and the first one serves as the template for clones when
		/// the queue runs out. Arrows still left in the queue afterwards are hidden, so stale
		/// arrows from an earlier update never stay visible.
		/// </summary>
		private void handleOwnSector(GameObject objOwn, bool isActive, RadarSectorInfo data)
		{
			if(!isActive)
				return;
			
			Queue<GameObject> arrows = new Queue<GameObject>(GameObjectUtils.recursiveChildsByName(objOwn, "arrow", true));
			
			if(arrows.Count == 0)
			{
				Debug.LogError("Not found Arrows for own sectors", this.gameObject);
				return;
			}
			
			GameObject prefab = arrows.Peek();
			
			foreach(SectorEntity entity in data.items)
			{
				// Only user asteroids with base info get an arrow.
				if(entity == null || (entity.type != OortEntityType.USER_ASTEROID || (entity as SectorWithBaseEntity).baseInfo == null))
					continue;
				
				SectorWithBaseEntity baseEntity = (entity as SectorWithBaseEntity);
				
				if(arrows.Count == 0)
				{
					Transform t = AppFactory.createGameObject(prefab.transform, prefab.transform.parent);
					
					t.name = "arrow";
					
					arrows.Enqueue(t.gameObject);
				}
				
				// An arrow is taken even for a base that is not moving; it stays hidden and is not
				// returned to the queue.
				Transform ct = arrows.Dequeue().transform;
				
				GameObjectUtils.setActive(ct, !(baseEntity.baseInfo.movementStorage.type == MovementType.NONE));
				
				if(!ct.gameObject.activeSelf)
					continue;
				
				// The arrow is positioned from the converted bearing -bearing + 90, the base's
				// speed and a length of six times the arrow's world x scale.
				OortUtils.handleLocalPositionByBearing(ct,
				                                       Vector3.zero,
				                                       -baseEntity.baseInfo.movementStorage.bearing + 90,
				                                       baseEntity.baseInfo.movementStorage.speed,
				                                       6f * ct.lossyScale.x);
			}
			
			
			foreach(GameObject arrow in arrows)
			{
				GameObjectUtils.setActive(arrow, false);
			}
			
		}
		
		
		private void OnClick()
		{
		}
	}
}
