/*
 * Checks the menu itself and the first visible effects of its settings: F9 toggles the menu,
 * patrols spawn after a fixed delay once enabled, the Evasion Time slider sets the on-the-run
 * countdown, and the HUD shows the lethal force text. Screen output is read back through
 * GTA.UI.Screen.Lines and Host.Item, which returns an item's label with its checkbox or slider
 * suffix.
 */
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using Xunit;

namespace EPR.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// A patrol car is a Police, Police2 or Police3 with an LSPD driver and exactly one
        /// passenger, so a two-officer crew; SettingsTests reuses this.
        /// </summary>
        internal static Vehicle[] PatrolCars() => World.GetAllVehicles()
            .Where(v => new Model[] { VehicleHash.Police, VehicleHash.Police2, VehicleHash.Police3 }.Contains(v.Model))
            .Where(v => v.Driver?.Model == PedHash.Cop01SMY || v.Driver?.Model == PedHash.Cop01SFY)
            .Where(v => v.Passengers.Length == 1)
            .ToArray();

        [Fact]
        public void F9OpensTheMenuWithItsItemsAndF9ClosesIt()
        {
            Host host = new Host();

            host.Domain.PressKey(Keys.F9);
            // The first two screen lines are the menu title and the version subtitle.
            Assert.Equal(new[] { "EPR Menu", "Evolved Police Response V1.2" }, GTA.UI.Screen.Lines.Take(2));
            Assert.Equal("Enable Mod [x]", host.Item("Enable Mod"));
            Assert.True(host.OnScreen("Optional Configurations >"));

            host.Domain.PressKey(Keys.F9);
            Assert.Empty(GTA.UI.Screen.Lines);
        }

        [Fact]
        public void EnablingPolicePatrolsSpawnsAPatrolCarAfterTheSpawnTime()
        {
            Host host = new Host();
            host.OpenMenu("Optional Configurations", "Police Patrols");
            // 600 frames with patrols still off must spawn nothing.
            host.Frames(600);
            Assert.Empty(PatrolCars());

            host.Activate("Enable Police Patrols");
            // With 449 frames giving no car and the 450th giving one, the spawn time is pinned to
            // exactly 450 frames.
            host.Frames(449);
            Assert.Empty(PatrolCars());
            host.Frames(1);
            Assert.Single(PatrolCars());
        }

        [Fact]
        public void EvasionTimeSliderSetsTheOnTheRunTimeAndBackReturnsToTheParent()
        {
            Ped cop = null;
            Host host = new Host(scene: () => cop = World.CreatePed(PedHash.Cop01SMY, new Vector3(0f, 8f, 0f), 180f));
            host.OpenMenu("Main Configurations", "Recognition System");
            // One Right press moves Evasion Time from its default of 3 to 4, which later shows as
            // a four-minute countdown.
            host.Press("Evasion Time", Keys.Right);
            Assert.Equal("Evasion Time <4/10>", host.Item("Evasion Time"));
            // Back leaves the submenu, so the second line shows the parent's title again.
            host.Domain.PressKey(Keys.Back);
            Assert.Equal("Main Configurations", GTA.UI.Screen.Lines[1]);
            Assert.True(host.OnScreen("Recognition System >"));

            // A one-star chase seen by the cop; two frames later the countdown must start from the
            // chosen four minutes.
            host.Chase(cop, 1);
            host.Frames(2);

            Assert.True(host.Shown("Time Left: 00:04:00"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void HudShowsLethalForceWhileAuthorizedUntilTheChaseEnds(bool hud)
        {
            Host host = new Host();
            // The HUD starts on, so only the false case switches it off.
            if (!hud)
            {
                host.OpenMenu("Main Configurations", "User Interface");
                host.Activate("Enable HUD");
            }

            Game.Player.WantedLevel = 3;
            host.Frames(5);
            Assert.Equal(hud, host.OnScreen("Lethal Force Authorized"));

            // Clearing the wanted level ends the chase, and the text must be gone within five
            // frames in both cases.
            Game.Player.WantedLevel = 0;
            host.Frames(5);
            Assert.False(host.OnScreen("Lethal Force Authorized"));
        }
    }
}
