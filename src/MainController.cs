/*
 * Hooks a set of police-response subsystems into the scripting host's per-frame Tick event and the
 * key event, and moves settings and state between them every frame. The constructor subscribes
 * this class's own OnTick first, then the Tick handler of each of the eight subsystem objects,
 * then the menu's key handler. C# multicast delegates run handlers in subscription order, so
 * OnTick copies the interaction menu's current choices into every subsystem before those
 * subsystems tick in the same frame. OnTick also reads the main logic's recognition, wanted and
 * lethal-force state and pushes it into the CCTV, patrol, roadblock and menu objects.
 */
using GTA;
using GTA.Native;
using GTA.UI;
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using EPR.MainLogic;
using EPR.AdditionalLogic;

namespace EPR
{
    /// <summary>
    /// Never reads the game world beyond the player's vehicle plate. Each subsystem is driven only
    /// by the flags and values this class copies into it.
    /// </summary>
    public class MainController : Script
    {
        /// <summary>
        /// Used only to build the startup notification shown at the end of the constructor.
        /// </summary>
        readonly string ModName = "Evolved Police Response";
        readonly string Version = "1.2";
        /// <summary>
        /// Owns the per-ped dictionaries that OnTick scans each frame: PlayerPedRecognized,
        /// recognizedcars, stolenvehicles and WantedValue. It also supplies LastWantedLevel and
        /// LethalForceAuthorized.
        /// </summary>
        readonly RemadeMainLogic mainLogic = new RemadeMainLogic();
        /// <summary>
        /// Holds the settings for all other objects. It also receives the recognition, stolen-car
        /// and lethal-force flags back from OnTick, presumably so it can display them.
        /// </summary>
        readonly InteractionMenu interactionMenu = new InteractionMenu();
        readonly RoadBlockLogic roadblockLogic = new RoadBlockLogic();
        readonly CopPatrolLogic coppatrolLogic = new CopPatrolLogic();
        readonly CCTVCamLogic cctvlogic = new CCTVCamLogic();
        readonly RooftopSnipersLogic rooftopsniperlogic = new RooftopSnipersLogic();
        readonly OverhauledWeaponLogic overhauledweaponlogic = new OverhauledWeaponLogic();
        readonly MartialLawLogic martiallawlogic = new MartialLawLogic();


