// Stand-in for Microsoft SQL Server: one client connection. Answers PRELOGIN and LOGIN7, runs SQL batches,
// RPC calls (stored procedures, sp_executesql) and transaction requests on its own MariaDB connection, and
// returns results, output values, return status, row counts and errors as TDS tokens.
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Net.Sockets;
using System.Text;
using System.Threading.Channels;
using MySqlConnector;

namespace SqlServerStandIn;

sealed class Session(TcpClient client, int id)
{
    // Tokens and DONE status bits (MS-TDS 2.2.7).
    const byte ReturnStatus = 0x79, ColMetadata = 0x81, Error = 0xAA, ReturnValue = 0xAC, LoginAck = 0xAD,
        Row = 0xD1, EnvChange = 0xE3, Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
    const int DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
    const int CurCmdSelect = 0xC1;
    const string ServerName = "SqlServerStandIn";

    /// <summary>Parameter lists of MariaDB procedures, by database and name (name, IN/OUT/INOUT).</summary>
    static readonly ConcurrentDictionary<string, (string Name, string Mode)[]> ProcCache = new();

    readonly Stream _net = client.GetStream();
    TdsWriter _w;
    MySqlConnection _db;
    string _loginDb;
    byte[] _tranDescriptor;
    string _tranName;
    long _tranCount;
    volatile CancellationTokenSource _requestCts = new();

    sealed record Param(string Name, byte Status, TdsType Type, object Value)
    {
        public bool ByRef => (Status & 0x01) != 0;
        public bool Omitted => (Status & 0x02) != 0;
    }

    public async Task RunAsync()
    {
        // The SPID is derived from the session number rather than assigned by a server: session 1
        // gets 51, and after 30000 sessions the numbers repeat.
        _w = new TdsWriter(_net) { Spid = (ushort)(50 + id % 30000) };
        var inbox = Channel.CreateUnbounded<TdsMessage>();
        _ = Task.Run(() => ReadLoopAsync(inbox.Writer));
        try
        {
            await foreach (var m in inbox.Reader.ReadAllAsync())
                if (!await HandleAsync(m)) break;
        }
        finally
        {
            if (_db != null) await _db.DisposeAsync();
        }
    }

    /// <summary>Reads requests as they come, so that an attention (cancel) can stop the running statement.</summary>
    async Task ReadLoopAsync(ChannelWriter<TdsMessage> inbox)
    {
        try
        {
            while (await TdsPackets.ReadMessageAsync(_net, CancellationToken.None) is { } m)
            {
                if (m.Type == PacketType.Attention) { Config.Log($"[{id}] attention received"); _requestCts.Cancel(); }
                else if ((m.Status & 0x02) != 0) continue;   // the client dropped this message
                inbox.TryWrite(m);
            }
        }
        catch (Exception e) { Config.Log($"[{id}] read: {e.Message}"); }
        finally
        {
            _requestCts.Cancel();   // the client has gone: stop what it asked for
            inbox.TryComplete();
        }
    }

    async Task<bool> HandleAsync(TdsMessage m)
    {
        switch (m.Type)
        {
            case PacketType.PreLogin:
                PreLoginReply();
                await _w.SendAsync(true);
                return true;
            case PacketType.Login7:
                return await LoginAsync(m.Data);
            case PacketType.Attention:
                Config.Log($"[{id}] attention");
                WriteDone(Done, DoneAttention, 0, 0);
                await _w.SendAsync(true);
                return true;
            case PacketType.SqlBatch or PacketType.Rpc or PacketType.TransactionManager when _db != null:
                _requestCts = new CancellationTokenSource();
                try
                {
                    if ((m.Status & 0x08) != 0) await ResetAsync();   // sp_reset_connection of a pooled connection
                    var r = new TdsReader(m.Data);
                    r.SkipAllHeaders();
                    if (m.Type == PacketType.SqlBatch) await BatchAsync(r);
                    else if (m.Type == PacketType.Rpc) await RpcAsync(r);
                    else await TransactionAsync(r);
                }
                catch (Exception e) when (e is not IOException)
                {
                    WriteError(e, "");
                    WriteDone(m.Type == PacketType.Rpc ? DoneProc : Done, DoneError, 0, 0);
                }
                await _w.SendAsync(true);
                return true;
            default:
                Config.Log($"[{id}] unexpected message type {m.Type}");
                return false;
        }
    }

