// Starts the stand-in server (see StandInServer.cs) until Ctrl+C or the process is stopped:
//   dotnet run --project stubs/StandInServer -- --files DIR [--port N] [--account EMAIL:PASSWORD:NAME ...]
using System;
using System.Collections.Generic;
using System.Threading;
using StandIn;

string files = ".";
int port = 0;
var accounts = new List<(string, string, string)>();
for (int i = 0; i + 1 < args.Length; i += 2)
{
    switch (args[i])
    {
        case "--files": files = args[i + 1]; break;
        case "--port": port = int.Parse(args[i + 1]); break;
        case "--account":
            var parts = args[i + 1].Split(':', 3);
            accounts.Add((parts[0], parts[1], parts[2]));
            break;
        default:
            Console.Error.WriteLine("usage: --files DIR [--port N] [--account EMAIL:PASSWORD:NAME ...]");
            return 2;
    }
}

using var server = new StandInServer(files, accounts, port);
Console.WriteLine("listening on " + server.Address);
var stop = new ManualResetEventSlim();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
stop.Wait();
return 0;
