/*
 * Adds a police recognition layer on top of the game's wanted system for the player's ped, run
 * once per call of OnTick. Each active tick, CheckSettings and AssignDictionaries prepare the
 * per-ped state. AddAllPolice refreshes the cached officers every 180 ticks, DeathTrigger wipes
 * everything on death or arrest, CheckStatus records stolen plates and handles wanted-level
 * changes, and RecognitionCheck lets facing officers with a clear line of sight identify the
 * player or a plate. When the wanted level falls to zero after a chase, OnTick turns the last
 * level into a countdown of ticks and reports the player as on the run until it expires. The
 * per-ped dictionaries, the officer and blip sets and the meter fields are shared by all these
 * methods, so their order inside OnTick matters.
 */
using System;
using System.Collections.Generic;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;

namespace EPR.MainLogic
{
    /// <summary>
    /// OnTick has the shape of an event handler and does all the work. Every other method is
    /// private and is reached only through it, while the settings fields are internal so they can
    /// be changed from outside the class.
    /// </summary>
    internal class RemadeMainLogic
    {
        /// <summary>
        /// Master switch. When false, OnTick does nothing at all, so no meter drains, no countdown
        /// advances and no reset happens while it is off.
        /// </summary>
        internal bool SysEnabled = true;
        /// <summary>
        /// Lets the system keep running while Game.IsMissionActive is true. Otherwise a mission
        /// suspends every step, including the on-the-run countdown.
        /// </summary>
        internal bool SysEnabledDuringMissions = false;
        /// <summary>
        /// Enables plate identification during a chase. When false, CheckSettings empties the
        /// current ped's recognized plates on every tick.
        /// </summary>
        internal bool LicenseRecognition = true;
        /// <summary>
        /// Enables identification of the player's ped. When false, CheckSettings resets
        /// PlayerPedRecognized every tick, which also shuts off the out-of-chase identity branch in
        /// RecognitionCheck.
        /// </summary>
        internal bool PlayerRecognition = true;
        /// <summary>
        /// Runtime state rather than a setting. It is set when the wanted level reaches 3, or when
        /// an officer in combat sees the player shoot or aim or has taken weapon damage. It is
        /// cleared on the first unwanted tick if LethalForce is on. While it is set, the two-star
        /// arrest hold in CheckStatus is released and not reapplied.
        /// </summary>
        internal bool LethalForceAuthorized = false;
        /// <summary>
        /// Turns on the lethal-force and arrest-hold logic. With it off, this class never sets or
        /// clears LethalForceAuthorized and never applies the hold.
        /// </summary>
        internal bool LethalForce = true;
        /// <summary>
        /// Enables recording stolen or jacked plates in CheckStatus and the stolen-plate pass in
        /// RecognitionCheck. When false, CheckSettings clears the stored plates every tick.
        /// </summary>
        internal bool StolenCars = true;
        /// <summary>
        /// Gate inside NotifyPlr. When false, every message sent through it is suppressed, but the
        /// exception notifications in OnTick still show because they call Notification.Show
        /// directly.
        /// </summary>
        internal bool Notifications = true;
        /// <summary>
        /// When false, RayCastCheck reports a clear view for any two points, so walls and terrain
        /// no longer hide the player from officers.
        /// </summary>
        internal bool RaycastCheck = true;
        /// <summary>
        /// Meter points needed before an unwanted player gets one star. Each qualifying officer
        /// adds one point per tick, and each tick with no observer removes five.
        /// </summary>
        internal int RecognitionMeter = 300;
        /// <summary>
        /// Range for calm officers to notice an already identified player outside a chase. It is
        /// halved by integer division, 25 becoming 12, when the player is in a roofed vehicle.
        /// </summary>
        internal int RecognitionDistance1 = 25;
        /// <summary>
        /// Range for officers in combat to identify the player or plate during a chase. The
        /// roofed-vehicle face check uses half of it, 17 by integer division.
        /// </summary>
        internal int RecognitionDistance2 = 35;
        /// <summary>
        /// Range at which calm officers notice a stolen plate while the player is not wanted.
        /// </summary>
        internal int RecognitionDistance3 = 25;
        /// <summary>
        /// Ticks of on-the-run time added per star of the last wanted level. OnTick divides by 3600
        /// to show minutes, so the default gives 3 minutes per star: 2 stars add 21600 ticks, shown
        /// as 6 minutes.
        /// </summary>
        internal int WantedValueAddition = 10800;


        /// <summary>
        /// Law-enforcement peds near the player, refreshed by AddAllPolice every 180 ticks. Between
        /// refreshes it can hold peds that have since moved away or died, which is why every use
        /// re-checks distance and IsAlive.
        /// </summary>
        HashSet<Ped> currentcoppeds = new HashSet<Ped>();

        /// <summary>
        /// Blips this class added to officers that were observing the player. All of them are
        /// deleted, and the set emptied, on any tick where no officer qualified.
        /// </summary>
        HashSet<Blip> currentblips = new HashSet<Blip>();

