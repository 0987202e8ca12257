/*
 * Carries a computer host record: name, description, domain and DNS names, an IP address held as a
 * long, an integer operating system code and a patch level.
 */
using System;
using Evtenia.Management.Dali;

namespace Evtenia.Management.Common.Dali
{
  public interface IComputerHostDto : IDto
  {
    String Name
    {
      get;
      set;
    }

    String Description
    {
      get;
      set;
    }

    long IpAddress
    {
      get;
      set;
    }

    String DomainName
    {
      get;
      set;
    }

    String DnsName
    {
      get;
      set;
    }

    int OperatingSystem
    {
      get;
      set;
    }

    String PatchLevel
    {
      get;
      set;
    }
  }
}
