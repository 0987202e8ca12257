/*
 * Records a computer's NAC status by calling the stored procedure dbo.ComputerNacStatusSet through
 * a GeneralCommand. Each method builds a fresh parameter set, binds it to the current SqlContext
 * and runs it at once. The not-installed case sends fixed placeholder values to the same
 * procedure. The constructor sets the context through the property, so the setter's null assertion
 * also runs at construction.
 */
using log4net;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.Data.Common;

namespace Evtenia.Management.Data.Common.Dali
{
    /// <summary>
    /// see interface definition
    /// </summary>
    class NacStatusDataAccess : INacStatusDataAccess
    {

        ISqlConnectionContext m_sqlConnectionContext;

        /// <summary>
        /// gets/sets the sql connection context the dao is working on.
        /// </summary>
        public ISqlConnectionContext SqlContext
        {
            get { return m_sqlConnectionContext; }
            set
            {
                Utils.AssertNullParameter(value, "Dao: PersitSession property");
                m_sqlConnectionContext = value;
            }
        }

        /// <summary>
        /// Constructs dao object for manipulating computer nac status in the database.
        /// </summary>
        /// <param name="sqlConnectionContext">Connection context to the database.</param>
        public NacStatusDataAccess(ISqlConnectionContext sqlConnectionContext)
        {
            Utils.AssertNullParameter(sqlConnectionContext, "NacStatusDao: sqlConnectionContext");

            // Assigning through the property rather than the field sends the value through the
            // same assertion the setter applies.
            this.SqlContext = sqlConnectionContext;
        }

        #region INacStatusDataAccess Members

        /// <summary>
        /// see interface definition
        /// </summary>
        public void SetNacStatus(
            int computerID,
            int nacAssessmentResult,
            string version )
        {
            GeneralCommandMetadata cmdMetadata = 
                new GeneralCommandMetadata( "dbo.ComputerNacStatusSet" );

            cmdMetadata.AddParameter( "@ComputerID", computerID );
            // Flags the computer as installed; SetNacStatusNotInstalled sends false to the same
            // procedure, so one procedure records both states.
            cmdMetadata.AddParameter( "@InstalledFlag", true );
            cmdMetadata.AddParameter( "@NacAssessmentResult", nacAssessmentResult );
            cmdMetadata.AddParameter( "@NacVersion", version );

            // The command is bound to whatever SqlContext holds at call time, so reassigning the
            // property redirects later calls.
            GeneralCommand qry = new GeneralCommand(this.SqlContext, cmdMetadata );

            qry.Execute();
        }

        /// <summary>
        /// Records that NAC is absent by sending false, a zero assessment result and an empty
        /// version string.
        /// </summary>
        public void SetNacStatusNotInstalled( int computerID )
        {
            GeneralCommandMetadata cmdMetadata =
                new GeneralCommandMetadata( "dbo.ComputerNacStatusSet" );

            cmdMetadata.AddParameter( "@ComputerID", computerID );
            cmdMetadata.AddParameter( "@InstalledFlag", false );
            cmdMetadata.AddParameter( "@NacAssessmentResult", 0 );
            cmdMetadata.AddParameter( "@NacVersion", "" );

            GeneralCommand qry = new GeneralCommand(this.SqlContext, cmdMetadata );

            qry.Execute();
        }
        #endregion
    }
}
