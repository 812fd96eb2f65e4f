// Stand-in for ScriptHookVDotNet v3 (GTA V): GTA.Native. Each native that the mod calls acts on the stand-in's game state.
using System;
using System.Linq;
using System.Text;
using GTA.Math;

namespace GTA.Native
{
    /// <summary>
    /// Natives are answered from in-memory state. Each InputArgument wraps one boxed value, and
    /// Invoke switches on the hash to read or set the matching field of World, Game or an entity.
    /// </summary>
    public enum Hash : ulong
    {
        GET_HASH_KEY = 0xD24D37CC275948CC,
        GET_NAME_OF_ZONE = 0xCD90657D4C30E1CA,
        GET_VEHICLE_NUMBER_PLATE_TEXT = 0x7CE1CCB9B293020E,
        GET_WANTED_LEVEL_THRESHOLD = 0xFDD179EAF45B556C,
        IS_PLAYER_BEING_ARRESTED = 0x388A47C51ABDAC8E,
        SET_MAX_WANTED_LEVEL = 0xAA5F02DB48D704B9,
        SET_PED_AS_COP = 0xBB03C38DD3FB7FFD,
        SET_PED_COMBAT_MOVEMENT = 0x4D9CA1009AFBD057,
        SET_PED_INFINITE_AMMO = 0x3EDCB0505123623B,
        SET_PED_MODEL_IS_SUPPRESSED = 0xE163A4BCE4DE6F11,
        SET_VEHICLE_MODEL_IS_SUPPRESSED = 0x0FC2D89AC25A5814,
        TASK_START_SCENARIO_IN_PLACE = 0x142A02425FF02BD9,
        IS_PROP_OFFSCREEN = 0x2,
    }

    public class InputArgument
    {
        internal readonly object Value;

        InputArgument(object value)
        {
            Value = value;
        }

        public static implicit operator InputArgument(bool value) => new InputArgument(value);
        public static implicit operator InputArgument(int value) => new InputArgument(value);
        public static implicit operator InputArgument(float value) => new InputArgument(value);
        public static implicit operator InputArgument(string value) => new InputArgument(value);
        public static implicit operator InputArgument(Entity value) => new InputArgument(value);
        public static implicit operator InputArgument(PedHash value) => new InputArgument((int)value);
        public static implicit operator InputArgument(VehicleHash value) => new InputArgument((int)value);
        public static implicit operator InputArgument(WeaponHash value) => new InputArgument((int)value);

        internal int Int => Convert.ToInt32(Value);
        internal float Float => Convert.ToSingle(Value);
        internal bool Bool => Convert.ToBoolean(Value);
        // An entity passed as itself or by its handle.
        internal T Entity<T>() where T : Entity => Value as T ?? World.All.OfType<T>().FirstOrDefault(e => e.Handle == Int);
    }

    public static class Function
    {
        public static void Call(Hash hash, params InputArgument[] arguments) => Invoke(hash, arguments);

        public static T Call<T>(Hash hash, params InputArgument[] arguments) => (T)Convert.ChangeType(Invoke(hash, arguments), typeof(T));

        // The game's "joaat" hash of the lower-cased name (Jenkins one-at-a-time).
        internal static int Joaat(string name)
        {
            uint h = 0;
            foreach (byte b in Encoding.UTF8.GetBytes(name.ToLowerInvariant()))
            {
                h += b;
                h += h << 10;
                h ^= h >> 6;
            }
            h += h << 3;
            h ^= h >> 11;
            h += h << 15;
            return unchecked((int)h);
        }

        static object Invoke(Hash hash, InputArgument[] a)
        {
            switch (hash)
            {
                case Hash.GET_HASH_KEY:
                    return Joaat((string)a[0].Value);
                case Hash.GET_NAME_OF_ZONE:
                    return World.ZoneAt(new Vector3(a[0].Float, a[1].Float, a[2].Float));
                case Hash.GET_VEHICLE_NUMBER_PLATE_TEXT:
                    return a[0].Entity<Vehicle>()?.NumberPlate;
                case Hash.GET_WANTED_LEVEL_THRESHOLD:
                    return 0; // no wanted points are kept: every level starts at its threshold
                case Hash.IS_PLAYER_BEING_ARRESTED:
                    return Game.Player.IsBeingArrested;
                case Hash.IS_PROP_OFFSCREEN:
                    return !a[0].Entity<Prop>().IsOnScreen;
                case Hash.SET_MAX_WANTED_LEVEL:
                    Game.MaxWantedLevel = a[0].Int;
                    Game.Player.WantedLevel = Game.Player.WantedLevel;
                    return null;
                case (Hash)0x1454F2448DE30163: // SET_FAKE_WANTED_LEVEL: the stars that the HUD shows
                    Game.FakeWantedLevel = a[0].Int;
                    return null;
                case Hash.SET_PED_AS_COP:
                    a[0].Entity<Ped>().RelationshipGroup = new RelationshipGroup(Joaat("COP"));
                    return null;
                case Hash.SET_PED_INFINITE_AMMO:
                    a[0].Entity<Ped>().Weapons.InfiniteAmmo = a[1].Bool;
                    return null;
                case Hash.SET_PED_COMBAT_MOVEMENT:
                    a[0].Entity<Ped>().CombatMovement = a[1].Int;
                    return null;
                case Hash.TASK_START_SCENARIO_IN_PLACE:
                    a[0].Entity<Ped>().Task.Record((string)a[1].Value);
                    return null;
                case Hash.SET_PED_MODEL_IS_SUPPRESSED:
                case Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED:
                    if (a[1].Bool)
                    {
                        World.suppressedModels.Add(a[0].Int);
                    }
                    else
                    {
                        World.suppressedModels.Remove(a[0].Int);
                    }
                    return null;
                default:
                    // Any other hash throws here, whereas SHVDN passes every native to the game.
                    throw new InvalidOperationException("The stand-in does not know the native 0x" + ((ulong)hash).ToString("X16"));
            }
        }
    }
}
