/*
 * Shows the science screen: a grid of all sciences with link lines between configured positions,
 * plus a panel for the science being studied and its queue. ScienceService is the data source. The
 * popup subscribes to it while enabled and rebuilds everything through UpdateView on each
 * notification, while Update refreshes only the current science's progress every frame. Show opens
 * the popup through PopUpController and then resets the queue drawer through the static Instance,
 * which Awake sets. The info and boost buttons open other popups with generation figures or a
 * premium offer.
 */
using AstroLords.Domain;
using AstroLords.Observers;
using AstroLords.Services;
using AstroLords.Player;
using System.Collections.Generic;
using AstroLords.Premium;
using AstroLords.Buffs;
using UnityEngine;

public class ScienceViewPopup : MonoBehaviour, IObserver {

	[SerializeField]
	private UIDraggablePanel _draggablePanel;
	[SerializeField]
	private GameObject _itemsParent;
	[SerializeField]
	private ScienceItemView _itemPrefab;
	[SerializeField]
	private ScienceItemView _learnedScienceView;
	[SerializeField]
	private ScienceLinkView _linkPrefab;
	[SerializeField]
	private GameObject _emptyQueueParent;
	[SerializeField]
	private GameObject _notEmptyQueueParent;
	[SerializeField]
	private UILabel _totalResearchSpeed;
	[SerializeField]
	private TweenPosition _queueTweenPosition;
	[SerializeField]
	private GameObject _queueOpened;
	[SerializeField]
	private GameObject _queueClosed;

	[SerializeField]
	private UILabel _totalResearchSpeed2;
	[SerializeField]
	private UISlider _researchProgress;
	[SerializeField]
	private UILabel _researchProgressPercents;
	[SerializeField]
	private UILabel _researchedScienceName;
	[SerializeField]
	private UILabel _remainingTime;
	[SerializeField]
	private UITable _queueItemsParent;
	[SerializeField]
	private GameObject _queueNoItemsParent;
	[SerializeField]
	private List<GameObject> _queueIcons;

	[SerializeField]
	private GameObject _boostButtonParent;
	[SerializeField]
	private GameObject _boostedParent;
	[SerializeField]
	private WaitingArrowWithBlackout _waiting;

	
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; Show depends on showPopUp having already made this
	/// object wake, otherwise Instance is null there.
	/// </summary>
	public static ScienceViewPopup Instance {
		get;
		private set;
	}

	private bool _queueShown;
	private List<ScienceItemView> _shownItems=new List<ScienceItemView>();
	private List<ScienceLinkView> _shownLinks=new List<ScienceLinkView>();

	[SerializeField]
	Vector3 _positionShift = new Vector3(100f, -70f, 0f);

	[SerializeField]
	Vector3  _positionScale =  new Vector3(180f, -130f, 0f);

	private List<ScienceItemView> _shownQueuedItems=new List<ScienceItemView>();

	#region public

	void IObserver.UpdateData(AstroLords.Observers.IObservable data) {
		UpdateView ();
	}

	/// <summary>
	/// With force false this returns at once; when forced it resizes the item view list to the
	/// science count and shows the science at each matching index.
	/// </summary>
	private void UpdateTab(bool force) {
		if (!force) {
			return;
		}
		List<ScienceInfo> sciencesToShow = ScienceService.instance.Storage.allSciences;

		_itemPrefab.gameObject.SetActive(false);

		AppUtils.AdjustViewsCount<ScienceItemView>( _shownItems, _itemsParent, _itemPrefab, sciencesToShow.Count);


		for( int i = 0; i < sciencesToShow.Count; ++i) {
			_shownItems[i].Show(sciencesToShow[i]);
		}

		UpdateLinks(); 
	}


