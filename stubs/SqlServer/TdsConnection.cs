// Stand-in for SQL Server (a TDS listener handing requests to PostgreSQL), written for this project.
// TdsConnection.cs: one client connection. PRELOGIN and LOGIN7 (SQL authentication, checked by PostgreSQL itself),
// then SQL batches, RPC requests, transaction-manager requests, connection resets and attention, each handed to the
// client's own PostgreSQL connection. Values always travel as Npgsql parameters, never inside SQL text.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using StatementType = Npgsql.StatementType;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Npgsql;

namespace Evtenia.Stubs.SqlServer
{
    /// <summary>A parameter of an RPC request (MS-TDS 2.2.6.6).</summary>
    sealed class RpcParameter
    {
        public string Name;
        public byte Status;
        public TdsTypeInfo Type;
        public object Value;

        /// <summary>fByRefValue: an output (or input/output) parameter.</summary>
        public bool ByRef => (Status & 0x01) != 0;

        /// <summary>fDefaultValue: the client asks for the parameter's default (C# null on an input parameter).</summary>
        public bool Default => (Status & 0x02) != 0;

        /// <summary>The PostgreSQL name: lower case, without the '@'.</summary>
        public string PgName => Name.TrimStart('@').ToLowerInvariant();
    }

    /// <summary>One RPC of an RPC request: a procedure by name or a system procedure by id.</summary>
    sealed class RpcCall
    {
        public string Name;
        public int ProcId;
        public readonly List<RpcParameter> Parameters = new List<RpcParameter>();

        public string DisplayName => ProcId switch
        {
            0 => Name,
            10 => "sp_executesql",
            _ => "procedure id " + ProcId,
        };
    }

    /// <summary>A result set read whole from PostgreSQL (the TDS column types depend on all its values).</summary>
    sealed class ResultSet
    {
        public string[] Names;
        public Type[] Types;
        public string[] PgTypes;
        public readonly List<object[]> Rows = new List<object[]>();

        /// <summary>A function returning void yields one column of type void: no result set for the client.</summary>
        public bool IsVoid => Names.Length == 1 && PgTypes[0] == "void";

        public static ResultSet Read(NpgsqlDataReader reader)
        {
            int n = reader.FieldCount;
            var rs = new ResultSet { Names = new string[n], Types = new Type[n], PgTypes = new string[n] };
            for (int i = 0; i < n; i++)
            {
                rs.Names[i] = reader.GetName(i);
                rs.PgTypes[i] = reader.GetDataTypeName(i);
                try
                {
                    rs.Types[i] = reader.GetFieldType(i);
                }
                catch (Exception)
                {
                    rs.Types[i] = typeof(string);
                }
            }
            while (reader.Read())
            {
                var row = new object[n];
                for (int i = 0; i < n; i++)
                {
                    if (reader.IsDBNull(i))
                        continue;
                    try
                    {
                        row[i] = reader.GetValue(i);
                    }
                    catch (Exception e) when (e is InvalidCastException || e is NotSupportedException)
                    {
                        row[i] = null;
                    }
                }
                rs.Rows.Add(row);
            }
            return rs;
        }

        /// <summary>The value of the named column (case-insensitive) in the first row; null when absent.</summary>
        public object FirstRowValue(string column)
        {
            if (Rows.Count == 0)
                return null;
            int i = Array.FindIndex(Names, n => string.Equals(n, column, StringComparison.OrdinalIgnoreCase));
            return i < 0 ? null : Rows[0][i];
        }
    }

    sealed class TdsConnection
    {
        const string ServerName = "EVTENIA-SQLSERVER-STANDIN";
        const string RequestSavepoint = "sqlserver_standin_request";
        const uint Tds74 = 0x74000004;
        static readonly bool TraceOn = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_TRACE") == "1";
        static readonly Regex UseStatement = new Regex(@"^\s*use\s+(?:\[(?<db>[^\]]+)\]|""(?<db>[^""]+)""|(?<db>[^\s;]+))\s*;?\s*$",
            RegexOptions.IgnoreCase);

