// The start: the host's part of a Unity player, in a console. It builds the scene, runs its frames at 60 a
// second of game time, turns each typed command into a click or a key press and prints what the screen shows.
using System;
using UnityEngine;

var scene = Scene.Build();
Engine.Frame();
Console.WriteLine(scene.Screen());
for (string line; (line = Console.ReadLine()) != null;)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    var command = string.Join(' ', words);
    if (command == "")
        continue;
    Console.WriteLine("> " + command);
    int frames = 1;
    if (command == "quit")
        break;
    if (scene.buttons.TryGetValue(command, out var button))
        button.Click();
    else if (words.Length == 2 && words[0] == "key" && Enum.TryParse<KeyCode>(words[1], true, out var key))
        Engine.Press(key);
    else if (words.Length == 2 && words[0] == "wait" && double.TryParse(words[1], out var seconds) && seconds >= 0)
        frames = Math.Max(1, (int)Math.Round(seconds * 60));
    else if (command == "pause" || command == "resume")
        Engine.Send("OnApplicationPause", command == "pause");
    else
    {
        Console.WriteLine("unknown command: " + command);
        continue;
    }
    for (int i = 0; i < frames; i++)
        Engine.Frame();
    Console.WriteLine(scene.Screen());
}
Engine.Send("OnApplicationQuit");
