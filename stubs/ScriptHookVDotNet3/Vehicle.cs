// Stand-in for ScriptHookVDotNet v3 (GTA V): a vehicle, its seats and the flags the game keeps for it.
using System.Collections.Generic;
using System.Linq;
using GTA.Math;

namespace GTA
{
    public sealed class Vehicle : Entity
    {
        internal readonly List<Ped> PassengerSeats = new List<Ped>();

        internal Vehicle(Model model, Vector3 position, float heading) : base(model, position, heading, 1000)
        {
        }

        // Read by GET_VEHICLE_NUMBER_PLATE_TEXT.
        public string NumberPlate { get; set; } = "";
        public bool IsStolen { get; set; }
        public bool IsAlarmSounding { get; set; }
        public bool PreviouslyOwnedByPlayer { get; set; }
        public bool HasRoof { get; set; } = true;
        public bool IsRegularAutomobile { get; set; } = true;
        /// <summary>
        /// Each vehicle type flag is set by hand, separate from the others and from Model, so a
        /// vehicle can be both a plane and a regular automobile; in the game the type follows from
        /// the model.
        /// </summary>
        public bool IsPlane { get; set; }
        public bool IsHelicopter { get; set; }
        public bool IsSubmarine { get; set; }
        public bool IsMotorcycle { get; set; }
        public bool IsBike { get; set; }
        public bool IsRegularQuadBike { get; set; }
        public bool IsSirenActive { get; set; }
        public bool IsSirenSilent { get; set; }
        public VehicleLockStatus LockStatus { get; set; } = VehicleLockStatus.Unlocked;
        public bool IsConsideredDestroyed => !IsAlive;

        public Ped Driver { get; internal set; }
        public Ped[] Passengers => PassengerSeats.ToArray();
        public Ped[] Occupants => (Driver == null ? PassengerSeats : PassengerSeats.Prepend(Driver)).ToArray();

        internal void Leave(Ped ped)
        {
            if (Driver == ped)
            {
                Driver = null;
            }
            PassengerSeats.Remove(ped);
            ped.Position = Position;
            ped.CurrentVehicle = null;
        }

        // The occupants are left standing where the vehicle was.
        public override void Delete()
        {
            foreach (Ped ped in Occupants)
            {
                Leave(ped);
            }
            base.Delete();
        }
    }
}