        readonly Socket socket;
        readonly NetworkStream stream;
        readonly TdsPacketWriter writer;
        readonly string pgConnectionString;
        readonly int spid;
        readonly BlockingCollection<TdsMessage> inbox = new BlockingCollection<TdsMessage>();
        readonly object commandLock = new object();
        NpgsqlCommand runningCommand;
        volatile bool attention;

        NpgsqlConnection pg;
        uint tdsVersion = Tds74;
        string database = "master";
        string user = "";
        long transaction;
        int transactionCounter;
        readonly List<string> savepoints = new List<string>();

        public TdsConnection(Socket socket, string pgConnectionString, int spid)
        {
            this.socket = socket;
            this.pgConnectionString = pgConnectionString;
            this.spid = spid;
            stream = new NetworkStream(socket, ownsSocket: true);
            writer = new TdsPacketWriter(stream, spid);
        }

        public static void Trace(string line)
        {
            if (TraceOn)
                Console.Error.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + line);
        }

        void Log(string line) => Trace("[" + spid + "] " + line);

        public void Run()
        {
            try
            {
                socket.NoDelay = true;
                if (!Login())
                    return;
                var reader = new Thread(ReadLoop) { IsBackground = true, Name = "tds-read-" + spid };
                reader.Start();
                foreach (var message in inbox.GetConsumingEnumerable())
                {
                    if (!Handle(message))
                        break;
                }
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
            {
                Log("connection closed: " + e.Message);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("SQL Server stand-in: connection " + spid + " failed: " + e);
            }
            finally
            {
                try { pg?.Dispose(); } catch (Exception) { }
                try { stream.Dispose(); } catch (Exception) { }
            }
        }

        // ---------------------------------------------------------------- reading and dispatch

        void ReadLoop()
        {
            try
            {
                while (true)
                {
                    var message = TdsMessage.Read(stream);
                    if (message == null)
                        break;
                    if (message.Type == PacketType.Attention)
                    {
                        Log("attention received");
                        attention = true;
                        CancelRunning();
                    }
                    inbox.Add(message);
                }
            }
            catch (Exception e)
            {
                Log("read ended: " + e.Message);
            }
            finally
            {
                CancelRunning();
                inbox.CompleteAdding();
            }
        }

        void CancelRunning()
        {
            lock (commandLock)
            {
                try { runningCommand?.Cancel(); } catch (Exception) { }
            }
        }

        /// <summary>Answers one message; false when the connection is to be closed.</summary>
        bool Handle(TdsMessage message)
        {
            if (message.Type == PacketType.Attention)
            {
                Log("attention acknowledged");
                attention = false;
                var ack = new TdsResponse();
                ack.Done(TdsResponse.TokenDone, DoneStatus.Attention);
                writer.Send(PacketType.TabularResult, ack.Finish());
                return true;
            }
            if (message.Ignore || attention)
                return true; // an abandoned message, or a request cancelled before it started

            var response = new TdsResponse();
            try
            {
                if (message.ResetConnection || message.ResetConnectionSkipTran)
                    ResetSession(response, rollback: !message.ResetConnectionSkipTran);
                switch (message.Type)
                {
                    case PacketType.SqlBatch:
                        Batch(message, response);
                        break;
                    case PacketType.Rpc:
                        Rpc(message, response);
                        break;
                    case PacketType.TransactionManager:
                        TransactionManager(message, response);
                        break;
                    default:
                        Log("unsupported message type " + message.Type);
                        response.Error(50000, 1, 16, "The SQL Server stand-in does not support TDS message type "
                            + message.Type + ".", ServerName, "", 1);
                        break;
                }
            }
            catch (Exception e) when (!(e is IOException))
            {
                Log("request failed: " + e);
                response = new TdsResponse();
                response.Error(50000, 1, 16, "SQL Server stand-in: " + e.Message, ServerName, "", 1);
            }

            if (attention)
                return true; // the client now waits only for the acknowledgement of its attention
            writer.Send(PacketType.TabularResult, response.Finish());
            return pg.State == ConnectionState.Open;
        }

        // ---------------------------------------------------------------- PRELOGIN and LOGIN7

        bool Login()
        {
            var message = TdsMessage.Read(stream);
            if (message == null)
                return false;
            if (message.Type == PacketType.PreLogin)
            {
                writer.Send(PacketType.TabularResult, PreLoginResponse());
                message = TdsMessage.Read(stream);
                if (message == null)
                    return false;
            }
            if (message.Type != PacketType.Login7)
            {
                Log("expected LOGIN7, got message type " + message.Type);
                return false;
            }

            byte[] d = message.Data;
            var c = new TdsCursor(d);
            c.Skip(4);
            tdsVersion = c.UInt32();
            int packetSize = (int)c.UInt32();
            user = Login7Field(d, 40, false);
            string password = Login7Field(d, 44, true);
            string application = Login7Field(d, 48, false);
            string requested = Login7Field(d, 68, false);
            if (requested.Length > 0)
                database = requested;
            if (packetSize < 512 || packetSize > 32767)
                packetSize = 4096;
            Log("login user=" + user + " database=" + database + " application=" + application
                + " tds=0x" + tdsVersion.ToString("X8") + " packet=" + packetSize);

            var response = new TdsResponse();
            try
            {
                var builder = new NpgsqlConnectionStringBuilder(pgConnectionString)
                {
                    Username = user,
                    Password = password,
                };
                pg = new NpgsqlConnection(builder.ConnectionString);
                pg.Open();
            }
            catch (Exception e)
            {
                Log("login failed: " + e.Message);
                pg?.Dispose();
                pg = null;
                if (e is PostgresException pe && pe.SqlState.StartsWith("28", StringComparison.Ordinal))
                    response.Error(18456, 1, 14, "Login failed for user '" + user + "'.", ServerName, "", 1);
                else
                    response.Error(4060, 1, 11, "Cannot open database \"" + database
                        + "\" requested by the login. The login failed. (" + e.Message + ")", ServerName, "", 1);
                response.Done(TdsResponse.TokenDone, DoneStatus.Error);
                writer.Send(PacketType.TabularResult, response.Finish());
                return false;
            }

            uint ackVersion = tdsVersion > Tds74 || tdsVersion < 0x70000000 ? Tds74 : tdsVersion;
            response.EnvChange(1, database, "master");
            response.EnvChange(7, TdsTypeInfo.DefaultCollation, null);
            response.EnvChange(2, "us_english", "");
            // The product version reported here is fixed, whatever PostgreSQL server stands behind
            // the connection, while SQL Server reports its own build.
            response.LoginAck(ackVersion, "Microsoft SQL Server", 13, 0, 4001);
            response.EnvChange(4, packetSize.ToString(), "4096");
            response.Done(TdsResponse.TokenDone, DoneStatus.Final);
            writer.Send(PacketType.TabularResult, response.Finish());
            writer.PacketSize = packetSize;
            return true;
        }

        /// <summary>A LOGIN7 string from its offset/length pair at the given place (MS-TDS 2.2.6.4).</summary>
        static string Login7Field(byte[] d, int at, bool password)
        {
            int offset = BitConverter.ToUInt16(d, at);
            int chars = BitConverter.ToUInt16(d, at + 2);
            if (chars == 0 || offset + 2 * chars > d.Length)
                return "";
            var bytes = new byte[2 * chars];
            Buffer.BlockCopy(d, offset, bytes, 0, bytes.Length);
            if (password)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    int x = bytes[i] ^ 0xA5;
                    bytes[i] = (byte)(((x & 0x0F) << 4) | (x >> 4));
                }
            }
            return Encoding.Unicode.GetString(bytes);
        }

        /// <summary>PRELOGIN answer (MS-TDS 2.2.6.5): version, ENCRYPT_NOT_SUP (no TLS), no instance, no MARS.</summary>
        static byte[] PreLoginResponse()
        {
            var options = new (byte token, byte[] data)[]
            {
                (0x00, new byte[] { 13, 0, 0x0F, 0xA1, 0, 0 }),
                (0x01, new byte[] { 0x02 }),
                (0x02, new byte[] { 0x00 }),
                (0x04, new byte[] { 0x00 }),
            };
            var b = new TdsBuffer();
            int offset = options.Length * 5 + 1;
            foreach (var (token, data) in options)
            {
                b.Byte(token);
                b.Byte((byte)(offset >> 8));
                b.Byte((byte)offset);
                b.Byte((byte)(data.Length >> 8));
                b.Byte((byte)data.Length);
                offset += data.Length;
            }
            b.Byte(0xFF);
            foreach (var (_, data) in options)
                b.Bytes(data);
            return b.ToArray();
        }

        // ---------------------------------------------------------------- requests

        void SkipAllHeaders(TdsCursor c)
        {
            if (tdsVersion >= 0x72000000)
                c.SkipAllHeaders();
        }

        void ResetSession(TdsResponse response, bool rollback)
        {
            Log("reset connection" + (rollback ? "" : " (keeping the transaction)"));
            if (rollback && transaction != 0)
            {
                Exec("ROLLBACK");
                transaction = 0;
                savepoints.Clear();
            }
            Exec("RESET ALL");
            response.EnvChange(18, (byte[])null, null);
        }

        void Batch(TdsMessage message, TdsResponse response)
        {
            var c = new TdsCursor(message.Data);
            SkipAllHeaders(c);
            string sql = c.Unicode(c.Remaining / 2);
            Log("batch: " + OneLine(sql));
            var use = UseStatement.Match(sql);
            if (use.Success)
            {
                string old = database;
                // Only the recorded name changes: the PostgreSQL connection stays on the database
                // it was opened with, and any name is accepted, whereas SQL Server switches the
                // session to that database and fails when it does not exist or cannot be opened.
                database = use.Groups["db"].Value;
                response.EnvChange(1, database, old);
                response.Done(TdsResponse.TokenDone, DoneStatus.Final);
                return;
            }
            RunSql(sql, new List<RpcParameter>(), response, TdsResponse.TokenDone, "", out _);
        }

        void Rpc(TdsMessage message, TdsResponse response)
        {
            var c = new TdsCursor(message.Data);
            SkipAllHeaders(c);
            var calls = new List<RpcCall>();
            while (c.Remaining > 0)
            {
                var call = new RpcCall();
                int nameLength = c.UInt16();
                if (nameLength == 0xFFFF)
                    call.ProcId = c.UInt16();
                else
                    call.Name = c.Unicode(nameLength);
                c.UInt16(); // option flags (recompile, no metadata): nothing to do
                while (c.Remaining > 0)
                {
                    byte next = c.Peek();
                    if (next == 0xFF || next == 0xFE) // batch separator, no-exec separator (TDS 7.2+)
                    {
                        c.Skip(1);
                        break;
                    }
                    var p = new RpcParameter { Name = c.BVarChar(), Status = c.Byte() };
                    if ((p.Status & 0x08) != 0)
                        throw new NotSupportedException("Encrypted parameters are not supported.");
                    p.Type = TdsTypeInfo.Read(c);
                    p.Value = p.Type.ReadValue(c);
                    call.Parameters.Add(p);
                }
                calls.Add(call);
            }
            foreach (var call in calls)
            {
                Log("rpc " + call.DisplayName + "(" + string.Join(", ", call.Parameters.Select(p =>
                    (p.Name.Length > 0 ? p.Name : "?") + (p.ByRef ? " OUT" : "") + (p.Default ? " DEFAULT" : ""))) + ")");
                if (call.ProcId == 10 || (call.ProcId == 0 && IsProcedure(call.Name, "sp_executesql")))
                    ExecuteSqlRpc(call, response);
                else if (call.ProcId != 0)
                {
                    response.Error(50000, 1, 16, "The SQL Server stand-in does not support system procedure id "
                        + call.ProcId + ".", ServerName, call.DisplayName, 1);
                    response.Done(TdsResponse.TokenDoneProc, DoneStatus.Error);
                }
                else
                    ExecuteProcedure(call, response);
            }
        }

        /// <summary>
        /// A stored procedure: <c>SELECT * FROM schema.name(a => $1, ...)</c>. Parameters sent with the DEFAULT flag are
        /// left out, as are output parameters without a value. SQLSTATE R0nnn becomes return status nnn.
        /// </summary>
        void ExecuteProcedure(RpcCall call, TdsResponse response)
        {
            var (schema, name) = SplitProcedureName(call.Name);
            var arguments = call.Parameters.Where(p => !p.Default && !(p.ByRef && p.Value == null)).ToList();
            var sql = new StringBuilder("SELECT * FROM ").Append(QuoteIdentifier(schema)).Append('.')
                .Append(QuoteIdentifier(name)).Append('(');
            for (int i = 0; i < arguments.Count; i++)
            {
                if (i > 0)
                    sql.Append(", ");
                if (arguments[i].PgName.Length > 0)
                    sql.Append(QuoteIdentifier(arguments[i].PgName)).Append(" => ");
                sql.Append('$').Append(i + 1);
            }
            sql.Append(')');

            ResultSet result = null;
            bool ok = Execute(sql.ToString(), command =>
            {
                foreach (var p in arguments)
                    command.Parameters.Add(ToNpgsql(p, named: false));
            }, reader =>
            {
                if (reader.FieldCount > 0)
                    result = ResultSet.Read(reader);
            }, out var error);

            int status = 0;
            if (!ok)
            {
                if (error is PostgresException pe && TryReturnStatus(pe.SqlState, out status))
                {
                    Log("return status " + status + " (" + pe.MessageText + ")");
                    result = null;
                }
                else
                {
                    WriteError(response, error, call.Name);
                    response.ReturnStatus(0);
                    response.Done(TdsResponse.TokenDoneProc, DoneStatus.Error);
                    return;
                }
            }

            var outputs = call.Parameters.Select((p, i) => (p, i)).Where(x => x.p.ByRef).ToList();
            // When the call has output parameters, the rows are not sent as a result set and are
            // only read for their values, whereas SQL Server sends the result sets a procedure
            // produces as well as its output parameters.
            if (outputs.Count == 0 && result != null && !result.IsVoid)
                WriteResultSet(response, result, TdsResponse.TokenDoneInProc, withCount: false);
            response.ReturnStatus(status);
            foreach (var (p, i) in outputs)
                response.ReturnValue(i, p.Name, p.Type.AsNullable(), result?.FirstRowValue(p.PgName));
            response.Done(TdsResponse.TokenDoneProc, DoneStatus.Final);
        }

        /// <summary>sp_executesql: the statement text goes to PostgreSQL as it is, its @name parameters bound by name.</summary>
        void ExecuteSqlRpc(RpcCall call, TdsResponse response)
        {
            if (call.Parameters.Count == 0 || !(call.Parameters[0].Value is string sql))
            {
                response.Error(50000, 1, 16, "sp_executesql needs the statement text.", ServerName, "sp_executesql", 1);
                response.Done(TdsResponse.TokenDoneProc, DoneStatus.Error);
                return;
            }
            var parameters = call.Parameters.Skip(1).ToList();
            // The declaration list is dropped, so each parameter keeps the type it was sent with
            // and undeclared names go through, whereas SQL Server converts each value to its
            // declared type and rejects parameters that are not declared.
            if (parameters.Count > 0 && parameters[0].Value is string
                && (parameters[0].Name.Length == 0 || parameters[0].Name.Equals("@params", StringComparison.OrdinalIgnoreCase)))
                parameters.RemoveAt(0); // the declaration list ("@a int, @b nvarchar(50)")
            Log("sp_executesql: " + OneLine(sql));

            bool ok = RunSql(sql, parameters, response, TdsResponse.TokenDoneInProc, "sp_executesql", out var last);
            response.ReturnStatus(0);
            if (ok)
            {
                for (int i = 0; i < call.Parameters.Count; i++)
                {
                    var p = call.Parameters[i];
                    // As with procedures, an output value comes from the first row of the last
                    // result set, matched by column name, not from an assignment made inside the
                    // statement.
                    if (p.ByRef && p.Name.Length > 0)
                        response.ReturnValue(i, p.Name, p.Type.AsNullable(), last?.FirstRowValue(p.PgName));
                }
            }
            response.Done(TdsResponse.TokenDoneProc, ok ? DoneStatus.Final : DoneStatus.Error);
        }

        /// <summary>
        /// Runs SQL text with named parameters; sends each result set with a DONE row count, then a DONE with the
        /// rows affected by each INSERT, UPDATE or DELETE.
        /// </summary>
        bool RunSql(string sql, List<RpcParameter> parameters, TdsResponse response, byte doneToken, string procedure,
            out ResultSet last)
        {
            last = null;
            if (string.IsNullOrWhiteSpace(sql))
            {
                response.Done(doneToken, DoneStatus.Final);
                return true;
            }
            var results = new List<ResultSet>();
            var statements = new List<(StatementType type, ulong rows)>();
            bool ok = Execute(sql, command =>
            {
                foreach (var p in parameters)
                    command.Parameters.Add(ToNpgsql(p, named: true));
            }, reader =>
            {
                do
                {
                    if (reader.FieldCount > 0)
                        results.Add(ResultSet.Read(reader));
                } while (reader.NextResult());
                foreach (var s in reader.Statements)
                    statements.Add((s.StatementType, s.Rows));
            }, out var error);

            foreach (var rs in results)
                WriteResultSet(response, rs, doneToken, withCount: true);
            last = results.LastOrDefault();
            if (!ok)
            {
                WriteError(response, error, procedure);
                response.Done(doneToken, DoneStatus.Error);
                return false;
            }
            bool done = results.Count > 0;
            foreach (var (type, rows) in statements)
            {
                // MERGE is reported as an update, and statements other than INSERT, UPDATE, DELETE
                // and MERGE get no DONE of their own, whereas SQL Server ends each statement of a
                // batch with its own DONE.
                int command = type switch
                {
                    StatementType.Insert => TdsResponse.CmdInsert,
                    StatementType.Update => TdsResponse.CmdUpdate,
                    StatementType.Delete => TdsResponse.CmdDelete,
                    StatementType.Merge => TdsResponse.CmdUpdate,
                    _ => 0,
                };
                if (command != 0)
                {
                    response.Done(doneToken, DoneStatus.Count, command, (long)rows);
                    done = true;
                }
            }
            if (!done)
                response.Done(doneToken, DoneStatus.Final);
            return true;
        }

        // ---------------------------------------------------------------- transactions

        void TransactionManager(TdsMessage message, TdsResponse response)
        {
            var c = new TdsCursor(message.Data);
            SkipAllHeaders(c);
            int request = c.UInt16();
            try
            {
                switch (request)
                {
                    case 5: // TM_BEGIN_XACT
                    {
                        byte isolation = c.Byte();
                        string name = c.Remaining > 0 ? c.BVarByteUnicode() : "";
                        Begin(isolation, name, response);
                        break;
                    }
                    case 7: // TM_COMMIT_XACT
                    case 8: // TM_ROLLBACK_XACT
                    {
                        string name = c.Remaining > 0 ? c.BVarByteUnicode() : "";
                        byte flags = c.Remaining > 0 ? c.Byte() : (byte)0;
                        // A rollback naming a savepoint that was never saved rolls back the whole
                        // transaction, whereas SQL Server rejects a name that matches neither the
                        // transaction nor a savepoint.
                        if (request == 7)
                            Commit(response);
                        else if (name.Length > 0 && transaction != 0 && savepoints.Contains(name))
                            RollbackToSavepoint(name);
                        else
                            Rollback(response);
                        if ((flags & 0x01) != 0) // fBeginXact: start a new transaction right away
                        {
                            byte isolation = c.Remaining > 0 ? c.Byte() : (byte)0;
                            string newName = c.Remaining > 0 ? c.BVarByteUnicode() : "";
                            Begin(isolation, newName, response);
                        }
                        break;
                    }
                    case 9: // TM_SAVE_XACT
                        Save(c.Remaining > 0 ? c.BVarByteUnicode() : "", response);
                        break;
                    default:
                        Log("transaction manager request " + request + " (not supported)");
                        response.Error(50000, 1, 16, "The SQL Server stand-in does not support transaction manager request "
                            + request + " (distributed transactions).", ServerName, "", 1);
                        break;
                }
            }
            catch (NpgsqlException e)
            {
                WriteError(response, e, "");
            }
            response.Done(TdsResponse.TokenDone, response.HasError ? DoneStatus.Error : DoneStatus.Final);
        }

        void Begin(byte isolation, string name, TdsResponse response)
        {
            Log("begin transaction " + name + " (isolation " + isolation + ")");
            string level = isolation switch
            {
                1 => " ISOLATION LEVEL READ UNCOMMITTED",
                2 => " ISOLATION LEVEL READ COMMITTED",
                3 => " ISOLATION LEVEL REPEATABLE READ",
                4 => " ISOLATION LEVEL SERIALIZABLE",
                5 => " ISOLATION LEVEL REPEATABLE READ", // snapshot
                _ => "",
            };
            if (transaction != 0)
                throw new InvalidOperationException("A transaction is already open on this connection.");
            Exec("BEGIN" + level);
            transaction = ((long)spid << 32) | (uint)++transactionCounter;
            savepoints.Clear();
            response.EnvChange(8, BitConverter.GetBytes(transaction), null);
        }

        void Commit(TdsResponse response)
        {
            Log("commit");
            long old = transaction;
            transaction = 0;
            savepoints.Clear();
            try
            {
                Exec("COMMIT");
                if (old != 0)
                    response.EnvChange(9, null, BitConverter.GetBytes(old));
            }
            catch (PostgresException e)
            {
                WriteError(response, e, "");
                if (old != 0)
                    response.EnvChange(10, null, BitConverter.GetBytes(old));
            }
        }

        void Rollback(TdsResponse response)
        {
            Log("rollback");
            long old = transaction;
            transaction = 0;
            savepoints.Clear();
            Exec("ROLLBACK");
            if (old != 0)
                response.EnvChange(10, null, BitConverter.GetBytes(old));
        }

        void Save(string name, TdsResponse response)
        {
            Log("save transaction " + name);
            if (transaction == 0)
            {
                response.Error(628, 1, 16, "Cannot issue SAVE TRANSACTION when there is no active transaction.",
                    ServerName, "", 1);
                return;
            }
            Exec("SAVEPOINT " + QuoteIdentifier(name));
            savepoints.Remove(name);
            savepoints.Add(name);
        }

        void RollbackToSavepoint(string name)
        {
            Log("rollback to savepoint " + name);
            Exec("ROLLBACK TO SAVEPOINT " + QuoteIdentifier(name));
            int at = savepoints.IndexOf(name);
            savepoints.RemoveRange(at + 1, savepoints.Count - at - 1);
        }

        // ---------------------------------------------------------------- PostgreSQL

        void Exec(string sql)
        {
            using var command = new NpgsqlCommand(sql, pg);
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Runs one command and reads it. Inside a transaction it runs under a savepoint, so that a failure (or an
        /// R0nnn return status) rolls back only this request and leaves the transaction usable.
        /// </summary>
        bool Execute(string sql, Action<NpgsqlCommand> bind, Action<NpgsqlDataReader> read, out Exception error)
        {
            error = null;
            bool savepoint = transaction != 0;
            try
            {
                if (savepoint)
                    Exec("SAVEPOINT " + RequestSavepoint);
                using (var command = new NpgsqlCommand(sql, pg) { CommandTimeout = 0 })
                {
                    bind(command);
                    lock (commandLock)
                        runningCommand = command;
                    try
                    {
                        using var reader = command.ExecuteReader();
                        read(reader);
                    }
                    finally
                    {
                        lock (commandLock)
                            runningCommand = null;
                    }
                }
                if (savepoint)
                    Exec("RELEASE SAVEPOINT " + RequestSavepoint);
                return true;
            }
            catch (Exception e)
            {
                error = e;
                Log("error: " + (e is PostgresException pe ? pe.SqlState + " " + pe.MessageText : e.Message));
                if (savepoint && pg.State == ConnectionState.Open)
                {
                    try
                    {
                        Exec("ROLLBACK TO SAVEPOINT " + RequestSavepoint + "; RELEASE SAVEPOINT " + RequestSavepoint);
                    }
                    catch (Exception inner)
                    {
                        Log("rollback to savepoint failed: " + inner.Message);
                    }
                }
                return false;
            }
        }

        static NpgsqlParameter ToNpgsql(RpcParameter p, bool named)
        {
            var parameter = new NpgsqlParameter();
            if (named)
                parameter.ParameterName = p.Name.TrimStart('@');
            var type = p.Type.NpgsqlType;
            if (type.HasValue)
                parameter.NpgsqlDbType = type.Value;
            parameter.Value = p.Value ?? DBNull.Value;
            return parameter;
        }

        static bool TryReturnStatus(string sqlState, out int status)
        {
            status = 0;
            return sqlState != null && sqlState.Length == 5 && sqlState.StartsWith("R0", StringComparison.Ordinal)
                && sqlState.Skip(2).All(char.IsDigit) && int.TryParse(sqlState.Substring(2), out status);
        }

        static void WriteError(TdsResponse response, Exception error, string procedure)
        {
            int number = 50000;
            string text = error.Message;
            if (error is PostgresException pe)
            {
                // Only these two SQLSTATEs get a SQL Server error number; every other PostgreSQL
                // error is reported as 50000 with PostgreSQL's message text, where SQL Server
                // would give the number of that particular error.
                number = pe.SqlState switch
                {
                    "23505" => 2627, // unique_violation: Violation of PRIMARY KEY / UNIQUE constraint
                    "40P01" => 1205, // deadlock_detected: chosen as deadlock victim
                    _ => 50000,
                };
                text = pe.MessageText;
            }
            response.Error(number, 1, 16, text, ServerName, procedure ?? "", 1);
        }

        static void WriteResultSet(TdsResponse response, ResultSet rs, byte doneToken, bool withCount)
        {
            var types = new TdsTypeInfo[rs.Names.Length];
            for (int i = 0; i < types.Length; i++)
            {
                int column = i;
                types[i] = TdsTypeInfo.ForColumn(rs.Types[i], rs.Rows.Select(r => r[column]).ToList());
            }
            response.ColMetadata(rs.Names, types);
            foreach (var row in rs.Rows)
                response.Row(types, row);
            response.Done(doneToken, withCount ? DoneStatus.Count : DoneStatus.Final, TdsResponse.CmdSelect,
                withCount ? rs.Rows.Count : 0);
        }

        // ---------------------------------------------------------------- names

        /// <summary>"dbo.Name", "[dbo].[Name]", "Operations.Name", "db.dbo.Name" or "Name" → (schema, name), lower case.</summary>
        static (string schema, string name) SplitProcedureName(string text)
        {
            var parts = new List<string>();
            var current = new StringBuilder();
            char close = '\0';
            foreach (char ch in text.Trim())
            {
                if (close != '\0')
                {
                    if (ch == close)
                        close = '\0';
                    else
                        current.Append(ch);
                }
                else if (ch == '[')
                    close = ']';
                else if (ch == '"')
                    close = '"';
                else if (ch == '.')
                {
                    parts.Add(current.ToString());
                    current.Clear();
                }
                else if (ch == ';')
                    break; // ";1": procedure group number
                else
                    current.Append(ch);
            }
            parts.Add(current.ToString());
            string name = parts[parts.Count - 1].Trim().ToLowerInvariant();
            string schema = parts.Count >= 2 ? parts[parts.Count - 2].Trim().ToLowerInvariant() : "";
            // A database part, as in db.dbo.Name, is dropped and the call goes to the connection's
            // one PostgreSQL database, and an unqualified name always means dbo, whereas SQL
            // Server looks first in the caller's default schema.
            return (schema.Length > 0 ? schema : "dbo", name);
        }

        static bool IsProcedure(string text, string name)
            => SplitProcedureName(text).name == name;

        static string QuoteIdentifier(string identifier)
            => "\"" + identifier.Replace("\"", "\"\"") + "\"";

        static string OneLine(string sql)
        {
            string line = Regex.Replace(sql, @"\s+", " ").Trim();
            return line.Length > 300 ? line.Substring(0, 300) + "..." : line;
        }
    }
}