    // ---- PRELOGIN and LOGIN7 ----

    void PreLoginReply()
    {
        // Options VERSION, ENCRYPTION, INSTOPT, THREADID, MARS: 5 entries of token, offset and length, then 0xFF.
        byte[][] values = [[15, 0, 0x07, 0xD0, 0, 0], [0x02 /* ENCRYPT_NOT_SUP */], [0], [], [0]];
        // The encryption option is always ENCRYPT_NOT_SUP, so login and data travel unencrypted,
        // whereas SQL Server can negotiate TLS.
        int offset = values.Length * 5 + 1;
        for (int i = 0; i < values.Length; i++)
        {
            _w.U8(i);
            _w.U8(offset >> 8); _w.U8(offset);
            _w.U8(values[i].Length >> 8); _w.U8(values[i].Length);
            offset += values[i].Length;
        }
        _w.U8(0xFF);
        foreach (var v in values) _w.Bytes(v);
    }

    async Task<bool> LoginAsync(byte[] d)
    {
        uint tdsVersion = BinaryPrimitives.ReadUInt32LittleEndian(d.AsSpan(4));
        int packetSize = BinaryPrimitives.ReadInt32LittleEndian(d.AsSpan(8));
        string Field(int at, bool password = false)
        {
            int offset = BinaryPrimitives.ReadUInt16LittleEndian(d.AsSpan(at));
            int chars = BinaryPrimitives.ReadUInt16LittleEndian(d.AsSpan(at + 2));
            var bytes = d.AsSpan(offset, chars * 2).ToArray();
            if (password)   // each byte: nibbles swapped, then XOR 0xA5
                for (int i = 0; i < bytes.Length; i++) { int b = bytes[i] ^ 0xA5; bytes[i] = (byte)((b << 4) | (b >> 4)); }
            return Encoding.Unicode.GetString(bytes);
        }
        string user = Field(40), password = Field(44, true), app = Field(48), database = Field(68);
        Config.Log($"[{id}] login user={user} database={database} app={app} tds=0x{tdsVersion:X8} packet={packetSize}");

        // Credentials are not checked by this stub: they go to MariaDB, whose login decides, and
        // any failure to connect or to set the session is answered as a failed login.
        var cs = new MySqlConnectionStringBuilder
        {
            UserID = user, Password = password, Database = database,
            Pooling = false, AllowUserVariables = true, GuidFormat = MySqlGuidFormat.None,
            ConvertZeroDateTime = true, DefaultCommandTimeout = 0, CharacterSet = "utf8mb4",
            // parameters are inlined by MySqlConnector: it must escape them the way the session's sql_mode reads them
            NoBackslashEscapes = Config.SqlMode.Contains("NO_BACKSLASH_ESCAPES", StringComparison.OrdinalIgnoreCase),
        };
        if (Config.MariaSocket != "") { cs.Server = Config.MariaSocket; cs.ConnectionProtocol = MySqlConnectionProtocol.UnixSocket; }
        else { cs.Server = Config.MariaHost; cs.Port = uint.Parse(Config.MariaPort); }
        try
        {
            _db = new MySqlConnection(cs.ConnectionString);
            await _db.OpenAsync();
            await SetSessionAsync();
        }
        catch (Exception e)
        {
            Config.Log($"[{id}] login failed: {e.Message}");
            _db = null;
            WriteError(18456, 14, e.Message, "");
            WriteDone(Done, DoneError, 0, 0);
            await _w.SendAsync(true);
            return false;
        }
        _loginDb = database;
        packetSize = packetSize == 0 ? 4096 : Math.Clamp(packetSize, 512, 32767);
        uint version = Math.Min(tdsVersion, 0x74000004u);   // answer with the client's TDS version, 7.4 at most

        WriteEnvChange(1, database, "master");
        WriteEnvChange(7, TdsType.DefaultCollation, []);
        int t = _w.BeginToken(LoginAck);
        _w.U8(1);   // SQL interface
        _w.U8((int)(version >> 24)); _w.U8((int)(version >> 16)); _w.U8((int)(version >> 8)); _w.U8((int)version);
        _w.BVarChar(ServerName);
        _w.U8(15); _w.U8(0); _w.U8(0x07); _w.U8(0xD0);   // server version 15.0.2000
        _w.EndToken(t);
        WriteEnvChange(4, packetSize.ToString(), "4096");
        WriteDone(Done, 0, 0, 0);
        await _w.SendAsync(true);
        _w.PacketSize = packetSize;
        return true;
    }

