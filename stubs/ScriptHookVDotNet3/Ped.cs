// Stand-in for ScriptHookVDotNet v3 (GTA V): a ped, its tasks and weapons. Action flags are set by the host as the game would.
using System.Collections.Generic;
using GTA.Math;

namespace GTA
{
    /// <summary>
    /// A ped keeps its state in fields. Position and Heading follow CurrentVehicle while the ped
    /// sits in one. Tasks are only recorded by name in TaskInvoker.Current. FightAgainst and
    /// ClearAll set and clear the combat target that IsInCombat reads.
    /// </summary>
    public sealed class Ped : Entity
    {
        internal Ped(Model model, Vector3 position, float heading) : base(model, position, heading, 200)
        {
            Task = new TaskInvoker(this);
            Weapons = new WeaponCollection();
        }

        public TaskInvoker Task { get; }
        public WeaponCollection Weapons { get; }
        public Vehicle CurrentVehicle { get; internal set; }
        // Who the ped fights: set by Task.FightAgainst, cleared by Task.ClearAll.
        internal Ped CombatTarget;
        internal int CombatMovement;

        public override Vector3 Position
        {
            get => CurrentVehicle?.Position ?? base.Position;
            set => base.Position = value;
        }

        public override float Heading
        {
            get => CurrentVehicle?.Heading ?? base.Heading;
            set => base.Heading = value;
        }

        public bool IsShooting { get; set; }
        public bool IsAiming { get; set; }
        public bool IsInCover { get; set; }
        public bool IsJacking { get; set; }
        public bool IsBeingJacked { get; set; }
        public bool IsInMeleeCombat { get; set; }
        public bool IsPerformingStealthKill { get; set; }
        public bool IsTryingToEnterALockedVehicle { get; set; }
        public bool IsWalking { get; set; }
        public bool IsRunning { get; set; }
        public bool IsInCombat => CombatTarget != null;
        public bool IsIdle => !IsInCombat && !IsWalking && !IsRunning && !IsShooting;
        public bool IsOnFoot => CurrentVehicle == null;
        public bool IsInPoliceVehicle => CurrentVehicle != null && policeVehicles.Contains((VehicleHash)CurrentVehicle.Model);

        static readonly HashSet<VehicleHash> policeVehicles = new HashSet<VehicleHash>
        {
            VehicleHash.Police, VehicleHash.Police2, VehicleHash.Police3, VehicleHash.Police4, VehicleHash.Policeb,
            VehicleHash.Sheriff, VehicleHash.Sheriff2, VehicleHash.Riot, VehicleHash.FBI, VehicleHash.FBI2,
        };

        public int Accuracy { get; set; } = 50;
        public int Armor { get; set; }
        public float ArmorFloat { get => Armor; set => Armor = (int)value; }
        public bool CanBeTargetted { get; set; } = true;
        public bool CanFlyThroughWindscreen { get; set; } = true;
        public bool CanRagdoll { get; set; } = true;
        public bool CanSufferCriticalHits { get; set; } = true;
        public bool CanWrithe { get; set; } = true;
        public int FatalInjuryHealthThreshold { get; set; } = 100;
        public FiringPattern FiringPattern { get; set; }
        public RelationshipGroup RelationshipGroup { get; set; }
        public VehicleDrivingFlags VehicleDrivingFlags { get; set; }

        public bool IsInVehicle() => CurrentVehicle != null;

        public bool IsInCombatAgainst(Ped target) => CombatTarget != null && CombatTarget == target;

        public void SetIntoVehicle(Vehicle vehicle, VehicleSeat seat)
        {
            CurrentVehicle?.Leave(this);
            if (seat == VehicleSeat.Driver || (seat == VehicleSeat.Any && vehicle.Driver == null))
            {
                if (vehicle.Driver != null)
                {
                    vehicle.Leave(vehicle.Driver);
                }
                vehicle.Driver = this;
            }
            else
            {
                vehicle.PassengerSeats.Add(this);
            }
            CurrentVehicle = vehicle;
        }

        public override void Delete()
        {
            CurrentVehicle?.Leave(this);
            base.Delete();
        }
    }

    // What a ped was told to do: FightAgainst starts combat, the other tasks are recorded.
    public sealed class TaskInvoker
    {
        readonly Ped ped;

        internal TaskInvoker(Ped ped)
        {
            this.ped = ped;
        }

        public string Current { get; private set; }

        internal void Record(string task) => Current = task;

        public void ClearAll()
        {
            ped.CombatTarget = null;
            Current = null;
        }

        public void FightAgainst(Ped target)
        {
            ped.CombatTarget = target;
            Record(nameof(FightAgainst));
        }

        /// <summary>
        /// These tasks ignore their arguments and only record their name, whereas in the game each
        /// one makes the ped act.
        /// </summary>
        public void FightAgainstHatedTargets(float radius) => Record(nameof(FightAgainstHatedTargets));

        public void CruiseWithVehicle(Vehicle vehicle, float speed, DrivingStyle style) => Record(nameof(CruiseWithVehicle));

        public void DriveTo(Vehicle vehicle, Vector3 target, float radius, float speed, DrivingStyle style) => Record(nameof(DriveTo));

        public void EnterVehicle(Vehicle vehicle, VehicleSeat seat, int timeout, float speed, EnterVehicleFlags flags) => Record(nameof(EnterVehicle));

        public void GuardCurrentPosition() => Record(nameof(GuardCurrentPosition));

        public void RunTo(Vector3 position, bool ignorePaths) => Record(nameof(RunTo));

        public void WanderAround() => Record(nameof(WanderAround));
    }

    public sealed class WeaponCollection
    {
        internal bool InfiniteAmmo;

        public Weapon Current { get; private set; } = new Weapon(WeaponHash.Unarmed);

        /// <summary>
        /// The ammo and isAmmoLoaded arguments are ignored and the weapon is kept only when
        /// equipped, unlike SHVDN, which gives the ped that weapon and ammo.
        /// </summary>
        public Weapon Give(WeaponHash hash, int ammo, bool equipNow, bool isAmmoLoaded)
        {
            Weapon weapon = new Weapon(hash);
            if (equipNow)
            {
                Current = weapon;
            }
            return weapon;
        }
    }

    public sealed class Weapon
    {
        internal Weapon(WeaponHash hash)
        {
            Hash = hash;
        }

        public WeaponHash Hash { get; }

        public static bool operator ==(Weapon weapon, WeaponHash hash) => weapon?.Hash == hash;
        public static bool operator !=(Weapon weapon, WeaponHash hash) => !(weapon == hash);

        public override bool Equals(object obj) => obj is Weapon other && other.Hash == Hash;
        public override int GetHashCode() => (int)Hash;
    }
}
