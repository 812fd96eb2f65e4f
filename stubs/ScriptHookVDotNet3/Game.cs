// Stand-in for ScriptHookVDotNet v3 (GTA V): the game's global state and the player.
using System.Windows.Forms;

namespace GTA
{
    /// <summary>
    /// Game state is kept in fields; Reset restores the defaults and makes a new player.
    /// </summary>
    public static class Game
    {
        public static Player Player { get; private set; }
        public static bool IsMissionActive { get; set; }
        public static bool IsPaused { get; set; }
        public static bool IsLoading { get; set; }
        // The stars that the HUD shows (SET_FAKE_WANTED_LEVEL).
        public static int FakeWantedLevel { get; internal set; }
        internal static int MaxWantedLevel;

        internal static Keys PressedKey;

        /// <summary>
        /// At most one key counts as down at a time here, unlike SHVDN, where several keys can be
        /// down at once.
        /// </summary>
        public static bool IsKeyPressed(Keys key) => key != Keys.None && PressedKey == key;

        internal static void Reset()
        {
            IsMissionActive = IsPaused = IsLoading = false;
            FakeWantedLevel = 0;
            MaxWantedLevel = 5;
            PressedKey = Keys.None;
            Player = new Player(World.Add(new Ped(new Model("player_zero"), Math.Vector3.Zero, 0f)));
        }
    }

    public sealed class Player
    {
        int wantedLevel;

        internal Player(Ped character)
        {
            Character = character;
        }

        public Ped Character { get; }
        public int Handle => 0;
        public bool IsAlive => Character.IsAlive;
        // Read by IS_PLAYER_BEING_ARRESTED.
        public bool IsBeingArrested { get; set; }

        public int WantedLevel
        {
            get => wantedLevel;
            set => wantedLevel = System.Math.Max(0, System.Math.Min(value, Game.MaxWantedLevel));
        }
    }
}
