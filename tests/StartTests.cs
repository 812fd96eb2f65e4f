/*
 * Checks what starting the mod does to a scene built before it: the initialization notice is shown
 * last, the persistent police car and officer are deleted, and a live officer loses his police
 * blip but stays in the world.
 */
using System.Linq;
using GTA;
using GTA.Math;
using GTA.UI;
using Xunit;

namespace EPR.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsInitializedAndRemovesWhatAnEarlierLoadLeft()
        {
            Vehicle staleCar = null;
            Ped staleCop = null;
            Ped cop = null;
            new Host(scene: () =>
            {
                staleCar = World.CreateVehicle(VehicleHash.Police, new Vector3(50f, 0f, 0f));
                staleCar.IsPersistent = true;
                staleCop = World.CreatePed(PedHash.Cop01SMY, new Vector3(52f, 0f, 0f));
                staleCop.IsPersistent = true;
                cop = World.CreatePed(PedHash.Cop01SFY, new Vector3(10f, 0f, 0f));
                // A police car dot blip on an ordinary cop; it must be removed while the cop
                // stays.
                cop.AddBlip().Sprite = BlipSprite.PoliceCarDot;
            });

            Assert.Equal("Evolved Police Response V1.2, Initialized! Mod By DraviTra.", Notification.Shown.Last());
            Assert.False(staleCar.Exists);
            Assert.False(staleCop.Exists);
            Assert.True(cop.Exists);
            Assert.Null(cop.AttachedBlip);
        }
    }
}