        /// <summary>
        /// Field initializers have already created every subsystem before this body runs, so each
        /// handler below is bound to a live instance.
        /// </summary>
        public MainController()
        {

            // Each subscription has its own try/catch. If one fails, its stack trace is shown and
            // the remaining subscriptions still take place.
            try
            {
                // Subscribed first so that the settings copy in OnTick happens before any
                // subsystem handler runs in the same frame.
                Tick += OnTick;
            }
            catch (Exception e)
            {
                Notification.Show(e.StackTrace.ToString(), false);
                Notification.Show("~y~Error Occurred, Please report this to DraviTra, the developer of the mod!", false);
            }

            try
            {
                // Subscribed after OnTick. OnTick therefore reads mainLogic's wanted and
                // lethal-force results from the previous frame, not the current one.
                Tick += mainLogic.OnTick;
            }
            catch (Exception e)
            {
                Notification.Show(e.StackTrace.ToString(), false);
                Notification.Show("~y~Error Occurred, Please report this to DraviTra, the developer of the mod!", false);
            }

            try
            {
                // The menu's Process runs every frame like the other handlers. Its key handling is
                // attached separately below.
                Tick += interactionMenu.Process;
            }
            catch (Exception e)
            {
                Notification.Show(e.StackTrace.ToString(), false);
                Notification.Show("~y~Error Occurred, Please report this to DraviTra, the developer of the mod!", false);
            }

            try
            {
                Tick += roadblockLogic.OnTick;
            }
            catch (Exception e)
            {
                Notification.Show(e.StackTrace.ToString(), false);
                Notification.Show("~y~Error Occurred, Please report this to DraviTra, the developer of the mod!", false);
            }

            try
            {
                Tick += coppatrolLogic.OnTick;
            }
            catch (Exception e)
            {
                Notification.Show(e.StackTrace.ToString(), false);
                Notification.Show("~y~Error Occurred, Please report this to DraviTra, the developer of the mod!", false);
            }

            try
            {
                Tick += cctvlogic.OnTick;
            }
            catch (Exception e)
            {
                Notification.Show(e.StackTrace.ToString(), false);
                Notification.Show("~y~Error Occurred, Please report this to DraviTra, the developer of the mod!", false);
            }

            try
            {
                Tick += rooftopsniperlogic.OnTick;
            }
            catch (Exception e)
            {
                Notification.Show(e.StackTrace.ToString(), false);
                Notification.Show("~y~Error Occurred, Please report this to DraviTra, the developer of the mod!", false);
            }

            try
            {
                Tick += overhauledweaponlogic.OnTick;
            }
            catch (Exception e)
            {
                Notification.Show(e.StackTrace.ToString(), false);
                Notification.Show("~y~Error Occurred, Please report this to DraviTra, the developer of the mod!", false);
            }

            try
            {
                Tick += martiallawlogic.OnTick;
            }
            catch (Exception e)
            {
                Notification.Show(e.StackTrace.ToString(), false);
                Notification.Show("~y~Error Occurred, Please report this to DraviTra, the developer of the mod!", false);
            }

            try
            {
                // The only key subscription. All keyboard input goes to the interaction menu,
                // which then exposes its choices as the properties read in OnTick.
                KeyDown += interactionMenu.OnKeyDown;
            }
            catch (Exception e)
            {
                Notification.Show(e.StackTrace.ToString(), false);
                Notification.Show("~y~Error Occurred, Please report this to DraviTra, the developer of the mod!", false);
            }

            // Shown once the constructor finishes, even if any of the subscriptions above failed
            // and reported an error.
            Notification.Show(ModName + " V" + Version + ", Initialized! Mod By DraviTra.", false);
        }
        /// <summary>
        /// Runs once per frame, before the subsystems, and does its work in a fixed order. It
        /// copies settings into mainLogic, then sets each subsystem's on/off switch, then copies
        /// each subsystem's parameters. Last, it derives shared player-state flags from mainLogic's
        /// dictionaries.
        /// </summary>
        internal void OnTick(object sender, EventArgs e)
        {
            try
            {
                // Update RemadeMainLogic
                mainLogic.SysEnabled = interactionMenu.SysEnabled;
                mainLogic.SysEnabledDuringMissions = interactionMenu.SysEnabledDuringMissions;
                mainLogic.LicenseRecognition = interactionMenu.LicenseRecognition;
                mainLogic.PlayerRecognition = interactionMenu.PlayerRecognition;
                mainLogic.RecognitionMeter = interactionMenu.RecognitionMeter;
                mainLogic.StolenCars = interactionMenu.StolenVehicles;
                mainLogic.RaycastCheck = interactionMenu.PreciseRecognition;
                mainLogic.LethalForce = interactionMenu.LethalForce;
                mainLogic.Notifications = interactionMenu.Notifications;
                mainLogic.WantedValueAddition = interactionMenu.WantedValueAddition;
                // Three separate recognition distances are passed through unchanged. How they are
                // used is up to mainLogic.
                mainLogic.RecognitionDistance1 = interactionMenu.RecognitionDistance1;
                mainLogic.RecognitionDistance2 = interactionMenu.RecognitionDistance2;
                mainLogic.RecognitionDistance3 = interactionMenu.RecognitionDistance3;

                // Enable or disable additional systems
                if (!interactionMenu.SysEnabled)
                {
                    // The menu's master switch overrides the individual toggles. When it is off,
                    // all six additional systems are forced off, whatever their own menu setting
                    // is.
                    coppatrolLogic.SysEnabled = false;
                    roadblockLogic.SysEnabled = false;
                    cctvlogic.SysEnabled = false;
                    rooftopsniperlogic.SysEnabled = false;
                    overhauledweaponlogic.SysEnabled = false;
                    martiallawlogic.SysEnabled = false;
                }
                else
                {
                    // With the master switch on, each system follows its own toggle. For example,
                    // SysEnabled true with PolicePatrols false leaves coppatrolLogic.SysEnabled
                    // false, while the other five follow their own flags.
                    coppatrolLogic.SysEnabled = interactionMenu.PolicePatrols;
                    roadblockLogic.SysEnabled = interactionMenu.RoadBlocks;
                    cctvlogic.SysEnabled = interactionMenu.CCTV;
                    rooftopsniperlogic.SysEnabled = interactionMenu.RooftopSnipers;
                    overhauledweaponlogic.SysEnabled = interactionMenu.OverhauledWeapons;
                    martiallawlogic.SysEnabled = interactionMenu.MartialLaw;
                }

                // Update Police Patrol Logic
                coppatrolLogic.LethalForceAuthorized = mainLogic.LethalForceAuthorized;
                coppatrolLogic.AISys = interactionMenu.PolicePatrolsAI;
                coppatrolLogic.OnlyWorkOnTheRun = interactionMenu.PolicePatrolsOOTR;
                coppatrolLogic.Blips = interactionMenu.PolicePatrolsBlips;
                coppatrolLogic.LockedPatrolCars = interactionMenu.PolicePatrolsLocked;
                coppatrolLogic.SirenOTR = interactionMenu.PolicePatrolsSiren;                  
                coppatrolLogic.SysEnabledDuringMissions = interactionMenu.SysEnabledDuringMissions;
                // This value comes from mainLogic's previous tick, because mainLogic's handler
                // runs after this one.
                coppatrolLogic.LastWantedLevel = mainLogic.LastWantedLevel;
                // The patrol count and spawn frequency are copied only in manual mode. When the AI
                // mode is on, these two fields keep whatever values were last copied.
                if (!coppatrolLogic.AISys)
                {
                    coppatrolLogic.MaxPatrollingCops = interactionMenu.MaxPolicePatrols;
                    coppatrolLogic.SpawnFrequency = interactionMenu.PolicePatrolsFrequency;
                }

                // Update CCTV Logic
                cctvlogic.Blips = interactionMenu.CCTVBlips;
                // The CCTV settings are copied even when the CCTV system is disabled. A later
                // toggle then starts it with the current settings already in place.
                cctvlogic.DetectionTime = interactionMenu.CCTVDetectionTime;
                cctvlogic.MaxDetectionRange = interactionMenu.CCTVMaxDetectionRange;
                cctvlogic.LastWantedLevel = mainLogic.LastWantedLevel;
                // The same menu toggles that drive mainLogic's licence, player and stolen-vehicle
                // recognition are copied here. This keeps the cameras consistent with the main
                // logic.
                cctvlogic.CarRecognition = interactionMenu.LicenseRecognition;
                cctvlogic.PlrRecognition = interactionMenu.PlayerRecognition;
                cctvlogic.CarStolen = interactionMenu.StolenVehicles;
                cctvlogic.Notifications = interactionMenu.Notifications;
                cctvlogic.SysEnabledDuringMissions = interactionMenu.SysEnabledDuringMissions;
                cctvlogic.SysSusActions = interactionMenu.CCTVSusActions;

                // Update Rooftop Sniper Logic
                rooftopsniperlogic.SysEnabledDuringMissions = interactionMenu.SysEnabledDuringMissions;
                rooftopsniperlogic.Blips = interactionMenu.RooftopSnipersBlips;
                // The snipers' minimum wanted level and spawn range come straight from the menu,
                // and no bounds are checked here.
                rooftopsniperlogic.MinWantedLevel = interactionMenu.RooftopSnipersMinWantedLevel;
                rooftopsniperlogic.SpawnRange = interactionMenu.RooftopSnipersMaxSpawnRange;

                // Update Martial Law Logic
                martiallawlogic.MaxMilitaryPresentWhenWanted = interactionMenu.MartialLawMaxSoldiersWhenWanted;
                // Two soldier caps are passed, one for when the player is wanted and one for when
                // they are not. Choosing between them is up to martiallawlogic.
                martiallawlogic.MaxMilitaryPresentWhenNotWanted = interactionMenu.MartialLawMaxSoldiersWhenNotWanted;
                martiallawlogic.SysEnabledDuringMissions = interactionMenu.SysEnabledDuringMissions;

                // Update Overhauled Weapon Logic
                overhauledweaponlogic.SysEnabledDuringMissions = interactionMenu.SysEnabledDuringMissions;
                // Twenty weapon hashes are copied, one for each pair of wanted level (one to five
                // stars) and unit type (cop, sheriff, NOOSE, military, other police). The menu
                // properties are passed through unchanged.
                overhauledweaponlogic.OneStarCopHash = interactionMenu.OW1StarCopWeapon;
                overhauledweaponlogic.TwoStarCopHash = interactionMenu.OW2StarCopWeapon;
                overhauledweaponlogic.ThreeStarCopHash = interactionMenu.OW3StarCopWeapon;
                overhauledweaponlogic.FourStarCopHash = interactionMenu.OW4StarCopWeapon;
                overhauledweaponlogic.FiveStarCopHash = interactionMenu.OW5StarCopWeapon;
                overhauledweaponlogic.OneStarSheriffHash = interactionMenu.OW1StarSheriffWeapon;
                overhauledweaponlogic.TwoStarSheriffHash = interactionMenu.OW2StarSheriffWeapon;
                overhauledweaponlogic.ThreeStarSheriffHash = interactionMenu.OW3StarSheriffWeapon;
                overhauledweaponlogic.FourStarSheriffHash = interactionMenu.OW4StarSheriffWeapon;
                overhauledweaponlogic.FiveStarSheriffHash = interactionMenu.OW5StarSheriffWeapon;
                overhauledweaponlogic.OneStarNOOSEHash = interactionMenu.OW1StarNOOSEWeapon;
                overhauledweaponlogic.TwoStarNOOSEHash = interactionMenu.OW2StarNOOSEWeapon;
                overhauledweaponlogic.ThreeStarNOOSEHash = interactionMenu.OW3StarNOOSEWeapon;
                overhauledweaponlogic.FourStarNOOSEHash = interactionMenu.OW4StarNOOSEWeapon;
                overhauledweaponlogic.FiveStarNOOSEHash = interactionMenu.OW5StarNOOSEWeapon;
                overhauledweaponlogic.OneStarMilitaryHash = interactionMenu.OW1StarMilitaryWeapon;
                overhauledweaponlogic.TwoStarMilitaryHash = interactionMenu.OW2StarMilitaryWeapon;
                overhauledweaponlogic.ThreeStarMilitaryHash = interactionMenu.OW3StarMilitaryWeapon;
                overhauledweaponlogic.FourStarMilitaryHash = interactionMenu.OW4StarMilitaryWeapon;
                overhauledweaponlogic.FiveStarMilitaryHash = interactionMenu.OW5StarMilitaryWeapon;
                overhauledweaponlogic.OneStarOtherPoliceHash = interactionMenu.OW1StarOtherWeapon;
                overhauledweaponlogic.TwoStarOtherPoliceHash = interactionMenu.OW2StarOtherWeapon;
                overhauledweaponlogic.ThreeStarOtherPoliceHash = interactionMenu.OW3StarOtherWeapon;
                overhauledweaponlogic.FourStarOtherPoliceHash = interactionMenu.OW4StarOtherWeapon;
                overhauledweaponlogic.FiveStarOtherPoliceHash = interactionMenu.OW5StarOtherWeapon;

                // Update Interaction Menu
                interactionMenu.IsLethalForceAuthorized = mainLogic.LethalForceAuthorized;

                // Share player recognition state
                bool playerRecognized = false;
                // Finds the entry whose key is the player's character and whose value is true. It
                // stops at the first match, and stays false if the player has no entry.
                foreach (KeyValuePair<Ped, bool> entry in mainLogic.PlayerPedRecognized)
                {
                    if (entry.Key == Game.Player.Character && entry.Value)
                    {
                        playerRecognized = true;
                        break;
                    }
                }
                // The same flag is given to both the CCTV logic and the menu, so they always agree
                // within a frame.
                cctvlogic.PlrRecognized = playerRecognized;
                interactionMenu.IsPlayerRecognized = playerRecognized;

                // Share license plate recognition state
                bool licenseRecognized = false;
                // The player counts as licence-recognised only if they are in a vehicle and one of
                // the plates recorded for their ped equals that vehicle's current plate text. The
                // loop does not break early. Once set, the flag stays true for the rest of the
                // loop.
                foreach (KeyValuePair<Ped, HashSet<string>> entry in mainLogic.recognizedcars)
                {
                    if (entry.Key == Game.Player.Character && entry.Value != null)
                    {
                        foreach (string plate in entry.Value)
                        {
                            // On foot, CurrentVehicle is null, so the check is skipped and the
                            // flag stays false even if plates were recorded earlier.
                            if (plate != null && Game.Player.Character.CurrentVehicle != null)
                            {
                                // Compares the plate text returned by the native call with the
                                // stored string exactly, so a change in spacing or case makes them
                                // not match.
                                if (Function.Call<string>(Hash.GET_VEHICLE_NUMBER_PLATE_TEXT, Game.Player.Character.CurrentVehicle) == plate)
                                {
                                    licenseRecognized = true;
                                }
                            }
                        }
                    }
                }
                cctvlogic.CarRecognized = licenseRecognized;
                interactionMenu.IsLicenseRecognized = licenseRecognized;

                // Share stolen vehicle state
                bool carStolen = false;
                // Same matching as the licence check, but against the stolen-vehicle sets. A
                // recorded stolen plate counts only while the player sits in the vehicle that
                // carries it.
                foreach (KeyValuePair<Ped, HashSet<string>> entry in mainLogic.stolenvehicles)
                {
                    if (entry.Key == Game.Player.Character && entry.Value != null)
                    {
                        foreach (string plate in entry.Value)
                        {
                            if (plate != null && Game.Player.Character.CurrentVehicle != null)
                            {
                                if (Function.Call<string>(Hash.GET_VEHICLE_NUMBER_PLATE_TEXT, Game.Player.Character.CurrentVehicle) == plate)
                                {
                                    carStolen = true;
                                }
                            }
                        }
                    }
                }
                cctvlogic.IsCarStolen = carStolen;
                interactionMenu.IsStolenCar = carStolen;

                // Share on the run state
                foreach (KeyValuePair<Ped, int> entry in mainLogic.WantedValue)
                {
                    // If the player has no entry in WantedValue, none of the OnTheRun flags are
                    // written this frame. They keep their values from the last frame in which an
                    // entry existed.
                    if (entry.Key != null && entry.Key == Game.Player.Character)
                    {
                        // Any non-zero wanted value counts as on the run. For example, a value of
                        // 3 sets true, while 0 sets false.
                        bool onTheRun = entry.Value != 0;
                        cctvlogic.OnTheRun = onTheRun;
                        coppatrolLogic.OnTheRun = onTheRun;
                        // The roadblock system's flag is updated only while roadblocks are
                        // enabled. When they are switched off, it keeps its last value until they
                        // are turned on again.
                        if (roadblockLogic.SysEnabled)
                        {
                            roadblockLogic.OnTheRun = onTheRun;
                        }
                    }
                }

                // Update Roadblock Logic
                if (roadblockLogic.SysEnabled)
                {
                    // All roadblock settings are skipped while roadblocks are disabled. So unlike
                    // the CCTV settings, menu changes made while it is off reach it only once it
                    // is enabled.
                    roadblockLogic.AISys = interactionMenu.RoadBlocksAI;
                    roadblockLogic.SysEnabledDuringMissions = interactionMenu.SysEnabledDuringMissions;
                    roadblockLogic.RoadBlockBlipsActive = interactionMenu.RoadBlockBlips;
                    roadblockLogic.Debug = interactionMenu.RoadBlockDebug;
                    // As with patrols, the count and frequency are copied only in manual mode.
                    // When the AI mode is on, the last copied values are left unchanged.
                    if (!roadblockLogic.AISys)
                    {
                        roadblockLogic.MaxRoadBlocks = interactionMenu.MaxRoadBlocks;
                        roadblockLogic.RoadblockFrequency = interactionMenu.RoadBlockFrequency;
                    }
                }
            }
            catch (Exception ex)
            {
                // A single try covers the whole body, so an exception partway through skips every
                // later copy for this frame. The next frame retries from the top.
                Notification.Show(ex.StackTrace.ToString(), false);
                Notification.Show("~y~Error Occurred, Please report this to DraviTra, the developer of the mod!", false);
                Notification.Show("Exception happened in MainController, cannot be disabled. HIGHLY Critical error.", false);
            }
        }
    }
}
