/*
 * Base for map buttons that stand for activities. A static counter for each entry group unfolds
 * the group when its first entry starts animating and collapses it when the last one finishes.
 * CompareTo breaks base ties among activity entries by start time, then config open time, then
 * type.
 */
using System;
using MTUnity;
using MTUnity.UI;
using UnityEngine;

public abstract class ActivityEntry : MapButtonEntry
{
	private bool _isPlayingAnim;
	/// <summary>
	/// Shared by all entries and indexed by entryGroup.index, so indexes must lie in 0..4.
	/// </summary>
	private static int[] _animatingGroups = new int[5];

	public static bool hasAnimatingEntry
	{
		get
		{
			for (int i = 0; i < 5; i++)
			{
				if (_animatingGroups[i] > 0)
				{
					return true;
				}
			}
			return false;
		}
	}

	public abstract ActivityType GetActivityType();

	public bool isPlayingAnim
	{
		get { return _isPlayingAnim; }
		set
		{
			// Hooks run only on an actual change, so setting the same value twice never counts
			// twice.
			if (_isPlayingAnim != value)
			{
				_isPlayingAnim = value;
				if (_isPlayingAnim)
				{
					OnAnimStart();
				}
				else
				{
					OnAnimFinish();
				}
			}
		}
	}

	public void OnAnimStart()
	{
		if (_animatingGroups[entryGroup.index] == 0)
		{
			entryGroup.UnFold();
		}
		_animatingGroups[entryGroup.index]++;
	}

	public void OnAnimFinish()
	{
		if (_animatingGroups[entryGroup.index] > 0)
		{
			_animatingGroups[entryGroup.index]--;
			if (_animatingGroups[entryGroup.index] == 0)
			{
				entryGroup.Collapse();
			}
		}
	}

	public override void OnContentStateChanged(MapButtonEntryGroupContent.State fromState, MapButtonEntryGroupContent.State toState)
	{
		base.OnContentStateChanged(fromState, toState);

		if (toState == MapButtonEntryGroupContent.State.Collapsed)
		{
			// Any collapse lowers the count, with a floor of zero, even when no OnAnimFinish call
			// caused it.
			_animatingGroups[entryGroup.index] = Math.Max(0, _animatingGroups[entryGroup.index] - 1);
		}
	}

	public override int CompareTo(MapButtonEntry comparePart)
	{
		int result = base.CompareTo(comparePart);
		// Later start times sort first. On a tie, later open times sort first, then the higher
		// activity type, since the comparison runs against this entry.
		if (result == 0 && comparePart is ActivityEntry)
		{
			ActivityEntry compareActivityEntry = (ActivityEntry)comparePart;
			if (GetStartTime() == compareActivityEntry.GetStartTime())
			{
				if(GetConfigOpenTime() == compareActivityEntry.GetConfigOpenTime())
				{
					return compareActivityEntry.GetActivityType().CompareTo(GetActivityType());
				}
				return GetConfigOpenTime() > compareActivityEntry.GetConfigOpenTime() ? -1 : 1;
			}
			return GetStartTime() > compareActivityEntry.GetStartTime() ? -1 : 1;
		}
		return result;
	}

	private long GetConfigOpenTime()
	{
		return Singleton<ActivityManager>.Instance.GetConfigOpenTime(GetActivityType());
	}

	private long GetStartTime()
	{
		return Singleton<ActivityManager>.Instance.GetStartTime(GetActivityType());
	}
}
