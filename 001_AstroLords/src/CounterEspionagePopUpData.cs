/*
 * Holds the state of the counter-espionage popup: your bases, their espionage storages keyed by
 * base id, and the other user's name. It also holds the selected base and the number of spies to
 * send. Changing the selected base resets the spy count, and the count is clamped to that base's
 * spies.
 */
using UnityEngine;
using System.Collections.Generic;
using AstroLords.Domain.Base;
using AstroLords.Domain.Espionage;
using AstroLords.Player;

public class CounterEspionagePopUpData
{
    public readonly List<ExtendedBaseInfo> bases;
    public readonly Dictionary<long, EspionageActivityStorage> storages;
    public readonly string interactingUserName;
    
    private ExtendedBaseInfo mCurentBase;
    public ExtendedBaseInfo previousSelectedBase;
    private int _spies;

    /// <summary>
    /// With a null base list the constructor returns early, leaving bases and storages null. The
    /// activity property then returns null.
    /// </summary>
    public CounterEspionagePopUpData(string interactingUserName, List<ExtendedBaseInfo> basesMap,
            Dictionary<long, EspionageActivityStorage> storages)
	{
        this.interactingUserName = interactingUserName;
        if (basesMap == null) return;
        bases = basesMap;
        this.storages = storages;

        currentBase = bases[0];
        previousSelectedBase = null;
        spies = currentBase.spies;
	}

    /// <summary>
    /// Selecting a non-null base resets the spy count to the base's full number of spies.
    /// </summary>
    public ExtendedBaseInfo currentBase
    {
        get { return mCurentBase; }
        set { 
            mCurentBase = value;
            if (mCurentBase != null)
                spies = mCurentBase.spies;
        }
    }

    /// <summary>
    /// The value is clamped to 0..currentBase.spies. With 5 spies on the base, setting 7 stores 5
    /// and setting -1 stores 0.
    /// </summary>
    public int spies
    {
        get { return _spies; }
        set { _spies = Mathf.Clamp(value, 0, currentBase.spies); }
    }

    /// <summary>
    /// Looks up the storage for the selected base's id and returns that storage's activity record
    /// for the interacting user.
    /// </summary>
    public EspionageActivityInfo activity
    {
        get
        {
            if (bases == null)
                return null;
            return storages[currentBase.id].GetActivityByName(interactingUserName);
        }
    }

    public long banishAttemptDate
    {
        get { return storages[currentBase.id].banishAttemptDate; }
    }
}
