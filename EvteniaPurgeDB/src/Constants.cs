/*
 * Collects the constants for defaults, action names and command-line switch prefixes.
 * DefaultAction holds the same text as Actions.Purge. Each Parameters value except Help and
 * QuestionMark ends in '=', marking a switch that takes a value, as in -limit=500.
 */
using System.Diagnostics.CodeAnalysis;

namespace Evtenia.PurgeDB
{
    public static class Constants
    {
        public const string DefaultAction = "purge";
        public const string DefaultCategory = "default";

        // Default limit
        public const int DefaultLimit = 10000;

        [SuppressMessage( "Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible" )]
        public static class Actions
        {
            public const string Purge = "purge";
            public const string Delete = "delete";

            public const string Help = "help";
        }

        [SuppressMessage( "Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible" )]
        public static class Parameters
        {
            public const string Action = "-action=";
            public const string Category = "-category=";
            /// <summary>
            /// The switch is spelled out in full, so a thirty-day history reads
            /// -historylengthindays=30.
            /// </summary>
            public const string HistoryLength = "-historylengthindays=";
            public const string Limit = "-limit=";
            public const string Type = "-type=";
            public const string Code = "-code=";
            public const string Help = "-help";
            public const string QuestionMark = "-?";
        }
    }
}
