/*
 * Wraps a legacy updating policy's per-platform configurations. Every lookup goes through
 * GetConfig, which scans the AUConfig array for the first entry whose platform name matches
 * exactly, skipping null entries. A policy whose configurations object is null counts as corrupt,
 * and every query on it then reports no platforms and no configuration. A platform counts as
 * configured only when its primary location has a server with a non-empty connection address. The
 * platform choosers, addresses, bandwidth, Mac protocol and host name are all built on that test.
 */
using System.Collections.Generic;
using Evtenia.Management.Protocol.Parser;

namespace Evtenia.Management.Services.Sddma
{
	/// <summary>
	/// An abstraction of a legacy updating policy.
	/// </summary>
	internal sealed class LegacyUpdatingPolicy
	{
		public LegacyUpdatingPolicy(string name, LegacyAUConfigurations configs, bool isDefault)
		{
			Contract.Requires(false == string.IsNullOrEmpty(name));

			this.name = name;
			this.configs = configs;
			this.isDefault = isDefault;
		}

		/// <summary>
		/// Tries MacOSX, then Linux, then Unix; the null checks stop a later platform from
		/// replacing an earlier match. Returns false, with config null, when none is configured.
		/// </summary>
		public bool TryGetMacOSXLinuxOrUnixConfiguration(out LegacyAUConfig config)
		{
			config = null;

			// Prefer MacOSX over Linux over Unix...
			if(IsConfigured("MacOSX"))
				config = GetConfig("MacOSX");

			if(null == config && IsConfigured("Linux"))
				config = GetConfig("Linux");

			if(null == config && IsConfigured("Unix"))
				config = GetConfig("Unix");

			return (null != config);
		}

		public bool TryGetTheMostSuitableWindowsConfiguration(out LegacyAUConfig config)
		{
			config = null;

			// Prefer Falcon over the NT 4 variants over 95/98...
			if(IsConfigured("Falcon"))
				config = GetConfig("Falcon");

			if(null == config && IsConfigured("SAVNT"))
				config = GetConfig("SAVNT");
            
		      if(null == config && IsConfigured("SAV95"))
				config = GetConfig("SAV95");

			return (null != config);
		}
		
		/// <summary>
		/// Succeeds only when exactly one platform is configured. With Linux and Falcon both
		/// configured, or with none, it returns false and config stays null.
		/// </summary>
		public bool TryGetTheOneConfiguredPlatform(out LegacyAUConfig config)
		{
			config = null;

			if(1 == ConfiguredPlatforms.Count)
			{
				config = GetConfig(ConfiguredPlatforms[0]);
				return true;
			}
		      else return false;
		}
		
		/// <summary>
		/// The list of platforms, eg 'Linux', 'MacOSX', 'Falcon' etc.
		/// </summary>
		public List<string> Platforms
		{
			get
			{
				List<string> platforms = new List<string>();

				if(false == IsCorrupt)
				{
					// A null AUConfig array is treated as empty. Null entries are skipped here,
					// as GetConfig skips them.
					foreach(LegacyAUConfig config in (configs.AUConfig ?? new LegacyAUConfig[] { }))
					{
						if(null != config)
							platforms.Add(config.platform);
					}
				}

				return platforms;
			}
		}

		/// <summary>
		/// The platforms which have been configured with some primary location...
		/// </summary>
		public List<string> ConfiguredPlatforms
		{
			get
			{
				// Keeps the AUConfig array order, so index 0 is the earliest configured entry. A
				// duplicated platform name appears twice here, and both copies are judged by the
				// first entry GetConfig finds.
				return Platforms.FindAll(delegate(string match) { return IsConfigured(match); });
			}
		}

		public string GetPrimaryConnectionAddress(string platform)
		{
			string connectionAddress = "";
			if(false == IsCorrupt && IsConfigured(platform))
			{
				LegacyAUConfig config = GetConfig(platform);
				Contract.Assert(null != config);
				// IsConfigured has already checked that primary_location, server and a non-empty
				// address exist, so this chain cannot hit a null.
				connectionAddress = config.primary_location.server.ConnectionAddress;
			}
			return connectionAddress;
		}

		public bool IsConfigured(string platform)
		{
			LegacyAUConfig config = GetConfig(platform);
			
			// An unknown platform and a corrupt policy both end up here.
			if(null == config)
				return false;

			return (null != config.primary_location) && (null != config.primary_location.server) && (false == string.IsNullOrEmpty(config.primary_location.server.ConnectionAddress));
		}

		public LegacyAUConfig GetConfig(string platform)
		{
			if(false == IsCorrupt)
			{
				foreach(LegacyAUConfig config in (configs.AUConfig ?? new LegacyAUConfig[] { }))
				{
					if(null != config && config.platform == platform)
					{
						return config;
					}
				}
			}

			return null;
		}

		public int GetBandwidth(string platform)
		{
			// Both unconfigured platforms and configured ones with no specified limit give 0, so
			// callers cannot tell the two apart.
			if(false == IsConfigured(platform))
				return 0;

			LegacyAUConfig config = GetConfig(platform);
			Contract.Assert(null != config);
			if(config.primary_location.server.BandwidthLimitSpecified)
			{
				return config.primary_location.server.BandwidthLimit;
			}
			else
				return 0;
		}

		public Evtenia.Management.Sddma.MacProtocol MacProtocol
		{
			get
			{
				if(IsConfigured("MacOSX"))
				{
					string address = GetPrimaryConnectionAddress("MacOSX");
					if(false == string.IsNullOrEmpty(address))
					{
						if(address.StartsWith("afp://"))
							return Management.Sddma.MacProtocol.Afp;
						if(address.StartsWith("smb://"))
							return Management.Sddma.MacProtocol.Smb;
					}
				}
				return Management.Sddma.MacProtocol.UseDefault;					
			}
		}

		/// <summary>
		/// Determines the name of the host off the first configured platform.
		/// </summary>
		/// <returns>A string, or null if undetermined.</returns>
		public string HostNameOfTheFirstConfiguredPlatform
		{
			get
			{
				if(0 == ConfiguredPlatforms.Count)
					return null;

				string address = GetPrimaryConnectionAddress(ConfiguredPlatforms[0]);
				
				string hostName = null;
				
				if(!string.IsNullOrEmpty(address))
				{
					// The returned bool is ignored. If the address does not match the split
					// patterns, hostName is left null.
					MigrationUtils.GetHostNameFromUncAddress(address, out hostName);
				}
				
				return hostName;
			}
		}

		public string Name
		{
			get { return name; }
		}

		public bool IsDefault
		{
			get { return isDefault; }
		}

		public bool IsCorrupt
		{
			// Only a null configurations object counts as corrupt. A null AUConfig array is
			// treated as empty instead.
			get { return null == configs; }
		}

		private readonly string name;
		private readonly LegacyAUConfigurations configs;
		private bool isDefault;
	}
}
