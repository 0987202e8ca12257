/*
 * COM-visible per-server schedule policy. For each schedule category it holds a simple and a
 * complex schedule, plus a switch saying which one is in use.
 */
using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Sddma
{
    [ComVisible(true), Guid("1409EA8C-4106-49f6-82CC-C2C9C3ACC937")]
    public interface ISchedulePolicy : IServerPolicy
    {
        int Id { get; }

        string Name { get; }

        string IdentityTag { get; }

        IServer Server { get; }

        ISimpleSchedule    GetSimpleSchedule(ScheduleCategory categoryArg);

        IComplexSchedule    GetComplexSchedule(ScheduleCategory categoryArg);

        void    UseSimpleSchedule(ScheduleCategory categoryArg, bool useSimpleArg);

        bool    IsSimpleScheduleInUse(ScheduleCategory categoryArg);
    }
}
