// Plain stand-in for the game as ScriptHookVDotNet's v2 API shows it: the player, the controls, the
// world's props and notifications. Its screen is the console, a line each.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GTA.Math;

namespace GTA
{
    public enum Control
    {
        Context,
        FrontendUp,
        FrontendDown,
        FrontendAccept,
    }

    public static class Game
    {
        private static readonly Dictionary<Keys, Control> Bindings = new Dictionary<Keys, Control>
        {
            { Keys.E, Control.Context },
            { Keys.Enter, Control.FrontendAccept },
            { Keys.Up, Control.FrontendUp },
            { Keys.Down, Control.FrontendDown },
        };

        private static Control? _pressed;

        public static Player Player { get; } = new Player();

        /// <summary>
        /// True for a control pressed in the current frame only.
        /// </summary>
        public static bool IsControlJustPressed(int index, Control control)
        {
            return _pressed == control;
        }

        internal static void Press(Keys key)
        {
            _pressed = Bindings.TryGetValue(key, out Control control) ? control : (Control?)null;
        }
    }

    public static class World
    {
        /// <summary>
        /// The host's side: the props placed in the world.
        /// </summary>
        public static List<Prop> Props { get; } = new List<Prop>();

        public static Prop[] GetNearbyProps(Vector3 position, float radius)
        {
            return Props.Where(p => p.Position.DistanceTo(position) <= radius).ToArray();
        }
    }

    public static class UI
    {
        public static void Notify(string message)
        {
            Console.WriteLine("Notification: " + message);
        }
    }
}
