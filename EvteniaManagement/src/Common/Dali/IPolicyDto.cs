/*
 * Carries a policy record: integer type, name, identity and correlation tags, and XML content, the
 * same as the per-computer policy record minus its computer id.
 */
using System;
using Evtenia.Management.Dali;

namespace Evtenia.Management.Common.Dali
{
  public interface IPolicyDto : IDto
  {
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
