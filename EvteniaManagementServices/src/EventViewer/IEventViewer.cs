using Evtenia.Management.Collections;


namespace Evtenia.Management.Services.EventViewer
{
    /// <summary>
    /// COM clients bind to this interface by its GUID and IUnknown vtable, so member order and
    /// signatures must stay fixed once shipped.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute( "DBD65E71-22FC-41be-8803-C894DAF7FE3D" )]
	[System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)] 
	public interface IEventViewer
	{
		#region Public Properties

		/// <summary>
		/// Fixed for the viewer's lifetime; chosen when the service creates it.
		/// </summary>
		EventType EventType
		{
			get;
		}

		#endregion // Public Properties

		#region Public Methods

        /// <summary>
        /// Columns a client can show or sort by for this event type.
        /// </summary>
        EventField[] GetFields();

        /// <summary>
        /// Narrower column set used when events are shown for a single computer.
        /// </summary>
        EventField[] GetFieldsForComputerDetails();

		/// <summary>
		/// Initialises the event viewer.
		/// Used by COM interface.
		/// </summary>
		uint Initialise( IEventFilter filterArg );

        /// <summary>
        /// Initialises the event viewer with a limit to the number of events returned from the database
        /// Used by COM interface.
        /// </summary>
        /// <returns>The number of events returned from the db</returns>
        uint InitialiseWithLimit(IEventFilter filterArg, int maxNumberOfEventsArg);

		/// <summary>
		/// Returns a two-dimensional array containing the requested records from the total number
		/// of records initialised by Initialise().
		/// Used by COM interface.
		/// </summary>
		string[,] GetDetails( uint fromArg, uint toArg );

		#endregion // Public Methods
	}
}
