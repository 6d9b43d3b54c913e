// The console host that stands in for the phone: it launches the app, prints what the screen
// shows and takes touches typed on standard input (see README).
using System;
using System.IO;
using Host;

string link = null;
var data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EvriTo", "properties.json");
for (var i = 0; i + 1 < args.Length; i += 2)
{
    if (args[i] == "--link") link = args[i + 1];
    if (args[i] == "--data") data = args[i + 1];
}

Phone.StartServices();
Phone.Init(data);
Phone.Launch(link);
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    if (line.Trim().Length == 0) continue;
    try
    {
        Phone.Run(() => Phone.Command(line));
        Phone.Run(() => Phone.Print(true));
    }
    catch (Exception ex)
    {
        Console.WriteLine("error: " + ex.Message);
    }
}
