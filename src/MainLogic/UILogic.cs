/*
 * Builds a LemonUI menu tree for the mod's settings, mirrors every menu item into internal fields,
 * saves those fields to an INI file, and draws HUD timer bars and one-off tutorial popups. The
 * constructor runs Setup, which creates and wires every menu and item and ends by calling
 * LoadSettings. LoadSettings copies file values into both the fields and the items, and sets
 * SettingsLoaded only if it finishes without an exception. After that, UIChanged (checkboxes,
 * sliders) and UIItemChanged (weapon lists) copy all items back into the fields and, once
 * SettingsLoaded and AutoSaveSettings are both true, call SaveSettings to rewrite the whole file.
 * Process must be called repeatedly to draw the menus and to add, reorder or remove timer bars
 * from four status flags this file never assigns, while OnKeyDown opens or closes the root menu on
 * F9.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.UI;
using LemonUI;
using LemonUI.Elements;
using LemonUI.Menus;
using LemonUI.TimerBars;
using EPR.FrameworkLogic;

namespace EPR.MainLogic

{
    /// <summary>
    /// Holds the whole settings UI and its state in one instance. Menus, items and the fields they
    /// feed are created together in Setup. A field added here needs a matching item, a line in
    /// UIChanged, a block in LoadSettings and a block in SaveSettings, or it will not survive a
    /// restart.
    /// </summary>
    internal class InteractionMenu
    {
        /// <summary>
        /// Root menu, the only one F9 toggles directly. Every submenu hangs from it or from one of
        /// its submenus, and each is also registered in pool so it gets drawn and receives input.
        /// </summary>
        private NativeMenu menu;
        private NativeMenu submenu1;
        private NativeMenu submenu2;
        private NativeMenu submenu3;
        private NativeMenu submenu4;
        private NativeMenu submenu5;
        private NativeMenu submenu6;
        private NativeMenu submenu7;
        private NativeMenu submenu8;
        private NativeMenu submenu9;
        private NativeMenu submenu10;
        private NativeMenu submenu11;
        /// <summary>
        /// Per-group weapon menus under submenu11: _1 LS Cops, _2 Sheriffs, _3 NOOSE, _4 Military,
        /// _5 Other Police. Each holds five list items, one per wanted star.
        /// </summary>
        private NativeMenu submenu11_1;
        private NativeMenu submenu11_2;
        private NativeMenu submenu11_3;
        private NativeMenu submenu11_4;
        private NativeMenu submenu11_5;

        private NativeMenu submenu12;

        private NativeMenu submenu13;
        private NativeMenu submenu14;

        /// <summary>
        /// Used in two places. With Version it forms the root menu subtitle, "Evolved Police
        /// Response V1.2". With spaces stripped it builds the settings file name, so changing it
        /// makes LoadSettings and SaveSettings use a different file.
        /// </summary>
        private readonly string ModName = "Evolved Police Response";
        /// <summary>
        /// Shown only in the root menu subtitle; it is neither written to nor read from the
        /// settings file.
        /// </summary>
        private readonly string Version = "1.2";

        /// <summary>
        /// Master switch mirrored from enablesys; Process removes all timer bars while it is false.
        /// </summary>
        internal bool SysEnabled = true;
        /// <summary>
        /// When false, Process treats an active mission like a disabled mod and removes every timer
        /// bar. When true, missions make no difference to the bars.
        /// </summary>
        internal bool SysEnabledDuringMissions = false;
        /// <summary>
        /// Gate for auto-save. It stays false until LoadSettings has read the whole file without an
        /// exception, so change handlers that run while items are being filled in cannot save
        /// half-loaded values. If loading fails, it stays false for the session and only the Save
        /// Settings item writes the file.
        /// </summary>
        internal bool SettingsLoaded = false;

        /// <summary>
        /// Feature toggles mirrored from their checkboxes by UIChanged. LicenseRecognition,
        /// PlayerRecognition and LethalForce are combined with the status flags in Process, so
        /// turning one off hides its bar even while the status flag stays true.
        /// </summary>
        internal bool LicenseRecognition = true;
        internal bool PlayerRecognition = true;
        internal bool PreciseRecognition = true;
        /// <summary>
        /// Status flags that Process reads on each call to decide which bars to show. Nothing in
        /// this file assigns them beyond these initial values, and they are not saved.
        /// IsLethalForceAuthorized, IsPlayerRecognized, IsLicenseRecognized and IsStolenCar drive
        /// the lethal force, player, vehicle and stolen-vehicle bars.
        /// </summary>
        internal bool IsLethalForceAuthorized = false;
        internal bool IsPlayerRecognized = false;
        internal bool IsLicenseRecognized = false;
        internal bool StolenVehicles = true;
        internal bool LethalForce = true;
        internal bool IsStolenCar = false;
        /// <summary>
        /// HUD, Tutorials and Notifications come from the User Interface submenu. HUD false makes
        /// Process remove every timer bar. Tutorials false suppresses popups and still marks each
        /// tutorial as handled.
        /// </summary>
        internal bool HUD = true;
        internal bool Tutorials = true;
        internal bool Notifications = true;
        /// <summary>
        /// When false, UIChanged and UIItemChanged stop saving after each change; the Save Settings
        /// item still writes the file.
        /// </summary>
        internal bool AutoSaveSettings = true;
        /// <summary>
        /// Stored as the slider value times 60, so the default slider value 5 gives 300.
        /// LoadSettings divides by 60 to restore the slider. Because of integer division, a
        /// hand-edited 330 shows as 5 on the slider while this field keeps 330 until the next
        /// UIChanged rewrites it as 300.
        /// </summary>
        internal int RecognitionMeter = 300;
        /// <summary>
        /// Stored as the Evasion Time slider value times 3600. The default 3 gives 10800, and
        /// LoadSettings divides by 3600 to put 3 back on the slider.
        /// </summary>
        internal int WantedValueAddition = 10800;
        /// <summary>
        /// Three distances copied unscaled from their sliders, each capped at 50. As the slider
        /// descriptions word it, 1 applies when not wanted, 2 when wanted, and 3 to stolen
        /// vehicles.
        /// </summary>
        internal int RecognitionDistance1 = 25;
        internal int RecognitionDistance2 = 35;
        internal int RecognitionDistance3 = 25;

        /// <summary>
        /// Optional features default to off, and their sub-options match the values their items
        /// start with. UIChanged overwrites all of them from the items on any checkbox or slider
        /// change.
        /// </summary>
        internal bool RoadBlocks = false;
        internal bool RoadBlocksAI = true;
        internal bool RoadBlockBlips = false;
        internal bool RoadBlockDebug = false;
        internal bool PolicePatrols = false;
        internal bool PolicePatrolsAI = true;
        internal bool PolicePatrolsSiren = false;
        internal bool PolicePatrolsOOTR = false;
        internal bool PolicePatrolsLocked = false;
        internal bool PolicePatrolsBlips = false;
        internal bool CCTV = false;
        internal bool CCTVSusActions = true;
        internal bool CCTVBlips = true;
        internal bool RooftopSnipers = false;
        internal bool RooftopSnipersBlips = false;
        internal bool MartialLaw = false;

        internal bool OverhauledWeapons = false;

        /// <summary>
        /// Counts and ranges are copied one-to-one from sliders. The caps are: MaxRoadBlocks and
        /// MaxPolicePatrols 15, CCTVMaxDetectionRange 40, RooftopSnipersMinWantedLevel 5,
        /// RooftopSnipersMaxSpawnRange 200, and both soldier counts 40.
        /// </summary>
        internal int MaxRoadBlocks = 5;
        /// <summary>
        /// Uses the same times-60 scaling as RecognitionMeter; the default slider value 15 gives
        /// 900, for both roadblocks and patrols.
        /// </summary>
        internal int RoadBlockFrequency = 900;
        internal int PolicePatrolsFrequency = 900;
        internal int MaxPolicePatrols = 5;
        /// <summary>
        /// Slider value times 60; the default slider value 3 gives 180, and LoadSettings divides by
        /// 60 to restore 3.
        /// </summary>
        internal int CCTVDetectionTime = 180;
        internal int CCTVMaxDetectionRange = 20;
        internal int RooftopSnipersMinWantedLevel = 4;
        internal int RooftopSnipersMaxSpawnRange = 100;
        internal int MartialLawMaxSoldiersWhenWanted = 20;
        internal int MartialLawMaxSoldiersWhenNotWanted = 10;
        /// <summary>
        /// Weapon per police group and wanted level, one field for each of the 25 list items.
        /// UIItemChanged recomputes all of them by looking up each selected display name in
        /// HashWeapons. SaveSettings writes each one as its integer value.
        /// </summary>
        internal WeaponHash OW1StarCopWeapon = WeaponHash.Pistol;
        internal WeaponHash OW2StarCopWeapon = WeaponHash.Pistol;
        internal WeaponHash OW3StarCopWeapon = WeaponHash.SMG;
        internal WeaponHash OW4StarCopWeapon = WeaponHash.SMG;
        internal WeaponHash OW5StarCopWeapon = WeaponHash.SMG;
        internal WeaponHash OW1StarSheriffWeapon = WeaponHash.Pistol;
        internal WeaponHash OW2StarSheriffWeapon = WeaponHash.Pistol;
        internal WeaponHash OW3StarSheriffWeapon = WeaponHash.SMG;
        internal WeaponHash OW4StarSheriffWeapon = WeaponHash.SMG;
        internal WeaponHash OW5StarSheriffWeapon = WeaponHash.SMG;
        internal WeaponHash OW1StarNOOSEWeapon = WeaponHash.CarbineRifle;
        internal WeaponHash OW2StarNOOSEWeapon = WeaponHash.CarbineRifle;
        internal WeaponHash OW3StarNOOSEWeapon = WeaponHash.CarbineRifle;
        internal WeaponHash OW4StarNOOSEWeapon = WeaponHash.CarbineRifle;
        internal WeaponHash OW5StarNOOSEWeapon = WeaponHash.CarbineRifle;
        internal WeaponHash OW1StarMilitaryWeapon = WeaponHash.ServiceCarbine;
        internal WeaponHash OW2StarMilitaryWeapon = WeaponHash.ServiceCarbine;
        internal WeaponHash OW3StarMilitaryWeapon = WeaponHash.ServiceCarbine;
        internal WeaponHash OW4StarMilitaryWeapon = WeaponHash.ServiceCarbine;
        internal WeaponHash OW5StarMilitaryWeapon = WeaponHash.ServiceCarbine;
        internal WeaponHash OW1StarOtherWeapon = WeaponHash.Pistol;
        internal WeaponHash OW2StarOtherWeapon = WeaponHash.Pistol;
        internal WeaponHash OW3StarOtherWeapon = WeaponHash.Pistol;
        internal WeaponHash OW4StarOtherWeapon = WeaponHash.Pistol;
        internal WeaponHash OW5StarOtherWeapon = WeaponHash.Pistol;

        /// <summary>
        /// Weapon pickers, five per group. Each holds every display name from HashWeapons, so
        /// adding an entry there makes it selectable in all 25 lists.
        /// </summary>
        private NativeListItem<string> ow1starcopweapons;
        private NativeListItem<string> ow2starcopweapons;
        private NativeListItem<string> ow3starcopweapons;
        private NativeListItem<string> ow4starcopweapons;
        private NativeListItem<string> ow5starcopweapons;
        private NativeListItem<string> ow1starsheriffweapons;
        private NativeListItem<string> ow2starsheriffweapons;
        private NativeListItem<string> ow3starsheriffweapons;
        private NativeListItem<string> ow4starsheriffweapons;
        private NativeListItem<string> ow5starsheriffweapons;
        private NativeListItem<string> ow1starnooseweapons;
        private NativeListItem<string> ow2starnooseweapons;
        private NativeListItem<string> ow3starnooseweapons;
        private NativeListItem<string> ow4starnooseweapons;
        private NativeListItem<string> ow5starnooseweapons;
        private NativeListItem<string> ow1starmilitaryweapons;
        private NativeListItem<string> ow2starmilitaryweapons;
        private NativeListItem<string> ow3starmilitaryweapons;
        private NativeListItem<string> ow4starmilitaryweapons;
        private NativeListItem<string> ow5starmilitaryweapons;
        private NativeListItem<string> ow1starotherweapons;
        private NativeListItem<string> ow2starotherweapons;
        private NativeListItem<string> ow3starotherweapons;
        private NativeListItem<string> ow4starotherweapons;
        private NativeListItem<string> ow5starotherweapons;

        /// <summary>
        /// All of these report to UIChanged, which rereads every checkbox, not just the one that
        /// changed.
        /// </summary>
        private NativeCheckboxItem enablesys;
        private NativeCheckboxItem enablesysduringmissions;
        private NativeCheckboxItem enablelicenserecognition;
        private NativeCheckboxItem enableplayerdetection;
        private NativeCheckboxItem enablepreciserecognition;
        private NativeCheckboxItem enableroadblocksys;
        private NativeCheckboxItem enableroadblockaisys;
        private NativeCheckboxItem enableroadblocksysblips;
        private NativeCheckboxItem enableroadblocksysdebug;
        private NativeCheckboxItem enablestolenvehicles;
        private NativeCheckboxItem enablepolicepatrols;
        private NativeCheckboxItem enablepolicepatrolsaisys;
        private NativeCheckboxItem enablepolicepatrolssirenotr;
        private NativeCheckboxItem enablepolicepatrolsonlyontherun;
        private NativeCheckboxItem enablepolicepatrolsblips;
        private NativeCheckboxItem enablepolicepatrolslocked;
        private NativeCheckboxItem enablecctvcams;
        private NativeCheckboxItem enablecctvsusactions;
        private NativeCheckboxItem enablecctvblips;
        private NativeCheckboxItem enablerooftopsnipers;
        private NativeCheckboxItem enablerooftopsnipersblips;
        private NativeCheckboxItem enablemartiallaw;
        private NativeCheckboxItem enableoverhauledweapons;
        private NativeCheckboxItem enablelethalforce;
        private NativeCheckboxItem enablehud;
        private NativeCheckboxItem enabletutorial;
        private NativeCheckboxItem enablenotifications;
        private NativeCheckboxItem autosavesettings;

        /// <summary>
        /// Also handled by UIChanged. There each slider's Description is rebuilt to show its
        /// current value, and some values are scaled before they are stored in their fields.
        /// </summary>
        private NativeSliderItem recognitionmeterslider;
        private NativeSliderItem wantedvalueaddition;
        private NativeSliderItem recognitiondistance1;
        private NativeSliderItem recognitiondistance2;
        private NativeSliderItem recognitiondistance3;
        private NativeSliderItem policepatrolsfrequency;
        private NativeSliderItem policepatrolsmaxpolicecars;
        private NativeSliderItem maxroadblocks;
        private NativeSliderItem roadblockfrequency;
        private NativeSliderItem cctvdetectiontime;
        private NativeSliderItem cctvmaxdetectionrange;
        private NativeSliderItem rooftopsnipersminwantedlevel;
        private NativeSliderItem rooftopsnipersmaxspawnrange;
        private NativeSliderItem martiallawmaxsoldierswhenwanted;
        private NativeSliderItem martiallawmaxsoldierswhennotwanted;

        /// <summary>
        /// savesettings runs SaveSettings when activated; the other three only show text in the Mod
        /// Info submenu.
        /// </summary>
        private NativeItem savesettings;
        private NativeItem modcreator;
        private NativeItem description;
        private NativeItem history;
        /// <summary>
        /// Popup drawn by Process while TutorialPopupOpen is true. Its text is replaced each time a
        /// new tutorial opens, and the background is resized from the new line count.
        /// </summary>
        private ScaledText tutorialText;
        private ScaledRectangle tutorialtextBackground;
        /// <summary>
        /// Created once in Setup, then added to or removed from timerbars by Process. The order in
        /// which they are added decides their order in the collection.
        /// </summary>
        private TimerBar lethalforceauthorized;
        private TimerBar playerrecognized;
        private TimerBar carrecognized;
        private TimerBar carstolen;
        /// <summary>
        /// Processed on every Process call. Process removes and re-adds bars so lethal force ends
        /// up after the others, and player recognized sits ahead of vehicle recognized.
        /// </summary>
        private TimerBarCollection timerbars;

        /// <summary>
        /// Owns every menu, so the single pool.Process call in Process draws them all and handles
        /// their input.
        /// </summary>
        private ObjectPool pool;

        /// <summary>
        /// Markers for tutorials already handled. Each is set the first time its status is seen,
        /// whether or not a popup was shown. Nothing resets them, so each tutorial appears at most
        /// once per instance.
        /// </summary>
        bool HasBeenLethalAuthorizedBe4 = false;
        bool HasBeenPedRecognizedBe4 = false;
        bool HasLicenseBeenRecognizedBe4 = false;
        /// <summary>
        /// True while a tutorial popup is on screen; Process clears it once Count reaches 500.
        /// </summary>
        bool TutorialPopupOpen = false;
        /// <summary>
        /// Number of Process calls since the current popup opened; reset to 0 whenever a new
        /// tutorial starts.
        /// </summary>
        int Count = 0;

        /// <summary>
        /// Maps each selectable weapon hash to the name shown in the weapon lists. Names must stay
        /// unique because UIItemChanged maps a selected name back to its hash. Every hash written
        /// to the settings file must be a key here, since LoadSettings indexes this dictionary
        /// directly and a missing key throws.
        /// </summary>
        Dictionary<WeaponHash, string> HashWeapons = new Dictionary<WeaponHash, string>()
        {
            { WeaponHash.Unarmed, "Unarmed" },
            { WeaponHash.Nightstick, "Nightstick" },
            { WeaponHash.Bat, "Bat" },
            { WeaponHash.Hatchet, "Hatchet" },
            { WeaponHash.StoneHatchet, "Stone Hatchet" },
            { WeaponHash.StunGun, "Stun Gun" },
            { WeaponHash.Revolver, "Revolver" },
            { WeaponHash.RevolverMk2, "Revolver Mk2" },
            { WeaponHash.NavyRevolver, "Navy Revolver" },
            { WeaponHash.DoubleActionRevolver, "Double Action Revolver" },
            { WeaponHash.Pistol, "Pistol" },
            { WeaponHash.PistolMk2, "Pistol Mk2" },
            { WeaponHash.CombatPistol, "Combat Pistol" },
            { WeaponHash.SNSPistol, "SNS Pistol" },
            { WeaponHash.SNSPistolMk2, "SNS Pistol Mk2" },
            { WeaponHash.Pistol50, "Pistol .50" },
            { WeaponHash.APPistol, "AP Pistol" },
            { WeaponHash.SMG, "SMG" },
            { WeaponHash.SMGMk2, "SMG Mk2" },
            { WeaponHash.MicroSMG, "Micro SMG" },
            { WeaponHash.MiniSMG, "Mini SMG" },
            { WeaponHash.AssaultSMG, "Assault SMG" },
            { WeaponHash.CombatPDW, "Combat PDW" },
            { WeaponHash.CarbineRifle, "Carbine Rifle" },
            { WeaponHash.CarbineRifleMk2, "Carbine Rifle Mk2" },
            { WeaponHash.AssaultRifle, "Assault Rifle" },
            { WeaponHash.AssaultRifleMk2, "Assault Rifle Mk2" },
            { WeaponHash.SpecialCarbine, "Special Carbine" },
            { WeaponHash.SpecialCarbineMk2, "Special Carbine Mk2" },
            { WeaponHash.BullpupRifle, "Bullpup Rifle" },
            { WeaponHash.BullpupRifleMk2, "Bullpup Rifle Mk2" },
            { WeaponHash.AdvancedRifle, "Advanced Rifle" },
            { WeaponHash.ServiceCarbine, "Service Carbine" },
            { WeaponHash.MilitaryRifle, "Military Rifle" },
            { WeaponHash.HeavyRifle, "Heavy Rifle" },
            { WeaponHash.AssaultShotgun, "Assault Shotgun" },
            { WeaponHash.CombatShotgun, "Combat Shotgun" },
            { WeaponHash.BullpupShotgun, "Bullpup Shotgun" },
            { WeaponHash.HeavyShotgun, "Heavy Shotgun" },
            { WeaponHash.PumpShotgun, "Pump Shotgun" },
            { WeaponHash.PumpShotgunMk2, "Pump Shotgun Mk2" },
            { WeaponHash.MG, "MG" },
            { WeaponHash.CombatMG, "Combat MG" },
            { WeaponHash.CombatMGMk2, "Combat MG Mk2" },
            { WeaponHash.GrenadeLauncher, "Grenade Launcher" },
            { WeaponHash.RPG, "RPG" },
            { WeaponHash.Railgun, "Railgun" },
            { WeaponHash.Minigun, "Minigun" },
            { WeaponHash.UnholyHellbringer, "Unholy Hellbringer" },
            { WeaponHash.Widowmaker, "Widowmaker" },
        };

        /// <summary>
        /// Builds the whole menu and loads saved settings at construction, so the instance is ready
        /// once it exists. Setup catches its own exceptions, so construction does not fail from
        /// them.
        /// </summary>
        internal InteractionMenu()
        {
            Setup();
        }

        /// <summary>
        /// Creates every menu, item and HUD element, wires each item to its change handler, fills
        /// the weapon lists and finally calls LoadSettings. Order matters: items must exist before
        /// LoadSettings writes into them, and the lists must be filled before any SelectedItem is
        /// assigned. An exception stops the rest of setup, leaves later members unset and is
        /// reported as notifications.
        /// </summary>
        internal void Setup()
        {
            try
            {
                // Created first so each menu can be registered as soon as it is built.
                pool = new ObjectPool();

                // The first argument is the banner and the second the subtitle, here "Evolved
                // Police Response V1.2". Every submenu reuses the same banner with its own
                // subtitle.
                menu = new NativeMenu("EPR Menu", ModName + " V" + Version);
                timerbars = new TimerBarCollection();
                // A menu the pool does not hold is not drawn by pool.Process, so every submenu
                // below is added here as well as to its parent.
                pool.Add(menu);

                // Each checkbox starts with the same value as its field, so the UI and the fields
                // agree even with no settings file. LoadSettings then overwrites both from the
                // file.
                enablesys = new NativeCheckboxItem("Enable Mod", "If you want the mod enabled or disabled.") { Checked = true };
                enablesys.CheckboxChanged += UIChanged;
                menu.Add(enablesys);

                enablesysduringmissions = new NativeCheckboxItem("Enable During Missions", "If you want the mod enabled or disabled during missions.") { Checked = false };
                enablesysduringmissions.CheckboxChanged += UIChanged;
                menu.Add(enablesysduringmissions);

                // The root holds the two checkboxes, then Main Configurations, Optional
                // Configurations and Mod Info. Entries appear in the order of the Add and
                // AddSubMenu calls, not in the order of the submenu numbers.
                submenu1 = new NativeMenu("EPR Menu", "Main Configurations");
                pool.Add(submenu1);
                menu.AddSubMenu(submenu1);

                submenu2 = new NativeMenu("EPR Menu", "Optional Configurations");
                pool.Add(submenu2);
                menu.AddSubMenu(submenu2);

                submenu14 = new NativeMenu("EPR Menu", "Mod Info");
                pool.Add(submenu14);
                menu.AddSubMenu(submenu14);

                // Main Configurations gets Recognition System and Stolen Vehicles here, and Lethal
                // Force, User Interface and Saving further down.
                submenu4 = new NativeMenu("EPR Menu", "Recognition System");
                pool.Add(submenu4);
                submenu1.AddSubMenu(submenu4);

                submenu6 = new NativeMenu("EPR Menu", "Stolen Vehicles");
                pool.Add(submenu6);
                submenu1.AddSubMenu(submenu6);

                // Optional Configurations receives Police Patrols, Roadblock System, CCTV Cameras,
                // Rooftop Snipers, Martial Law and Overhauled Weapons, in that order.
                submenu8 = new NativeMenu("EPR Menu", "Police Patrols");
                pool.Add(submenu8);
                submenu2.AddSubMenu(submenu8);

                submenu3 = new NativeMenu("EPR Menu", "Roadblock System");
                pool.Add(submenu3);
                submenu2.AddSubMenu(submenu3);

                submenu9 = new NativeMenu("EPR Menu", "CCTV Cameras");
                pool.Add(submenu9);
                submenu2.AddSubMenu(submenu9);

                submenu10 = new NativeMenu("EPR Menu", "Rooftop Snipers");
                pool.Add(submenu10);
                submenu2.AddSubMenu(submenu10);

                submenu13 = new NativeMenu("EPR Menu", "Martial Law");
                pool.Add(submenu13);
                submenu2.AddSubMenu(submenu13);

                // Overhauled Weapons lists its enable checkbox first, then one submenu per police
                // group.
                submenu11 = new NativeMenu("EPR Menu", "Overhauled Weapons");
                pool.Add(submenu11);
                submenu2.AddSubMenu(submenu11);

                enableoverhauledweapons = new NativeCheckboxItem("Enable Overhauled Weapons", "Allows you to configure custom weapons for police peds.") { Checked = false };
                enableoverhauledweapons.CheckboxChanged += UIChanged;
                submenu11.Add(enableoverhauledweapons);

                submenu11_1 = new NativeMenu("EPR Menu", "LS Cops");
                pool.Add(submenu11_1);
                submenu11.AddSubMenu(submenu11_1);

                submenu11_2 = new NativeMenu("EPR Menu", "Sheriffs");
                pool.Add(submenu11_2);
                submenu11.AddSubMenu(submenu11_2);

                submenu11_3 = new NativeMenu("EPR Menu", "NOOSE");
                pool.Add(submenu11_3);
                submenu11.AddSubMenu(submenu11_3);

                submenu11_4 = new NativeMenu("EPR Menu", "Military");
                pool.Add(submenu11_4);
                submenu11.AddSubMenu(submenu11_4);

                submenu11_5 = new NativeMenu("EPR Menu", "Other Police");
                pool.Add(submenu11_5);
                submenu11.AddSubMenu(submenu11_5);

                submenu7 = new NativeMenu("EPR Menu", "Lethal Force");
                pool.Add(submenu7);
                submenu1.AddSubMenu(submenu7);

                submenu5 = new NativeMenu("EPR Menu", "User Interface");
                pool.Add(submenu5);
                submenu1.AddSubMenu(submenu5);

                submenu12 = new NativeMenu("EPR Menu", "Saving");
                pool.Add(submenu12);
                submenu1.AddSubMenu(submenu12);

                enablelicenserecognition = new NativeCheckboxItem("Enable License Plate Recognition", "If the police can recognize your car and find you based on it.") { Checked = true };
                enablelicenserecognition.CheckboxChanged += UIChanged;
                submenu4.Add(enablelicenserecognition);

                enableplayerdetection = new NativeCheckboxItem("Enable Player Recognition", "If the police can recognize your character and find you based on it.") { Checked = true };
                enableplayerdetection.CheckboxChanged += UIChanged;
                submenu4.Add(enableplayerdetection);

                enablepreciserecognition = new NativeCheckboxItem("Enable Precise Recognition", "Adds more precise recognition: prevents cops from looking through walls, etc... (Disable if you have preformance issues)") { Checked = true };
                enablepreciserecognition.CheckboxChanged += UIChanged;
                submenu4.Add(enablepreciserecognition);

                // The numbers after the description are the maximum and an initial value, here 10
                // and 1, and the initializer replaces the value with 5. The slider is in seconds;
                // UIChanged multiplies by 60 for RecognitionMeter.
                recognitionmeterslider = new NativeSliderItem("Recognition Meter", "How many seconds it takes for police to recognize you. (In Seconds, Currently: 5)", 10, 1) { Value = 5 };
                recognitionmeterslider.ValueChanged += UIChanged;
                submenu4.Add(recognitionmeterslider);

                // Slider in minutes, capped at 10. UIChanged multiplies by 3600, so the default 3
                // becomes 10800 in WantedValueAddition.
                wantedvalueaddition = new NativeSliderItem("Evasion Time", "How many minutes per wanted level evasion / on the run time it adds every time you get wanted. (In Minutes, Currently: 3)", 10, 1) { Value = 3 };
                wantedvalueaddition.ValueChanged += UIChanged;
                submenu4.Add(wantedvalueaddition);

                // Distance sliders are capped at 50 and stored unscaled; UIChanged rewrites the
                // "Currently" figure in each description.
                recognitiondistance1 = new NativeSliderItem("Recognition Distance", "The maximum distance cops can be in order to recognize you or your vehicle when you are not wanted. (In Meter, Currently: 25)", 50, 1) { Value = 25 };
                recognitiondistance1.ValueChanged += UIChanged;
                submenu4.Add(recognitiondistance1);

                recognitiondistance2 = new NativeSliderItem("Wanted Distance", "The maximum distance cops can be in order to recognize you or your vehicle when you are wanted. (In Meter, Currently: 35)", 50, 1) { Value = 35 };
                recognitiondistance2.ValueChanged += UIChanged;
                submenu4.Add(recognitiondistance2);

                // Stolen Vehicles has its own toggle and distance slider; that distance goes to
                // RecognitionDistance3.
                enablestolenvehicles = new NativeCheckboxItem("Enable Stolen Vehicles", "If NPCs are able to report stolen vehicles.") { Checked = true };
                enablestolenvehicles.CheckboxChanged += UIChanged;
                submenu6.Add(enablestolenvehicles);

                recognitiondistance3 = new NativeSliderItem("Recognition Distance", "The maximum distance cops can be in order to recognize your stolen vehicle. (In Meter, Currently: 25)", 50, 1) { Value = 25 };
                recognitiondistance3.ValueChanged += UIChanged;
                submenu6.Add(recognitiondistance3);

                // Patrol items follow the checkbox-then-slider pattern; each checkbox maps
                // one-to-one to a PolicePatrols field in UIChanged.
                enablepolicepatrols = new NativeCheckboxItem("Enable Police Patrols", "(WIP!) If Police Patrols spawn in all around Los Santos. (Highly Recommended for all players)") { Checked = false };
                enablepolicepatrols.CheckboxChanged += UIChanged;
                submenu8.Add(enablepolicepatrols);

                enablepolicepatrolsaisys = new NativeCheckboxItem("Enable AI System", "If Police Patrols settings are automatically controlled by AI and changed dynamically. (Controls SpawnTime & Max Patrols)") { Checked = true };
                enablepolicepatrolsaisys.CheckboxChanged += UIChanged;
                submenu8.Add(enablepolicepatrolsaisys);

                enablepolicepatrolssirenotr = new NativeCheckboxItem("Enable Siren when OTR", "If Police Patrols Vehicles have their siren on when you are 'On The Run'. (Means their siren gets activated after a chase, silent)") { Checked = false };
                enablepolicepatrolssirenotr.CheckboxChanged += UIChanged;
                submenu8.Add(enablepolicepatrolssirenotr);

                enablepolicepatrolsonlyontherun = new NativeCheckboxItem("Enable only when OTR", "If Police Patrols only spawn in when you are 'On The Run'. (Means they only spawn in after a chase)") { Checked = false };
                enablepolicepatrolsonlyontherun.CheckboxChanged += UIChanged;
                submenu8.Add(enablepolicepatrolsonlyontherun);

                enablepolicepatrolslocked = new NativeCheckboxItem("Enable Locked Patrol Cars", "If Police Patrol Vehicles are locked. (Meaning you can't carjack it)") { Checked = false };
                enablepolicepatrolslocked.CheckboxChanged += UIChanged;
                submenu8.Add(enablepolicepatrolslocked);

                enablepolicepatrolsblips = new NativeCheckboxItem("Enable Blips", "Blips on Police Patrols. (Shows Police Patrols on the map)") { Checked = false };
                enablepolicepatrolsblips.CheckboxChanged += UIChanged;
                submenu8.Add(enablepolicepatrolsblips);

                // Patrol count capped at 15, stored unscaled in MaxPolicePatrols.
                policepatrolsmaxpolicecars = new NativeSliderItem("Maximum Patrols", "Maximum amount of police patrols at once. (Currently: 5)", 15, 1) { Value = 5 };
                policepatrolsmaxpolicecars.ValueChanged += UIChanged;
                submenu8.Add(policepatrolsmaxpolicecars);

                // SpawnTime in seconds, capped at 30. UIChanged stores the value times 60, so 15
                // becomes 900.
                policepatrolsfrequency = new NativeSliderItem("Patrol SpawnTime", "How long it takes for a police patrol to spawn in. (In Seconds, Currently: 15)", 30, 1) { Value = 15 };
                policepatrolsfrequency.ValueChanged += UIChanged;
                submenu8.Add(policepatrolsfrequency);

                enablelethalforce = new NativeCheckboxItem("Enable Lethal Force", "If the Lethal Force System is enabled. (Makes it so cops only shoot the player when the player shoots the cops)") { Checked = true };
                enablelethalforce.CheckboxChanged += UIChanged;
                submenu7.Add(enablelethalforce);

                enablehud = new NativeCheckboxItem("Enable HUD", "If HUD is enabled when playing.") { Checked = true };
                enablehud.CheckboxChanged += UIChanged;
                submenu5.Add(enablehud);

                enabletutorial = new NativeCheckboxItem("Enable Tutorials", "If basic tutorials are shown when playing. (Recommended to be enabled for new players)") { Checked = true };
                enabletutorial.CheckboxChanged += UIChanged;
                submenu5.Add(enabletutorial);

                enablenotifications = new NativeCheckboxItem("Enable Notifications", "If notifications are shown when playing. (Recommended to be enabled)") { Checked = true };
                enablenotifications.CheckboxChanged += UIChanged;
                submenu5.Add(enablenotifications);

                // The only way to save while SettingsLoaded or AutoSaveSettings is false.
                // Activated passes its sender and args straight into SaveSettings.
                savesettings = new NativeItem("Save Settings", "Press this to save your settings.");
                savesettings.Activated += SaveSettings;
                submenu12.Add(savesettings);

                autosavesettings = new NativeCheckboxItem("Auto Save Settings", "If Settings should be Autosaved. (Recommended to be enabled)") { Checked = true };
                autosavesettings.CheckboxChanged += UIChanged;
                submenu12.Add(autosavesettings);

                // Roadblock items follow the same pattern: maxroadblocks is stored unscaled, and
                // roadblockfrequency is stored times 60.
                enableroadblocksys = new NativeCheckboxItem("Enable RoadBlock System", "(WIP!) Expect this to cause crashes, use at your own risk! Makes the police deploy road blocks across LS after you have evaded a chase.") { Checked = false };
                enableroadblocksys.CheckboxChanged += UIChanged;
                submenu3.Add(enableroadblocksys);

                enableroadblockaisys = new NativeCheckboxItem("Enable AI System", "If Roadblock settings are automatically controlled by AI and changed dynamically. (Controls SpawnTime & Max Roadblocks)") { Checked = true };
                enableroadblockaisys.CheckboxChanged += UIChanged;
                submenu3.Add(enableroadblockaisys);

                enableroadblocksysblips = new NativeCheckboxItem("Enable Blips", "Blips on roadblocks (Shows where the roadblocks are on the map).") { Checked = false };
                enableroadblocksysblips.CheckboxChanged += UIChanged;
                submenu3.Add(enableroadblocksysblips);

                maxroadblocks = new NativeSliderItem("Maximum Roadblocks", "Maximum amount of Roadblocks deployed. (Currently: 5)", 15, 1) { Value = 5 };
                maxroadblocks.ValueChanged += UIChanged;
                submenu3.Add(maxroadblocks);

                roadblockfrequency = new NativeSliderItem("Roadblock Spawntime", "How long it takes for a roadblock to spawn in. (In Seconds, Currently: 15)", 30, 1) { Value = 15 };
                roadblockfrequency.ValueChanged += UIChanged;
                submenu3.Add(roadblockfrequency);

                enableroadblocksysdebug = new NativeCheckboxItem("Enable Debug", "(FOR DEVELOPERS!) Enables debug notifications for the Roadblock System.") { Checked = false };
                enableroadblocksysdebug.CheckboxChanged += UIChanged;
                submenu3.Add(enableroadblocksysdebug);

                enablecctvcams = new NativeCheckboxItem("Enable CCTV System", "Adds in working CCTVs around Los Santos that might be able to recognize you.") { Checked = false };
                enablecctvcams.CheckboxChanged += UIChanged;
                submenu9.Add(enablecctvcams);

                enablecctvsusactions = new NativeCheckboxItem("Enable Illegal Actions", "If the CCTV System also checks if you are jacking a car, etc... and reports a crime based on that.") { Checked = true };
                enablecctvsusactions.CheckboxChanged += UIChanged;
                submenu9.Add(enablecctvsusactions);

                enablecctvblips = new NativeCheckboxItem("Enable Blips", "Blips on CCTV Cameras (Shows where the CCTV Cameras are on the map).") { Checked = true };
                enablecctvblips.CheckboxChanged += UIChanged;
                submenu9.Add(enablecctvblips);

                // Initial value 3 with a cap of 15. UIChanged stores the value times 60 in
                // CCTVDetectionTime, so 3 gives 180.
                cctvdetectiontime = new NativeSliderItem("CCTV Detection Time", "The Detection Time the CCTV Needs to recognize you or illegal actions. (In Seconds, Currently: 1)", 15, 1) { Value = 3 };
                cctvdetectiontime.ValueChanged += UIChanged;
                submenu9.Add(cctvdetectiontime);

                // Range capped at 40, stored unscaled in CCTVMaxDetectionRange.
                cctvmaxdetectionrange = new NativeSliderItem("CCTV Max Range", "The Maximum Detection Range the CCTV has to recognize you or illegal actions. (Currently: 20)", 40, 1) { Value = 20 };
                cctvmaxdetectionrange.ValueChanged += UIChanged;
                submenu9.Add(cctvmaxdetectionrange);

                enablerooftopsnipers = new NativeCheckboxItem("Enable Rooftop Snipers", "Adds in snipers around when you reach x wanted level (Can be configured).") { Checked = false };
                enablerooftopsnipers.CheckboxChanged += UIChanged;
                submenu10.Add(enablerooftopsnipers);

                enablerooftopsnipersblips = new NativeCheckboxItem("Enable Blips", "Adds in blips to the rooftop snipers.") { Checked = false };
                enablerooftopsnipersblips.CheckboxChanged += UIChanged;
                submenu10.Add(enablerooftopsnipersblips);

                // Cap of 5, the highest wanted level; stored unscaled in
                // RooftopSnipersMinWantedLevel.
                rooftopsnipersminwantedlevel = new NativeSliderItem("Min Wanted Level", "The Minimum Wanted Level Required for Rooftop Snipers to Spawn. (Currently: 4)", 5, 1) { Value = 4 };
                rooftopsnipersminwantedlevel.ValueChanged += UIChanged;
                submenu10.Add(rooftopsnipersminwantedlevel);

                // Spawn range capped at 200, stored unscaled.
                rooftopsnipersmaxspawnrange = new NativeSliderItem("Max Spawn Range", "The Maximum spawn range a rooftop sniper can spawn. (Currently: 100)", 200, 1) { Value = 100 };
                rooftopsnipersmaxspawnrange.ValueChanged += UIChanged;
                submenu10.Add(rooftopsnipersmaxspawnrange);

                // Martial Law holds one toggle and two soldier caps of up to 40 each, copied
                // unscaled by UIChanged.
                enablemartiallaw = new NativeCheckboxItem("Enable Martial Law", "(WIP! Buggy!) Replaces Police with Military Soldiers.") { Checked = false };
                enablemartiallaw.CheckboxChanged += UIChanged;
                submenu13.Add(enablemartiallaw);

                martiallawmaxsoldierswhennotwanted = new NativeSliderItem("Max Soldiers", "The Maximum amount of soldiers present when you DONT have a wanted level. (Currently: 10)", 40, 1) { Value = 10 };
                martiallawmaxsoldierswhennotwanted.ValueChanged += UIChanged;
                submenu13.Add(martiallawmaxsoldierswhennotwanted);

                martiallawmaxsoldierswhenwanted = new NativeSliderItem("Max Soldiers (Wanted)", "The Maximum amount of soldiers present when you have a wanted level. (Currently: 20)", 40, 1) { Value = 20 };
                martiallawmaxsoldierswhenwanted.ValueChanged += UIChanged;
                submenu13.Add(martiallawmaxsoldierswhenwanted);

                // List items start empty and are filled by the loop below. All 25 share
                // UIItemChanged, which recomputes every weapon field whichever list changed.
                ow1starcopweapons = new NativeListItem<string>("1 Star Wanted", "What weapon should this ped have at 1 star wanted level.");
                ow1starcopweapons.ItemChanged += UIItemChanged;
                submenu11_1.Add(ow1starcopweapons);

                ow2starcopweapons = new NativeListItem<string>("2 Star Wanted", "What weapon should this ped have at 2 star wanted level.");
                ow2starcopweapons.ItemChanged += UIItemChanged;
                submenu11_1.Add(ow2starcopweapons);

                ow3starcopweapons = new NativeListItem<string>("3 Star Wanted", "What weapon should this ped have at 3 star wanted level.");
                ow3starcopweapons.ItemChanged += UIItemChanged;
                submenu11_1.Add(ow3starcopweapons);

                ow4starcopweapons = new NativeListItem<string>("4 Star Wanted", "What weapon should this ped have at 4 star wanted level.");
                ow4starcopweapons.ItemChanged += UIItemChanged;
                submenu11_1.Add(ow4starcopweapons);

                ow5starcopweapons = new NativeListItem<string>("5 Star Wanted", "What weapon should this ped have at 5 star wanted level.");
                ow5starcopweapons.ItemChanged += UIItemChanged;
                submenu11_1.Add(ow5starcopweapons);

                ow1starsheriffweapons = new NativeListItem<string>("1 Star Wanted", "What weapon should this ped have at 1 star wanted level.");
                ow1starsheriffweapons.ItemChanged += UIItemChanged;
                submenu11_2.Add(ow1starsheriffweapons);

                ow2starsheriffweapons = new NativeListItem<string>("2 Star Wanted", "What weapon should this ped have at 2 star wanted level.");
                ow2starsheriffweapons.ItemChanged += UIItemChanged;
                submenu11_2.Add(ow2starsheriffweapons);

                ow3starsheriffweapons = new NativeListItem<string>("3 Star Wanted", "What weapon should this ped have at 3 star wanted level.");
                ow3starsheriffweapons.ItemChanged += UIItemChanged;
                submenu11_2.Add(ow3starsheriffweapons);

                ow4starsheriffweapons = new NativeListItem<string>("4 Star Wanted", "What weapon should this ped have at 4 star wanted level.");
                ow4starsheriffweapons.ItemChanged += UIItemChanged;
                submenu11_2.Add(ow4starsheriffweapons);

                ow5starsheriffweapons = new NativeListItem<string>("5 Star Wanted", "What weapon should this ped have at 5 star wanted level.");
                ow5starsheriffweapons.ItemChanged += UIItemChanged;
                submenu11_2.Add(ow5starsheriffweapons);

                ow1starnooseweapons = new NativeListItem<string>("1 Star Wanted", "What weapon should this ped have at 1 star wanted level.");
                ow1starnooseweapons.ItemChanged += UIItemChanged;
                submenu11_3.Add(ow1starnooseweapons);

                ow2starnooseweapons = new NativeListItem<string>("2 Star Wanted", "What weapon should this ped have at 2 star wanted level.");
                ow2starnooseweapons.ItemChanged += UIItemChanged;
                submenu11_3.Add(ow2starnooseweapons);

                ow3starnooseweapons = new NativeListItem<string>("3 Star Wanted", "What weapon should this ped have at 3 star wanted level.");
                ow3starnooseweapons.ItemChanged += UIItemChanged;
                submenu11_3.Add(ow3starnooseweapons);

                ow4starnooseweapons = new NativeListItem<string>("4 Star Wanted", "What weapon should this ped have at 4 star wanted level.");
                ow4starnooseweapons.ItemChanged += UIItemChanged;
                submenu11_3.Add(ow4starnooseweapons);

                ow5starnooseweapons = new NativeListItem<string>("5 Star Wanted", "What weapon should this ped have at 5 star wanted level.");
                ow5starnooseweapons.ItemChanged += UIItemChanged;
                submenu11_3.Add(ow5starnooseweapons);

                ow1starmilitaryweapons = new NativeListItem<string>("1 Star Wanted", "What weapon should this ped have at 1 star wanted level.");
                ow1starmilitaryweapons.ItemChanged += UIItemChanged;
                submenu11_4.Add(ow1starmilitaryweapons);

                ow2starmilitaryweapons = new NativeListItem<string>("2 Star Wanted", "What weapon should this ped have at 2 star wanted level.");
                ow2starmilitaryweapons.ItemChanged += UIItemChanged;
                submenu11_4.Add(ow2starmilitaryweapons);

                ow3starmilitaryweapons = new NativeListItem<string>("3 Star Wanted", "What weapon should this ped have at 3 star wanted level.");
                ow3starmilitaryweapons.ItemChanged += UIItemChanged;
                submenu11_4.Add(ow3starmilitaryweapons);

                ow4starmilitaryweapons = new NativeListItem<string>("4 Star Wanted", "What weapon should this ped have at 4 star wanted level.");
                ow4starmilitaryweapons.ItemChanged += UIItemChanged;
                submenu11_4.Add(ow4starmilitaryweapons);

                ow5starmilitaryweapons = new NativeListItem<string>("5 Star Wanted", "What weapon should this ped have at 5 star wanted level.");
                ow5starmilitaryweapons.ItemChanged += UIItemChanged;
                submenu11_4.Add(ow5starmilitaryweapons);

                ow1starotherweapons = new NativeListItem<string>("1 Star Wanted", "What weapon should this ped have at 1 star wanted level.");
                ow1starotherweapons.ItemChanged += UIItemChanged;
                submenu11_5.Add(ow1starotherweapons);

                ow2starotherweapons = new NativeListItem<string>("2 Star Wanted", "What weapon should this ped have at 2 star wanted level.");
                ow2starotherweapons.ItemChanged += UIItemChanged;
                submenu11_5.Add(ow2starotherweapons);

                ow3starotherweapons = new NativeListItem<string>("3 Star Wanted", "What weapon should this ped have at 3 star wanted level.");
                ow3starotherweapons.ItemChanged += UIItemChanged;
                submenu11_5.Add(ow3starotherweapons);

                ow4starotherweapons = new NativeListItem<string>("4 Star Wanted", "What weapon should this ped have at 4 star wanted level.");
                ow4starotherweapons.ItemChanged += UIItemChanged;
                submenu11_5.Add(ow4starotherweapons);

                ow5starotherweapons = new NativeListItem<string>("5 Star Wanted", "What weapon should this ped have at 5 star wanted level.");
                ow5starotherweapons.ItemChanged += UIItemChanged;
                submenu11_5.Add(ow5starotherweapons);

                // Adds each display name from HashWeapons to all 25 lists, so every list offers
                // the same choices in the same order.
                foreach (var x in HashWeapons)
                {
                    ow1starcopweapons.Add(x.Value);
                    ow2starcopweapons.Add(x.Value);
                    ow3starcopweapons.Add(x.Value);
                    ow4starcopweapons.Add(x.Value);
                    ow5starcopweapons.Add(x.Value);
                    ow1starsheriffweapons.Add(x.Value);
                    ow2starsheriffweapons.Add(x.Value);
                    ow3starsheriffweapons.Add(x.Value);
                    ow4starsheriffweapons.Add(x.Value);
                    ow5starsheriffweapons.Add(x.Value);
                    ow1starnooseweapons.Add(x.Value);
                    ow2starnooseweapons.Add(x.Value);
                    ow3starnooseweapons.Add(x.Value);
                    ow4starnooseweapons.Add(x.Value);
                    ow5starnooseweapons.Add(x.Value);
                    ow1starmilitaryweapons.Add(x.Value);
                    ow2starmilitaryweapons.Add(x.Value);
                    ow3starmilitaryweapons.Add(x.Value);
                    ow4starmilitaryweapons.Add(x.Value);
                    ow5starmilitaryweapons.Add(x.Value);
                    ow1starotherweapons.Add(x.Value);
                    ow2starotherweapons.Add(x.Value);
                    ow3starotherweapons.Add(x.Value);
                    ow4starotherweapons.Add(x.Value);
                    ow5starotherweapons.Add(x.Value);
                }

                // Default selections are given by display name. These strings must match values in
                // HashWeapons exactly, because both selection and the reverse lookup compare
                // names.
                ow1starcopweapons.SelectedItem = "Pistol";
                ow2starcopweapons.SelectedItem = "Pistol";
                ow3starcopweapons.SelectedItem = "SMG";
                ow4starcopweapons.SelectedItem = "SMG";
                ow5starcopweapons.SelectedItem = "SMG";
                ow1starsheriffweapons.SelectedItem = "Pistol";
                ow2starsheriffweapons.SelectedItem = "Pistol";
                ow3starsheriffweapons.SelectedItem = "SMG";
                ow4starsheriffweapons.SelectedItem = "SMG";
                ow5starsheriffweapons.SelectedItem = "SMG";
                ow1starnooseweapons.SelectedItem = "Carbine Rifle";
                ow2starnooseweapons.SelectedItem = "Carbine Rifle";
                ow3starnooseweapons.SelectedItem = "Carbine Rifle";
                ow4starnooseweapons.SelectedItem = "Carbine Rifle";
                ow5starnooseweapons.SelectedItem = "Carbine Rifle Mk2";
                ow1starmilitaryweapons.SelectedItem = "Service Carbine";
                ow2starmilitaryweapons.SelectedItem = "Service Carbine";
                ow3starmilitaryweapons.SelectedItem = "Service Carbine";
                ow4starmilitaryweapons.SelectedItem = "Service Carbine";
                ow5starmilitaryweapons.SelectedItem = "Service Carbine";
                ow1starotherweapons.SelectedItem = "Pistol";
                ow2starotherweapons.SelectedItem = "Pistol";
                ow3starotherweapons.SelectedItem = "Pistol";
                ow4starotherweapons.SelectedItem = "Pistol";
                ow5starotherweapons.SelectedItem = "Pistol";

                // Mod Info entries have no handlers; they only display their title and
                // description.
                modcreator = new NativeItem("Mod Creator: DraviTra", "Creator of Evolved Police Response (EPR) is DraviTra");
                submenu14.Add(modcreator);

                description = new NativeItem("Mod Description", "Evolved Police Response (EPR) is an immersive police mod which aims to improve the police in various different ways. It improves their behaviour and the way they act, it makes it so police now remembers who you are and makes the police a bigger challenge in general.");
                submenu14.Add(description);

                history = new NativeItem("Mod History", "21st July 2023 - V1.0 Initial Release \n15th September 2023 - V1.1 Release \n3rd February 2024 - V1.2 Release");
                submenu14.Add(history);

                // Each bar has an empty title and shows its message in Info, styled by colour,
                // scale and font. Process rewrites the Info of the two vehicle bars with the
                // vehicle type before adding them.
                lethalforceauthorized = new TimerBar("", "Lethal Force Authorized")
                {
                    InfoColor = Color.FromName("Crimson"),
                    InfoScale = 0.4f,
                    InfoFont = GTA.UI.Font.Pricedown
                };

                playerrecognized = new TimerBar("", "Player Recognized")
                {
                    InfoColor = Color.FromName("Orange"),
                    InfoScale = 0.4f,
                    InfoFont = GTA.UI.Font.Pricedown
                };

                carrecognized = new TimerBar("", "Current Vehicle Recognized")
                {
                    InfoColor = Color.FromName("Orange"),
                    InfoScale = 0.4f,
                    InfoFont = GTA.UI.Font.Pricedown
                };

                carstolen = new TimerBar("", "Current Vehicle Stolen")
                {
                    InfoColor = Color.FromName("Orange"),
                    InfoScale = 0.4f,
                    InfoFont = GTA.UI.Font.Pricedown
                };

                // Tutorial text anchored at 20,20 with scale 0.35, wrapped at width 300. It starts
                // empty until Process assigns a message.
                tutorialText = new ScaledText(new PointF(20f, 20f), "", 0.35f)
                {
                    Outline = false,
                    WordWrap = 300f,
                    Color = Color.White,
                    Alignment = GTA.UI.Alignment.Left,
                    Font = GTA.UI.Font.ChaletLondon,
                    Shadow = false
                };

                // Placed from the text's line count and line height. The text is still empty here,
                // and Process recomputes position and size whenever a tutorial opens.
                tutorialtextBackground = new ScaledRectangle(new PointF(10f, (float)(14 * tutorialText.LineCount / 1.65)), new SizeF(280f, (tutorialText.LineHeight * tutorialText.LineCount) + 20f))
                {
                    // Alpha 120 out of 255 gives a semi-transparent black behind the text.
                    Color = Color.FromArgb(120, 0, 0, 0)
                };

                // Runs last so every field and item it writes into already exists.
                LoadSettings();

            }
            catch (Exception ex)
            {
                // Shows the stack trace and a few messages and does not rethrow, so the
                // constructor completes even when setup stops part-way.
                Notification.Show(ex.StackTrace.ToString(), false);
                Notification.Show("~y~Error Occurred, Please report this to DraviTra, the developer of the mod!", false);
                Notification.Show("Exception happened in UILogic. Critical error.", false);
                Notification.Show("UI Elements might / will be missing or broken.", false);
            }
        }

        /// <summary>
        /// Reads the settings file key by key, writing each value into its field and into the
        /// matching item. Keys the file lacks are skipped, so their defaults stay. Values pass
        /// through Boolean.Parse, Int32.Parse or HashWeapons, and the first one that throws ends
        /// loading at that key, with later keys unread and SettingsLoaded left false.
        /// </summary>
        internal void LoadSettings()
        {
            try
            {
                // Relative to the working directory: "scripts\" plus the name with spaces removed
                // plus "Settings.ini" gives scripts\EvolvedPoliceResponseSettings.ini, the same
                // path SaveSettings writes.
                IniFile inf = new IniFile("scripts\\" + ModName.ToString().Replace(" ", string.Empty) + "Settings.ini");

                // Key and Section are reused for every lookup. Section stays MainConfig until it
                // switches to OptionalConfig before RoadBlocks, matching the two headers
                // SaveSettings writes.
                var Key = "SysEnabled";
                var Section = "MainConfig";
                if (inf.KeyExists(Key, Section))
                {
                    // Each value is read and parsed twice, once for the field and once for the
                    // item. Boolean.Parse accepts True or False in any letter case, which covers
                    // what SaveSettings writes, and throws on other text.
                    SysEnabled = Boolean.Parse(inf.Read(Key, Section));
                    enablesys.Checked = Boolean.Parse(inf.Read(Key, Section));
                }

                Key = "SysEnabledDuringMissions";
                if (inf.KeyExists(Key, Section))
                {
                    SysEnabledDuringMissions = Boolean.Parse(inf.Read(Key, Section));
                    enablesysduringmissions.Checked = Boolean.Parse(inf.Read(Key, Section));
                }

                Key = "LicenseRecognition";
                if (inf.KeyExists(Key, Section))
                {
                    LicenseRecognition = Boolean.Parse(inf.Read(Key, Section));
                    enablelicenserecognition.Checked = Boolean.Parse(inf.Read(Key, Section));
                }

                Key = "PlayerRecognition";
                if (inf.KeyExists(Key, Section))
                {
                    PlayerRecognition = Boolean.Parse(inf.Read(Key, Section));
                    enableplayerdetection.Checked = Boolean.Parse(inf.Read(Key, Section));
                }

                Key = "PreciseRecognition";
                if (inf.KeyExists(Key, Section))
                {
                    PreciseRecognition = Boolean.Parse(inf.Read(Key, Section));
                    enablepreciserecognition.Checked = Boolean.Parse(inf.Read(Key, Section));
                }

                Key = "StolenVehicles";
                if (inf.KeyExists(Key, Section))
                {
                    StolenVehicles = Boolean.Parse(inf.Read(Key, Section));
                    enablestolenvehicles.Checked = Boolean.Parse(inf.Read(Key, Section));
                }

                Key = "LethalForce";
                if (inf.KeyExists(Key, Section))
                {
                    LethalForce = Boolean.Parse(inf.Read(Key, Section));
                    enablelethalforce.Checked = Boolean.Parse(inf.Read(Key, Section));
                }

                Key = "HUD";
                if (inf.KeyExists(Key, Section))
                {
                    HUD = Boolean.Parse(inf.Read(Key, Section));
                    enablehud.Checked = Boolean.Parse(inf.Read(Key, Section));
                }

                Key = "Tutorials";
                if (inf.KeyExists(Key, Section))
                {
                    Tutorials = Boolean.Parse(inf.Read(Key, Section));
                    enabletutorial.Checked = Boolean.Parse(inf.Read(Key, Section));
                }

                Key = "Notifications";
                if (inf.KeyExists(Key, Section))
                {
                    Notifications = Boolean.Parse(inf.Read(Key, Section));
                    enablenotifications.Checked = Boolean.Parse(inf.Read(Key, Section));
                }

                Key = "AutoSaveSettings";
                if (inf.KeyExists(Key, Section))
                {
                    AutoSaveSettings = Boolean.Parse(inf.Read(Key, Section));
                    autosavesettings.Checked = Boolean.Parse(inf.Read(Key, Section));
                }

                // The file holds the scaled value, so the slider gets it divided by 60: 300 shows
                // as 5.
                Key = "RecognitionMeter";
                if (inf.KeyExists(Key, Section))
                {
                    RecognitionMeter = Int32.Parse(inf.Read(Key, Section));
                    recognitionmeterslider.Value = Int32.Parse(inf.Read(Key, Section)) / 60;
                }

                // The key name differs from the field: EvasionTimeAddition fills
                // WantedValueAddition. The slider shows the value divided by 3600, so 10800 shows
                // as 3.
                Key = "EvasionTimeAddition";
                if (inf.KeyExists(Key, Section))
                {
                    WantedValueAddition = Int32.Parse(inf.Read(Key, Section));
                    wantedvalueaddition.Value = Int32.Parse(inf.Read(Key, Section)) / 3600;
                }

                // Distances are stored unscaled, so the field and the slider get the same number.
                Key = "RecognitionDistance1";
                if (inf.KeyExists(Key, Section))
                {
                    RecognitionDistance1 = Int32.Parse(inf.Read(Key, Section));
                    recognitiondistance1.Value = Int32.Parse(inf.Read(Key, Section));
                }

                Key = "RecognitionDistance2";
                if (inf.KeyExists(Key, Section))
                {
                    RecognitionDistance2 = Int32.Parse(inf.Read(Key, Section));
                    recognitiondistance2.Value = Int32.Parse(inf.Read(Key, Section));
                }

                Key = "RecognitionDistance3";
                if (inf.KeyExists(Key, Section))
                {
                    RecognitionDistance3 = Int32.Parse(inf.Read(Key, Section));
                    recognitiondistance3.Value = Int32.Parse(inf.Read(Key, Section));
                }

                // Every key from here down is read from OptionalConfig.
                Key = "RoadBlocks";
                Section = "OptionalConfig";
                if (inf.KeyExists(Key, Section))
                {
                    RoadBlocks = Boolean.Parse(inf.Read(Key, Section));
                    enableroadblocksys.Checked = Boolean.Parse(inf.Read(Key, Section));
                }

                Key = "RoadBlocksAI";
                if (inf.KeyExists(Key, Section))
                {
                    RoadBlocksAI = Boolean.Parse(inf.Read(Key, Section));
                    enableroadblockaisys.Checked = Boolean.Parse(inf.Read(Key, Section));
                }

                Key = "RoadBlockBlips";
                if (inf.KeyExists(Key, Section))
                {
                    RoadBlockBlips = Boolean.Parse(inf.Read(Key, Section));
                    enableroadblocksysblips.Checked = Boolean.Parse(inf.Read(Key, Section));
                }

                Key = "RoadBlockDebug";
                if (inf.KeyExists(Key, Section))
                {
                    RoadBlockDebug = Boolean.Parse(inf.Read(Key, Section));
                    enableroadblocksysdebug.Checked = Boolean.Parse(inf.Read(Key, Section));
                }

                Key = "MaxRoadBlocks";
                if (inf.KeyExists(Key, Section))
                {
                    MaxRoadBlocks = Int32.Parse(inf.Read(Key, Section));
                    maxroadblocks.Value = Int32.Parse(inf.Read(Key, Section));
                }

                // Divided by 60 for the slider, as with RecognitionMeter: 900 shows as 15.
                Key = "RoadBlockFrequency";
                if (inf.KeyExists(Key, Section))
                {
                    RoadBlockFrequency = Int32.Parse(inf.Read(Key, Section));
                    roadblockfrequency.Value = Int32.Parse(inf.Read(Key, Section)) / 60;
                }

                Key = "PolicePatrols";
                if (inf.KeyExists(Key, Section))
                {
                    PolicePatrols = Boolean.Parse(inf.Read(Key, Section));
                    enablepolicepatrols.Checked = Boolean.Parse(inf.Read(Key, Section));
                }

                Key = "PolicePatrolsAI";
                if (inf.KeyExists(Key, Section))
                {
                    PolicePatrolsAI = Boolean.Parse(inf.Read(Key, Section));
                    enablepolicepatrolsaisys.Checked = Boolean.Parse(inf.Read(Key, Section));
                }

                Key = "PolicePatrolsSiren";
                if (inf.KeyExists(Key, Section))
                {
                    PolicePatrolsSiren = Boolean.Parse(inf.Read(Key, Section));
                    enablepolicepatrolssirenotr.Checked = Boolean.Parse(inf.Read(Key, Section));
                }

                Key = "PolicePatrolsOOTR";
                if (inf.KeyExists(Key, Section))
                {
                    PolicePatrolsOOTR = Boolean.Parse(inf.Read(Key, Section));
                    enablepolicepatrolsonlyontherun.Checked = Boolean.Parse(inf.Read(Key, Section));
                }

                Key = "PolicePatrolsLocked";
                if (inf.KeyExists(Key, Section))
                {
                    PolicePatrolsLocked = Boolean.Parse(inf.Read(Key, Section));
                    enablepolicepatrolslocked.Checked = Boolean.Parse(inf.Read(Key, Section));
                }

                Key = "PolicePatrolsBlips";
                if (inf.KeyExists(Key, Section))
                {
                    PolicePatrolsBlips = Boolean.Parse(inf.Read(Key, Section));
                    enablepolicepatrolsblips.Checked = Boolean.Parse(inf.Read(Key, Section));
                }

                Key = "PolicePatrolsFrequency";
                if (inf.KeyExists(Key, Section))
                {
                    PolicePatrolsFrequency = Int32.Parse(inf.Read(Key, Section));
                    // Same scaling as roadblocks: 900 in the file shows as 15 on the slider.
                    policepatrolsfrequency.Value = Int32.Parse(inf.Read(Key, Section)) / 60;
                }

                Key = "MaxPolicePatrols";
                if (inf.KeyExists(Key, Section))
                {
                    MaxPolicePatrols = Int32.Parse(inf.Read(Key, Section));
                    policepatrolsmaxpolicecars.Value = Int32.Parse(inf.Read(Key, Section));
                }

                Key = "CCTV";
                if (inf.KeyExists(Key, Section))
                {
                    CCTV = Boolean.Parse(inf.Read(Key, Section));
                    enablecctvcams.Checked = Boolean.Parse(inf.Read(Key, Section));
                }

                // The key is CCTVIllegalActions and the field is CCTVSusActions; SaveSettings uses
                // the same key name.
                Key = "CCTVIllegalActions";
                if (inf.KeyExists(Key, Section))
                {
                    CCTVSusActions = Boolean.Parse(inf.Read(Key, Section));
                    enablecctvsusactions.Checked = Boolean.Parse(inf.Read(Key, Section));
                }

                Key = "CCTVBlips";
                if (inf.KeyExists(Key, Section))
                {
                    CCTVBlips = Boolean.Parse(inf.Read(Key, Section));
                    enablecctvblips.Checked = Boolean.Parse(inf.Read(Key, Section));
                }

                Key = "CCTVDetectionTime";
                if (inf.KeyExists(Key, Section))
                {
                    CCTVDetectionTime = Int32.Parse(inf.Read(Key, Section));
                    // 180 in the file shows as 3 on the slider.
                    cctvdetectiontime.Value = Int32.Parse(inf.Read(Key, Section)) / 60;
                }

                Key = "CCTVMaxDetectionRange";
                if (inf.KeyExists(Key, Section))
                {
                    CCTVMaxDetectionRange = Int32.Parse(inf.Read(Key, Section));
                    cctvmaxdetectionrange.Value = Int32.Parse(inf.Read(Key, Section));
                }

                Key = "RooftopSnipers";
                if (inf.KeyExists(Key, Section))
                {
                    RooftopSnipers = Boolean.Parse(inf.Read(Key, Section));
                    enablerooftopsnipers.Checked = Boolean.Parse(inf.Read(Key, Section));
                }

                Key = "RooftopSnipersBlips";
                if (inf.KeyExists(Key, Section))
                {
                    RooftopSnipersBlips = Boolean.Parse(inf.Read(Key, Section));
                    enablerooftopsnipersblips.Checked = Boolean.Parse(inf.Read(Key, Section));
                }

                Key = "RooftopSnipersMinWantedLevel";
                if (inf.KeyExists(Key, Section))
                {
                    RooftopSnipersMinWantedLevel = Int32.Parse(inf.Read(Key, Section));
                    rooftopsnipersminwantedlevel.Value = Int32.Parse(inf.Read(Key, Section));
                }

                Key = "RooftopSnipersMaxSpawnRange";
                if (inf.KeyExists(Key, Section))
                {
                    RooftopSnipersMaxSpawnRange = Int32.Parse(inf.Read(Key, Section));
                    rooftopsnipersmaxspawnrange.Value = Int32.Parse(inf.Read(Key, Section));
                }

                Key = "MartialLaw";
                if (inf.KeyExists(Key, Section))
                {
                    MartialLaw = Boolean.Parse(inf.Read(Key, Section));
                    enablemartiallaw.Checked = Boolean.Parse(inf.Read(Key, Section));
                }

                Key = "MartialLawMaxSoldiersWhenWanted";
                if (inf.KeyExists(Key, Section))
                {
                    MartialLawMaxSoldiersWhenWanted = Int32.Parse(inf.Read(Key, Section));
                    martiallawmaxsoldierswhenwanted.Value = Int32.Parse(inf.Read(Key, Section));
                }

                Key = "MartialLawMaxSoldiersWhenNotWanted";
                if (inf.KeyExists(Key, Section))
                {
                    MartialLawMaxSoldiersWhenNotWanted = Int32.Parse(inf.Read(Key, Section));
                    martiallawmaxsoldierswhennotwanted.Value = Int32.Parse(inf.Read(Key, Section));
                }

                // OverhauledWeapons only switches the feature; the weapon keys below are read
                // whether or not it is on.
                Key = "OverhauledWeapons";
                if (inf.KeyExists(Key, Section))
                {
                    OverhauledWeapons = Boolean.Parse(inf.Read(Key, Section));
                    enableoverhauledweapons.Checked = Boolean.Parse(inf.Read(Key, Section));
                }

                // Weapon keys hold the integer form of a WeaponHash. It is cast back to the enum
                // for the field and used to look up the display name to select in the list.
                Key = "OW1StarCopWeapon";
                if (inf.KeyExists(Key, Section))
                {
                    OW1StarCopWeapon = (WeaponHash)Int32.Parse(inf.Read(Key, Section));
                    // Indexing HashWeapons throws KeyNotFoundException for a hash it does not
                    // contain. That ends loading through the catch below, with the remaining
                    // weapon keys unread.
                    ow1starcopweapons.SelectedItem = HashWeapons[(WeaponHash)Int32.Parse(inf.Read(Key, Section))];
                }

                Key = "OW2StarCopWeapon";
                if (inf.KeyExists(Key, Section))
                {
                    OW2StarCopWeapon = (WeaponHash)Int32.Parse(inf.Read(Key, Section));
                    ow2starcopweapons.SelectedItem = HashWeapons[(WeaponHash)Int32.Parse(inf.Read(Key, Section))];
                }

                Key = "OW3StarCopWeapon";
                if (inf.KeyExists(Key, Section))
                {
                    OW3StarCopWeapon = (WeaponHash)Int32.Parse(inf.Read(Key, Section));
                    ow3starcopweapons.SelectedItem = HashWeapons[(WeaponHash)Int32.Parse(inf.Read(Key, Section))];
                }

                Key = "OW4StarCopWeapon";
                if (inf.KeyExists(Key, Section))
                {
                    OW4StarCopWeapon = (WeaponHash)Int32.Parse(inf.Read(Key, Section));
                    ow4starcopweapons.SelectedItem = HashWeapons[(WeaponHash)Int32.Parse(inf.Read(Key, Section))];
                }

                Key = "OW5StarCopWeapon";
                if (inf.KeyExists(Key, Section))
                {
                    OW5StarCopWeapon = (WeaponHash)Int32.Parse(inf.Read(Key, Section));
                    ow5starcopweapons.SelectedItem = HashWeapons[(WeaponHash)Int32.Parse(inf.Read(Key, Section))];
                }

                Key = "OW1StarSheriffWeapon";
                if (inf.KeyExists(Key, Section))
                {
                    OW1StarSheriffWeapon = (WeaponHash)Int32.Parse(inf.Read(Key, Section));
                    ow1starsheriffweapons.SelectedItem = HashWeapons[(WeaponHash)Int32.Parse(inf.Read(Key, Section))];
                }

                Key = "OW2StarSheriffWeapon";
                if (inf.KeyExists(Key, Section))
                {
                    OW2StarSheriffWeapon = (WeaponHash)Int32.Parse(inf.Read(Key, Section));
                    ow2starsheriffweapons.SelectedItem = HashWeapons[(WeaponHash)Int32.Parse(inf.Read(Key, Section))];
                }

                Key = "OW3StarSheriffWeapon";
                if (inf.KeyExists(Key, Section))
                {
                    OW3StarSheriffWeapon = (WeaponHash)Int32.Parse(inf.Read(Key, Section));
                    ow3starsheriffweapons.SelectedItem = HashWeapons[(WeaponHash)Int32.Parse(inf.Read(Key, Section))];
                }

                Key = "OW4StarSheriffWeapon";
                if (inf.KeyExists(Key, Section))
                {
                    OW4StarSheriffWeapon = (WeaponHash)Int32.Parse(inf.Read(Key, Section));
                    ow4starsheriffweapons.SelectedItem = HashWeapons[(WeaponHash)Int32.Parse(inf.Read(Key, Section))];
                }

                Key = "OW5StarSheriffWeapon";
                if (inf.KeyExists(Key, Section))
                {
                    OW5StarSheriffWeapon = (WeaponHash)Int32.Parse(inf.Read(Key, Section));
                    ow5starsheriffweapons.SelectedItem = HashWeapons[(WeaponHash)Int32.Parse(inf.Read(Key, Section))];
                }

                Key = "OW1StarNOOSEWeapon";
                if (inf.KeyExists(Key, Section))
                {
                    OW1StarNOOSEWeapon = (WeaponHash)Int32.Parse(inf.Read(Key, Section));
                    ow1starnooseweapons.SelectedItem = HashWeapons[(WeaponHash)Int32.Parse(inf.Read(Key, Section))];
                }

                Key = "OW2StarNOOSEWeapon";
                if (inf.KeyExists(Key, Section))
                {
                    OW2StarNOOSEWeapon = (WeaponHash)Int32.Parse(inf.Read(Key, Section));
                    ow2starnooseweapons.SelectedItem = HashWeapons[(WeaponHash)Int32.Parse(inf.Read(Key, Section))];
                }

                Key = "OW3StarNOOSEWeapon";
                if (inf.KeyExists(Key, Section))
                {
                    OW3StarNOOSEWeapon = (WeaponHash)Int32.Parse(inf.Read(Key, Section));
                    ow3starnooseweapons.SelectedItem = HashWeapons[(WeaponHash)Int32.Parse(inf.Read(Key, Section))];
                }

                Key = "OW4StarNOOSEWeapon";
                if (inf.KeyExists(Key, Section))
                {
                    OW4StarNOOSEWeapon = (WeaponHash)Int32.Parse(inf.Read(Key, Section));
                    ow4starnooseweapons.SelectedItem = HashWeapons[(WeaponHash)Int32.Parse(inf.Read(Key, Section))];
                }

                Key = "OW5StarNOOSEWeapon";
                if (inf.KeyExists(Key, Section))
                {
                    OW5StarNOOSEWeapon = (WeaponHash)Int32.Parse(inf.Read(Key, Section));
                    ow5starnooseweapons.SelectedItem = HashWeapons[(WeaponHash)Int32.Parse(inf.Read(Key, Section))];
                }

                Key = "OW1StarMilitaryWeapon";
                if (inf.KeyExists(Key, Section))
                {
                    OW1StarMilitaryWeapon = (WeaponHash)Int32.Parse(inf.Read(Key, Section));
                    ow1starmilitaryweapons.SelectedItem = HashWeapons[(WeaponHash)Int32.Parse(inf.Read(Key, Section))];
                }

                Key = "OW2StarMilitaryWeapon";
                if (inf.KeyExists(Key, Section))
                {
                    OW2StarMilitaryWeapon = (WeaponHash)Int32.Parse(inf.Read(Key, Section));
                    ow2starmilitaryweapons.SelectedItem = HashWeapons[(WeaponHash)Int32.Parse(inf.Read(Key, Section))];
                }

                Key = "OW3StarMilitaryWeapon";
                if (inf.KeyExists(Key, Section))
                {
                    OW3StarMilitaryWeapon = (WeaponHash)Int32.Parse(inf.Read(Key, Section));
                    ow3starmilitaryweapons.SelectedItem = HashWeapons[(WeaponHash)Int32.Parse(inf.Read(Key, Section))];
                }

                Key = "OW4StarMilitaryWeapon";
                if (inf.KeyExists(Key, Section))
                {
                    OW4StarMilitaryWeapon = (WeaponHash)Int32.Parse(inf.Read(Key, Section));
                    ow4starmilitaryweapons.SelectedItem = HashWeapons[(WeaponHash)Int32.Parse(inf.Read(Key, Section))];
                }

                Key = "OW5StarMilitaryWeapon";
                if (inf.KeyExists(Key, Section))
                {
                    OW5StarMilitaryWeapon = (WeaponHash)Int32.Parse(inf.Read(Key, Section));
                    ow5starmilitaryweapons.SelectedItem = HashWeapons[(WeaponHash)Int32.Parse(inf.Read(Key, Section))];
                }

                Key = "OW1StarOtherWeapon";
                if (inf.KeyExists(Key, Section))
                {
                    OW1StarOtherWeapon = (WeaponHash)Int32.Parse(inf.Read(Key, Section));
                    ow1starotherweapons.SelectedItem = HashWeapons[(WeaponHash)Int32.Parse(inf.Read(Key, Section))];
                }

                Key = "OW2StarOtherWeapon";
                if (inf.KeyExists(Key, Section))
                {
                    OW2StarOtherWeapon = (WeaponHash)Int32.Parse(inf.Read(Key, Section));
                    ow2starotherweapons.SelectedItem = HashWeapons[(WeaponHash)Int32.Parse(inf.Read(Key, Section))];
                }

                Key = "OW3StarOtherWeapon";
                if (inf.KeyExists(Key, Section))
                {
                    OW3StarOtherWeapon = (WeaponHash)Int32.Parse(inf.Read(Key, Section));
                    ow3starotherweapons.SelectedItem = HashWeapons[(WeaponHash)Int32.Parse(inf.Read(Key, Section))];
                }

                Key = "OW4StarOtherWeapon";
                if (inf.KeyExists(Key, Section))
                {
                    OW4StarOtherWeapon = (WeaponHash)Int32.Parse(inf.Read(Key, Section));
                    ow4starotherweapons.SelectedItem = HashWeapons[(WeaponHash)Int32.Parse(inf.Read(Key, Section))];
                }

                Key = "OW5StarOtherWeapon";
                if (inf.KeyExists(Key, Section))
                {
                    OW5StarOtherWeapon = (WeaponHash)Int32.Parse(inf.Read(Key, Section));
                    ow5starotherweapons.SelectedItem = HashWeapons[(WeaponHash)Int32.Parse(inf.Read(Key, Section))];
                }

            }
            catch (Exception ex)
            {
                // Fields and items set before the failure keep their loaded values, and the rest
                // keep their defaults. Returning here skips setting SettingsLoaded.
                Notification.Show(ex.StackTrace.ToString(), false);
                Notification.Show("~y~Error Occurred, Please report this to DraviTra, the developer of the mod!", false);
                Notification.Show("Exception happened in UILogic Loading, using default settings.", false);
                return;
            }

            // Reached only when every key present parsed; this enables auto-save in both change
            // handlers.
            SettingsLoaded = true;
        }

        /// <summary>
        /// Rewrites the whole settings file from the fields, not from the menu items, so it saves
        /// whatever the change handlers last copied. Its signature lets it be the Save Settings
        /// item's Activated handler and also be called directly by UIChanged and UIItemChanged.
        /// </summary>
        internal void SaveSettings(object sender, EventArgs e)
        {
            try
            {
                // append is false, so the file is truncated and rewritten on every save, and any
                // keys or comments added to it by hand are dropped.
                var outputFile = new StreamWriter("scripts\\" + ModName.ToString().Replace(" ", string.Empty) + "Settings.ini", false);

                var Key = "SysEnabled";
                // Lines starting with ';' are comments for anyone editing the file by hand. Keys
                // must stay under the same headers LoadSettings reads them from.
                outputFile.WriteLine("[MainConfig]");
                outputFile.WriteLine("; If the system is Enabled");
                // bool.ToString gives True or False, which Boolean.Parse reads back.
                outputFile.WriteLine(Key + "=" + SysEnabled.ToString());

                Key = "SysEnabledDuringMissions";
                outputFile.WriteLine("; If the system is Enabled during missions");
                outputFile.WriteLine(Key + "=" + SysEnabledDuringMissions.ToString());

                Key = "LicenseRecognition";
                outputFile.WriteLine("; If Vehicle Recognition is Enabled");
                outputFile.WriteLine(Key + "=" + LicenseRecognition.ToString());

                Key = "PlayerRecognition";
                outputFile.WriteLine("; If Player / Ped Recognition is Enabled");
                outputFile.WriteLine(Key + "=" + PlayerRecognition.ToString());

                Key = "PreciseRecognition";
                outputFile.WriteLine("; If Precise Recognition is Enabled (Cannot recognize through walls)");
                outputFile.WriteLine(Key + "=" + PreciseRecognition.ToString());

                Key = "StolenVehicles";
                outputFile.WriteLine("; If Stolen Vehicles System is Enabled");
                outputFile.WriteLine(Key + "=" + StolenVehicles.ToString());

                Key = "LethalForce";
                outputFile.WriteLine("; If Lethal Force System is Enabled");
                outputFile.WriteLine(Key + "=" + LethalForce.ToString());

                Key = "HUD";
                outputFile.WriteLine("; If HUD is Enabled");
                outputFile.WriteLine(Key + "=" + HUD.ToString());

                Key = "Tutorials";
                outputFile.WriteLine("; If Tutorials are Enabled");
                outputFile.WriteLine(Key + "=" + Tutorials.ToString());

                Key = "Notifications";
                outputFile.WriteLine("; If Notifications are Enabled");
                outputFile.WriteLine(Key + "=" + Notifications.ToString());

                Key = "AutoSaveSettings";
                outputFile.WriteLine("; If Settings are automatically Saved");
                outputFile.WriteLine(Key + "=" + AutoSaveSettings.ToString());

                // Written in its scaled form, 300 for the default, rather than the slider's
                // seconds.
                Key = "RecognitionMeter";
                outputFile.WriteLine("; Time it takes for police to recognize you (Seconds * 60)");
                outputFile.WriteLine(Key + "=" + RecognitionMeter.ToString());

                // Written under EvasionTimeAddition, the key name LoadSettings looks for.
                Key = "EvasionTimeAddition";
                outputFile.WriteLine("; How much evasion time is added / WL (Seconds * 60)");
                outputFile.WriteLine(Key + "=" + WantedValueAddition.ToString());

                Key = "RecognitionDistance1";
                outputFile.WriteLine("; Distance to recognize player / vehicle when NOT Wanted");
                outputFile.WriteLine(Key + "=" + RecognitionDistance1.ToString());

                Key = "RecognitionDistance2";
                outputFile.WriteLine("; Distance to recognize player / vehicle when Wanted");
                outputFile.WriteLine(Key + "=" + RecognitionDistance2.ToString());

                Key = "RecognitionDistance3";
                outputFile.WriteLine("; Distance to recognize stolen vehicle when NOT Wanted");
                outputFile.WriteLine(Key + "=" + RecognitionDistance3.ToString());

                // Second section header; every key below belongs to OptionalConfig.
                Key = "RoadBlocks";
                outputFile.WriteLine("[OptionalConfig]");
                outputFile.WriteLine("; If Road Blocks System is Enabled");
                outputFile.WriteLine(Key + "=" + RoadBlocks.ToString());

                Key = "RoadBlocksAI";
                outputFile.WriteLine("; If Road Blocks AI System is Enabled");
                outputFile.WriteLine(Key + "=" + RoadBlocksAI.ToString());

                Key = "RoadBlockBlips";
                outputFile.WriteLine("; If Road Block Blips are Enabled");
                outputFile.WriteLine(Key + "=" + RoadBlockBlips.ToString());

                Key = "RoadBlockDebug";
                outputFile.WriteLine("; If Road Block Debug is Enabled");
                outputFile.WriteLine(Key + "=" + RoadBlockDebug.ToString());

                Key = "MaxRoadBlocks";
                outputFile.WriteLine("; Max Road Blocks -> Only works when AI System is Disabled");
                outputFile.WriteLine(Key + "=" + MaxRoadBlocks.ToString());

                // Frequencies are written scaled by 60, as the fields hold them.
                Key = "RoadBlockFrequency";
                outputFile.WriteLine("; How long it takes for a road block to spawn (Seconds * 60) -> Only works when AI System is Disabled");
                outputFile.WriteLine(Key + "=" + RoadBlockFrequency.ToString());

                Key = "PolicePatrols";
                outputFile.WriteLine("; If Police Patrols System is Enabled");
                outputFile.WriteLine(Key + "=" + PolicePatrols.ToString());

                Key = "PolicePatrolsAI";
                outputFile.WriteLine("; If Police Patrols AI System is Enabled");
                outputFile.WriteLine(Key + "=" + PolicePatrolsAI.ToString());

                Key = "PolicePatrolsSiren";
                outputFile.WriteLine("; If Police Patrols Siren when 'On The Run' is Enabled");
                outputFile.WriteLine(Key + "=" + PolicePatrolsSiren.ToString());

                Key = "PolicePatrolsOOTR";
                outputFile.WriteLine("; If Police Patrols are only present when 'On The Run'");
                outputFile.WriteLine(Key + "=" + PolicePatrolsOOTR.ToString());

                Key = "PolicePatrolsLocked";
                outputFile.WriteLine("; If Police Patrols Vehicles are Locked");
                outputFile.WriteLine(Key + "=" + PolicePatrolsLocked.ToString());

                Key = "PolicePatrolsBlips";
                outputFile.WriteLine("; If Police Patrol Blips are Enabled");
                outputFile.WriteLine(Key + "=" + PolicePatrolsBlips.ToString());

                Key = "PolicePatrolsFrequency";
                outputFile.WriteLine("; How long it takes for a police patrol to spawn (Seconds * 60) -> Only works when AI System is Disabled");
                outputFile.WriteLine(Key + "=" + PolicePatrolsFrequency.ToString());

                Key = "MaxPolicePatrols";
                outputFile.WriteLine("; Max Police Patrols -> Only works when AI System is Disabled");
                outputFile.WriteLine(Key + "=" + MaxPolicePatrols.ToString());

                Key = "CCTV";
                outputFile.WriteLine("; If CCTV System is Enabled");
                outputFile.WriteLine(Key + "=" + CCTV.ToString());

                Key = "CCTVIllegalActions";
                outputFile.WriteLine("; If CCTV Detects Illegal Actions (Fighting, Shooting, etc...)");
                outputFile.WriteLine(Key + "=" + CCTVSusActions.ToString());

                Key = "CCTVBlips";
                outputFile.WriteLine("; If CCTV Blips are Enabled");
                outputFile.WriteLine(Key + "=" + CCTVBlips.ToString());

                Key = "CCTVDetectionTime";
                outputFile.WriteLine("; How long it takes for a CCTV Camera to recognize you (Doesn't include illegal actions) (Seconds * 60)");
                outputFile.WriteLine(Key + "=" + CCTVDetectionTime.ToString());

                Key = "CCTVMaxDetectionRange";
                outputFile.WriteLine("; Max distance a CCTV can see you");
                outputFile.WriteLine(Key + "=" + CCTVMaxDetectionRange.ToString());

                Key = "RooftopSnipers";
                outputFile.WriteLine("; If Rooftop Snipers System is Enabled");
                outputFile.WriteLine(Key + "=" + RooftopSnipers.ToString());

                Key = "RooftopSnipersBlips";
                outputFile.WriteLine("; If Rooftop Snipers Blips are Enabled");
                outputFile.WriteLine(Key + "=" + RooftopSnipersBlips.ToString());

                Key = "RooftopSnipersMinWantedLevel";
                outputFile.WriteLine("; Minimum Wanted Level for Snipers to show up");
                outputFile.WriteLine(Key + "=" + RooftopSnipersMinWantedLevel.ToString());

                Key = "RooftopSnipersMaxSpawnRange";
                outputFile.WriteLine("; Maximum Spawn Range for Snipers");
                outputFile.WriteLine(Key + "=" + RooftopSnipersMaxSpawnRange.ToString());

                Key = "MartialLaw";
                outputFile.WriteLine("; If Martial Law is Enalbed");
                outputFile.WriteLine(Key + "=" + MartialLaw.ToString());

                Key = "MartialLawMaxSoldiersWhenWanted";
                outputFile.WriteLine("; Maximum Soldiers Present when you are wanted when MartialLaw is Enabled");
                outputFile.WriteLine(Key + "=" + MartialLawMaxSoldiersWhenWanted.ToString());

                Key = "MartialLawMaxSoldiersWhenNotWanted";
                outputFile.WriteLine("; Maximum Soldiers Present when you are not wanted when MartialLaw is Enabled");
                outputFile.WriteLine(Key + "=" + MartialLawMaxSoldiersWhenNotWanted.ToString());

                Key = "OverhauledWeapons";
                outputFile.WriteLine("; If Overhauled Weapons is Enabled");
                outputFile.WriteLine(Key + "=" + OverhauledWeapons.ToString());

                // Weapons are written as the enum's integer value so LoadSettings can parse them
                // with Int32.Parse and cast them back.
                Key = "OW1StarCopWeapon";
                outputFile.WriteLine("; Weapon For 1 Star Wanted Cop");
                outputFile.WriteLine(Key + "=" + ((int)OW1StarCopWeapon).ToString());

                Key = "OW2StarCopWeapon";
                outputFile.WriteLine("; Weapon For 2 Star Wanted Cop");
                outputFile.WriteLine(Key + "=" + ((int)OW2StarCopWeapon).ToString());

                Key = "OW3StarCopWeapon";
                outputFile.WriteLine("; Weapon For 3 Star Wanted Cop");
                outputFile.WriteLine(Key + "=" + ((int)OW3StarCopWeapon).ToString());

                Key = "OW4StarCopWeapon";
                outputFile.WriteLine("; Weapon For 4 Star Wanted Cop");
                outputFile.WriteLine(Key + "=" + ((int)OW4StarCopWeapon).ToString());

                Key = "OW5StarCopWeapon";
                outputFile.WriteLine("; Weapon For 5 Star Wanted Cop");
                outputFile.WriteLine(Key + "=" + ((int)OW5StarCopWeapon).ToString());

                Key = "OW1StarSheriffWeapon";
                outputFile.WriteLine("; Weapon For 1 Star Wanted Sheriff");
                outputFile.WriteLine(Key + "=" + ((int)OW1StarSheriffWeapon).ToString());

                Key = "OW2StarSheriffWeapon";
                outputFile.WriteLine("; Weapon For 2 Star Wanted Sheriff");
                outputFile.WriteLine(Key + "=" + ((int)OW2StarSheriffWeapon).ToString());

                Key = "OW3StarSheriffWeapon";
                outputFile.WriteLine("; Weapon For 3 Star Wanted Sheriff");
                outputFile.WriteLine(Key + "=" + ((int)OW3StarSheriffWeapon).ToString());

                Key = "OW4StarSheriffWeapon";
                outputFile.WriteLine("; Weapon For 4 Star Wanted Sheriff");
                outputFile.WriteLine(Key + "=" + ((int)OW4StarSheriffWeapon).ToString());

                Key = "OW5StarSheriffWeapon";
                outputFile.WriteLine("; Weapon For 5 Star Wanted Sheriff");
                outputFile.WriteLine(Key + "=" + ((int)OW5StarSheriffWeapon).ToString());

                Key = "OW1StarNOOSEWeapon";
                outputFile.WriteLine("; Weapon For 1 Star Wanted NOOSE");
                outputFile.WriteLine(Key + "=" + ((int)OW1StarNOOSEWeapon).ToString());

                Key = "OW2StarNOOSEWeapon";
                outputFile.WriteLine("; Weapon For 2 Star Wanted NOOSE");
                outputFile.WriteLine(Key + "=" + ((int)OW2StarNOOSEWeapon).ToString());

                Key = "OW3StarNOOSEWeapon";
                outputFile.WriteLine("; Weapon For 3 Star Wanted NOOSE");
                outputFile.WriteLine(Key + "=" + ((int)OW3StarNOOSEWeapon).ToString());

                Key = "OW4StarNOOSEWeapon";
                outputFile.WriteLine("; Weapon For 4 Star Wanted NOOSE");
                outputFile.WriteLine(Key + "=" + ((int)OW4StarNOOSEWeapon).ToString());

                Key = "OW5StarNOOSEWeapon";
                outputFile.WriteLine("; Weapon For 5 Star Wanted NOOSE");
                outputFile.WriteLine(Key + "=" + ((int)OW5StarNOOSEWeapon).ToString());

                Key = "OW1StarMilitaryWeapon";
                outputFile.WriteLine("; Weapon For 1 Star Wanted Military");
                outputFile.WriteLine(Key + "=" + ((int)OW1StarMilitaryWeapon).ToString());

                Key = "OW2StarMilitaryWeapon";
                outputFile.WriteLine("; Weapon For 2 Star Wanted Military");
                outputFile.WriteLine(Key + "=" + ((int)OW2StarMilitaryWeapon).ToString());

                Key = "OW3StarMilitaryWeapon";
                outputFile.WriteLine("; Weapon For 3 Star Wanted Military");
                outputFile.WriteLine(Key + "=" + ((int)OW3StarMilitaryWeapon).ToString());

                Key = "OW4StarMilitaryWeapon";
                outputFile.WriteLine("; Weapon For 4 Star Wanted Military");
                outputFile.WriteLine(Key + "=" + ((int)OW4StarMilitaryWeapon).ToString());

                Key = "OW5StarMilitaryWeapon";
                outputFile.WriteLine("; Weapon For 5 Star Wanted Military");
                outputFile.WriteLine(Key + "=" + ((int)OW5StarMilitaryWeapon).ToString());

                Key = "OW1StarOtherWeapon";
                outputFile.WriteLine("; Weapon For 1 Star Wanted Other Police");
                outputFile.WriteLine(Key + "=" + ((int)OW1StarOtherWeapon).ToString());

                Key = "OW2StarOtherWeapon";
                outputFile.WriteLine("; Weapon For 2 Star Wanted Other Police");
                outputFile.WriteLine(Key + "=" + ((int)OW2StarOtherWeapon).ToString());

                Key = "OW3StarOtherWeapon";
                outputFile.WriteLine("; Weapon For 3 Star Wanted Other Police");
                outputFile.WriteLine(Key + "=" + ((int)OW3StarOtherWeapon).ToString());

                Key = "OW4StarOtherWeapon";
                outputFile.WriteLine("; Weapon For 4 Star Wanted Other Police");
                outputFile.WriteLine(Key + "=" + ((int)OW4StarOtherWeapon).ToString());

                Key = "OW5StarOtherWeapon";
                outputFile.WriteLine("; Weapon For 5 Star Wanted Other Police");
                outputFile.WriteLine(Key + "=" + ((int)OW5StarOtherWeapon).ToString());

                // Close flushes the buffered lines to disk; until then the truncated file may be
                // empty or partial.
                outputFile.Close();

            }
            catch (Exception ex)
            {
                // Reports the failure without retrying. Once the writer has opened the file, it
                // has already been truncated.
                Notification.Show(ex.StackTrace.ToString(), false);
                Notification.Show("~y~Error Occurred, Please report this to DraviTra, the developer of the mod!", false);
                Notification.Show("Exception happened in UILogic Saving, not saving.", false);
            }
        }

        /// <summary>
        /// Handler for repeated calls: it processes the menus and timer bars, counts down the
        /// tutorial popup and syncs the four HUD bars with the status flags and settings. Bars are
        /// only added when missing and removed when present, so repeated calls with unchanged flags
        /// leave the collection as it is.
        /// </summary>
        internal void Process(object sender, EventArgs e)
        {
            try
            {
                // Menus and bars are drawn through these calls, so they appear only on calls that
                // reach this point.
                pool.Process();
                timerbars.Process();

                // The popup lasts 500 calls: Count rises by one per call while it is open, and the
                // popup closes at 500. At one call per frame and 60 frames per second, that is a
                // little over 8 seconds.
                if (TutorialPopupOpen == true)
                {
                    tutorialText.Draw();
                    tutorialtextBackground.Draw();

                    Count++;
                    if (Count >= 500)
                    {
                        TutorialPopupOpen = false;
                    }
                }

                // Bars are shown only when both HUD and the mod are enabled; otherwise the final
                // else removes all four.
                if (HUD == true && SysEnabled == true)
                {
                    // Game.IsMissionActive blocks the bars during a mission unless
                    // SysEnabledDuringMissions allows them.
                    if (Game.IsMissionActive == false || SysEnabledDuringMissions == true)
                    {
                        // The bar needs both the status flag and the LethalForce setting.
                        if (IsLethalForceAuthorized == true && LethalForce == true)
                        {
                            // On the first occurrence with Tutorials on, opens the popup with a
                            // new message and restarts Count; any popup already showing is
                            // replaced.
                            if (HasBeenLethalAuthorizedBe4 == false && Tutorials == true)
                            {
                                HasBeenLethalAuthorizedBe4 = true;
                                TutorialPopupOpen = true;
                                Count = 0;

                                tutorialText.Text = "~r~Lethal Force ~w~has been ~y~Authorized~w~! This means officers now have permission to shoot you on sight.";
                                // Background follows the text's line count. For 3 lines the top
                                // edge is 14*3/1.65-18, about 7.5, and the height is three line
                                // heights plus 30, at a fixed width of 300.
                                tutorialtextBackground.Position = new PointF(10f, (float)(14 * tutorialText.LineCount / 1.65) - 18f);
                                tutorialtextBackground.Size = new SizeF(300f, (tutorialText.LineHeight * tutorialText.LineCount) + 30f);
                            }
                            else
                            {
                                // With Tutorials off the marker is still set, so turning Tutorials
                                // on later does not show this tutorial.
                                HasBeenLethalAuthorizedBe4 = true;
                            }

                            // Appended after any bars already shown, which keeps lethal force
                            // last.
                            if (timerbars.Contains(lethalforceauthorized) == false)
                            {
                                timerbars.Add(lethalforceauthorized);
                            }
                        }
                        else
                        {
                            // Removed as soon as either the flag or the LethalForce setting is
                            // false.
                            if (timerbars.Contains(lethalforceauthorized) == true)
                            {
                                timerbars.Remove(lethalforceauthorized);
                            }
                        }

                        // Same pattern for player recognition: one-time tutorial, then the bar.
                        if (IsPlayerRecognized == true && PlayerRecognition == true)
                        {
                            if (HasBeenPedRecognizedBe4 == false && Tutorials == true)
                            {
                                HasBeenPedRecognizedBe4 = true;
                                TutorialPopupOpen = true;
                                Count = 0;

                                tutorialText.Text = "~r~You ~w~have been ~y~recognized during a chase~w~! This means police will now actively look for you!";
                                tutorialtextBackground.Position = new PointF(10f, (float)(14 * tutorialText.LineCount / 1.65) - 18f);
                                tutorialtextBackground.Size = new SizeF(300f, (tutorialText.LineHeight * tutorialText.LineCount) + 30f);
                            }
                            else
                            {
                                HasBeenPedRecognizedBe4 = true;
                            }

                            // Inserts the player bar ahead of the vehicle recognized and lethal
                            // force bars by removing them and adding them back after it. For
                            // example, [car, lethal] becomes [player, car, lethal]. A
                            // stolen-vehicle bar already shown is not moved and stays ahead of the
                            // player bar.
                            if (timerbars.Contains(playerrecognized) == false)
                            {
                                if (timerbars.Contains(lethalforceauthorized) == true)
                                {
                                    if (timerbars.Contains(carrecognized) == true)
                                    {
                                        timerbars.Remove(lethalforceauthorized);
                                        timerbars.Remove(carrecognized);

                                        timerbars.Add(playerrecognized);
                                        timerbars.Add(carrecognized);
                                        timerbars.Add(lethalforceauthorized);
                                    }
                                    else
                                    {
                                        timerbars.Remove(lethalforceauthorized);

                                        timerbars.Add(playerrecognized);
                                        timerbars.Add(lethalforceauthorized);
                                    }
                                }
                                else
                                {
                                    if (timerbars.Contains(carrecognized) == true)
                                    {
                                        timerbars.Remove(carrecognized);

                                        timerbars.Add(playerrecognized);
                                        timerbars.Add(carrecognized);
                                    }
                                    else
                                    {
                                        timerbars.Add(playerrecognized);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Removed as soon as the flag or PlayerRecognition is false.
                            if (timerbars.Contains(playerrecognized) == true)
                            {
                                timerbars.Remove(playerrecognized);
                            }
                        }

                        // A recognized vehicle takes priority over a stolen one; IsStolenCar is
                        // checked only when this condition is false.
                        if (IsLicenseRecognized == true && LicenseRecognition == true)
                        {
                            if (HasLicenseBeenRecognizedBe4 == false && Tutorials == true)
                            {
                                HasLicenseBeenRecognizedBe4 = true;
                                TutorialPopupOpen = true;
                                Count = 0;

                                tutorialText.Text = "~r~Your vehicle ~w~has been ~y~recognized during a chase~w~! This means police will now actively look for your vehicle!";
                                tutorialtextBackground.Position = new PointF(10f, (float)(14 * tutorialText.LineCount / 1.65) - 18f);
                                tutorialtextBackground.Size = new SizeF(300f, (tutorialText.LineHeight * tutorialText.LineCount) + 30f);
                            }
                            else
                            {
                                HasLicenseBeenRecognizedBe4 = true;
                            }

                            // A recognized vehicle replaces the stolen-vehicle bar.
                            if (timerbars.Contains(carstolen) == true)
                            {
                                timerbars.Remove(carstolen);
                            }

                            // The label is chosen once, when the bar is added, from the vehicle
                            // the player is in at that moment, and keeps that wording until the
                            // bar is removed. The chain reads
                            // Game.Player.Character.CurrentVehicle, so it expects the player to be
                            // in a vehicle when this flag is set; an exception here is caught at
                            // the bottom.
                            if (timerbars.Contains(carrecognized) == false)
                            {
                                // Vehicle types are checked in this order and the first match
                                // wins; anything unmatched gets the generic wording.
                                if (Game.Player.Character.CurrentVehicle.IsPlane)
                                {
                                    carrecognized.Info = "Current Plane Recognized";
                                }
                                else if (Game.Player.Character.CurrentVehicle.IsHelicopter)
                                {
                                    carrecognized.Info = "Current Heli Recognized";
                                }
                                else if (Game.Player.Character.CurrentVehicle.IsSubmarine)
                                {
                                    carrecognized.Info = "Current Submarine Recognized";
                                }
                                else if (Game.Player.Character.CurrentVehicle.IsMotorcycle)
                                {
                                    carrecognized.Info = "Current Motorcycle Recognized";
                                }
                                else if (Game.Player.Character.CurrentVehicle.IsBike)
                                {
                                    carrecognized.Info = "Current Bike Recognized";
                                }
                                else if (Game.Player.Character.CurrentVehicle.IsRegularQuadBike)
                                {
                                    carrecognized.Info = "Current Quad Bike Recognized";
                                }
                                else if (Game.Player.Character.CurrentVehicle.IsRegularAutomobile)
                                {
                                    carrecognized.Info = "Current Car Recognized";
                                }
                                else
                                {
                                    carrecognized.Info = "Current Vehicle Recognized";
                                }

                                // When the lethal force bar is shown, it is taken out and added
                                // back after the vehicle bar so it stays last. Otherwise the
                                // vehicle bar is appended after whatever is shown, such as the
                                // player bar.
                                if (timerbars.Contains(lethalforceauthorized) == true && timerbars.Contains(playerrecognized) == false)
                                {
                                    timerbars.Remove(lethalforceauthorized);
                                    timerbars.Add(carrecognized);
                                    timerbars.Add(lethalforceauthorized);
                                }
                                else if (timerbars.Contains(lethalforceauthorized) == true && timerbars.Contains(playerrecognized) == true)
                                {
                                    timerbars.Remove(lethalforceauthorized);
                                    timerbars.Add(carrecognized);
                                    timerbars.Add(lethalforceauthorized);
                                }
                                else
                                {
                                    timerbars.Add(carrecognized);
                                }

                            }
                        }
                        else if (IsStolenCar)
                        {
                            // Reached only when the vehicle is not recognized. Builds the stolen
                            // label the same way and places the bar just ahead of lethal force.
                            if (timerbars.Contains(carstolen) == false)
                            {
                                if (Game.Player.Character.CurrentVehicle.IsPlane)
                                {
                                    carstolen.Info = "Current Plane Stolen";
                                }
                                else if (Game.Player.Character.CurrentVehicle.IsHelicopter)
                                {
                                    carstolen.Info = "Current Heli Stolen";
                                }
                                else if (Game.Player.Character.CurrentVehicle.IsSubmarine)
                                {
                                    carstolen.Info = "Current Submarine Stolen";
                                }
                                else if (Game.Player.Character.CurrentVehicle.IsMotorcycle)
                                {
                                    carstolen.Info = "Current Motorcycle Stolen";
                                }
                                else if (Game.Player.Character.CurrentVehicle.IsBike)
                                {
                                    carstolen.Info = "Current Bike Stolen";
                                }
                                else if (Game.Player.Character.CurrentVehicle.IsRegularQuadBike)
                                {
                                    carstolen.Info = "Current Quad Bike Stolen";
                                }
                                else if (Game.Player.Character.CurrentVehicle.IsRegularAutomobile)
                                {
                                    carstolen.Info = "Current Car Stolen";
                                }
                                else
                                {
                                    carstolen.Info = "Current Vehicle Stolen";
                                }

                                // Keeps lethal force last by re-adding it after the stolen-vehicle
                                // bar.
                                if (timerbars.Contains(lethalforceauthorized) == true)
                                {
                                    timerbars.Remove(lethalforceauthorized);
                                    timerbars.Add(carstolen);
                                    timerbars.Add(lethalforceauthorized);
                                }
                                else
                                {
                                    timerbars.Add(carstolen);
                                }

                            }
                        }
                        else
                        {
                            // Neither vehicle state applies, so both vehicle bars are cleared; the
                            // player and lethal force bars are left to their own checks above.
                            if (timerbars.Contains(carstolen) == true)
                            {
                                timerbars.Remove(carstolen);
                            }

                            if (timerbars.Contains(carrecognized) == true)
                            {
                                timerbars.Remove(carrecognized);
                            }
                        }
                    }
                    else
                    {
                        // During a mission without permission every bar is removed, but the status
                        // flags and tutorial markers are untouched. If the flags are still set,
                        // the bars return on the first call after the mission ends.
                        if (timerbars.Contains(carrecognized) == true)
                        {
                            timerbars.Remove(carrecognized);
                        }

                        if (timerbars.Contains(playerrecognized) == true)
                        {
                            timerbars.Remove(playerrecognized);
                        }

                        if (timerbars.Contains(lethalforceauthorized) == true)
                        {
                            timerbars.Remove(lethalforceauthorized);
                        }

                        if (timerbars.Contains(carstolen) == true)
                        {
                            timerbars.Remove(carstolen);
                        }
                    }
                }
                else
                {
                    // The same clean-up when HUD or the mod is off.
                    if (timerbars.Contains(carrecognized) == true)
                    {
                        timerbars.Remove(carrecognized);
                    }

                    if (timerbars.Contains(playerrecognized) == true)
                    {
                        timerbars.Remove(playerrecognized);
                    }

                    if (timerbars.Contains(lethalforceauthorized) == true)
                    {
                        timerbars.Remove(lethalforceauthorized);
                    }

                    if (timerbars.Contains(carstolen) == true)
                    {
                        timerbars.Remove(carstolen);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reported as notifications and not rethrown. Because this runs on every call, a
                // failure that repeats shows these notifications on every call.
                Notification.Show(ex.StackTrace.ToString(), false);
                Notification.Show("~y~Error Occurred, Please report this to DraviTra, the developer of the mod!", false);
            }
        }

        /// <summary>
        /// F9 is the only key handled; other keys are ignored.
        /// </summary>
        internal void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F9)
            {
                // Flips the root menu. When the root is hidden because a submenu has replaced it,
                // F9 shows the root again and the lines below close the open submenu.
                menu.Visible = !menu.Visible;

                // Every submenu is forced closed, so the menu reopens at the root and no submenu
                // stays on screen once the root closes. A new submenu must be added to this list
                // too.
                submenu1.Visible = false;
                submenu2.Visible = false;
                submenu3.Visible = false;
                submenu4.Visible = false;
                submenu5.Visible = false;
                submenu6.Visible = false;
                submenu7.Visible = false;
                submenu8.Visible = false;
                submenu9.Visible = false;
                submenu10.Visible = false;
                submenu11.Visible = false;
                submenu11_1.Visible = false;
                submenu11_2.Visible = false;
                submenu11_3.Visible = false;
                submenu11_4.Visible = false;
                submenu11_5.Visible = false;
                submenu12.Visible = false;
                submenu13.Visible = false;
                submenu14.Visible = false;
            }
        }

        /// <summary>
        /// Shared handler for all 25 weapon lists. It ignores which list changed, recomputes every
        /// weapon field from the current selections, then auto-saves on the same conditions as
        /// UIChanged.
        /// </summary>
        private void UIItemChanged(object sender, ItemChangedEventArgs<string> e)
        {
            // Reverse lookup by display name: FirstOrDefault returns the pair whose value matches;
            // with no match it returns the default pair, whose Key is default(WeaponHash). For
            // example, selecting "SMG" gives WeaponHash.SMG.
            OW1StarCopWeapon = HashWeapons.FirstOrDefault(x => x.Value == ow1starcopweapons.SelectedItem).Key;
            OW2StarCopWeapon = HashWeapons.FirstOrDefault(x => x.Value == ow2starcopweapons.SelectedItem).Key;
            OW3StarCopWeapon = HashWeapons.FirstOrDefault(x => x.Value == ow3starcopweapons.SelectedItem).Key;
            OW4StarCopWeapon = HashWeapons.FirstOrDefault(x => x.Value == ow4starcopweapons.SelectedItem).Key;
            OW5StarCopWeapon = HashWeapons.FirstOrDefault(x => x.Value == ow5starcopweapons.SelectedItem).Key;

            OW1StarSheriffWeapon = HashWeapons.FirstOrDefault(x => x.Value == ow1starsheriffweapons.SelectedItem).Key;
            OW2StarSheriffWeapon = HashWeapons.FirstOrDefault(x => x.Value == ow2starsheriffweapons.SelectedItem).Key;
            OW3StarSheriffWeapon = HashWeapons.FirstOrDefault(x => x.Value == ow3starsheriffweapons.SelectedItem).Key;
            OW4StarSheriffWeapon = HashWeapons.FirstOrDefault(x => x.Value == ow4starsheriffweapons.SelectedItem).Key;
            OW5StarSheriffWeapon = HashWeapons.FirstOrDefault(x => x.Value == ow5starsheriffweapons.SelectedItem).Key;

            OW1StarNOOSEWeapon = HashWeapons.FirstOrDefault(x => x.Value == ow1starnooseweapons.SelectedItem).Key;
            OW2StarNOOSEWeapon = HashWeapons.FirstOrDefault(x => x.Value == ow2starnooseweapons.SelectedItem).Key;
            OW3StarNOOSEWeapon = HashWeapons.FirstOrDefault(x => x.Value == ow3starnooseweapons.SelectedItem).Key;
            OW4StarNOOSEWeapon = HashWeapons.FirstOrDefault(x => x.Value == ow4starnooseweapons.SelectedItem).Key;
            OW5StarNOOSEWeapon = HashWeapons.FirstOrDefault(x => x.Value == ow5starnooseweapons.SelectedItem).Key;

            OW1StarMilitaryWeapon = HashWeapons.FirstOrDefault(x => x.Value == ow1starmilitaryweapons.SelectedItem).Key;
            OW2StarMilitaryWeapon = HashWeapons.FirstOrDefault(x => x.Value == ow2starmilitaryweapons.SelectedItem).Key;
            OW3StarMilitaryWeapon = HashWeapons.FirstOrDefault(x => x.Value == ow3starmilitaryweapons.SelectedItem).Key;
            OW4StarMilitaryWeapon = HashWeapons.FirstOrDefault(x => x.Value == ow4starmilitaryweapons.SelectedItem).Key;
            OW5StarMilitaryWeapon = HashWeapons.FirstOrDefault(x => x.Value == ow5starmilitaryweapons.SelectedItem).Key;

            OW1StarOtherWeapon = HashWeapons.FirstOrDefault(x => x.Value == ow1starotherweapons.SelectedItem).Key;
            OW2StarOtherWeapon = HashWeapons.FirstOrDefault(x => x.Value == ow2starotherweapons.SelectedItem).Key;
            OW3StarOtherWeapon = HashWeapons.FirstOrDefault(x => x.Value == ow3starotherweapons.SelectedItem).Key;
            OW4StarOtherWeapon = HashWeapons.FirstOrDefault(x => x.Value == ow4starotherweapons.SelectedItem).Key;
            OW5StarOtherWeapon = HashWeapons.FirstOrDefault(x => x.Value == ow5starotherweapons.SelectedItem).Key;

            // SettingsLoaded keeps setup and loading from triggering saves. After that, every
            // selection change rewrites the file while auto-save is on.
            if (SettingsLoaded == true && AutoSaveSettings == true)
            {
                SaveSettings(sender, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Shared handler for every checkbox and slider. Instead of reading the sender, it copies
        /// all items into their fields, converts the time sliders to stored units, refreshes the
        /// "Currently" part of each slider description and finally auto-saves. A failure part-way
        /// leaves earlier fields updated and later ones unchanged.
        /// </summary>
        private void UIChanged(object sender, EventArgs e)
        {
            try
            {
                // Main settings are copied one-to-one from their checkboxes.
                SysEnabled = enablesys.Checked;
                SysEnabledDuringMissions = enablesysduringmissions.Checked;
                LicenseRecognition = enablelicenserecognition.Checked;
                PlayerRecognition = enableplayerdetection.Checked;
                PreciseRecognition = enablepreciserecognition.Checked;
                StolenVehicles = enablestolenvehicles.Checked;
                LethalForce = enablelethalforce.Checked;
                HUD = enablehud.Checked;
                Tutorials = enabletutorial.Checked;
                Notifications = enablenotifications.Checked;
                // AutoSaveSettings is copied before the save check below. Unticking it skips the
                // save for that change, while ticking it saves at once.
                AutoSaveSettings = autosavesettings.Checked;
                // Times 60: slider 5 stores 300.
                RecognitionMeter = recognitionmeterslider.Value * 60;
                // Times 3600: slider 3 stores 10800.
                WantedValueAddition = wantedvalueaddition.Value * 3600;
                RecognitionDistance1 = recognitiondistance1.Value;
                RecognitionDistance2 = recognitiondistance2.Value;
                RecognitionDistance3 = recognitiondistance3.Value;

                // Descriptions are regenerated on every change so the menu shows the live value;
                // their wording must stay in step with the strings set in Setup.
                recognitionmeterslider.Description = "How many seconds it takes for police to recognize you. (In Seconds, Currently: " + recognitionmeterslider.Value.ToString() + ")";
                wantedvalueaddition.Description = "How many minutes per wanted level evasion / on the run time it adds every time you get wanted. (In Minutes, Currently: " + wantedvalueaddition.Value.ToString() + ")";
                recognitiondistance1.Description = "The maximum distance cops can be in order to recognize you or your vehicle when you are not wanted. (In Meter, Currently: " + recognitiondistance1.Value.ToString() + ")";
                recognitiondistance2.Description = "The maximum distance cops can be in order to recognize you or your vehicle when you are wanted. (In Meter, Currently: " + recognitiondistance2.Value.ToString() + ")";
                recognitiondistance3.Description = "The maximum distance cops can be in order to recognize your stolen vehicle. (In Meter, Currently: " + recognitiondistance3.Value.ToString() + ")";

                // Optional settings are copied the same way. Only the two spawn-time sliders and
                // the CCTV detection time are scaled by 60.
                RoadBlocks = enableroadblocksys.Checked;
                RoadBlocksAI = enableroadblockaisys.Checked;
                MaxRoadBlocks = maxroadblocks.Value;
                RoadBlockBlips = enableroadblocksysblips.Checked;
                RoadBlockDebug = enableroadblocksysdebug.Checked;
                // 15 seconds on the slider stores 900.
                RoadBlockFrequency = roadblockfrequency.Value * 60;
                PolicePatrols = enablepolicepatrols.Checked;
                PolicePatrolsAI = enablepolicepatrolsaisys.Checked;
                PolicePatrolsSiren = enablepolicepatrolssirenotr.Checked;
                PolicePatrolsOOTR = enablepolicepatrolsonlyontherun.Checked;
                PolicePatrolsLocked = enablepolicepatrolslocked.Checked;
                PolicePatrolsBlips = enablepolicepatrolsblips.Checked;
                PolicePatrolsFrequency = policepatrolsfrequency.Value * 60;
                MaxPolicePatrols = policepatrolsmaxpolicecars.Value;
                CCTV = enablecctvcams.Checked;
                CCTVSusActions = enablecctvsusactions.Checked;
                CCTVBlips = enablecctvblips.Checked;
                // Slider 3 stores 180.
                CCTVDetectionTime = cctvdetectiontime.Value * 60;
                CCTVMaxDetectionRange = cctvmaxdetectionrange.Value;
                RooftopSnipers = enablerooftopsnipers.Checked;
                RooftopSnipersBlips = enablerooftopsnipersblips.Checked;
                RooftopSnipersMinWantedLevel = rooftopsnipersminwantedlevel.Value;
                RooftopSnipersMaxSpawnRange = rooftopsnipersmaxspawnrange.Value;
                MartialLaw = enablemartiallaw.Checked;
                MartialLawMaxSoldiersWhenWanted = martiallawmaxsoldierswhenwanted.Value;
                MartialLawMaxSoldiersWhenNotWanted = martiallawmaxsoldierswhennotwanted.Value;

                // Only the enable flag is copied here; the weapon lists are handled by
                // UIItemChanged.
                OverhauledWeapons = enableoverhauledweapons.Checked;

                maxroadblocks.Description = "Maximum amount of Roadblocks deployed. (Currently: " + maxroadblocks.Value.ToString() + ")";
                roadblockfrequency.Description = "How long it takes for a roadblock to spawn in. (In Seconds, Currently: " + roadblockfrequency.Value.ToString() + ")";
                policepatrolsfrequency.Description = "How long it takes for a police patrol to spawn in. (In Seconds, Currently: " + policepatrolsfrequency.Value.ToString() + ")";
                policepatrolsmaxpolicecars.Description = "Maximum amount of police patrols at once. (Currently: " + policepatrolsmaxpolicecars.Value.ToString() + ")";
                cctvdetectiontime.Description = "The Detection Time the CCTV Needs to recognize you or illegal actions. (Currently: " + cctvdetectiontime.Value.ToString() + ")";
                cctvmaxdetectionrange.Description = "The Maximum Detection Range the CCTV has to recognize you or illegal actions. (Currently: " + cctvmaxdetectionrange.Value.ToString() + ")";
                rooftopsnipersminwantedlevel.Description = "The Minimum Wanted Level Required for Rooftop Snipers to Spawn. (Currently: " + rooftopsnipersminwantedlevel.Value.ToString() + ")";
                rooftopsnipersmaxspawnrange.Description = "The Maximum spawn range a rooftop sniper can spawn. (Currently: " + rooftopsnipersmaxspawnrange.Value.ToString() + ")";
                martiallawmaxsoldierswhenwanted.Description = "The Maximum amount of soldiers present when you have a wanted level. (Currently: " + martiallawmaxsoldierswhenwanted.Value.ToString() + ")";
                martiallawmaxsoldierswhennotwanted.Description = "The Maximum amount of soldiers present when you DONT have a wanted level. (Currently: " + martiallawmaxsoldierswhennotwanted.Value.ToString() + ")";

                // Saves after every change once loading has finished and auto-save is on. The
                // sender and args are passed along, and SaveSettings does not use them.
                if (SettingsLoaded == true && AutoSaveSettings == true)
                {
                    SaveSettings(sender, e);
                }

            }
            catch (Exception ex)
            {
                // Fields stay as far as copying got, and the file is not saved for this change.
                Notification.Show(ex.StackTrace.ToString(), false);
                Notification.Show("~y~Error Occurred, Please report this to DraviTra, the developer of the mod!", false);
                Notification.Show("Exception happened in UILogic.UIChanged, not applying changes.", false);
            }
        }
    }
}
