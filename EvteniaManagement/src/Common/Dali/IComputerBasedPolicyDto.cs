/*
 * Carries one computer's policy record: the owning computer id, an integer policy type, a name,
 * identity and correlation tags, and XML content, all read-write.
 */
using System;
using Evtenia.Management.Dali;

namespace Evtenia.Management.Common.Dali
{
  public interface IComputerBasedPolicyDto : IDto
  {
    int ComputerId
    {
      get;
      set;
    }

    int Type 
    {
      get;
      set;
    }

    String Name
    {
      get;
      set;
    }

    String IdentityTag
    {
      get;
      set;
    }

    String CorrelationId
    {
      get;
      set;
    }

    String ContentXml
    {
      get;
      set;
    }
  }
}
