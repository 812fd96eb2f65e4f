// Stand-in for ScriptHookVDotNet v3 (GTA V): the world as a list of entities, with walls and named zones
// that the host places. There is no road map: the next position on a street is the position itself.
using System.Collections.Generic;
using System.Linq;
using GTA.Math;

namespace GTA
{
    public static class World
    {
        static readonly List<Entity> entities = new List<Entity>();
        static readonly List<(Vector3 Min, Vector3 Max)> walls = new List<(Vector3, Vector3)>();
        static readonly List<(string Name, Vector3 Min, Vector3 Max)> zones = new List<(string, Vector3, Vector3)>();
        internal static readonly HashSet<int> suppressedModels = new HashSet<int>();

        // The zone name outside every zone the host added: Downtown, in the city.
        public const string CityZone = "DOWNT";

        // The models that SET_PED_MODEL_IS_SUPPRESSED / SET_VEHICLE_MODEL_IS_SUPPRESSED keep from spawning.
        public static IReadOnlyCollection<int> SuppressedModels => suppressedModels;

        internal static IEnumerable<Entity> All => entities;

        internal static void Reset()
        {
            entities.Clear();
            walls.Clear();
            zones.Clear();
            suppressedModels.Clear();
        }

        internal static T Add<T>(T entity) where T : Entity
        {
            entities.Add(entity);
            return entity;
        }

        internal static void Remove(Entity entity) => entities.Remove(entity);

        public static Ped[] GetAllPeds() => entities.OfType<Ped>().ToArray();
        public static Vehicle[] GetAllVehicles() => entities.OfType<Vehicle>().ToArray();
        public static Prop[] GetAllProps() => entities.OfType<Prop>().ToArray();

        public static Ped[] GetNearbyPeds(Vector3 position, float radius) => GetAllPeds().Where(e => e.IsInRange(position, radius)).ToArray();
        public static Vehicle[] GetNearbyVehicles(Vector3 position, float radius) => GetAllVehicles().Where(e => e.IsInRange(position, radius)).ToArray();
        public static Prop[] GetNearbyProps(Vector3 position, float radius) => GetAllProps().Where(e => e.IsInRange(position, radius)).ToArray();

        public static Ped CreatePed(Model model, Vector3 position, float heading = 0f) => Add(new Ped(model, position, heading));
        public static Vehicle CreateVehicle(Model model, Vector3 position, float heading = 0f) => Add(new Vehicle(model, position, heading));
        public static Prop CreateProp(Model model, Vector3 position, float heading = 0f) => Add(new Prop(model, position, heading));

        public static Vector3 GetNextPositionOnStreet(Vector3 position) => position;

        // A box that stops a raycast with IntersectFlags.Map.
        public static void AddWall(Vector3 min, Vector3 max) => walls.Add((min, max));

        // A named box for GET_NAME_OF_ZONE (the game's short zone names, e.g. "SANDY").
        public static void AddZone(string name, Vector3 min, Vector3 max) => zones.Add((name, min, max));

        internal static string ZoneAt(Vector3 p)
        {
            foreach (var zone in zones)
            {
                if (Inside(p, zone.Min, zone.Max))
                {
                    return zone.Name;
                }
            }
            return CityZone;
        }

        public static RaycastResult Raycast(Vector3 source, Vector3 target, IntersectFlags options)
        {
            return new RaycastResult(options.HasFlag(IntersectFlags.Map) && walls.Any(w => SegmentHitsBox(source, target, w.Min, w.Max)));
        }

        static bool Inside(Vector3 p, Vector3 min, Vector3 max) =>
            p.X >= min.X && p.X <= max.X && p.Y >= min.Y && p.Y <= max.Y && p.Z >= min.Z && p.Z <= max.Z;

        // Slab test: the part of the segment inside each axis' slab must overlap on all three axes.
        static bool SegmentHitsBox(Vector3 from, Vector3 to, Vector3 min, Vector3 max)
        {
            float enter = 0f, leave = 1f;
            float[] start = { from.X, from.Y, from.Z }, end = { to.X, to.Y, to.Z };
            float[] low = { min.X, min.Y, min.Z }, high = { max.X, max.Y, max.Z };
            for (int axis = 0; axis < 3; axis++)
            {
                float delta = end[axis] - start[axis];
                if (delta == 0f)
                {
                    if (start[axis] < low[axis] || start[axis] > high[axis])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (low[axis] - start[axis]) / delta, t2 = (high[axis] - start[axis]) / delta;
                enter = System.Math.Max(enter, System.Math.Min(t1, t2));
                leave = System.Math.Min(leave, System.Math.Max(t1, t2));
                if (enter > leave)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
