/*
 * Holds per-player state for a gameplay session: an ID, an input type, a ready flag, the chosen
 * character, a main item and an inventory of float counts keyed by item name. The inventory
 * setters and SetMainItem raise ShouldUpdateHud, which can be read and cleared through its public
 * property. Static members keep one shared, ordered roster of playable character names, and the
 * Next and Prev lookups cycle through that roster. AddAvailableCharactersToPlayAs must run before
 * either lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace DraroNix
{
    public class LWPlayer
    {
        public int PlayerID
        {
            get { return m_intPlayerID; }
        }
        public LWDefs.INPUT_TYPE InputType
        {
            get {
                // In the debug mode where the lead player drives everyone, every other player
                // reports the lead player's input type instead of its own. The stored value is not
                // changed, so it is used again once the mode is off.
                if (LWEngine.DebugMode_LeadPlayerControlsAllPlayers && m_intPlayerID != LWGameplaySession.LeadPlayerIndex)
                {
                    return LWGameplaySession.GetLeadPlayerPlayerInputType();
                }
                return m_inputType;
            }
            set { m_inputType = value; }
        }
        public bool IsReadyToPlay
        {
            get { return m_bIsReadyToPlay; }
            set { m_bIsReadyToPlay = value; }
        }
        public string SelectedCharacterToPlayAs
        {
            get { return m_strSelectedCharacterToPlayAs; }
            set { m_strSelectedCharacterToPlayAs = value; }
        }


        public string MainItem
        {
            get { return m_strMainItem; }
        }
        public bool ShouldUpdateHud
        {
            get { return m_bShouldUpdateHud; }
            set { m_bShouldUpdateHud = value; }
        }
        public LWPlayer(int intIDIn)
        {
            m_intPlayerID = intIDIn;
            // The input type starts as INVALID until it is assigned, and the inventory starts
            // empty. m_strMainItem is left null until SetMainItem runs.
            m_inputType = LWDefs.INPUT_TYPE.INVALID;
            m_bIsReadyToPlay = false;
            m_colorOfPlayer = Color.Transparent;
            m_mapInventory = new Dictionary<string, float>();
            m_strSelectedCharacterToPlayAs = "";

            // Starts true so the HUD is drawn for a brand-new player.
            m_bShouldUpdateHud = true;
        }

        public void SetInventory(string strItemNameIn, float fItemCountIn)
        {
            // Replaces any existing count, where AddToInventory would add to it.
            m_mapInventory[strItemNameIn] = fItemCountIn;
            ShouldUpdateHud = true;
        }

        public void AddToInventory(string strItemNameIn, float fItemCountIn)
        {
            // A missing item starts at the given count; otherwise the amount is added. A negative
            // amount lowers the count, e.g. 5 plus -2 leaves 3.
            if(!m_mapInventory.ContainsKey(strItemNameIn))
            {
                m_mapInventory[strItemNameIn] = fItemCountIn;
            }
            else
            {
                m_mapInventory[strItemNameIn] += fItemCountIn;
            }
            ShouldUpdateHud = true;
        }

        public bool IsItemInInventory(string strItemNameIn)
        {
            // An item whose count has fallen to zero or below counts as absent, even though its
            // key stays in the map.
            if (!m_mapInventory.ContainsKey(strItemNameIn) ||
                m_mapInventory[strItemNameIn] <= 0.0f)
            {
                return false;
            }

            return true;
        }

        public void SetMainItem(string strItemNameIn)
        {
            m_strMainItem = strItemNameIn;
            ShouldUpdateHud = true;
        }

        public float GetItemCountFromInventory(string strItemNameIn)
        {
            // A missing item reads as 0 rather than throwing, so callers need not check
            // IsItemInInventory first. A stored negative count is returned as it is.
            if (!m_mapInventory.ContainsKey(strItemNameIn))
            {
                return 0.0f;
            }

            return m_mapInventory[strItemNameIn];
        }

        // Will be used for things like remapping items gem1_item -> gems_collected.
        // strItemName1 = the item you want to transfer.
        // strItemName2 = the item that will receive the value.
        public void TransferAllInventory(string strItemName1, string strItemName2, bool bRemoveFromSource)
        {
            // If the source is absent nothing happens, and the destination is not created.
            if(!m_mapInventory.ContainsKey(strItemName1))
            {
                return;
            }

            if(!m_mapInventory.ContainsKey(strItemName2))
            {
                m_mapInventory.Add(strItemName2, 0.0f);
            }

            // Example: a source of 3 and a destination of 2 leave the destination at 5. With
            // bRemoveFromSource the source is then set to 0, but its key is kept.
            m_mapInventory[strItemName2] += m_mapInventory[strItemName1];

            if(bRemoveFromSource)
            {
                m_mapInventory[strItemName1] = 0.0f;
            }
        }

        public void AdvanceCombo(string strComboEntryIn)
        {
            // Forwards to the session-wide combo state; none of the player's own data is touched.
            LWGameplaySession.AdvanceCombo(strComboEntryIn);
        }

        /// <summary>
        /// Ordered list of character template names, and its order decides what Next and Prev
        /// return. It is created on the first add and is null before then.
        /// </summary>
        static List<string> g_astrAvailableCharactersToPlayAs;
        public static void AddAvailableCharactersToPlayAs(string strTemplateNameIn)
        {
            if(g_astrAvailableCharactersToPlayAs == null)
            {
                g_astrAvailableCharactersToPlayAs = new List<string>();
            }

            if (g_mapbIsAvailableCharacterAvailable == null)
            {
                g_mapbIsAvailableCharacterAvailable = new Dictionary<string, bool>();
            }


            // A duplicate name is appended again, and the lookups match its first occurrence.
            g_astrAvailableCharactersToPlayAs.Add(strTemplateNameIn);
            g_mapbIsAvailableCharacterAvailable[strTemplateNameIn] = true;
        }

        /// <summary>
        /// Per-name flag, set to true on every add.
        /// </summary>
        static Dictionary<string, bool> g_mapbIsAvailableCharacterAvailable;
        

        public static string GetNextAvailableCharactersToPlayAs(string strCurrent)
        {
            int intCurrentIndex = LWDefs.INVALID_DATA;

            // Finds the first position of strCurrent; an unknown name returns "".
            for(int i = 0; i < g_astrAvailableCharactersToPlayAs.Count(); i++)
            {
                if(g_astrAvailableCharactersToPlayAs[i] == strCurrent)
                {
                    intCurrentIndex = i;
                    break;
                }
            }

            if(intCurrentIndex == LWDefs.INVALID_DATA)
            {
                return "";
            }

            // Go thru all available characters once
            for(int i=intCurrentIndex+1; i!=intCurrentIndex; i++)
            {
                if(i >= g_astrAvailableCharactersToPlayAs.Count())
                {
                    i = -1;
                    continue;
                }

                return g_astrAvailableCharactersToPlayAs[i];
            }

            return "";
        }

        public static string GetPrevAvailableCharactersToPlayAs(string strCurrent)
        {
            int intCurrentIndex = LWDefs.INVALID_DATA;

            for (int i = 0; i < g_astrAvailableCharactersToPlayAs.Count(); i++)
            {
                if (g_astrAvailableCharactersToPlayAs[i] == strCurrent)
                {
                    intCurrentIndex = i;
                    break;
                }
            }

            if (intCurrentIndex == LWDefs.INVALID_DATA)
            {
                return "";
            }

            // Go thru all available characters once
            for (int i = intCurrentIndex - 1; i != intCurrentIndex; i--)
            {
                if (i < 0)
                {
                    i = g_astrAvailableCharactersToPlayAs.Count();
                    continue;
                }

                return g_astrAvailableCharactersToPlayAs[i];
            }

            return "";
        }

        protected int m_intPlayerID;
        protected LWDefs.INPUT_TYPE m_inputType;
        protected bool m_bIsReadyToPlay;
        protected Color m_colorOfPlayer;
        protected string m_strSelectedCharacterToPlayAs;
        protected Dictionary<string, float> m_mapInventory;
        protected string m_strMainItem;

        /// <summary>
        /// Dirty flag raised by the inventory and main-item setters; nothing in this class clears
        /// it.
        /// </summary>
        protected bool m_bShouldUpdateHud;

    }
}
