// Reads one input line at a time (see the README) and, after each, prints the on-screen texts
// that changed. Debug.Log goes to standard error.
using System;
using System.Collections.Generic;

var driver = new Driver();
var shown = new SortedDictionary<string, string>();
string line;
while ((line = Console.ReadLine()) != null)
{
    Console.WriteLine("> " + line);
    try
    {
        if (!driver.Run(line)) Console.WriteLine("? lines: click NAME|LABEL, drag NAME X Y, type FIELD TEXT, wait SECONDS, connect NAME [GUID], send PLAYER COMMAND [ARGS], disconnect PLAYER, screen");
    }
    catch (Exception e)
    {
        Console.WriteLine("! " + (e.InnerException ?? e).Message);
    }
    var screen = driver.Screen();
    var all = line.Trim() == "screen";
    foreach (var entry in screen)
        if (all || !shown.TryGetValue(entry.Key, out var old) || old != entry.Value)
            Console.WriteLine("  " + entry.Key + ": " + entry.Value.Replace("\r\n", " | ").Replace("\n", " | "));
    foreach (var key in shown.Keys)
        if (!screen.ContainsKey(key)) Console.WriteLine("  " + key + ": (gone)");
    shown = screen;
}
