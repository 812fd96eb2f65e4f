/*
 * Switches on each optional system through the in-game menu, then runs a long chase and expects no
 * crash or error notification. Host builds the scene before the mod starts, menu steps are key
 * presses that each run a frame, and Chase holds the stars for 300 frames before clearing them.
 */
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.UI;
using Xunit;

namespace EPR.Tests
{
    public class AllSystemsTests
    {
        [Fact]
        public void EverySystemSwitchedOnRunsAChaseWithoutCrashPrevention()
        {
            Ped cop = null;
            // The player drives a plated car, a cop on foot stands 8 m away, a sheriff drives a
            // police car 20 m off and a camera prop is on screen, giving each system something to
            // act on.
            Host host = new Host(scene: () =>
            {
                Vehicle car = World.CreateVehicle(new Model("sultan"), Vector3.Zero);
                car.NumberPlate = "ALL 0001";
                Game.Player.Character.SetIntoVehicle(car, VehicleSeat.Driver);
                cop = World.CreatePed(PedHash.Cop01SMY, new Vector3(0f, 8f, 0f), 180f);
                Vehicle copCar = World.CreateVehicle(VehicleHash.Police, new Vector3(20f, 0f, 0f));
                World.CreatePed(PedHash.Sheriff01SMY, Vector3.Zero).SetIntoVehicle(copCar, VehicleSeat.Driver);
                World.CreateProp(new Model("prop_cctv_cam_01a"), new Vector3(5f, 5f, 3f)).IsOnScreen = true;
            });
            host.OpenMenu("Optional Configurations");
            foreach (string[] system in new[]
            {
                new[] { "Police Patrols", "Enable Police Patrols" }, new[] { "Roadblock System", "Enable RoadBlock System" },
                new[] { "CCTV Cameras", "Enable CCTV System" }, new[] { "Rooftop Snipers", "Enable Rooftop Snipers" },
                new[] { "Martial Law", "Enable Martial Law" }, new[] { "Overhauled Weapons", "Enable Overhauled Weapons" },
            })
            {
                host.Activate(system[0] + " >");
                host.Activate(system[1]);
                Assert.EndsWith("[x]", host.Item(system[1]));
                // Back leaves the submenu, so the next pass starts again from Optional
                // Configurations.
                host.Domain.PressKey(Keys.Back);
            }

            host.Chase(cop, 4, 300);
            host.Frames(300);

            Assert.DoesNotContain(Notification.Shown, m => m.Contains("Mod Crash Prevention") || m.Contains("Error Occurred"));
            Assert.True(host.Shown("On The Run"));
        }
    }
}
