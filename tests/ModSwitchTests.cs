/*
 * Checks that the master switch and the mission switch hold back every system. With the mod off,
 * or inside a mission without Enable During Missions, a seen three-star chase must produce no
 * identification, no On The Run notice and no vehicles. Chase builds the same scenario for every
 * case and returns the host after the chase.
 */
using System.Windows.Forms;
using GTA;
using GTA.Math;
using Xunit;

namespace EPR.Tests
{
    public class ModSwitchTests
    {
        // Patrols on and the top menu's checkboxes as named; then a 3-star chase on foot that an officer sees, and its end.
        static Host Chase(bool mission, params string[] topMenu)
        {
            Ped cop = null;
            Host host = new Host(scene: () => cop = World.CreatePed(PedHash.Cop01SMY, new Vector3(0f, 8f, 0f), 180f));
            host.OpenMenu("Optional Configurations", "Police Patrols");
            host.Activate("Enable Police Patrols");
            // Two Backs return from the Police Patrols submenu to the top menu, where the named
            // checkboxes are.
            host.Domain.PressKey(Keys.Back);
            host.Domain.PressKey(Keys.Back);
            foreach (string item in topMenu)
            {
                host.Activate(item);
            }
            Game.IsMissionActive = mission;

            host.Chase(cop, 3);
            // The cop is removed after the chase, so the 320 frames that follow run with no
            // officer in the scene.
            cop.Delete();
            host.Frames(320);
            return host;
        }

        [Theory]
        [InlineData(false, "Enable Mod")]
        [InlineData(true)]
        public void EverySystemStandsStillWithTheModOffOrInAMission(bool mission, params string[] topMenu)
        {
            Host host = Chase(mission, topMenu);

            Assert.False(host.Shown("identified"));
            Assert.False(host.Shown("On The Run"));
            // Patrols were enabled, so an empty world also shows that the patrol system did not
            // run.
            Assert.Empty(World.GetAllVehicles());
        }

        [Fact]
        public void EnableDuringMissionsLetsTheSystemsWorkInAMission()
        {
            Host host = Chase(true, "Enable During Missions");

            Assert.True(host.Shown("Suspect ~w~has been identified"));
            Assert.True(host.Shown("are now ~r~On The Run"));
            Assert.NotEmpty(World.GetAllVehicles());
        }
    }
}
