/*
 * Detects changed supplemental data files and hands their contents to subscribers. A
 * FileDispatcher watches one relative path. On each update notification from a
 * SupplementalDataHandler, it builds the full path and compares the file's UTC last write time
 * with the time the handler stored for that name. When the two differ, it reads the file into
 * memory, raises OnFileChanged with a DataChangedEventArgs and stores the new time.
 */
using System;
using System.IO;
using log4net;
using System.Reflection;
using System.Diagnostics.Contracts;

namespace Evtenia.Management.Services
{
    internal sealed class DataChangedEventArgs : EventArgs
    {
        readonly FileInfo fileInfo;
        readonly Stream fileStream;

        public DataChangedEventArgs(FileInfo fileInfo, Stream fileStream)
        {
            Contract.Requires(fileInfo != null);
            Contract.Requires(fileStream != null);

            this.fileInfo = fileInfo;
            this.fileStream = fileStream;
        }

        public FileInfo FileInfo
        {
            get 
            {
                Contract.Ensures(fileInfo != null);
                return fileInfo; 
            }
        }

        public Stream FileStream
        {
            get
            {
                Contract.Ensures(fileStream != null);
                return fileStream;
            }
        }
    }

    internal sealed class FileDispatcher
    {
        internal class FileReader
        {
            /// <summary>
            /// Returns a MemoryStream holding the whole file, left at its end after the write, so
            /// readers must rewind it; returns null when the file does not exist.
            /// </summary>
            internal virtual Stream ReadFile(string filePath)
            {
                if(File.Exists(filePath))
                {
                    byte[] fileData = File.ReadAllBytes(filePath);
                    var readStream = new MemoryStream();
                    readStream.Write(fileData, 0, fileData.Length);
                    return readStream;
                }
                return null;                
            }
        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly string relativePath = string.Empty;
        /// <summary>
        /// Internal and replaceable, so the file read can be swapped for another FileReader, whose
        /// ReadFile is virtual.
        /// </summary>
        internal FileReader fileReader = new FileReader();
        

        public FileDispatcher(string relativePath)
        {
            this.relativePath = relativePath;
        }

        internal string RelativePath { get { return relativePath; } }
        
        public void SubscribeToUpadateEvent(SupplementalDataHandler publisher)
        {
            publisher.OnUpdateNotification += UpdateNotificationHandler;
        }

        public event EventHandler<DataChangedEventArgs> OnFileChanged;

        /// <summary>
        /// Does nothing when no handler is subscribed, so write times are not updated in that case.
        /// </summary>
        internal void UpdateNotificationHandler(SupplementalDataHandler sender, SelfUpdateNotificationEventArgs args)
        {
            if(OnFileChanged != null)
            {
                string sourcePath = args.Path;
                var file = new FileInfo(Path.Combine(sourcePath, relativePath));

                if(file.Exists)
                {
                    // The stored time is looked up by file name alone, and any difference, earlier
                    // or later, counts as a change.
                    if(DateTime.Compare(sender.StoredWriteTime(file.Name), file.LastWriteTime.ToUniversalTime()) != 0)
                    {
                        Stream fileStream = fileReader.ReadFile(file.FullName);
                        if(fileStream != null)
                        {
                            OnFileChanged(this, new DataChangedEventArgs(file, fileStream));
                        }

                        // The stored time is updated even when the read returned null, so the next
                        // notification for an unchanged file compares equal.
                        sender.UpdateStoredWriteTime(file);
                    }
                }
                else
                {
                    log.WarnFormat("MSDC file {0} was not found!", file.FullName);
                }                
            }
        }
    }
}
