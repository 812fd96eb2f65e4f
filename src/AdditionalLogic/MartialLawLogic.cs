/*
 * Swaps police officers in the game world for soldiers, once per game tick, while the feature is
 * enabled. OnTick gates the work, then turns spawning of police car and officer models off while
 * the soldier count is at the cap for the current wanted level, and back on below it. After that,
 * UpdateMilitary prunes and re-tasks soldiers, and UpdatePolice converts tracked officers into
 * soldiers. Every 180 ticks AddAllPolice rescans the world for officers. AddAllPolice fills
 * currentcoppeds and UpdatePolice drains it, while UpdatePolice fills currentmilitarypeds and
 * UpdateMilitary and ClearAllMilitary drain it. Any exception during a tick trips SysFailSafe,
 * which stops all later ticks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;

#pragma warning disable IDE1006
namespace EPR.AdditionalLogic {
    /// <summary>
    /// Additonal logic for adding Martial Law into the script.
    /// </summary>
    internal class MartialLawLogic {
        /// <summary>
        /// Defines if this additional logic is enabled.
        /// </summary>
        internal bool SysEnabled = false;
        /// <summary>
        /// Defines if this additional logic includes mission time.
        /// </summary>
        internal bool SysEnabledDuringMissions = false;
        /// <summary>
        /// Failsafe to disable this logic permanently upon error.
        /// </summary>
        internal bool SysFailSafe = false;

        /// <summary>
        /// Shows blips of soldiers created by the mod.
        /// </summary>
        internal bool DebugBlips = false;
        /// <summary>
        /// Logic only active upon wantedlevel rising.
        /// </summary>
        internal bool OnlyActiveWhenWanted = false;
        /// <summary>
        /// Max military units present at any given time during wantedlevel.
        /// </summary>
        internal int MaxMilitaryPresentWhenWanted = 20;
        /// <summary>
        /// Max military units present at any given time when no wantedlevel is active.
        /// </summary>
        internal int MaxMilitaryPresentWhenNotWanted = 10;

        /// <summary>
        /// Current police present in the area used to base new spawns on.
        /// </summary>
        HashSet<Ped> currentcoppeds = new HashSet<Ped>();
        /// <summary>
        /// Current military present for tracking despawns or otherwise needing updating.
        /// </summary>
        HashSet<Ped> currentmilitarypeds = new HashSet<Ped>();

        /// <summary>
        /// Police models that qualify for replacement.
        /// </summary>
        internal HashSet<PedHash> CopPedHash = new HashSet<PedHash>() {
           PedHash.Cop01SFY,
           PedHash.Cop01SMY,
           PedHash.Sheriff01SFY,
           PedHash.Sheriff01SMY,
           PedHash.Swat01SMY,
           PedHash.FibOffice01SMM,
           PedHash.FibOffice02SMM,
           PedHash.FibSec01,
           PedHash.FibSec01SMM,
           (PedHash)988062523,
        };
        /// <summary>
        /// Military models available for existance.
        /// </summary>
        internal List<PedHash> MilitaryPedHash = new List<PedHash>() {
           PedHash.Marine03SMY,
        };

        /// <summary>
        /// Main logic tracking counter.
        /// </summary>
        int Counter = 0;
        /// <summary>
        /// Base random number generator.
        /// </summary>
        readonly Random newrandom = new Random();

        /// <summary>
        /// Starts from a neutral world state: leftover soldiers are swept away and every police
        /// model this class can suppress is allowed to spawn again.
        /// </summary>
        internal MartialLawLogic() {
            // Type 0 does not rely on the tracking sets, which are still empty here. It deletes
            // any persistent Crusader and any persistent ped of a military model. While a mission
            // is active it does nothing.
            ClearAllMilitary(0);
            // Suppression is a game-wide setting, so each model is explicitly unsuppressed in case
            // an earlier run left it switched on.
            Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.Police, false);
            Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.Police2, false);
            Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.Police3, false);
            Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.Police4, false);
            Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.PoliceB, false);
            Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.Riot, false);
            Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.Sheriff, false);
            Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.FBI, false);
            Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.FBI2, false);
            Function.Call(Hash.SET_PED_MODEL_IS_SUPPRESSED, PedHash.Cop01SMY, false);
            Function.Call(Hash.SET_PED_MODEL_IS_SUPPRESSED, PedHash.Cop01SFY, false);
            Function.Call(Hash.SET_PED_MODEL_IS_SUPPRESSED, PedHash.Sheriff01SMY, false);
            Function.Call(Hash.SET_PED_MODEL_IS_SUPPRESSED, PedHash.Sheriff01SFY, false);
            Function.Call(Hash.SET_PED_MODEL_IS_SUPPRESSED, PedHash.Swat01SMY, false);
            Function.Call(Hash.SET_PED_MODEL_IS_SUPPRESSED, (PedHash)988062523, false);
        }

        /// <summary>
        /// Per-tick entry point. All work sits inside one try block, so any exception in the
        /// helpers ends up in the fail-safe handler below.
        /// </summary>
        internal void OnTick(object sender, EventArgs e) {
            // Once SysFailSafe is set, nothing else runs for the rest of the session.
            if (!SysFailSafe) {
                try {
                    // && binds tighter than ||, so this reads "disabled, or a mission is running
                    // and missions are excluded". While in that state, every tick deletes the
                    // tracked soldiers and their Crusaders and lifts all suppression.
                    if (!SysEnabled || Game.IsMissionActive && !SysEnabledDuringMissions) {
                        ClearAllMilitary();
                        Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.Police, false);
                        Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.Police2, false);
                        Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.Police3, false);
                        Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.Police4, false);
                        Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.PoliceB, false);
                        Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.Riot, false);
                        Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.Sheriff, false);
                        Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.FBI, false);
                        Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.FBI2, false);
                        Function.Call(Hash.SET_PED_MODEL_IS_SUPPRESSED, PedHash.Cop01SMY, false);
                        Function.Call(Hash.SET_PED_MODEL_IS_SUPPRESSED, PedHash.Cop01SFY, false);
                        Function.Call(Hash.SET_PED_MODEL_IS_SUPPRESSED, PedHash.Sheriff01SMY, false);
                        Function.Call(Hash.SET_PED_MODEL_IS_SUPPRESSED, PedHash.Sheriff01SFY, false);
                        Function.Call(Hash.SET_PED_MODEL_IS_SUPPRESSED, PedHash.Swat01SMY, false);
                        Function.Call(Hash.SET_PED_MODEL_IS_SUPPRESSED, (PedHash)988062523, false);
                    } else {
                        // Paused or loading ticks skip everything, including the Counter
                        // increment, so the 180-tick rescan only counts active ticks.
                        if (!Game.IsPaused && !Game.IsLoading) {
                            // True when the soldier count has reached the cap for the current
                            // wanted level. For example, at wanted level 2 with 20 soldiers
                            // (default cap 20), or at wanted level 0 with 10 soldiers (default cap
                            // 10), police models are suppressed. At wanted level 0 with 9 soldiers
                            // they are not.
                            if (MaxMilitaryPresentWhenWanted <= currentmilitarypeds.Count && Game.Player.WantedLevel > 0 || MaxMilitaryPresentWhenNotWanted <= currentmilitarypeds.Count && Game.Player.WantedLevel == 0) {
                                Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.Police, true);
                                Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.Police2, true);
                                Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.Police3, true);
                                Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.Police4, true);
                                Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.PoliceB, true);
                                Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.Riot, true);
                                Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.Sheriff, true);
                                Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.FBI, true);
                                Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.FBI2, true);
                                Function.Call(Hash.SET_PED_MODEL_IS_SUPPRESSED, PedHash.Cop01SMY, true);
                                Function.Call(Hash.SET_PED_MODEL_IS_SUPPRESSED, PedHash.Cop01SFY, true);
                                Function.Call(Hash.SET_PED_MODEL_IS_SUPPRESSED, PedHash.Sheriff01SMY, true);
                                Function.Call(Hash.SET_PED_MODEL_IS_SUPPRESSED, PedHash.Sheriff01SFY, true);
                                Function.Call(Hash.SET_PED_MODEL_IS_SUPPRESSED, PedHash.Swat01SMY, true);
                                Function.Call(Hash.SET_PED_MODEL_IS_SUPPRESSED, (PedHash)988062523, true);
                            } else {
                                // Below the cap, police models must be able to spawn again,
                                // because new officers are the only source of new soldiers.
                                Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.Police, false);
                                Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.Police2, false);
                                Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.Police3, false);
                                Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.Police4, false);
                                Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.PoliceB, false);
                                Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.Riot, false);
                                Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.Sheriff, false);
                                Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.FBI, false);
                                Function.Call(Hash.SET_VEHICLE_MODEL_IS_SUPPRESSED, VehicleHash.FBI2, false);
                                Function.Call(Hash.SET_PED_MODEL_IS_SUPPRESSED, PedHash.Cop01SMY, false);
                                Function.Call(Hash.SET_PED_MODEL_IS_SUPPRESSED, PedHash.Cop01SFY, false);
                                Function.Call(Hash.SET_PED_MODEL_IS_SUPPRESSED, PedHash.Sheriff01SMY, false);
                                Function.Call(Hash.SET_PED_MODEL_IS_SUPPRESSED, PedHash.Sheriff01SFY, false);
                                Function.Call(Hash.SET_PED_MODEL_IS_SUPPRESSED, PedHash.Swat01SMY, false);
                                Function.Call(Hash.SET_PED_MODEL_IS_SUPPRESSED, (PedHash)988062523, false);
                            }
                            // Pruning runs before conversion, so soldiers released this tick have
                            // already freed their slots when UpdatePolice checks the cap.
                            UpdateMilitary();
                            UpdatePolice();
                            // Counter counts unpaused ticks. When it reaches 180 it resets to 0
                            // and the world is rescanned, so a new officer waits up to 180 ticks
                            // before it can be converted.
                            ++Counter;
                            if (Counter >= 180) {
                                Counter = 0;
                                AddAllPolice();
                            }
                        }
                    }
                } catch (Exception ex) {
                    // The flag is set before the notifications, so the feature stays off for the
                    // session even if showing a notification fails.
                    SysFailSafe = true;
                    Notification.Show(ex.StackTrace.ToString(), false);
                    Notification.Show("~y~Error Occurred, Please report this to DraviTra, the developer of the mod!", false);
                    Notification.Show("Mod Crash Prevention has been activated: Permanently Disabling Martial Law Logic For This Session. Reload the mod or restart the game to re-enable.", false);
                }
            }
        }

        /// <summary>
        /// Refreshes currentcoppeds in two passes. The first adds every living, untracked ped whose
        /// model is in CopPedHash. The second drops tracked peds that are null, dead, or no longer
        /// of an officer model.
        /// </summary>
        private void AddAllPolice() {
            // Each call fetches the full ped list, which is why this rescan runs only every 180
            // ticks rather than every tick.
            Ped[] allpeds = World.GetAllPeds();
            for (int i = 0; i < allpeds.Length; ++i) {
                if (allpeds[i] != null) {
                    if (!currentcoppeds.Contains(allpeds[i])) {
                        if (allpeds[i].IsAlive) {
                            // The ped's model is cast to PedHash and looked up in CopPedHash, so
                            // only listed officer models are collected.
                            if (CopPedHash.Contains((PedHash)allpeds[i].Model)) {
                                currentcoppeds.Add(allpeds[i]);
                            }
                        }
                    }
                }
            }
            // An empty set skips the prune pass entirely.
            if (currentcoppeds.Count > 0) {
                // Removals are collected first and applied afterwards, because changing a HashSet
                // while enumerating it with foreach throws InvalidOperationException. A ped that
                // fails both checks is added only once, since this is a set.
                HashSet<Ped> removelistcoppeds = new HashSet<Ped>();
                foreach (Ped uniqueped in currentcoppeds) {
                    if (uniqueped != null) {
                        if (!uniqueped.IsAlive) {
                            removelistcoppeds.Add(uniqueped);
                        }
                        // This check also runs for dead peds. Adding the same ped a second time is
                        // harmless.
                        if (!CopPedHash.Contains((PedHash)uniqueped.Model)) {
                            removelistcoppeds.Add(uniqueped);
                        }
                    } else {
                        removelistcoppeds.Add(uniqueped);
                    }
                }
                // Removal only stops tracking. Officers dropped here are not deleted from the
                // world.
                foreach (Ped removeped in removelistcoppeds) {
                    currentcoppeds.Remove(removeped);
                }
            }
        }

        /// <summary>
        /// Has two modes. Type 1, the default, deletes exactly the tracked soldiers and the
        /// Crusaders they drive. Any other value performs the broad world sweep used at
        /// construction.
        /// </summary>
        private void ClearAllMilitary(int type = 1) {
            // The tracked soldiers are first copied into a separate set, so currentmilitarypeds
            // can be emptied inside the later foreach without modifying the set being enumerated.
            if (type == 1) {
                HashSet<Ped> removelistmilitaryped = new HashSet<Ped>();
                if (currentmilitarypeds.Count > 0) {
                    foreach (Ped entry in currentmilitarypeds) {
                        removelistmilitaryped.Add(entry);
                    }
                    // Vehicles are deleted before their drivers, while each vehicle's Driver still
                    // refers to a tracked soldier for the membership test.
                    Vehicle[] allvehicles = World.GetAllVehicles();
                    for (int i = 0; i < allvehicles.Length; ++i) {
                        if (allvehicles[i] != null) {
                            // A Crusader is deleted only when its driver is a tracked soldier.
                            // Crusaders with untracked or absent drivers are kept.
                            if (allvehicles[i].Model == VehicleHash.Crusader && removelistmilitaryped.Contains(allvehicles[i].Driver)) {
                                allvehicles[i].Delete();
                            }
                        }
                    }
                    // Each soldier leaves tracking and is then deleted outright, unlike
                    // UpdateMilitary, which only releases persistence.
                    foreach (Ped removeped in removelistmilitaryped) {
                        currentmilitarypeds.Remove(removeped);
                        // Blips are created only when DebugBlips is set, so deletion is tied to
                        // the same flag.
                        if (removeped.AttachedBlip != null && DebugBlips) {
                            removeped.AttachedBlip.Delete();
                        }
                        removeped.Delete();
                    }
                }
            } else {
                // The broad sweep identifies leftovers only by model and persistence, since the
                // tracking sets cannot be used here.
                if (!Game.IsMissionActive) {
                    Vehicle[] allvehicles = World.GetAllVehicles();
                    for (int i = 0; i < allvehicles.Length; ++i) {
                        if (allvehicles[i] != null) {
                            // Only persistent Crusaders are removed, and CreateMilitaryPed marks
                            // its soldiers persistent, so non-persistent Crusaders are left alone.
                            if (allvehicles[i].Model == VehicleHash.Crusader && allvehicles[i].IsPersistent) {
                                allvehicles[i].Delete();
                            }
                        }
                    }
                    Ped[] allpeds = World.GetAllPeds();
                    for (int i = 0; i < allpeds.Length; ++i) {
                        if (allpeds[i] != null) {
                            // Any persistent ped whose model is in MilitaryPedHash is deleted,
                            // whether or not this class created it.
                            if (MilitaryPedHash.Contains((PedHash)allpeds[i].Model) && allpeds[i].IsPersistent) {
                                allpeds[i].Delete();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks the tracked soldiers once per tick. Living soldiers are re-tasked to match the
        /// wanted level. Soldiers that are null, dead, more than 500 units from the player, or no
        /// longer of a military model are released and dropped from tracking.
        /// </summary>
        private void UpdateMilitary() {
            if (currentmilitarypeds.Count > 0) {
                HashSet<Ped> removelistmilitaryped = new HashSet<Ped>();
                // Release is deferred to the second loop, because the set cannot be modified while
                // it is enumerated.
                foreach (Ped uniquemilitaryped in currentmilitarypeds) {
                    if (uniquemilitaryped != null) {
                        if (!uniquemilitaryped.IsAlive) {
                            if (uniquemilitaryped.AttachedBlip != null && DebugBlips) {
                                uniquemilitaryped.AttachedBlip.Delete();
                            }
                            removelistmilitaryped.Add(uniquemilitaryped);
                        } else {
                            // When there is no wanted level, soldiers still fighting the player
                            // have their tasks cleared, which ends that fight.
                            if (Game.Player.WantedLevel == 0 && uniquemilitaryped.IsInCombatAgainst(Game.Player.Character)) {
                                uniquemilitaryped.Task.ClearAll();
                            } else if (Game.Player.WantedLevel > 0 && !uniquemilitaryped.IsInCombat) {
                                uniquemilitaryped.Task.ClearAll();
                                uniquemilitaryped.Task.FightAgainstHatedTargets(100f);
                            }
                            // A soldier that is idle, out of combat and not moving would otherwise
                            // stand still. A driver is told to cruise at speed 30, and anyone on
                            // foot is told to wander.
                            if (uniquemilitaryped.IsIdle && !uniquemilitaryped.IsInCombat && !uniquemilitaryped.IsWalking && !uniquemilitaryped.IsRunning) {
                                if (uniquemilitaryped.IsInVehicle()) {
                                    uniquemilitaryped.Task.CruiseWithVehicle(uniquemilitaryped.CurrentVehicle, 30f, DrivingStyle.Normal);
                                } else {
                                    uniquemilitaryped.Task.WanderAround();
                                }
                            }
                            // A soldier more than 500 units from the player is released. For
                            // example, one at 600 units is released, and one at 499 stays tracked.
                            if (Vector3.Distance(uniquemilitaryped.Position, Game.Player.Character.Position) > 500f) {
                                removelistmilitaryped.Add(uniquemilitaryped);
                            }
                        }
                        // This runs for living and dead peds alike, so a tracked handle whose
                        // model has changed is dropped either way.
                        if (!MilitaryPedHash.Contains((PedHash)uniquemilitaryped.Model)) {
                            removelistmilitaryped.Add(uniquemilitaryped);
                        }
                    } else {
                        removelistmilitaryped.Add(uniquemilitaryped);
                    }
                }
                // Released soldiers are not deleted. Persistence is switched off on them and on
                // any vehicle they occupy, which returns them to the game's normal despawning.
                foreach (Ped removeped in removelistmilitaryped) {
                    if (removeped != null) {
                        if (removeped.AttachedBlip != null && DebugBlips) {
                            removeped.AttachedBlip.Delete();
                        }
                        // Clearing the vehicle's persistence lets the Crusader created in
                        // UpdatePolice go away with its driver instead of lingering.
                        if (removeped.IsInVehicle()) {
                            removeped.CurrentVehicle.IsPersistent = false;
                        }
                        removeped.IsPersistent = false;
                    }
                    // Remove also runs for null entries, so null handles leave the set even though
                    // they are skipped above.
                    currentmilitarypeds.Remove(removeped);
                }
            }
        }

        /// <summary>
        /// Builds one soldier modelled on a given officer. It copies the officer's relationship
        /// group and combat stats, marks the soldier persistent, flags it as a cop, and gives it a
        /// carbine. The caller places the soldier, adds it to tracking and removes the officer.
        /// </summary>
        private Ped CreateMilitaryPed(Ped copped) {
            // Next(Count) returns an index from 0 to Count - 1, so with the single listed model
            // the index is always 0. An empty list would make the indexer throw and trip the
            // fail-safe. The spawn point is 5 units along world Y from the officer.
            Ped createdped = World.CreatePed(MilitaryPedHash[newrandom.Next(MilitaryPedHash.Count)], copped.Position + (Vector3.UnitY * 5f));
            createdped.IsPersistent = true;
            // Sharing the officer's relationship group makes the soldier treat others the way that
            // officer did.
            createdped.RelationshipGroup = copped.RelationshipGroup;
            createdped.Armor = copped.Armor;
            createdped.Accuracy = copped.Accuracy;
            createdped.ArmorFloat = copped.ArmorFloat;
            createdped.CanBeTargetted = copped.CanBeTargetted;
            createdped.CanFlyThroughWindscreen = copped.CanFlyThroughWindscreen;
            // These flags are set to fixed values regardless of the officer, so every soldier is
            // hittable and can ragdoll.
            createdped.CanRagdoll = true;
            createdped.CanSufferCriticalHits = true;
            createdped.CanWrithe = false;
            createdped.Health = copped.Health;
            createdped.FatalInjuryHealthThreshold = copped.FatalInjuryHealthThreshold;
            createdped.FiringPattern = copped.FiringPattern;
            createdped.IsBulletProof = false;
            createdped.IsCollisionEnabled = true;
            createdped.IsCollisionProof = false;
            createdped.IsExplosionProof = false;
            createdped.VehicleDrivingFlags = VehicleDrivingFlags.StopAtTrafficLights;
            // The native is given the ped's handle. Ammunition is 9999, and the two true arguments
            // equip the weapon immediately.
            Function.Call(Hash.SET_PED_AS_COP, createdped.Handle, true);
            createdped.Weapons.Give(WeaponHash.ServiceCarbine, 9999, true, true);
            // The blip exists only with DebugBlips, which is why every blip deletion elsewhere
            // checks the same flag.
            if (DebugBlips) {
                Blip createdblip = createdped.AddBlip();
                createdblip.Scale = 0.5f;
                createdblip.IsShortRange = true;
                createdblip.Name = "Soldier";
            }
            return createdped;
        }

        /// <summary>
        /// Converts tracked officers into soldiers until the cap for the current wanted level is
        /// reached. Officers in vehicles become soldiers driving military vehicles, and officers on
        /// foot are replaced in place.
        /// </summary>
        private void UpdatePolice() {
            // Equivalent to "not OnlyActiveWhenWanted, or wanted level above 0". With the option
            // set, no conversion happens at wanted level 0.
            if ((OnlyActiveWhenWanted && Game.Player.WantedLevel > 0) || !OnlyActiveWhenWanted) {
                // Pre-check that at least one slot is free, which mirrors the suppression test in
                // OnTick.
                if (MaxMilitaryPresentWhenWanted > currentmilitarypeds.Count && Game.Player.WantedLevel > 0 || MaxMilitaryPresentWhenNotWanted > currentmilitarypeds.Count && Game.Player.WantedLevel == 0) {
                    if (currentcoppeds.Count > 0) {
                        HashSet<Ped> removelistcopped = new HashSet<Ped>();
                        foreach (Ped uniquecopped in currentcoppeds) {
                            if (uniquecopped != null) {
                                // The cap is re-checked for each officer because
                                // currentmilitarypeds grows inside this loop. For example, at
                                // wanted level 0 with cap 10, 8 soldiers and 5 eligible officers,
                                // only the first 2 enumerated are converted, and the other 3 stay
                                // tracked. Only officers that are off screen are converted.
                                if (uniquecopped.IsAlive && !uniquecopped.IsOnScreen && (MaxMilitaryPresentWhenWanted > currentmilitarypeds.Count && Game.Player.WantedLevel > 0 || MaxMilitaryPresentWhenNotWanted > currentmilitarypeds.Count && Game.Player.WantedLevel == 0)) {
                                    // In-vehicle conversion. Every branch below creates exactly
                                    // one soldier, which is added to tracking after this block.
                                    if (uniquecopped.IsInVehicle() && uniquecopped.CurrentVehicle != null) {
                                        Ped createdped;
                                        // An officer in a non-military vehicle has a Crusader
                                        // spawned at the vehicle's position and heading. An
                                        // officer already in a Crusader or Barracks keeps that
                                        // vehicle.
                                        if (uniquecopped.CurrentVehicle.Model != VehicleHash.Crusader && uniquecopped.CurrentVehicle.Model != VehicleHash.Barracks) {
                                            // The Crusader is created before the soldier, so the
                                            // soldier can be seated in it straight away.
                                            Vehicle createdvehicle = World.CreateVehicle(VehicleHash.Crusader, uniquecopped.CurrentVehicle.Position, uniquecopped.CurrentVehicle.Heading);
                                            createdped = CreateMilitaryPed(uniquecopped);
                                            createdped.VehicleDrivingFlags = VehicleDrivingFlags.StopAtTrafficLights;
                                            createdped.SetIntoVehicle(createdvehicle, VehicleSeat.Driver);
                                            if (Game.Player.WantedLevel == 0) {
                                                createdped.Task.CruiseWithVehicle(createdvehicle, 30f, DrivingStyle.Normal);
                                            } else {
                                                createdped.Task.FightAgainstHatedTargets(100f);
                                            }
                                            // Peds in the officer's passenger seats move into any
                                            // free seat of the new Crusader before the old vehicle
                                            // is deleted.
                                            if (uniquecopped.CurrentVehicle != null) {
                                                if (uniquecopped.CurrentVehicle.Passengers != null && uniquecopped.CurrentVehicle.Passengers.Length > 0) {
                                                    foreach (Ped passenger in uniquecopped.CurrentVehicle.Passengers) {
                                                        if (passenger != null) {
                                                            passenger.SetIntoVehicle(createdvehicle, VehicleSeat.Any);
                                                        }
                                                    }
                                                }
                                                // Deleting the old vehicle completes the swap. The
                                                // officer itself is deleted later, in the removal
                                                // loop.
                                                uniquecopped.CurrentVehicle.Delete();
                                            }
                                        } else {
                                            // In this branch, the soldier always gets a cruise
                                            // task at speed 30, whatever the wanted level.
                                            createdped = CreateMilitaryPed(uniquecopped);
                                            createdped.SetIntoVehicle(uniquecopped.CurrentVehicle, VehicleSeat.Driver);
                                            createdped.VehicleDrivingFlags = VehicleDrivingFlags.StopAtTrafficLights;
                                            createdped.Task.CruiseWithVehicle(uniquecopped.CurrentVehicle, 30f, DrivingStyle.Normal);
                                        }
                                        // Only officers in combat pass combat on. The soldier
                                        // fights the player if the officer was fighting the player
                                        // or any wanted level is active. Otherwise it fights hated
                                        // targets within radius 100.
                                        if (uniquecopped.IsInCombat) {
                                            if (uniquecopped.IsInCombatAgainst(Game.Player.Character) || Game.Player.WantedLevel > 0) {
                                                createdped.Task.FightAgainst(Game.Player.Character);
                                            } else {
                                                createdped.Task.FightAgainstHatedTargets(100f);
                                            }
                                        }
                                        currentmilitarypeds.Add(createdped);
                                        removelistcopped.Add(uniquecopped);
                                    } else {
                                        // On foot, the soldier is spawned 5 units away by
                                        // CreateMilitaryPed and then moved onto the officer's
                                        // exact position.
                                        Ped createdped = CreateMilitaryPed(uniquecopped);
                                        // The officer is deleted only after the loop, so both peds
                                        // share this spot until then.
                                        createdped.Position = uniquecopped.Position;
                                        if (uniquecopped.IsInCombat) {
                                            if (uniquecopped.IsInCombatAgainst(Game.Player.Character) || Game.Player.WantedLevel > 0) {
                                                createdped.Task.FightAgainst(Game.Player.Character);
                                            } else {
                                                createdped.Task.FightAgainstHatedTargets(100f);
                                            }
                                        }
                                        currentmilitarypeds.Add(createdped);
                                        removelistcopped.Add(uniquecopped);
                                    }
                                }
                            }
                        }
                        // Runs after enumeration finishes, so currentcoppeds is never modified
                        // mid-loop. Officers skipped this tick stay tracked for later ticks.
                        foreach (Ped removeped in removelistcopped) {
                            currentcoppeds.Remove(removeped);
                            // Deleting the officer completes the replacement, leaving only the
                            // soldier in its place.
                            removeped.Delete();
                        }
                    }
                }
            }
        }
    }
}
