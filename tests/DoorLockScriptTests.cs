using System;
using System.IO;
using GTA;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs DoorLockScript as the start does, in a fresh folder as the game folder, and reads what
    /// the stand-in shows. One class, so the tests run one after another over the static world.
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
            Directory.CreateDirectory(Path.Combine(_folder, "scripts"));
            Environment.CurrentDirectory = _folder;
            World.Props.Clear();
            Game.Player.Character.Position = default(GTA.Math.Vector3);
            Game.Player.Character.Heading = 0;
            Console.SetOut(_shown);
        }

        public void Dispose()
        {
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
            _shown.GetStringBuilder().Clear();
            return text;
        }

        [Fact]
        public void StartReadsTheMenuKeyAndCreatesTheLockFile()
        {
            File.WriteAllText(SettingsPath, "[Settings]\nMenuKey=F6\n");
            new DoorLockScript.DoorLockScript();
            Assert.Contains("Menu key set to: F6", Shown());
            Assert.Equal("[]", File.ReadAllText(LocksPath));
        }
    }
}