        /// <summary>
        /// This and the next five dictionaries are keyed by the player's current Ped and filled by
        /// AssignDictionaries, so a different player ped gets its own entries while the old ones
        /// stay. WantedInThePast marks that a chase happened since the last full reset.
        /// </summary>
        Dictionary<Ped, bool> WantedInThePast = new Dictionary<Ped, bool>();
        /// <summary>
        /// True once the post-chase countdown has been seeded from LastWantedLevel. CheckStatus
        /// sets it back to false on every wanted tick, so the next drop to zero adds more time.
        /// </summary>
        Dictionary<Ped, bool> HasWantedValue = new Dictionary<Ped, bool>();
        /// <summary>
        /// Whether officers have identified the player's ped. It decides whether the countdown is
        /// announced and whether a new wanted level is restored to the previous chase's level.
        /// </summary>
        internal Dictionary<Ped, bool> PlayerPedRecognized = new Dictionary<Ped, bool>();
        /// <summary>
        /// Remaining on-the-run ticks for the ped, decremented once per active tick while the
        /// wanted level is zero.
        /// </summary>
        internal Dictionary<Ped, int> WantedValue = new Dictionary<Ped, int>();
        /// <summary>
        /// Plates seen by officers during a chase, stored as the text returned by
        /// GET_VEHICLE_NUMBER_PLATE_TEXT and compared as exact strings.
        /// </summary>
        internal Dictionary<Ped, HashSet<string>> recognizedcars = new Dictionary<Ped, HashSet<string>>();
        /// <summary>
        /// Plate texts of vehicles the player stole or jacked. An unwanted player driving one of
        /// them can be spotted by officers within RecognitionDistance3.
        /// </summary>
        internal Dictionary<Ped, HashSet<string>> stolenvehicles = new Dictionary<Ped, HashSet<string>>();

        /// <summary>
        /// Ped models treated as law enforcement by the constructor and AddAllPolice. ped.Model is
        /// cast to PedHash for the lookup, so a ped matches only if its model hash equals one of
        /// these entries, including the two written as raw numbers.
        /// </summary>
        internal HashSet<PedHash> CopPedHash = new HashSet<PedHash>()
        {
            PedHash.Cop01SFY,
            PedHash.Cop01SMY,
            PedHash.Sheriff01SFY,
            PedHash.Sheriff01SMY,
            PedHash.Swat01SMY,
            PedHash.FibOffice01SMM,
            PedHash.FibOffice02SMM,
            PedHash.FibSec01,
            PedHash.FibSec01SMM,
            unchecked((PedHash)(-163714847)),
            (PedHash)988062523,
            PedHash.Marine01SMY,
            PedHash.Marine01SMM,
            PedHash.Marine02SMY,
            PedHash.Marine02SMM,
            PedHash.Marine03SMY,
        };


        /// <summary>
        /// True while the two-star level is held down at one star, with the native called with 2.
        /// It is cleared when lethal force is authorized or the wanted level returns to 0.
        /// </summary>
        bool BeingArrested = false;
        /// <summary>
        /// Edge detector for the wanted level. Going from false to true runs the report and
        /// level-restore logic once per chase, and going from true to false runs the cleanup once.
        /// </summary>
        bool CurrentlyWanted = false;
        /// <summary>
        /// Recognition progress shared by the three observer branches in RecognitionCheck. A
        /// warning is sent when an observer sees it at 0, and a star is given when it reaches
        /// RecognitionMeter.
        /// </summary>
        int BeingRecognizedMeter = 0;


        /// <summary>
        /// Counts active ticks toward the next AddAllPolice scan, which runs on every 180th one.
        /// Because the count starts at 0, the officer set stays empty for the first 179 active
        /// ticks.
        /// </summary>
        int Counter = 0;
        /// <summary>
        /// Wanted level from the last tick the player was wanted. It is not updated while the level
        /// is 0, so after a chase it still holds the final level, which seeds the countdown and
        /// restores the level for an identified player.
        /// </summary>
        internal int LastWantedLevel = 0;

