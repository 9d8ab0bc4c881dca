// Stand-in for the phone: dotnet run --project stubs/Device -- [--data DIR]
// Reads the user's commands from standard input, one a line, until quit or the end of input.
using System;
using System.IO;
using DalreZa.Device;

var index = Array.IndexOf(args, "--data");
var dataDir = index >= 0 && index + 1 < args.Length ? args[index + 1] : Path.Combine(Path.GetTempPath(), "dalreza-device");
var send = Launcher.Launch(Path.GetFullPath(dataDir), Console.Out);
string line;
while ((line = Console.ReadLine()) != null && send(line))
{
}
