/*
 * Acts as a bindable data bag for the profile screen. Each property setter stores its value and
 * notifies the instance's observers. The personalData setter also notifies the static
 * PersonalDataObservable, and both repeat-list setters notify the static RepeatsObservable. Those
 * static observables are shared by all ProfileModel instances, so a listener can follow these
 * changes without holding the model itself.
 */
using System;
using System.Collections.Generic;
using AstroLords;
using AstroLords.Domain;
using AstroLords.Domain.InternalMail;
using AstroLords.Domain.Profile;
using AstroLords.UI.Profile.Domain;
using AstroLords.Observers;

[Serializable]
public class ProfileModel: IBindable, IModelBindable, IObservable
{
    private Observable _observable = new Observable();
    /// <summary>
    /// Static, so observers of RepeatsObservable hear changes made on any ProfileModel instance.
    /// </summary>
    private static Observable _repeatsObservable = new Observable();
    private static Observable _personalDataObservable = new Observable();
    [Bindable]
    public virtual List<ContactInfo> UserAvatars
    {
        get
        {
            return _userAvatars;
        }
        set
        {
            _userAvatars = value;
            _observable.NotifyObservers();
        }
    }
    
    public static IObservable RepeatsObservable { get { return _repeatsObservable; } }
    public static IObservable PersonalDataObservable { get { return _personalDataObservable; } }

    [Bindable]
    public virtual PersonalData personalData { get { return _personalData; }set { _personalData = value;_personalDataObservable.NotifyObservers(); _observable.NotifyObservers(); } }
    [Bindable]
    public virtual ProfileData profileData { get { return _profileData; }set { _profileData = value; _observable.NotifyObservers(); } }
    [Bindable]
    public virtual List<RepeatInfo> SavedRepeats { get { return _savedRepeats; } set { _savedRepeats = value;_repeatsObservable.NotifyObservers(); _observable.NotifyObservers(); } }
    [Bindable]
    public virtual List<RepeatInfo> RecentlyFinishedRepeats { get { return _recentlyFinishedRepeats; } set { _recentlyFinishedRepeats = value;_repeatsObservable.NotifyObservers(); _observable.NotifyObservers(); } }
    [Bindable]
    public virtual List<LordInfo> Lords { get { return _lords; } set { _lords = value; _observable.NotifyObservers(); } }
    [Bindable]
    public virtual GeneralPanelBuilderInfo GeneralPanelInfo { get { return _generalPanelInfo; } set { _generalPanelInfo = value; _observable.NotifyObservers(); } }

    /// <summary>
    /// Clears the two data fields directly, without notifying any observer.
    /// </summary>
    public void dealloc()
    {
        _personalData = null;
        _profileData = null;
    }
    
    public void AddObserver(IObserver observer)
    {
        _observable.AddObserver(observer);
    }

    public void RemoveObserver(IObserver observer)
    {
        _observable.RemoveObserver(observer);
    }
    
    /// <summary>
    /// The batch calls reach only the instance observable; the static ones still notify
    /// immediately.
    /// </summary>
    public void StartBatchChange()
    {
        _observable.StartBatchChange();
    }
    
    public void EndBatchChange()
    {
        _observable.EndBatchChange();
    }
    [UnityEngine.SerializeField]
    private PersonalData _personalData;
    [UnityEngine.SerializeField]
    private ProfileData _profileData;
    [UnityEngine.SerializeField]
    private List<RepeatInfo> _savedRepeats;
    [UnityEngine.SerializeField]
    private List<RepeatInfo> _recentlyFinishedRepeats;
    [UnityEngine.SerializeField]
    private List<LordInfo> _lords;
    [UnityEngine.SerializeField]
    private List<ContactInfo> _userAvatars;
    [UnityEngine.SerializeField]
    private List<AvatarInfo> _avatarsPremium;
    [UnityEngine.SerializeField]
    private List<AvatarInfo> _avatarsCommon;
    /// <summary>
    /// Has no SerializeField attribute, so Unity does not serialize it like the fields above.
    /// </summary>
    private GeneralPanelBuilderInfo _generalPanelInfo;
}
