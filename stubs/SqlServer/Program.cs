// Stand-in for SQL Server: a small TDS server on 127.0.0.1 that runs every statement on SQLite
// (one SQLite file per database name). With -i FILE it applies a T-SQL script and exits, like sqlcmd -i.
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using SqlServerStandIn;

// Reads the options, then either runs each -i script, split at GO lines, against one database and
// exits 1 if any statement failed, or serves TDS sessions on the loopback port until killed.
int port = 14330;
string database = null;
var inputs = new List<string>();
for (int i = 0; i < args.Length; i++)
{
    switch (args[i])
    {
        case "--port": port = int.Parse(args[++i]); break;
        case "--data": Database.DataDir = args[++i]; break;
        case "-i": inputs.Add(args[++i]); break;
        case "-d": database = args[++i]; break;
        case "-v": Database.Verbose = true; break;
        default:
            Console.Error.WriteLine("usage: SqlServer [--port N] [--data DIR] [-v] | [--data DIR] -i FILE [-i FILE...] [-d DBNAME]");
            return 2;
    }
}

if (inputs.Count > 0)
{
    using var db = new Database(database ?? "master");
    bool failed = false;
    foreach (var file in inputs)
        foreach (var batch in Regex.Split(File.ReadAllText(file), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            foreach (var r in db.ExecuteBatch(batch, new()))
            {
                if (r.Error != null) { failed = true; Console.Error.WriteLine($"Msg {r.ErrorNumber}: {r.Error}"); }
                if (r.Set != null)
                {
                    Console.WriteLine(string.Join("\t", r.Set.Columns.Select(c => c.Name)));
                    foreach (var row in r.Set.Rows) Console.WriteLine(string.Join("\t", row.Select(v => v ?? "NULL")));
                }
                if (r.Count != null) Console.WriteLine($"({r.Count} rows affected)");
            }
    return failed ? 1 : 0;
}

var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}, data in {Path.GetFullPath(Database.DataDir)}");
for (int spid = 51; ; spid++)
{
    var client = await listener.AcceptTcpClientAsync();
    client.NoDelay = true;
    var session = new Tds(client, spid);
    _ = Task.Run(session.Run);
}
