/*
 * COM-visible factory contract that builds a new sub-estate from a name alone.
 */
using System.Runtime.InteropServices;
using Evtenia.Management.SubEstates;


namespace Evtenia.Management.SubEstates.Factories
{
    [Guid("A52B6B71-E75A-4dd2-8219-FDC43D98B430"), ComVisible(true)]
    public interface ISubEstateFactory
    {
        ISubEstate CreateSubEstate(string nameArg);
    }
}
