// The host's part: starts the app against the service stand-in (argument: its address), runs the
// frame loop at 60 frames a second and reads one command a frame from standard input.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using UnityEngine;

string service = args.Length > 0 ? args[0] : "http://127.0.0.1:8087/";
Scene.Build(service, service.TrimEnd('/') + "/slack");
Console.WriteLine(Host.Help);

ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
new Thread(() =>
{
    string line;
    while ((line = Console.ReadLine()) != null)
        commands.Enqueue(line);
    commands.Enqueue("quit");
}) { IsBackground = true }.Start();

float waitUntil = 0f;
DateTime nextFrame = DateTime.UtcNow;
while (!Application.quitRequested)
{
    if (Time.time >= waitUntil && commands.TryDequeue(out string command))
    {
        string[] words = command.Trim().Split(' ');
        if (words[0] == "quit")
            break;
        if (words[0] == "wait" && words.Length > 1 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
            waitUntil = Time.time + seconds;
        else if (command.Trim().Length > 0 && Host.Execute(command) is string output)
            Console.WriteLine(output);
    }
    PlayerLoop.RunFrame();
    nextFrame = nextFrame.AddSeconds(1.0 / 60.0);
    TimeSpan pause = nextFrame - DateTime.UtcNow;
    if (pause > TimeSpan.Zero)
        Thread.Sleep(pause);
}
if (Application.quitRequested)
    Console.WriteLine("The app quit.");
