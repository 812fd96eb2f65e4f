/*
 * Checks the overhauled weapons option: which weapon each force gets per wanted level, the delay
 * before it is given, the switch when stars rise, and a weapon chosen in the menu. StartWeapons
 * creates one ped of the given model 30 units from the player and enables the option. The ped is
 * passed out through a local because a lambda cannot assign an out parameter.
 */
using System.Windows.Forms;
using GTA;
using GTA.Math;
using Xunit;

namespace EPR.Tests
{
    public class WeaponTests
    {
        static Host StartWeapons(PedHash model, out Ped cop)
        {
            Ped created = null;
            Host host = new Host(scene: () => created = World.CreatePed(model, new Vector3(30f, 0f, 0f)));
            cop = created;
            host.OpenMenu("Optional Configurations", "Overhauled Weapons");
            host.Activate("Enable Overhauled Weapons");
            return host;
        }

        [Fact]
        public void LspdOfficerGetsThePistolAtOneStarAndTheSmgAtThree()
        {
            Host host = StartWeapons(PedHash.Cop01SMY, out Ped cop);
            Game.Player.WantedLevel = 1;
            // Weapons arrive after 170 frames of being wanted but by 190.
            host.Frames(170);
            Assert.Equal(WeaponHash.Unarmed, cop.Weapons.Current.Hash);
            host.Frames(20);
            Assert.Equal(WeaponHash.Pistol, cop.Weapons.Current.Hash);

            Game.Player.WantedLevel = 3;
            // An already armed officer is rearmed within one frame of the rise to three stars.
            host.Frames(1);

            Assert.Equal(WeaponHash.SMG, cop.Weapons.Current.Hash);
        }

        [Theory]
        [InlineData(PedHash.Sheriff01SFY, 4, WeaponHash.SMG)]
        [InlineData(PedHash.Swat01SMY, 1, WeaponHash.CarbineRifle)]
        [InlineData(PedHash.Swat01SMY, 5, WeaponHash.CarbineRifleMk2)]
        [InlineData(PedHash.Marine01SMY, 3, WeaponHash.ServiceCarbine)]
        [InlineData(PedHash.FibSec01, 5, WeaponHash.Pistol)]
        public void EachForceGetsItsWeaponForTheWantedLevel(PedHash model, int wantedLevel, WeaponHash weapon)
        {
            Host host = StartWeapons(model, out Ped cop);
            Game.Player.WantedLevel = wantedLevel;
            host.Frames(190);

            Assert.Equal(weapon, cop.Weapons.Current.Hash);
        }

        [Fact]
        public void WeaponChosenInTheMenuIsGiven()
        {
            Host host = StartWeapons(PedHash.Cop01SFY, out Ped cop);
            host.Activate("LS Cops >");
            // One Right press moves the one-star LS Cops choice from Pistol to Pistol Mk2, which
            // the female officer then receives.
            host.Press("1 Star Wanted", Keys.Right);
            Assert.Equal("1 Star Wanted <Pistol Mk2>", host.Item("1 Star Wanted"));
            Game.Player.WantedLevel = 1;
            host.Frames(190);

            Assert.Equal(WeaponHash.PistolMk2, cop.Weapons.Current.Hash);
        }
    }
}
