// The start (stand-in for launching the app on a phone): `dotnet run --project stubs/Device -- DATA_FOLDER` boots the
// stand-in device on DATA_FOLDER, launches the app, then runs one command per line of standard input (the README's
// command list) and prints what happened, until `quit` or the end of input. The app's own log lines go to standard
// error.
using System;
using Android.Device;

var output = Console.Out;
Console.SetOut(Console.Error);
var device = new DeviceHost(args.Length > 0 ? args[0] : "device-data", typeof(Tides.Droid.AboutTabActivity).Assembly);
output.Write(device.Launch());
output.Flush();
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    if (line.Trim().Length == 0) continue;
    if (Console.IsInputRedirected) output.WriteLine("> " + line.Trim());
    output.Write(device.Run(line));
    output.Flush();
}
