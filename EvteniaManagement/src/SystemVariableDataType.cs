/*
 * Names the kind of value a system variable holds: string, number or flag.
 */
using System;

namespace Evtenia.Management
{
    public enum SystemVariableDataType : int
    {
        String = 0,
        Number = 1,
        Flag   = 2
    }
}
