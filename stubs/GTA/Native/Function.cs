// Plain stand-in for ScriptHookVDotNet's v2 native calls: the natives that the script calls,
// answered from the stand-in world.
using System;
using System.Collections.Generic;
using System.Linq;
using GTA.Math;

namespace GTA.Native
{
    public enum Hash : ulong
    {
        REQUEST_ANIM_DICT = 0xD3BD40951412FEF6,
        HAS_ANIM_DICT_LOADED = 0xD031A9162D01088C,
        IS_ENTITY_PLAYING_ANIM = 0x1F0B79228E461EC9,
        TASK_PLAY_ANIM = 0xEA47FE3719165B94,
        CLEAR_PED_TASKS_IMMEDIATELY = 0xAAA34F8A7CB32098,
        ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME = 0x6C188BE134E074AA,
        DOOR_SYSTEM_FIND_EXISTING_DOOR = 0x589F80B325CC82C5,
        SET_STATE_OF_CLOSEST_DOOR_OF_TYPE = 0x9B12F9A24FABEDB0,
        BEGIN_TEXT_COMMAND_DISPLAY_HELP = 0x8509B634FBE7DA11,
        END_TEXT_COMMAND_DISPLAY_HELP = 0x238FFE5C7B0498A6,
    }

    /// <summary>
    /// Where a native writes a result; the stand-in writes none.
    /// </summary>
    public class OutputArgument
    {
    }

    public static class Function
    {
        private static readonly HashSet<string> LoadedDictionaries = new HashSet<string>();
        private static string _helpText;

        public static void Call(Hash hash, params object[] arguments)
        {
            Answer(hash, arguments);
        }

        public static T Call<T>(Hash hash, params object[] arguments)
        {
            return (T)Answer(hash, arguments);
        }

        private static object Answer(Hash hash, object[] arguments)
        {
            switch (hash)
            {
                // The game also writes the found door's hash to the last argument; this stub
                // writes nothing there.
                case Hash.DOOR_SYSTEM_FIND_EXISTING_DOOR:
                    var at = new Vector3((float)arguments[0], (float)arguments[1], (float)arguments[2]);
                    return World.Props.Any(p => p.IsDoor && p.Model.Hash == (int)arguments[3] && p.Position.DistanceTo(at) < 0.1f);
                case Hash.SET_STATE_OF_CLOSEST_DOOR_OF_TYPE:
                    var point = new Vector3((float)arguments[1], (float)arguments[2], (float)arguments[3]);
                    bool locked = (int)arguments[4] != 0;
                    Prop door = World.Props.Where(p => p.IsDoor && p.Model.Hash == (int)arguments[0])
                        .OrderBy(p => p.Position.DistanceTo(point)).FirstOrDefault();
                    if (door != null && door.IsLocked != locked)
                    {
                        door.IsLocked = locked;
                        Console.WriteLine($"Door {door.Model.Hash} at {door.Position.X} {door.Position.Y} {door.Position.Z}: {(locked ? "locked" : "unlocked")}");
                    }
                    return null;
                case Hash.BEGIN_TEXT_COMMAND_DISPLAY_HELP:
                    _helpText = "";
                    return null;
                case Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME:
                    _helpText += arguments[0];
                    return null;
                case Hash.END_TEXT_COMMAND_DISPLAY_HELP:
                    Console.WriteLine("Help: " + _helpText);
                    return null;
                // The game streams a dictionary in over later frames; here a request makes
                // HAS_ANIM_DICT_LOADED true at once.
                case Hash.REQUEST_ANIM_DICT:
                    LoadedDictionaries.Add((string)arguments[0]);
                    return null;
                case Hash.HAS_ANIM_DICT_LOADED:
                    return LoadedDictionaries.Contains((string)arguments[0]);
                case Hash.TASK_PLAY_ANIM:
                    ((Ped)arguments[0]).Animation = arguments[1] + "/" + arguments[2];
                    return null;
                case Hash.IS_ENTITY_PLAYING_ANIM:
                    return ((Ped)arguments[0]).Animation == arguments[1] + "/" + arguments[2];
                case Hash.CLEAR_PED_TASKS_IMMEDIATELY:
                    ((Ped)arguments[0]).Animation = null;
                    return null;
                // ScriptHookVDotNet calls any native the game has; this stub throws for every
                // native it does not list.
                default:
                    throw new NotSupportedException("The stand-in does not answer the native " + hash);
            }
        }
    }
}
