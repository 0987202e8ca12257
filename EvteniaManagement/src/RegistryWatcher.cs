using System;
using System.IO;
using System.Linq;
using System.Threading;
using log4net;
using Microsoft.Win32;

namespace Evtenia.Management
{
    /// <summary>
    /// Watches one key under HKEY_LOCAL_MACHINE by reading its values and its subkeys' every polling interval, and
    /// raises <see cref="RegChanged"/> when they differ from the previous reading.
    /// </summary>
    public sealed class RegistryWatcher : IRegistryWatcher
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(RegistryWatcher));

        private readonly object sync = new object();
        private Timer timer;
        private string lastReading;

        /// <summary>Occurs when the key cannot be read.</summary>
        public event ErrorEventHandler Error;

        /// <summary>Occurs when the key's values have changed since the previous reading.</summary>
        public event EventHandler RegChanged;

        /// <summary>The path of the watched key below HKEY_LOCAL_MACHINE.</summary>
        public string KeyName { get; set; }

        /// <summary>Milliseconds between two readings of the key.</summary>
        public int PollingInterval { get; set; } = 60000;

        /// <summary>True between <see cref="Start"/> and <see cref="Stop"/>.</summary>
        public bool IsMonitoring
        {
            get { lock (sync) { return timer != null; } }
        }

        /// <summary>Reads the key now and then every polling interval.</summary>
        public void Start()
        {
            lock (sync)
            {
                if (timer == null)
                {
                    lastReading = Read();
                    timer = new Timer(Poll, null, PollingInterval, PollingInterval);
                }
            }
        }

        /// <summary>Stops reading the key.</summary>
        public void Stop()
        {
            lock (sync)
            {
                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void Poll(object state)
        {
            string reading;
            try
            {
                reading = Read();
            }
            catch (Exception ex)
            {
                Log.Warn("Cannot read registry key HKEY_LOCAL_MACHINE\\" + KeyName, ex);
                Error?.Invoke(this, new ErrorEventArgs(ex));
                return;
            }

            bool changed;
            lock (sync)
            {
                changed = reading != lastReading;
                lastReading = reading;
            }

            if (changed)
            {
                RegChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>The key's value names and values, then its subkeys' in the same way, as one string; null when
        /// the key does not exist.</summary>
        private string Read()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(KeyName))
            {
                return Read(key);
            }
        }

        private static string Read(RegistryKey key)
        {
            return key == null ? null : string.Join("\n", key.GetValueNames().OrderBy(n => n, StringComparer.Ordinal)
                                                               .Select(n => n + "=" + Convert.ToString(key.GetValue(n)))
                                                               .Concat(key.GetSubKeyNames().OrderBy(n => n, StringComparer.Ordinal)
                                                               .Select(n => { using (RegistryKey sub = key.OpenSubKey(n)) { return n + "{" + Read(sub) + "}"; } })));
        }
    }
}
