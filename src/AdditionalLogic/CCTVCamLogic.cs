/*
 * Watches security-camera props near the player on each tick, marks them on the map, and raises
 * the wanted level when a camera in range sees suspicious actions or, in OnTheRun mode, keeps a
 * recognized player or vehicle in view long enough. OnTick first walks nearby props. It tracks
 * healthy onscreen cameras in CurrentInRangeCCTV and updates their blips and the shared detection
 * counter. A second pass over that set then restores or drops blips. The recognition flags and
 * LastWantedLevel are only read in this class, never assigned, and any exception in OnTick
 * switches the logic off for this instance.
 */
using EPR.FrameworkLogic;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace EPR.AdditionalLogic
{
    /// <summary>
    /// Keeps one instance's camera tracking, blip and detection-counter state. All the work happens
    /// in OnTick, whose (sender, EventArgs) signature fits an event handler; the constructor only
    /// clears existing CCTV blips.
    /// </summary>
    class CCTVCamLogic
    {
        /// <summary>
        /// Detection radius in world units. A camera reacts only within this distance, props are
        /// searched at twice it, and the "half range" checks use integer division: 20 gives 40, 20
        /// and 10, while 15 would give 30, 15 and 7.
        /// </summary>
        internal int MaxDetectionRange = 20;
        /// <summary>
        /// Master switch; while false, OnTick only runs the one-time blip cleanup in its disabled
        /// branch.
        /// </summary>
        internal bool SysEnabled = false;
        /// <summary>
        /// Latch for that cleanup. It is set once the sweep has run so the sweep does not repeat
        /// every tick, and it is cleared again whenever the enabled branch runs.
        /// </summary>
        internal bool DisableFunc = false;
        /// <summary>
        /// When true, cameras in range react to combat, shooting, jacking, stealth kills and
        /// similar actions; when false, only the recognition counter can raise the wanted level.
        /// </summary>
        internal bool SysSusActions = true;

        // NEW FEATURE V1.2 - On The Run
        internal bool OnTheRun = false;
        /// <summary>
        /// Recognition state that OnTick reads but this class never assigns; each flag only counts
        /// when its matching option below is also true.
        /// </summary>
        internal bool PlrRecognized = false;
        internal bool CarRecognized = false;
        internal bool IsCarStolen = false;
        /// <summary>
        /// Options that allow each recognition kind; with OnTheRun set, a false option makes OnTick
        /// handle that kind as if it were not recognized.
        /// </summary>
        internal bool PlrRecognition = true;
        internal bool CarRecognition = true;
        internal bool CarStolen = true;
        /// <summary>
        /// When false, any active mission sends OnTick to its disabled branch, which removes all
        /// CCTV blips until the mission ends.
        /// </summary>
        internal bool SysEnabledDuringMissions = false;

        // NEW FEATURE V1.2 - Immersive Mode
        internal bool Notifications = true;
        /// <summary>
        /// Turning this off makes the second pass delete the blips of tracked cameras, and it stops
        /// the first loop from adding new ones.
        /// </summary>
        internal bool Blips = true;
        /// <summary>
        /// Value the counter must reach before a recognition dispatch. The counter grows by one or
        /// two per qualifying camera per tick, so with one camera at +1 this takes 300 ticks, and
        /// at +2 it takes 150.
        /// </summary>
        internal int DetectionTime = 300;
        /// <summary>
        /// Shared detection counter, summed over every camera in range. It drops by one on any tick
        /// with no increment and never goes below zero; any dispatch from a recognition path resets
        /// it to zero.
        /// </summary>
        internal int CurrentDetetectionTime = 0;
        /// <summary>
        /// Set when any camera adds to the counter in the current tick; OnTick checks it after the
        /// prop loop to decide whether to decay, then clears it.
        /// </summary>
        internal bool IncrementedDetectionTime = false;
        /// <summary>
        /// Wanted level reapplied by every recognition dispatch and by suspicious actions from a
        /// recognized target in a vehicle; this class never assigns it.
        /// </summary>
        internal int LastWantedLevel = 0;

        /// <summary>
        /// Model hashes of the camera and camera-pole props that count as CCTV, hashed once per
        /// instance. The HashSet keeps the per-tick model check on each nearby prop constant-time.
        /// </summary>
        private readonly HashSet<int> CCTVProps = new HashSet<int>
        {
        Function.Call<int>(Hash.GET_HASH_KEY, "hei_prop_bank_cctv_01"),
        Function.Call<int>(Hash.GET_HASH_KEY, "hei_prop_bank_cctv_02"),
        Function.Call<int>(Hash.GET_HASH_KEY, "prop_cctv_cam_01a"),
        Function.Call<int>(Hash.GET_HASH_KEY, "prop_cctv_cam_02a"),
        Function.Call<int>(Hash.GET_HASH_KEY, "prop_cctv_cam_01b"),
        Function.Call<int>(Hash.GET_HASH_KEY, "prop_cctv_cam_05a"),
        Function.Call<int>(Hash.GET_HASH_KEY, "prop_cctv_cam_04c"),
        Function.Call<int>(Hash.GET_HASH_KEY, "prop_cctv_cam_06a"),
        Function.Call<int>(Hash.GET_HASH_KEY, "prop_cctv_pole_04"),
        Function.Call<int>(Hash.GET_HASH_KEY, "prop_cctv_pole_02"),
        Function.Call<int>(Hash.GET_HASH_KEY, "prop_cctv_pole_01a"),
        Function.Call<int>(Hash.GET_HASH_KEY, "prop_cctv_cam_03a"),
        Function.Call<int>(Hash.GET_HASH_KEY, "prop_cctv_cam_04a"),
        Function.Call<int>(Hash.GET_HASH_KEY, "prop_cctv_cam_07a"),
        Function.Call<int>(Hash.GET_HASH_KEY, "prop_cs_cctv"),
        Function.Call<int>(Hash.GET_HASH_KEY, "p_cctv_s")
        };

        /// <summary>
        /// Cameras that were seen healthy and onscreen within the search radius. The set is kept
        /// across ticks so the second pass can manage their blips even after they go offscreen, and
        /// OnTick removes entries along several paths.
        /// </summary>
        private HashSet<Prop> CurrentInRangeCCTV = new HashSet<Prop>();

        /// <summary>
        /// Set only by the catch block in OnTick. Once true, every later call skips all work, so a
        /// single exception disables the logic until a new instance is created.
        /// </summary>
        private bool SysFailSafe = false;

        /// <summary>
        /// Deletes any prop's first attached blip that carries the same name and sprite OnTick
        /// gives its camera blips, so a new instance does not start beside old markers.
        /// </summary>
        internal CCTVCamLogic()
        {
            foreach (Prop prop in World.GetAllProps())
            {
                if (prop != null)
                {
                    if (prop.AttachedBlip != null)
                    {
                        // Both the name and the sprite must match, so other blips attached to
                        // props are left alone.
                        if (prop.AttachedBlip.Name == "CCTV" && prop.AttachedBlip.Sprite == BlipSprite.Dispatch)
                        {
                            prop.AttachedBlip.Delete();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows a notification only when Notifications is true. The icon is chosen by exact match
        /// on "Call911", "Franklin", "Trevor" or "Micheal"; any other string shows nothing.
        /// </summary>
        private void NotifyPlr(string icon, string user, string subject, string msg)
        {
            if (Notifications)
            {
                if (icon == "Call911")
                {
                    Notification.Show(NotificationIcon.Call911, user, subject, msg, true);
                }
                else if (icon == "Franklin")
                {
                    Notification.Show(NotificationIcon.Franklin, user, subject, msg, true);
                }
                else if (icon == "Trevor")
                {
                    Notification.Show(NotificationIcon.Trevor, user, subject, msg, true);
                }
                else if (icon == "Micheal")
                {
                    Notification.Show(NotificationIcon.Michael, user, subject, msg, true);
                }
            }
        }

        /// <summary>
        /// Each call runs the first loop over nearby props, then the counter decay, then the second
        /// pass over tracked cameras. All of it sits inside a try whose catch trips SysFailSafe.
        /// </summary>
        internal void OnTick(object sender, EventArgs e)
        {
            try
            {
                if (!SysFailSafe)
                {
                    // Runs when SysEnabled holds and either no mission is active or
                    // SysEnabledDuringMissions allows it; every other case goes to the cleanup
                    // branch at the end.
                    if ((SysEnabled && !Game.IsMissionActive) || (SysEnabled && SysEnabledDuringMissions && Game.IsMissionActive))
                    {
                        // Clearing the latch means the blip sweep runs again the next time the
                        // system is switched off or blocked by a mission.
                        DisableFunc = false;
                        // Searches at twice the detection radius, so cameras get blips and
                        // tracking before they can detect. With the default of 20, the search
                        // covers 40 units while detection needs 20.
                        foreach (Prop prop in World.GetNearbyProps(Game.Player.Character.Position, MaxDetectionRange * 2))
                        {
                            if (prop != null)
                            {
                                if (CCTVProps.Contains(prop.Model))
                                {
                                    // Offscreen cameras are skipped entirely in this loop: they
                                    // are not added, their blips are not changed here, and they
                                    // add nothing to the counter.
                                    if (!Function.Call<bool>(Hash.IS_PROP_OFFSCREEN, prop))
                                    {
                                        // A camera damaged by any weapon, or no longer alive, is
                                        // handled by the else branch at the end, which drops it
                                        // from tracking and deletes its CCTV blip.
                                        if (!prop.HasBeenDamagedByAnyWeapon() && prop.IsAlive)
                                        {
                                            // The camera is added whatever the wanted level is;
                                            // with Blips on and a wanted level, it is removed
                                            // again just below.
                                            if (!CurrentInRangeCCTV.Contains(prop))
                                            {
                                                CurrentInRangeCCTV.Add(prop);
                                            }
                                            if (Blips)
                                            {
                                                if (Game.Player.WantedLevel == 0) // Only adds blip and removes if player wanted level is 0
                                                {
                                                    if (prop.AttachedBlip == null)
                                                    {
                                                        // New blips start white. They turn red while the
                                                        // camera adds to the counter and go back to white
                                                        // when the player is outside the detection range.
                                                        var blip = prop.AddBlip();
                                                        blip.Color = BlipColor.White;
                                                        blip.Sprite = BlipSprite.Dispatch;
                                                        blip.Name = "CCTV";
                                                        // The rotation is the sum of the prop's three
                                                        // rotation angles, truncated to an int; for example,
                                                        // (0, 0, 90.7) gives 90.
                                                        blip.Rotation = (int)(prop.Rotation.X + prop.Rotation.Y + prop.Rotation.Z);
                                                        blip.Position = prop.Position;
                                                    }
                                                }
                                                else
                                                {
                                                    // When the player is wanted, the camera leaves
                                                    // tracking and loses its CCTV blip, so blips only
                                                    // show while the player has no wanted level.
                                                    if (CurrentInRangeCCTV.Contains(prop))
                                                    {
                                                        CurrentInRangeCCTV.Remove(prop);
                                                    }
                                                    if (prop.AttachedBlip != null)
                                                    {
                                                        if (prop.AttachedBlip.Name == "CCTV" && prop.AttachedBlip.Sprite == BlipSprite.Dispatch)
                                                        {
                                                            prop.AttachedBlip.Delete();
                                                        }
                                                    }
                                                }
                                            }

                                                // Detection needs the full detection radius. Between
                                                // that radius and twice it, the camera is only
                                                // displayed, and the else at the end resets its blip
                                                // to white.
                                                if (Game.Player.Character.IsInRange(prop.Position, MaxDetectionRange))
                                                {
                                                    // Detection runs only while the player has no wanted
                                                    // level; when wanted, the else below drops the
                                                    // camera and deletes its blip, whether or not Blips
                                                    // is on.
                                                    if (Game.Player.WantedLevel == 0)
                                                    {
                                                        if (OnTheRun) // On the run notification and behavior
                                                        {
                                                            // In a vehicle, a recognized car is checked first,
                                                            // then a stolen car, then the player alone, and only
                                                            // the first match applies. With no match, only
                                                            // suspicious actions count.
                                                            if (Game.Player.Character.IsInVehicle())
                                                            {
                                                                // Each camera in range adds +1 per tick. With
                                                                // defaults and one camera, a recognized car alone
                                                                // reaches 300 in 300 ticks; a recognized player in a
                                                                // roofless car adds a second +1 and fires at 150.
                                                                if (CarRecognized && CarRecognition)
                                                                {
                                                                    if (prop.AttachedBlip != null)
                                                                    {
                                                                        prop.AttachedBlip.Color = BlipColor.Red;
                                                                    }
                                                                    // The flag stops this tick's end-of-loop decay.
                                                                    CurrentDetetectionTime += 1;
                                                                    IncrementedDetectionTime = true;
                                                                    if (PlrRecognized && PlrRecognition)
                                                                    {
                                                                        // With a roof, the extra +1 for a recognized player
                                                                        // applies only within half range (10 units by
                                                                        // default); without a roof, it applies anywhere in
                                                                        // detection range.
                                                                        if (Game.Player.Character.CurrentVehicle.HasRoof)
                                                                        {
                                                                            if (Game.Player.Character.IsInRange(prop.Position, MaxDetectionRange / 2))
                                                                            {
                                                                                CurrentDetetectionTime += 1;
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            CurrentDetetectionTime += 1;
                                                                        }
                                                                    }
                                                                    // Reaching DetectionTime dispatches: the wanted
                                                                    // level becomes LastWantedLevel and the counter
                                                                    // restarts at 0, so the next dispatch needs a full
                                                                    // new run.
                                                                    if (DetectionTime <= CurrentDetetectionTime)
                                                                    {
                                                                        Game.Player.WantedLevel = LastWantedLevel;
                                                                        CurrentDetetectionTime = 0;
                                                                        // The notification depends on Notifications, but the
                                                                        // wanted-level change and the counter reset happen
                                                                        // either way.
                                                                        NotifyPlr("Call911", "Law Enforcement", "~g~CCTV Notification", "~y~CCTV Camera ~r~Recognized a Wanted Vehicle~w~. ~b~Local Law Enforcement ~w~has been dispatched.");
                                                                    }
                                                                    else
                                                                    {
                                                                        // Before the threshold, a suspicious action by a
                                                                        // recognized target dispatches at once, with the
                                                                        // same LastWantedLevel and counter reset, without
                                                                        // waiting for the counter.
                                                                        if (SysSusActions)
                                                                        {
                                                                            // In cover, the combat, melee and aiming flags are
                                                                            // not checked, so only five actions count: entering
                                                                            // a locked vehicle, shooting, stealth kills, being
                                                                            // in a police vehicle, or jacking. Outside cover,
                                                                            // all eight conditions count.
                                                                            if (Game.Player.Character.IsInCover) // If In Cover
                                                                            {
                                                                                if (Game.Player.Character.IsTryingToEnterALockedVehicle || Game.Player.Character.IsShooting || Game.Player.Character.IsPerformingStealthKill || Game.Player.Character.IsInPoliceVehicle || Game.Player.Character.IsJacking)
                                                                                {
                                                                                    Game.Player.WantedLevel = LastWantedLevel;
                                                                                    CurrentDetetectionTime = 0;
                                                                                    NotifyPlr("Call911", "Law Enforcement", "~g~CCTV Notification", "~y~CCTV Camera ~r~Noticed Suspicious Behavior~w~, suspect seems to be familiar. ~b~Local Law Enforcement ~w~has been dispatched.");
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                if (Game.Player.Character.IsInCombat || Game.Player.Character.IsTryingToEnterALockedVehicle || Game.Player.Character.IsShooting || Game.Player.Character.IsPerformingStealthKill || Game.Player.Character.IsInMeleeCombat || Game.Player.Character.IsInPoliceVehicle || Game.Player.Character.IsJacking || Game.Player.Character.IsAiming)
                                                                                {
                                                                                    Game.Player.WantedLevel = LastWantedLevel;
                                                                                    CurrentDetetectionTime = 0;
                                                                                    NotifyPlr("Call911", "Law Enforcement", "~g~CCTV Notification", "~y~CCTV Camera ~r~Noticed Suspicious Behavior~w~, suspect seems to be familiar. ~b~Local Law Enforcement ~w~has been dispatched.");
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                else if (IsCarStolen && CarStolen)
                                                                {
                                                                    // Reached only when the car is not recognized. It
                                                                    // adds +1 per tick, plus +1 for a recognized player
                                                                    // within half range whatever the roof; at 8 units
                                                                    // with both flags, the counter rises by 2 per tick.
                                                                    if (prop.AttachedBlip != null)
                                                                    {
                                                                        prop.AttachedBlip.Color = BlipColor.Red;
                                                                    }
                                                                    CurrentDetetectionTime += 1;
                                                                    IncrementedDetectionTime = true;
                                                                    if (PlrRecognized && PlrRecognition)
                                                                    {
                                                                        if (Game.Player.Character.IsInRange(prop.Position, MaxDetectionRange / 2))
                                                                        {
                                                                            CurrentDetetectionTime += 1;
                                                                        }
                                                                    }
                                                                    // Same threshold, dispatch and counter reset as the
                                                                    // recognized-car path, only with a stolen-vehicle
                                                                    // message.
                                                                    if (DetectionTime <= CurrentDetetectionTime)
                                                                    {
                                                                        Game.Player.WantedLevel = LastWantedLevel;
                                                                        CurrentDetetectionTime = 0;
                                                                        NotifyPlr("Call911", "Law Enforcement", "~g~CCTV Notification", "~y~CCTV Camera ~r~Recognized a Stolen Vehicle~w~. ~b~Local Law Enforcement ~w~has been dispatched.");
                                                                    }
                                                                    else
                                                                    {
                                                                        // Suspicious actions here dispatch at once with
                                                                        // LastWantedLevel, using the same cover split as
                                                                        // above.
                                                                        if (SysSusActions)
                                                                        {
                                                                            if (Game.Player.Character.IsInCover) // If In Cover
                                                                            {
                                                                                if (Game.Player.Character.IsTryingToEnterALockedVehicle || Game.Player.Character.IsShooting || Game.Player.Character.IsPerformingStealthKill || Game.Player.Character.IsInPoliceVehicle || Game.Player.Character.IsJacking)
                                                                                {
                                                                                    Game.Player.WantedLevel = LastWantedLevel;
                                                                                    CurrentDetetectionTime = 0;
                                                                                    NotifyPlr("Call911", "Law Enforcement", "~g~CCTV Notification", "~y~CCTV Camera ~r~Noticed Suspicious Behavior~w~, suspect seems to be familiar. ~b~Local Law Enforcement ~w~has been dispatched.");
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                if (Game.Player.Character.IsInCombat || Game.Player.Character.IsTryingToEnterALockedVehicle || Game.Player.Character.IsShooting || Game.Player.Character.IsPerformingStealthKill || Game.Player.Character.IsInMeleeCombat || Game.Player.Character.IsInPoliceVehicle || Game.Player.Character.IsJacking || Game.Player.Character.IsAiming)
                                                                                {
                                                                                    Game.Player.WantedLevel = LastWantedLevel;
                                                                                    CurrentDetetectionTime = 0;
                                                                                    NotifyPlr("Call911", "Law Enforcement", "~g~CCTV Notification", "~y~CCTV Camera ~r~Noticed Suspicious Behavior~w~, suspect seems to be familiar. ~b~Local Law Enforcement ~w~has been dispatched.");
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                else if (PlrRecognized && PlrRecognition)
                                                                {
                                                                    // A recognized player in a car with neither car flag
                                                                    // counts only within half range. Farther out,
                                                                    // nothing is added and the blip stays as it was, so
                                                                    // the counter decays by one each tick.
                                                                    if (Game.Player.Character.IsInRange(prop.Position, MaxDetectionRange / 2))
                                                                    {
                                                                        if (prop.AttachedBlip != null)
                                                                        {
                                                                            prop.AttachedBlip.Color = BlipColor.Red;
                                                                        }
                                                                        CurrentDetetectionTime += 1;
                                                                        IncrementedDetectionTime = true;
                                                                        if (DetectionTime <= CurrentDetetectionTime) // Using combination of 2 function values to determine if it has been long enough
                                                                        {
                                                                            Game.Player.WantedLevel = LastWantedLevel;
                                                                            CurrentDetetectionTime = 0;
                                                                            NotifyPlr("Call911", "Law Enforcement", "~g~CCTV Notification", "~y~CCTV Camera ~r~Recognized a Wanted Suspect~w~. ~b~Local Law Enforcement ~w~has been dispatched.");
                                                                        }
                                                                        else
                                                                        {
                                                                            // Same immediate dispatch on suspicious actions,
                                                                            // with the same cover split.
                                                                            if (SysSusActions)
                                                                            {
                                                                                if (Game.Player.Character.IsInCover) // If In Cover
                                                                                {
                                                                                    if (Game.Player.Character.IsTryingToEnterALockedVehicle || Game.Player.Character.IsShooting || Game.Player.Character.IsPerformingStealthKill || Game.Player.Character.IsInPoliceVehicle || Game.Player.Character.IsJacking)
                                                                                    {
                                                                                        Game.Player.WantedLevel = LastWantedLevel;
                                                                                        CurrentDetetectionTime = 0;
                                                                                        NotifyPlr("Call911", "Law Enforcement", "~g~CCTV Notification", "~y~CCTV Camera ~r~Noticed Suspicious Behavior~w~, suspect seems to be familiar. ~b~Local Law Enforcement ~w~has been dispatched.");
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    if (Game.Player.Character.IsInCombat || Game.Player.Character.IsTryingToEnterALockedVehicle || Game.Player.Character.IsShooting || Game.Player.Character.IsPerformingStealthKill || Game.Player.Character.IsInMeleeCombat || Game.Player.Character.IsInPoliceVehicle || Game.Player.Character.IsJacking || Game.Player.Character.IsAiming)
                                                                                    {
                                                                                        Game.Player.WantedLevel = LastWantedLevel;
                                                                                        CurrentDetetectionTime = 0;
                                                                                        NotifyPlr("Call911", "Law Enforcement", "~g~CCTV Notification", "~y~CCTV Camera ~r~Noticed Suspicious Behavior~w~, suspect seems to be familiar. ~b~Local Law Enforcement ~w~has been dispatched.");
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // When nothing is recognized in a vehicle, the
                                                                    // counter plays no part; only suspicious actions can
                                                                    // raise the wanted level.
                                                                    if (SysSusActions)
                                                                    {
                                                                        if (Game.Player.Character.IsInCover) // If In Cover
                                                                        {
                                                                            if (Game.Player.Character.IsTryingToEnterALockedVehicle || Game.Player.Character.IsShooting || Game.Player.Character.IsPerformingStealthKill || Game.Player.Character.IsInPoliceVehicle || Game.Player.Character.IsJacking)
                                                                            {
                                                                                // Unlike the recognition paths, this sets a fixed
                                                                                // wanted level of 1 instead of LastWantedLevel and
                                                                                // leaves the counter untouched.
                                                                                Game.Player.WantedLevel = 1;
                                                                                NotifyPlr("Call911", "Law Enforcement", "~g~CCTV Notification", "~y~CCTV Camera ~r~Noticed Suspicious Behavior~w~. ~b~Local Law Enforcement ~w~has been dispatched.");
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            if (Game.Player.Character.IsInCombat || Game.Player.Character.IsTryingToEnterALockedVehicle || Game.Player.Character.IsShooting || Game.Player.Character.IsPerformingStealthKill || Game.Player.Character.IsInMeleeCombat || Game.Player.Character.IsInPoliceVehicle || Game.Player.Character.IsJacking || Game.Player.Character.IsAiming)
                                                                            {
                                                                                Game.Player.WantedLevel = 1;
                                                                                NotifyPlr("Call911", "Law Enforcement", "~g~CCTV Notification", "~y~CCTV Camera ~r~Noticed Suspicious Behavior~w~. ~b~Local Law Enforcement ~w~has been dispatched.");
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // On foot, only player recognition matters: +1 per
                                                                // tick per camera in range, with no half-range or
                                                                // roof rule. This path runs no suspicious-action
                                                                // check before the threshold.
                                                                if (PlrRecognized && PlrRecognition)
                                                                {
                                                                    if (prop.AttachedBlip != null)
                                                                    {
                                                                        prop.AttachedBlip.Color = BlipColor.Red;
                                                                    }
                                                                    CurrentDetetectionTime += 1;
                                                                    IncrementedDetectionTime = true;
                                                                    if (DetectionTime <= CurrentDetetectionTime) // Using combination of 2 function values to determine if it has been long enough
                                                                    {
                                                                        Game.Player.WantedLevel = LastWantedLevel;
                                                                        CurrentDetetectionTime = 0;
                                                                        NotifyPlr("Call911", "Law Enforcement", "~g~CCTV Notification", "~y~CCTV Camera ~r~Recognized a Wanted Suspect~w~. ~b~Local Law Enforcement ~w~has been dispatched.");
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // An unrecognized player on foot gets wanted level 1
                                                                    // at once for a suspicious action, with the same
                                                                    // cover split as before.
                                                                    if (SysSusActions)
                                                                    {
                                                                        if (Game.Player.Character.IsInCover) // If In Cover
                                                                        {
                                                                            if (Game.Player.Character.IsTryingToEnterALockedVehicle || Game.Player.Character.IsShooting || Game.Player.Character.IsPerformingStealthKill || Game.Player.Character.IsInPoliceVehicle || Game.Player.Character.IsJacking)
                                                                            {
                                                                                Game.Player.WantedLevel = 1;
                                                                                NotifyPlr("Call911", "Law Enforcement", "~g~CCTV Notification", "~y~CCTV Camera ~r~Noticed Suspicious Behavior~w~. ~b~Local Law Enforcement ~w~has been dispatched.");
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            if (Game.Player.Character.IsInCombat || Game.Player.Character.IsTryingToEnterALockedVehicle || Game.Player.Character.IsShooting || Game.Player.Character.IsPerformingStealthKill || Game.Player.Character.IsInMeleeCombat || Game.Player.Character.IsInPoliceVehicle || Game.Player.Character.IsJacking || Game.Player.Character.IsAiming)
                                                                            {
                                                                                Game.Player.WantedLevel = 1;
                                                                                NotifyPlr("Call911", "Law Enforcement", "~g~CCTV Notification", "~y~CCTV Camera ~r~Noticed Suspicious Behavior~w~. ~b~Local Law Enforcement ~w~has been dispatched.");
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else // Non On the run camera behavior
                                                        {
                                                            // Without OnTheRun the counter is never used;
                                                            // cameras only react to suspicious actions, with a
                                                            // fixed wanted level of 1.
                                                            if (SysSusActions)
                                                            {
                                                                if (Game.Player.Character.IsInCover) // If In Cover
                                                                {
                                                                    if (Game.Player.Character.IsTryingToEnterALockedVehicle || Game.Player.Character.IsShooting || Game.Player.Character.IsPerformingStealthKill || Game.Player.Character.IsInPoliceVehicle || Game.Player.Character.IsJacking)
                                                                    {
                                                                        Game.Player.WantedLevel = 1;
                                                                        NotifyPlr("Call911", "Law Enforcement", "~g~CCTV Notification", "~y~CCTV Camera ~r~Noticed Suspicious Behavior~w~. ~b~Local Law Enforcement ~w~has been dispatched.");
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    if (Game.Player.Character.IsInCombat || Game.Player.Character.IsTryingToEnterALockedVehicle || Game.Player.Character.IsShooting || Game.Player.Character.IsPerformingStealthKill || Game.Player.Character.IsInMeleeCombat || Game.Player.Character.IsInPoliceVehicle || Game.Player.Character.IsJacking || Game.Player.Character.IsAiming)
                                                                    {
                                                                        Game.Player.WantedLevel = 1;
                                                                        NotifyPlr("Call911", "Law Enforcement", "~g~CCTV Notification", "~y~CCTV Camera ~r~Noticed Suspicious Behavior~w~. ~b~Local Law Enforcement ~w~has been dispatched.");
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Being wanted inside detection range drops the
                                                        // camera from tracking and deletes its CCTV blip.
                                                        if (CurrentInRangeCCTV.Contains(prop))
                                                        {
                                                            CurrentInRangeCCTV.Remove(prop);
                                                        }
                                                        if (prop.AttachedBlip != null)
                                                        {
                                                            if (prop.AttachedBlip.Name == "CCTV" && prop.AttachedBlip.Sprite == BlipSprite.Dispatch)
                                                            {
                                                                prop.AttachedBlip.Delete();
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Between the detection radius and the search
                                                    // radius, the blip returns to white, undoing any red
                                                    // from an earlier tick.
                                                    if (prop.AttachedBlip != null)
                                                    {
                                                        prop.AttachedBlip.Color = BlipColor.White;
                                                    }
                                                }
                                        }
                                        else
                                        {
                                            // A damaged or destroyed camera stops being tracked
                                            // and loses its CCTV blip; the first loop will not add
                                            // it again while it stays damaged.
                                            if (CurrentInRangeCCTV.Contains(prop))
                                            {
                                                CurrentInRangeCCTV.Remove(prop);
                                            }
                                            if (prop.AttachedBlip != null)
                                            {
                                                if (prop.AttachedBlip.Name == "CCTV" && prop.AttachedBlip.Sprite == BlipSprite.Dispatch)
                                                {
                                                    prop.AttachedBlip.Delete();
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // With no camera adding this tick, the counter drops by one and never goes
                        // below zero; for example, a counter left at 120 takes 120 ticks to return
                        // to 0.
                        if (!IncrementedDetectionTime)
                        {
                            if (CurrentDetetectionTime > 0)
                            {
                                CurrentDetetectionTime -= 1;
                            }
                        }
                        // Cleared after the decay check, so the next tick starts unflagged;
                        // clearing it earlier would make the counter decay on every tick.
                        IncrementedDetectionTime = false;

                        // Removals are collected here and applied after the loop, because a
                        // HashSet cannot be changed while it is being enumerated.
                        List<Prop> PropsToRemove = new List<Prop>();

                        // Second pass over tracked cameras, including offscreen ones that the
                        // first loop skipped.
                        foreach (Prop prop in CurrentInRangeCCTV)
                        {
                            if (SysEnabled)
                            {
                                if (prop.AttachedBlip != null)
                                {
                                    // With Blips off, the blip is deleted but the camera stays
                                    // tracked.
                                    if (!Blips) { prop.AttachedBlip?.Delete(); } // If blips turned off remove blip
                                    else
                                    {
                                        // Buffer added to make it easier to leave camera range
                                        if (!Game.Player.Character.IsInRange(prop.Position, MaxDetectionRange * 2) || Game.Player.WantedLevel > 0) // Vanish blip if wanted or too far away
                                        {
                                            if (prop.AttachedBlip != null)
                                            {
                                                if (prop.AttachedBlip.Name == "CCTV" && prop.AttachedBlip.Sprite == BlipSprite.Dispatch)
                                                {
                                                    prop.AttachedBlip.Delete();
                                                }
                                            }
                                            // Continue skips the re-add below, so a camera being
                                            // dropped does not get a fresh blip in the same tick.
                                            PropsToRemove.Add(prop);
                                            continue;
                                        }
                                    }
                                }

                                // Cuz of the prop offscreen check, the camera must be far enough away, then blip will be added back on
                                if (Blips) // if blips turned on, then create blip
                                {
                                    // Restores a missing blip on any tracked camera, using the
                                    // same settings as the first loop; for example, after Blips
                                    // was turned off and then back on.
                                    if (prop.AttachedBlip == null)
                                    {
                                        var blip = prop.AddBlip();
                                        blip.Color = BlipColor.White;
                                        blip.Sprite = BlipSprite.Dispatch;
                                        blip.Name = "CCTV";
                                        blip.Rotation = (int)(prop.Rotation.X + prop.Rotation.Y + prop.Rotation.Z);
                                        blip.Position = prop.Position;
                                    }
                                }
                            }
                            else
                            {
                                // Deletes only the CCTV blip and queues the camera for removal.
                                if (prop.AttachedBlip != null)
                                {
                                    if (prop.AttachedBlip.Name == "CCTV" && prop.AttachedBlip.Sprite == BlipSprite.Dispatch)
                                    {
                                        prop.AttachedBlip.Delete();
                                    }
                                }
                                PropsToRemove.Add(prop);
                            }
                        }

                        foreach (Prop prop in PropsToRemove)
                        {
                            if (CurrentInRangeCCTV.Contains(prop)) // Removes Camera from set
                            {
                                CurrentInRangeCCTV.Remove(prop);
                            }
                        }
                    }
                    else
                    {
                        // One-time sweep while disabled or blocked by a mission. Unlike the
                        // constructor, it checks every blip attached to each prop, not just the
                        // first.
                        if (!DisableFunc)
                        {
                            DisableFunc = true;
                            foreach (Prop prop in World.GetAllProps()) // Removes Blips
                            {
                                foreach (Blip propblip in prop?.AttachedBlips)
                                {
                                    if (propblip != null)
                                    {
                                        if (propblip.Name == "CCTV" && propblip.Sprite == BlipSprite.Dispatch)
                                        {
                                            propblip.Delete();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Any exception in the tick ends up here. SysFailSafe stops all later ticks for
                // this instance, and three notifications show the stack trace and the shutdown
                // notice.
                SysFailSafe = true;
                UI.Notification.Show(exception.StackTrace.ToString());
                UI.Notification.Show("~y~Error Occurred, Please report this to DraviTra, the developer of the mod!");
                UI.Notification.Show("Mod Crash Prevention has been activated: Permanently Disabling CCTV Camera Logic For This Session. Reload the mod or restart the game to re-enable.");
            }
        }
    }
}
