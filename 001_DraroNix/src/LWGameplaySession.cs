/*
 * Keeps session-wide game state in static fields: players keyed by ID, the combo manager, a shared
 * data pool, the set of roulette powerup item names, difficulty, continues and multiplayer flags.
 * Init creates the collections and must run before any other member, since the lookups dereference
 * them. LWPowerupObjData_Roulette copies the roulette item list when it is constructed, so items
 * should be added before a roulette is created. Scores are computed from each player's inventory
 * counts, and ranks compare those scores across the first four player IDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DraroNix
{
    /// <summary>
    /// Cycles through the roulette item names, one icon template per step, with its own countdown.
    /// </summary>
    public class LWPowerupObjData_Roulette
    {
        private LWBasicObject m_objIcon;

        /// <summary>
        /// Filled once from the session list in the constructor; later changes to the session list
        /// do not reach this instance.
        /// </summary>
        private List<string> m_astrIconTemplates;
        private int m_intCurIconIndex;

        private int m_intCountdownTimer;

        public LWBasicObject IconObject
        {
            get { return m_objIcon; }
            set { m_objIcon = value; }
        }

        public LWPowerupObjData_Roulette()
        {
            m_astrIconTemplates = new List<string>();
            for (int i = 0; i < LWGameplaySession.GetNumItemsInRoulettePowerupList(); i++)
            {
                m_astrIconTemplates.Add(LWGameplaySession.GetItemInRoulettePowerupListByIndex(i));
            }
            // GetNextIconTemplate increments before reading, so the first template returned is the
            // one after this starting index.
            m_intCurIconIndex = LWRandomizer.GetRandomNumber(m_astrIconTemplates.Count-1, 0);
        }

        /// <summary>
        /// Counts calls, not elapsed time. The counter starts at 0, so the first call drops it to
        /// -1 and returns true. After that it is reset to 100, and true comes back once every 101
        /// calls.
        /// </summary>
        public bool AdvanceTimer(GameTime gameTimeIn)
        {
            m_intCountdownTimer--;
            if (m_intCountdownTimer < 0)
            {
                m_intCountdownTimer = 100;
                return true;
            }
            return false;
        }

        public string GetNextIconTemplate()
        {
            // Wraps to the start: with 3 templates and the index at 2, the index goes to 3 and is
            // reset to 0. With an empty list, reading index 0 throws ArgumentOutOfRangeException.
            m_intCurIconIndex++;
            if (m_intCurIconIndex >= m_astrIconTemplates.Count())
            {
                m_intCurIconIndex = 0;
            }
            return m_astrIconTemplates[m_intCurIconIndex];
        }
    }

    /******************************************************************************
    *
    *  A general class for bundling up all the data needed for a single player
    *   gameplay session.  Includes references to player, combo manager, and 
    *   whatever else needs to be included that can't be accessed in any other 
    *   way from within LWGameScene (which is its most likely parent).
    *
    ******************************************************************************/
    public static class LWGameplaySession
    {
        // players
        private static Dictionary<int, LWPlayer> m_mapPlayers;
        /// <summary>
        /// Next ID to hand out; AddPlayer sets it to one past the ID just added.
        /// </summary>
        private static int m_intNextPlayerID;
        /// <summary>
        /// Used as a key into m_mapPlayers, so it holds a player ID.
        /// </summary>
        private static int m_intLeadPlayerIndex;

        // combo manager
        private static LWComboManager m_comboManager;

        // global shared object data pool
        private static LWDataPool g_dataPool;

        // roulette powerups
        private static Dictionary<string, bool> m_mapRoulettePowerupItems;

        // difficulty
        private static int m_intDifficulty;

        // continues
        private static int m_intRemainingContinues;

        // multiplayer settings
        private static bool m_bEnablePlayerArrows;

        // misc session info
        private static bool g_bIsVSMode;


        public static int NextPlayerID { get { return m_intNextPlayerID; } set { m_intNextPlayerID = value; } }
        public static int LeadPlayerIndex { get { return m_intLeadPlayerIndex; } set { m_intLeadPlayerIndex = value; } }

        public static LWComboManager ComboManager { get { return m_comboManager; } set { m_comboManager = value; } }

        public static LWDataPool GlobalDataPool { get { return g_dataPool; } }

        public static int RemainingContinues { get { return m_intRemainingContinues;  } set { m_intRemainingContinues = value;  } }

        public static bool EnablePlayerArrows { get { return m_bEnablePlayerArrows; } set { m_bEnablePlayerArrows = value; } }

        public static bool IsVSMode { get { return g_bIsVSMode; } set { g_bIsVSMode = value; } }

        /// <summary>
        /// Does not reset LeadPlayerIndex or IsVSMode; they keep their previous values.
        /// </summary>
        public static void Init()
        {
            m_intNextPlayerID = 0;

            m_mapPlayers = new Dictionary<int, LWPlayer>();

            m_comboManager = null;

            g_dataPool = new LWDataPool();

            m_mapRoulettePowerupItems = new Dictionary<string, bool>();

            m_intDifficulty = 0;

            m_intRemainingContinues = 2;

            m_bEnablePlayerArrows = true;
        }

        public static bool TogglePlayerArrows()
        {
            m_bEnablePlayerArrows = !m_bEnablePlayerArrows;

            return m_bEnablePlayerArrows;
        }
        
        public static void AddPlayer(LWPlayer playerIn)
        {
            // A player with an existing ID replaces the earlier one.
            m_mapPlayers[playerIn.PlayerID] = playerIn;

            // Follows the last add, not the highest ID: adding ID 3 and then ID 1 leaves the next
            // ID at 2.
            m_intNextPlayerID = playerIn.PlayerID + 1;
        }

		public static LWPlayer GetPlayer(int intIDIn)
		{
            if (m_mapPlayers.ContainsKey(intIDIn) == false)
            {
				return null;
			}			

			return m_mapPlayers[intIDIn];
		}

        public static int GetPlayerCount()
        {
            return m_mapPlayers.Count();
        }

        public static LWDefs.INPUT_TYPE GetPlayerInputType(int intIDIn)
        {
            if (m_mapPlayers.ContainsKey(intIDIn))
            {
                return m_mapPlayers[intIDIn].InputType;
            }

            // COUNT is returned as the "no such player" value.
            return LWDefs.INPUT_TYPE.COUNT;
        }

        public static LWDefs.INPUT_TYPE GetLeadPlayerPlayerInputType()
        {
            if (m_mapPlayers.ContainsKey(m_intLeadPlayerIndex))
            {
                return m_mapPlayers[m_intLeadPlayerIndex].InputType;
            }

            return LWDefs.INPUT_TYPE.COUNT;
        }

        public static LWPlayer GetNextOpenPlayer()
        {
            foreach (KeyValuePair<int, LWPlayer> player in m_mapPlayers)
            {
                // INVALID marks a slot with no input device yet; the first such slot in dictionary
                // enumeration order wins.
                if (player.Value.InputType == LWDefs.INPUT_TYPE.INVALID)
                {
                    return player.Value;
                }
            }

            return null;
        }

        public static bool AreAllPlayersReadyToPlay()
        {
            foreach (KeyValuePair<int, LWPlayer> player in m_mapPlayers)
            {
                // Players with no input type do not block readiness, so an empty map or one with
                // only open slots returns true.
                if (player.Value.IsReadyToPlay == false && player.Value.InputType != LWDefs.INPUT_TYPE.INVALID)
                {
                    return false;
                }
            }

            return true;
        }

        public static float CalcTotalPlayerItemInInventoryCount(string strItemNameIn)
        {
            float fCount = 0;

            foreach (KeyValuePair<int, LWPlayer> player in m_mapPlayers)
            {
                fCount += player.Value.GetItemCountFromInventory(strItemNameIn);
            }

            return fCount;
        }

        /// <summary>
        /// Unknown IDs score 0. Example: 3 Gift, 2 EnemiesKilled and 1 SundialsGrabbed give 3*2 +
        /// 2*4 + 1*6 = 20, and the int cast drops any fraction.
        /// </summary>
        public static int CalcPlayerScore(int intPlayerIndexIn)
        {
            LWPlayer player = GetPlayer(intPlayerIndexIn);
            if (player == null)
            {
                return 0;
            }

            // set = 2, ene = 4, sun = 6
            return (int)((player.GetItemCountFromInventory("Gift") * 2) +
                        (player.GetItemCountFromInventory("EnemiesKilled") * 4) +
                        (player.GetItemCountFromInventory("SundialsGrabbed") * 6));
        }
        
        /// <summary>
        /// Rank is 1 plus the number of ready players among IDs 0 to 3 whose score is strictly
        /// higher, so ties share a rank. With scores 30, 20, 20, both 20s rank 2. The player never
        /// outscores itself, and IDs 4 and above are never compared.
        /// </summary>
        public static int CalcPlayerRank(int intPlayerIndexIn)
        {
            int intRank = 1;
            int intPlayerScore = CalcPlayerScore(intPlayerIndexIn);

            for (int i = 0; i < 4; i++)
            {
                if (GetPlayer(i) != null && GetPlayer(i).IsReadyToPlay && CalcPlayerScore(i) > intPlayerScore)
                {
                    intRank++;
                }
            }

            return intRank;
        }

        public static void IncrementNextPlayerID()
        {
            m_intNextPlayerID++;
        }

        public static bool IsInputTypeOpen(LWDefs.INPUT_TYPE inputIn)
        {
            // Returns false as soon as any player, ready or not, holds this input type.
            foreach (KeyValuePair<int, LWPlayer> player in m_mapPlayers)
            {
                if (player.Value.InputType == inputIn)
                {
                    return false;
                }
            }

            return true;
        }

        public static void AdvanceCombo(string strComboEntryIn)
        {
            // Init leaves the combo manager null, so combo entries are dropped until one is
            // assigned.
            if (m_comboManager == null)
            {
                return;
            }

            m_comboManager.AdvanceCombo(strComboEntryIn);
        }

        public static int GetNumItemsInRoulettePowerupList()
        {
            return m_mapRoulettePowerupItems.Count();
        }

        public static string GetItemInRoulettePowerupListByIndex(int intIndexIn)
        {
            // Order follows the dictionary's key enumeration; the roulette constructor reads items
            // through this by index.
            return m_mapRoulettePowerupItems.Keys.ElementAt(intIndexIn);
        }

        public static bool IsItemInRoulettePowerupList(string strItemIn)
        {
            return m_mapRoulettePowerupItems.ContainsKey(strItemIn);
        }

        public static void AddItemToRoulettePowerupList(string strItemIn)
        {
            // Dictionary.Add throws ArgumentException on a name already present;
            // IsItemInRoulettePowerupList can check first.
            m_mapRoulettePowerupItems.Add(strItemIn, true);
        }

        public static void ClearRoulettePowerupList()
        {
            m_mapRoulettePowerupItems.Clear();
        }

        public static int ToggleDifficulty()
        {
            // Cycles 0, 1, 2, then back to 0.
            m_intDifficulty++;
            if (m_intDifficulty >= 3)
            {
                m_intDifficulty = 0;
            }

            return m_intDifficulty;
        }

        public static int GetDifficulty()
        {
            return m_intDifficulty;
        }
    }
}
