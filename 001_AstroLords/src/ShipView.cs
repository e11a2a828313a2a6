/*
 * Drives a ship's visuals each frame from the ShipBase on the same object: displayed HP and shield
 * values, shield sphere scale, minimap position, a charge-up effect before shooting, turning,
 * shield hits and a timed dissolve between visible and invisible. Callers push state in through
 * SetHP, SetShieldSize, IsVisible, StartPreparingToShoot and similar methods, and Update advances
 * it. Init must run before any visibility change, because it builds the normal and dissolve
 * material pairs that the visibility code indexes in step with modelRenderers. Subclasses hook in
 * through the virtual SetHP, PrepareToMove, StopMoving, InitAnimations and Update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AstroLords.Domain;
using Assets.Scripts.AstroLords.Library;
using Assets.Scripts.AstroLords.Config;

/// <summary>
/// view компонент для корабля без дополнительной логики
/// для корабля на основе StarbaseBase нужен этот компонент
/// для корабля на основе StarbaseChild нужен MainGunView
/// </summary>
public class ShipView : MonoBehaviour, IValidatable
{
	#region SERIALIZED FIELD

	[SerializeField]
	protected Transform _shieldSphere;
	[SerializeField]
	protected Transform _shipTransform;
	#endregion

	#region PRIVATE FIELDS

	const float PreparingToShootEffectDuration = 2f;

	/// <summary>
	/// Renderer of the shield sphere's first child; shield hits are parented to that child and take
	/// its color.
	/// </summary>
	private Renderer _outerShield;
	private PoolItem _subSpaceModel;

	private bool _isClosed = true;
	private bool _isVisible = true;

	protected ShipBase _shipBase;

	/// <summary>
	/// Created by the first SetHP, so ShownHP reports 0 until then.
	/// </summary>
	protected IndissolubleNumber _currVisualHP;
	private IndissolubleNumber _currShieldVisualSize;
	[SerializeField]
	private GameObject _PowerGather;
	/// <summary>
	/// Time.time when the charge-up started; -1 once the effect has been hidden.
	/// </summary>
	float _lastShootPreparationStart;
	bool _endReceived;
	#region disappear
	[SerializeField]
	private List<Renderer> modelRenderers;
	/// <summary>
	/// A transition lasts _visibilityTransitionDuration client ticks from its start time, toward
	/// visible or invisible; _minVisibility is the floor it fades to.
	/// </summary>
	private bool _visibilityTransitionExists = false;
	private bool _visibilityTransitionToVisible = false;
	private long _visibilityTransitionStartTime;
	private bool _fullyVisible = true;
	private const long _visibilityTransitionDuration = 2000; //ms
	/// <summary>
	/// Parallel to modelRenderers: index i holds renderer i's own material and its dissolve-shader
	/// copy.
	/// </summary>
	List<Material> _fullyVisibleMaterials;
	List<Material> _partlyVisibleMaterials;
	float _minVisibility = 0f;

	//при игнорировании будет плохо смотреться: скачущие цвета, неидеальная прозрачность
	const float partlyDisappearingOffsetSpeed = 0.3f;
	const float partlyDisappearingMinVisibility = 0.8f;
	float _noiseOffset;
	#endregion
	[SerializeField]
	Transform _circlePlane;
	Material _circleMaterial;
	int _visualRadius;
	#region shield hits
	List<ShieldHitView> _shieldHits;

	#endregion
	#endregion

	#region IValidatable implementation
	/// <summary>
	/// Returns an empty string when modelRenderers is set and has no null entries, otherwise an
	/// error message.
	/// </summary>
	string IValidatable.Validate()
	{
		if (modelRenderers == null)
		{
			return "modelRenderers == null, its invalid, this list should contain all renderers used to render ship mesh";
		}

		foreach (var modelRenderer in modelRenderers)
		{
			if (modelRenderer.ToString() == "null")
			{
				return "modelRenderers list contains 'null', its invalid, this list should contain all renderers used to render ship mesh";
			}
		}
		return string.Empty;
	}
	#endregion

	#region shield/hp

	public Renderer OuterShield
	{
		get
		{
			return _outerShield;
		}
	}

	private void InitHP(int _initialHP)
	{
		_currVisualHP = new IndissolubleNumber(2.2f, _initialHP);
	}

	/// <summary>
	/// The first call creates the displayed value at hp; later calls only set a new target, which
	/// UpdateHP advances each frame.
	/// </summary>
	public virtual void SetHP(int hp)
	{
		if (_currVisualHP == null)
		{
			InitHP(hp);
		}
		else
		{
			_currVisualHP.SetTargetValue(hp, false);
		}
	}

	public void UpdateHP()
	{
		_currVisualHP.Update();
	}

	public int ShownHP
	{
		get
		{
			return _currVisualHP != null ? _currVisualHP.IntValue : 0;
		}
	}

	private void InitShield(int _initialSize)
	{
		_currShieldVisualSize = new IndissolubleNumber(1.3f, _initialSize);
	}

	public virtual void SetShieldSize(int size)
	{
		if (_currShieldVisualSize == null)
		{
			InitShield(size);
		}
		else
		{
			_currShieldVisualSize.SetTargetValue(size, false);
		}
	}

	public void UpdateShield()
	{
		if (_currShieldVisualSize == null)
		{
			return;
		}
		_currShieldVisualSize.Update();
		// E.g. a displayed shield of 150 on a ship of size 50 scales the sphere to 3.
		_shieldSphere.localScale = Vector3.one * _currShieldVisualSize.FloatValue / _shipBase.ShipSize;
	}

	public int ShownShield
	{
		get
		{
			return _currShieldVisualSize.IntValue;
		}
	}

	/// <summary>
	/// The larger of the shield's target size and the ship size; target 40 and size 60 give 60.
	/// </summary>
	public int ShipSizeOnServer
	{
		get
		{
			return Mathf.Max(_currShieldVisualSize.IntTargetValue, _shipBase.ShipSize);
		}
	}
	#endregion

	/// <summary>
	/// false takes a subspace overlay from the resource container and keeps it; true returns it to
	/// the pool.
	/// </summary>
	public bool IsEnabled
	{
		set
		{
			if (value)
			{
				Pool.Instance.Push(_subSpaceModel);
			}
			else
			{
				_subSpaceModel = BattleResourceContainer.Instance.GetSubSpaceShipOverlayGameObject();
			}
		}
	}

	public void StartPreparingToShoot()
	{
		_lastShootPreparationStart = Time.time;
		_endReceived = false;
		if (_PowerGather != null)
			_PowerGather.SetActive(true);
	}
	public void StopPreparingToShoot()
	{
		_endReceived = true;
	}
	/// <summary>
	/// The effect hides only after StopPreparingToShoot and at least PreparingToShootEffectDuration
	/// seconds after the start: started at 10 s and stopped at 10.5 s, it hides at 12 s; stopped at
	/// 13 s, on the next frame.
	/// </summary>
	void UpdatePreparingToShoot()
	{
		if (!_endReceived || _lastShootPreparationStart < 0)
		{
			return;
		}

		if (_lastShootPreparationStart + PreparingToShootEffectDuration > Time.time)
		{
			return;
		}
		_lastShootPreparationStart = -1;
		if (_PowerGather != null)
			_PowerGather.SetActive(false);
	}
	/// <summary>
	/// Effect off and no stop pending, so nothing changes until the next start and stop.
	/// </summary>
	void InitPreparingToShoot()
	{
		_lastShootPreparationStart = 0;
		_endReceived = false;
		if (_PowerGather != null)
			_PowerGather.SetActive(false);
	}
	#region MonoBehaviour part
	/// <summary>
	/// Requires _shieldSphere to have a child and a ShipBase on the same object; other methods read
	/// _shipBase.
	/// </summary>
	private void Awake()
	{
		_outerShield = _shieldSphere.GetChild(0).gameObject.GetComponent<Renderer>();
		_shipBase = GetComponent<ShipBase>();
		InitVisualRadius();
		InitShieldHits();
	}

	private void OnEnable()
	{
	}

	private void OnDisable()
	{
		RemoveFromMinimap();
	}
	#endregion

	#region minimap

	public void AddToMinimap()
	{
		// Ships with id -1, or whose type and preset are not shown on the minimap, are never
		// added.
		if (!ShipModel.IsShownOnMinimap(_shipBase.Type, _shipBase.ShipPreset) || _shipBase.Id == -1)
		{
			return;
		}
		MiniMapController.AddItem(_shipBase.Id, _shipBase.Type, _shipBase.IsCurrent, _shipBase.UserTeam, _shipTransform.position, _shipTransform.right);
	}

	public void RemoveFromMinimap()
	{
		if (!ShipModel.IsShownOnMinimap(_shipBase.Type, _shipBase.ShipPreset))
		{
			return;
		}
		MiniMapController.RemoveItem(_shipBase.Id);
	}

	private void UpdatePos()
	{
		if (ShipModel.IsShownOnMinimap(_shipBase.Type, _shipBase.ShipPreset) && IsVisible)
		{
			MiniMapController.UpdateItem(_shipBase.Id, _shipTransform.position, _shipTransform.right);
		}
	}
	#endregion

	/// <summary>
	/// Debug circles show ship size in red, displayed shield in blue and, when set, the visual
	/// radius in green.
	/// </summary>
	protected virtual void Update()
	{
		UpdateVisibility();
		UpdateHP();
		UpdateShield();
		UpdatePos();
		UpdatePreparingToShoot();

		if (AppGlobalVariables.DebugDrawGeometryInBattle)
		{
			DebugPanel.DrawCircle(transform.position, _shipBase.ShipSize, Color.red, 0);
			DebugPanel.DrawCircle(transform.position, ShownShield, Color.blue, 0);
			if (_visualRadius > 0)
				DebugPanel.DrawCircle(transform.position, _visualRadius, Color.green, 0);
		}
	}

	public void RotateShip(float angle)
	{
		if (Mathf.Abs(angle) < 0.1f)
		{
			Debug.Log("hi");
		}
		StartCoroutine(RotateShipCoroutine(angle));
	}

	public void OnRespawned()
	{
		AddToMinimap();
		InitAnimations();

		if (_shipBase.IsCurrent && BattleGUI.Instance != null)
		{
			BattleGUI.Instance.currentShipGui.ActivateShipGui();
		}
	}

	public void HideGun()
	{
	}
	public virtual void OnShieldReload()
	{
	}
	public virtual void PrepareToMove(int angle)
	{
		StartCoroutine(RotateShipCoroutine(angle));
	}

	public virtual void StopMoving()
	{
		if (IsVisible && ShipModel.IsShownOnMinimap(_shipBase.Type, _shipBase.ShipPreset))
		{
			MiniMapController.UpdateItem(_shipBase.Id, _shipTransform.position, _shipTransform.right);
		}
	}

	protected virtual void InitAnimations()
	{
	}

	/// <summary>
	/// Turns the model to angle over duration, 0.8 seconds, updating the minimap each frame.
	/// </summary>
	private IEnumerator RotateShipCoroutine(float angle)
	{
		float duration = partlyDisappearingMinVisibility;
		float time = 0;
		Quaternion fromRotation = Quaternion.Euler(_shipTransform.eulerAngles);
		float xAngle = 0;
		// Negative angles move into 0 to 360; angles between 90 and 270 are negated and flipped
		// 180 degrees around x, so 180 becomes x 180, z -180, while -45 becomes 315 with x 0.
		if (angle < 0)
		{
			angle += 360;
		}
		if (angle > 90 && angle < 270)
		{
			angle = -angle;
			xAngle = 180;
		}
		else
		{
			xAngle = 0;
		}
		var toRotation = Quaternion.Euler(xAngle, 0, angle);

		float t = 0;
		while (t <= 1)
		{
			_shipTransform.rotation = Quaternion.Lerp(fromRotation, toRotation, t);
			time += Time.deltaTime;
			t = time / duration;
			if (IsVisible && ShipModel.IsShownOnMinimap(_shipBase.Type, _shipBase.ShipPreset))
			{
				MiniMapController.UpdateItem(_shipBase.Id, _shipTransform.position, _shipTransform.right);
			}
			yield return new WaitForEndOfFrame();
		}
		// The loop exits once t passes 1, before the last lerp reaches it, so the exact target is
		// set here.
		_shipTransform.rotation = toRotation;
	}
	
	public bool IsVisible
	{
		get
		{
			return _isVisible;
		}
		set
		{
			if (gameObject == null)
			{
				return;
			}
			bool prevVisible = _isVisible;
			_isVisible = value;
			// Includes inactive children; renderers of effect views are left untouched so effects
			// keep their own visibility.
			Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>(true);

			var effects = _shipBase.GetEffectViews();
			List<Renderer> effectsRenderers = new List<Renderer>();
			foreach (var effect in effects)
			{
				effectsRenderers.AddRange(effect.GetComponentsInChildren<Renderer>());
			}

			foreach (var renderer in renderers)
			{
				if (!effectsRenderers.Contains(renderer))
				{
					renderer.enabled = value;
				}
			}

			// Hiding disables the model renderers above, but StartMakingInvisible swaps in the
			// dissolve materials and turns them back on so the fade can play; UpdateVisibility
			// switches them off when it ends.
			if (value)
			{
				StartMakingVisible();
			}
			else
			{
				StartMakingInvisible();
			}
			// Show and Hide run only on an actual change; Hide(false) leaves the controlled ship's
			// GUI in place.
			if (prevVisible != _isVisible)
			{
				if (_isVisible)
				{
					Show();
				}
				else
				{
					Hide(false);
				}
			}
		}
	}

	/// <summary>
	/// Each dissolve material copies the main texture of its renderer's material and shares the
	/// container's noise texture.
	/// </summary>
	private void AwakeDisappearing()
	{
		_fullyVisibleMaterials = new List<Material>();
		_partlyVisibleMaterials = new List<Material>();
		int i = 0;
		foreach (var modelRenderer in modelRenderers)
		{
			{
				_fullyVisibleMaterials.Add(modelRenderer.material);

				Material material = new Material(Shader.Find("Astrolords/DisapearingShader"));
				material.SetTexture("_MainTex", _fullyVisibleMaterials[i].GetTexture("_MainTex"));
				material.SetTexture("_Noise", BattleResourceContainer.Instance.GetNoiseTexture());
				_partlyVisibleMaterials.Add(material);
				i++;
			}
		}
	}

	private void InitDisappearing()
	{
		if (_fullyVisibleMaterials == null)
		{
			AwakeDisappearing();
		}
		_visibilityTransitionExists = false;
		_visibilityTransitionToVisible = false;
		_visibilityTransitionStartTime = -1;
		_fullyVisible = true;
		if (_outerShield != null)
		{
			_outerShield.enabled = true;
		}
		SetVisibilityMaterial(true);
		_noiseOffset = 0f;
	}

	private void InitDisappearingEffect()
	{
		_visibilityTransitionExists = true;
		_visibilityTransitionToVisible = false;
		_visibilityTransitionStartTime = AppGlobalVariables.ClientTick;
		_fullyVisible = false;
		SetVisibilityMaterial(false);

		_noiseOffset = 0f;
	}

	private void SetVisibilityMaterial(bool fullyVisible)
	{
		int i = 0;
		foreach (var modelRenderer in modelRenderers)
		{
			{
				modelRenderer.material = fullyVisible ? _fullyVisibleMaterials[i] : _partlyVisibleMaterials[i];
				modelRenderer.enabled = true;
				i++;
			}
		}
	}

	/// <summary>
	/// Fades only down to 0.8 and spawns no disappearing blink.
	/// </summary>
	public void StartMakingPartlyInvisible()
	{
		InitDisappearingEffect();
		_minVisibility = partlyDisappearingMinVisibility;
	}

	private void StartMakingInvisible()
	{
		InitDisappearingEffect();
		_minVisibility = 0f;

		PoolItem effect = BattleResourceContainer.Instance.CreateDisappearingBlink();
		effect.transform.position = transform.position;
	}

	/// <summary>
	/// Keeps the current materials; the normal ones return when the transition completes.
	/// </summary>
	public void StartMakingVisible()
	{
		_visibilityTransitionExists = true;
		_visibilityTransitionToVisible = true;
		_visibilityTransitionStartTime = AppGlobalVariables.ClientTick;
	}

	private void UpdateVisibility()
	{
		if (!_visibilityTransitionExists)
		{
			// With no transition but dissolve materials still applied, as after a partial fade,
			// only the noise scrolls.
			if (!_fullyVisible)
			{
				//отдельная версия Update() для сдели _minVisibility > 0
				UpdateDisappearingAnimation();
			}
			return;
		}

		// Progress from 0 to 1 over 2000 ticks of ClientTick.
		float transition = (AppGlobalVariables.ClientTick - _visibilityTransitionStartTime) / (float)_visibilityTransitionDuration;
		if (transition >= 1)
		{
			_visibilityTransitionExists = false;
			if (_visibilityTransitionToVisible)
			{
				SetVisibilityMaterial(true);
				_fullyVisible = true;
			}
			else
			{
				// A fade to a zero floor ends with the model renderers off; a partial fade leaves
				// them on.
				if (_minVisibility <= float.Epsilon)
				{
					foreach (var modelRenderer in modelRenderers)
					{
						modelRenderer.enabled = false;
					}
				}
			}
		}
		transition = Mathf.Clamp01(transition);

		// Visibility runs between the floor and 1 and the shader receives its complement; with
		// floor 0.8, halfway through fading out gives 0.9, so _Visibility is 0.1.
		float visibility = _minVisibility + (1 - _minVisibility) * (_visibilityTransitionToVisible ? transition : (1 - transition));
		foreach (var modelRenderer in modelRenderers)
		{
			modelRenderer.material.SetFloat("_Visibility", 1 - visibility);
		}
	}

	private void UpdateDisappearingAnimation()
	{
		_noiseOffset += Time.deltaTime * partlyDisappearingOffsetSpeed;
		foreach (var modelRenderer in modelRenderers)
		{
			modelRenderer.material.SetTextureOffset("_Noise", Vector2.one * _noiseOffset);
		}
	}
	#region visual radius

	private void InitVisualRadius()
	{
		if (_circlePlane == null)
		{
			return;
		}
		_circlePlane.gameObject.SetActive(false);
	}

	public void SetVisualRadius(int radius)
	{
		_visualRadius = radius;
		if (_circlePlane == null)
		{
			Debug.LogError("Cant show visual radius around ship, _circlePlane==null");
			return;
		}
		_circlePlane.gameObject.SetActive(true);
		_circleMaterial = _circlePlane.renderer.material;
		// For radius 100: plane scale 218, _border 0.02 and _radius 0.98.
		_circlePlane.localScale = Vector3.one * radius * 2f * 1.09f;
		_circleMaterial.SetFloat("_border", 2f / radius);
		_circleMaterial.SetFloat("_radius", 1f - 2f / radius);
	}
#endregion
	#region ShieldHit

	private void InitShieldHits()
	{
		_shieldHits = new List<ShieldHitView>();
	}

	private void DestroyShieldHits()
	{
		foreach (var hit in _shieldHits)
		{
			hit.Destroy();
		}
		_shieldHits.Clear();
	}

	public void CreateShieldHit(Vector2 hitPos)
	{
		ShieldHitView view = BattleResourceContainer.Instance.CreateShieldHitView();
		if (view == null)
		{
			return;
		}
		view.transform.parent = _shieldSphere.GetChild(0);
		view.transform.localPosition = Vector3.zero;
		view.transform.localScale = Vector3.one;
		view.transform.LookAt(hitPos);
		view.Play(OuterShield.material.GetColor("_Color"));

		_shieldHits.Add(view);

		// Drops hit views now in the pool; the index advances only when nothing was removed, so
		// consecutive pooled entries are all checked.
		int i = 0;
		while (true)
		{
			if (_shieldHits.Count <= i)
			{
				break;
			}
			if (_shieldHits[i].IsInPool)
			{
				_shieldHits.RemoveAt(i);
			}
			else
			{
				i++;
			}
		}
	}

	#endregion

	public void Show()
	{
		AddToMinimap();
		InitAnimations();
		InitPreparingToShoot();
	}

	/// <summary>
	/// Only for the controlled ship with hideCurrentShipGUI true are the weapon drag state reset
	/// and the ship GUI destroyed.
	/// </summary>
	public void Hide(bool hideCurrentShipGUI)
	{
		RemoveFromMinimap();
		DestroyShieldHits();

		if (_shipBase.IsCurrent && hideCurrentShipGUI)
		{
			DragWeaponSlotButton.Init();
			if (BattleGUI.Instance != null)
				BattleGUI.Instance.currentShipGui.Destroy();
		}
	}

	/// <summary>
	/// Resets to fully visible with normal materials and the outer shield on; the first call also
	/// builds the material pairs.
	/// </summary>
	public void Init()
	{
		InitDisappearing();
	}
}
