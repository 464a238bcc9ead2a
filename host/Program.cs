// The start: does Unity's part for the game. Usage: dotnet run --project host [-- [--lang ja|en] [--scene NAME] [--data DIR] [COMMANDS_FILE]]
// --scene starts that scene instead of "Boot" (e.g. AutoStageCapture, the stage capture tool).
// --data keeps the game's saved data (persistentDataPath) in DIR, so the next start with it finds it (else a new temp folder).
// Commands (stdin or the file, one a line; # starts a comment):
//   wait SECONDS                      run the frames of that many seconds
//   click PATH                        press a Button or flip a Toggle (GameObject.Find path); says so if refused
//   tap [X Y]                         touch the screen at that point (default: the centre)
//   key KEYCODE                       a key pressed during the next frame (e.g. D, F, Space)
//   collide enter|stay|exit A B       a contact between two objects (OnCollision*2D to both)
//   trigger enter|stay|exit A B       a trigger contact (OnTrigger*2D to both)
//   dialog ok|cancel                  press a button of the device's dialog
//   online | offline                  the network
//   show PATH                         the subtree: names, hidden parts, texts, pictures, numbers shown
//   unload SCENE                      a scene unloaded
//   quit
// A PATH may be @TAG: the active object of that tag nearest the player (@Bar, @Flag, @Damage, @Rock);
// in stay or exit, the object of that tag the first one is touching. NAME#N in a path: the Nth child so named (from 0).
using System;
using System.IO;

static class Program
{
    static int Main(string[] args)
    {
        string lang = "en", file = null, scene = "Boot", data = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--lang" && i + 1 < args.Length) lang = args[++i];
            else if (args[i] == "--scene" && i + 1 < args.Length) scene = args[++i];
            else if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else file = args[i];
        }
        HostGame.Echo = true;
        if (data != null) UnityEngine.EngineDriver.PersistentDataPath = Directory.CreateDirectory(data).FullName;
        HostGame.Start(lang, data != null, scene);
        var input = file != null ? new StreamReader(file) : Console.In;
        string line;
        while ((line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            HostGame.Do(line);
            if (line == "quit") break;
        }
        return 0;
    }
}
