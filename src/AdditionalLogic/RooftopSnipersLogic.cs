/*
 * Spawns police snipers at fixed map positions near the player while the wanted level is high
 * enough, keeps them tasked and blipped, and deletes them when they are no longer needed. OnTick
 * is the only driver. It calls SpawnSniper at most once per tick, maintains every ped in
 * SpawnedSnipers, and gathers peds to delete into a list that is processed after the enumeration.
 * SpawnSniper adds to SpawnedSnipers and only OnTick removes from it. An exception sets
 * SysFailSafe, after which the next tick deletes all tracked snipers and no more are spawned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GTA;
using GTA.Math;
using GTA.UI;
using GTA.Native;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace EPR.AdditionalLogic
{
    class RooftopSnipersLogic
    {
        internal bool SysEnabled = false;
        internal bool SysEnabledDuringMissions = false;
        /// <summary>
        /// When false, snipers have no map blips, and any existing blip is deleted on every tick.
        /// </summary>
        internal bool Blips = false;
        internal bool SysFailSafe = false;
        /// <summary>
        /// Minimum wanted level for spawning. Once the level drops below it, all live snipers are
        /// queued for deletion.
        /// </summary>
        internal int MinWantedLevel = 4;
        /// <summary>
        /// Maximum distance from the player to a chosen spawn point. A sniper farther than twice
        /// this distance (200 by default) is deleted.
        /// </summary>
        internal int SpawnRange = 100;

        /// <summary>
        /// Candidate spawn positions. SpawnSniper picks one uniformly at random on each call.
        /// </summary>
        private List<Vector3> SpawnLocs = new List<Vector3>()
        { 
            new Vector3(-1041.913f, -2533.781f, 30.457f),
            new Vector3(-1164.703f, -2446.158f, 36.041f),
            new Vector3(-1080.765f, -2686.747f, 34.31932f),
            new Vector3(-1110.262f, -2701.137f, 20.38633f),
            new Vector3(-240.6813f, -197.2891f, 77.33955f),
            new Vector3(-211.2993f, -260.3657f, 77.33955f),
            new Vector3(-587.3903f, -724.0382f, 128.2443f),
            new Vector3(-601.7745f, -934.7025f, 35.90825f),
            new Vector3(386.6986f, -1015.355f, 57.88143f),
            new Vector3(434.2407f, -928.4073f, 44.76479f),
            new Vector3(-826.342f, -616.4815f, 95.19798f),
            new Vector3(-773.8983f, -633.6242f, 95.19798f),
            new Vector3(-354.7279f, -1044.218f, 72.88655f),
            new Vector3(59.95131f, -1006.621f, 78.83146f),
            new Vector3(23.24099f, -993.4604f, 82.38417f),
            new Vector3(251.5045f, -1026.515f, 60.59642f),
            new Vector3(279.6348f, -820.5026f, 71.63631f),
            new Vector3(270.1202f, -832.9045f, 71.63603f),
            new Vector3(363.6951f, -707.6724f, 84.61191f),
            new Vector3(371.2715f, -1584.88f, 35.94881f)
        };

        /// <summary>
        /// Zone names compared with the result of GET_NAME_OF_ZONE. A match makes SpawnSniper use
        /// sheriff models instead of city cop models.
        /// </summary>
        readonly HashSet<string> countrysidezones = new HashSet<string>()
        {
            "CCREAK", "CANNY", "CALAFB", "BRADT", "BRADP",
            "PROCOB", "LACT", "LDAM", "LAGO", "SANDY", "SANCHIA",
            "SANAND", "WINDF", "ZANCUDO", "TONGVAH", "TONGVAV",
            "ARMYB", "ALAMO", "DESRT", "TATAMO", "SLAB", "RTRAK",
            "PALHIGH", "PALMPOW", "PALFOR", "PALETO", "PALCOV",
            "OCEANA", "NCHU", "MTJOSE", "MTCHIL", "MTGORDO",
            "CMSW", "CHU", "BANHAMC", "ELGORL", "GALFISH", "GRAPES",
            "GREATC", "HARMO", "JAIL", "HUMLAB"
        };

        HashSet<Ped> SpawnedSnipers = new HashSet<Ped>();
        /// <summary>
        /// A single instance reused across calls, so every pick comes from one random sequence.
        /// </summary>
        readonly Random newrandom = new Random();

        internal RooftopSnipersLogic()
        {

        }

        internal void OnTick(object sender, EventArgs e)
        {
            try
            {
                 // Holds the peds to delete this tick. Deletion waits until the end because
                 // SpawnedSnipers is enumerated below and cannot change inside a foreach.
                 List<Ped> ToRemove = new List<Ped>();
                if (SysEnabled == true && SysFailSafe == false)
                {
                    if (!Game.IsMissionActive || SysEnabledDuringMissions == true)
                    {
                        // A spawn is attempted on every tick that the level qualifies, and
                        // SpawnSniper decides whether the random pick can be used.
                        if (Game.Player.WantedLevel >= MinWantedLevel)
                        {
                            SpawnSniper();
                        }
                        else
                        {
                            foreach (Ped p in SpawnedSnipers)
                            {
                                if (p != null)
                                {
                                    ToRemove.Add(p);
                                }
                            }
                        }
                    }
                    else
                    {
                        // When a mission is active and mission mode is off, all snipers are queued
                        // for deletion.
                        foreach (Ped p in SpawnedSnipers)
                        {
                            if (p != null)
                            {
                                ToRemove.Add(p);
                            }
                        }
                    }

                    // Maintenance also runs for peds already queued above, so they may get a blip
                    // or a task once more before they are deleted.
                    foreach (Ped p in SpawnedSnipers)
                    {
                        if (p != null)
                        {
                            if (Blips == false)
                            {
                                p.AttachedBlip?.Delete();
                            }
                            else
                            {
                                if (p.IsAlive == false)
                                {
                                    p.AttachedBlip?.Delete();
                                }
                                else
                                {
                                    if (p.AttachedBlip == null)
                                    {
                                        Blip SniperBlip = p.AddBlip();
                                        SniperBlip.Sprite = (BlipSprite)432;
                                        SniperBlip.Name = "Sniper";
                                    }
                                    // Idle snipers get a new task: fight the player while wanted,
                                    // otherwise guard in place with the standing-guard scenario.
                                    // This sits inside the blip branch, so it only happens while
                                    // Blips is true.
                                    if (p.IsIdle == true)
                                    {
                                        if (Game.Player.WantedLevel > 0)
                                        {
                                            p.Task.FightAgainst(Game.Player.Character);
                                        }
                                        else
                                        {
                                            p.Task.GuardCurrentPosition();
                                            Function.Call(Hash.TASK_START_SCENARIO_IN_PLACE, p.Handle, "WORLD_HUMAN_GUARD_STAND", -1, false);
                                        }
                                    }
                                }
                            }

                            // For example, with SpawnRange 100 a sniper 210 units away is deleted,
                            // while one at 150 units stays.
                            if (Vector3.Distance(p.Position, Game.Player.Character.Position) > SpawnRange * 2)
                            {
                                ToRemove.Add(p);
                            }
                            else
                            {
                                // If the player dies, every sniper is deleted.
                                if (Game.Player.IsAlive == false || Game.Player.Character.IsAlive == false)
                                {
                                    ToRemove.Add(p);
                                }
                            }
                        }
                        else
                        {
                            ToRemove.Add(p);
                        }
                    }
                }
                else
                {
                    foreach (Ped p in SpawnedSnipers)
                    {
                        ToRemove.Add(p);
                    }
                } 

                // A ped can be queued more than once in a tick, for example when the wanted level
                // has dropped and the ped is also out of range. Removal from the set is guarded by
                // Contains.
                foreach (Ped p in ToRemove)
                {
                    if (p != null)
                    {
                        p.Delete();
                    }

                    if (SpawnedSnipers.Contains(p))
                    {
                        SpawnedSnipers.Remove(p);
                    }
                }
            }
            catch (Exception excep)
            {
                SysFailSafe = true;
                Notification.Show(excep.StackTrace.ToString());
                Notification.Show("~y~Error Occurred, Please report this to DraviTra, the developer of the mod!");
                Notification.Show("Mod Crash Prevention has been activated: Permanently Disabling Rooftop Sniper Logic For This Session. Reload the mod or restart the game to re-enable.");
            }
        }

        /// <summary>
        /// Picks one random spawn point and spawns a sniper only if that point is within SpawnRange
        /// of the player and no tracked sniper stands within 50 units of it. For example, if the
        /// player is 80 units from the pick and the nearest sniper is 30 units from it, nothing
        /// spawns on this call, and a later tick draws another point.
        /// </summary>
        internal void SpawnSniper()
        {
            Vector3 SpawnedLocation = SpawnLocs[newrandom.Next(SpawnLocs.Count)];
            bool CanSpawnFinal = Vector3.Distance(SpawnedLocation, Game.Player.Character.Position) <= SpawnRange;

            //Making sure there isn't a sniper already spawned nearby
            foreach (Ped p in SpawnedSnipers)
            {
                if (Vector3.Distance(p.Position, SpawnedLocation) < 50)
                {
                    CanSpawnFinal = false;
                }
            }

            

            if (CanSpawnFinal == true)
            {
                Ped TempSpawnedPed;

                // With the default MinWantedLevel of 4, OnTick only calls this when the level is
                // above 3. The zone-based cop and sheriff models are reached only if
                // MinWantedLevel is set to 3 or lower.
                if (Game.Player.WantedLevel > 3)
                {
                    TempSpawnedPed = World.CreatePed(PedHash.Swat01SMY, SpawnedLocation, 0);
                }
                else
                {
                    string Zone = Function.Call<string>(Hash.GET_NAME_OF_ZONE, Game.Player.Character.Position.X, Game.Player.Character.Position.Y, Game.Player.Character.Position.Z);
                    if (countrysidezones.Contains(Zone))
                    {
                        // Next(2) returns 0 or 1, which gives an even chance of the male or female
                        // model.
                        if (newrandom.Next(2) == 1)
                        {
                            TempSpawnedPed = World.CreatePed(PedHash.Sheriff01SMY, SpawnedLocation, 0);
                        }
                        else
                        {
                            TempSpawnedPed = World.CreatePed(PedHash.Sheriff01SFY, SpawnedLocation, 0);
                        }
                        
                    }
                    else
                    {
                        if (newrandom.Next(2) == 1)
                        {
                            TempSpawnedPed = World.CreatePed(PedHash.Cop01SMY, SpawnedLocation, 0);
                        }
                        else
                        {
                            TempSpawnedPed = World.CreatePed(PedHash.Cop01SFY, SpawnedLocation, 0);
                        }
                    }
                    
                }

                if (Game.Player.WantedLevel > 0)
                {
                    TempSpawnedPed.Task.FightAgainst(Game.Player.Character);
                }

                TempSpawnedPed.Task.GuardCurrentPosition(); 
                TempSpawnedPed.Weapons.Give(WeaponHash.SniperRifle, 9999, true, true);
                // Combat movement mode 0 is stationary, so the sniper keeps its spawn position
                // while fighting.
                Function.Call(Hash.SET_PED_COMBAT_MOVEMENT, TempSpawnedPed, 0);
                Function.Call(Hash.TASK_START_SCENARIO_IN_PLACE, TempSpawnedPed.Handle, "WORLD_HUMAN_GUARD_STAND", -1, false);
                // OnTick also adds a blip to any live sniper that lacks one while Blips is true,
                // so this covers only the first tick.
                if (Blips == true)
                {
                    Blip SniperBlip = TempSpawnedPed.AddBlip();
                    SniperBlip.Sprite = (BlipSprite)432;
                    SniperBlip.Name = "Sniper";
                }
                // Tracking starts here, and from now on only OnTick removes and deletes this ped.
                SpawnedSnipers.Add(TempSpawnedPed);
                    
            }
        }
    }
}