    async Task SetSessionAsync()
    {
        await using var cmd = new MySqlCommand($"SET SESSION sql_mode = '{Config.SqlMode.Replace("'", "''")}'", _db);
        await cmd.ExecuteNonQueryAsync();
    }

    async Task ResetAsync()
    {
        Config.Log($"[{id}] reset connection");
        await _db.ResetConnectionAsync();
        await SetSessionAsync();
        if (_loginDb != "" && !string.Equals(_db.Database, _loginDb, StringComparison.OrdinalIgnoreCase))
            await _db.ChangeDatabaseAsync(_loginDb);
        _tranDescriptor = null;
    }

    // ---- SQL batch ----

    async Task BatchAsync(TdsReader r)
    {
        string sql = r.Ucs2(r.Left / 2);
        Config.Log($"[{id}] batch: {sql}");
        await using var cmd = new MySqlCommand(sql, _db);
        long affected = await RunAsync(cmd, Done);
        WriteDone(Done, affected >= 0 ? DoneCount : 0, 0, affected);
    }

    /// <summary>Runs a command and sends every result set; returns the rows it changed (-1 if none).</summary>
    async Task<long> RunAsync(MySqlCommand cmd, byte doneToken)
    {
        var ct = _requestCts.Token;
        await using var reader = await cmd.ExecuteReaderAsync(ct);
        do
        {
            if (reader.FieldCount == 0) continue;
            var columns = reader.GetColumnSchema();
            var types = columns.Select(TdsType.ForColumn).ToArray();
            WriteColMetadata(columns, types);
            long rows = 0;
            while (await reader.ReadAsync(ct))
            {
                int mark = _w.Length;
                try
                {
                    _w.U8(Row);
                    for (int i = 0; i < types.Length; i++)
                        types[i].WriteValue(_w, reader.IsDBNull(i) ? DBNull.Value : reader.GetValue(i));
                }
                catch { _w.Truncate(mark); throw; }
                rows++;
                await _w.SendIfLargeAsync();
            }
            WriteDone(doneToken, DoneMore | DoneCount, CurCmdSelect, rows);
        } while (await reader.NextResultAsync(ct));
        return reader.RecordsAffected;
    }

    // ---- RPC: stored procedures and sp_executesql ----

    async Task RpcAsync(TdsReader r)
    {
        while (r.Left > 0)
        {
            int nameLength = r.U16();
            string name = nameLength == 0xFFFF ? ProcIdName(r.U16()) : r.Ucs2(nameLength);
            r.U16();   // option flags
            var ps = new List<Param>();
            while (r.Left > 0)
            {
                if (PeekByte(r) is 0xFF or 0x80) { r.U8(); break; }   // next RPC of a batch
                string pname = r.BVarChar();
                byte status = r.U8();
                var type = TdsType.Read(r);
                ps.Add(new Param(pname, status, type, type.ReadValue(r)));
            }
            int more = r.Left > 0 ? DoneMore : 0;
            Config.Log($"[{id}] rpc {name}(" + string.Join(", ", ps.Select(p => $"{p.Name}{(p.ByRef ? " out" : "")} {p.Type}={Show(p.Value)}")) + ")");
            try
            {
                string proc = BareName(name);
                // Of the numbered procedure ids only sp_executesql is handled specially;
                // sp_prepare, sp_execute and the others reach CallProcedureAsync as ordinary
                // MariaDB procedures, unlike SQL Server, which implements them.
                if (proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase)) await ExecuteSqlAsync(ps, more);
                else if (proc.Equals("sp_reset_connection", StringComparison.OrdinalIgnoreCase)) { await ResetAsync(); WriteDone(DoneProc, more, 0, 0); }
                else await CallProcedureAsync(proc, ps, more);
            }
            catch (Exception e) when (e is not IOException)
            {
                WriteError(e, name);
                WriteDone(DoneProc, DoneError | more, 0, 0);
            }
        }
    }

    static byte PeekByte(TdsReader r) { byte b = r.U8(); r.Pos--; return b; }

