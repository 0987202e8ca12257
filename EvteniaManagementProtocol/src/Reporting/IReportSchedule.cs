/*
 * COM-visible contract for a report schedule. setSchedule supplies the date, interval, formats,
 * recipient addresses, language and time zone in one call, and the matching properties are
 * read-only, so they can only be read back. Subject and Body are set on their own. Serialize and
 * Deserialize carry the schedule as a byte array.
 */
namespace Evtenia.Management.Protocol.Reporting
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;

    /// <summary>
    /// System Configuration COM Interface to Report Schedule
    /// </summary>
    [ComVisibleAttribute(true)]
    [Guid("26056FA8-A338-4a09-8C61-3D9CED8DB9E9")]
    public interface IReportSchedule
    {
        byte[] Serialize();

        void Deserialize(byte[] inputArg);

        void setSchedule(DateTime dateArg, uint intervalArg, uint[] formatsArg, string[] emailAddressesArg, uint languageArg, ITimeZoneInformation timeZoneInformationArg);

        bool isScheduleSet();

        void clearSchedule();

        DateTime Date
        {
            get;
        }

        uint Interval
        {
            get;
        }

        uint[] Formats
        {
            get;
        }
        
        string[] EmailAddresses
        {
            get;
        }

        uint Language
        {
            get;
        }

        ITimeZoneInformation TimeZoneInformation
        {
            get;
        }

        string Subject { get; set; }

        string Body { get; set; }
    }
}
