/*
 * Checks how CCTV settings change what a camera reports, when a camera's blip goes away, and how
 * patrol cops are armed. StartWithCamera places one on-screen camera prop, opens the CCTV Cameras
 * submenu and enables the system, leaving that submenu open so a test can toggle further items in
 * it.
 */
using System.Linq;
using GTA;
using GTA.Math;
using Xunit;

namespace EPR.Tests
{
    public class CCTVAndPatrolSettingsTests
    {
        [Theory]
        [InlineData(null, 1)]
        [InlineData("Enable Illegal Actions", 0)]
        [InlineData("Enable Blips", 1)]
        public void ShootingInACamerasViewMakesThePlayerWantedUnlessIllegalActionsAreOff(string switchedOff, int stars)
        {
            Host host = StartWithCamera();
            // Null leaves the settings as they are; Activate presses Enter on the item, toggling
            // it, and only Enable Illegal Actions is expected to stop the star.
            if (switchedOff != null)
            {
                host.Activate(switchedOff);
            }

            Game.Player.Character.IsShooting = true;
            host.Frames(2);

            Assert.Equal(stars, Game.Player.WantedLevel);
        }

        [Fact]
        public void AimingFromCoverInACamerasViewIsNotSuspicious()
        {
            Host host = StartWithCamera();
            Game.Player.Character.IsInCover = true;
            Game.Player.Character.IsAiming = true;
            host.Frames(2);
            Assert.Equal(0, Game.Player.WantedLevel);

            // Leaving cover while still aiming makes the same aim count, and one star is expected.
            Game.Player.Character.IsInCover = false;
            host.Frames(2);

            Assert.Equal(1, Game.Player.WantedLevel);
        }

        [Fact]
        public void TheCamerasBlipIsRemovedWhenThePlayerBecomesWanted()
        {
            Host host = StartWithCamera();
            host.Frames(1);
            Prop camera = World.GetAllProps().Single();
            Assert.Equal("CCTV", camera.AttachedBlip?.Name);

            Game.Player.WantedLevel = 1;
            host.Frames(2);

            Assert.Null(camera.AttachedBlip);
        }

        [Theory]
        [InlineData(3, WeaponHash.SMG)]
        [InlineData(1, WeaponHash.Nightstick)]
        public void APatrolSpawnedOnTheRunIsArmedForTheLastChase(int stars, WeaponHash weapon)
        {
            Host host = new Host();
            host.OpenMenu("Optional Configurations", "Police Patrols");
            host.Activate("Enable Police Patrols");
            Ped cop = World.CreatePed(PedHash.Cop01SMY, new Vector3(0f, 8f, 0f), 180f);
            host.Chase(cop, stars);
            cop.Delete();

            host.Frames(300);

            // Peds in police vehicles are taken as the patrol; after a three-star chase they
            // should carry SMGs, after a one-star chase nightsticks.
            Ped[] patrol = World.GetAllPeds().Where(p => p.IsInPoliceVehicle).ToArray();
            Assert.NotEmpty(patrol);
            Assert.All(patrol, p => Assert.Equal(weapon, p.Weapons.Current.Hash));
        }

        static Host StartWithCamera()
        {
            Host host = new Host(scene: () => World.CreateProp(new Model("prop_cctv_cam_01a"), new Vector3(5f, 5f, 3f)).IsOnScreen = true);
            host.OpenMenu("Optional Configurations", "CCTV Cameras");
            host.Activate("Enable CCTV System");
            return host;
        }
    }
}
