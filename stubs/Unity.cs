// Stand-in for the engine (UnityEngine) and the input library (InControl): only what the mod uses.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r; this.g = g; this.b = b; this.a = a;
        }

        public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
    }

    public class AudioClip
    {
        public string name;
    }
}

namespace InControl
{
    public enum Mouse { Button4 = 4, Button5 = 5 }

    public class PlayerActionSet
    {
        protected PlayerAction CreatePlayerAction(string name) => new PlayerAction();
    }

    public class PlayerAction
    {
        /// <summary>The mouse button the host holds down for the current frame.</summary>
        public static Mouse? Held;

        private readonly List<Mouse> bindings = new List<Mouse>();

        public void AddDefaultBinding(Mouse button) => bindings.Add(button);

        public bool WasPressed => Held.HasValue && bindings.Contains(Held.Value);
    }
}
