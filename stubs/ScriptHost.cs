// Stand-in for the game's script host, and the program's start: run in a game folder, it creates
// every Script in scripts/*.dll, then reads one line of standard input a tick, the names of the
// controls pressed during that tick, space separated, until the input ends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace GTA {
    public static class ScriptHost {
        public static void Main() {
            var scripts = new List<Script>();
            foreach (var file in Directory.GetFiles("scripts", "*.dll")) {
                foreach (var type in Assembly.LoadFrom(file).GetTypes()) {
                    if (type.IsSubclassOf(typeof(Script)) && !type.IsAbstract) {
                        scripts.Add((Script) Activator.CreateInstance(type));
                    }
                }
            }
            string line;
            while ((line = Console.ReadLine()) != null) {
                Step(scripts, line);
            }
        }

        /// <summary>
        /// One tick: presses the controls named on the line and raises Tick on each script. The
        /// pause keys also toggle the game's pause, as its pause menu does.
        /// </summary>
        public static void Step(IEnumerable<Script> scripts, string line) {
            var pressed = new List<Control>();
            foreach (var name in line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) {
                if (!Enum.IsDefined(typeof(Control), name)) {
                    Console.WriteLine("Unknown control: " + name);
                    return;
                }
                pressed.Add((Control) Enum.Parse(typeof(Control), name));
            }
            Game.Pressed = pressed;
            if (pressed.Contains(Control.FrontendPause) || pressed.Contains(Control.FrontendPauseAlternate)) {
                Game.IsPaused = !Game.IsPaused;
            }
            foreach (var script in scripts) {
                script.RaiseTick();
            }
        }
    }
}
