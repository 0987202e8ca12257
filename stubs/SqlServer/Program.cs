// Stand-in for SQL Server (a TDS listener handing requests to PostgreSQL), written for this project.
// Program.cs: listens on the address and port given on the command line and serves each TDS client on its own
// thread, with its own PostgreSQL connection opened with the client's LOGIN7 user name and password.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Npgsql;

namespace Evtenia.Stubs.SqlServer
{
    static class Program
    {
        const string Usage =
            "usage: SqlServer <listen-address> <port> <postgresql-connection-string>\n" +
            "  e.g. SqlServer 127.0.0.1 14330 \"Host=127.0.0.1;Port=55432;Database=evtenia\"\n" +
            "  The user name and password of each TDS login are used for its PostgreSQL connection.\n" +
            "  SQLSERVER_STANDIN_TRACE=1 logs one line per request to stderr.";

        static int Main(string[] args)
        {
            if (args.Length != 3 || !IPAddress.TryParse(args[0], out var address)
                || !int.TryParse(args[1], out int port) || port <= 0 || port > 65535)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            string pgConnectionString;
            try
            {
                pgConnectionString = new NpgsqlConnectionStringBuilder(args[2]).ConnectionString;
            }
            catch (ArgumentException e)
            {
                Console.Error.WriteLine("Bad PostgreSQL connection string: " + e.Message);
                return 2;
            }

            var listener = new TcpListener(address, port);
            try
            {
                listener.Start(128);
            }
            catch (SocketException e)
            {
                Console.Error.WriteLine("Cannot listen on " + address + ":" + port + ": " + e.Message);
                return 1;
            }
            Console.WriteLine("SQL Server stand-in listening on " + address + ":" + port);

            int connections = 0;
            while (true)
            {
                Socket socket;
                try
                {
                    socket = listener.AcceptSocket();
                }
                catch (SocketException e)
                {
                    Console.Error.WriteLine("SQL Server stand-in: accept failed: " + e.Message);
                    continue;
                }
                // Session ids run from 52 for the first connection up to 30050 and then wrap to
                // 51, whereas SQL Server reuses the ids of closed sessions.
                int spid = 51 + Interlocked.Increment(ref connections) % 30000;
                var thread = new Thread(() => new TdsConnection(socket, pgConnectionString, spid).Run())
                {
                    IsBackground = true,
                    Name = "tds-" + spid,
                };
                thread.Start();
            }
        }
    }
}
