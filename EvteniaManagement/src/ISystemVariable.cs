/*
 * Extends a variable specification with a settable value and times for its last set, refresh and
 * persist.
 */
using System;

namespace Evtenia.Management
{
    public interface ISystemVariable : ISystemVariableSpecification
    {
        Object Value { get; set; }

        DateTime LastValueSetTime { get; }
        DateTime LastRefreshedTime { get; set; }
        DateTime LastPersistedTime { get; set; }
    }
}
