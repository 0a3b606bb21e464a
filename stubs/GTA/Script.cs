// Plain stand-in for ScriptHookVDotNet's v2 Script and ScriptSettings, with the script host's side:
// running one game frame of a script.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace GTA
{
    public abstract class Script
    {
        public event EventHandler Tick;
        public event KeyEventHandler KeyDown;

        /// <summary>
        /// Suspends the running script for that many milliseconds.
        /// </summary>
        public static void Wait(int ms)
        {
            Thread.Sleep(ms);
        }

        /// <summary>
        /// The host's side: one game frame. The key pressed in it, if any, raises KeyDown and
        /// presses the control that the game binds to it; then Tick is raised.
        /// </summary>
        public void RunFrame(Keys key)
        {
            Game.Press(key);
            if (key != Keys.None)
            {
                KeyDown?.Invoke(this, new KeyEventArgs(key));
            }
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Values read from an INI file: [Section] lines, then Name=Value lines.
    /// </summary>
    public class ScriptSettings
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        /// <summary>
        /// A missing file holds no values.
        /// </summary>
        public static ScriptSettings Load(string path)
        {
            var settings = new ScriptSettings();
            string section = "";
            foreach (string raw in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
            {
                string line = raw.Trim();
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                }
                else if (equals > 0)
                {
                    settings._values[section + "]" + line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                }
            }
            return settings;
        }

        /// <summary>
        /// The value converted to T (an enum by its name), or the default when it is missing or
        /// doesn't convert.
        /// </summary>
        public T GetValue<T>(string section, string name, T defaultValue)
        {
            if (!_values.TryGetValue(section + "]" + name, out string text))
            {
                return defaultValue;
            }
            try
            {
                return typeof(T).IsEnum ? (T)Enum.Parse(typeof(T), text, true) : (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    }
}
