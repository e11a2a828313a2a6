/*
 * Orders missions for a sortable list by the criterion and direction given to the constructor.
 * Compare always computes a time-left result first. The MissionType, Departure and Destination
 * sorts then overwrite that result. The final sign is flipped when sorting backward. In the
 * name-based sorts, a missing value sorts before a present one, and two missing values count as
 * equal.
 */
using System.Collections.Generic;
using AstroLords.Domain.Missions;

public class MissionComparer : IComparer<MissionInfo>
{
	private MissionSortType _sortType;
	private bool _forward;

	public MissionComparer(MissionSortType sortType, bool forward)
	{
		_sortType = sortType;
		_forward = forward;
	}

	int IComparer<MissionInfo>.Compare(MissionInfo x, MissionInfo y)
	{
        int returnedValue = 0;

		// For a RemainingTime sort where both missions are in progress, the arguments are swapped
		// so that later arrivals come first. For example, if x arrives at 100 and y at 200, then
		// y.CompareTo(x) is positive, so x goes after y.
		if (_sortType == MissionSortType.RemainingTime && x.isInProgress && y.isInProgress)
		{
            returnedValue = CompareByTimeLeft(y, x);
		}
		else
		{
            // Also serves as the result for every other case; the sort types checked below replace
            // it.
            returnedValue = CompareByTimeLeft(x, y);
		}

		if (_sortType == MissionSortType.MissionType)
		{
            returnedValue = x.GetFormatedMissionType.CompareTo(y.GetFormatedMissionType);
		}

		if (_sortType == MissionSortType.Departure)
		{
            // A missing source name sorts first, and two missing names tie.
            if (x.source.name == null && y.source.name != null) { returnedValue = -1; }
            else if (x.source.name != null && y.source.name == null) { returnedValue = 1; }
            else if (x.source.name == null && y.source.name == null) { returnedValue = 0; }
            else { returnedValue = x.source.name.CompareTo(y.source.name); }
		}

		if (_sortType == MissionSortType.Destination)
		{
			// A missing destination sorts before any destination. Next, a missing base name sorts
			// before a named base. Otherwise the base names are compared.
			if (x.destination == null && y.destination != null) { returnedValue = -1; }
			else if (x.destination != null && y.destination == null) { returnedValue = 1; }
			else if (x.destination == null && y.destination == null) { returnedValue = 0; }
			else if (x.destination.destinationBase.name == null && y.destination.destinationBase.name != null) { returnedValue = -1; }
			else if (x.destination.destinationBase.name == null && y.destination.destinationBase.name == null) { returnedValue = 0; }
			else if (x.destination.destinationBase.name != null && y.destination.destinationBase.name == null) { returnedValue = 1; }
			else { returnedValue = x.destination.destinationBase.name.CompareTo(y.destination.destinationBase.name); }
		}	

		// Negation reverses the order; for example, 1 becomes -1.
		if (!_forward)
		{
            returnedValue *= -1;
		}

        return returnedValue;
    }

    /// <summary>
    /// A mission in progress sorts after one that is not. When both have the same status, the
    /// earlier arrival date comes first.
    /// </summary>
    private int CompareByTimeLeft(MissionInfo x, MissionInfo y)
	{
		if (x.isInProgress && !y.isInProgress)
		{
			return 1;
		}

		if (y.isInProgress && !x.isInProgress)
		{
			return -1;
		}

		return x.getArrivalDate.CompareTo(y.getArrivalDate);
	}
}
