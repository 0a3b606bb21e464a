/*
 * Lets the player mark doors as lockable, switch their locked state, and keep those states in a
 * JSON file between sessions. Setup reads the menu key from an INI file, builds a two-item menu,
 * loads the saved doors, hooks the tick and key handlers, and waits for the gesture animation to
 * load. Each tick the menu is drawn and the door ahead is found by a sphere scan. Registered doors
 * get a help prompt, and the context control switches their lock. Every saved door's state is then
 * sent to the game again. All methods identify a door by model hash plus a position within 0.1
 * units, and every change is saved from the shared _doors list.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using GTA; 
using GTA.Math;
using GTA.Native;
using Newtonsoft.Json;
using NativeUI;

namespace DoorLockScript
{
    public class DoorLockScript : Script
    {
        private MenuPool _menuPool;
        private UIMenu _mainMenu;
        private UIMenuItem _lockDoorItem;
        private UIMenuItem _unlockDoorItem;
        /// <summary>
        /// Relative paths, so both files sit in the scripts folder under the game's working
        /// directory.
        /// </summary>
        private const string FilePath = "./scripts/LockedDoors.json";
        private const string IniFilePath = "./scripts/DoorLockSettings.ini";
        private const string AnimDict = "gestures@m@sitting@generic@casual";
        private const string AnimName = "gesture_hand_down";
        /// <summary>
        /// Serves as both the distance of the scan centre ahead of the player and the scan radius.
        /// </summary>
        private const float DoorScanRange = 1.0f;
        private List<DoorInfo> _doors = new List<DoorInfo>();
        private List<DoorPair> _doubleDoors = new List<DoorPair>();
        /// <summary>
        /// Defaults to F5 and stays F5 if reading the INI file throws.
        /// </summary>
        private Keys _menuKey = Keys.F5;

        public DoorLockScript()
        {
            try
            {
                // Settings load first so _menuKey is final before KeyDown is hooked. Doors load
                // before Tick is hooked, so the first tick already sees the saved list. If any
                // step throws, the later steps are skipped; for example, a failed menu setup
                // leaves the script with no tick handler.
                LoadIniSettings();

                _menuPool = new MenuPool();
                _mainMenu = new UIMenu("Door Lock Menu", "SELECT AN OPTION");
                _menuPool.Add(_mainMenu);

                _lockDoorItem = new UIMenuItem("Add Lock to Door");
                _unlockDoorItem = new UIMenuItem("Remove Lock from Door");

                _mainMenu.AddItem(_lockDoorItem);
                _mainMenu.AddItem(_unlockDoorItem);

                _mainMenu.OnItemSelect += OnItemSelect;

                _menuPool.RefreshIndex();

                LoadDoorStates();

                Tick += OnTick;
                KeyDown += OnKeyDown;

                // Runs last and blocks the constructor until the dictionary is loaded.
                LoadAnimation();
            }
            catch (System.Exception ex)
            {
                UI.Notify("Error initializing script: " + ex.Message);
            }
        }

        private void OnTick(object sender, EventArgs e)
        {
            _menuPool.ProcessMenus();

            // Needs a door in the scan and the context control pressed on this same tick; the lock
            // prompt shows whenever a registered door is ahead.
            if (TryGetDoorInFront(out GTA.Prop doorProp))
            {
                ShowDoorMessage(doorProp);
                if (Game.IsControlJustPressed(0, GTA.Control.Context))
                {
                    ToggleLock(doorProp);
                }
            }

            // Ensure saved door states are applied every tick
            ApplySavedDoorStates();
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == _menuKey)
            {
                // Each press of the configured key flips visibility, so one key both opens and
                // closes the menu.
                _mainMenu.Visible = !_mainMenu.Visible;
            }
        }

        private void OnItemSelect(UIMenu sender, UIMenuItem selectedItem, int index)
        {
            // Both menu actions act on the door currently ahead; with none, neither item does
            // anything beyond the notice.
            if (TryGetDoorInFront(out GTA.Prop door))
            {
                if (selectedItem == _lockDoorItem)
                {
                    AddLockToDoor(door);
                }
                else if (selectedItem == _unlockDoorItem)
                {
                    RemoveLockFromDoor(door);
                }
            }
            else
            {
                UI.Notify("No door in front of you!");
            }
        }

        private bool TryGetDoorInFront(out GTA.Prop doorProp)
        {
            Vector3 playerPos = Game.Player.Character.Position;
            // With the player at (0,0,0) facing +Y, the scan sphere is centred at (0,1,0) with
            // radius 1, so it reaches from the player's position to 2 units ahead.
            Vector3 forwardPos = playerPos + Game.Player.Character.ForwardVector * DoorScanRange;

            Prop[] props = World.GetNearbyProps(forwardPos, DoorScanRange);

            // Returns the first door in the order the game lists the props, which need not be the
            // nearest.
            foreach (var prop in props)
            {
                if (IsDoor(prop))
                {
                    doorProp = prop;
                    return true;
                }
            }

            doorProp = null;
            return false;
        }

        private bool IsDoor(GTA.Prop prop)
        {
            if (prop == null) return false;

            // The prop counts as a door only when the game's door system finds a door of its model
            // at its position.
            return Function.Call<bool>(unchecked((Hash)0x589F80B325CC82C5), prop.Position.X, prop.Position.Y, prop.Position.Z, prop.Model.Hash, new OutputArgument());
        }

        private void AddLockToDoor(GTA.Prop door)
        {
            if (door == null) return;

            // Matching tolerance example: a saved door at (10,5,2) matches a prop of the same
            // model at (10.05,5,2), distance 0.05. At exactly 0.1 away it counts as a different
            // door.
            var existingDoor = _doors.FirstOrDefault(d => d.ModelHash == door.Model.Hash && d.Position.DistanceTo(door.Position) < 0.1f);
            if (existingDoor != null)
            {
                UI.Notify("This door already has a lock.");
                return;
            }

            // New locks start unlocked, so the door stays passable until the player toggles it.
            var newDoor = new DoorInfo
            {
                ModelHash = door.Model.Hash,
                Position = door.Position,
                IsLocked = false, // Initialize to unlocked
                Name = "Door " + door.Model.Hash.ToString()
            };

            _doors.Add(newDoor);
            UI.Notify("Lock added to door.");
            SaveDoorStates();
        }

        private void RemoveLockFromDoor(GTA.Prop door)
        {
            if (door == null) return;

            var existingDoor = _doors.FirstOrDefault(d => d.ModelHash == door.Model.Hash && d.Position.DistanceTo(door.Position) < 0.1f);
            if (existingDoor != null)
            {
                _doors.Remove(existingDoor);
                UI.Notify("Lock removed from door.");
                SaveDoorStates();
            }
            else
            {
                UI.Notify("No lock found on this door.");
            }
        }

        private void ToggleLock(GTA.Prop door)
        {
            // No null check is needed here: ToggleLock is only called from OnTick after
            // TryGetDoorInFront has returned a door.
            var existingDoor = _doors.FirstOrDefault(d => d.ModelHash == door.Model.Hash && d.Position.DistanceTo(door.Position) < 0.1f);
            if (existingDoor == null)
            {
                UI.Notify("No lock found on this door.");
                return;
            }

            // Play animation
            PlayDoorLockAnimation();

            // Toggle lock state
            existingDoor.IsLocked = !existingDoor.IsLocked;
            UI.Notify($"Door is now {(existingDoor.IsLocked ? "locked" : "unlocked")}.");

            // Update the door state in GTA V
            Function.Call(unchecked((Hash)0x9B12F9A24FABEDB0), door.Model.Hash, door.Position.X, door.Position.Y, door.Position.Z, existingDoor.IsLocked ? 1 : 0, 0.0f, 50.0f, 0.0f);

            SaveDoorStates();
        }

        private void ShowDoorMessage(GTA.Prop door)
        {
            var existingDoor = _doors.FirstOrDefault(d => d.ModelHash == door.Model.Hash && d.Position.DistanceTo(door.Position) < 0.1f);
            if (existingDoor != null)
            {
                string message = existingDoor.IsLocked ? "Press ~INPUT_CONTEXT~ to open the door" : "Press ~INPUT_CONTEXT~ to close the door";


                // Called every tick while the door is in range, so the prompt stays on screen as
                // long as the player faces it.
                DisplayHelpText(message);
            }
        }

        private void DisplayHelpText(string text)
        {
            // Three native calls in sequence: the first passes the "STRING" format, the middle one
            // adds the text, and the last passes 0, 0, 1, -1.
            Function.Call(unchecked((Hash)0x8509B634FBE7DA11), "STRING");
            Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, text);
            Function.Call(unchecked((Hash)0x238FFE5C7B0498A6), 0, 0, 1, -1);
        }

        private void LoadAnimation()
        {
            Function.Call(Hash.REQUEST_ANIM_DICT, AnimDict);
            // Polls every 50 ms until the game reports the dictionary as loaded; the loop has no
            // other exit.
            while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, AnimDict))
            {
                Script.Wait(50);
            }
        }

        private void PlayDoorLockAnimation()
        {
            GTA.Ped player = Game.Player.Character;
            // Skips the gesture if it is already running, so a repeat press during playback does
            // not restart it.
            if (!Function.Call<bool>(Hash.IS_ENTITY_PLAYING_ANIM, player, AnimDict, AnimName, 3))
            {
                Function.Call(Hash.TASK_PLAY_ANIM, player, AnimDict, AnimName, 8.0f, -8.0f, -1, 1, 0, false, false, false);
                // Pauses this script for 1.5 s. No ticks run meanwhile, so menus and door checks
                // are not processed during the gesture.
                Script.Wait(1500);
                // Stops the gesture by clearing all of the player's tasks at once.
                Function.Call(Hash.CLEAR_PED_TASKS_IMMEDIATELY, player);
            }
        }

        private void SaveDoorStates()
        {
            try
            {
                
                // Writes only model hash, plain X/Y/Z and lock state; Name is left out of the
                // file.
                var modifiedDoors = _doors.Select(d => new
                {
                    ModelHash = d.ModelHash,
                    Position = new { X = d.Position.X, Y = d.Position.Y, Z = d.Position.Z },
                    IsLocked = d.IsLocked
                }).ToList();

                
                var json = JsonConvert.SerializeObject(modifiedDoors, Formatting.Indented);
                // Overwrites the whole file each time, so it always mirrors the current _doors
                // list.
                File.WriteAllText(FilePath, json);
            }
            catch (Exception ex)
            {
                UI.Notify("Error saving door states: " + ex.Message);
            }
        }

        private void LoadDoorStates()
        {
            try
            {
                // On first run an empty JSON array is written and _doors keeps its empty initial
                // list.
                if (!File.Exists(FilePath))
                {
                    // Create an empty file if it doesn't exist
                    File.WriteAllText(FilePath, "[]");
                    return;
                }

                var json = File.ReadAllText(FilePath);
                // A file holding JSON null deserializes to null, which the next step replaces with
                // an empty list.
                var doors = JsonConvert.DeserializeObject<List<DoorInfo>>(json);

                // Ensure _doors is initialized properly
                _doors = doors ?? new List<DoorInfo>();
            }
            catch (Exception ex)
            {
                UI.Notify("Error loading door states: " + ex.Message);
                _doors = new List<DoorInfo>(); // Fallback to an empty list
            }
        }

        private void ApplySavedDoorStates()
        {
            foreach (var door in _doors)
            {
                // Looks only within DoorScanRange of the saved position and takes the first prop
                // of the saved model. Doors outside the loaded area are not found and are skipped.
                GTA.Prop doorProp = World.GetNearbyProps(door.Position, DoorScanRange)
                                           .FirstOrDefault(p => p.Model.Hash == door.ModelHash);
                if (doorProp != null)
                {
                    Function.Call(unchecked((Hash)0x9B12F9A24FABEDB0), doorProp.Model.Hash, doorProp.Position.X, doorProp.Position.Y, doorProp.Position.Z, door.IsLocked ? 1 : 0, 0.0f, 50.0f, 0.0f);
                }
            }
        }

        private void LoadIniSettings()
        {
            try
            {
                var settings = ScriptSettings.Load(IniFilePath);
                // Reads MenuKey from the Settings section, falling back to F5 when the entry is
                // absent.
                _menuKey = settings.GetValue("Settings", "MenuKey", Keys.F5);
                UI.Notify($"Menu key set to: {_menuKey}");
            }
            catch (Exception ex)
            {
                UI.Notify("Error loading settings: " + ex.Message);
            }
        }

        /// <summary>
        /// One registered door; every lookup compares ModelHash exactly and Position within 0.1
        /// units.
        /// </summary>
        private class DoorInfo
        {
            public int ModelHash { get; set; }
            public Vector3 Position { get; set; }
            public bool IsLocked { get; set; }
            public string Name { get; set; }
        }

        private class DoorPair
        {
            public DoorInfo Door1 { get; set; }
            public DoorInfo Door2 { get; set; }
        }
    }
}