        /// <summary>
        /// Removes any PoliceCarDot blip already attached to a cop-model ped when the instance is
        /// built. Blips added later are listed in currentblips and deleted through it, but blips
        /// present at construction are not in that set, so RecognitionCheck's cleanup would not
        /// remove them.
        /// </summary>
        internal RemadeMainLogic()
        {
            foreach (Ped ped in World.GetAllPeds())
            {
                if (ped != null)
                {
                    if (CopPedHash.Contains((PedHash)ped.Model))
                    {
                        if (ped.AttachedBlip != null)
                        {
                            if (ped.AttachedBlip.Sprite == BlipSprite.PoliceCarDot)
                            {
                                ped.AttachedBlip.Delete();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Per-tick driver. Because of the early gate, paused, loading or disabled periods freeze
        /// all meters and countdowns instead of advancing them.
        /// </summary>
        internal void OnTick(object sender, EventArgs e)
        {
            try
            {

                // Both sides need SysEnabled. The second side lets the system run during a mission
                // only when SysEnabledDuringMissions is set.
                if ((SysEnabled && !Game.IsMissionActive) || (SysEnabled && SysEnabledDuringMissions))
                {
                    if (!Game.IsPaused && !Game.IsLoading)
                    {
                        // CheckSettings also creates the dictionary entries. It must run before
                        // anything indexes them by the player ped, because the Dictionary indexer
                        // throws on a missing key.
                        CheckSettings();

                        Counter++;

                        // Scanning only every 180 ticks limits the nearby-ped search. Recognition
                        // works from the cached set in between.
                        if (Counter >= 180)
                        {
                            Counter = 0;
                            AddAllPolice();
                        }

                        AssignDictionaries();
                        // DeathTrigger runs before CheckStatus and RecognitionCheck, so on death
                        // or arrest those steps already see the cleared state in the same tick.
                        DeathTrigger();

                        // CheckStatus updates LastWantedLevel before the countdown block below
                        // reads it.
                        CheckStatus();
                        RecognitionCheck();

                        if (Game.Player.WantedLevel == 0)
                        {
                            // WantedInThePast being true at zero stars means a chase has ended.
                            // HasWantedValue then separates the single seeding tick from the
                            // counting ticks that follow.
                            if (WantedInThePast[Game.Player.Character])
                            {
                                if (HasWantedValue[Game.Player.Character])
                                {
                                    // One decrement per active tick, so time spent paused, loading
                                    // or with the system off does not count toward expiry.
                                    if (WantedValue[Game.Player.Character] > 0)
                                    {
                                        WantedValue[Game.Player.Character] -= 1;
                                    }
                                    else
                                    {
                                        // The end message is shown only if the player was
                                        // identified, or is in a vehicle whose plate was
                                        // identified. The full reset below happens either way.
                                        if (PlayerPedRecognized[Game.Player.Character])
                                        {
                                            NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification", "~y~You ~w~are no longer ~r~On The Run~w~!");
                                        }
                                        else
                                        {
                                            // Plate text is re-read from the current vehicle, so
                                            // the end message depends on the vehicle the player is
                                            // in when the countdown expires, not the one used in
                                            // the chase.
                                            if (Game.Player.Character.IsInVehicle() && recognizedcars[Game.Player.Character].Contains(Function.Call<string>(Hash.GET_VEHICLE_NUMBER_PLATE_TEXT, Game.Player.Character.CurrentVehicle)))
                                            {
                                                NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification", "~y~You ~w~are no longer ~r~On The Run~w~!");
                                            }
                                        }

                                        // Full reset to a clean slate, the same set of fields
                                        // DeathTrigger clears. Clearing WantedInThePast stops this
                                        // block from running again until a new chase.
                                        Game.Player.WantedLevel = 0;
                                        LastWantedLevel = 0;
                                        BeingRecognizedMeter = 0;
                                        HasWantedValue[Game.Player.Character] = false;
                                        PlayerPedRecognized[Game.Player.Character] = false;
                                        WantedInThePast[Game.Player.Character] = false;
                                        WantedValue[Game.Player.Character] = 0;

                                        stolenvehicles[Game.Player.Character].Clear();
                                        recognizedcars[Game.Player.Character].Clear();
                                    }
                                }
                                else if (!HasWantedValue[Game.Player.Character])
                                {
                                    // Seeds the countdown on the first zero-star tick after a
                                    // chase, using the final level CheckStatus recorded while the
                                    // player was wanted.
                                    if (LastWantedLevel != 0)
                                    {
                                        HasWantedValue[Game.Player.Character] = true;
                                        // The time is added rather than assigned, so time left
                                        // over from an interrupted countdown carries over. For
                                        // example, 1000 ticks left plus a new 2-star chase gives
                                        // 1000 + 21600 = 22600 ticks.
                                        WantedValue[Game.Player.Character] += WantedValueAddition * LastWantedLevel;
                                        double ticks = WantedValue[Game.Player.Character];
                                        // 3600 ticks count as one minute here. Rounding to one
                                        // decimal shows the time in 6-second steps; 22600 ticks
                                        // become about 6.3 minutes.
                                        double minutes = Math.Round(ticks / 3600.0f, 1);

                                        string time = GenTimeSpanFromMinutes(minutes);

                                        // The announcement depends on what officers could link to
                                        // the player: the identified ped, the identified plate of
                                        // the current vehicle, or neither. In the last case only
                                        // the message differs, and the countdown still runs with
                                        // the flags set.
                                        if (PlayerPedRecognized[Game.Player.Character])
                                        {
                                            NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification", "~y~You ~w~are now ~r~On The Run~w~! ~g~     Time Left: " + time);
                                        }
                                        else
                                        {
                                            if (Game.Player.Character.IsInVehicle() && recognizedcars[Game.Player.Character].Contains(Function.Call<string>(Hash.GET_VEHICLE_NUMBER_PLATE_TEXT, Game.Player.Character.CurrentVehicle)))
                                            {
                                                NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification", "~y~You ~w~are now ~r~On The Run~w~! ~g~     Time Left: " + time);
                                            }
                                            else
                                            {
                                                NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification", "~y~You ~w~were ~g~NOT ~r~Recognized ~w~by ~b~Law Enforcement Units~w~. (Not on the run)");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Notification.Show(exc.StackTrace.ToString(), false);
                Notification.Show("~y~Error Occurred, Please report this to DraviTra, the developer of the mod!", false);
                Notification.Show("Exception happened in MainLogic, cannot be disabled. Critical error.", false);
            }
        }

        /// <summary>
        /// Adds default entries for the current player ped to all six per-ped dictionaries when
        /// they are missing. Existing entries are left untouched, so the second call in each tick,
        /// made by OnTick after CheckSettings, is harmless.
        /// </summary>
        void AssignDictionaries()
        {
            if (!WantedInThePast.ContainsKey(Game.Player.Character))
            {
                WantedInThePast.Add(Game.Player.Character, false);
            }
            if (!HasWantedValue.ContainsKey(Game.Player.Character))
            {
                HasWantedValue.Add(Game.Player.Character, false);
            }
            if (!PlayerPedRecognized.ContainsKey(Game.Player.Character))
            {
                PlayerPedRecognized.Add(Game.Player.Character, false);
            }
            if (!WantedValue.ContainsKey(Game.Player.Character))
            {
                WantedValue.Add(Game.Player.Character, 0);
            }
            if (!recognizedcars.ContainsKey(Game.Player.Character))
            {
                recognizedcars.Add(Game.Player.Character, new HashSet<string>());
            }
            if (!stolenvehicles.ContainsKey(Game.Player.Character))
            {
                stolenvehicles.Add(Game.Player.Character, new HashSet<string>());
            }
        }

        /// <summary>
        /// Shows a notification with the icon matching one of four exact strings, including
        /// "Micheal" for NotificationIcon.Michael. Any other string, or Notifications being false,
        /// shows nothing.
        /// </summary>
        void NotifyPlr(string icon, string user, string subject, string msg)
        {
            if (Notifications)
            {
                if (icon == "Call911")
                {
                    Notification.Show(NotificationIcon.Call911, user, subject, msg, true, false);
                    return;
                }
                else if (icon == "Franklin")
                {
                    Notification.Show(NotificationIcon.Franklin, user, subject, msg, true, false);
                    return;
                }
                else if (icon == "Trevor")
                {
                    Notification.Show(NotificationIcon.Trevor, user, subject, msg, true, false);
                    return;
                }
                else if (icon == "Micheal")
                {
                    Notification.Show(NotificationIcon.Michael, user, subject, msg, true, false);
                    return;
                }
            }
        }

        /// <summary>
        /// Formats the minutes with TimeSpan's default ToString, which writes hours:minutes:seconds
        /// after an optional days prefix ending in '.'. For example, 6 minutes gives "00:06:00".
        /// </summary>
        string GenTimeSpanFromMinutes(double minutes)
        {
            TimeSpan t = TimeSpan.FromMinutes(minutes);
            string answer = t.ToString();
            // Searching for '.' only after the first ':' ignores the days separator, so only a
            // fractional-seconds part counts. For example, 1.5 days gives "1.12:00:00", which has
            // no '.' after the colon.
            int hoursind = answer.IndexOf(':');
            int decind = answer.IndexOf('.', hoursind);
            // When there is no fraction part, eight spaces are appended. When there is one, the
            // string is returned as produced.
            if (decind < 0) answer += "        ";
            return answer;
        }

        /// <summary>
        /// Runs only while the player is alive. It first records plates of stolen, alarmed or
        /// jacked vehicles, then handles wanted-level changes. The first wanted tick reports the
        /// suspect and may raise the level, later wanted ticks manage lethal force and the arrest
        /// hold, and the first unwanted tick after a chase undoes both.
        /// </summary>
        void CheckStatus()
        {
            if (Game.Player.IsAlive)
            {
                if (Game.Player.Character.IsInVehicle())
                {
                    if (StolenCars)
                    {
                        // A vehicle counts as stolen if the game marks it stolen or its alarm is
                        // sounding. Only the plate text is stored, so any vehicle with the same
                        // text would match later.
                        if (Game.Player.Character.CurrentVehicle.IsStolen || Game.Player.Character.CurrentVehicle.IsAlarmSounding)
                        {
                            if (!stolenvehicles.ContainsKey(Game.Player.Character))
                            {
                                stolenvehicles.Add(Game.Player.Character, new HashSet<string>());
                            }
                            if (!stolenvehicles[Game.Player.Character].Contains(Function.Call<string>(Hash.GET_VEHICLE_NUMBER_PLATE_TEXT, Game.Player.Character.CurrentVehicle)))
                            {
                                stolenvehicles[Game.Player.Character].Add(Function.Call<string>(Hash.GET_VEHICLE_NUMBER_PLATE_TEXT, Game.Player.Character.CurrentVehicle));
                            }
                        }
                    }
                }
                else if (Game.Player.Character.IsJacking)
                {
                    if (StolenCars)
                    {
                        // While jacking, the player is not yet inside the target, so vehicles
                        // within 15 units whose driver is being jacked are recorded instead. Every
                        // such vehicle in range is added, not only the one the player is entering.
                        if (World.GetNearbyVehicles(Game.Player.Character.Position, 15.0f).Length != 0)
                        {
                            foreach (Vehicle veh in World.GetNearbyVehicles(Game.Player.Character.Position, 15.0f))
                            {
                                if (veh.Driver != null)
                                {
                                    if (veh.Driver.IsBeingJacked)
                                    {
                                        if (!stolenvehicles.ContainsKey(Game.Player.Character))
                                        {
                                            stolenvehicles.Add(Game.Player.Character, new HashSet<string>());
                                        }
                                        if (!stolenvehicles[Game.Player.Character].Contains(Function.Call<string>(Hash.GET_VEHICLE_NUMBER_PLATE_TEXT, veh)))
                                        {
                                            stolenvehicles[Game.Player.Character].Add(Function.Call<string>(Hash.GET_VEHICLE_NUMBER_PLATE_TEXT, veh));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // WantedInThePast and HasWantedValue are refreshed on every wanted tick, so a new
                // chase that starts during a countdown sets up seeding again for the next drop to
                // zero.
                if (Game.Player.WantedLevel > 0)
                {
                    WantedInThePast[Game.Player.Character] = true;
                    HasWantedValue[Game.Player.Character] = false;
                    if (!CurrentlyWanted)
                    {
                        CurrentlyWanted = true;
                        if (PlayerPedRecognized[Game.Player.Character])
                        {
                            // An identified player gets back the previous chase's level at once.
                            // For example, a player whose last chase ended at 4 stars and who now
                            // triggers 1 star is set to 4.
                            Game.Player.WantedLevel = LastWantedLevel;
                            NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification", "~r~Identified Individual ~w~has been reported to local ~b~Law Enforcement~w~, nearby units respond.");
                        }
                        else if (Game.Player.Character.IsInVehicle())
                        {
                            if (recognizedcars[Game.Player.Character].Contains(Function.Call<string>(Hash.GET_VEHICLE_NUMBER_PLATE_TEXT, Game.Player.Character.CurrentVehicle)))
                            {
                                // Integer halving: a last level of 5 gives 2, 3 gives 1, and 1
                                // gives 0, which falls through to a floor of one star.
                                if (LastWantedLevel / 2 > 0)
                                {
                                    Game.Player.WantedLevel = LastWantedLevel / 2;
                                }
                                else
                                {
                                    Game.Player.WantedLevel = 1;
                                }
                                NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification", "~r~Unknown Wanted Suspect with Known Wanted Vehicle ~w~has been reported to local ~b~Law Enforcement~w~, nearby units respond.");
                            }
                            else
                            {
                                NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification", "~r~Unknown Suspect ~w~has been reported to local ~b~Law Enforcement~w~, nearby units respond.");
                            }
                        }
                        else
                        {
                            NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification", "~r~Unknown Suspect ~w~has been reported to local ~b~Law Enforcement~w~, nearby units respond.");
                        }
                    }
                    else
                    {
                        // Later wanted ticks. The authorization message appears only when the
                        // level rose to 3 or more during this chase. A chase whose first tick
                        // already stored LastWantedLevel at 3 or more authorizes silently.
                        if (LethalForce)
                        {
                            if (Game.Player.WantedLevel >= 3)
                            {
                                if (!LethalForceAuthorized)
                                {
                                    LethalForceAuthorized = true;
                                    if (LastWantedLevel < 3)
                                    {
                                        NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification", "~r~Shots Fired! Lethal Force ~g~IS NOW ~w~Authorized.");
                                    }
                                }
                            }

                            // Arrest hold: without lethal force, a level of exactly 2 is pushed
                            // back to 1 and the native is called with 2. BeingArrested keeps this
                            // from happening more than once per hold.
                            if (!LethalForceAuthorized)
                            {
                                if (!BeingArrested)
                                {
                                    if (Game.Player.WantedLevel == 2)
                                    {
                                        BeingArrested = true;
                                        Game.Player.WantedLevel = 1;
                                        Function.Call((Hash)0x1454F2448DE30163, 2);
                                    }
                                }
                            }
                            else
                            {
                                // Once lethal force is authorized, an active hold is released: one
                                // star goes back to two and the native is called with 0.
                                if (BeingArrested)
                                {
                                    BeingArrested = false;
                                    if (Game.Player.WantedLevel == 1)
                                    {
                                        Game.Player.WantedLevel = 2;
                                    }
                                    Function.Call((Hash)0x1454F2448DE30163, 0);
                                }
                            }
                        }
                    }
                    // Recorded on every wanted tick, including the first, so it reflects any level
                    // set by the branches above.
                    LastWantedLevel = Game.Player.WantedLevel;
                }
                else
                {
                    // First unwanted tick after a chase: the hold is released and authorization
                    // cleared. LastWantedLevel is kept so OnTick can seed the countdown.
                    if (CurrentlyWanted)
                    {
                        CurrentlyWanted = false;
                        Function.Call((Hash)0x1454F2448DE30163, 0);
                        BeingArrested = false;
                        if (LethalForce)
                        {
                            LethalForceAuthorized = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// On death, or while the game reports the player as being arrested, clears the wanted
        /// level and all tracking for the current ped, so neither a countdown nor an identification
        /// survives. It repeats on every such tick, not just once.
        /// </summary>
        void DeathTrigger()
        {
            if (!Game.Player.IsAlive || (Function.Call<bool>(Hash.IS_PLAYER_BEING_ARRESTED, Game.Player.Handle, false)))
            {
                Game.Player.WantedLevel = 0;
                LastWantedLevel = 0;
                BeingRecognizedMeter = 0;
                HasWantedValue[Game.Player.Character] = false;
                PlayerPedRecognized[Game.Player.Character] = false;
                WantedInThePast[Game.Player.Character] = false;
                WantedValue[Game.Player.Character] = 0;

                stolenvehicles[Game.Player.Character].Clear();
                recognizedcars[Game.Player.Character].Clear();
            }
        }

        /// <summary>
        /// Scans peds within the sum of the three recognition distances (85 with the defaults),
        /// which covers the largest of them, and adds living cop-model peds that are not yet
        /// cached. It then prunes peds that are null, dead or no longer a cop model. Living
        /// officers that moved out of range are kept, since each use re-checks distance.
        /// </summary>
        void AddAllPolice()
        {
            foreach (Ped ped in World.GetNearbyPeds(Game.Player.Character.Position, RecognitionDistance1 + RecognitionDistance2 + RecognitionDistance3))
            {
                if (ped != null)
                {
                    if (!currentcoppeds.Contains(ped))
                    {
                        if (ped.IsAlive)
                        {
                            if (CopPedHash.Contains((PedHash)ped.Model))
                            {
                                currentcoppeds.Add(ped);
                            }
                        }
                    }
                }
            }


            if (currentcoppeds.Count > 0)
            {
                // Removal is deferred to a second set because removing from a HashSet while
                // enumerating it with foreach throws InvalidOperationException.
                HashSet<Ped> deletepeds = new HashSet<Ped>();
                foreach (Ped ped in currentcoppeds)
                {
                    if (ped != null)
                    {
                        if (!ped.IsAlive)
                        {
                            deletepeds.Add(ped);
                        }
                        if (!CopPedHash.Contains((PedHash)ped.Model))
                        {
                            deletepeds.Add(ped);
                        }
                    }
                    else
                    {
                        deletepeds.Add(ped);
                    }
                }

                foreach (Ped ped in deletepeds)
                {
                    currentcoppeds.Remove(ped);
                }
            }

        }

        /// <summary>
        /// Returns true when RaycastCheck is off, or when a ray between the two points hits no map
        /// geometry. With IntersectFlags.Map, vehicles and peds in between do not block the view.
        /// </summary>
        bool RayCastCheck(Vector3 pos1, Vector3 pos2)
        {
            if (RaycastCheck)
            {
                if (!World.Raycast(pos1, pos2, IntersectFlags.Map).DidHit)
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Decides each tick which cached officers can see the player. During a chase, officers in
        /// combat within RecognitionDistance2 can authorize lethal force and identify the plate or
        /// the ped. Outside a chase, calm officers build BeingRecognizedMeter when they see an
        /// identified player or a stolen plate, and a full meter gives one star. A tick with no
        /// qualifying observer removes the blips and drains the meter.
        /// </summary>
        void RecognitionCheck()
        {
            if (Game.Player.Character.IsAlive)
            {
                // Set by any qualifying observer in the unwanted branches. It makes the
                // stolen-plate pass skip once the identity pass has matched, and it decides the
                // cleanup at the end. Nothing sets it during a chase, so officer blips are removed
                // on every wanted tick.
                bool notsearching = false;


                if (Game.Player.WantedLevel > 0)
                {
                    if (PlayerRecognition || LicenseRecognition)
                    {
                        if (currentcoppeds.Count > 0)
                        {
                            foreach (Ped ped in currentcoppeds)
                            {
                                if (ped != null)
                                {
                                    if (Vector3.Distance(ped.Position, Game.Player.Character.Position) <= RecognitionDistance2)
                                    {
                                        // Facing test: the officer's front point must be at least
                                        // as close to the player as its rear point, which places
                                        // the player roughly in front of the officer.
                                        if (Vector3.Distance(ped.FrontPosition, Game.Player.Character.Position) <= Vector3.Distance(ped.RearPosition, Game.Player.Character.Position))
                                        {
                                            if (RayCastCheck(ped.Position, Game.Player.Character.Position))
                                            {
                                                if (ped.IsAlive)
                                                {
                                                    if (ped.IsInCombatAgainst(Game.Player.Character))
                                                    {
                                                        // Any in-combat observer authorizes lethal force on
                                                        // seeing the player shoot or aim, or once it has
                                                        // been damaged by any weapon.
                                                        if (!LethalForceAuthorized && LethalForce)
                                                        {
                                                            if (Game.Player.Character.IsShooting || Game.Player.Character.IsAiming || ped.HasBeenDamagedByAnyWeapon())
                                                            {
                                                                LethalForceAuthorized = true;
                                                                NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification", "~r~Shots Fired! Lethal Force ~g~IS NOW ~w~Authorized.");
                                                            }
                                                        }

                                                        if (Game.Player.Character.IsInVehicle())
                                                        {
                                                            if (LicenseRecognition)
                                                            {
                                                                // Each new plate is added and announced once. A
                                                                // plate already in the set stays silent.
                                                                if (!recognizedcars[Game.Player.Character].Contains(Function.Call<string>(Hash.GET_VEHICLE_NUMBER_PLATE_TEXT, Game.Player.Character.CurrentVehicle)))
                                                                {
                                                                    recognizedcars[Game.Player.Character].Add(Function.Call<string>(Hash.GET_VEHICLE_NUMBER_PLATE_TEXT, Game.Player.Character.CurrentVehicle));
                                                                    NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification", "~r~Suspect's ~y~Vehicle & License Plate ~w~has been identified, Plate: ~b~" + Function.Call<string>(Hash.GET_VEHICLE_NUMBER_PLATE_TEXT, Game.Player.Character.CurrentVehicle));
                                                                }
                                                            }
                                                            if (PlayerRecognition)
                                                            {
                                                                // In a roofed vehicle, the face is identified only
                                                                // at a distance strictly under RecognitionDistance2
                                                                // / 2 (17 with the default). With no roof, any
                                                                // in-range observer identifies it.
                                                                if (Game.Player.Character.CurrentVehicle.HasRoof)
                                                                {
                                                                    if (Vector3.Distance(Game.Player.Character.Position, ped.Position) < RecognitionDistance2 / 2)
                                                                    {
                                                                        if (!PlayerPedRecognized[Game.Player.Character])
                                                                        {
                                                                            PlayerPedRecognized[Game.Player.Character] = true;
                                                                            NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification", "~r~Suspect ~w~has been identified.");
                                                                        }
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    if (!PlayerPedRecognized[Game.Player.Character])
                                                                    {
                                                                        PlayerPedRecognized[Game.Player.Character] = true;
                                                                        NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification", "~r~Suspect ~w~has been identified.");
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (PlayerRecognition)
                                                            {
                                                                if (!PlayerPedRecognized[Game.Player.Character])
                                                                {
                                                                    PlayerPedRecognized[Game.Player.Character] = true;
                                                                    NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification", "~r~Suspect ~w~has been identified.");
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
                    }
                }
                else
                {
                    // Outside a chase, this pass only notices an already identified player. An
                    // unidentified player can still be spotted through a stolen plate in the pass
                    // below.
                    if (PlayerRecognition || LicenseRecognition)
                    {
                        bool noblipneeded = false;
                        if (noblipneeded || PlayerPedRecognized[Game.Player.Character])
                        {
                            if (!notsearching)
                            {
                                if (currentcoppeds.Count > 0)
                                {
                                    foreach (Ped ped in currentcoppeds)
                                    {
                                        if (ped != null)
                                        {
                                            // Officers that are already fighting, shooting or
                                            // frozen in place are ignored, so only calm ones build
                                            // the meter.
                                            if (!ped.IsInCombat && !ped.IsShooting && !ped.IsPositionFrozen)
                                            {
                                                if (Vector3.Distance(ped.Position, Game.Player.Character.Position) <= RecognitionDistance1)
                                                {
                                                    if (Vector3.Distance(ped.FrontPosition, Game.Player.Character.Position) <= Vector3.Distance(ped.RearPosition, Game.Player.Character.Position))
                                                    {
                                                        if (RayCastCheck(ped.Position, Game.Player.Character.Position))
                                                        {
                                                            if (ped.IsAlive)
                                                            {
                                                                if (Game.Player.Character.IsInVehicle())
                                                                {
                                                                    if (noblipneeded)
                                                                    {
                                                                        notsearching = true;
                                                                        if (ped.AttachedBlip == null)
                                                                        {
                                                                            Blip blip = ped?.AddBlip();
                                                                            currentblips.Add(blip);
                                                                            blip.Sprite = BlipSprite.PoliceCarDot;
                                                                            blip.Name = "Police";
                                                                        }
                                                                        if (BeingRecognizedMeter == 0)
                                                                        {
                                                                            NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification", "~y~Your Vehicle ~w~is being ~r~Recognized ~w~by ~b~Law Enforcement~w~!");
                                                                        }
                                                                        BeingRecognizedMeter += 1;
                                                                        if (BeingRecognizedMeter >= RecognitionMeter)
                                                                        {
                                                                            if (Game.Player.WantedLevel == 0)
                                                                            {
                                                                                NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification", "~y~Your Vehicle ~w~was ~r~Recognized ~w~by ~b~Law Enforcement~w~!");
                                                                                Game.Player.WantedLevel = 1;
                                                                            }
                                                                        }
                                                                    }
                                                                    if (PlayerRecognition)
                                                                    {
                                                                        if (PlayerPedRecognized[Game.Player.Character])
                                                                        {
                                                                            if (Game.Player.Character.CurrentVehicle.HasRoof)
                                                                            {
                                                                                // Roofed vehicle: the observer must be within
                                                                                // RecognitionDistance1 / 2, 12 by integer division
                                                                                // and inclusive. An open vehicle uses the full
                                                                                // RecognitionDistance1.
                                                                                if (Vector3.Distance(ped.Position, Game.Player.Character.Position) <= RecognitionDistance1 / 2)
                                                                                {
                                                                                    notsearching = true;
                                                                                    if (ped.AttachedBlip == null)
                                                                                    {
                                                                                        // A blip is added only to an officer that has none.
                                                                                        // Blips the game itself attached are left alone and
                                                                                        // are not tracked for deletion.
                                                                                        Blip blip = ped?.AddBlip();
                                                                                        currentblips.Add(blip);
                                                                                        blip.Sprite = BlipSprite.PoliceCarDot;
                                                                                        blip.Name = "Police";
                                                                                    }
                                                                                    if (BeingRecognizedMeter == 0)
                                                                                    {
                                                                                        NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification", "~y~You ~w~are being ~r~Recognized ~w~by ~b~Law Enforcement~w~!");
                                                                                    }
                                                                                    // The meter rises once per qualifying officer per
                                                                                    // tick, so two officers watching fill the default
                                                                                    // 300 in 150 ticks. The first point triggers the
                                                                                    // warning message.
                                                                                    BeingRecognizedMeter += 1;
                                                                                    if (BeingRecognizedMeter >= RecognitionMeter)
                                                                                    {
                                                                                        // The star is given only while the player is still
                                                                                        // unwanted. On the next tick RecognitionCheck takes
                                                                                        // the wanted branch, so the message is not repeated.
                                                                                        if (Game.Player.WantedLevel == 0)
                                                                                        {
                                                                                            NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification", "~y~You ~w~were ~r~Recognized ~w~by ~b~Law Enforcement~w~!");
                                                                                            Game.Player.WantedLevel = 1;
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                notsearching = true;
                                                                                if (ped.AttachedBlip == null)
                                                                                {
                                                                                    Blip blip = ped?.AddBlip();
                                                                                    currentblips.Add(blip);
                                                                                    blip.Sprite = BlipSprite.PoliceCarDot;
                                                                                    blip.Name = "Police";
                                                                                }
                                                                                if (BeingRecognizedMeter == 0)
                                                                                {
                                                                                    NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification", "~y~You ~w~are being ~r~Recognized ~w~by ~b~Law Enforcement~w~!");
                                                                                }
                                                                                BeingRecognizedMeter += 1;
                                                                                if (BeingRecognizedMeter >= RecognitionMeter)
                                                                                {
                                                                                    if (Game.Player.WantedLevel == 0)
                                                                                    {
                                                                                        NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification", "~y~You ~w~were ~r~Recognized ~w~by ~b~Law Enforcement~w~!");
                                                                                        Game.Player.WantedLevel = 1;
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    if (PlayerRecognition)
                                                                    {
                                                                        // On foot, an identified player is noticed anywhere
                                                                        // within RecognitionDistance1, with no halving.
                                                                        if (PlayerPedRecognized[Game.Player.Character])
                                                                        {
                                                                            notsearching = true;
                                                                            if (ped.AttachedBlip == null)
                                                                            {
                                                                                Blip blip = ped?.AddBlip();
                                                                                currentblips.Add(blip);
                                                                                blip.Sprite = BlipSprite.PoliceCarDot;
                                                                                blip.Name = "Police";
                                                                            }
                                                                            if (BeingRecognizedMeter == 0)
                                                                            {
                                                                                NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification", "~y~You ~w~are being ~r~Recognized ~w~by ~b~Law Enforcement~w~!");
                                                                            }
                                                                            BeingRecognizedMeter += 1;
                                                                            if (BeingRecognizedMeter >= RecognitionMeter)
                                                                            {
                                                                                if (Game.Player.WantedLevel == 0)
                                                                                {
                                                                                    NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification", "~y~You ~w~were ~r~Recognized ~w~by ~b~Law Enforcement~w~!");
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
                                    }
                                }
                            }
                        }
                    }
                    // The stolen-plate pass runs only if no officer qualified in the identity pass
                    // this tick, so both passes never add to the meter in the same tick.
                    if (StolenCars)
                    {
                        if (!notsearching)
                        {
                            if (Game.Player.Character.IsInVehicle() && stolenvehicles[Game.Player.Character].Contains(Function.Call<string>(Hash.GET_VEHICLE_NUMBER_PLATE_TEXT, Game.Player.Character.CurrentVehicle)))
                            {
                                if (currentcoppeds.Count > 0)
                                {
                                    foreach (Ped ped in currentcoppeds)
                                    {
                                        if (ped != null)
                                        {
                                            if (!ped.IsInCombat && !ped.IsShooting && !ped.IsPositionFrozen)
                                            {
                                                // Only distance, facing, line of sight and being
                                                // alive are checked here. No roof halving applies.
                                                if (Vector3.Distance(ped.Position, Game.Player.Character.Position) <= RecognitionDistance3)
                                                {
                                                    if (Vector3.Distance(ped.FrontPosition, Game.Player.Character.Position) <= Vector3.Distance(ped.RearPosition, Game.Player.Character.Position))
                                                    {
                                                        if (RayCastCheck(ped.Position, Game.Player.Character.Position))
                                                        {
                                                            if (ped.IsAlive)
                                                            {
                                                                notsearching = true;
                                                                if (ped.AttachedBlip == null)
                                                                {
                                                                    Blip blip = ped?.AddBlip();
                                                                    currentblips.Add(blip);
                                                                    blip.Sprite = BlipSprite.PoliceCarDot;
                                                                    blip.Name = "Police";
                                                                }
                                                                if (BeingRecognizedMeter == 0)
                                                                {
                                                                    NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification", "~y~Your ~w~stolen vehicle is being ~r~Recognized ~w~by ~b~Law Enforcement~w~!");
                                                                }
                                                                BeingRecognizedMeter += 1;
                                                                if (BeingRecognizedMeter >= RecognitionMeter)
                                                                {
                                                                    if (Game.Player.WantedLevel == 0)
                                                                    {
                                                                        // The plate is included in the message only at the
                                                                        // moment the star is given.
                                                                        NotifyPlr("Call911", "Law Enforcement", "~g~Police Notification", "~y~Your ~w~stolen vehicle was ~r~Recognized ~w~by ~b~Law Enforcement~w~! Plate: ~b~" + Function.Call<string>(Hash.GET_VEHICLE_NUMBER_PLATE_TEXT, Game.Player.Character.CurrentVehicle));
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
                        }
                    }
                }
                // No observer this tick: the blips this class placed are deleted and five points
                // are drained. A full default meter of 300 empties in 60 unobserved ticks. The
                // else branch sets the meter to 0 only when it is not positive.
                if (!notsearching)
                {
                    foreach (Blip blip in currentblips)
                    {
                        if (blip != null)
                        {
                            blip.Delete();
                        }
                    }
                    currentblips.Clear();
                    if (BeingRecognizedMeter > 0)
                    {
                        BeingRecognizedMeter -= 5;
                    }
                    else
                    {
                        BeingRecognizedMeter = 0;
                    }
                }

            }
        }

        /// <summary>
        /// Applies the feature toggles to stored state every tick. A disabled feature loses its
        /// collected plates or identification for the current ped at once, so turning it back on
        /// starts from nothing. It also makes sure the dictionary entries exist before OnTick reads
        /// them.
        /// </summary>
        void CheckSettings()
        {
            AssignDictionaries();
            if (!LicenseRecognition)
            {
                recognizedcars[Game.Player.Character].Clear();
            }
            if (!PlayerRecognition)
            {
                PlayerPedRecognized[Game.Player.Character] = false;
            }
            if (!StolenCars)
            {
                stolenvehicles[Game.Player.Character].Clear();
            }
        }
    }
}
