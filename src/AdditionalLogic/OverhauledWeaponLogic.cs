/*
 * Keeps a set of living law-enforcement peds and forces each one to hold the weapon set for its
 * model group and the player's current wanted level. OnTick drives everything: on every active
 * tick it calls UpdatePolice on the tracked set, and on every 180th active tick AddAllPolice
 * rescans the world to add new matching peds and drop dead or unlisted ones. The set
 * currentcoppeds is the only state the two methods share, so a cop that spawns between rescans is
 * not re-armed until the next rescan. Any exception sets SysFailSafe, which stops all further work
 * in OnTick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GTA;
using GTA.Math;
using GTA.UI;
using GTA.Native;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace EPR.AdditionalLogic
{
    class OverhauledWeaponLogic
    {
        /// <summary>
        /// Master switch checked by OnTick. While it is false nothing is tracked or re-armed, and
        /// Counter does not advance.
        /// </summary>
        internal bool SysEnabled = false;
        /// <summary>
        /// When true, the logic also runs while the game reports an active mission; otherwise an
        /// active mission pauses it.
        /// </summary>
        internal bool SysEnabledDuringMissions = false;
        /// <summary>
        /// Set by the catch in OnTick after any exception. Once it is true OnTick does nothing, and
        /// nothing in this class clears it.
        /// </summary>
        internal bool SysFailSafe = false;

        /// <summary>
        /// Weapon table with one field per wanted level from one to five for each of five model
        /// groups, read only by UpdatePolice. The OneStar fields also apply at wanted level zero,
        /// because the lowest tier in UpdatePolice is a plain else.
        /// </summary>
        internal WeaponHash OneStarCopHash = WeaponHash.Pistol;
        internal WeaponHash TwoStarCopHash = WeaponHash.Pistol;
        internal WeaponHash ThreeStarCopHash = WeaponHash.SMG;
        internal WeaponHash FourStarCopHash = WeaponHash.SMG;
        internal WeaponHash FiveStarCopHash = WeaponHash.SMG;

        internal WeaponHash OneStarSheriffHash = WeaponHash.Pistol;
        internal WeaponHash TwoStarSheriffHash = WeaponHash.Pistol;
        internal WeaponHash ThreeStarSheriffHash = WeaponHash.SMG;
        internal WeaponHash FourStarSheriffHash = WeaponHash.SMG;
        internal WeaponHash FiveStarSheriffHash = WeaponHash.SMG;

        /// <summary>
        /// The NOOSE fields apply only to the Swat01SMY model, so changing one affects only that
        /// model at that wanted level.
        /// </summary>
        internal WeaponHash OneStarNOOSEHash = WeaponHash.CarbineRifle;
        internal WeaponHash TwoStarNOOSEHash = WeaponHash.CarbineRifle;
        internal WeaponHash ThreeStarNOOSEHash = WeaponHash.CarbineRifle;
        internal WeaponHash FourStarNOOSEHash = WeaponHash.CarbineRifle;
        internal WeaponHash FiveStarNOOSEHash = WeaponHash.CarbineRifleMk2;

        /// <summary>
        /// The Military fields apply to the five Marine models tested in UpdatePolice.
        /// </summary>
        internal WeaponHash OneStarMilitaryHash = WeaponHash.TacticalRifle;
        internal WeaponHash TwoStarMilitaryHash = WeaponHash.TacticalRifle;
        internal WeaponHash ThreeStarMilitaryHash = WeaponHash.TacticalRifle;
        internal WeaponHash FourStarMilitaryHash = WeaponHash.TacticalRifle;
        internal WeaponHash FiveStarMilitaryHash = WeaponHash.TacticalRifle;

        /// <summary>
        /// The OtherPolice fields cover every tracked model that is not matched as cop, sheriff,
        /// SWAT or marine. This includes the FIB models and the two entries given as raw numeric
        /// hashes in CopPedHash.
        /// </summary>
        internal WeaponHash OneStarOtherPoliceHash = WeaponHash.Pistol;
        internal WeaponHash TwoStarOtherPoliceHash = WeaponHash.Pistol;
        internal WeaponHash ThreeStarOtherPoliceHash = WeaponHash.Pistol;
        internal WeaponHash FourStarOtherPoliceHash = WeaponHash.Pistol;
        internal WeaponHash FiveStarOtherPoliceHash = WeaponHash.Pistol;

        /// <summary>
        /// Peds currently being re-armed. Only AddAllPolice adds to it or prunes it, and
        /// UpdatePolice reads it on every active tick.
        /// </summary>
        HashSet<Ped> currentcoppeds = new HashSet<Ped>();
        /// <summary>
        /// Models that make a ped eligible for tracking. A model added here without its own branch
        /// in UpdatePolice gets the OtherPolice weapons.
        /// </summary>
        internal HashSet<PedHash> CopPedHash = new HashSet<PedHash>()
        {
            PedHash.Cop01SFY,
            PedHash.Cop01SMY,
            PedHash.Sheriff01SFY,
            PedHash.Sheriff01SMY,
            PedHash.Swat01SMY,
            PedHash.FibOffice01SMM,
            PedHash.FibOffice02SMM,
            PedHash.FibSec01,
            PedHash.FibSec01SMM,
            unchecked((PedHash)(-163714847)),
            (PedHash)988062523,
            PedHash.Marine01SMY,
            PedHash.Marine01SMM,
            PedHash.Marine02SMY,
            PedHash.Marine02SMM,
            PedHash.Marine03SMY
        };

        /// <summary>
        /// Counts active ticks since the last rescan. Ticks that are paused, loading, disabled or
        /// failed do not advance it.
        /// </summary>
        int Counter = 0;

        internal OverhauledWeaponLogic()
        {

        }

        internal void OnTick(object sender, EventArgs e)
        {
            if (!SysFailSafe)
            {
                try
                {
                    // Same as SysEnabled && (!Game.IsMissionActive || SysEnabledDuringMissions).
                    if ((SysEnabled == true && Game.IsMissionActive == false) || (SysEnabled == true && SysEnabledDuringMissions == true))
                    {
                        if (Game.IsPaused == false && Game.IsLoading == false)
                        {
                            // Re-arming runs before the rescan, so peds found on the 180th tick
                            // are first armed on the following tick.
                            UpdatePolice();
                            Counter++;

                            // The rescan walks every ped in the world, so it is throttled. Counter
                            // climbs from 1 to 180 and then resets to 0, which gives one rescan
                            // per 180 active ticks.
                            if (Counter >= 180)
                            {
                                Counter = 0;
                                AddAllPolice();
                            }
                        }
                    }
                }
                catch (Exception excep)
                {
                    // The flag is set before the notifications, so later ticks skip the work even
                    // if showing them fails.
                    SysFailSafe = true;
                    // The stack trace appears as an in-game notification. It is followed by a
                    // request to report it and a notice that this logic stays off until the mod is
                    // reloaded.
                    Notification.Show(excep.StackTrace.ToString());
                    Notification.Show("~y~Error Occurred, Please report this to DraviTra, the developer of the mod!");
                    Notification.Show("Mod Crash Prevention has been activated: Permanently Disabling Overhauled Weapon Logic For This Session. Reload the mod or restart the game to re-enable.");
                }
            }
        }

        /// <summary>
        /// Rescans the world in two passes. The first pass adds each living ped whose model is in
        /// CopPedHash and is not already tracked. The second pass collects tracked entries that are
        /// null, dead or no longer a listed model into a separate set and removes them afterwards,
        /// because a HashSet cannot be modified while a foreach is enumerating it.
        /// </summary>
        void AddAllPolice()
        {
            foreach (Ped p in World.GetAllPeds())
            {
                if (p!= null)
                {
                    // The Contains check keeps a ped from being added twice, and the liveness
                    // check keeps corpses out of the set.
                    if (currentcoppeds.Contains(p) == false && p.IsAlive == true)
                    {
                        if (CopPedHash.Contains((PedHash)p.Model))
                        {
                            currentcoppeds.Add(p);
                        }
                    }              
                }

            }

            HashSet<Ped> removelistcoppeds = new HashSet<Ped>();
            foreach (Ped p in currentcoppeds)
            {
                if (p != null)
                {
                    if (p.IsAlive == false)
                    {
                        removelistcoppeds.Add(p);
                    }

                    // A ped can meet both conditions. Because removelistcoppeds is a HashSet, the
                    // second Add has no effect.
                    if (CopPedHash.Contains((PedHash)p.Model) == false)
                    {
                        removelistcoppeds.Add(p);
                    }
                }
                else
                {
                    // Null entries are pruned as well, so UpdatePolice's null check rarely has
                    // anything to skip.
                    removelistcoppeds.Add(p);
                }
            }
            foreach (Ped p in removelistcoppeds)
            {
                currentcoppeds.Remove(p);
            }

        }

        /// <summary>
        /// For each tracked ped, picks a tier from the wanted level (five or more, four, three,
        /// two, otherwise) and a group from the model. It gives the weapon only if the ped's
        /// current weapon differs. For example, at wanted level 3 a Sheriff01SMY holding a pistol
        /// is given ThreeStarSheriffHash (SMG by default) with 9999 rounds. On later ticks its
        /// current weapon already matches, so nothing more is given until the wanted level changes
        /// or the ped switches weapons.
        /// </summary>
        void UpdatePolice()
        {
            foreach (Ped p in currentcoppeds)
            {
                if (p != null)
                {

                    // Tiers are tested from highest down, so any wanted level of five or more uses
                    // the FiveStar fields.
                    if (Game.Player.WantedLevel >=5)
                    {
                        if (p.Model == PedHash.Cop01SFY || p.Model == PedHash.Cop01SMY)
                        {
                            if (p.Weapons.Current.Hash != FiveStarCopHash)
                            {
                                // The check compares the weapon in hand, so a ped that switches
                                // away from its assigned weapon is given that weapon again on the
                                // next tick.
                                p.Weapons.Give(FiveStarCopHash, 9999, true, true);
                            }
                        }
                        else if (p.Model == PedHash.Sheriff01SFY || p.Model == PedHash.Sheriff01SMY)
                        {
                            if (p.Weapons.Current.Hash != FiveStarSheriffHash)
                            {
                                p.Weapons.Give(FiveStarSheriffHash, 9999, true, true);
                            }
                        }
                        else if (p.Model == PedHash.Swat01SMY)
                        {
                            if (p.Weapons.Current.Hash != FiveStarNOOSEHash)
                            {
                                p.Weapons.Give(FiveStarNOOSEHash, 9999, true, true);
                            }
                        }
                        else if (p.Model == PedHash.Marine01SMM || p.Model == PedHash.Marine01SMY || p.Model == PedHash.Marine02SMM || p.Model == PedHash.Marine02SMY || p.Model == PedHash.Marine03SMY)
                        {
                            if (p.Weapons.Current.Hash != FiveStarMilitaryHash)
                            {
                                p.Weapons.Give(FiveStarMilitaryHash, 9999, true, true);
                            }
                        }
                        else
                        {
                            if (p.Weapons.Current.Hash != FiveStarOtherPoliceHash)
                            {
                                p.Weapons.Give(FiveStarOtherPoliceHash, 9999, true, true);
                            }
                        }
                    }
                    else if (Game.Player.WantedLevel >= 4)
                    {
                        if (p.Model == PedHash.Cop01SFY || p.Model == PedHash.Cop01SMY)
                        {
                            if (p.Weapons.Current.Hash != FourStarCopHash)
                            {
                                p.Weapons.Give(FourStarCopHash, 9999, true, true);
                            }
                        }
                        else if (p.Model == PedHash.Sheriff01SFY || p.Model == PedHash.Sheriff01SMY)
                        {
                            if (p.Weapons.Current.Hash != FourStarSheriffHash)
                            {
                                p.Weapons.Give(FourStarSheriffHash, 9999, true, true);
                            }
                        }
                        else if (p.Model == PedHash.Swat01SMY)
                        {
                            if (p.Weapons.Current.Hash != FourStarNOOSEHash)
                            {
                                p.Weapons.Give(FourStarNOOSEHash, 9999, true, true);
                            }
                        }
                        else if (p.Model == PedHash.Marine01SMM || p.Model == PedHash.Marine01SMY || p.Model == PedHash.Marine02SMM || p.Model == PedHash.Marine02SMY || p.Model == PedHash.Marine03SMY)
                        {
                            if (p.Weapons.Current.Hash != FourStarMilitaryHash)
                            {
                                p.Weapons.Give(FourStarMilitaryHash, 9999, true, true);
                            }
                        }
                        else
                        {
                            if (p.Weapons.Current.Hash != FourStarOtherPoliceHash)
                            {
                                p.Weapons.Give(FourStarOtherPoliceHash, 9999, true, true);
                            }
                        }
                    }
                    else if (Game.Player.WantedLevel >= 3)
                    {
                        if (p.Model == PedHash.Cop01SFY || p.Model == PedHash.Cop01SMY)
                        {
                            if (p.Weapons.Current.Hash != ThreeStarCopHash)
                            {
                                p.Weapons.Give(ThreeStarCopHash, 9999, true, true);
                            }
                        }
                        else if (p.Model == PedHash.Sheriff01SFY || p.Model == PedHash.Sheriff01SMY)
                        {
                            if (p.Weapons.Current.Hash != ThreeStarSheriffHash)
                            {
                                p.Weapons.Give(ThreeStarSheriffHash, 9999, true, true);
                            }
                        }
                        else if (p.Model == PedHash.Swat01SMY)
                        {
                            if (p.Weapons.Current.Hash != ThreeStarNOOSEHash)
                            {
                                p.Weapons.Give(ThreeStarNOOSEHash, 9999, true, true);
                            }
                        }
                        else if (p.Model == PedHash.Marine01SMM || p.Model == PedHash.Marine01SMY || p.Model == PedHash.Marine02SMM || p.Model == PedHash.Marine02SMY || p.Model == PedHash.Marine03SMY)
                        {
                            if (p.Weapons.Current.Hash != ThreeStarMilitaryHash)
                            {
                                p.Weapons.Give(ThreeStarMilitaryHash, 9999, true, true);
                            }
                        }
                        else
                        {
                            if (p.Weapons.Current.Hash != ThreeStarOtherPoliceHash)
                            {
                                p.Weapons.Give(ThreeStarOtherPoliceHash, 9999, true, true);
                            }
                        }
                    }
                    else if (Game.Player.WantedLevel >= 2)
                    {
                        if (p.Model == PedHash.Cop01SFY || p.Model == PedHash.Cop01SMY)
                        {
                            if (p.Weapons.Current.Hash != TwoStarCopHash)
                            {
                                p.Weapons.Give(TwoStarCopHash, 9999, true, true);
                            }
                        }
                        else if (p.Model == PedHash.Sheriff01SFY || p.Model == PedHash.Sheriff01SMY)
                        {
                            if (p.Weapons.Current.Hash != TwoStarSheriffHash)
                            {
                                p.Weapons.Give(TwoStarSheriffHash, 9999, true, true);
                            }
                        }
                        else if (p.Model == PedHash.Swat01SMY)
                        {
                            if (p.Weapons.Current.Hash != TwoStarNOOSEHash)
                            {
                                p.Weapons.Give(TwoStarNOOSEHash, 9999, true, true);
                            }
                        }
                        else if (p.Model == PedHash.Marine01SMM || p.Model == PedHash.Marine01SMY || p.Model == PedHash.Marine02SMM || p.Model == PedHash.Marine02SMY || p.Model == PedHash.Marine03SMY)
                        {
                            if (p.Weapons.Current.Hash != TwoStarMilitaryHash)
                            {
                                p.Weapons.Give(TwoStarMilitaryHash, 9999, true, true);
                            }
                        }
                        else
                        {
                            if (p.Weapons.Current.Hash != TwoStarOtherPoliceHash)
                            {
                                p.Weapons.Give(TwoStarOtherPoliceHash, 9999, true, true);
                            }
                        }
                    }
                    else
                    {
                        // Wanted levels zero and one land here, so tracked peds are kept on the
                        // OneStar weapons even when the player is not wanted.
                        if (p.Model == PedHash.Cop01SFY || p.Model == PedHash.Cop01SMY)
                        {
                            if (p.Weapons.Current.Hash != OneStarCopHash)
                            {
                                p.Weapons.Give(OneStarCopHash, 9999, true, true);
                            }
                        }
                        else if (p.Model == PedHash.Sheriff01SFY || p.Model == PedHash.Sheriff01SMY)
                        {
                            if (p.Weapons.Current.Hash != OneStarSheriffHash)
                            {
                                p.Weapons.Give(OneStarSheriffHash, 9999, true, true);
                            }
                        }
                        else if (p.Model == PedHash.Swat01SMY)
                        {
                            if (p.Weapons.Current.Hash != OneStarNOOSEHash)
                            {
                                p.Weapons.Give(OneStarNOOSEHash, 9999, true, true);
                            }
                        }
                        else if (p.Model == PedHash.Marine01SMM || p.Model == PedHash.Marine01SMY || p.Model == PedHash.Marine02SMM || p.Model == PedHash.Marine02SMY || p.Model == PedHash.Marine03SMY)
                        {
                            if (p.Weapons.Current.Hash != OneStarMilitaryHash)
                            {
                                p.Weapons.Give(OneStarMilitaryHash, 9999, true, true);
                            }
                        }
                        else
                        {
                            if (p.Weapons.Current.Hash != OneStarOtherPoliceHash)
                            {
                                p.Weapons.Give(OneStarOtherPoliceHash, 9999, true, true);
                            }
                        }
                    }
                }
            }
        }

    }
}
