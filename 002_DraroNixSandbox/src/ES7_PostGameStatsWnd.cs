/*
 * Builds and drives the post-level report screen: four per-player stat panels in a two-by-two
 * grid, a title, and a bottom scroll that carries two button labels. Unhide arms an input delay,
 * refreshes every panel from the session, and relabels the B button from the defeat status and
 * remaining continues. Update counts that delay down once per call and ticks each panel, while
 * HandleInput ignores input until the delay reaches zero. Confirm then retries, resets, shows the
 * trial or victory window, or loads the next level, and in most of those paths folds each player's
 * per-level counters into running totals; the A/Escape input opens the item shop instead.
 */
using DraroNix;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace DraroNixSandbox
{
    // Represents the window that comes up when all players have made it to the end of the level and it'll be talking
    // about how they did and how many enemies they killed, etc.
    public class ES7_PostGameStatsWnd : LWBasicWindow
    {
        /// <summary>
        /// One panel per player slot, fixed at four and indexed by player index 0 to 3, which
        /// matches the four GetPlayer calls in HandleInput.
        /// </summary>
        private UIPlayerStatsEntry[] m_auiPlayerStatsEntry;
        /// <summary>
        /// Background strip that both button labels are attached to through AddAttachedObject.
        /// </summary>
        private LWUIObject m_uiobjLongScroll;
        private LWUIObject m_uiobjABtn;
        private LWUIObject m_uiobjBBtn;
        private LWUIObject m_uiobjScreenTitleText;
        /// <summary>
        /// Update calls remaining before HandleInput reacts; it counts calls rather than elapsed
        /// time, so how long input stays blocked depends on the update rate.
        /// </summary>
        private int m_intInputCountdown;
        #region Constructors...
        public ES7_PostGameStatsWnd(Game gameParentIn)
            : base(gameParentIn)
        {
            // Set the screen name for this window...
            base.ScreenName = "PostGameStatsWnd";
            base.ShouldDisplayMainGame = true;

            m_uiobjScreenTitleText = base.NewUIObject("ScreenTitle", 400, 36, "");
            m_uiobjScreenTitleText.SetScale(3.0f);
            m_uiobjScreenTitleText.Text = "- Post-Game Report -";
            m_uiobjScreenTitleText.TextColor = Color.White;
            m_uiobjScreenTitleText.TextHasOutline = true;

            m_uiobjLongScroll = base.NewUIObject("LongScroll", 125, 330, "ES7_UI_LongScroll_1_BG");

            m_uiobjABtn = base.NewUIObject("ABtn", 57, 18, "ES7_UI_AButton_Large");
            m_uiobjABtn.Text = "Visit Item Shop";
            m_uiobjABtn.TextPosition = new Vector2(60, 3);
            m_uiobjABtn.TextHasOutline = true;
            m_uiobjABtn.TextShadowColor = new Color(86, 0, 0);
            m_uiobjLongScroll.AddAttachedObject(m_uiobjABtn);

            m_uiobjBBtn = base.NewUIObject("BBtn", 580, 18, "ES7_UI_BButton_Large");
            m_uiobjBBtn.Text = "Next Level";
            m_uiobjBBtn.TextPosition = new Vector2(60, 3);
            m_uiobjBBtn.TextHasOutline = true;
            m_uiobjBBtn.TextShadowColor = new Color(86, 0, 0);
            m_uiobjLongScroll.AddAttachedObject(m_uiobjBBtn);

            // Each panel is added with AddObject and is also kept in the array, because Update
            // ticks the panels explicitly and Unhide refreshes them by index.
            m_auiPlayerStatsEntry = new UIPlayerStatsEntry[4];
            for (int i = 0; i < 4; i++)
            {
                m_auiPlayerStatsEntry[i] = new UIPlayerStatsEntry(this, "PlayerStatWnd" + i, i);
                base.AddObject(m_auiPlayerStatsEntry[i]);
            }

            // Grid layout: the columns are 512 apart (x 96 and 608) and the rows sit at y 90 and y
            // 426 (300+36+54+36), so players 0 and 1 form the top row and players 2 and 3 the
            // bottom row.
            m_auiPlayerStatsEntry[0].SetPosition(96, 90);
            m_auiPlayerStatsEntry[1].SetPosition(96+512, 90);
            m_auiPlayerStatsEntry[2].SetPosition(96, 300+36+54+36);
            m_auiPlayerStatsEntry[3].SetPosition(96+512, 300+36+54+36);

        }
        #endregion

        #region Start/Stop Methods...
        public override void Unhide()
        {
            // Re-armed on every show, so each opening blocks input for 400 Update calls however
            // long the window was hidden.
            m_intInputCountdown = 400;

            base.Unhide();

            for (int i = 0; i < 4; i++)
            {
                // Panels read the current per-level inventory counters, which the confirm path in
                // HandleInput later moves into totals or zeroes, so the refresh has to happen
                // while the window opens and before any confirm.
                m_auiPlayerStatsEntry[i].UpdatePlayerData();
            }

            // We need to set this button's text differently if we are being opened after a game-over:
            if (LWUIManager.MainGameScene.GameplayStatus == LWDefs.GAMEPLAY_STATUS.DEFEAT)
            {
                // For example, with 2 continues left the label reads "Retry (2)"; this is the same
                // count that HandleInput decrements when the retry is taken.
                if (LWGameplaySession.RemainingContinues > 0)
                {
                    m_uiobjBBtn.Text = "Retry (";
                    m_uiobjBBtn.Text += LWGameplaySession.RemainingContinues;
                    m_uiobjBBtn.Text += ")";
                }
                else
                {
                    m_uiobjBBtn.Text = "Main Menu (Game Over)";
                }
            }
            else
            {
                // The label is reused between openings, so it is set back explicitly; otherwise
                // text from an earlier defeat would remain.
                m_uiobjBBtn.Text = "Next Level";
            }




        }
        #endregion

        #region Updating Methods... 
        public override void Update(GameTime gameTimeIn, ContentManager contentIn)
        {
            base.Update(gameTimeIn, contentIn);

            // The counter stops at zero rather than going negative.
            if (m_intInputCountdown > 0) { m_intInputCountdown--; }

            // Update the PlayerStat objects...
            m_auiPlayerStatsEntry[0].UpdateObject(gameTimeIn);
            m_auiPlayerStatsEntry[1].UpdateObject(gameTimeIn);
            m_auiPlayerStatsEntry[2].UpdateObject(gameTimeIn);
            m_auiPlayerStatsEntry[3].UpdateObject(gameTimeIn);
        }
        #endregion

        #region Input Methods... 
        // The standard handler function inherited from LWBasicObject & changed for this specific class...
        public override void HandleInput(GameTime gameTimeIn)
        {
            // Base input handling still runs while this window's own input is blocked.
            base.HandleInput(gameTimeIn);

            if (m_intInputCountdown > 0) { return; }

            // Confirm input is Enter, Space, or B on the lead player's pad; only the lead player's
            // controller is checked for buttons.
            if (LWInputHandler.WasKeyPressed(Keys.Enter)
                || LWInputHandler.WasKeyPressed(Keys.Space)
                || LWInputHandler.WasButtonPressed((PlayerIndex)LWGameplaySession.LeadPlayerIndex, Buttons.B))
            {
                // VS mode banks every slot's per-level counters into its totals and restarts at
                // the first level, skipping the defeat, trial and next-level handling entirely.
                if (LWGameplaySession.IsVSMode) 
                {
                    LWGameplaySession.GetPlayer(0).TransferAllInventory("Gift", "TotalGifts", true);
                    LWGameplaySession.GetPlayer(1).TransferAllInventory("Gift", "TotalGifts", true);
                    LWGameplaySession.GetPlayer(2).TransferAllInventory("Gift", "TotalGifts", true);
                    LWGameplaySession.GetPlayer(3).TransferAllInventory("Gift", "TotalGifts", true);
                    LWGameplaySession.GetPlayer(0).TransferAllInventory("EnemiesKilled", "TotalEnemiesKilled", true);
                    LWGameplaySession.GetPlayer(1).TransferAllInventory("EnemiesKilled", "TotalEnemiesKilled", true);
                    LWGameplaySession.GetPlayer(2).TransferAllInventory("EnemiesKilled", "TotalEnemiesKilled", true);
                    LWGameplaySession.GetPlayer(3).TransferAllInventory("EnemiesKilled", "TotalEnemiesKilled", true);
                    LWGameplaySession.GetPlayer(0).TransferAllInventory("SundialsGrabbed", "TotalSundialsGrabbed", true);
                    LWGameplaySession.GetPlayer(1).TransferAllInventory("SundialsGrabbed", "TotalSundialsGrabbed", true);
                    LWGameplaySession.GetPlayer(2).TransferAllInventory("SundialsGrabbed", "TotalSundialsGrabbed", true);
                    LWGameplaySession.GetPlayer(3).TransferAllInventory("SundialsGrabbed", "TotalSundialsGrabbed", true);

                    // Called on this window itself, whereas the other paths load through
                    // MainGameScene.
                    LoadScene("ES7_Level1_1"); // We want the beginning of the game!
                    return;
                }

                // If this was a "failure" scene, then we need to do something different:
                if (LWUIManager.MainGameScene.GameplayStatus == LWDefs.GAMEPLAY_STATUS.DEFEAT)
                {
                    // Retry spends a continue, reloads the current scene by its own name, returns
                    // to the HUD, and zeroes the per-level counters without banking them, so the
                    // failed attempt's numbers are discarded.
                    if (LWGameplaySession.RemainingContinues > 0)
                    {
                        LWGameplaySession.RemainingContinues--;
                        LWUIManager.MainGameScene.LoadScene(LWUIManager.MainGameScene.SceneName);
                        LWUIManager.SetActiveWindowByName("MainHUD");
                        // and zero all inventory levels
                        LWGameplaySession.GetPlayer(0).SetInventory("Gift", 0);
                        LWGameplaySession.GetPlayer(0).SetInventory("EnemiesKilled", 0);
                        LWGameplaySession.GetPlayer(0).SetInventory("SundialsGrabbed", 0);
                        LWGameplaySession.GetPlayer(1).SetInventory("Gift", 0);
                        LWGameplaySession.GetPlayer(1).SetInventory("EnemiesKilled", 0);
                        LWGameplaySession.GetPlayer(1).SetInventory("SundialsGrabbed", 0);
                        LWGameplaySession.GetPlayer(2).SetInventory("Gift", 0);
                        LWGameplaySession.GetPlayer(2).SetInventory("EnemiesKilled", 0);
                        LWGameplaySession.GetPlayer(2).SetInventory("SundialsGrabbed", 0);
                        LWGameplaySession.GetPlayer(3).SetInventory("Gift", 0);
                        LWGameplaySession.GetPlayer(3).SetInventory("EnemiesKilled", 0);
                        LWGameplaySession.GetPlayer(3).SetInventory("SundialsGrabbed", 0);
                    }
                    else
                    {
                        ((EI2_MainGame)LWUIManager.MainGameScene).ResetES7GameData();
                    }
                    // Both defeat branches return here, so neither reaches the transfer block at
                    // the end; with no continues left the reset is delegated to the main scene,
                    // cast to EI2_MainGame.
                    return;
                }
                else if (LWUIManager.MainGameScene.NextLevel != "")
                {
                    // In trial mode, when the next level is ES7_Level1_5, TrialWnd is shown and
                    // the method returns before both the level load and the transfers, so the
                    // counters stay unbanked.
                    if (Guide.IsTrialMode && (LWUIManager.MainGameScene.NextLevel == "ES7_Level1_5"))
                    {
                        // We have reached the end of the trial and should give a nudge to the player that they can buy
                        // the full game to still be able to play this level.
                        LWUIManager.SetActiveWindowByName("TrialWnd");
                        LWSoundsystem.PlayMusic("ES7_NorthpoleAdventureToTheMax");
                        return;
                    }
                    else
                    {
                        // The next level is requested before the HUD becomes the active window,
                        // and the transfers below run after both.
                        LWUIManager.MainGameScene.LoadNextLevel();
                        LWUIManager.SetActiveWindowByName("MainHUD");
                    }

                }
                else
                {
                    // We should be on the "Victory Screen" since we beat the last level...
                    LWUIManager.SetActiveWindowByName("VictoryWnd");
                    // The victory path plays its music and then falls through to the transfers,
                    // just as the next-level path does.
                    LWSoundsystem.PlayMusic("ES7_Melancholyish");

                }

                

                // Reached only from the next-level and victory paths, where each of the four slots
                // has its Gift, EnemiesKilled and SundialsGrabbed counters moved into the matching
                // Total entry.
                LWGameplaySession.GetPlayer(0).TransferAllInventory("Gift", "TotalGifts", true);
                LWGameplaySession.GetPlayer(1).TransferAllInventory("Gift", "TotalGifts", true);
                LWGameplaySession.GetPlayer(2).TransferAllInventory("Gift", "TotalGifts", true);
                LWGameplaySession.GetPlayer(3).TransferAllInventory("Gift", "TotalGifts", true);
                LWGameplaySession.GetPlayer(0).TransferAllInventory("EnemiesKilled", "TotalEnemiesKilled", true);
                LWGameplaySession.GetPlayer(1).TransferAllInventory("EnemiesKilled", "TotalEnemiesKilled", true);
                LWGameplaySession.GetPlayer(2).TransferAllInventory("EnemiesKilled", "TotalEnemiesKilled", true);
                LWGameplaySession.GetPlayer(3).TransferAllInventory("EnemiesKilled", "TotalEnemiesKilled", true);
                LWGameplaySession.GetPlayer(0).TransferAllInventory("SundialsGrabbed", "TotalSundialsGrabbed", true);
                LWGameplaySession.GetPlayer(1).TransferAllInventory("SundialsGrabbed", "TotalSundialsGrabbed", true);
                LWGameplaySession.GetPlayer(2).TransferAllInventory("SundialsGrabbed", "TotalSundialsGrabbed", true);
                LWGameplaySession.GetPlayer(3).TransferAllInventory("SundialsGrabbed", "TotalSundialsGrabbed", true);
            }
            else if (LWInputHandler.WasKeyPressed(Keys.Escape) || LWInputHandler.WasButtonPressed((PlayerIndex)LWGameplaySession.LeadPlayerIndex, Buttons.A))
            {
                // Checked only when confirm was not pressed, so confirm wins if both arrive in the
                // same frame.
                LWUIManager.SetActiveWindowByName("ItemShop");
            }

        }
        #endregion
    }
}
