/*
 * Extends the game's wanted system with police recognition and an escape countdown. OnTick is the
 * entry point. While the system is enabled, it first calls AssignDictionaries so the current
 * player ped has entries in the per-ped dictionaries. It then calls CheckStatus, which logs stolen
 * vehicles, resets state on death or arrest, and tracks recognition and force level during a
 * chase. Once the wanted level is back to zero, OnTick runs a countdown and lets nearby officers
 * re-identify the player, blip them and raise the wanted level again. All methods share the
 * instance fields, and player notices go through NotifyPlr.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;

namespace EPR.MainLogic
{
    /// <summary>
    /// Holds all of its state in instance fields, so one instance must receive every tick for the
    /// counters, flags and per-ped dictionaries to stay consistent from frame to frame.
    /// </summary>
    class MainLogic
    {
        /// <summary>
        /// Used together with Version only in the one-time start-up banner shown by CheckStatus.
        /// </summary>
        private readonly string ModName = "Evolved Police Response";
        private readonly string Version = "1.2";

        /// <summary>
        /// Master switch checked by OnTick before any other work. While it is false, the only
        /// action each tick is clearing LethalForceAuthorized. UIConfig is the only method here
        /// that writes it.
        /// </summary>
        public bool SysEnabled = true;
        /// <summary>
        /// When true, OnTick also runs while Game.IsMissionActive is set. When false, a mission
        /// suspends the system the same way SysEnabled being false does.
        /// </summary>
        public bool SysEnabledDuringMissions = false;
        /// <summary>
        /// Checked only while an officer is in combat with a driving player. When true, the current
        /// vehicle is added to recognizedcars. When false, the player's recognizedcars list is
        /// emptied on each such tick.
        /// </summary>
        public bool LicenseRecognition = true;
        /// <summary>
        /// Checked during combat. When true, officers can set the player's PlayerPedRecognized
        /// entry. When false and the player is on foot, the entire PlayerPedRecognized dictionary
        /// is cleared, and AssignDictionaries re-adds the player on the next tick.
        /// </summary>
        public bool PlayerRecognition = true;
        /// <summary>
        /// Set when the wanted level reaches 3 or more, or when the player shoots or aims at an
        /// engaged officer. Cleared on death or arrest, when the wanted level drops to 0 while
        /// LethalForce is on, and on every tick the system is disabled.
        /// </summary>
        public bool LethalForceAuthorized = false;
        /// <summary>
        /// Enables the force-level logic in CheckStatus. With it off, LethalForceAuthorized is only
        /// changed by the death or arrest reset and the disabled-system path, so the wanted-level 2
        /// to 1 downgrade never runs.
        /// </summary>
        public bool LethalForce = true;
        /// <summary>
        /// Enables collection of vehicles into stolenvehicles in CheckStatus. When false, the
        /// jacking scan still runs, because it sits in the else branch of the combined in-vehicle
        /// check.
        /// </summary>
        public bool StolenCars = true;
        /// <summary>
        /// Enables the stolen-vehicle register in OnTick, which lets officers raise the wanted
        /// level to 1 when they see the player driving a vehicle from stolenvehicles.
        /// </summary>
        public bool StolenCarsRecognition = true;
        /// <summary>
        /// Checked only inside NotifyPlr. The start-up banner and the exception message call
        /// Notification.Show directly, so they appear even when this is false.
        /// </summary>
        public bool Notifications = true;

        /// <summary>
        /// Threshold for BeingRecognizedMeter. With 300, officers must keep recognizing the player
        /// for 300 consecutive ticks before the wanted level is raised. A single tick with no
        /// recognition resets the meter to 0.
        /// </summary>
        public int RecognitionMeter = 300;
        /// <summary>
        /// Search radius for officers during the countdown. In the in-vehicle character check it is
        /// halved by integer division, so 25 becomes 12.
        /// </summary>
        public int RecognitionDistance1 = 25;
        /// <summary>
        /// Search radius for officers in combat during a chase. For a vehicle with no roof, the
        /// recognition distance is halved by integer division, so 35 becomes 17.
        /// </summary>
        public int RecognitionDistance2 = 35;
        /// <summary>
        /// Search radius used only by the stolen-vehicle register in OnTick.
        /// </summary>
        public int RecognitionDistance3 = 25;
        /// <summary>
        /// Added once per escape, multiplied by LastWantedLevel. For example, escaping from level 2
        /// adds 21600 to the player's WantedValue.
        /// </summary>
        public int WantedValueAddition = 10800; // Default: 3 hours * LastWantedLevel

        // Script Memory
        private bool Initialized = false;
        /// <summary>
        /// Marks that the wanted level was lowered from 2 to 1 to soften an arrest. It is cleared
        /// when lethal force is in effect or when the wanted level returns to 0.
        /// </summary>
        private bool BeingArrested = false;
        /// <summary>
        /// Becomes true for the player ped on the first wanted tick. OnTick runs the countdown and
        /// the on-foot and vehicle recognition checks only while this is true. It is set back to
        /// false when the countdown expires.
        /// </summary>
        private Dictionary<Ped, bool> WantedInThePast = new Dictionary<Ped, bool>();
        /// <summary>
        /// While true, NotifyPlr shows nothing. Each "being recognized" notice sets it so the same
        /// notice is not repeated every tick. Callers clear it just before notices that must
        /// appear, and OnTick clears it on any tick with no recognition.
        /// </summary>
        private bool RecentlySentNotif = false;
        /// <summary>
        /// False until the escape time has been added for the current escape. The first countdown
        /// tick adds the time and sets this true; later ticks only decrement. CheckStatus sets it
        /// false again on each new wanted episode.
        /// </summary>
        private Dictionary<Ped, bool> HasWantedValue = new Dictionary<Ped, bool>();
        /// <summary>
        /// Edge detector between wanted and unwanted ticks. CheckStatus uses it to run one-time
        /// work on the first wanted tick and on the first tick back at level 0.
        /// </summary>
        private bool CurrentlyWanted = false;

        /// <summary>
        /// True once an engaged officer has recognized the player character during a chase. It
        /// decides the "Known Suspect" and "On The Run" messages, and on foot it is required before
        /// officers can re-identify the player.
        /// </summary>
        public Dictionary<Ped, bool> PlayerPedRecognized = new Dictionary<Ped, bool>();
        /// <summary>
        /// Remaining countdown for the player ped. It grows by WantedValueAddition times
        /// LastWantedLevel when an escape starts, falls by 1 per eligible tick, and the on-the-run
        /// state ends when it reaches 0 or below.
        /// </summary>
        public Dictionary<Ped, int> WantedValue = new Dictionary<Ped, int>();
        /// <summary>
        /// Copied from the current wanted level at the end of every wanted tick. It keeps that
        /// value after the level drops to 0, so it can multiply the escape time and be restored as
        /// the wanted level on recognition.
        /// </summary>
        public int LastWantedLevel = 0;
        /// <summary>
        /// Counts recognition events. It can grow by 2 in one tick when a single officer matches
        /// both the recognized vehicle and the player character.
        /// </summary>
        private int BeingRecognizedMeter = 0;
        /// <summary>
        /// Blips added to recognizing officers. It is kept in step with currentpeds, and both lists
        /// are cleared together once the blips are deleted.
        /// </summary>
        private List<Blip> currentblips = new List<Blip>();
        /// <summary>
        /// Officers that already have a blip. Checking this list prevents adding a second blip to
        /// the same officer on later ticks.
        /// </summary>
        private List<Ped> currentpeds = new List<Ped>();
        /// <summary>
        /// Vehicles whose plates were recognized during a chase, keyed by player ped. A non-null
        /// entry makes the player a known suspect, and the current vehicle being listed lets
        /// officers re-identify the player while driving.
        /// </summary>
        public Dictionary<Ped, List<Vehicle>> recognizedcars = new Dictionary<Ped, List<Vehicle>>();
        /// <summary>
        /// Vehicles the player entered or jacked, keyed by player ped. Lists are cleared in place
        /// on reset, so the key remains after the first entry.
        /// </summary>
        public Dictionary<Ped, List<Vehicle>> stolenvehicles = new Dictionary<Ped, List<Vehicle>>();
        /// <summary>
        /// Does nothing, because every field has an initializer. The tick handlers are attached to
        /// an instance elsewhere.
        /// </summary>
        public MainLogic()
        {
        }


        // Main Visuals (Notifications)
        private void NotifyPlr(string icon, string user, string subject, string msg)
        {
            // Shows nothing while a notice is suppressed or notifications are off. Only the four
            // listed icon strings, including the spelling "Micheal", produce a notice; any other
            // string is ignored. Every call in this class passes "Call911".
            if (!RecentlySentNotif && Notifications)
            {
                if (icon == "Call911")
                {
                    Notification.Show(
                        GTA.UI.NotificationIcon.Call911,
                        user,
                        subject,
                        msg,
                        true,
                        false
                    );
                }
                else if (icon == "Franklin")
                {
                    Notification.Show(
                        GTA.UI.NotificationIcon.FranklinSocial,
                        user,
                        subject,
                        msg,
                        true,
                        false
                    );
                }
                else if (icon == "Trevor")
                {
                    Notification.Show(
                        GTA.UI.NotificationIcon.TrevorSocial,
                        user,
                        subject,
                        msg,
                        true,
                        false
                    );
                }
                else if (icon == "Micheal")
                {
                    Notification.Show(
                        GTA.UI.NotificationIcon.MichaelSocial,
                        user,
                        subject,
                        msg,
                        true,
                        false
                    );
                }
            }
        }

        // Memory Management
        public void AssignDictionaries(object sender, EventArgs e)
        {
            // Ped found w/ WantedInThePast
            bool actived = false;
            // Scans the keys for the current player ped. Dictionary.Add throws on a duplicate key,
            // so the default entry is added only when the scan found none. That makes this method
            // harmless to call on every tick.
            foreach (KeyValuePair<Ped, bool> pedkey in WantedInThePast)
            {
                if (pedkey.Key == null)
                {
                    WantedInThePast.Add(Game.Player.Character, false); // player ped
                }
                else if (pedkey.Key == Game.Player.Character)
                {
                    actived = true;
                }
            }
            // Runs when the scan found no entry, for example on the first tick or after the player
            // character changes. The new ped starts as never wanted; entries for earlier peds stay
            // as they were.
            if (actived == false)
            {
                WantedInThePast.Add(Game.Player.Character, false); // player ped
            }
            // Ped found w/ HasWantedValue
            bool actived2 = false;
            // Same scan as above, for the flag that records whether escape time was already added
            // for this ped.
            foreach (KeyValuePair<Ped, bool> pedkey in HasWantedValue)
            {
                if (pedkey.Key == null)
                {
                    HasWantedValue.Add(Game.Player.Character, false); // player ped
                }
                else if (pedkey.Key == Game.Player.Character)
                {
                    actived2 = true;
                }
            }
            // A new ped starts with no escape time added, so its first countdown tick will add
            // time if LastWantedLevel is not 0.
            if (actived2 == false)
            {
                HasWantedValue.Add(Game.Player.Character, false); // player ped
            }
            // Ped found w/ PlayerPedRecognized
            bool actived3 = false;
            // Same scan, for the flag recording that police recognized the player character.
            foreach (KeyValuePair<Ped, bool> pedkey in PlayerPedRecognized)
            {
                if (pedkey.Key == null)
                {
                    PlayerPedRecognized.Add(Game.Player.Character, false); // player ped
                }
                else if (pedkey.Key == Game.Player.Character)
                {
                    actived3 = true;
                }
            }
            // A new ped starts unrecognized. This also re-adds the player after PlayerRecognition
            // being off clears the whole dictionary.
            if (actived3 == false)
            {
                PlayerPedRecognized.Add(Game.Player.Character, false); // player ped
            }
            // Ped found w/ WantedValue
            bool actived4 = false;
            // Same scan, for the countdown value.
            foreach (KeyValuePair<Ped, int> pedkey in WantedValue)
            {
                if (pedkey.Key == null)
                {
                    WantedValue.Add(Game.Player.Character, 0); // player ped
                }
                else if (pedkey.Key == Game.Player.Character)
                {
                    actived4 = true;
                }
            }
            if (actived4 == false)
            {
                // A new ped starts with a countdown of 0.
                WantedValue.Add(Game.Player.Character, 0); // player ped
            }
        }

        // OnTick (Frame Logic and Stored Values)
        public void CheckStatus(object sender, EventArgs e)
        {
            // Memory
            if (Initialized == false)
            {
                // Set before the banner so it appears only once per instance, on the first enabled
                // tick.
                Initialized = true;
                // Calls Notification.Show directly, so the banner is neither blocked by
                // RecentlySentNotif nor turned off by Notifications.
                GTA.UI.Notification.Show(
                    ModName + " V" + Version + ", Initialized! Mod By DraviTra.",
                    false
                );
            }
            // Get Stolen Cars
            if (Game.Player.Character.IsInVehicle() && StolenCars == true)
            {
                // Counts the current vehicle as stolen if the game flags it stolen, its alarm is
                // sounding, or the player never owned it before. Under the last condition, any
                // vehicle the player did not previously own is logged.
                if (Game.Player.Character.CurrentVehicle.IsStolen == true || Game.Player.Character.CurrentVehicle.PreviouslyOwnedByPlayer == false
                    || Game.Player.Character.CurrentVehicle.IsAlarmSounding == true)
                {
                    // Creates the player's list lazily the first time, because the later indexer
                    // read would throw on a missing key.
                    if (!stolenvehicles.ContainsKey(Game.Player.Character))
                    {
                        stolenvehicles.Add(Game.Player.Character, new List<Vehicle>());
                    }
                    // Checks for the vehicle first so repeated ticks in the same vehicle do not
                    // add it more than once.
                    if (!stolenvehicles[Game.Player.Character].Contains(Game.Player.Character.CurrentVehicle))
                    {
                        stolenvehicles[Game.Player.Character].Add(Game.Player.Character.CurrentVehicle);
                    }
                }
            }
            else if (Game.Player.Character.IsJacking)
            {
                // Runs only when the player is not in a vehicle with StolenCars on, or StolenCars
                // is off, and is jacking. Vehicles within 15 units whose driver is being jacked
                // are logged as stolen.
                foreach (Vehicle v in World.GetNearbyVehicles(
                        Game.Player.Character.Position, 15))
                {
                    // Driverless vehicles are skipped, since the jacking test reads the driver's
                    // IsBeingJacked flag.
                    if (v.Driver != null)
                    {
                        if (v.Driver.IsBeingJacked == true)
                        {
                            // Lazily creates the list and skips duplicates, as the in-vehicle
                            // branch does, because the jacking state lasts several ticks.
                            if (!stolenvehicles.ContainsKey(Game.Player.Character))
                            {
                                stolenvehicles.Add(Game.Player.Character, new List<Vehicle>());
                            }
                            if (!stolenvehicles[Game.Player.Character].Contains(v))
                            {
                                stolenvehicles[Game.Player.Character].Add(v);
                            }
                        }
                    }
                }
            }
            // Stop the check when the player dies/arreseted.
            if (!Game.Player.IsAlive || Function.Call<bool>(
                Hash.IS_PLAYER_BEING_ARRESTED,
                Game.Player.Handle,
                false))
            {
                // Runs when the player is dead or the IS_PLAYER_BEING_ARRESTED native reports an
                // arrest. Zeroing LastWantedLevel means the next countdown tick adds no time,
                // because the addition needs a nonzero level.
                LastWantedLevel = 0;
                // Revert Memory to defaults.
                foreach (KeyValuePair<Ped, bool> pedkey in HasWantedValue.ToList())
                {
                    var Occupant = pedkey.Key;
                    if (Occupant == Game.Player.Character)
                    {
                        // The escape-time flag goes back to false, so a later escape adds fresh
                        // time.
                        HasWantedValue[Occupant] = false;
                    }
                }
                foreach (KeyValuePair<Ped, int> pedkey in WantedValue.ToList())
                {
                    var Occupant = pedkey.Key;
                    if (Occupant == Game.Player.Character)
                    {
                        // Zeroing the countdown means a still-true WantedInThePast ends the
                        // on-the-run state on the next countdown tick, since OnTick treats a value
                        // of 0 or less as expired.
                        WantedValue[Occupant] = 0;
                    }
                }
                // Clearing the notice flag and the meter keeps a suppressed notice or a
                // half-filled meter from carrying over past death or arrest.
                RecentlySentNotif = false;
                BeingRecognizedMeter = 0;
                // Lists are emptied rather than removed, so the player keeps the key and later
                // lookups by key still succeed.
                foreach (KeyValuePair<Ped, List<Vehicle>> pedkey in recognizedcars.ToList())
                {
                    if (pedkey.Key != null && pedkey.Value != null)
                    {
                        var Occupant = pedkey.Key;
                        if (Occupant == Game.Player.Character)
                        {
                            recognizedcars[Occupant].Clear();
                        }
                    }
                }
                foreach (KeyValuePair<Ped, bool> pedkey in PlayerPedRecognized.ToList())
                {
                    var Occupant = pedkey.Key;
                    if (Occupant == Game.Player.Character)
                    {
                        // The player counts as an unknown suspect again, so a new chase starts
                        // with the "Unknown Suspect" message unless a vehicle is recognized first.
                        PlayerPedRecognized[Occupant] = false;
                    }
                }
                foreach (KeyValuePair<Ped, List<Vehicle>> pedkey in stolenvehicles.ToList())
                {
                    if (pedkey.Key != null && pedkey.Value != null)
                    {
                        var Occupant = pedkey.Key;
                        if (Occupant == Game.Player.Character)
                        {
                            // Stolen vehicles are forgotten, so the stolen register cannot flag a
                            // vehicle from before the death or arrest.
                            stolenvehicles[Occupant].Clear();
                        }
                    }
                }
                // Lethal force must be earned again after death or arrest, by reaching level 3 or
                // by shooting or aiming at officers.
                LethalForceAuthorized = false;
                // Assign Dictionaries
                AssignDictionaries(sender, e);
            }
            else if (Game.Player.WantedLevel >= 1)
            {
                // Delete Blips
                foreach (Blip blip in currentblips)
                {
                    // Null entries are skipped. Deleting every countdown blip on each wanted tick
                    // removes the on-the-run markers once an active chase takes over.
                    if (blip == null) continue;
                    blip.Delete();
                }
                // Both lists are cleared together so currentpeds never lists an officer whose blip
                // is gone, which would stop a new blip from being added.
                currentblips.Clear();
                currentpeds.Clear();
                // Wanted In Past
                foreach (KeyValuePair<Ped, bool> pedkey in WantedInThePast.ToList())
                {
                    var Occupant = pedkey.Key;
                    bool active = pedkey.Value;
                    if (Occupant == Game.Player.Character)
                    {
                        if (active == false)
                        {
                            // Marks the player as wanted in the past. This is the flag that later
                            // enables the countdown and the recognition checks once the wanted
                            // level is back to 0.
                            WantedInThePast[Occupant] = true;
                        }
                    }
                }
                // True only on the first wanted tick after being unwanted, because the level-0
                // branch is the only place that sets CurrentlyWanted back to false.
                if (CurrentlyWanted == false)
                {
                    CurrentlyWanted = true;
                    // Revert Memory to defaults.
                    foreach (KeyValuePair<Ped, bool> pedkey in HasWantedValue.ToList())
                    {
                        var Occupant = pedkey.Key;
                        if (Game.Player.Character == Occupant)
                        {
                            // Resets the escape-time flag but not WantedValue, so leftover
                            // countdown is kept. For example, 5000 left plus a later escape from
                            // level 2 gives 5000 + 21600 = 26600.
                            HasWantedValue[Occupant] = false;
                        }
                    }

                    // Notify of Wanted Level Change
                    foreach (KeyValuePair<Ped, bool> pedkey in PlayerPedRecognized.ToList())
                    {
                        var Occupant = pedkey.Key;
                        bool active = pedkey.Value;
                        if (Occupant == Game.Player.Character)
                        {
                            // Treats the player as having a recognized vehicle if the player's
                            // list holds any non-null vehicle, not only the one currently driven.
                            bool recvehicle = false;
                            foreach (KeyValuePair<Ped, List<Vehicle>> pedkeyx in recognizedcars.ToList())
                            {
                                var Occupantx = pedkeyx.Key;
                                if (Occupantx == Game.Player.Character)
                                {
                                    if (pedkeyx.Value != null)
                                    {
                                        foreach (Vehicle veh in pedkeyx.Value)
                                        {
                                            if (veh != null)
                                            {
                                                recvehicle = true;
                                            }
                                        }
                                    }
                                }
                            }
                            // A known suspect gets the wanted level from the previous chase.
                            // LastWantedLevel still holds that level because it is not updated
                            // while the level is 0. For example, after a chase that ended at 3, a
                            // new level 1 is raised to 3.
                            if (recvehicle == true || active == true)
                            {
                                Game.Player.WantedLevel = LastWantedLevel;
                                // notify ID of player given suspect status
                                NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification", "~r~Known Suspect ~w~has been reported to local ~b~Law Enforcement~w~, nearby units respond.");
                            }
                            else
                            {
                                // notify character given suspect status
                                NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification", "~r~Unknown Suspect ~w~has been reported to local ~b~Law Enforcement~w~, nearby units respond.");
                            }
                        }
                    }
                }
                else if (CurrentlyWanted == true)
                {
                    // Force an Authorization of Lethal Force...
                    if (Game.Player.WantedLevel >= 3 && LethalForce == true)
                    {
                        // Level 3 or higher authorizes lethal force regardless of the player's
                        // actions. Because this runs first, the else branch below then handles the
                        // level.
                        LethalForceAuthorized = true;
                    }
                    if (LethalForceAuthorized == false && LethalForce == true)
                    {
                        // Runs when no arrest downgrade is flagged yet, or when the
                        // GET_WANTED_LEVEL_THRESHOLD native result equals the current wanted
                        // level.
                        if (BeingArrested == false || Function.Call<int>(Hash.GET_WANTED_LEVEL_THRESHOLD) == Game.Player.WantedLevel)
                        {
                            // Make Cops Use less force in arrests.
                            if (Game.Player.WantedLevel == 2)
                            {
                                // Drops level 2 to 1 and passes 2 to SET_MAX_WANTED_LEVEL. Without
                                // lethal force, a chase that reaches 2 is held at 1.
                                BeingArrested = true;
                                Game.Player.WantedLevel = 1;
                                Function.Call(Hash.SET_MAX_WANTED_LEVEL, 2);
                            }
                        }
                    }
                    else // If Lethal Force is ALREADY authorized continue lethal force, otherwise let cops hold off lethal force if a notification is not yet pushed.
                    {
                        // With lethal force in effect, level 1 is raised to 2 each tick and
                        // SET_MAX_WANTED_LEVEL is given 0. Clearing BeingArrested lets the
                        // downgrade run again if authorization is later removed.
                        if (Game.Player.WantedLevel == 1)
                        {
                            Game.Player.WantedLevel = 2;
                        }
                        Function.Call(Hash.SET_MAX_WANTED_LEVEL, 0);
                        BeingArrested = false;
                    }

                    // Only these six officer models count, and only when on foot or in a police
                    // vehicle and in combat with the player. Any one of them can set the
                    // recognition flags below.
                    foreach (Ped ped in World.GetNearbyPeds(
                              Game.Player.Character.Position, RecognitionDistance2))
                    {
                        if (ped != null)
                        {
                            if (ped.IsAlive && Game.Player.Character.IsAlive)
                            {
                                if (ped?.Model == PedHash.Cop01SMY || ped?.Model == PedHash.Cop01SFY
                                    || ped?.Model == PedHash.Sheriff01SFY || ped?.Model == PedHash.Sheriff01SMY
                                    || ped?.Model == PedHash.Swat01SMY || ped?.Model == PedHash.Hwaycop01SMY)
                                {
                                    if (ped.IsOnFoot == true || ped.IsInPoliceVehicle == true)
                                    {
                                        if (ped.IsInCombatAgainst(Game.Player.Character) == true)
                                        {
                                            // Lethal Force
                                            if (LethalForceAuthorized == false && LethalForce == true)
                                            {
                                                // Shooting or aiming while an officer is engaged
                                                // authorizes lethal force. The notice flag is
                                                // cleared first so this notice is not suppressed by
                                                // an earlier one.
                                                if (Game.Player.Character.IsShooting == true || Game.Player.Character.IsAiming == true)
                                                {
                                                    RecentlySentNotif = false;
                                                    LethalForceAuthorized = true;
                                                    NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification", "~r~Lethal Force ~g~IS NOW ~w~Authorized.");
                                                }
                                                // Lethal Force Aggression Radius
                                                if (ped.IsShooting == true)
                                                {
                                                    // While lethal force is not authorized, an engaged
                                                    // officer who is shooting has all tasks cleared on
                                                    // each tick they shoot.
                                                    ped?.Task.ClearAll();
                                                }
                                            }
                                            // Player Driving Recog.
                                            if (Game.Player.Character.IsInVehicle() && Game.Player.Character.CurrentVehicle != null)
                                            {
                                                // License Plate Recog
                                                if (LicenseRecognition == true)
                                                {
                                                    // Checks whether the current vehicle is already on
                                                    // the player's recognized list, so the plate notice
                                                    // appears only the first time that vehicle is
                                                    // recognized.
                                                    bool inuse = false;
                                                    foreach (KeyValuePair<Ped, List<Vehicle>> pedkey in recognizedcars.ToList())
                                                    {
                                                        var Occupant = pedkey.Key;
                                                        if (Occupant == Game.Player.Character)
                                                        {
                                                            if (pedkey.Value != null)
                                                            {
                                                                foreach (Vehicle vehx in pedkey.Value)
                                                                {
                                                                    if (vehx != null)
                                                                    {
                                                                        if (vehx == Game.Player.Character.CurrentVehicle)
                                                                        {
                                                                            inuse = true;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    if (inuse == false)
                                                    {
                                                        // The list is created lazily on first use. The
                                                        // contains check below repeats the earlier scan, so
                                                        // the vehicle is added at most once.
                                                        if (!recognizedcars.ContainsKey(Game.Player.Character))
                                                        {
                                                            recognizedcars.Add(Game.Player.Character, new List<Vehicle>());
                                                        }
                                                        if (!recognizedcars[Game.Player.Character].Contains(Game.Player.Character.CurrentVehicle))
                                                        {
                                                            recognizedcars[Game.Player.Character].Add(Game.Player.Character.CurrentVehicle);
                                                        }
                                                        NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification", "~r~Suspect's ~y~Vehicle & License Plate ~w~has been recognized.");
                                                    }
                                                }
                                                else
                                                {
                                                    // With license recognition off, every engaged tick
                                                    // in a vehicle empties the player's recognized list.
                                                    // This prevents recognition by vehicle after the
                                                    // chase.
                                                    if (recognizedcars.ContainsKey(Game.Player.Character))
                                                    {
                                                        recognizedcars[Game.Player.Character].Clear();
                                                    }
                                                }

                                                // Player Vehicle Recog
                                                if (PlayerRecognition == true)
                                                {
                                                    // A vehicle with a roof lets officers recognize the
                                                    // player at the full distance. An open vehicle
                                                    // requires them to be closer.
                                                    if (Game.Player.Character.CurrentVehicle.HasRoof == true)
                                                    {
                                                        // The officer scan already limits peds to this
                                                        // radius, so this test excludes only those at the
                                                        // edge of it.
                                                        if (Vector3.Distance(Game.Player.Character.Position, ped.Position) < RecognitionDistance2)
                                                        {
                                                            foreach (KeyValuePair<Ped, bool> pedkey in PlayerPedRecognized.ToList())
                                                            {
                                                                var Occupant = pedkey.Key;
                                                                bool active = pedkey.Value;
                                                                if (Occupant == Game.Player.Character)
                                                                {
                                                                    if (active == false)
                                                                    {
                                                                        // Recognition happens once per chase. Clearing
                                                                        // RecentlySentNotif before NotifyPlr makes sure this
                                                                        // notice is shown even if a recent notice set the
                                                                        // flag.
                                                                        PlayerPedRecognized[Occupant] = true;
                                                                        RecentlySentNotif = false;
                                                                        NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification", "~r~Suspect ~w~has been recognized.");
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Integer division halves the radius. With the
                                                        // default 35, an officer must be within 17 units to
                                                        // see into an open vehicle.
                                                        if (Vector3.Distance(Game.Player.Character.Position, ped.Position) < RecognitionDistance2 / 2)
                                                        {
                                                            foreach (KeyValuePair<Ped, bool> pedkey in PlayerPedRecognized.ToList())
                                                            {
                                                                var Occupant = pedkey.Key;
                                                                bool active = pedkey.Value;
                                                                if (Occupant == Game.Player.Character)
                                                                {
                                                                    if (active == false)
                                                                    {
                                                                        PlayerPedRecognized[Occupant] = true;
                                                                        RecentlySentNotif = false;
                                                                        NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification", "~r~Suspect ~w~has been recognized.");
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Player Vehicle Recog
                                                if (PlayerRecognition == true)
                                                {
                                                    // On foot, any engaged officer within the scan
                                                    // radius recognizes the player, with no further
                                                    // distance check.
                                                    foreach (KeyValuePair<Ped, bool> pedkey in PlayerPedRecognized.ToList())
                                                    {
                                                        var Occupant = pedkey.Key;
                                                        bool active = pedkey.Value;
                                                        if (Occupant == Game.Player.Character)
                                                        {
                                                            if (active == false)
                                                            {
                                                                PlayerPedRecognized[Occupant] = true;
                                                                RecentlySentNotif = false;
                                                                NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification", "~r~Suspect ~w~has been recognized.");
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Clears every key, not only the player's.
                                                    // AssignDictionaries adds the player back as
                                                    // unrecognized on the next tick.
                                                    PlayerPedRecognized.Clear();
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Update Memory
                LastWantedLevel = Game.Player.WantedLevel;
            }
            else if (Game.Player.WantedLevel == 0)
            {
                // Runs once on the first tick back at level 0. LastWantedLevel is left unchanged
                // here because OnTick still needs it to set the escape time and to restore the
                // level later.
                if (CurrentlyWanted == true)
                {
                    // Passes 0 to SET_MAX_WANTED_LEVEL and clears BeingArrested, matching what the
                    // lethal-force branch does.
                    Function.Call(Hash.SET_MAX_WANTED_LEVEL, 0);
                    BeingArrested = false;
                    if (LethalForce == true)
                    {
                        // Lethal force is withdrawn only while the LethalForce switch is on. With
                        // it off, the flag is left as it was.
                        LethalForceAuthorized = false;
                    }
                    CurrentlyWanted = false;
                }
            }
        }

        // Time Left Gen.
        private string GenTimeSpanFromMinutes(double minutes)
        {
            // Formats with TimeSpan's standard hh:mm:ss layout. For example, 6.0 minutes gives
            // "00:06:00".
            TimeSpan ts = TimeSpan.FromMinutes(minutes);

            string text = ts.ToString();
            // Finds the first colon, then looks for a dot after it, which would mark a
            // fractional-seconds part. A day count's dot comes before the first colon, so it is
            // not found here.
            var index = text.IndexOf(':'); // Seconds / Hours
            index = text.IndexOf('.', index); // Milliseconds / Minutes
            // When no fractional part follows, the text gets trailing spaces. For example,
            // "00:06:00" becomes "00:06:00" followed by eight spaces.
            if (index < 0) text += "        ";
            return text;
        }

        // Main Tick....
        public void OnTick(object sender, EventArgs e)
        {
            // Catches any exception from the whole tick. The rest of that tick is skipped, and the
            // next tick starts fresh with the state as the exception left it.
            try
            {
                // && binds tighter than ||, so this reads as SysEnabled and no mission, or
                // SysEnabled and missions allowed. SysEnabled is required either way.
                if (SysEnabled
                    && Game.IsMissionActive == false
                    || SysEnabled && SysEnabledDuringMissions == true)
                {
                    // OnTick Start
                    // Assign Dictionaries (Memory Management)
                    AssignDictionaries(sender, e);
                    // Check Current Status
                    CheckStatus(sender, e);

                    // On The Run Timer Checks
                    foreach (KeyValuePair<Ped, bool> pedkey in WantedInThePast.ToList())
                    {
                        // The player's WantedInThePast value is taken from a snapshot. Later in
                        // this tick the snapshot value stays true even if the countdown resets the
                        // stored flag.
                        var Occupant = pedkey.Key;
                        bool active = pedkey.Value;
                        if (Occupant == Game.Player.Character)
                        {
                            // The countdown and recognition checks run only at level 0 outside
                            // pause and loading screens, so the timer does not advance while the
                            // game is paused.
                            if (Game.Player.WantedLevel == 0 && Game.IsPaused == false
                                && Game.IsLoading == false)
                            {
                                foreach (KeyValuePair<Ped, bool> keypair in HasWantedValue.ToList())
                                {
                                    var key = keypair.Key;
                                    bool value = keypair.Value;
                                    // The countdown works only for a player who was wanted before.
                                    // Both flags are read from snapshots taken before this loop
                                    // changes them.
                                    if (Game.Player.Character == key && active == true)
                                    {
                                        // Decrement Wanted Point Timers
                                        foreach (KeyValuePair<Ped, int> pedkeyz in WantedValue.ToList())
                                        {
                                            var Occupantz = pedkeyz.Key;
                                            if (Occupantz == Game.Player.Character)
                                            {
                                                if (value == true)
                                                {
                                                    // After the escape time is added, each eligible tick
                                                    // subtracts 1. For example, 21600 added reaches 0
                                                    // after 21600 ticks at level 0.
                                                    WantedValue[Occupantz] = WantedValue[Occupantz] - 1;
                                                }
                                                else if (value == false && LastWantedLevel != 0)
                                                {
                                                    // If player was last wanted, make a note of it in memory and add points.
                                                    HasWantedValue[key] = true;
                                                    // Runs on the first eligible tick after an escape.
                                                    // Escaping from level 3 adds 10800 × 3 = 32400 on
                                                    // top of any time left over.
                                                    WantedValue[Occupantz] = WantedValue[Occupantz] + (WantedValueAddition * LastWantedLevel);
                                                    // Gen Timer Out
                                                    double ticks = WantedValue[Occupantz];
                                                    // Dividing by 3600 and rounding to one decimal gives
                                                    // the minutes shown. For example, 32400 gives 9.0,
                                                    // displayed as "00:09:00".
                                                    double TotalMinutes = Math.Round((ticks / 3600), 1);
                                                    string txtspan = GenTimeSpanFromMinutes(TotalMinutes);
                                                    // If player was recognized or has recognized car notfiy on the run.
                                                    foreach (KeyValuePair<Ped, bool> pedkeyx in PlayerPedRecognized.ToList())
                                                    {
                                                        var Occupantx = pedkeyx.Key;
                                                        bool activex = pedkeyx.Value;
                                                        if (Occupantx == Game.Player.Character)
                                                        {
                                                            // Checks the same conditions as the Known Suspect
                                                            // test in CheckStatus. A recognized character or any
                                                            // recorded vehicle produces the time-left message.
                                                            bool recvehicle = false;
                                                            foreach (KeyValuePair<Ped, List<Vehicle>> pedkeyy in recognizedcars.ToList())
                                                            {

                                                                if (pedkeyy.Key != null && pedkeyy.Value != null)
                                                                {
                                                                    var Occupanty = pedkeyy.Key;
                                                                    if (Occupanty == Game.Player.Character)
                                                                    {
                                                                        foreach (Vehicle veh in pedkeyy.Value)
                                                                        {
                                                                            if (veh != null)
                                                                            {
                                                                                recvehicle = true;
                                                                            }
                                                                        }
                                                                    }
                                                                }

                                                            }
                                                            if (recvehicle == true || activex == true)
                                                            {
                                                                // notify ID of player given suspect status
                                                                NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification",
                                                                "~y~You ~w~are now ~r~On The Run~w~! ~g~     Time Left: " + txtspan);
                                                            }
                                                            else
                                                            {
                                                                // This message says the player is not on the run,
                                                                // but the escape time was still added and the
                                                                // countdown continues. An unrecognized player on
                                                                // foot cannot be re-identified, because the on-foot
                                                                // checks need PlayerPedRecognized.
                                                                NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification",
                                                                    "~y~You ~w~were ~g~NOT ~r~Recognized ~w~by ~b~Law Enforcement Units~w~. (Not on the run)");
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // Runs after the decrement, so it sees this tick's value. If
                                // LastWantedLevel was 0, as after a death, no time was added, the
                                // value is still 0, and the on-the-run state ends at once.
                                foreach (KeyValuePair<Ped, int> keypair in WantedValue.ToList())
                                {
                                    var key = keypair.Key;
                                    int value = keypair.Value;
                                    if (Game.Player.Character == key && active == true)
                                    {
                                        if (value <= 0)
                                        {
                                            foreach (KeyValuePair<Ped, bool> keypairs in HasWantedValue.ToList())
                                            {
                                                var keys = keypairs.Key;
                                                bool values = keypairs.Value;
                                                if (Game.Player.Character == keys)
                                                {
                                                    // The end notice is shown only if RecentlySentNotif
                                                    // is false, so a recognition notice from the
                                                    // previous tick can suppress it.
                                                    NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification",
                                                    "~y~You ~w~are no longer ~r~On The Run~w~!");
                                                    // Revert Memory to defaults.
                                                    if (WantedInThePast.ContainsKey(Occupant))
                                                    {
                                                        // Clearing the player's wanted-in-the-past flag
                                                        // stops the countdown and the on-foot and vehicle
                                                        // recognition checks from the next tick on.
                                                        WantedInThePast[Occupant] = false;
                                                    }
                                                    if (HasWantedValue.ContainsKey(keys))
                                                    {
                                                        HasWantedValue[keys] = false;
                                                    }
                                                    if (PlayerPedRecognized.ContainsKey(keys))
                                                    {
                                                        PlayerPedRecognized[keys] = false;
                                                    }
                                                    if (recognizedcars.ContainsKey(keys))
                                                    {
                                                        // The recognized vehicles are forgotten but
                                                        // stolenvehicles is kept, so the stolen register can
                                                        // still flag the player later.
                                                        recognizedcars[keys].Clear();
                                                    }
                                                    if (WantedValue.ContainsKey(key))
                                                    {
                                                        WantedValue[key] = 0;
                                                    }
                                                    // Clears the flag so the next notice can appear.
                                                    RecentlySentNotif = false;
                                                }
                                            }
                                        }
                                    }
                                }


                                // Police Recognition Checkers
                                bool isrecognized = false;
                                // Officers can re-identify the player only after a past chase. The
                                // stolen-vehicle register below does not depend on this flag.
                                if (active == true)
                                {
                                    foreach (Ped ped2 in World.GetNearbyPeds(
                                            Game.Player.Character.Position, RecognitionDistance1))
                                    {
                                        // Once an officer has recognized the player this tick, the
                                        // remaining officers from the scan are skipped. This
                                        // limits blips and meter increments to a single officer
                                        // per tick.
                                        if (isrecognized == false)
                                        {
                                            // Only the four patrol and sheriff models count here,
                                            // and only officers who are not already in combat.
                                            // SWAT and highway officers are not included.
                                            if (ped2.IsAlive && ped2.IsInCombat == false && Game.Player.Character.IsAlive)
                                            {
                                                if (ped2?.Model == PedHash.Cop01SMY || ped2?.Model == PedHash.Cop01SFY
                                                    || ped2?.Model == PedHash.Sheriff01SFY || ped2?.Model == PedHash.Sheriff01SMY)
                                                {
                                                    // NG Limiters - Player is ON FOOT
                                                    if (Game.Player.Character.IsOnFoot == true)
                                                    {
                                                        foreach (KeyValuePair<Ped, bool> pedkey2 in PlayerPedRecognized.ToList())
                                                        {
                                                            var Occupant2 = pedkey2.Key;
                                                            bool active2 = pedkey2.Value;
                                                            if (Occupant2 == Game.Player.Character)
                                                            {
                                                                if (active2 == true)
                                                                {
                                                                    // Adds a blip to each newly recognizing officer only
                                                                    // once. Blips stay until a tick with no recognition,
                                                                    // or a wanted tick, deletes them.
                                                                    if (currentpeds.Contains(ped2) == false)
                                                                    {
                                                                        if (ped2 != null)
                                                                        {
                                                                            var Blip = ped2?.AddBlip();
                                                                            currentblips.Add(Blip);
                                                                            currentpeds.Add(ped2);
                                                                            Blip.Name = "Police";
                                                                            Blip.Sprite = BlipSprite.Enemy;
                                                                        }
                                                                    }
                                                                    // The notice is shown once. Setting
                                                                    // RecentlySentNotif afterwards keeps it from
                                                                    // repeating on later ticks while recognition
                                                                    // continues.
                                                                    isrecognized = true;
                                                                    // notify ID of player given suspect status
                                                                    NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification",
                                                                    "~y~You ~w~are being ~r~Recognized ~w~by ~b~Law Enforcement~w~!");
                                                                    RecentlySentNotif = true;
                                                                    BeingRecognizedMeter++;
                                                                    // The pursuit task is issued again each tick with
                                                                    // the player's current position, so the officer
                                                                    // keeps heading toward the player while recognizing
                                                                    // them.
                                                                    if (ped2?.IsInPoliceVehicle == true)
                                                                    {
                                                                        ped2?.Task.DriveTo(ped2?.CurrentVehicle, Game.Player.Character.Position, 100f,
                                                                            30f, DrivingStyle.Normal);
                                                                    }
                                                                    if (ped2?.IsOnFoot == true && ped2.IsWalking == false)
                                                                    {
                                                                        ped2?.Task.RunTo(Game.Player.Character.Position, false);
                                                                    }
                                                                    // After enough consecutive recognition ticks at
                                                                    // level 0, the previous chase's level comes back.
                                                                    // With the default 300, the meter must reach 300
                                                                    // without a break.
                                                                    if (BeingRecognizedMeter >= RecognitionMeter && Game.Player.WantedLevel == 0)
                                                                    {
                                                                        RecentlySentNotif = false;
                                                                        NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification",
                                                                        "~y~You ~w~were ~r~Recognized ~w~by ~b~Law Enforcement~w~!");
                                                                        Game.Player.WantedLevel = LastWantedLevel;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else // NG LIMITERS - PLAYER IN VEH
                                                    {
                                                        // Player Vehicle Recog
                                                        foreach (KeyValuePair<Ped, List<Vehicle>> pedkey2 in recognizedcars.ToList())
                                                        {
                                                            if (pedkey2.Key != null && pedkey2.Value != null)
                                                            {
                                                                var Occupant2 = pedkey2.Key;
                                                                if (Occupant2 == Game.Player.Character)
                                                                {
                                                                    foreach (Vehicle vehx in pedkey2.Value)
                                                                    {
                                                                        if (vehx != null)
                                                                        {
                                                                            if (vehx == Game.Player.Character.CurrentVehicle)
                                                                            {
                                                                                // Unlike the on-foot path, this adds the blip
                                                                                // without a null check on ped2, so the Blip result
                                                                                // is used directly.
                                                                                if (currentpeds.Contains(ped2) == false)
                                                                                {
                                                                                    var Blip = ped2?.AddBlip();
                                                                                    currentblips.Add(Blip);
                                                                                    currentpeds.Add(ped2);
                                                                                    Blip.Name = "Police";
                                                                                    Blip.Sprite = BlipSprite.Enemy;
                                                                                }
                                                                                isrecognized = true;
                                                                                // notify ID of player given suspect status
                                                                                NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification",
                                                                                "~y~Your Vehicle ~w~is being ~r~Recognized ~w~by ~b~Law Enforcement~w~!");
                                                                                RecentlySentNotif = true;
                                                                                BeingRecognizedMeter++;
                                                                                if (ped2?.IsInPoliceVehicle == true)
                                                                                {
                                                                                    ped2?.Task.DriveTo(ped2?.CurrentVehicle, Game.Player.Character.Position, 100f,
                                                                                        30f, DrivingStyle.Normal);
                                                                                }
                                                                                if (ped2?.IsOnFoot == true && ped2.IsWalking == false)
                                                                                {
                                                                                    ped2?.Task.RunTo(Game.Player.Character.Position, false);
                                                                                }
                                                                                // Vehicle recognition sets the wanted level to 1,
                                                                                // not LastWantedLevel as character recognition does.
                                                                                if (BeingRecognizedMeter >= RecognitionMeter && Game.Player.WantedLevel == 0)
                                                                                {
                                                                                    RecentlySentNotif = false;
                                                                                    NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification",
                                                                                    "~y~Your Vehicle ~w~was ~r~Recognized ~w~by ~b~Law Enforcement~w~!");
                                                                                    Game.Player.WantedLevel = 1;
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        // Player Character Recog
                                                        foreach (KeyValuePair<Ped, bool> pedkey2 in PlayerPedRecognized.ToList())
                                                        {
                                                            var Occupant2 = pedkey2.Key;
                                                            bool active2 = pedkey2.Value;
                                                            if (Occupant2 == Game.Player.Character)
                                                            {
                                                                if (active2 == true)
                                                                {
                                                                    // Integer division halves the radius, so with the
                                                                    // default 25 an officer must be within 12 units to
                                                                    // recognize the driver.
                                                                    if (Vector3.Distance(Game.Player.Character.Position, ped2.Position) < RecognitionDistance1 / 2)
                                                                    {
                                                                        if (currentpeds.Contains(ped2) == false)
                                                                        {
                                                                            if (ped2 != null)
                                                                            {
                                                                                var Blip = ped2?.AddBlip();
                                                                                currentblips.Add(Blip);
                                                                                currentpeds.Add(ped2);
                                                                                Blip.Name = "Police";
                                                                                Blip.Sprite = BlipSprite.Enemy;
                                                                            }
                                                                        }
                                                                        isrecognized = true;
                                                                        // notify ID of player given suspect status
                                                                        NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification",
                                                                                    "~y~You ~w~are being ~r~Recognized ~w~by ~b~Law Enforcement~w~!");
                                                                        RecentlySentNotif = true;
                                                                        // A single officer that matches both the recognized
                                                                        // vehicle and the player character adds 2 to the
                                                                        // meter in one tick. The default 300 can then be
                                                                        // reached in 150 ticks.
                                                                        BeingRecognizedMeter++;
                                                                        if (ped2?.IsInPoliceVehicle == true)
                                                                        {
                                                                            ped2?.Task.DriveTo(ped2?.CurrentVehicle, Game.Player.Character.Position, 100f,
                                                                                30f, DrivingStyle.Normal);
                                                                        }
                                                                        if (ped2?.IsOnFoot == true && ped2.IsWalking == false)
                                                                        {
                                                                            ped2?.Task.RunTo(Game.Player.Character.Position, false);
                                                                        }
                                                                        if (BeingRecognizedMeter >= RecognitionMeter && Game.Player.WantedLevel == 0)
                                                                        {
                                                                            RecentlySentNotif = false;
                                                                            NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification",
                                                                            "~y~You ~w~were ~r~Recognized ~w~by ~b~Law Enforcement~w~!");
                                                                            // The driver-recognition path restores the previous
                                                                            // chase level, unlike the plate path above, which
                                                                            // sets 1.
                                                                            Game.Player.WantedLevel = LastWantedLevel;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // Stolen Vehicle Register
                                if (stolenvehicles.ContainsKey(Game.Player.Character) && Game.Player.Character.IsInVehicle()
                                    && StolenCarsRecognition == true)
                                {
                                    // Runs only when the player has a stolen-vehicle entry, is in
                                    // a vehicle, and the register is enabled. Officers are skipped
                                    // if another check already recognized the player this tick.
                                    foreach (Ped ped2 in World.GetNearbyPeds(
                                            Game.Player.Character.Position, RecognitionDistance3))
                                    {
                                        if (isrecognized == false)
                                        {
                                            if (ped2.IsAlive && ped2.IsInCombat == false && Game.Player.Character.IsAlive)
                                            {
                                                if (ped2?.Model == PedHash.Cop01SMY || ped2?.Model == PedHash.Cop01SFY
                                                    || ped2?.Model == PedHash.Sheriff01SFY || ped2?.Model == PedHash.Sheriff01SMY)
                                                {
                                                    // Iterates the live dictionary without a snapshot,
                                                    // which is possible because nothing in this loop
                                                    // changes stolenvehicles.
                                                    foreach (KeyValuePair<Ped, List<Vehicle>> pedkey2 in stolenvehicles)
                                                    {
                                                        var Occupant2 = pedkey2.Key;
                                                        if (Occupant2 == Game.Player.Character)
                                                        {
                                                            foreach (Vehicle veh in pedkey2.Value)
                                                            {
                                                                if (veh != null)
                                                                {
                                                                    // Only the vehicle currently being driven counts.
                                                                    // Other stolen vehicles still listed for the player
                                                                    // are ignored.
                                                                    if (veh == Game.Player.Character.CurrentVehicle)
                                                                    {
                                                                        if (currentpeds.Contains(ped2) == false)
                                                                        {
                                                                            var Blip = ped2.AddBlip();
                                                                            currentblips.Add(Blip);
                                                                            currentpeds.Add(ped2);
                                                                            Blip.Name = "Police";
                                                                            Blip.Sprite = BlipSprite.Enemy;
                                                                        }
                                                                        isrecognized = true;
                                                                        // notify ID of player given suspect status
                                                                        NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification",
                                                                        "~y~Your ~w~stolen vehicle is being ~r~Recognized ~w~by ~b~Law Enforcement~w~!");
                                                                        RecentlySentNotif = true;
                                                                        BeingRecognizedMeter++;
                                                                        if (ped2?.IsInPoliceVehicle == true)
                                                                        {
                                                                            ped2?.Task.DriveTo(ped2?.CurrentVehicle, Game.Player.Character.Position, 100f,
                                                                                30f, DrivingStyle.Normal);
                                                                        }
                                                                        if (ped2?.IsOnFoot == true && ped2.IsWalking == false)
                                                                        {
                                                                            ped2?.Task.RunTo(Game.Player.Character.Position, false);
                                                                        }
                                                                        if (BeingRecognizedMeter >= RecognitionMeter && Game.Player.WantedLevel == 0)
                                                                        {
                                                                            RecentlySentNotif = false;
                                                                            NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification",
                                                                            "~y~Your ~w~stolen vehicle was ~r~Recognized ~w~by ~b~Law Enforcement~w~! ~y~Law Enforcement will now attempt to arrest you.");
                                                                            // A stolen-vehicle recognition starts a new chase at
                                                                            // level 1. That new chase then sets WantedInThePast,
                                                                            // which enables the countdown after it ends.
                                                                            Game.Player.WantedLevel = 1;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // If a Police Officer is NOT recognizing the player immediately clear up variables.
                                if (isrecognized == false)
                                {
                                    // A single tick with no recognizing officer resets the meter,
                                    // lets the next notice appear, and removes every officer blip.
                                    // Recognition therefore has to be continuous to reach
                                    // RecognitionMeter.
                                    RecentlySentNotif = false;
                                    BeingRecognizedMeter = 0;
                                    foreach (Blip blip in currentblips)
                                    {
                                        if (blip != null)
                                        {
                                            blip.Delete();
                                        }
                                    }
                                    currentblips.Clear();
                                    currentpeds.Clear();
                                }
                                // End of Police Recog Checkers
                            }
                            else if (active == false && Game.Player.WantedLevel == 0 && Game.IsPaused == false
                                && Game.IsLoading == false)
                            {
                                LastWantedLevel = 0;
                                // Revert Memory to defaults.
                                foreach (KeyValuePair<Ped, bool> pedkey2 in HasWantedValue.ToList())
                                {
                                    var Occupant2 = pedkey2.Key;
                                    if (Occupant2 == Game.Player.Character)
                                    {
                                        HasWantedValue[Occupant2] = false;
                                    }
                                }
                                foreach (KeyValuePair<Ped, int> pedkey2 in WantedValue.ToList())
                                {
                                    var Occupant2 = pedkey2.Key;
                                    if (Occupant2 == Game.Player.Character)
                                    {
                                        WantedValue[Occupant] = 0;
                                    }
                                }
                                RecentlySentNotif = false;
                                BeingRecognizedMeter = 0;
                                foreach (KeyValuePair<Ped, List<Vehicle>> pedkey2 in recognizedcars.ToList())
                                {
                                    var Occupant2 = pedkey2.Key;
                                    if (Occupant2 == Game.Player.Character)
                                    {
                                        recognizedcars[Occupant2].Clear();
                                    }
                                }
                                foreach (KeyValuePair<Ped, bool> pedkey2 in PlayerPedRecognized.ToList())
                                {
                                    var Occupant2 = pedkey2.Key;
                                    if (Occupant2 == Game.Player.Character)
                                    {
                                        PlayerPedRecognized[Occupant2] = false;
                                    }
                                }
                                foreach (KeyValuePair<Ped, List<Vehicle>> pedkey2 in stolenvehicles.ToList())
                                {
                                    if (pedkey2.Key != null && pedkey2.Value != null)
                                    {
                                        var Occupant2 = pedkey2.Key;
                                        if (Occupant2 == Game.Player.Character)
                                        {
                                            stolenvehicles[Occupant2].Clear();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // OnTick End
                }
                else
                {
                    // Runs on each tick that the system is off or suspended by a mission. Lethal
                    // force is withdrawn, but all other flags, counters and lists stay as they
                    // were.
                    LethalForceAuthorized = false;
                }
            }
            /// <Anti-Crash & EXC> catch the exception after an unhandled exception arose during the running of the script...
            catch (Exception _error)
            {
                // Reports only the exception message, through Notification.Show directly, so it
                // appears even with notifications turned off.
                GTA.UI.Notification.Show(
                    "An unhandled exception occurred: ~r~" + _error.Message + ". ~y~Please report this to DraviTra, the developer of the mod!"
                    , false
                );
            }
        }
        /// <summary>
        /// Handles only the "SysEnabled" name. Any other config name is ignored without an error.
        /// </summary>
        public void UIConfig(string configname, bool onoroff)
        {
            if (configname == "SysEnabled")
            {
                SysEnabled = onoroff;
            }
        }
    }
}
