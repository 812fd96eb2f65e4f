/*
 * Spawns and removes police roadblocks around the player, all through OnTick. On each call OnTick
 * can retune the roadblock cap and interval from the player's zone (when AISys is set) and counts
 * calls while OnTheRun is set. When the count reaches the interval, the player has no wanted level
 * and the cap has room, it calls SpawnRoadBlock. Each roadblock is stored under its first car
 * together with every car and cop spawned for it. OnTick deletes all of a roadblock's entities
 * when the run ends, the player gets far from it or the system is off. Any exception switches this
 * logic off for the rest of the session.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using System;
using System.Collections.Generic;

namespace EPR.AdditionalLogic
{
    class RoadBlockLogic
    {
        // Options
        bool SysFailSafe = false;
        internal bool SysEnabled = false;
        internal bool SysEnabledDuringMissions = false;
        internal bool AISys = false;
        internal bool OnTheRun = false;
        internal bool RoadBlockBlipsActive = false;
        internal bool Debug = false;
        /// <summary>
        /// While AISys is set, OnTick overwrites MaxRoadBlocks and RoadblockFrequency from the zone
        /// on every call, so values given here or from outside hold only while AISys is off.
        /// </summary>
        internal int MaxRoadBlocks = 5;
        /// <summary>
        /// Counted in OnTick calls, not seconds: Count must reach this value before a spawn is
        /// tried.
        /// </summary>
        internal int RoadblockFrequency = 900;
        /// <summary>
        /// SpawnRoadBlock picks a distance between half of this and this value. OnTick removes a
        /// roadblock whose first car is more than twice this from the player, which is 1000 at the
        /// default of 500.
        /// </summary>
        internal int MaxSpawnDistance = 500;
        // Local Variables
        Dictionary<Vehicle, HashSet<Entity>> roadblocks = new Dictionary<Vehicle, HashSet<Entity>>();
        /// <summary>
        /// Zone short names as GET_NAME_OF_ZONE returns them. A zone in this set gets sheriff cars
        /// and peds in SpawnRoadBlock and, with AISys, the countryside cap and interval.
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
        /// All three names are also in countrysidezones, so OnTick must test this set first, or the
        /// mountains would get the countryside values.
        /// </summary>
        readonly HashSet<string> mountainzones = new HashSet<string>()
        {
            "MTJOSE", "MTGORDO", "MTCHIL"
        };
        readonly Random newrandom = new Random();
        /// <summary>
        /// OnTick calls since the last spawn attempt. It goes back to zero at each attempt, even
        /// one that spawns nothing.
        /// </summary>
        int Count = 0;

        // On Tick Logic
        internal void OnTick(object sender, EventArgs e)
        {
            try
            {
                if (SysFailSafe == false)
                {
                    // Removals are gathered here and done after the loop, because removing from
                    // roadblocks while enumerating it would throw.
                    HashSet<Vehicle> RoadBlocksToRemove = new HashSet<Vehicle>();

                    // If the system is off or the player is dead, the else branch marks every
                    // roadblock for removal.
                    if (SysEnabled == true && Game.Player.Character.IsAlive == true)
                    {
                        // When the game is paused, loading or in a mission that is not allowed,
                        // this call neither spawns nor removes anything, so existing roadblocks
                        // stay.
                        if (!Game.IsPaused && !Game.IsLoading && (Game.IsMissionActive == false || SysEnabledDuringMissions == true))
                        {
                            if (AISys == true)
                            {
                                // Read on every call from the player's position, so the cap
                                // follows the player across zones.
                                string zone = Function.Call<string>(Hash.GET_NAME_OF_ZONE, Game.Player.Character.Position.X, Game.Player.Character.Position.Y, Game.Player.Character.Position.Z);
                                if (OnTheRun == false) // No Roadblocks When Not OTR
                                {
                                    // A cap of 0 keeps roadblocks.Count < MaxRoadBlocks false, so
                                    // no spawn can happen.
                                    MaxRoadBlocks = 0;
                                    RoadblockFrequency = 9999;
                                }
                                else if (mountainzones.Contains(zone)) // 1 Max & 1800 Frequency In The Mountains
                                {
                                    MaxRoadBlocks = 1;
                                    RoadblockFrequency = 1800;
                                }
                                else if (countrysidezones.Contains(zone)) // 2 Max & 1200 Frequency In The Countryside
                                {
                                    MaxRoadBlocks = 2;
                                    RoadblockFrequency = 1200;
                                }
                                else // 4 Max & 600/10 Seconds Frequency In The City
                                {
                                    MaxRoadBlocks = 4;
                                    RoadblockFrequency = 600;
                                }
                            }
                            if (OnTheRun == true)
                            {
                                // With the city interval of 600, the 600th call sets Count back to
                                // 0 and tries one spawn.
                                Count++;
                                if (Count >= RoadblockFrequency)
                                {
                                    Count = 0;
                                    // If the player is wanted or the cap is full, this attempt is
                                    // lost, and the next one waits a full interval.
                                    if (roadblocks.Count < MaxRoadBlocks && Game.Player.WantedLevel == 0)
                                    {
                                        SpawnRoadBlock();
                                    }
                                }
                            }
                            foreach (KeyValuePair<Vehicle, HashSet<Entity>> roadblock in roadblocks)
                            {
                                Vehicle RoadBlockCar = roadblock.Key;
                                // Distance is measured from the first car only, and the rest of
                                // the roadblock is removed with it.
                                if (OnTheRun == false || RoadBlockCar.Position.DistanceTo(Game.Player.Character.Position) > MaxSpawnDistance * 2)
                                {
                                    RoadBlocksToRemove.Add(RoadBlockCar);
                                }
                                else if (RoadBlockBlipsActive == true)
                                {
                                    // Only the key car gets a blip, and only once, so turning
                                    // blips on shows them for existing roadblocks on the next
                                    // call.
                                    if (RoadBlockCar.AttachedBlip == null)
                                    {
                                        AddRoadBlockBlip(RoadBlockCar);
                                    }
                                }
                                else
                                {
                                    // Turning blips off deletes each first car's blip; the null
                                    // check covers a car that has none.
                                    RoadBlockCar.AttachedBlip?.Delete();
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (Vehicle RoadBlockCar in roadblocks.Keys)
                        {
                            RoadBlocksToRemove.Add(RoadBlockCar);
                        }
                    }
                    foreach (Vehicle RoadBlockCar in RoadBlocksToRemove)
                    {
                        // Every car and cop in the set is deleted, not just the key car.
                        foreach (Entity entity in roadblocks[RoadBlockCar])
                        {
                            entity?.Delete();
                        }
                        roadblocks.Remove(RoadBlockCar);
                        if (Debug)
                        {
                            Notification.Show("Removing Roadblock. Current Roadblocks Left: " + roadblocks.Count.ToString());
                        }
                    }
                }
            }
            catch (Exception E)
            {
                // Once this is set, every later call skips the whole body; nothing in this class
                // sets it back.
                SysFailSafe = true;
                Notification.Show(E.StackTrace.ToString());
                Notification.Show("~y~Error Occurred, Please report this to DraviTra, the developer of the mod!");
                Notification.Show("Mod Crash Prevention has been activated: Permanently Disabling Roadblock Logic For This Session. Reload the mod or restart the game to re-enable.");
            }
        }
        // Other Methods
        void AddRoadBlockBlip(Vehicle RoadBlockCar)
        {
            Blip blipthing = RoadBlockCar.AddBlip();
            blipthing.Sprite = BlipSprite.PoliceCarDot;
            blipthing.Color = BlipColor.RadarCop;
            blipthing.Name = "Police Roadblock";
            // A short-range blip shows on the radar only when the player is near it.
            blipthing.IsShortRange = true;
        }
        void SpawnRoadBlock()
        {
            // Random.Next leaves out its upper bound, so at 500 the point lies 250 to 499 units
            // from the player. GetNextPositionOnStreet then moves it onto a street.
            Vector3 SpawnPos = World.GetNextPositionOnStreet(Game.Player.Character.Position.Around(newrandom.Next(MaxSpawnDistance / 2, MaxSpawnDistance)));
            // The spawn is given up if any existing first car is within 100 units of the point.
            // Count has already been reset, so the next try waits a full interval.
            foreach (Vehicle RoadBlockCar in roadblocks.Keys)
            {
                if (Vector3.Distance(SpawnPos, RoadBlockCar.Position) < 100)
                {
                    return;
                }
            }

            // The zone is taken at the player, not at the spawn point, so a roadblock up to
            // MaxSpawnDistance away still uses the player's zone for its models.
            string zone = Function.Call<string>(Hash.GET_NAME_OF_ZONE, Game.Player.Character.Position.X, Game.Player.Character.Position.Y, Game.Player.Character.Position.Z);
            bool countryside = countrysidezones.Contains(zone);
            // Whole degrees from 0 to 359.
            float heading = newrandom.Next(0, 360);
            Vehicle firstcar;
            if (!countryside)
            {
                firstcar = World.CreateVehicle(VehicleHash.Police, SpawnPos, heading);
            }
            else
            {
                firstcar = World.CreateVehicle(VehicleHash.Sheriff, SpawnPos, heading);
            }
            // A first car the player can see is deleted at once and nothing else is spawned. The
            // second car and the cops get no such check.
            if (firstcar.IsOnScreen)
            {
                firstcar.Delete();
                return;
            }
            // Second car on the street about 6 m around the first, turned the other way
            Vehicle secondcar;
            if (!countryside)
            {
                // The second point is a fresh random spot snapped to a street, so the street
                // lookup can move it well away from the 6 m ring.
                secondcar = World.CreateVehicle(VehicleHash.Police2, World.GetNextPositionOnStreet(SpawnPos.Around(6f)), heading + 180f);
            }
            else
            {
                secondcar = World.CreateVehicle(VehicleHash.Sheriff2, World.GetNextPositionOnStreet(SpawnPos.Around(6f)), heading + 180f);
            }
            // This set holds every entity that OnTick will delete for this roadblock; the cops are
            // added to it below.
            HashSet<Entity> roadblock = new HashSet<Entity>() { firstcar, secondcar };
            foreach (Vehicle copcar in new Vehicle[] { firstcar, secondcar })
            {
                Ped cop;
                if (countryside)
                {
                    // Next(1, 3) gives 1 or 2, an even pick between the male and female model.
                    int modelchoice = newrandom.Next(1, 3);
                    if (modelchoice == 1)
                    {
                        cop = World.CreatePed(PedHash.Sheriff01SMY, copcar.Position.Around(3f));
                    }
                    else
                    {
                        cop = World.CreatePed(PedHash.Sheriff01SFY, copcar.Position.Around(3f));
                    }
                }
                else
                {
                    int modelchoice = newrandom.Next(1, 3);
                    if (modelchoice == 1)
                    {
                        cop = World.CreatePed(PedHash.Cop01SMY, copcar.Position.Around(3f));
                    }
                    else
                    {
                        cop = World.CreatePed(PedHash.Cop01SFY, copcar.Position.Around(3f));
                    }
                }
                // Each car gets one cop within 3 units, armed and guarding that spot. Marking the
                // ped and the car persistent stops the game from despawning them, so OnTick's
                // Delete is what removes them.
                Function.Call(Hash.SET_PED_AS_COP, cop.Handle, true);
                cop.Weapons.Give(WeaponHash.Pistol, 9999, true, true);
                cop.Task.GuardCurrentPosition();
                cop.IsPersistent = true;
                copcar.IsPersistent = true;
                roadblock.Add(cop);
            }
            if (RoadBlockBlipsActive)
            {
                // Only the first car gets a blip, matching the check in OnTick.
                AddRoadBlockBlip(firstcar);
            }
            // Stored under the first car, the same car that OnTick measures distance from and puts
            // the blip on.
            roadblocks.Add(firstcar, roadblock);
            if (Debug)
            {
                Notification.Show("Deploying Roadblock. Current Roadblocks: " + roadblocks.Count.ToString());
            }
        }
    }
}
