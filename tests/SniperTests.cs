/*
 * Tests rooftop snipers around a fixed rooftop point where the player is placed. Snipers appear
 * within 100 units once the wanted level reaches the minimum, carry blips when enabled and fight
 * the player. They leave when the wanted level drops below the minimum or the player dies. A
 * sniper is any ped whose current weapon is the sniper rifle.
 */
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using Xunit;

namespace EPR.Tests
{
    public class SniperTests
    {
        /// <summary>
        /// The player's position; one sniper is expected right at it and every other within 100
        /// units.
        /// </summary>
        static readonly Vector3 Rooftop = new Vector3(-1041.913f, -2533.781f, 30.457f);

        static Ped[] Snipers() => World.GetAllPeds().Where(p => p.Weapons.Current.Hash == WeaponHash.SniperRifle).ToArray();

        static Host StartSnipers(params string[] options)
        {
            Host host = new Host(scene: () => Game.Player.Character.Position = Rooftop);
            host.OpenMenu("Optional Configurations", "Rooftop Snipers");
            host.Activate("Enable Rooftop Snipers");
            foreach (string option in options)
            {
                host.Activate(option);
            }
            return host;
        }

        [Fact]
        public void SnipersWithBlipsAppearOnNearbyRooftopsAtTheMinimumWantedLevel()
        {
            Host host = StartSnipers("Enable Blips");
            // Four stars meets the default minimum, while three does not, as the next test shows.
            Game.Player.WantedLevel = 4;
            host.Frames(200);

            Ped[] snipers = Snipers();
            Assert.NotEmpty(snipers);
            Assert.Contains(snipers, s => s.Position.DistanceTo(Rooftop) < 1f);
            Assert.All(snipers, s => Assert.True(s.Position.DistanceTo(Rooftop) <= 100f));
            Assert.All(snipers, s => Assert.Equal("Sniper", s.AttachedBlip.Name));

            // After its tasks are cleared, the first sniper must be put back into combat within
            // one frame.
            snipers[0].Task.ClearAll();
            host.Frames(1);
            Assert.True(snipers[0].IsInCombatAgainst(Game.Player.Character));
        }

        [Fact]
        public void NoSnipersBelowTheMinimumWantedLevel()
        {
            Host host = StartSnipers();
            Game.Player.WantedLevel = 3;
            host.Frames(100);
            Assert.Empty(Snipers());

            // One Left press lowers Min Wanted Level to the current three stars.
            host.Press("Min Wanted Level", Keys.Left);
            host.Frames(100);

            Assert.NotEmpty(Snipers());
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SnipersGoWhenTheWantedLevelDropsOrThePlayerDies(bool dies)
        {
            Host host = StartSnipers();
            Game.Player.WantedLevel = 4;
            host.Frames(200);
            Ped[] snipers = Snipers();
            Assert.NotEmpty(snipers);
            Assert.All(snipers, s => Assert.True(s.IsInCombatAgainst(Game.Player.Character)));

            if (dies)
            {
                Game.Player.Character.Health = 0;
            }
            else
            {
                Game.Player.WantedLevel = 3;
            }
            // Either ending must remove every sniper within one frame.
            host.Frames(1);

            Assert.All(snipers, s => Assert.False(s.Exists));
        }
    }
}
