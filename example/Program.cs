using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using GTA;
using GTA.Math;

namespace Example
{
    /// <summary>
    /// The start: plays the game's part. Its own folder stands for the game folder; it creates
    /// DoorLockScript as the script host does, then runs one game frame a line of standard input.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory("scripts");
            var script = new DoorLockScript.DoorLockScript();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                Keys key = Keys.None;
                if (words.Length == 5 && (words[0] == "door" || words[0] == "prop"))
                {
                    World.Props.Add(new Prop(int.Parse(words[1]), Point(words, 2), words[0] == "door"));
                }
                else if (words.Length == 5 && words[0] == "goto")
                {
                    Game.Player.Character.Position = Point(words, 1);
                    Game.Player.Character.Heading = Number(words[4]);
                }
                else if (words.Length > 0 && !Enum.TryParse(words[0], true, out key))
                {
                    Console.WriteLine("Not a key or command: " + line);
                    continue;
                }
                script.RunFrame(key);
            }
        }

        /// <summary>
        /// The point X Y Z from three words, the first at that index.
        /// </summary>
        private static Vector3 Point(string[] words, int first)
        {
            return new Vector3(Number(words[first]), Number(words[first + 1]), Number(words[first + 2]));
        }

        private static float Number(string word)
        {
            return float.Parse(word, CultureInfo.InvariantCulture);
        }
    }
}
