/*
 * Shared static read-only DateTime values, created once, for default and maximum database date
 * fields.
 */
using System;

namespace Evtenia.Management.Utils
{
    public class DefaultValues
    {

        public static readonly DateTime DbDateTime = new DateTime (1900, 01, 01, 0, 0, 0);
        public static readonly DateTime DbDateTimeMax = new DateTime (9999, 12, 31, 11, 59, 59);
    }
}
