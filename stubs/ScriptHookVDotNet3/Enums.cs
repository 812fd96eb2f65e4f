// Stand-in for ScriptHookVDotNet v3 (GTA V): the enums the mod names, with the game's values.
namespace GTA
{
    /// <summary>
    /// Plain enums with no behaviour; two names with the same value, such as Policeb and PoliceB,
    /// compare equal.
    /// </summary>
    public enum WeaponHash : uint
    {
        Unarmed = 0xA2719263, Nightstick = 0x678B81B1, Bat = 0x958A4A8F, Hatchet = 0xF9DCBF2D, StoneHatchet = 0x3813FC08,
        StunGun = 0x3656C8C1, Revolver = 0xC1B3C3D1, RevolverMk2 = 0xCB96392F, NavyRevolver = 0x917F6C8C,
        DoubleActionRevolver = 0x97EA20B8, Pistol = 0x1B06D571, PistolMk2 = 0xBFE256D4, CombatPistol = 0x5EF9FEC4,
        SNSPistol = 0xBFD21232, SNSPistolMk2 = 0x88374054, Pistol50 = 0x99AEEB3B, APPistol = 0x22D8FE39, SMG = 0x2BE6766B,
        SMGMk2 = 0x78A97CD0, MicroSMG = 0x13532244, MiniSMG = 0xBD248B55, AssaultSMG = 0xEFE7E2DF, CombatPDW = 0x0A3D4D34,
        CarbineRifle = 0x83BF0278, CarbineRifleMk2 = 0xFAD1F1C9, AssaultRifle = 0xBFEFFF6D, AssaultRifleMk2 = 0x394F415C,
        SpecialCarbine = 0xC0A3098D, SpecialCarbineMk2 = 0x969C3D67, BullpupRifle = 0x7F229F94, BullpupRifleMk2 = 0x84D6FAFD,
        AdvancedRifle = 0xAF113F99, ServiceCarbine = 0xD1D5F52B, TacticalRifle = 0xD1D5F52B,
        MilitaryRifle = 0x9D1F17E6, HeavyRifle = 0xC78D71B4, AssaultShotgun = 0xE284C527, CombatShotgun = 0x05A96BA4,
        BullpupShotgun = 0x9D61E50F, HeavyShotgun = 0x3AABBBAA, PumpShotgun = 0x1D073A89, PumpShotgunMk2 = 0x555AF99A,
        MG = 0x9D07F764, CombatMG = 0x7FD62962, CombatMGMk2 = 0xDBBD7280, GrenadeLauncher = 0xA284510B, RPG = 0xB1CA77B1,
        Railgun = 0x6D544C99, Minigun = 0x42BF8A85, UnholyHellbringer = 0x476BF155, Widowmaker = 0xB62D1F67,
        SniperRifle = 0x05FC3C11,
    }

    public enum PedHash : uint
    {
        Cop01SFY = 368603149, Cop01SMY = 1581098148, Sheriff01SFY = 1096929346, Sheriff01SMY = 2974087609,
        Swat01SMY = 2374966032, Hwaycop01SMY = 1939545845, FibOffice01SMM = 3988550982, FibOffice02SMM = 653289389,
        FibSec01 = 1558115333, FibSec01SMM = 2072724299, Marine01SMM = 4074414829, Marine01SMY = 1702441027,
        Marine02SMM = 4028996995, Marine02SMY = 1490458366, Marine03SMY = 1925237458,
    }

    public enum VehicleHash : uint
    {
        Police = 2046537925, Police2 = 2667966721, Police3 = 1912215274, Police4 = 2321795001,
        Policeb = 4260343491, PoliceB = 4260343491, Sheriff = 2611638396, Sheriff2 = 1922257928,
        Riot = 3089277354, FBI = 1127131465, FBI2 = 2647026068, Crusader = 321739290, Barracks = 3471458123,
    }

    public enum BlipSprite { Standard = 1, PoliceCarDot = 42, Enemy = 270, Dispatch = 526 }

    public enum BlipColor { White, Red, Green, Blue, RadarCop }

    public enum VehicleSeat { Any = -2, Driver = -1, Passenger = 0 }

    public enum VehicleLockStatus { None, Unlocked, Locked, LockedForPlayer }

    public enum DrivingStyle { Normal = 786603 }

    public enum VehicleDrivingFlags { None = 0, StopAtTrafficLights = 128 }

    public enum EnterVehicleFlags { None = 0 }

    public enum IntersectFlags { Map = 1 }

    public enum FiringPattern : uint { Default }
}
