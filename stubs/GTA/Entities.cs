// Plain stand-in for the game's entities as ScriptHookVDotNet's v2 API gives them: only what the
// script, the start and the tests call.
using GTA.Math;

namespace GTA
{
    public struct Model
    {
        public Model(int hash)
        {
            Hash = hash;
        }

        public int Hash { get; }
    }

    public abstract class Entity
    {
        public Vector3 Position { get; set; }
        public Model Model { get; protected set; }

        /// <summary>
        /// Degrees; 0 faces +Y and 90 faces -X, as in the game.
        /// </summary>
        public float Heading { get; set; }

        public Vector3 ForwardVector
        {
            get
            {
                double radians = Heading * System.Math.PI / 180.0;
                return new Vector3((float)-System.Math.Sin(radians), (float)System.Math.Cos(radians), 0f);
            }
        }
    }

    public class Ped : Entity
    {
        /// <summary>
        /// The animation that plays, "dictionary/name", or null.
        /// </summary>
        internal string Animation;
    }

    /// <summary>
    /// A placed object; the host places it with World.Props.
    /// </summary>
    public class Prop : Entity
    {
        public Prop(int model, Vector3 position, bool isDoor)
        {
            Model = new Model(model);
            Position = position;
            IsDoor = isDoor;
        }

        public bool IsDoor { get; }
        public bool IsLocked { get; internal set; }
    }

    public class Player
    {
        public Ped Character { get; } = new Ped();
    }
}
