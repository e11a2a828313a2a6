/*
 * Shows whether a captain is training and, while training, its progress and time left. Init makes
 * this the static Instance, moves observer registration to the new captain and redraws.
 * Registration follows the object's active state: OnEnable adds it, OnDisable removes it, and Init
 * touches it only while active, so a hidden view is not registered. Observer updates switch
 * between the two panels, and Update refreshes the slider and label each frame.
 */
using AstroLords.Hangar.Training;
using UnityEngine;
using AstroLords.Domain.Missions;
using AstroLords.Player;
using AstroLords.Generals;

public class CaptainTrainingView : MonoBehaviour, AstroLords.Observers.IObserver
{
    public static CaptainTrainingView Instance { get; private set; }

    private AstroLords.Domain.LordInfo _captain;
    public AstroLords.Domain.LordInfo Captain
    {
        get
        {
            return _captain;
        }
    }

    private bool _shownEquippingAllowed;
    
    [SerializeField]
    private GameObject _noTrainingParent;

    [SerializeField]
    private GameObject _trainingInProcessParent;
    [SerializeField]
    private UILabel _trainigTimeLeftLabel;
    [SerializeField]
    private UISlider _trainingProgress;

    public void Init(AstroLords.Domain.LordInfo captain)
    {
        Instance = this;
        // Remove only while active, because OnDisable already removed the observer when the object
        // went inactive.
        if (_captain != null && gameObject.activeInHierarchy)
        {
            _captain.RemoveObserver(this);
        }
        _captain = captain;

        if (gameObject.activeInHierarchy)
        {
            _captain.AddObserver(this);
        }

        UpdateView();
    }

    private void OnEnable()
    {
        if (_captain != null)
        {
            _captain.AddObserver(this);
        }
    }

    private void OnDisable()
    {
        if (_captain != null)
        {
            _captain.RemoveObserver(this);
        }
    }

    public void UpdateData(AstroLords.Observers.IObservable data)
    {
        // Notifications arriving while inactive are ignored.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        UpdateView();
    }

    private void UpdateView()
    {
        _noTrainingParent.SetActive(_captain.Training == null);
        _trainingInProcessParent.SetActive(_captain.Training != null);
    }

    /// <summary>
    /// Polled every frame because progress and time left change with time, not only on observer
    /// updates.
    /// </summary>
    private void Update()
    {
        if (_captain.Training == null)
        {
            return;
        }

        _trainingProgress.sliderValue = _captain.Training.TrainingProgress;
        _trainigTimeLeftLabel.text = _captain.Training.LocalizedTimeLeft;        
    }

    public void OnTrainingClicked()
    {
        OnTrainingClicked(_captain);
    }

    /// <summary>
    /// No training opens the start-training popup; a running one opens the in-progress popup.
    /// </summary>
    public static void OnTrainingClicked(AstroLords.Domain.LordInfo cap)
    {
        if (cap.Training == null)
        {
            PopUpLordTraining.Show(cap.Id);
        }
        else
        {
            PopUpTrainingLordInProgress.Show(cap.Id);
        }
    }
}
