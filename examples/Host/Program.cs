using System;
using System.Configuration;
using System.IO;
using System.Text;
using Evtenia.Management.Services.Com;

namespace Evtenia.Examples.Host
{
    /// <summary>
    /// Does what the native host does with the management layer: creates the Application, points it at the
    /// database, sets the sink for outgoing packets, hands it endpoint packets and disposes it.
    /// Usage: Host.exe (address application Event|Status file)...
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Prints each packet the management layer sends to endpoints.
        /// </summary>
        private sealed class PrintingSink : IMessagingEvents
        {
            public void SendDataPackets(string[] rmsAddressesArg, string[] applicationsArg, PacketType[] typesArg, object[] dataArg)
            {
                for (int i = 0; i < dataArg.Length; i++)
                {
                    Console.WriteLine("Sent to {0}, application {1}, {2}:\n{3}", rmsAddressesArg[i], applicationsArg[i], typesArg[i],
                                      Encoding.UTF8.GetString((byte[])dataArg[i]));
                }
            }
        }

        private static int Main(string[] args)
        {
            if (args.Length == 0 || args.Length % 4 != 0)
            {
                Console.Error.WriteLine("Usage: Host.exe (address application Event|Status file)...");
                return 2;
            }

            log4net.Config.XmlConfigurator.Configure();
            using (var application = new Application())
            {
                application.DatabaseAccessConfiguration.Connection = ConfigurationManager.AppSettings["DatabaseConnection"];
                // Audit events go to the security database, here the same one.
                application.DatabaseAccessConfigurationForEvteniaSecurity.Connection = ConfigurationManager.AppSettings["DatabaseConnection"];
                application.Messaging.Sink = new PrintingSink();

                int count = args.Length / 4;
                var addresses = new string[count];
                var applications = new string[count];
                var types = new PacketType[count];
                var data = new object[count];
                for (int i = 0; i < count; i++)
                {
                    addresses[i] = args[4 * i];
                    applications[i] = args[4 * i + 1];
                    types[i] = (PacketType)Enum.Parse(typeof(PacketType), args[4 * i + 2], true);
                    data[i] = File.ReadAllBytes(args[4 * i + 3]);
                }

                try
                {
                    application.Messaging.SyncronouslyProcessDataPackets(addresses, applications, types, data);
                    Console.WriteLine("Processed {0} packet(s).", count);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Processing failed: {0}", ex.Message);
                    return 1;
                }
            }

            return 0;
        }
    }
}
