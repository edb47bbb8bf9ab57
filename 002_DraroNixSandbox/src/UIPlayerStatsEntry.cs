/*
 * Shows one player's panel in the post-game report: a background chosen by player number, a
 * character portrait, and a multi-line stats text, all added as children of this object. The
 * portrait and the text swap sides between the left column (players 0 and 2) and the right column
 * (players 1 and 3). UpdatePlayerData, which the window calls on each opening, fills the text from
 * the player's inventory and the session's score and rank, or blanks the panel for a slot that is
 * not ready to play. It also stores the rank, which UpdateObject uses to make a first-place
 * portrait hop at regular intervals.
 */
using DraroNix;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DraroNixSandbox
{
    // Displays the stats of a certain player in the post-game stats window.
    public class UIPlayerStatsEntry : LWUIObject
    {
        private int m_intPlayerIndex;
        private LWUIObject m_uiobjBG;
        private LWUIObject m_uiobjCharacter;
        private LWUIObject m_uiobjText;
        /// <summary>
        /// Last computed rank, which stays 0 until UpdatePlayerData runs; only rank 1 triggers the
        /// hopping.
        /// </summary>
        private int m_intRank;
        /// <summary>
        /// UpdateObject calls counted since the last hop of a first-place portrait.
        /// </summary>
        private int intTimeSinceLastJump;

        public UIPlayerStatsEntry(LWGameScene parentGameSceneIn, string strInternalNameIn, int intPlayerIndexIn)
            : base(parentGameSceneIn, strInternalNameIn)
        {
            m_intPlayerIndex = intPlayerIndexIn;

            // BG:
            string strTemplateId = "ES7_UI_POSTGAMESTATS_P" + (intPlayerIndexIn + 1) + "_BG";
            // The template id uses the 1-based player number, so index 2 gives
            // "ES7_UI_POSTGAMESTATS_P3_BG"; UpdatePlayerData rebuilds the same id because an
            // unready slot swaps in the empty background.
            m_uiobjBG = new LWUIObject(null, "BG", strTemplateId);
            base.AddChildObject(m_uiobjBG);

            // Portrait
            m_uiobjCharacter = new LWUIObject(null, "Portrait", "ES7_Elfington_Portrait");
            // In the left column the portrait sits at x -50, left of the panel's origin, and in
            // the right column at x 230 (185+45).
            if (intPlayerIndexIn == 0 || intPlayerIndexIn == 2)
            {
                m_uiobjCharacter.SetXPos(-50);
                m_uiobjCharacter.SetYPos(-39);
            }
            else
            {
                m_uiobjCharacter.SetXPos(185 + 45);
                m_uiobjCharacter.SetYPos(-39);
            }
            base.AddChildObject(m_uiobjCharacter);

            // Base Text
            m_uiobjText = new LWUIObject(null, "");
            m_uiobjText.SetScale(3);
            // Placeholder text that UpdatePlayerData replaces.
            m_uiobjText.Text = "Gifts Grabbed: 999\nbaddies Bopped: 999";
            m_uiobjText.TextHasOutline = true;
            base.AddChildObject(m_uiobjText);
            if (intPlayerIndexIn == 0 || intPlayerIndexIn == 2)
            {
                // The text sits on the opposite side from the portrait: x 246 in the left column
                // and x 50 in the right.
                m_uiobjText.SetXPos(190 + 56);
                m_uiobjText.SetYPos(33);
            }
            else
            {
                m_uiobjText.SetXPos(50);
                m_uiobjText.SetYPos(33);
            }

            m_intRank = 0;
        }

        public override void UpdateObject(GameTime GameTimeIn)
        {
            base.UpdateObject(GameTimeIn);

            if (m_intRank == 1)
            {
                // Hops happen only while the portrait has no pending target position.
                if (m_uiobjCharacter != null && !m_uiobjCharacter.HasTargetPosition())
                {
                    // The counter runs from 0 to 201 over 201 idle calls and the hop fires on the
                    // next call, so a hop comes every 202 calls.
                    if (intTimeSinceLastJump > 200)
                    {
                        intTimeSinceLastJump = 0;
                        m_uiobjCharacter.SetYVelocityMax(7);
                        m_uiobjCharacter.ApplyAnimationEffect_BounceBack(0, -5);
                    }
                    else
                    {
                        intTimeSinceLastJump++;
                    }
                }
            }
        }

        public void UpdatePlayerData()
        {
            // An unready slot hides the portrait and text, switches to the empty background, and
            // returns before score or rank are computed.
            if (!LWGameplaySession.GetPlayer(m_intPlayerIndex).IsReadyToPlay)
            {
                // Blank out everything for this player...
                m_uiobjCharacter.Hide();
                m_uiobjText.Hide();
                m_uiobjBG.SetObjectTemplate("ES7_UI_POSTGAMESTATS_EMPTY_BG");
                return;
            }

            LWPlayer objPlayerToDisplay = LWGameplaySession.GetPlayer(m_intPlayerIndex);

            m_uiobjText.Unhide();
            // Score and rank are computed by the session from the player index, not from anything
            // held in this panel.
            int intScore = LWGameplaySession.CalcPlayerScore(m_intPlayerIndex);
            m_intRank = LWGameplaySession.CalcPlayerRank(m_intPlayerIndex);

            m_uiobjText.Text = "";
            // Counts are cast to int before formatting, giving text such as "3 Gifts", "12 Foes",
            // "1 Sundials", "Score: 40" and "Rank: #1" on separate lines.
            m_uiobjText.Text += ((int)objPlayerToDisplay.GetItemCountFromInventory("Gift")).ToString();
            m_uiobjText.Text += " Gifts\n";
            m_uiobjText.Text += ((int)objPlayerToDisplay.GetItemCountFromInventory("EnemiesKilled")).ToString();
            m_uiobjText.Text += " Foes\n";
            m_uiobjText.Text += ((int)objPlayerToDisplay.GetItemCountFromInventory("SundialsGrabbed")).ToString();
            m_uiobjText.Text += " Sundials";
            m_uiobjText.Text += "\nScore: ";
            m_uiobjText.Text += intScore;
            m_uiobjText.Text += "\nRank: #";
            m_uiobjText.Text += m_intRank;

            m_uiobjCharacter.Unhide();
            // The portrait image comes from the "[ObjectPortrait]" entry of the chosen character's
            // template; when no template is found, the previous image stays.
            LWObjectTemplate objTemplate = LWObjectTemplateLibrary.FindTemplate(LWGameplaySession.GetPlayer(m_intPlayerIndex).SelectedCharacterToPlayAs);
            if (objTemplate != null)
            {
                m_uiobjCharacter.SetObjectTemplate(objTemplate.GetGeneralData("[ObjectPortrait]"));
            }

            m_uiobjBG.SetObjectTemplate("ES7_UI_POSTGAMESTATS_P" + (m_intPlayerIndex + 1) + "_BG");

            if (m_intRank == 1)
            {
                if (m_uiobjCharacter != null)
                {
                    // On opening, first place snaps to its target position and gets a larger first
                    // hop (-9 against -5 for later hops), and the hop counter restarts from zero.
                    m_uiobjCharacter.SnapToTargetPosition();
                    m_uiobjCharacter.SetYVelocityMax(7);
                    m_uiobjCharacter.ApplyAnimationEffect_BounceBack(0, -9);
                    intTimeSinceLastJump = 0;
                }
            }
        }
    }
}