	void UpdateLinks(){
		_linkPrefab.gameObject.SetActive(false);
		
		// LinkStarts and LinkEnds are read as parallel lists by index, so LinkEnds needs at least
		// as many entries as LinkStarts.
		AppUtils.AdjustViewsCount<ScienceLinkView>( _shownLinks, _itemsParent, _linkPrefab, SciencesVisualizationConfig.Instance.LinkStarts.Count);
		
		
		for( int i = 0; i < SciencesVisualizationConfig.Instance.LinkStarts.Count; ++i) {
			// The Vector3 from GetScienceScreenPos becomes a Vector2 here, so only x and y reach
			// the link view.
			Vector2 linkStartPos = GetScienceScreenPos(SciencesVisualizationConfig.Instance.LinkStarts[i]);
			Vector2 linkEndPos = GetScienceScreenPos(SciencesVisualizationConfig.Instance.LinkEnds[i]);

			_shownLinks[i].Show(linkStartPos, linkEndPos);

		}
	}


	/// <summary>
	/// Maps a grid position from config to local coordinates: for config (2, 1) the result is (100
	/// + 180·2, −70 − 130·1, 0) = (460, −200, 0). The config z is ignored and the result's z is
	/// always 0.
	/// </summary>
	public Vector3 GetScienceScreenPos(Vector3  posFromConfig) {
		return _positionShift + new Vector3(_positionScale.x * posFromConfig.x, _positionScale.y * posFromConfig.y, 0);
	}

	public static void Show()
	{
		PopUpController.Instance.showPopUp( "Science/SciencePopup");

		Instance.InitView();
	}

	private void InitView()
	{

		InitQueuePanel();
	}

	public void OnClosePressed()
	{
		PopUpController.Instance.closePopup();
	}
	#endregion
	#region local
	/// <summary>
	/// The view is refreshed before subscribing, so it is current the moment it shows; OnDisable
	/// unsubscribes, so a hidden popup gets no updates.
	/// </summary>
	void OnEnable() {
		UpdateView();
		ScienceService.AddObserver(this);
	}

	void OnDisable() {
		ScienceService.RemoveObserver(this);
	}

	void Awake() {
		Instance = this;
	}

	void OnDestroy() {
		Instance = null;
	}

	private void UpdateView() {
		UpdateTab(true); 
		UpdateProgressAndQueue();
	}

	void Update() {
		UpdateCurrScienceTime();
	}

	/// <summary>
	/// Puts the drawer back in its closed state by snapping the tween target to its from position
	/// without animating, and shows the closed marker.
	/// </summary>
	private void InitQueuePanel()
	{
		_queueShown = false;
		_queueTweenPosition.transform.localPosition = _queueTweenPosition.from;
		if(_queueClosed != null)
			_queueClosed.SetActive(true);

		if(_queueOpened != null)
			_queueOpened.SetActive(false);
	}

	public void OnShowHideQueuePressed()
	{
		_queueShown = !_queueShown;
		// Play(true) runs the tween toward its to position and Play(false) runs it back toward
		// from, so each press reverses the drawer.
		_queueTweenPosition.Play(_queueShown);

		if(_queueClosed != null)
			_queueClosed.SetActive(!_queueShown);

		if(_queueOpened != null)
			_queueOpened.SetActive(_queueShown);
	}

