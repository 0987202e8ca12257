using System;
using System.Collections.Generic;

namespace Evtenia.Management.Services.Dashboard
{
	/// ---------------------------------------------------------------------
	/// <summary>
	/// Describes a Dashboard configuration associated with a particular event type
	/// that will be managed by the dashboard.
	/// </summary>
	///
	/// <remarks>
	///   <para>
	///   A dashboard configuration consists of:
	///     - The event type the configuration applies to.
	///     - Controls whether the event is tracked or not.
	///     - The "trigger" threshold that must be met for the event to be raised and managed.
	///   </para>
	/// </remarks>
	///
	/// ---------------------------------------------------------------------
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.Guid("808DCA1A-E61B-41f9-AB41-D700C59F8360")]	
	public interface IDashboardEventConfiguration
	{
		/// <summary>
		/// Gets the identifier for the event type that the
		/// configuration applies to.
		/// </summary>
		EventType EventType { get; }

		/// <summary>
		/// Gets the trigger threshold that when met the
		/// associated event of this configuration will be enabled.
		/// </summary>
		/// <value>
		/// Percentage of computers on the network.
		/// </value>
		int ThresholdValue { get; set; }
	}

	/// ---------------------------------------------------------------------
	/// <summary>
	/// Describes a collection of dashboard event configurations.
	/// </summary>
	///
	/// ---------------------------------------------------------------------
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.Guid("135D4EBE-BC2F-447a-B2AE-081C0FADA8B9")]
	public interface IDashboardEventConfigurationCollection : System.Collections.IEnumerable
	{
		/// <summary>
		/// Adds the specified dashboard event configuration to the collection.
		/// </summary>
		/// 
		/// <param name="itemArg">The configuration to add.</param>
		void Add(IDashboardEventConfiguration itemArg);

		/// <summary>
		/// Determines whether the collection contains a specified dashboard event configuration.
		/// </summary>
		/// 
		/// <param name="itemArg">The configuration to search for within the collections.</param>
		bool Contains(IDashboardEventConfiguration itemArg);

		/// <summary>
		/// Gets the number of dashboard event configuration items.
		/// </summary>
		int Count { get; }

		/// <summary>
		/// Gets the dashboard event configuration at the specified index.
		/// </summary>
		/// <param name="indexArg">index of the dashboard event configuration</param>
		/// <returns>the dashboard event configuration</returns>
		IDashboardEventConfiguration ItemAt(int indexArg);
	}

	/// ---------------------------------------------------------------------
	/// <summary>
	/// Describes a group of information regarding a certain dashboard event type.
	/// </summary>
	///
	/// ---------------------------------------------------------------------
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.Guid("2EFD21DC-7636-46bf-A34C-8C7F371CAD07")]
	public interface IDashboardEventData
	{
		/// <summary>
		/// Gets the identifier for the dashboard event type.
		/// </summary>
		EventType EventType { get; }

		/// <summary>
		/// Gets the number of computers that the event type currently
		/// applies to.
		/// </summary>
		int NumberOfComputers { get; }
	}

	/// ---------------------------------------------------------------------
	/// <summary>
	/// Describes a subset of the dashboard configuration that consists
	/// of the default values.
	/// </summary>
	///
	/// ---------------------------------------------------------------------
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.Guid("98775FDB-DB87-4376-BF0B-2DB7DA8D5EF5")]
	public interface IDashboardEventDefaultConfiguration
	{
		/// <summary>
		/// Gets the identifier for the event type that the
		/// configuration applies to.
		/// </summary>
		EventType EventType { get; }

		/// <summary>
		/// Gets the trigger threshold that when met the
		/// associated event of this configuration will be enabled.
		/// </summary>
		/// <value>
		/// Percentage of computers on the network.
		/// </value>
		int ThresholdValue { get; }
	}

	/// ---------------------------------------------------------------------
	/// <summary>
	/// A service used to manage the Dashboard.
	/// </summary>
	///
	/// ---------------------------------------------------------------------
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.Guid("25940537-0195-40b1-97CD-CF467D636A82")]	
	public interface IDashboardService
	{
		/// ---------------------------------------------------------------------
		/// <summary>
		/// Gets the Dashboard's configuration.
		/// </summary>
		///
		/// ---------------------------------------------------------------------
		IDashboardEventConfigurationCollection EventConfigurations { get; }

		/// ---------------------------------------------------------------------
		/// <summary>
		/// Returns a "default" instance of the Dashboard's configuration.
		/// </summary>
		/// <returns>An array of dashboard configurations.</returns>
		///
		/// ---------------------------------------------------------------------		
		IDashboardEventDefaultConfiguration[] GetDefaultEventConfigurations();

		/// ---------------------------------------------------------------------
		/// <summary>
		/// Returns the data related to each dashboard event that must be tracked.
		/// </summary>
		/// <returns>An array of dashboard event data.</returns>
		///
		/// ---------------------------------------------------------------------		
		IDashboardEventData[] GetAllEventData();

		/// ---------------------------------------------------------------------
		/// <summary>
		/// Returns the current session.
		/// </summary>
		///
		/// ---------------------------------------------------------------------	
		Evtenia.Management.Session.ISession Session { get; }
	}
}
