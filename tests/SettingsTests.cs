/*
 * Checks settings persistence. It tests what a fresh start keeps with auto save on or off, and
 * that Save Settings writes exactly the keys the loader reads. It also checks how a load that
 * meets an out-of-range value behaves. A second Host given the first one's Folder starts again on
 * the same settings file, so anything it shows came from what was saved.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace EPR.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Notification shown when loading the settings throws and defaults are used instead.
        /// </summary>
        const string LoadFailed = "Exception happened in UILogic Loading, using default settings.";

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void MenuChangesAreBackAfterAFreshStartOnlyWithAutoSave(bool autoSave)
        {
            Host first = new Host();
            // Auto save starts on, so the false case turns it off before any other change is made.
            if (!autoSave)
            {
                first.OpenMenu("Main Configurations", "Saving");
                first.Activate("Auto Save Settings");
                first.Domain.PressKey(Keys.Back);
                first.Domain.PressKey(Keys.Back);
                first.Domain.PressKey(Keys.Back);
            }
            first.OpenMenu("Optional Configurations", "Police Patrols");
            first.Activate("Enable Police Patrols");
            // One Left press takes Maximum Patrols from 5 to 4.
            first.Press("Maximum Patrols", Keys.Left);
            first.Domain.PressKey(Keys.Back);
            // After Back to Optional Configurations, the weapons submenus are reached from there.
            first.Activate("Overhauled Weapons >");
            first.Activate("LS Cops >");
            first.Press("1 Star Wanted", Keys.Right);

            // A new host on the same folder reloads whatever the first one saved.
            Host second = new Host(folder: first.Folder);
            second.OpenMenu("Optional Configurations", "Police Patrols");
            Assert.Equal(autoSave ? "Enable Police Patrols [x]" : "Enable Police Patrols [ ]", second.Item("Enable Police Patrols"));
            Assert.Equal(autoSave ? "Maximum Patrols <4/15>" : "Maximum Patrols <5/15>", second.Item("Maximum Patrols"));
            // A patrol car after 450 frames appears only if the enabled flag came back.
            second.Frames(450);
            Assert.Equal(autoSave ? 1 : 0, MenuTests.PatrolCars().Length);
            // With the weapon choice saved as well, the load must still succeed.
            Assert.False(second.Shown(LoadFailed));
        }

        [Fact]
        public void SaveSettingsWritesEveryKeyTheLoadReads()
        {
            // Expected keys per section; the optional list gains 25 weapon keys, one for each of
            // stars 1 to 5 and each of the five forces.
            string[] main = ("SysEnabled SysEnabledDuringMissions LicenseRecognition PlayerRecognition PreciseRecognition StolenVehicles LethalForce " +
                "HUD Tutorials Notifications AutoSaveSettings RecognitionMeter EvasionTimeAddition RecognitionDistance1 RecognitionDistance2 RecognitionDistance3").Split(' ');
            var optional = ("RoadBlocks RoadBlocksAI RoadBlockBlips RoadBlockDebug MaxRoadBlocks RoadBlockFrequency PolicePatrols PolicePatrolsAI " +
                "PolicePatrolsSiren PolicePatrolsOOTR PolicePatrolsLocked PolicePatrolsBlips PolicePatrolsFrequency MaxPolicePatrols CCTV CCTVIllegalActions " +
                "CCTVBlips CCTVDetectionTime CCTVMaxDetectionRange RooftopSnipers RooftopSnipersBlips RooftopSnipersMinWantedLevel RooftopSnipersMaxSpawnRange " +
                "MartialLaw MartialLawMaxSoldiersWhenWanted MartialLawMaxSoldiersWhenNotWanted OverhauledWeapons").Split(' ')
                .Concat(from star in Enumerable.Range(1, 5) from police in new[] { "Cop", "Sheriff", "NOOSE", "Military", "Other" } select "OW" + star + "Star" + police + "Weapon");
            Host host = new Host();
            host.OpenMenu("Main Configurations", "Saving");
            // Before saving, the file lacks SysEnabled, so the keys checked below come from the
            // save itself.
            Assert.DoesNotContain("SysEnabled=", File.ReadAllText(host.SettingsFile));

            host.Activate("Save Settings");

            string section = null;
            // Comment lines are dropped, and each section header is remembered and prefixed to the
            // keys under it, e.g. SysEnabled=True under [MainConfig] becomes
            // [MainConfig]SysEnabled; headers themselves end in ] and are then filtered out.
            var written = File.ReadAllLines(host.SettingsFile).Where(l => !l.StartsWith(";"))
                .Select(l => l.StartsWith("[") ? (section = l) : section + l.Split('=')[0])
                .Where(k => !k.EndsWith("]")).OrderBy(k => k);
            // Both sides are sorted, so file order does not matter, but every key must appear
            // exactly once with no extras.
            Assert.Equal(main.Select(k => "[MainConfig]" + k).Concat(optional.Select(k => "[OptionalConfig]" + k)).OrderBy(k => k), written);
        }

        [Fact]
        public void ASavedValueOverItsSliderMaximumStopsTheLoadLeavesTheRestAtDefaultsAndKeepsTheFile()
        {
            // RecognitionMeter is over its slider's maximum, while EvasionTimeAddition and
            // PolicePatrols come after it in the file.
            Host host = new Host(scene: () => File.WriteAllText("scripts\\EvolvedPoliceResponseSettings.ini",
                "[MainConfig]\nSysEnabledDuringMissions=True\nRecognitionMeter=6000\nEvasionTimeAddition=14400\n[OptionalConfig]\nPolicePatrols=True\n"));

            Assert.Contains(LoadFailed, GTA.UI.Notification.Shown);
            host.OpenMenu();
            // The value read before the bad one keeps its effect.
            Assert.Equal("Enable During Missions [x]", host.Item("Enable During Missions"));
            host.Activate("Main Configurations >");
            host.Activate("Recognition System >");
            // Recognition Meter and the later Evasion Time stay at their defaults of 5 and 3.
            Assert.Equal("Recognition Meter <5/10>", host.Item("Recognition Meter"));
            Assert.Equal("Evasion Time <3/10>", host.Item("Evasion Time"));
            // A slider change after the failed load; the file must still hold the unread
            // PolicePatrols=True afterwards.
            host.Press("Recognition Meter", Keys.Left);
            Assert.Contains("PolicePatrols=True", File.ReadAllText(host.SettingsFile));
            // PolicePatrols came after the bad value, so patrols stay off and none spawn in 450
            // frames.
            host.Frames(450);
            Assert.Empty(MenuTests.PatrolCars());
        }
    }
}
