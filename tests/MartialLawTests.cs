/*
 * Drives the martial law option through the menu and checks what it does to police in the world.
 * Out-of-view officers and their cars become soldiers and Crusaders, and police models are
 * suppressed once the soldier cap is reached. A soldier who replaces a fighting officer keeps
 * fighting the player, and everything is undone when the option is switched off. Each test builds
 * its scene through Start, which enables the option, lowers the soldier cap and runs 190 frames
 * before any assertion.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using Xunit;

namespace EPR.Tests
{
    public class MartialLawTests
    {
        /// <summary>
        /// Soldiers are recognised only by the Marine03SMY model, so any other ped counts as a
        /// non-soldier whatever its role.
        /// </summary>
        static Ped[] Soldiers() => World.GetAllPeds().Where(p => p.Model == PedHash.Marine03SMY).ToArray();

        /// <summary>
        /// True only when both the foot officer model and the patrol car model are in the
        /// suppressed set.
        /// </summary>
        static bool PoliceSuppressed() =>
            World.SuppressedModels.Contains((int)PedHash.Cop01SMY) && World.SuppressedModels.Contains((int)VehicleHash.Police);

        static Host Start(Action scene, int maxSoldiers = 10)
        {
            Host host = new Host(scene: scene);
            host.OpenMenu("Optional Configurations", "Martial Law");
            host.Activate("Enable Martial Law");
            // The slider is taken to start at 10 and each Left press lowers it by one, so
            // maxSoldiers 1 means nine presses and 10 or more means none.
            for (int value = 10; value > maxSoldiers; value--)
            {
                host.Press("Max Soldiers", Keys.Left);
            }
            // The callers assert straight after this, so the conversion must already have happened
            // within these 190 frames.
            host.Frames(190);
            return host;
        }

        /// <summary>
        /// Puts an officer in the driver seat of a police car 40 units up the Y axis; neither is
        /// marked on screen, so both count as out of view.
        /// </summary>
        static void PoliceCarOutOfView() =>
            World.CreatePed(PedHash.Cop01SMY, Vector3.Zero).SetIntoVehicle(World.CreateVehicle(VehicleHash.Police, new Vector3(0f, 40f, 0f)), VehicleSeat.Driver);

        [Fact]
        public void PoliceOutOfViewAreReplacedBySoldiersAndTheirCarsByCrusaders()
        {
            Ped onFoot = null, inView = null;
            Start(() =>
            {
                onFoot = World.CreatePed(PedHash.Sheriff01SMY, new Vector3(30f, 0f, 0f));
                inView = World.CreatePed(PedHash.Cop01SFY, new Vector3(-30f, 0f, 0f));
                // Only this officer is marked on screen, which is what keeps him from being
                // replaced.
                inView.IsOnScreen = true;
                PoliceCarOutOfView();
            });

            Assert.False(onFoot.Exists);
            Assert.DoesNotContain(World.GetAllPeds(), p => p.Model == PedHash.Cop01SMY);
            Assert.True(inView.Exists);
            // Two soldiers: one for the sheriff on foot and one for the car's driver, while the
            // on-screen officer adds none.
            Assert.Equal(2, Soldiers().Length);
            // Single holds only if the police car was swapped for the Crusader rather than left
            // standing beside one.
            Vehicle crusader = World.GetAllVehicles().Single();
            Assert.True(crusader.Model == VehicleHash.Crusader);
            Assert.True(crusader.Driver.Model == PedHash.Marine03SMY);
        }

        [Fact]
        public void PoliceModelsAreSuppressedAtMaxSoldiersAndReleasedUnderTheWantedMaximum()
        {
            Host host = Start(() =>
            {
                PoliceCarOutOfView();
                PoliceCarOutOfView();
            }, maxSoldiers: 1);
            // Two police cars but a cap of 1, so only one driver may be converted.
            Assert.Single(Soldiers());
            // Suppression is checked one frame after the conversion has been confirmed.
            host.Frames(1);
            Assert.True(PoliceSuppressed());

            // Per the test name, one star puts the count under the wanted maximum, and the next
            // frame must lift the suppression.
            Game.Player.WantedLevel = 1;
            host.Frames(1);

            Assert.False(PoliceSuppressed());
        }

        [Fact]
        public void SoldierReplacingAnOfficerInCombatFightsTheWantedPlayer()
        {
            Start(() =>
            {
                Game.Player.WantedLevel = 1;
                // The officer is already fighting the wanted player when he is replaced, and the
                // soldier must carry on that fight.
                World.CreatePed(PedHash.Cop01SMY, new Vector3(30f, 0f, 0f)).Task.FightAgainst(Game.Player.Character);
            });

            Assert.True(Soldiers().Single().IsInCombatAgainst(Game.Player.Character));
        }

        [Fact]
        public void SoldiersAndTheirCrusadersAreRemovedWhenMartialLawIsTurnedOff()
        {
            Vehicle own = null;
            Host host = Start(() =>
            {
                PoliceCarOutOfView();
                // A Crusader the player drives, spawned before switch-off, checks that only the
                // Crusader the mod made is removed.
                own = World.CreateVehicle(VehicleHash.Crusader, new Vector3(0f, -40f, 0f));
                Game.Player.Character.SetIntoVehicle(own, VehicleSeat.Driver);
            }, maxSoldiers: 1);
            Assert.Single(Soldiers());

            // Activating the same checkbox a second time turns martial law off.
            host.Activate("Enable Martial Law");
            host.Frames(1);

            Assert.Empty(Soldiers());
            // Only the player's own Crusader may remain in the world.
            Assert.Equal(new[] { own }, World.GetAllVehicles());
            Assert.False(PoliceSuppressed());
        }
    }
}
