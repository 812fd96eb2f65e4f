/*
 * Spawns and manages ambient police patrol cars near the player using the GTA scripting API. The
 * constructor first removes leftover police vehicles and peds. OnTick is an event handler, and
 * each call counts as one tick. It adjusts spawn limits by map zone, calls SpawnCopCar when its
 * counter reaches SpawnFrequency, and every 20 ticks walks the tracked cars to set sirens, locks,
 * blips, weapons and crew tasks. All three share one dictionary of cars and crews. Removals are
 * collected in sets during a pass and applied afterwards. Option fields are internal, so other
 * code in the assembly can change them between ticks.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using System;
using System.Collections.Generic;

namespace EPR.AdditionalLogic
{
    class CopPatrolLogic
    {
        // Options
        internal bool SysLoaded = false;
        /// <summary>
        /// Once set by the catch block in OnTick, every later tick skips all work until a new
        /// instance is built.
        /// </summary>
        bool SysFailSafe = false;
        internal bool SysEnabled = false;
        internal bool SysEnabledDuringMissions = false;
        internal bool AISys = false;
        /// <summary>
        /// Upper bound on tracked patrol cars. When AISys is on, OnTick overwrites this every tick
        /// from the player's zone and OnTheRun.
        /// </summary>
        internal int MaxPatrollingCops = 5;
        /// <summary>
        /// Read only by SpawnCopCar. At 3 or more, new crews spawned while OnTheRun get SMGs
        /// instead of nightsticks.
        /// </summary>
        internal int LastWantedLevel = 0;
        /// <summary>
        /// Raises spawn limits, picks the sheriff model pool in the countryside, drives silent
        /// sirens when SirenOTR is set, and lets cops swap nightsticks for SMGs once the player is
        /// wanted.
        /// </summary>
        internal bool OnTheRun = false;
        internal bool LethalForceAuthorized = false;
        /// <summary>
        /// When true, spawning happens only while OnTheRun is also true. Maintenance of existing
        /// cars still runs either way.
        /// </summary>
        internal bool OnlyWorkOnTheRun = false;
        
        /// <summary>
        /// When true, a patrol car runs its lights with the siren silenced while the player is on
        /// the run but not wanted.
        /// </summary>
        internal bool SirenOTR = false;
        internal bool Blips = false;
        internal bool Debug = false;
        /// <summary>
        /// Applied to every tracked car on each 20-tick pass, so changing it takes effect on
        /// existing cars, not only new ones.
        /// </summary>
        internal bool LockedPatrolCars = false;
        /// <summary>
        /// Number of OnTick calls between spawn attempts, compared against Count. When AISys is on,
        /// it is overwritten each tick. Example: 450 means one attempt every 450th tick.
        /// </summary>
        internal int SpawnFrequency = 900;
        /// <summary>
        /// Outer radius for spawn points. SpawnCopCar picks a radius from half this value up to
        /// just below it. Cars farther than twice this value from the player are deleted, so the
        /// default 500 gives 250–499 for spawning and 1000 for despawning.
        /// </summary>
        internal int MaxSpawnDistance = 500;
        // Local Variables
        Dictionary<Vehicle, HashSet<Ped>> patrollingcopcars = new Dictionary<Vehicle, HashSet<Ped>>();
        /// <summary>
        /// Zone codes returned by GET_NAME_OF_ZONE. A player in one of these zones gets lower spawn
        /// limits, and new patrols use sheriff vehicles and sheriff peds instead of city police.
        /// </summary>
        readonly HashSet<string> countrysidezones = new HashSet<string>()
        {
            // ALL SANDY SHORES, GRAPESEED AND PAVONIA ZONES
            "CCREAK", "CANNY", "CALAFB", "BRADT", "BRADP", "PROCOB", "LACT",
            "LDAM", "LAGO", "SANDY", "SANCHIA", "SANAND", "WINDF", "ZANCUDO", "TONGVAH",
            "TONGVAV", "ARMYB", "ALAMO", "DESRT", "TATAMO", "SLAB", "RTRAK", "PALHIGH", "PALMPOW",
            "PALFOR", "PALETO", "PALCOV", "OCEANA", "NCHU",
            "MTJOSE", "MTCHIL", "MTGORDO", "CMSW", "CHU",
            "BANHAMC", "ELGORL", "GALFISH", "GRAPES", "GREATC", "HARMO", "JAIL", "HUMLAB"
        };
        /// <summary>
        /// Every code here is also in countrysidezones. So a player in, for example, MTCHIL follows
        /// the mountain and countryside branch: 1 car per 3000 ticks on the run, otherwise 0 cars.
        /// </summary>
        readonly HashSet<string> mountainzones = new HashSet<string>()
        {
            "MTJOSE", "MTGORDO", "MTCHIL"
        };
        /// <summary>
        /// One shared generator, used for spawn distance and for vehicle and ped model picks.
        /// </summary>
        readonly Random newrandom = new Random();
        /// <summary>
        /// Ticks since the last spawn attempt. It resets to 0 when it reaches SpawnFrequency.
        /// </summary>
        int Count = 0;
        /// <summary>
        /// Ticks since the last maintenance pass over the tracked cars. That pass runs once it
        /// reaches 20 and the dictionary is non-empty.
        /// </summary>
        int Count2 = 0;

        // Constructor
        internal CopPatrolLogic()
        {
            // Runs once per instance, so a fresh instance starts with no stray persistent police
            // entities that the new, empty dictionary would never manage.
            Setup();
        }

        // Methods
        void Setup()
        {
            // Removes persistent vehicles of the police models this class spawns, but only when no
            // mission is active, so mission-owned police cars survive. It also removes any vehicle
            // whose blip carries the name SpawnCopCar gives its patrol blips, even during a
            // mission.
            foreach (Entity entity in World.GetAllVehicles())
            {
                if (entity.IsPersistent == true && Game.IsMissionActive == false)
                {
                    if (entity.Model == VehicleHash.Police || entity.Model == VehicleHash.Police2 || entity.Model == VehicleHash.Police3
                        || entity.Model == VehicleHash.Policeb || entity.Model == VehicleHash.Sheriff
                        || entity.Model == VehicleHash.Sheriff2)
                    {
                        entity.Delete();
                    }
                }
                if (entity.AttachedBlip != null)
                {
                    if (entity.AttachedBlip.Name == "Police Patrol Car")
                    {
                        entity.Delete();
                    }
                }
            }
            // Same clean-up for persistent peds of the four cop and sheriff models this class
            // spawns, again skipped while a mission runs.
            foreach (Ped entity in World.GetAllPeds())
            {
                if (entity.IsPersistent == true && Game.IsMissionActive == false)
                {
                    if (entity.Model == PedHash.Cop01SMY || entity.Model == PedHash.Cop01SFY || entity.Model == PedHash.Sheriff01SMY
                        || entity.Model == PedHash.Sheriff01SFY)
                    {
                        entity.Delete();
                    }
                }
            }
        }


        // On Tick Logic
        internal void OnTick(object sender, EventArgs e)
        {
            try
            {
                if (SysFailSafe == false)
                {
                    // Collected instead of removed in place, because patrollingcopcars is being
                    // enumerated below and a Dictionary cannot be changed during a foreach. Both
                    // sets are applied after all loops.
                    HashSet<Vehicle> VehiclesToDelete = new HashSet<Vehicle>();
                    HashSet<Vehicle> VehiclesToUnpersist = new HashSet<Vehicle>();

                    // The else branch runs when the system is disabled, paused or loading. It
                    // queues every tracked car for deletion.
                    if (SysEnabled == true && !Game.IsPaused && !Game.IsLoading)
                    {

                        // During a mission, nothing below runs unless SysEnabledDuringMissions is
                        // set. No spawning happens, and tracked cars are neither cleared nor
                        // respawned here.
                        if (Game.IsMissionActive == false || SysEnabledDuringMissions == true)
                        {

                            // On player death, every crew is deleted at once and every car is
                            // queued. The dictionary is emptied later, in the VehiclesToDelete
                            // pass.
                            if (Game.Player.Character.IsAlive == false)
                            {
                                foreach (KeyValuePair<Vehicle, HashSet<Ped>> copcarsandcops in patrollingcopcars)
                                {
                                    if (copcarsandcops.Key != null && copcarsandcops.Value != null)
                                    {
                                        VehiclesToDelete.Add(copcarsandcops.Key);
                                        foreach (Ped copped in copcarsandcops.Value)
                                        {
                                            copped?.Delete();
                                        }
                                    }
                                }
                            }
                            // With AISys on, zone and OnTheRun override MaxPatrollingCops and
                            // SpawnFrequency on every tick, so manual values for those two fields
                            // have no lasting effect.
                            if (AISys == true)
                            {
                                // Zone is read from the player's current position each tick.
                                // SpawnCopCar reads it again on its own.
                                string zone = Function.Call<string>(Hash.GET_NAME_OF_ZONE, Game.Player.Character.Position.X, Game.Player.Character.Position.Y, Game.Player.Character.Position.Z);
                                if (!mountainzones.Contains(zone)) // 7 Max Cops & Frequency Of 300/5 Seconds When OTR / 5 Max Cops & 450/7.5 Longer Frequency When Not OTR
                                {
                                    // Countryside outside the mountains: 4 cars every 600 ticks on
                                    // the run, 2 every 900 otherwise.
                                    if (countrysidezones.Contains(zone))
                                    {
                                        if (OnTheRun)
                                        {
                                            MaxPatrollingCops = 4;
                                            SpawnFrequency = 600;
                                        }
                                        else
                                        {
                                            MaxPatrollingCops = 2;
                                            SpawnFrequency = 900;
                                        }
                                    }
                                    else
                                    {
                                        if (OnTheRun)
                                        {
                                            MaxPatrollingCops = 7;
                                            SpawnFrequency = 300;
                                        }
                                        else
                                        {
                                            MaxPatrollingCops = 5;
                                            SpawnFrequency = 450;
                                        }

                                    }
                                } // 1 Max & 3000 Frequency Not OTR / 2 Max, 2000 Frequency, When OTR & Mountains
                                else
                                {
                                    // In mountain zones, which are all also countryside, OTR gives
                                    // 1 car per 3000 ticks and otherwise 0. With a limit of 0 the
                                    // spawn check below never passes.
                                    if (countrysidezones.Contains(zone))
                                    {
                                        if (OnTheRun)
                                        {
                                            MaxPatrollingCops = 1;
                                            SpawnFrequency = 3000;
                                        }
                                        else
                                        {
                                            MaxPatrollingCops = 0;
                                            SpawnFrequency = 9999;
                                        }
                                    }
                                    else
                                    {
                                        if (OnTheRun)
                                        {
                                            MaxPatrollingCops = 2;
                                            SpawnFrequency = 2000;
                                        }
                                        else
                                        {
                                            MaxPatrollingCops = 1;
                                            SpawnFrequency = 3000;
                                        }

                                    }
                                }
                            }
                            // Counts every active tick, whether or not AISys ran. Spawn timing
                            // therefore depends on how often OnTick is called.
                            Count++;
                            if (Count >= SpawnFrequency)
                            {
                                Count = 0;
                                if (Debug)
                                {
                                    Notification.Show("Max: " + MaxPatrollingCops + ". Current Count: " + patrollingcopcars.Count, false);
                                }
                                // New patrols appear only while the player has no wanted level.
                                // SpawnCopCar checks the count again and also requires the player
                                // to be alive.
                                if (patrollingcopcars.Count < MaxPatrollingCops && Game.Player.WantedLevel == 0)
                                {
                                    if (Debug)
                                    {
                                        Notification.Show("Spawning new patrol car.");
                                    }
                                    // Both branches call SpawnCopCar. The second is taken only
                                    // when OnlyWorkOnTheRun is set and the player is on the run.
                                    if (OnlyWorkOnTheRun == false)
                                    {
                                        SpawnCopCar();
                                    }
                                    else if (OnlyWorkOnTheRun == true && OnTheRun == true)
                                    {
                                        SpawnCopCar();
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Only cars are queued here, while crews are deleted immediately. The
                        // car's current occupants are deleted again in the VehiclesToDelete pass.
                        if (patrollingcopcars.Count > 0)
                        {
                            foreach (KeyValuePair<Vehicle, HashSet<Ped>> copcarsandcops in patrollingcopcars)
                            {
                                if (copcarsandcops.Key != null && copcarsandcops.Value != null)
                                {
                                    Vehicle copcarstoremove = copcarsandcops.Key;
                                    if (copcarstoremove != null)
                                    {
                                        foreach (Ped copped in copcarsandcops.Value)
                                        {
                                            copped?.Delete();
                                        }
                                        VehiclesToDelete.Add(copcarstoremove);
                                    }
                                }
                            }
                        }
                    }
                    // This counter runs even when spawning is off, so maintenance and despawning
                    // continue in every branch that reaches this point.
                    Count2++;
                    if (patrollingcopcars.Count > 0 && Count2 >= 20)
                    {
                        Count2 = 0;
                        foreach (KeyValuePair<Vehicle, HashSet<Ped>> copcarsandcops in patrollingcopcars)
                        {
                            if (copcarsandcops.Key != null && copcarsandcops.Value != null)
                            {
                                Vehicle PatrollingCopCar = copcarsandcops.Key;
                                if (PatrollingCopCar != null)
                                {
                                    // Silent lights are managed only while the player is not
                                    // wanted. Once wanted, the silence is lifted but the siren is
                                    // left as it is.
                                    if (Game.Player.WantedLevel == 0)
                                    {
                                        // Toggles only when the state differs, so an already
                                        // matching siren is not reset each pass.
                                        if (SirenOTR == true)
                                        {
                                            if (OnTheRun == true)
                                            {
                                                if (PatrollingCopCar.IsSirenActive == false)
                                                {
                                                    PatrollingCopCar.IsSirenActive = true;
                                                    PatrollingCopCar.IsSirenSilent = true;
                                                }
                                            }
                                            else
                                            {
                                                if (PatrollingCopCar.IsSirenActive == true)
                                                {
                                                    PatrollingCopCar.IsSirenActive = false;
                                                    PatrollingCopCar.IsSirenSilent = false;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (PatrollingCopCar.IsSirenActive == true)
                                            {
                                                PatrollingCopCar.IsSirenActive = false;
                                                PatrollingCopCar.IsSirenSilent = false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        PatrollingCopCar.IsSirenSilent = false;
                                    }
                                    // Set every pass, so a toggle of LockedPatrolCars applies to
                                    // cars already on the road.
                                    if (LockedPatrolCars == true)
                                    {
                                        PatrollingCopCar.LockStatus = VehicleLockStatus.LockedForPlayer;
                                    }
                                    else
                                    {
                                        PatrollingCopCar.LockStatus = VehicleLockStatus.Unlocked;
                                    }
                                    // A car stops being managed if it is wrecked, the player is
                                    // driving or riding it, or none of its crew is alive. It is
                                    // then handed back to the game as a non-persistent entity
                                    // instead of being deleted.
                                    if (PatrollingCopCar.IsConsideredDestroyed || Game.Player.Character?.CurrentVehicle == PatrollingCopCar || !AreCopsAlive(copcarsandcops.Value))
                                    {
                                        if (PatrollingCopCar?.AttachedBlip != null)
                                        {
                                            PatrollingCopCar?.AttachedBlip?.Delete();
                                        }
                                        // Its crew is also unpersisted but not deleted, so the
                                        // game may clean up car and bodies on its own schedule.
                                        VehiclesToUnpersist.Add(PatrollingCopCar);
                                        foreach (Ped copped in copcarsandcops.Value)
                                        {
                                            copped.IsPersistent = false;
                                        }
                                    }
                                    else
                                    {
                                        // Keeps the blip in step with the Blips option each pass,
                                        // adding one to cars spawned while blips were off.
                                        if (Blips == true)
                                        {
                                            if (PatrollingCopCar?.AttachedBlip == null)
                                            {
                                                Blip blipthing = PatrollingCopCar?.AddBlip();
                                                blipthing.Sprite = BlipSprite.PoliceCarDot;
                                                blipthing.Color = BlipColor.RadarCop;
                                                blipthing.Name = "Police Patrol Car";
                                                blipthing.IsShortRange = true;
                                            }
                                        }
                                        else
                                        {
                                            if (PatrollingCopCar?.AttachedBlip != null)
                                            {
                                                PatrollingCopCar?.AttachedBlip?.Delete();
                                            }
                                        }
                                    }
                                    foreach (Ped copped in copcarsandcops.Value)
                                    {
                                        // Upgrade happens only for a cop still holding a
                                        // nightstick, and only while the player is wanted and
                                        // either lethal force is allowed or the player is on the
                                        // run. The SMG is given once and then has infinite ammo.
                                        if (LethalForceAuthorized == true || OnTheRun == true)
                                        {
                                            if (Game.Player.WantedLevel >= 1)
                                            {
                                                if (copped.Weapons.Current == WeaponHash.Nightstick)
                                                {
                                                    copped.Weapons.Give(WeaponHash.SMG, 9999, true, false);
                                                    Function.Call(Hash.SET_PED_INFINITE_AMMO, copped.Handle, true, WeaponHash.SMG);
                                                }
                                            }
                                        }
                                        // A cop still fighting the player after the wanted level
                                        // drops to 0 has all tasks cleared, so the crew stops
                                        // attacking.
                                        if (copped.IsInCombatAgainst(Game.Player.Character) && Game.Player.WantedLevel == 0)
                                        {
                                            copped.Task.ClearAll();
                                        }
                                        // A cop standing outside the car and not fighting or
                                        // walking is sent back in. The first such cop takes the
                                        // driver seat if it is empty, and later ones take the
                                        // passenger seat.
                                        if (copped.IsInVehicle() == false && !copped.IsInCombat && !copped.IsWalking)
                                        {
                                            if (PatrollingCopCar.Driver == null)
                                            {
                                                copped.Task.EnterVehicle(PatrollingCopCar, VehicleSeat.Driver, -1, 1f, EnterVehicleFlags.None);
                                            }
                                            else
                                            {
                                                copped.Task.EnterVehicle(PatrollingCopCar, VehicleSeat.Passenger, -1, 1f, EnterVehicleFlags.None);
                                            }
                                        }
                                    }
                                    // Example: with MaxSpawnDistance 500, a car more than 1000
                                    // units from the player is deleted with its crew, freeing a
                                    // slot for a closer spawn.
                                    if (PatrollingCopCar.Position.DistanceTo(Game.Player.Character.Position) > MaxSpawnDistance * 2)
                                    {
                                        foreach (Ped copped2 in copcarsandcops.Value)
                                        {
                                            copped2?.Delete();
                                        }
                                        VehiclesToDelete.Add(PatrollingCopCar);
                                    }
                                }
                            }
                        }
                    }
                    // Deletes each car's current occupants, whoever they are, then drops the car
                    // from tracking and deletes it.
                    if (VehiclesToDelete.Count > 0)
                    {
                        foreach (Vehicle vehicle in VehiclesToDelete)
                        {
                            foreach (Ped ped in vehicle.Occupants)
                            {
                                ped?.Delete();
                            }
                            patrollingcopcars.Remove(vehicle);
                            vehicle?.Delete();
                            if (Debug)
                            {
                                Notification.Show("Despawning Patrol Car. Current Patrol Cars Left: " + patrollingcopcars.Count.ToString());
                            }
                        }
                    }
                    // Unpersisted cars are only dropped from tracking and left in the world. Their
                    // crews were unpersisted in the pass above.
                    if (VehiclesToUnpersist.Count > 0)
                    {
                        foreach (Vehicle vehicle in VehiclesToUnpersist)
                        {
                            patrollingcopcars.Remove(vehicle);
                            vehicle.IsPersistent = false;
                            if (Debug)
                            {
                                Notification.Show("Unpersisting Patrol Car. Current Patrol Cars Left: " + patrollingcopcars.Count.ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception E)
            {
                // Any exception in a tick disables the whole system for the rest of this
                // instance's life. Shows the stack trace and two notices to the player.
                SysFailSafe = true;
                Notification.Show(E.StackTrace.ToString());
                Notification.Show("~y~Error Occurred, Please report this to DraviTra, the developer of the mod!");
                Notification.Show("Mod Crash Prevention has been activated: Permanently Disabling Police Patrols Logic For This Session. Reload the mod or restart the game to re-enable.");
            }
        }
        // Other Methods
        bool AreCopsAlive(HashSet<Ped> cops)
        {
            // Returns true as soon as one crew member is alive. An empty set or an all-dead crew
            // gives false, which makes OnTick release the car.
            if (cops.Count > 0)
            {
                foreach (Ped cop in cops)
                {
                    if (cop.IsAlive)
                    {
                        return true;
                    }
                }
            }
            else
            {
                return false;
            }
            return false;
        }
        /// <summary>
        /// Creates one patrol vehicle on a street near the player, mans it and registers it in
        /// patrollingcopcars. If the spot is visible or crowded, the vehicle is removed again.
        /// </summary>
        void SpawnCopCar()
        {
            if (patrollingcopcars.Count < MaxPatrollingCops && Game.Player.Character.IsAlive)
            {
                // Random.Next excludes its upper bound. With MaxSpawnDistance 500, the radius is
                // 250–499 around the player, then snapped to the next street position.
                Vector3 SpawnPos = World.GetNextPositionOnStreet(Game.Player.Character.Position.Around(newrandom.Next(MaxSpawnDistance / 2, MaxSpawnDistance)));

                string zone = Function.Call<string>(Hash.GET_NAME_OF_ZONE, Game.Player.Character.Position.X, Game.Player.Character.Position.Y, Game.Player.Character.Position.Z);
                Vehicle copcar;
                bool isenforcement = false;
                // City zones: Next(1, 4) yields 1–3, so Police, Police2 and Police3 are each
                // equally likely, and all carry a two-person crew.
                if (!countrysidezones.Contains(zone))
                {
                    int modelchoice = newrandom.Next(1, 4);
                    if (modelchoice == 1)
                    {
                        copcar = World.CreateVehicle(VehicleHash.Police, SpawnPos);
                    }
                    else if (modelchoice == 2)
                    {
                        copcar = World.CreateVehicle(VehicleHash.Police2, SpawnPos);
                    }
                    else
                    {
                        copcar = World.CreateVehicle(VehicleHash.Police3, SpawnPos);
                    }
                    isenforcement = true;
                }
                else
                {
                    // Countryside on the run: Sheriff, Sheriff2 or Policeb, one third each. Only
                    // the two sheriff cars count as two-crew vehicles.
                    if (OnTheRun)
                    {
                        int modelchoice = newrandom.Next(1, 4);
                        if (modelchoice == 1)
                        {
                            copcar = World.CreateVehicle(VehicleHash.Sheriff, SpawnPos);
                            isenforcement = true;
                        }
                        else if (modelchoice == 2)
                        {
                            copcar = World.CreateVehicle(VehicleHash.Sheriff2, SpawnPos);
                            isenforcement = true;
                        }
                        else
                        {
                            // Policeb is the motorbike model, so isenforcement stays false and the
                            // single-rider branch below is used.
                            copcar = World.CreateVehicle(VehicleHash.Policeb, SpawnPos);
                            isenforcement = false;
                        }
                    }
                    else
                    {
                        // Countryside and not on the run: Next(1, 3) yields 1 or 2, so the pick is
                        // Sheriff or Policeb at 50% each.
                        int modelchoice = newrandom.Next(1, 3);
                        if (modelchoice == 1)
                        {
                            copcar = World.CreateVehicle(VehicleHash.Sheriff, SpawnPos);
                            isenforcement = true;
                        }
                        else
                        {
                            copcar = World.CreateVehicle(VehicleHash.Policeb, SpawnPos);
                            isenforcement = false;
                        }
                    }
                }
                // The vehicle already exists at this point. A spot within 100 units of any tracked
                // car, or a vehicle visible on screen, leads to its deletion at the end.
                bool TooClose = false;
                if (patrollingcopcars.Count > 0)
                {
                    foreach (KeyValuePair<Vehicle, HashSet<Ped>> copcarsandcops in patrollingcopcars)
                    {
                        if (copcarsandcops.Key != null && copcarsandcops.Value != null)
                        {
                            Vehicle PatrollingCopCar = copcarsandcops.Key;
                            if (PatrollingCopCar != null)
                            {
                                if (Vector3.Distance(SpawnPos, PatrollingCopCar.Position) < 100)
                                {
                                    TooClose = true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    TooClose = false;
                }
                if (!copcar.IsOnScreen && TooClose == false)
                {
                    // Two-crew branch. Both peds use the city cop models or the sheriff models
                    // according to zone, and each one's sex is picked 50/50 on its own.
                    if (isenforcement == true)
                    {
                        Ped firstcop;
                        if (!countrysidezones.Contains(zone))
                        {
                            int modelchoice = newrandom.Next(1, 3);
                            if (modelchoice == 1)
                            {
                                firstcop = World.CreatePed(PedHash.Cop01SMY, SpawnPos);
                            }
                            else
                            {
                                firstcop = World.CreatePed(PedHash.Cop01SFY, SpawnPos);
                            }
                        }
                        else
                        {
                            int modelchoice = newrandom.Next(1, 3);
                            if (modelchoice == 1)
                            {
                                firstcop = World.CreatePed(PedHash.Sheriff01SMY, SpawnPos);
                            }
                            else
                            {
                                firstcop = World.CreatePed(PedHash.Sheriff01SFY, SpawnPos);
                            }
                        }
                        Ped secondcop;
                        if (!countrysidezones.Contains(zone))
                        {
                            int modelchoice = newrandom.Next(1, 3);
                            if (modelchoice == 1)
                            {
                                secondcop = World.CreatePed(PedHash.Cop01SMY, SpawnPos);
                            }
                            else
                            {
                                secondcop = World.CreatePed(PedHash.Cop01SFY, SpawnPos);
                            }
                        }
                        else
                        {
                            int modelchoice = newrandom.Next(1, 3);
                            if (modelchoice == 1)
                            {
                                secondcop = World.CreatePed(PedHash.Sheriff01SMY, SpawnPos);
                            }
                            else
                            {
                                secondcop = World.CreatePed(PedHash.Sheriff01SFY, SpawnPos);
                            }
                        }
                        // Marks both peds as cops before seating them. The driver gets the cruise
                        // task and the passenger rides along.
                        Function.Call(Hash.SET_PED_AS_COP, firstcop.Handle, true);
                        Function.Call(Hash.SET_PED_AS_COP, secondcop.Handle, true);
                        firstcop.SetIntoVehicle(copcar, VehicleSeat.Driver);
                        secondcop.SetIntoVehicle(copcar, VehicleSeat.Passenger);
                        // Persistence keeps the game from removing these entities. OnTick is then
                        // responsible for deleting or unpersisting them.
                        firstcop.IsPersistent = true;
                        secondcop.IsPersistent = true;
                        copcar.IsPersistent = true;
                        firstcop.Task.CruiseWithVehicle(copcar, 30, DrivingStyle.Normal);
                        // Weapons are fixed at spawn: SMGs only when on the run with
                        // LastWantedLevel at 3 or more, nightsticks in every other case. OnTick
                        // can later upgrade nightsticks.
                        if (OnTheRun)
                        {
                            if (SirenOTR == true)
                            {
                                copcar.IsSirenActive = true;
                                copcar.IsSirenSilent = true;
                            }
                            if (LastWantedLevel >= 3)
                            {
                                firstcop.Weapons.Give(WeaponHash.SMG, 9999, true, false);
                                secondcop.Weapons.Give(WeaponHash.SMG, 9999, true, false);
                                Function.Call(Hash.SET_PED_INFINITE_AMMO, firstcop.Handle, true, WeaponHash.SMG);
                                Function.Call(Hash.SET_PED_INFINITE_AMMO, secondcop.Handle, true, WeaponHash.SMG);
                            }
                            else
                            {
                                firstcop.Weapons.Give(WeaponHash.Nightstick, 9999, true, false);
                                secondcop.Weapons.Give(WeaponHash.Nightstick, 9999, true, false);
                                Function.Call(Hash.SET_PED_INFINITE_AMMO, firstcop.Handle, true, WeaponHash.Nightstick);
                                Function.Call(Hash.SET_PED_INFINITE_AMMO, secondcop.Handle, true, WeaponHash.Nightstick);
                            }
                        }
                        else
                        {
                            firstcop.Weapons.Give(WeaponHash.Nightstick, 9999, true, false);
                            secondcop.Weapons.Give(WeaponHash.Nightstick, 9999, true, false);
                            Function.Call(Hash.SET_PED_INFINITE_AMMO, firstcop.Handle, true, WeaponHash.Nightstick);
                            Function.Call(Hash.SET_PED_INFINITE_AMMO, secondcop.Handle, true, WeaponHash.Nightstick);
                        }

                        // Uses the same blip name that Setup searches for, so these cars are found
                        // and removed when a new instance starts.
                        if (Blips == true)
                        {
                            Blip blipthing = copcar.AddBlip();
                            blipthing.Sprite = BlipSprite.PoliceCarDot;
                            blipthing.Color = BlipColor.RadarCop;
                            blipthing.Name = "Police Patrol Car";
                            blipthing.IsShortRange = true;
                        }
                        // Adds the vehicle as a new key. Both crew peds are stored so OnTick can
                        // check whether they are alive and give them tasks.
                        patrollingcopcars.Add(copcar, new HashSet<Ped>());
                        patrollingcopcars[copcar].Add(firstcop);
                        patrollingcopcars[copcar].Add(secondcop);
                    }
                    else
                    {
                        // Single-rider branch for the motorbike, used only in countryside zones,
                        // with one sheriff ped of random sex.
                        Ped firstcop;
                        if (!countrysidezones.Contains(zone))
                        {
                            int modelchoice = newrandom.Next(1, 3);
                            if (modelchoice == 1)
                            {
                                firstcop = World.CreatePed(PedHash.Cop01SMY, SpawnPos);
                            }
                            else
                            {
                                firstcop = World.CreatePed(PedHash.Cop01SFY, SpawnPos);
                            }
                        }
                        else
                        {
                            int modelchoice = newrandom.Next(1, 3);
                            if (modelchoice == 1)
                            {
                                firstcop = World.CreatePed(PedHash.Sheriff01SMY, SpawnPos);
                            }
                            else
                            {
                                firstcop = World.CreatePed(PedHash.Sheriff01SFY, SpawnPos);
                            }
                        }
                        Function.Call(Hash.SET_PED_AS_COP, firstcop.Handle, true);
                        firstcop.SetIntoVehicle(copcar, VehicleSeat.Driver);
                        firstcop.IsPersistent = true;
                        copcar.IsPersistent = true;
                        // Only this single rider gets the StopAtTrafficLights flag. The two-crew
                        // driver keeps the plain Normal driving style.
                        firstcop.VehicleDrivingFlags = VehicleDrivingFlags.StopAtTrafficLights;
                        firstcop.Task.CruiseWithVehicle(copcar, 30, DrivingStyle.Normal);
                        if (OnTheRun)
                        {
                            if (SirenOTR == true)
                            {
                                copcar.IsSirenActive = true;
                                copcar.IsSirenSilent = true;
                            }
                            if (LastWantedLevel >= 3)
                            {
                                firstcop.Weapons.Give(WeaponHash.SMG, 9999, true, false);
                                Function.Call(Hash.SET_PED_INFINITE_AMMO, firstcop.Handle, true, WeaponHash.SMG);
                            }
                            else
                            {
                                firstcop.Weapons.Give(WeaponHash.Nightstick, 9999, true, false);
                                Function.Call(Hash.SET_PED_INFINITE_AMMO, firstcop.Handle, true, WeaponHash.Nightstick);
                            }
                        }
                        else
                        {
                            firstcop.Weapons.Give(WeaponHash.Nightstick, 9999, true, false);
                            Function.Call(Hash.SET_PED_INFINITE_AMMO, firstcop.Handle, true, WeaponHash.Nightstick);
                        }

                        if (Blips == true)
                        {
                            Blip blipthing = copcar.AddBlip();
                            blipthing.Sprite = BlipSprite.PoliceCarDot;
                            blipthing.Color = BlipColor.RadarCop;
                            blipthing.Name = "Police Patrol Car";
                            blipthing.IsShortRange = true;
                        }
                        // The stored set holds one ped, so AreCopsAlive releases the bike as soon
                        // as this rider dies.
                        patrollingcopcars.Add(copcar, new HashSet<Ped>());
                        patrollingcopcars[copcar].Add(firstcop);
                    }
                }
                else
                {
                    // Rejected spawns delete only the vehicle. No peds were created yet, and the
                    // next attempt waits another full SpawnFrequency.
                    copcar.Delete();
                }
            }
        }
    }
}
