/*
 * Tests how an officer fighting the wanted player identifies him and his car. It covers the delay,
 * the notifications and HUD lines that follow, and the effect of heading, walls, precise
 * recognition and distance. The player stands at the origin, optionally in a car with a known
 * plate, with a cop up the Y axis. Said strips colour codes from shown notifications before
 * matching text.
 */
using System.Linq;
using System.Text.RegularExpressions;
using GTA;
using GTA.Math;
using GTA.UI;
using Xunit;

namespace EPR.Tests
{
    public class RecognitionTests
    {
        [Fact]
        public void CopInCombatIdentifiesPlayerAndPlateOnceHeIsPickedUp()
        {
            Ped cop = null;
            Host host = new Host(scene: () =>
            {
                InCar("EPR 0005");
                cop = Cop(10f);
            });
            Game.Player.WantedLevel = 1;
            cop.Task.FightAgainst(Game.Player.Character);

            // Nothing after 179 frames but the identification after 182, so it arrives in that
            // short window.
            host.Frames(179);
            Assert.False(Said("identified"));
            host.Frames(3);

            // The plate text is the NumberPlate set in InCar.
            Assert.True(Said("Suspect's Vehicle & License Plate has been identified, Plate: EPR 0005"));
            Assert.True(Said("Suspect has been identified."));
            Assert.True(host.OnScreen("Player Recognized"));
            Assert.True(host.OnScreen("Current Car Recognized"));
            Assert.True(host.OnScreen("recognized during a chase"));
        }

        [Theory]
        [InlineData(0f, false, true, false)]
        [InlineData(180f, true, true, false)]
        [InlineData(180f, true, false, true)]
        public void CopIdentifiesOnlyWhenFacingThePlayerWithClearSight(float copHeading, bool wall, bool precise, bool identified)
        {
            Ped cop = null;
            Host host = new Host(scene: () =>
            {
                cop = Cop(10f, copHeading);
                if (wall)
                {
                    // The wall spans x -3 to 3 and y 4 to 5, standing between the cop at y 10 and
                    // the player at the origin.
                    World.AddWall(new Vector3(-3f, 4f, -1f), new Vector3(3f, 5f, 3f));
                }
            });
            if (!precise)
            {
                host.OpenMenu("Main Configurations", "Recognition System");
                host.Activate("Enable Precise Recognition");
                // Precise recognition starts on, so one activation clears it.
                Assert.EndsWith("[ ]", host.Item("Enable Precise Recognition"));
            }
            Game.Player.WantedLevel = 1;
            cop.Task.FightAgainst(Game.Player.Character);

            host.Frames(180);

            Assert.Equal(identified, Said("Suspect has been identified."));
        }

        [Theory]
        [InlineData("on foot", 34f, false, true)]
        [InlineData("on foot", 36f, false, false)]
        [InlineData("roofed car", 16f, true, true)]
        [InlineData("roofed car", 18f, true, false)]
        [InlineData("open car", 30f, true, true)]
        public void ReachIsWantedDistanceAndUnderHalfOfItThroughARoof(string player, float copDistance, bool plate, bool suspect)
        {
            Ped cop = null;
            Host host = new Host(scene: () =>
            {
                if (player != "on foot")
                {
                    // HasRoof decides which of the two reach rules applies to the player.
                    InCar("EPR 0105").HasRoof = player == "roofed car";
                }
                cop = Cop(copDistance);
            });
            Game.Player.WantedLevel = 1;
            cop.Task.FightAgainst(Game.Player.Character);

            host.Frames(180);

            Assert.Equal(plate, Said("Plate: EPR 0105"));
            Assert.Equal(suspect, Said("Suspect has been identified."));
        }

        static Vehicle InCar(string plate)
        {
            Vehicle car = World.CreateVehicle(new Model("sultan"), Vector3.Zero);
            car.NumberPlate = plate;
            Game.Player.Character.SetIntoVehicle(car, VehicleSeat.Driver);
            return car;
        }

        /// <summary>
        /// Cops stand on the Y axis, by default at heading 180, facing the player at the origin.
        /// </summary>
        static Ped Cop(float y, float heading = 180f) => World.CreatePed(PedHash.Cop01SMY, new Vector3(0f, y, 0f), heading);

        /// <summary>
        /// Codes such as ~w~ or ~r~ are removed first, so a phrase split by a colour change still
        /// matches as plain text.
        /// </summary>
        static bool Said(string text) => Notification.Shown.Any(m => Regex.Replace(m, "~[a-z]~", "").Contains(text));
    }
}
