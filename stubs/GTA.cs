// Stand-in for the game and its script host (the GTA namespace that scripts are built against).
// It is no game: the host program in ScriptHost.cs says which controls are pressed each tick and
// raises Tick; UI messages are written to the console.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace GTA {
    public enum Control {
        Jump,
        FrontendPause,
        FrontendPauseAlternate,
        VehicleDuck,
        SelectWeapon,
        FrontendUp,
        FrontendDown,
        FrontendLeft,
        FrontendRight,
        FrontendAccept,
        FrontendCancel
    }

    public abstract class Script {
        public event EventHandler Tick;
        // The stand-in host has no keyboard events to send.
#pragma warning disable 67
        public event KeyEventHandler KeyDown;
#pragma warning restore 67

        internal void RaiseTick() {
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }

    public static class Game {
        /// <summary>
        /// The controls the host says are pressed during this tick.
        /// </summary>
        internal static List<Control> Pressed = new List<Control>();

        public static bool IsPaused { get; set; }

        public static bool IsControlJustPressed(int index, Control control) {
            return Pressed.Contains(control);
        }

        public static bool IsControlPressed(int index, Control control) {
            return Pressed.Contains(control);
        }
    }

    public static class UI {
        public static void Notify(string message) {
            Console.WriteLine("Notification: " + message);
        }

        public static void ShowSubtitle(string message, int duration) {
            Console.WriteLine("Subtitle: " + message);
        }
    }
}
