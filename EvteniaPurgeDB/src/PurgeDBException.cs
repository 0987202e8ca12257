/*
 * Exception that stores a numeric error code in the inherited HResult, which ErrorNumber reads
 * back; every constructor sets it after the base constructor runs.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Evtenia.PurgeDB
{
    [SuppressMessage( "Microsoft.Design", "CA1032:ImplementStandardExceptionConstructors" )]
    [Serializable]
    public class PurgeDBException : Exception
    {
        public int ErrorNumber
        {
            get { return HResult; }
        }

        /// <summary>
        /// Without a message, the base exception supplies its default text.
        /// </summary>
        public PurgeDBException( int errorCode )
        {
            HResult = errorCode;
        }

        public PurgeDBException( int errorCode, string message ) : base( message )
        {
            HResult = errorCode;
        }

        public PurgeDBException( int errorCode, string message, Exception exception ) : base( message, exception )
        {
            HResult = errorCode;
        }
    }
}
