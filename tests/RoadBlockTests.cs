/*
 * Exercises the roadblock system: deployment timing and cap during an On The Run chase, none
 * without a chase, removal on arrest, switch-off or distance, and fewer roadblocks from the AI in
 * the countryside. StartWithRoadblocks enables the system, and when the AI is not to choose it
 * turns the AI off and lowers the maximum and the spawn time. Chase runs a one-star chase from a
 * cop who is then deleted.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using Xunit;

namespace EPR.Tests
{
    public class RoadBlockTests
    {
        [Fact]
        public void OnTheRunRoadblocksDeployAtTheSetFrequencyUpToTheMaximum()
        {
            Host host = StartWithRoadblocks(ai: false);
            host.Activate("Enable Blips");
            host.Activate("Enable Debug");
            Chase(host);

            // The first roadblock appears between 30 and 70 frames after the chase, under the
            // reduced spawn time.
            host.Frames(30);
            Assert.Empty(RoadBlockCars());
            host.Frames(40);
            Assert.Single(RoadBlockCars());
            // 1200 more frames allow many deployments at that rate, so finding only two cars
            // proves the lowered maximum of 2.
            host.Frames(1200);

            Vehicle[] cars = RoadBlockCars();
            // Roadblock officers are picked out by their guard task.
            Ped[] officers = World.GetAllPeds().Where(p => p.Task.Current == "GuardCurrentPosition").ToArray();
            Assert.Equal(2, cars.Length);
            // With two roadblocks, four persistent vehicles and four persistent pistol-armed
            // officers must exist, so each roadblock brings two of each.
            Assert.Equal(4, World.GetAllVehicles().Count(v => v.IsPersistent));
            Assert.Equal(4, officers.Count(p => p.IsPersistent && p.Weapons.Current.Hash == WeaponHash.Pistol));
            Assert.All(cars, c => Assert.Equal("Police Roadblock", c.AttachedBlip?.Name));
            // Debug is on, so each deployment is announced with the running count.
            Assert.True(host.Shown("Deploying Roadblock. Current Roadblocks: 2"));
        }

        [Fact]
        public void NoRoadblocksWhenNotOnTheRun()
        {
            Host host = StartWithRoadblocks(ai: false);
            host.Activate("Enable Debug");

            // 600 frames with no chase: nothing spawns, and no roadblock text appears even with
            // debug on.
            host.Frames(600);

            Assert.Empty(World.GetAllVehicles());
            Assert.False(host.Shown("Roadblock"));
        }

        [Theory]
        [InlineData("arrested")]
        [InlineData("switched off")]
        [InlineData("far away")]
        public void RoadblocksAreRemovedWith(string ending)
        {
            Host host = StartWithRoadblocks(ai: false);
            Chase(host);
            host.Frames(400);
            Entity[] roadblocks = World.GetAllVehicles().Concat<Entity>(World.GetAllPeds().Where(p => p.IsPersistent)).ToArray();
            // Eight entities are the two roadblocks with two vehicles and two persistent officers
            // each.
            Assert.Equal(8, roadblocks.Length);

            if (ending == "arrested")
            {
                Game.Player.IsBeingArrested = true;
            }
            else if (ending == "switched off")
            {
                // Activating the enable checkbox again switches the system off.
                host.Activate("Enable RoadBlock System");
            }
            else
            {
                // 3000 units along X takes the player far from every roadblock.
                Game.Player.Character.Position = new Vector3(3000f, 0f, 0f);
            }
            // Each of the three endings must clear all eight entities within two frames.
            host.Frames(2);

            Assert.All(roadblocks, e => Assert.False(e.Exists));
        }

        [Theory]
        [InlineData(false, 4)]
        [InlineData(true, 2)]
        public void TheAIDeploysFewerRoadblocksInTheCountryside(bool countryside, int expected)
        {
            Host host = StartWithRoadblocks(ai: true, scene: () =>
            {
                if (countryside)
                {
                    // A 200-unit box around the origin puts the player in SANDY.
                    World.AddZone("SANDY", new Vector3(-100f, -100f, -10f), new Vector3(100f, 100f, 10f));
                }
            });
            Chase(host);

            host.Frames(8000);

            Assert.Equal(expected, RoadBlockCars().Length);
        }

        static Host StartWithRoadblocks(bool ai, Action scene = null)
        {
            Host host = new Host(scene: scene);
            host.OpenMenu("Optional Configurations", "Roadblock System");
            host.Activate("Enable RoadBlock System");
            if (!ai)
            {
                host.Activate("Enable AI System");
                // Three Left presses lower Maximum Roadblocks and fourteen lower Roadblock
                // Spawntime, giving the cap of 2 and the short delay the first test relies on.
                for (int i = 0; i < 3; i++)
                {
                    host.Press("Maximum Roadblocks", Keys.Left);
                }
                for (int i = 0; i < 14; i++)
                {
                    host.Press("Roadblock Spawntime", Keys.Left);
                }
            }
            return host;
        }

        static void Chase(Host host)
        {
            Ped cop = World.CreatePed(PedHash.Cop01SMY, new Vector3(0f, 8f, 0f), 180f);
            host.Chase(cop, 1);
            cop.Delete();
        }

        /// <summary>
        /// Roadblock cars are counted by model alone, Police or Sheriff.
        /// </summary>
        static Vehicle[] RoadBlockCars() => World.GetAllVehicles().Where(v => v.Model == VehicleHash.Police || v.Model == VehicleHash.Sheriff).ToArray();
    }
}
