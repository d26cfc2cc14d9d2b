// Stand-in for the league's spreadsheet web service: arguments are the port (8087) and the data
// folder (data/ beside this file). It runs until it is stopped.
using System;
using System.IO;
using System.Threading;

int port = args.Length > 0 ? int.Parse(args[0]) : 8087;
string folder = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data");
SheetServer server = new SheetServer(port, folder, Console.Out);
server.Start();
Console.WriteLine("Sheet service on http://127.0.0.1:" + port + "/ over " + Path.GetFullPath(folder));
Thread.Sleep(Timeout.Infinite);
