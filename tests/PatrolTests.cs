/*
 * Covers the police patrol system: what a spawned car and its crew look like, how often and how
 * many spawn per zone when the AI picks the numbers, and when cars are released or deleted.
 * StartPatrols enables patrols plus any named checkboxes. When a zone name is given, it surrounds
 * the player with that zone; with none the player counts as in the city.
 */
using System.Linq;
using GTA;
using GTA.Math;
using Xunit;

namespace EPR.Tests
{
    public class PatrolTests
    {
        /// <summary>
        /// City vehicles and crews; Countryside and Sheriffs are what the SANDY zone must produce.
        /// </summary>
        static readonly Model[] Lspd = { VehicleHash.Police, VehicleHash.Police2, VehicleHash.Police3 };
        static readonly Model[] Countryside = { VehicleHash.Sheriff, VehicleHash.Policeb };
        static readonly PedHash[] LspdOfficers = { PedHash.Cop01SMY, PedHash.Cop01SFY };
        static readonly PedHash[] Sheriffs = { PedHash.Sheriff01SMY, PedHash.Sheriff01SFY };

        // The player stands at the origin, in the city or in the named zone.
        static Host StartPatrols(string zone, params string[] options)
        {
            Host host = new Host(scene: () =>
            {
                if (zone != null)
                {
                    // The box spans 4000 by 4000 units around the origin, so the player stands
                    // well inside it.
                    World.AddZone(zone, new Vector3(-2000f, -2000f, -100f), new Vector3(2000f, 2000f, 100f));
                }
            });
            host.OpenMenu("Optional Configurations", "Police Patrols");
            host.Activate("Enable Police Patrols");
            foreach (string option in options)
            {
                host.Activate(option);
            }
            return host;
        }

        [Fact]
        public void LspdPatrolCarWithTwoOfficersSpawnsInTheCityWithBlipAndLock()
        {
            Host host = StartPatrols(null, "Enable Blips", "Enable Locked Patrol Cars");
            // 480 frames passes the 450-frame city spawn time, so exactly one car is expected.
            host.Frames(480);

            Vehicle car = World.GetAllVehicles().Single();
            Assert.Contains(car.Model, Lspd);
            Assert.Equal(2, car.Occupants.Length);
            Assert.All(car.Occupants, cop => Assert.Contains((PedHash)cop.Model, LspdOfficers));
            Assert.Equal("Police Patrol Car", car.AttachedBlip.Name);
            Assert.Equal(VehicleLockStatus.LockedForPlayer, car.LockStatus);
        }

        [Theory]
        [InlineData(null, 450, 5)]
        [InlineData("SANDY", 900, 2)]
        public void TheAiSetsHowManyPatrolsAndHowOftenByZone(string zone, int frequency, int maximum)
        {
            Host host = StartPatrols(zone);

            // Five frames before the period nothing has spawned, and five frames after it there is
            // one car.
            host.Frames(frequency - 5);
            Assert.Empty(World.GetAllVehicles());
            host.Frames(10);
            Assert.Single(World.GetAllVehicles());
            // Running maximum + 8 more periods, e.g. 450 × 13 = 5850 frames in the city, gives
            // many chances to overshoot, so the final count proves the cap.
            host.Frames(frequency * (maximum + 8));

            Vehicle[] cars = World.GetAllVehicles();
            Assert.Equal(maximum, cars.Length);
            Assert.All(cars, car => Assert.Contains(car.Model, zone == null ? Lspd : Countryside));
            Assert.All(cars.SelectMany(car => car.Occupants), cop => Assert.Contains((PedHash)cop.Model, zone == null ? LspdOfficers : Sheriffs));
        }

        [Fact]
        public void PatrolCarsLeaveWhenDestroyedOrFarAway()
        {
            Host host = StartPatrols(null, "Enable Blips");
            host.Frames(455);
            Vehicle wreck = World.GetAllVehicles().Single();
            Ped[] crew = wreck.Occupants;
            // Zero health marks the car as destroyed.
            wreck.Health = 0;
            // 450 more frames both release the wreck and spawn a replacement car.
            host.Frames(450);

            // Releasing means the blip is gone and persistence is cleared on the car and every
            // crew member.
            Assert.Null(wreck.AttachedBlip);
            Assert.False(wreck.IsPersistent);
            Assert.All(crew, cop => Assert.False(cop.IsPersistent));
            Vehicle car = World.GetAllVehicles().Single(v => v != wreck);
            Ped[] cops = car.Occupants;

            // 1100 units away is beyond the range at which a patrol car and its crew are deleted
            // outright, and 20 frames are enough for that.
            Game.Player.Character.Position = car.Position + new Vector3(1100f, 0f, 0f);
            host.Frames(20);

            Assert.False(car.Exists);
            Assert.All(cops, cop => Assert.False(cop.Exists));
        }
    }
}
