/*
 * Checks that a CCTV camera spots the player after a chase and that camera blips follow screen
 * visibility and distance. Each test places its scene before the mod starts, enables the CCTV
 * system in the menu and runs frames before looking at blips.
 */
using GTA;
using GTA.Math;
using Xunit;

namespace EPR.Tests
{
    public class CCTVTests
    {
        [Theory]
        [InlineData(false, 180, "Recognized a Wanted Suspect")]
        [InlineData(true, 90, "Recognized a Wanted Vehicle")]
        public void CameraThatSeesTheRecognizedPlayerOnTheRunBringsTheWantedLevelBack(bool inCar, int detectionFrames, string message)
        {
            Ped cop = null;
            Prop camera = null;
            Host host = new Host(scene: () =>
            {
                if (inCar)
                {
                    Vehicle car = World.CreateVehicle(new Model("sultan"), Vector3.Zero);
                    car.NumberPlate = "CCTV 001";
                    Game.Player.Character.SetIntoVehicle(car, VehicleSeat.Driver);
                }
                cop = World.CreatePed(PedHash.Cop01SMY, new Vector3(0f, 8f, 0f), 180f);
                camera = World.CreateProp(new Model("prop_cctv_cam_01a"), new Vector3(5f, 5f, 3f));
                camera.IsOnScreen = true;
            });
            host.OpenMenu("Optional Configurations", "CCTV Cameras");
            host.Activate("Enable CCTV System");
            host.Frames(2);
            Assert.Equal("CCTV", camera.AttachedBlip.Name);

            host.Chase(cop, 3);
            // With the cop deleted, the camera is left as the only thing in the scene that can see
            // the player.
            cop.Delete();
            Assert.True(host.Shown("Suspect ~w~has been identified"));

            // Ten frames before the expected detection time the player must still be clear, and
            // ten frames after it the chase's three stars must be back; detection is expected
            // after 180 frames on foot and 90 in a car.
            host.Frames(detectionFrames - 10);
            Assert.Equal(0, Game.Player.WantedLevel);
            host.Frames(20);

            Assert.Equal(3, Game.Player.WantedLevel);
            Assert.True(host.Shown(message));
        }

        [Fact]
        public void CameraBlipGoesWhenThePlayerIsFarAwayAndOnlyCamerasOnScreenGetOne()
        {
            Prop camera = null, offScreen = null;
            Host host = new Host(scene: () =>
            {
                camera = World.CreateProp(new Model("prop_cctv_cam_01a"), new Vector3(5f, 5f, 3f));
                camera.IsOnScreen = true;
                offScreen = World.CreateProp(new Model("prop_cctv_cam_01a"), new Vector3(-5f, 5f, 3f));
            });
            host.OpenMenu("Optional Configurations", "CCTV Cameras");
            host.Activate("Enable CCTV System");
            host.Frames(2);
            Assert.NotNull(camera.AttachedBlip);
            Assert.Null(offScreen.AttachedBlip);

            // Moving the player 300 m away should remove the blip within five frames.
            Game.Player.Character.Position = new Vector3(300f, 0f, 0f);
            host.Frames(5);

            Assert.Null(camera.AttachedBlip);
        }
    }
}
