using System;
using System.IO;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using Newtonsoft.Json;
using Xunit;

namespace Tests
{
    /// <summary>
    /// One class, so the tests run one after another over the static world.
    /// </summary>
    public class DoorLockScriptTests : IDisposable
    {
        private const string SettingsPath = "scripts/DoorLockSettings.ini";
        private const string LocksPath = "scripts/LockedDoors.json";
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string _startFolder = Environment.CurrentDirectory;
        private readonly TextWriter _console = Console.Out;
        private readonly StringWriter _shown = new StringWriter();

        public DoorLockScriptTests()
        {
            // xUnit builds a new instance per test, so this runs before each one, resetting the
            // static props and player that would otherwise carry over from the last test.
            Directory.CreateDirectory(Path.Combine(_folder, "scripts"));
            Environment.CurrentDirectory = _folder;
            World.Props.Clear();
            Game.Player.Character.Position = default(Vector3);
            Game.Player.Character.Heading = 0;
            Console.SetOut(_shown);
        }

        public void Dispose()
        {
            // Puts back the console and start folder, then removes everything the script wrote.
            Console.SetOut(_console);
            Environment.CurrentDirectory = _startFolder;
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// What the stand-in has shown since the last call.
        /// </summary>
        private string Shown()
        {
            string text = _shown.ToString();
            // Clearing makes each call return only the output since the previous one.
            _shown.GetStringBuilder().Clear();
            return text;
        }

        /// <summary>
        /// Runs a frame a key and gives what they showed.
        /// </summary>
        private string Run(Script script, params Keys[] keys)
        {
            foreach (Keys key in keys)
            {
                script.RunFrame(key);
            }
            return Shown();
        }

        private static string Saved()
        {
            // Reserializing drops the file's own indentation, so asserts can compare against
            // compact strings like the ones below.
            return JsonConvert.SerializeObject(JsonConvert.DeserializeObject(File.ReadAllText(LocksPath)));
        }

        /// <summary>
        /// A new script with a door in front of the player and the menu open.
        /// </summary>
        private Script AtDoorWithMenu()
        {
            // At the origin with heading 0 the player faces +Y, so this door is 1.5 units straight
            // ahead.
            World.Props.Add(new Prop(1000, new Vector3(0, 1.5f, 0), true));
            var script = new DoorLockScript.DoorLockScript();
            // F5 is the menu key when no settings file names one.
            Run(script, Keys.F5);
            return script;
        }

        [Fact]
        public void StartReadsTheMenuKeyAndCreatesTheLockFile()
        {
            File.WriteAllText(SettingsPath, "[Settings]\nMenuKey=F6\n");
            new DoorLockScript.DoorLockScript();
            Assert.Contains("Menu key set to: F6", Shown());
            Assert.Equal("[]", File.ReadAllText(LocksPath));
        }

        [Fact]
        public void MenuKeyOpensAndClosesTheMenu()
        {
            File.WriteAllText(SettingsPath, "[Settings]\nMenuKey=F6\n");
            var script = new DoorLockScript.DoorLockScript();
            // With F6 configured, F5 draws no menu; F6 opens it and a second F6 closes it.
            Assert.DoesNotContain("Door Lock Menu", Run(script, Keys.F5));
            Assert.Contains("Door Lock Menu", Run(script, Keys.F6));
            Assert.DoesNotContain("Door Lock Menu", Run(script, Keys.F6));
            File.Delete(SettingsPath);
            Assert.Contains("Door Lock Menu", Run(new DoorLockScript.DoorLockScript(), Keys.F5));
        }

        [Fact]
        public void AddLockRegistersTheDoorInFront()
        {
            Script script = AtDoorWithMenu();
            // The first item is highlighted, so Enter runs the add action.
            Assert.Contains("Lock added to door.", Run(script, Keys.Enter));
            Assert.Equal("[{\"ModelHash\":1000,\"Position\":{\"X\":0.0,\"Y\":1.5,\"Z\":0.0},\"IsLocked\":false}]", Saved());
            Assert.Contains("This door already has a lock.", Run(script, Keys.Enter));
            // Heading 180 faces -Y, so the door is behind; the prop added next lies ahead at Y
            // -1.5 but isn't a door.
            Game.Player.Character.Heading = 180;
            Assert.Contains("No door in front of you!", Run(script, Keys.Enter));
            World.Props.Add(new Prop(2000, new Vector3(0, -1.5f, 0), false));
            Assert.Contains("No door in front of you!", Run(script, Keys.Enter));
        }

        [Fact]
        public void RemoveLockDropsIt()
        {
            Script script = AtDoorWithMenu();
            Run(script, Keys.Enter);
            // Down moves the highlight to the second item in its own frame; it stays there for the
            // next Enter.
            Assert.Contains("Lock removed from door.", Run(script, Keys.Down, Keys.Enter));
            Assert.Equal("[]", Saved());
            Assert.Contains("No lock found on this door.", Run(script, Keys.Enter));
        }

        [Fact]
        public void ContextKeyTogglesTheLock()
        {
            Script script = AtDoorWithMenu();
            Assert.Contains("No lock found on this door.", Run(script, Keys.E));
            Run(script, Keys.Enter);
            Assert.Contains("Door is now locked.", Run(script, Keys.E));
            Assert.True(World.Props[0].IsLocked);
            Assert.Contains("\"IsLocked\":true", Saved());
            // A keyless frame shows the help for the door ahead, worded by its lock state.
            Assert.Contains("Press ~INPUT_CONTEXT~ to open the door", Run(script, Keys.None));
            Assert.Contains("Door is now unlocked.", Run(script, Keys.E));
            Assert.False(World.Props[0].IsLocked);
            Assert.Contains("Press ~INPUT_CONTEXT~ to close the door", Run(script, Keys.None));
        }

        [Fact]
        public void SavedLocksAreAppliedAgain()
        {
            File.WriteAllText(LocksPath, "[{\"ModelHash\":1000,\"Position\":{\"X\":50,\"Y\":60,\"Z\":1},\"IsLocked\":true}]");
            var script = new DoorLockScript.DoorLockScript();
            // The door appears only after the saved locks were loaded, yet one frame locks it.
            World.Props.Add(new Prop(1000, new Vector3(50, 60, 1), true));
            Run(script, Keys.None);
            Assert.True(World.Props[0].IsLocked);
            // Neither a null file nor one that isn't JSON stops the script; the latter only prints
            // an error.
            File.WriteAllText(LocksPath, "null");
            Assert.Contains("Door Lock Menu", Run(new DoorLockScript.DoorLockScript(), Keys.F5));
            File.WriteAllText(LocksPath, "not json");
            script = new DoorLockScript.DoorLockScript();
            Assert.Contains("Error loading door states: ", Shown());
            Assert.Contains("Door Lock Menu", Run(script, Keys.F5));
        }
    }
}
