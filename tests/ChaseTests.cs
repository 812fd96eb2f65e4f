/*
 * Checks the on-the-run state after a chase, recognition of the player and of stolen cars, and the
 * two-star arrest versus lethal force rules. Each test creates a Host with its scene, so the
 * world, notifications and screen start empty. Said matches notifications after removing colour
 * codes, while host.OnScreen reads the lines drawn in the last frame.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.UI;
using Xunit;

namespace EPR.Tests
{
    public class ChaseTests
    {
        [Fact]
        public void RecognizedPlayerIsOnTheRunAndASeeingCopBringsTheWantedLevelBack()
        {
            Ped cop = null;
            Host host = new Host(scene: () => cop = Cop());
            EvasionTimeOneMinute(host);
            host.Chase(cop, 3, 180);

            host.Frames(1);
            Assert.True(Said("You are now On The Run!"));
            Assert.True(Said("Time Left"));
            // With the cop still standing there, recognition is expected within 310 frames and
            // restores the chase's three stars.
            host.Frames(310);
            Assert.True(Said("You were Recognized by Law Enforcement!"));
            Assert.Equal(3, Game.Player.WantedLevel);

            // With the cop gone and the stars cleared, two runs of 10800 frames outlast the
            // three-minute on-the-run time.
            cop.Delete();
            Game.Player.WantedLevel = 0;
            host.Frames(2 * 10800);
            Assert.True(Said("You are no longer On The Run!"));
        }

        [Fact]
        public void OnTheRunLastsEvasionTimeTimesLastWantedLevel()
        {
            Ped cop = null;
            Host host = new Host(scene: () => cop = Cop());
            EvasionTimeOneMinute(host);
            host.Chase(cop, 3, 180);
            cop.Heading = 0f;

            host.Frames(1);
            // Three stars times the one-minute evasion time gives 00:03:00; the countdown must
            // still run after 3 × 3600 frames and end on the next frame, so a minute here is 3600
            // frames.
            Assert.True(Said("Time Left: 00:03:00"));
            host.Frames(3 * 3600);
            Assert.False(Said("no longer On The Run"));
            host.Frames(1);
            Assert.True(Said("You are no longer On The Run!"));
        }

        [Theory]
        [InlineData(40f, "You were NOT Recognized by Law Enforcement Units. (Not on the run)")]
        [InlineData(20f, "You are now On The Run!")]
        public void UnrecognizedPlayerIsOnTheRunOnlyInARecognizedCar(float copDistance, string told)
        {
            Ped cop = null;
            // The player sits in a plated car; a cop 20 m up the Y axis is expected to recognize
            // the car after a one-star chase, one at 40 m not, and the player is identified in
            // neither case.
            Host host = new Host(scene: () =>
            {
                InCar("EPR 0006");
                cop = Cop(copDistance);
            });
            host.Chase(cop, 1, 180);

            host.Frames(1);

            Assert.True(Said(told));
            Assert.False(Said("Suspect has been identified."));
        }

        [Theory]
        [InlineData("stolen")]
        [InlineData("alarmed")]
        [InlineData("jacked")]
        public void StolenCarIsReportedAndACopNearItMakesThePlayerWanted(string how)
        {
            Vehicle car = null;
            Host host = new Host(scene: () =>
            {
                car = World.CreateVehicle(new Model("sultan"), new Vector3(3f, 0f, 0f));
                car.NumberPlate = "STL 0007";
                car.IsStolen = how == "stolen";
                car.IsAlarmSounding = how == "alarmed";
                Cop();
            });
            // A jacking needs a driver in the car and the jack flags set for one frame before the
            // player takes the seat.
            if (how == "jacked")
            {
                Ped driver = World.CreatePed(new Model("a_m_y_business_01"), car.Position);
                driver.SetIntoVehicle(car, VehicleSeat.Driver);
                driver.IsBeingJacked = Game.Player.Character.IsJacking = true;
                host.Frames(1);
                driver.IsBeingJacked = Game.Player.Character.IsJacking = false;
            }
            Game.Player.Character.SetIntoVehicle(car, VehicleSeat.Driver);

            host.Frames(180 + 300);

            Assert.True(Said("Your stolen vehicle was Recognized by Law Enforcement! Plate: STL 0007"));
            Assert.Equal(1, Game.Player.WantedLevel);
            Assert.True(host.OnScreen("Current Car Stolen"));
        }

        [Fact]
        public void AtTwoStarsPoliceArrestUntilShotsAuthorizeLethalForceForTheChase()
        {
            Ped cop = null;
            Host host = new Host(scene: () => cop = Cop());
            // At two stars with a fighting cop, the game's level is expected to drop to 1 while
            // Game.FakeWantedLevel holds 2; shooting then brings it to 2 with the fake level at 0.
            Game.Player.WantedLevel = 2;
            cop.Task.FightAgainst(Game.Player.Character);
            host.Frames(180);
            Assert.Equal(1, Game.Player.WantedLevel);
            Assert.Equal(2, Game.FakeWantedLevel);

            Game.Player.Character.IsShooting = true;
            host.Frames(3);
            Assert.True(Said("Shots Fired! Lethal Force IS NOW Authorized."));
            Assert.Equal(2, Game.Player.WantedLevel);
            Assert.Equal(0, Game.FakeWantedLevel);
            Assert.True(host.OnScreen("Lethal Force Authorized"));
            Assert.True(host.OnScreen("has been ~y~Authorized"));

            Game.Player.Character.IsShooting = false;
            // Ending the chase should clear the authorization, so a new two-star chase shows 2 in
            // Game.FakeWantedLevel again.
            Game.Player.WantedLevel = 0;
            host.Frames(3);
            Assert.False(host.OnScreen("Lethal Force Authorized"));
            Game.Player.WantedLevel = 2;
            host.Frames(2);
            Assert.Equal(2, Game.FakeWantedLevel);
        }

        [Theory]
        [InlineData("aims", true, true, 2)]
        [InlineData("damages the cop", true, true, 2)]
        [InlineData("gets three stars", true, true, 3)]
        [InlineData("shoots at a cop not in combat", false, false, 1)]
        public void OffenceAuthorizesLethalForceAndEndsTheArrest(string offence, bool copFights, bool lethal, int level)
        {
            Ped cop = null;
            Host host = new Host(scene: () => cop = Cop());
            Game.Player.WantedLevel = 2;
            // Every case but the last has the cop fighting; shooting at a cop not in combat should
            // leave the arrest in place, at level 1 with Game.FakeWantedLevel 2.
            if (copFights)
            {
                cop.Task.FightAgainst(Game.Player.Character);
            }
            host.Frames(2);

            Ped player = Game.Player.Character;
            player.IsAiming = offence == "aims";
            cop.DamagedByWeapon = offence == "damages the cop";
            player.IsShooting = offence.StartsWith("shoots");
            if (offence == "gets three stars")
            {
                Game.Player.WantedLevel = 3;
            }
            host.Frames(180);

            Assert.Equal(lethal, Said("Lethal Force IS NOW Authorized"));
            Assert.Equal(level, Game.Player.WantedLevel);
            Assert.Equal(lethal ? 0 : 2, Game.FakeWantedLevel);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DeathOrArrestClearsWantedLevelOnTheRunAndRecognition(bool dies)
        {
            Ped cop = null;
            Host host = new Host(scene: () =>
            {
                InCar("EPR 0009");
                cop = Cop();
            });
            Game.Player.WantedLevel = 3;
            cop.Task.FightAgainst(Game.Player.Character);
            host.Frames(182);
            Assert.True(host.OnScreen("Player Recognized"));

            if (dies)
            {
                Game.Player.Character.Health = 0;
            }
            // Dying sets health to 0, otherwise the arrest flag is set; either is expected to zero
            // the wanted level within one frame.
            Game.Player.IsBeingArrested = !dies;
            host.Frames(1);
            Assert.Equal(0, Game.Player.WantedLevel);

            Game.Player.Character.Health = 200;
            Game.Player.IsBeingArrested = false;
            cop.Task.ClearAll();
            host.Frames(3);

            // Said searches every notification since the game started, so none of these messages
            // may have appeared at any point.
            Assert.False(Said("On The Run"));
            Assert.False(Said("being Recognized"));
            Assert.False(host.OnScreen("Player Recognized"));
            Assert.False(host.OnScreen("Current Car Recognized"));
        }

        static void EvasionTimeOneMinute(Host host)
        {
            host.OpenMenu("Main Configurations", "Recognition System");
            // Two Left presses on Evasion Time reach 1/10, the one-minute setting the timing tests
            // rely on.
            host.Press("Evasion Time", Keys.Left);
            host.Press("Evasion Time", Keys.Left);
            Assert.Equal("Evasion Time <1/10>", host.Item("Evasion Time"));
        }

        static void InCar(string plate)
        {
            Vehicle car = World.CreateVehicle(new Model("sultan"), Vector3.Zero);
            car.NumberPlate = plate;
            Game.Player.Character.SetIntoVehicle(car, VehicleSeat.Driver);
        }

        static Ped Cop(float y = 10f) => World.CreatePed(PedHash.Cop01SMY, new Vector3(0f, y, 0f), 180f);

        /// <summary>
        /// The regex drops colour codes such as ~w~, so "Suspect ~w~has been identified" matches
        /// "Suspect has been identified".
        /// </summary>
        static bool Said(string text) => Notification.Shown.Any(m => Regex.Replace(m, "~[a-z]~", "").Contains(text));
    }
}