	private void UpdateProgressAndQueue()
	{
		bool haveScience = ScienceService.instance.Storage.studiedScience != null;

		_emptyQueueParent.SetActive(!haveScience);
		_notEmptyQueueParent.SetActive(haveScience);

		// The generation rate is rounded to a whole number for display, so 12.6 shows as 13.
		var rpGenText = Mathf.RoundToInt(ScienceService.instance.ResearchPoinsGeneration).ToString();

		if(_totalResearchSpeed != null)
			_totalResearchSpeed.text = rpGenText;

		if(_totalResearchSpeed2 != null)
			_totalResearchSpeed2.text = rpGenText;

		if(_learnedScienceView != null)
		{
			_learnedScienceView.gameObject.SetActive(haveScience);
			if(haveScience)
				_learnedScienceView.Show(ScienceService.instance.Storage.studiedScience);
		}

		if(haveScience)
			UpdateCurrScienceTime();


		

		// One icon is shown per queued science, up to the number of icons; a queue of 5 with 3
		// icons shows all 3.
		for(int i = 0; i < _queueIcons.Count; ++i)
			_queueIcons[i].gameObject.SetActive(i < ScienceService.instance.Storage.studiedQueue.Count);

		AppUtils.AdjustViewsCount<ScienceItemView>( _shownQueuedItems, _queueItemsParent.gameObject, _itemPrefab, ScienceService.instance.Storage.studiedQueue.Count);

		for(int i = 0; i < ScienceService.instance.Storage.studiedQueue.Count; ++i)
		{
			_shownQueuedItems[i].Show(ScienceService.instance.Storage.studiedQueue[i].science);
		}

		// RepositionAfterSmallDelay is called after the queued views are resized and filled, so
		// the table lays out the final set.
		_queueItemsParent.RepositionAfterSmallDelay();

		if(_queueNoItemsParent != null)
			_queueNoItemsParent.SetActive(ScienceService.instance.Storage.studiedQueue.Count == 0);


		var accelerateService = Assets.Scripts.Base.Logic.BaseModel.PremiumServices.GetServiceForBase(PremiumServicesConfig.AccelerateScienceServiceName, BaseView2.ShownBaseId);
		// The buy button shows only when the shown base has no accelerate service. The boosted
		// marker needs the service to exist and be Active, so an existing but inactive service
		// shows neither.
		_boostButtonParent.SetActive(accelerateService == null);
		_boostedParent.SetActive(accelerateService != null && accelerateService.Active);
	}

	private void UpdateCurrScienceTime() {
		if (ScienceService.instance.Storage.studiedScience == null) {
			return;
		}

		_researchProgress.sliderValue =  (float)ScienceService.instance.Storage.studiedScience.LearningProgress;
		_researchProgressPercents.text = ScienceService.instance.Storage.studiedScience.ShownDetailedProgress;
		_researchedScienceName.text = ScienceService.instance.Storage.studiedScience.getLocalizedTitle;
		// The remaining time is cut to whole seconds by the long cast before formatting.
		_remainingTime.text = ((long)ScienceService.instance.Storage.studiedScience.leftTime).ToDayHourMinutesSecondsString(3);
	}

	public void OnBuyScienceAcceleratePressed()
	{
		PremiumServicesView.ShowBuyServiceProposition(null, PremiumServicesConfig.AccelerateScienceServiceName, null);
	}

	/// <summary>
	/// The formula lists each base's generation only when there are two or more bases. For example,
	/// bases generating 10 and 15 with a player total of 25 give "10 + 15 = 25", while a single
	/// base gives just the total. Every base's generation buff is still added with its own title.
	/// </summary>
	public void OnInfoPressed()
	{
		Dictionary<BuffableNumber, string> buffData = new Dictionary<BuffableNumber, string>();
		string formula = string.Empty;
		
		for(int i = 0; i < BaseView2.ShownPlayer.BasesCount; ++i)
		{
			var baseModel = BaseView2.ShownPlayer.GetBaseModel(BaseView2.ShownPlayer.GetBaseIdByIndex(i));
						
			if(BaseView2.ShownPlayer.BasesCount > 1)
			{
				if(i > 0)
					formula += " + ";
				formula += baseModel.ScienceGeneration;
			}
			
			string title = AstroLordsLocalization.getValue("SCIENCE_GENERATION_ON") + " " + baseModel.Name ;
			buffData.Add(baseModel.ScienceGenerationBuffClone, title);
		}
		
		if(BaseView2.ShownPlayer.BasesCount > 1)
		{
			formula += " = ";
		}
		
		formula += BaseView2.ShownPlayer.ResearchPoinsGeneration;
		
		BuffablePopup.Show(AstroLordsLocalization.getValue("ALL_SCIENCE"), formula, buffData);
	}
	#endregion
}