    static string ProcIdName(int procId) => procId switch
    {
        10 => "sp_executesql", 11 => "sp_prepare", 12 => "sp_execute", 13 => "sp_prepexec", 15 => "sp_unprepare",
        _ => $"procedure id {procId}",
    };

    /// <summary>"[dbo].[Name]", "dbo.Name" → "Name".</summary>
    static string BareName(string name)
    {
        string last = name.Split('.').Last().Trim();
        return last.StartsWith('[') && last.EndsWith(']') ? last[1..^1] : last;
    }

    static string Show(object v) => v switch
    {
        DBNull => "NULL",
        string s => "'" + (s.Length > 60 ? s[..60] + "…" : s) + "'",
        byte[] b => $"<{b.Length} bytes>",
        _ => Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture),
    };

    static object ToMySql(object v) => v is Guid g ? g.ToString() : v;

    async Task ExecuteSqlAsync(List<Param> ps, int more)
    {
        if (ps.Count == 0 || ps[0].Value is not string sql) throw new InvalidOperationException("sp_executesql needs a statement");
        await using var cmd = new MySqlCommand(sql, _db);
        // The second argument, sp_executesql's list of parameter declarations, is skipped: values
        // are bound by name without it, so the declared types are not checked as SQL Server would.
        foreach (var p in ps.Skip(2)) cmd.Parameters.AddWithValue(p.Name, ToMySql(p.Value));
        long affected = await RunAsync(cmd, DoneInProc);
        if (affected >= 0) WriteDone(DoneInProc, DoneMore | DoneCount, 0, affected);
        WriteReturnStatus(0);
        for (int i = 2; i < ps.Count; i++)   // T-SQL output assignments have no MariaDB counterpart: values come back as sent
            if (ps[i].ByRef) WriteReturnValue(i, ps[i], ps[i].Value);
        WriteDone(DoneProc, more, 0, 0);
    }

    async Task CallProcedureAsync(string proc, List<Param> ps, int more)
    {
        // Parameter lists are cached: when a call does not fit the cached list, it is read again once.
        for (int attempt = 0; ; attempt++)
        {
            var formal = await ProcedureParametersAsync(proc, attempt > 0);
            var given = new Param[formal.Length];
            var slotOf = new int[ps.Count];
            string unknown = null;
            for (int k = 0; k < ps.Count; k++)
            {
                int j = ps[k].Name == "" ? k : FindParameter(formal, ps[k].Name);
                if (j < 0 || j >= formal.Length) { unknown = ps[k].Name; break; }
                slotOf[k] = j;
                if (!ps[k].Omitted) given[j] = ps[k];
            }
            if (unknown != null && attempt == 0) continue;
            if (unknown != null) throw new InvalidOperationException($"{unknown} is not a parameter for procedure {proc}.");

            await using var cmd = new MySqlCommand { Connection = _db };
            var args = new List<string>();
            var sets = new List<string>();
            var outVars = new List<string>();
            for (int j = 0; j < formal.Length; j++)
            {
                string value = "NULL";
                if (given[j] != null) { value = $"@a{j}"; cmd.Parameters.AddWithValue(value, ToMySql(given[j].Value)); }
                if (formal[j].Mode == "IN") { args.Add(value); continue; }
                string variable = $"@_tds_out{j}";
                sets.Add($"{variable} = {value}");
                args.Add(variable);
                outVars.Add(variable);
            }
            cmd.CommandText = (sets.Count > 0 ? "SET " + string.Join(", ", sets) + "; " : "") +
                $"CALL `{proc.Replace("`", "``")}`({string.Join(", ", args)})";

            long affected;
            try { affected = await RunAsync(cmd, DoneInProc); }
            catch (MySqlException e) when (attempt == 0 && e.ErrorCode == MySqlErrorCode.StoredProcedureNumberOfArguments)
            {
                continue;   // the procedure changed since its parameters were cached
            }
            if (affected > 0) WriteDone(DoneInProc, DoneMore | DoneCount, 0, affected);

            var outValues = new object[formal.Length];
            if (outVars.Count > 0)
            {
                await using var select = new MySqlCommand("SELECT " + string.Join(", ", outVars), _db);
                await using var reader = await select.ExecuteReaderAsync();
                await reader.ReadAsync();
                for (int j = 0, c = 0; j < formal.Length; j++)
                    if (formal[j].Mode != "IN") outValues[j] = reader.GetValue(c++);
            }

            int status = 0;
            // MariaDB procedures have no RETURN status, so the status comes from an OUT parameter
            // named RETURN_VALUE or p_RETURN_VALUE when the procedure has one, and is 0 otherwise.
            int rv = FindParameter(formal, "@RETURN_VALUE");
            if (rv >= 0 && outValues[rv] is not null and not DBNull) status = Convert.ToInt32(outValues[rv]);
            WriteReturnStatus(status);
            for (int k = 0; k < ps.Count; k++)
                if (ps[k].ByRef)
                {
                    int j = slotOf[k];
                    WriteReturnValue(k, ps[k], formal[j].Mode == "IN" ? ps[k].Value : outValues[j]);
                }
            WriteDone(DoneProc, more, 0, 0);
            return;
        }
    }

    /// <summary>The client's @Name is p_Name in the MariaDB procedure (or Name itself).</summary>
    static int FindParameter((string Name, string Mode)[] formal, string clientName)
    {
        string bare = clientName.TrimStart('@');
        int j = Array.FindIndex(formal, f => f.Name.Equals("p_" + bare, StringComparison.OrdinalIgnoreCase));
        return j >= 0 ? j : Array.FindIndex(formal, f => f.Name.Equals(bare, StringComparison.OrdinalIgnoreCase));
    }

    async Task<(string Name, string Mode)[]> ProcedureParametersAsync(string proc, bool reload)
    {
        string key = (_db.Database ?? "").ToLowerInvariant() + "." + proc.ToLowerInvariant();
        if (!reload && ProcCache.TryGetValue(key, out var cached)) return cached;
        await using var cmd = new MySqlCommand(
            "SELECT p.PARAMETER_NAME, p.PARAMETER_MODE FROM information_schema.ROUTINES r " +
            "LEFT JOIN information_schema.PARAMETERS p ON p.SPECIFIC_SCHEMA = r.ROUTINE_SCHEMA " +
            "AND p.SPECIFIC_NAME = r.ROUTINE_NAME AND p.ROUTINE_TYPE = 'PROCEDURE' AND p.ORDINAL_POSITION > 0 " +
            "WHERE r.ROUTINE_SCHEMA = DATABASE() AND r.ROUTINE_NAME = @name AND r.ROUTINE_TYPE = 'PROCEDURE' " +
            "ORDER BY p.ORDINAL_POSITION", _db);
        cmd.Parameters.AddWithValue("@name", proc);
        var list = new List<(string, string)>();
        bool found = false;
        await using (var reader = await cmd.ExecuteReaderAsync())
            while (await reader.ReadAsync())
            {
                found = true;
                if (!reader.IsDBNull(0)) list.Add((reader.GetString(0), reader.GetString(1)));
            }
        var result = list.ToArray();
        if (found) ProcCache[key] = result;   // an unknown procedure is left to CALL, which reports it
        return result;
    }

    // ---- transaction manager requests ----

    async Task TransactionAsync(TdsReader r)
    {
        // SqlClient sends the transaction and savepoint names with a length in bytes, not characters.
        string Name() => r.Ucs2(r.U8() / 2);
        int request = r.U16();
        switch (request)
        {
            case 5:   // TM_BEGIN_XACT
                await BeginTransactionAsync(r.U8(), Name());
                break;
            case 7 or 8:   // TM_COMMIT_XACT, TM_ROLLBACK_XACT
                string name = Name();
                bool beginNew = r.Left > 0 && r.U8() != 0;
                if (request == 8 && name != "" && !name.Equals(_tranName, StringComparison.OrdinalIgnoreCase))
                {
                    await ExecAsync($"ROLLBACK TO SAVEPOINT `{name.Replace("`", "``")}`");
                    break;
                }
                await ExecAsync(request == 7 ? "COMMIT" : "ROLLBACK");
                WriteEnvChange((byte)(request == 7 ? 9 : 10), [], _tranDescriptor ?? new byte[8]);
                _tranDescriptor = null;
                if (beginNew) await BeginTransactionAsync(r.U8(), Name());
                break;
            case 9:   // TM_SAVE_XACT
                await ExecAsync($"SAVEPOINT `{Name().Replace("`", "``")}`");
                break;
            default:
                throw new NotSupportedException($"transaction manager request {request} is not supported");
        }
        WriteDone(Done, 0, 0, 0);
    }

    async Task BeginTransactionAsync(int isolation, string name)
    {
        // SQL Server's snapshot level has no MariaDB counterpart and runs as REPEATABLE READ; any
        // other unknown level sets nothing and leaves the session's default.
        string level = isolation switch
        {
            1 => "READ UNCOMMITTED", 2 => "READ COMMITTED", 3 => "REPEATABLE READ", 4 => "SERIALIZABLE",
            5 => "REPEATABLE READ", _ => null,   // 5 = snapshot
        };
        Config.Log($"[{id}] begin transaction {name} {level}");
        if (level != null) await ExecAsync("SET TRANSACTION ISOLATION LEVEL " + level);
        await ExecAsync("START TRANSACTION");
        // The descriptor is not a server transaction id but is built from the session number in
        // the high 32 bits and a per-session counter in the low ones.
        _tranDescriptor = BitConverter.GetBytes(((long)id << 32) | ++_tranCount);
        _tranName = name;
        WriteEnvChange(8, _tranDescriptor, []);
    }

    async Task ExecAsync(string sql)
    {
        Config.Log($"[{id}] {sql}");
        await using var cmd = new MySqlCommand(sql, _db);
        await cmd.ExecuteNonQueryAsync();
    }

    // ---- tokens ----

    void WriteDone(byte token, int status, int curCmd, long count)
    {
        _w.U8(token); _w.U16(status); _w.U16(curCmd); _w.I64(Math.Max(count, 0));
    }

    void WriteError(Exception e, string proc)
    {
        Config.Log($"[{id}] error: {e.Message}");
        // Every other failure is sent as error 50000, severity 16, carrying MariaDB's own message,
        // so clients never see SQL Server's specific error numbers; only a cancelled statement
        // gets 3621.
        if (e is OperationCanceledException) WriteError(3621, 0, "The statement has been terminated.", proc);
        else WriteError(50000, 16, e.Message, proc);
    }

    void WriteError(int number, int severity, string message, string proc)
    {
        int t = _w.BeginToken(Error);
        _w.I32(number); _w.U8(1); _w.U8(severity);
        _w.UsVarChar(message); _w.BVarChar(ServerName); _w.BVarChar(proc); _w.I32(1);
        _w.EndToken(t);
    }

    void WriteEnvChange(byte type, string newValue, string oldValue)
    {
        int t = _w.BeginToken(EnvChange);
        _w.U8(type); _w.BVarChar(newValue); _w.BVarChar(oldValue);
        _w.EndToken(t);
    }

    void WriteEnvChange(byte type, byte[] newValue, byte[] oldValue)
    {
        int t = _w.BeginToken(EnvChange);
        _w.U8(type); _w.U8(newValue.Length); _w.Bytes(newValue); _w.U8(oldValue.Length); _w.Bytes(oldValue);
        _w.EndToken(t);
    }

    void WriteColMetadata(IReadOnlyList<DbColumn> columns, TdsType[] types)
    {
        _w.U8(ColMetadata);
        _w.U16(columns.Count);
        for (int i = 0; i < columns.Count; i++)
        {
            _w.I32(0);   // user type
            // Every column is declared nullable, whatever the MariaDB column allows, whereas SQL
            // Server reports each column's real nullability.
            _w.U16(0x0001 | 0x0008);   // nullable, updatable unknown
            types[i].Write(_w);
            _w.BVarChar(columns[i].ColumnName);
        }
    }

    void WriteReturnStatus(int status) { _w.U8(ReturnStatus); _w.I32(status); }

    /// <summary>An output parameter, sent back in the type the client declared it with.</summary>
    void WriteReturnValue(int ordinal, Param p, object value)
    {
        int mark = _w.Length;
        try
        {
            _w.U8(ReturnValue);
            _w.U16(ordinal);
            _w.BVarChar(p.Name);
            _w.U8(0x01);   // output parameter
            _w.I32(0);
            _w.U16(0x0001);
            p.Type.Write(_w);
            p.Type.WriteValue(_w, value);
        }
        catch { _w.Truncate(mark); throw; }
    }
}
