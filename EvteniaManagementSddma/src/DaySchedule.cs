using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Resources;
using Evtenia.Management;

namespace Evtenia.Management.Sddma
{
  /// <summary>
  /// Collection of UpdateInterval objects.
  /// </summary>
  public class DaySchedule
    : ValueObject, IDaySchedule
  {
    #region private fields
    private string name;
    private SortedList<int, IUpdateInterval> updateIntervals;

    /// <summary>
    /// The name is a fresh GUID string per process, so no user-chosen name can equal it by
    /// accident; IsValidName rejects it explicitly as well.
    /// </summary>
    private static string NoUpdatesDayScheduleName = Guid.NewGuid().ToString();
    #endregion

    #region construction
    /// <summary>
    /// The NoUpdates DaySchedule constructor.
    /// </summary>
    private DaySchedule()
    {
      this.name = NoUpdatesDayScheduleName;
      this.updateIntervals = new SortedList<int, IUpdateInterval>();

      // With no intervals yet, this fills the whole day (0 to 1440) with one disabled interval, so
      // a NoUpdates schedule is a single disabled run.
      FillInEmptySpacesWithDisabledUpdateIntervals();
    }

    /// <summary>
    /// The DaySchedule constructor.
    /// </summary>
    public DaySchedule(string name) : this()
    {
      Contract.Requires(!String.IsNullOrEmpty(name));

      // Goes through the setter so the name is validated; passing the reserved NoUpdates name
      // throws ArgumentException.
      this.Name = name;

      // add the default, enabled update interval
      var updateInterval = UpdateInterval.CreateDefault(ScheduleCategory.Programs);
      updateInterval.IsEnabled = true;
      // The default interval is added after the constructor chain has filled the day with a
      // disabled run, so it carves room inside that run.
      this.AddUpdateInterval(updateInterval);
    }

    /// <summary>
    /// The NoUpdatesDaySchedule constructor.
    /// </summary>
    public static DaySchedule NoUpdatesDaySchedule
    {
      // Returns a new instance on every read; callers comparing schedules should use
      // IsNoUpdatesDaySchedule rather than reference equality.
      get { return new DaySchedule(); }
    }
    #endregion

    #region name property
    public static bool IsValidName(string name)
    {
      // Names must be 1 to 127 characters and differ from the process-wide reserved name.
      return (!String.IsNullOrEmpty(name)) &&
              name.Length < 128 &&
             !IsReservedName(name);
    }

    public static bool IsReservedName(string name)
    {
      return name == NoUpdatesDayScheduleName;
    }

    public string Name
    {
      get
      {
        Contract.Ensures(!String.IsNullOrEmpty(this.name));
        return this.name;
      }
      // change name
      set
      {
        Contract.Requires(!String.IsNullOrEmpty(value));
        if (!IsValidName(value))
        {
          throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "The day schedule name {0} is not a valid name.", value), "value");
        }
        this.name = value;
      }
    }

    /// <summary>
    /// Checks if this is the NoUpdates DaySchedule object.
    /// </summary>
    public bool IsNoUpdatesDaySchedule
    {
      get { return (this.name == NoUpdatesDayScheduleName); }
    }

    #endregion

    #region updateIntervals property
    /// <summary>
    /// Returns sequence of the update intervals, sorted by their start time.
    /// </summary>
    public IEnumerable UpdateIntervals
    {
      get
      {
        // Values of a SortedList come out in key order, and the key is the interval start, so the
        // sequence runs from earliest to latest start.
        foreach (IUpdateInterval updateInterval in this.updateIntervals.Values)
        {
          Contract.Ensures(updateInterval != null);
          yield return updateInterval;
        }
      }
    }
    #endregion

    #region AddUpdateInterval()
    /// <summary>
    /// Adds a new update interval to the schedule.
    /// 
    /// Existing intervals fully covered by the new one are removed, and overlapping intervals
    /// are shortened to make room for it. Any time left uncovered is filled with disabled intervals.
    /// </summary>
    public void AddUpdateInterval(IUpdateInterval updateIntervalArg)
    {
      Contract.Requires(updateIntervalArg != null);
      // Starts are used as keys, so two intervals with the same start cannot coexist; the removals
      // and trimming below clear the way before the new one is added.
      Contract.Requires(!this.updateIntervals.ContainsValue(updateIntervalArg), "Cannot add an UpdateInterval object twice.");

      // Removing intervals that lie wholly inside the new one first lets the later steps assume
      // only boundary overlaps remain.
      RemoveAllFullySubsumedUpdateIntervals(updateIntervalArg);

      if (!InsertIntoCompletelySubsuming(updateIntervalArg))
      {
        if (!InsertAfterShrinkingBoundaryUpdateIntervals(updateIntervalArg))
        {
          // a key can be added only once
          this.updateIntervals.Add(updateIntervalArg.Start, updateIntervalArg);
        }
      }

      // Trimming rounds the next free point up to a whole hour, so gaps can appear; this closes
      // them with disabled intervals.
      FillInEmptySpacesWithDisabledUpdateIntervals();
    }

    #region Helper functions

    private static bool StartsDuring(IUpdateInterval first, IUpdateInterval second)
    {
      // Both ends are inclusive: a start equal to the other interval's end still counts as during.
      return (first.Start >= second.Start) && !(first.Start > second.End);
    }

    private static bool EndsDuring(IUpdateInterval first, IUpdateInterval second)
    {
      return (first.End >= second.Start) && !(first.End > second.End);
    }

    private static bool StartsEarlier(IUpdateInterval first, IUpdateInterval second)
    {
      return first.Start < second.Start;
    }

    private static bool StartsAtTheSameTime(IUpdateInterval first, IUpdateInterval second)
    {
      return first.Start == second.Start;
    }

    private static bool StartsLater(IUpdateInterval first, IUpdateInterval second)
    {
      return first.Start > second.Start;
    }
    
    private static bool EndsEarlier(IUpdateInterval first, IUpdateInterval second)
    {
      return first.End < second.End;
    }

    private static bool EndsAtTheSameTime(IUpdateInterval first, IUpdateInterval second)
    {
      return first.End == second.End;
    }

    private static bool EndsLater(IUpdateInterval first, IUpdateInterval second)
    {
      return first.End > second.End;
    }

    /// <summary>
    /// Searches for the closest existing update interval starting before the given one
    /// </summary>
    private bool TryGetPrecedingInterval(IUpdateInterval updateInterval, out IUpdateInterval precedingUpdateInterval)
    {
      precedingUpdateInterval = null;
      // A reversed copy is walked so the first earlier-starting match is the nearest one.
      var updateIntervalsList = new List<IUpdateInterval>(this.updateIntervals.Values);
      updateIntervalsList.Reverse();
      foreach(IUpdateInterval uiPreceding in updateIntervalsList)
      {
        if (StartsEarlier(uiPreceding, updateInterval))
        {
          precedingUpdateInterval = uiPreceding;
          break;
        }
      }
      return (precedingUpdateInterval != null);
    }

    /// <summary>
    /// Merges the given update interval into the closest preceding one, which is extended to cover it
    /// </summary>
    private bool MergeIntoPreceding(IUpdateInterval updateInterval)
    {
      IUpdateInterval precedingInterval = null;
      if (!TryGetPrecedingInterval(updateInterval, out precedingInterval))
      {
        return false;
      }
      Contract.Assert(precedingInterval != null);
      // Merging is only valid across a gap; an overlapping predecessor would double-cover time.
      Contract.Assert(precedingInterval.End < updateInterval.Start, "Cannot merge into an overlapping update interval.");

      // Create new update interval
      int newTimeSpan = updateInterval.Start - precedingInterval.Start + updateInterval.Duration;
      int newTriggerPeriod = precedingInterval.TriggerPeriod;

      Contract.Assert(newTriggerPeriod <= newTimeSpan);
      UpdateInterval mergedUpdateInterval = new UpdateInterval(precedingInterval.Start, newTimeSpan, newTriggerPeriod);
      mergedUpdateInterval.IsEnabled = precedingInterval.IsEnabled;

      // Replace the preceding interval with the merged one and remove the given one
      this.updateIntervals[precedingInterval.Start] = mergedUpdateInterval;
      // The given interval's own key is dropped after its time has been absorbed into the
      // predecessor.
      this.updateIntervals.Remove(updateInterval.Start);

      return true;
    }

    /// <summary>
    /// Searches for the closest existing update interval starting after the given one
    /// </summary>
    private bool TryGetSucceedingInterval(IUpdateInterval updateInterval, out IUpdateInterval succeedingUpdateInterval)
    {
      succeedingUpdateInterval = null;
      foreach(IUpdateInterval uiSucceeding in this.updateIntervals.Values)
      {
        if (StartsLater(uiSucceeding, updateInterval))
        {
          succeedingUpdateInterval = uiSucceeding;
          break;
        }
      }
      return (succeedingUpdateInterval != null);
    }

    /// <summary>
    /// Extends the closest succeeding update interval back over the given one
    /// </summary>
    private bool MergeIntoSucceeding(IUpdateInterval updateInterval)
    {
      IUpdateInterval succeedingInterval = null;
      if (!TryGetSucceedingInterval(updateInterval, out succeedingInterval))
      {
        return false;
      }
      Contract.Assert(succeedingInterval != null);
      Contract.Assert(succeedingInterval.Start > updateInterval.End, "Cannot merge into an overlapping update interval.");

      // Create new update interval
      int newTimeSpan = succeedingInterval.Duration + succeedingInterval.Start - updateInterval.Start;
      int newTriggerPeriod = succeedingInterval.TriggerPeriod;

      Contract.Assert(newTriggerPeriod <= newTimeSpan);
      UpdateInterval mergedUpdateInterval = new UpdateInterval(updateInterval.Start, newTimeSpan, newTriggerPeriod);
      mergedUpdateInterval.IsEnabled = succeedingInterval.IsEnabled;

      // Replace the given interval with the merged one and remove the succeeding one
      this.updateIntervals[updateInterval.Start] = mergedUpdateInterval;
      this.updateIntervals.Remove(succeedingInterval.Start);

      return true;
    }

    /// <summary>
    /// Searches for an existing update interval that completely subsumes the given one
    /// </summary>
    /// <returns>Success</returns>
    private bool TryGetCompletelySubsuming(IUpdateInterval updateInterval, out IUpdateInterval completelySubsumingUpdateInterval)
    {
      completelySubsumingUpdateInterval = null;
      foreach (IUpdateInterval ui in GetOverlappingUpdateIntervals(updateInterval))
      {
        Contract.Assert(ui != null);
        if (StartsDuring(updateInterval, ui) && EndsDuring(updateInterval, ui))
        {
          completelySubsumingUpdateInterval = ui;
          break;
        }
      }
      return (completelySubsumingUpdateInterval != null);
    }

    /// <summary>
    /// Insert the update interval into one day schedule that completely subsumes it
    /// </summary>
    /// <returns>Success</returns>
    private bool InsertIntoCompletelySubsuming(IUpdateInterval updateInterval)
    {
      IUpdateInterval completelySubsumingUpdateInterval = null;
      if (!TryGetCompletelySubsuming(updateInterval, out completelySubsumingUpdateInterval))
      {
        return false;
      }

      Contract.Assert(completelySubsumingUpdateInterval != null);
      // With equal starts nothing of the enclosing interval remains before the new one, and its
      // key must be freed for the new interval.
      if (StartsAtTheSameTime(updateInterval, completelySubsumingUpdateInterval))
      {
        this.updateIntervals.Remove(completelySubsumingUpdateInterval.Start);
      }
      else
      {
        // The head keeps the enclosing start and runs up to the new start; the trigger period is
        // capped so it never exceeds the shortened span.
        int newIntensiveScanTimeSpan = updateInterval.Start - completelySubsumingUpdateInterval.Start;
        int newTriggerPeriod = completelySubsumingUpdateInterval.TriggerPeriod;
        if (newIntensiveScanTimeSpan < newTriggerPeriod) newTriggerPeriod = newIntensiveScanTimeSpan;
        UpdateInterval updatedIntensiveScanInterval = new UpdateInterval(completelySubsumingUpdateInterval.Start, newIntensiveScanTimeSpan, newTriggerPeriod);
        updatedIntensiveScanInterval.IsEnabled = completelySubsumingUpdateInterval.IsEnabled;
        this.updateIntervals[completelySubsumingUpdateInterval.Start] = updatedIntensiveScanInterval;
      }

      if (!EndsAtTheSameTime(updateInterval, completelySubsumingUpdateInterval) &&
          (updateInterval.Start + updateInterval.Duration + 59) / 60 * 60 < completelySubsumingUpdateInterval.Start + completelySubsumingUpdateInterval.Duration)
      {
        // The tail begins at the new end rounded up to a whole hour, e.g. end 130 gives 180; time
        // between 130 and 180 stays uncovered until the gap fill.
        int idleStart = (updateInterval.Start + updateInterval.Duration + 59) / 60 * 60;
        int idleTimeSpan = completelySubsumingUpdateInterval.Start + completelySubsumingUpdateInterval.Duration - idleStart;
        // The condition above keeps the rounded start before the enclosing end, so this span is
        // positive.
        Contract.Assert(idleTimeSpan > 0);
        int idleTriggerPeriod = completelySubsumingUpdateInterval.TriggerPeriod;
        if (idleTimeSpan < idleTriggerPeriod) idleTriggerPeriod = idleTimeSpan;
        UpdateInterval updatedIdleInterval = new UpdateInterval(idleStart, idleTimeSpan, idleTriggerPeriod);
        updatedIdleInterval.IsEnabled = completelySubsumingUpdateInterval.IsEnabled;
        this.updateIntervals.Add(updatedIdleInterval.Start, updatedIdleInterval);
      }

      // Added last, after the head was resized in place, so its key is free unless the start
      // matched and the enclosing entry was removed above.
      this.updateIntervals.Add(updateInterval.Start, updateInterval);
      return true;
    }

    /// <summary>
    /// Locate an interval that is before and overlapping the given one
    /// Should only be called after having removed all fully subsumed update intervals.
    /// </summary>
    private bool TryGetPrecedingOverlapping(IUpdateInterval updateInterval, out IUpdateInterval precedingOverlapping)
    {
      precedingOverlapping = null;
      foreach (IUpdateInterval ui in GetOverlappingUpdateIntervals(updateInterval))
      {
        Contract.Assert(ui != null);
        if (StartsEarlier(ui, updateInterval) && EndsDuring(ui, updateInterval))
        {
          precedingOverlapping = ui;
          break;
        }
      }
      return (precedingOverlapping != null);
    }

    /// <summary>
    /// Locate an interval that is succeeded and overlapped by the given one
    /// Should only be called after having removed all fully subsumed update intervals.
    /// </summary>
    private bool TryGetSucceedingOverlapping(IUpdateInterval updateInterval, out IUpdateInterval succeedingOverlapping)
    {
      succeedingOverlapping = null;
      foreach (IUpdateInterval ui in GetOverlappingUpdateIntervals(updateInterval))
      {
        Contract.Assert(ui != null);
        if (StartsDuring(ui, updateInterval) && EndsLater(ui, updateInterval))
        {
          succeedingOverlapping = ui;
          break;
        }
      }
      return (succeedingOverlapping != null);
    }

    /// <summary>
    /// Insert the update interval after cutting any extra time from overlapping boundary day schedule
    /// </summary>
    /// <returns>Success</returns>
    private bool InsertAfterShrinkingBoundaryUpdateIntervals(IUpdateInterval updateInterval)
    {
      IUpdateInterval precedingOverlapping = null;
      int newTimeSpan;
      int newTriggerPeriod;
      UpdateInterval newInterval;

      if (TryGetPrecedingOverlapping(updateInterval, out precedingOverlapping))
      {
        Contract.Assert(precedingOverlapping != null);
        // The preceding interval is cut to end exactly where the new one starts.
        newTimeSpan = updateInterval.Start - precedingOverlapping.Start;
        newTriggerPeriod = precedingOverlapping.TriggerPeriod;
        if (newTimeSpan < newTriggerPeriod) newTriggerPeriod = newTimeSpan;
        newInterval = new UpdateInterval(precedingOverlapping.Start, newTimeSpan, newTriggerPeriod);
        newInterval.IsEnabled = precedingOverlapping.IsEnabled;
        this.updateIntervals[precedingOverlapping.Start] = newInterval;
      }

      IUpdateInterval succeedingOverlapping = null;
      if (TryGetSucceedingOverlapping(updateInterval, out succeedingOverlapping))
      {
        Contract.Assert(succeedingOverlapping != null);
        // As in the subsuming case, the remainder of the succeeding interval restarts at the new
        // end rounded up to the next hour.
        int newIdleStart = (updateInterval.Start + updateInterval.Duration + 59) / 60 * 60;
        newTimeSpan = (succeedingOverlapping.Duration + succeedingOverlapping.Start) - newIdleStart;
        // The old entry is removed before storing the trimmed one because its key (start) changes.
        this.updateIntervals.Remove(succeedingOverlapping.Start);
        if (newTimeSpan > 0)
        {
          newTriggerPeriod = succeedingOverlapping.TriggerPeriod;
          if (newTimeSpan < newTriggerPeriod) newTriggerPeriod = newTimeSpan;
          newInterval = new UpdateInterval(newIdleStart, newTimeSpan, newTriggerPeriod);
          newInterval.IsEnabled = succeedingOverlapping.IsEnabled;
          this.updateIntervals[newInterval.Start] = newInterval;
        }
      }

      // Returns false when nothing overlaps, leaving the plain insertion to the caller.
      if (precedingOverlapping != null || succeedingOverlapping != null)
      {
        this.updateIntervals.Add(updateInterval.Start, updateInterval);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Insert disabled UISs to all empty places (uncovered by existing UISs).
    /// </summary>
    private void FillInEmptySpacesWithDisabledUpdateIntervals()
    {
      List<IUpdateInterval> updateIntervalsList = new List<IUpdateInterval>(this.updateIntervals.Values);
      List<KeyValuePair<int, int>> emptySpace = new List<KeyValuePair<int, int>>();
      // The day runs from minute 0 to 1440, so all starts and durations are in minutes.
      int currentPoint = 0;
      int endPoint = UpdateInterval.MaxDuration; // size of the trailing empty space
      while (updateIntervalsList.Count > 0)
      {
        IUpdateInterval ui = updateIntervalsList[0];
        if (ui.Start > currentPoint)
        {
          endPoint = ui.Start;
          int intervalSize = endPoint - currentPoint;
          Contract.Assert(intervalSize >= UpdateInterval.MinDuration);
          Contract.Assert(intervalSize <= UpdateInterval.MaxDuration);
          Contract.Assert(intervalSize >= 60);
          emptySpace.Add(new KeyValuePair<int, int>(currentPoint, intervalSize));
        }
        // The next free point is the interval end rounded up to an hour, e.g. 0 + 90 gives 120;
        // gaps therefore start on hour boundaries.
        currentPoint = (ui.Start + ui.Duration + 59) / 60 * 60;
        // Recomputed each pass so after the loop it holds the uncovered time left at the end of
        // the day, or zero or less when the last interval reaches 1440.
        endPoint = UpdateInterval.MaxDuration - currentPoint;
        updateIntervalsList.RemoveAt(0);
      }

      if (endPoint > 0) // time left uncovered at the end of the day
      {
        Contract.Assert(currentPoint + endPoint == UpdateInterval.MaxDuration);
        emptySpace.Add(new KeyValuePair<int, int>(currentPoint, endPoint));
      }

      foreach (KeyValuePair<int, int> gap in emptySpace)
      {
        Contract.Assert(60 <= gap.Value);
        // disabled UISs are with a minimal trigger period
        UpdateInterval disabledUpdateInterval = new UpdateInterval(gap.Key, gap.Value, 60);
        disabledUpdateInterval.IsEnabled = false;
        this.updateIntervals.Add(disabledUpdateInterval.Start, disabledUpdateInterval);
      }
    }

    /// <summary>
    /// List access to overlapping schedules: for deletion during enum
    /// </summary>
    /// <returns>Collection of intervals</returns>
    private List<IUpdateInterval> GetOverlappingUpdateIntervalsList(IUpdateInterval updateInterval)
    {
      List<IUpdateInterval> updateIntervals = new List<IUpdateInterval>();
      foreach (IUpdateInterval ui in GetOverlappingUpdateIntervals(updateInterval))
      {
        Contract.Assert(ui != null);
        updateIntervals.Add(ui);
      }
      return updateIntervals;
    }

    /// <summary>
    /// Remove all the update intervals fully covered by the given one
    /// </summary>
    private void RemoveAllFullySubsumedUpdateIntervals(IUpdateInterval updateInterval)
    {
      // A copy is taken because removing from the sorted list during the lazy enumeration would
      // invalidate it.
      List<IUpdateInterval> updateIntervals = GetOverlappingUpdateIntervalsList(updateInterval);
      while (updateIntervals.Count > 0)
      {
        IUpdateInterval ui = updateIntervals[0];
        Contract.Assert(ui != null);
        // An interval with the same start and same end is not removed here; that case is handled
        // as complete subsumption and replaced there.
        if ((StartsLater(ui, updateInterval) && EndsEarlier(ui, updateInterval)) ||
            (StartsLater(ui, updateInterval) && EndsAtTheSameTime(ui, updateInterval)) ||
            (StartsAtTheSameTime(ui, updateInterval) && EndsEarlier(ui, updateInterval)))
        {
          this.updateIntervals.Remove(ui.Start);
        }
        updateIntervals.RemoveAt(0);
      }
    }
    #endregion
    #endregion

    #region GetOverlappingUpdateIntervals()
    /// <summary>
    /// Returns the existing update intervals overlapping the given one.
    /// </summary>
    public IEnumerable GetOverlappingUpdateIntervals(IUpdateInterval updateIntervalArg)
    {
      Contract.Requires(updateIntervalArg != null);
      foreach (IUpdateInterval updateInterval in this.updateIntervals.Values)
      {
        Contract.Assert(updateInterval != null);
        // Two intervals overlap when either starts within the other, ends inclusive, so touching
        // intervals count as overlapping.
        if (StartsDuring(updateIntervalArg, updateInterval) || StartsDuring(updateInterval, updateIntervalArg))
        {
          Contract.Ensures(updateInterval != null);
          yield return updateInterval;
        }
      }
    }
    #endregion

    #region RemoveUpdateInterval()
    /// <summary>
    /// Removes an update interval from the schedule
    /// Setting a UIS to disabled can result in its merging with disabled adjacent UISs
    /// </summary>
    public void RemoveUpdateInterval(IUpdateInterval updateIntervalArg)
    {
      Contract.Requires(updateIntervalArg != null);
      Contract.Requires(this.updateIntervals.ContainsValue(updateIntervalArg), "Cannot remove an unknown UpdateInterval object.");

      // The freed time is first given to the preceding interval, then to the succeeding one; only
      // when neither exists is the interval simply dropped.
      if (!MergeIntoPreceding(updateIntervalArg))
      {
        if (!MergeIntoSucceeding(updateIntervalArg))
        {
          this.updateIntervals.Remove(updateIntervalArg.Start);
        }
      }

      FillInEmptySpacesWithDisabledUpdateIntervals();
    }
    #endregion

    #region RemoveAllUpdateIntervals()
    /// <summary>
    /// Removes all update intervals from the schedule
    /// </summary>
    public void RemoveAllUpdateIntervals()
    {
      this.updateIntervals.Clear();
      FillInEmptySpacesWithDisabledUpdateIntervals();
    }
    #endregion

    #region GetObjectHash()
    public override Hash GetObjectHash()
    {
      Hasher hasher;

      // The name is hashed before the intervals, which are taken in start order, so equal
      // schedules give equal hashes.
      hasher = Hasher.Create().With(this.name);
      foreach (IUpdateInterval ui in this.updateIntervals.Values)
      {
        Contract.Assert(ui != null);
        hasher.With(ui);
      }
      return hasher.Digest();
    }
    #endregion
  }
}
