/*
 * Drives the in-game heads-up display that is drawn over the main game scene. The constructor
 * builds every element once: a banner with attached status bars and labels, four per-player
 * entries, a sundial, a pause overlay and result texts, most of them hidden. Unhide decides which
 * player entries are shown from each player's ready state. Update runs every frame and reads the
 * main game scene to toggle the pause overlay, advance the countdown, and show either the gift
 * counter or the boss HP label. Update rewrites label text only when the live value differs from a
 * cached one.
 */
using Microsoft.Xna.Framework;
using DraroNix;

namespace DraroNixSandbox
{
    /// <summary>
    /// ES7_MainHudWnd
    /// - MainHud for the Game Scene
    /// </summary>
    public class ES7_MainHudWnd : LWBasicWindow
    {
        /// <summary>
        /// Banner that carries the status bars, gift label, timer and boss HP label as attached
        /// objects, so they are positioned along with it.
        /// </summary>
        LWUIObject m_uiobjMainScroll;
        LWUIObject m_uiobjBossHPScroll;
        LWUIObject m_uiobjGifts;
        LWUIObject m_uiobjTimer;
        LWUIObject m_uiobjBossHP;
        LWUIStatusBar m_statusbarGifts;

        /// <summary>
        /// One entry per player slot; constructed with indexes 0 to 3, the same indexes Unhide
        /// passes to LWGameplaySession.GetPlayer.
        /// </summary>
        ES7_UIPlayerHudEntry m_uihudPlayer1;
        ES7_UIPlayerHudEntry m_uihudPlayer2;
        ES7_UIPlayerHudEntry m_uihudPlayer3;
        ES7_UIPlayerHudEntry m_uihudPlayer4;

        LWUIObject m_uiobjSundialHud;

        /// <summary>
        /// Overlay elements created hidden; Update toggles only the three pause elements.
        /// </summary>
        LWUIObject m_uiobjVictoryText;
        LWUIObject m_uiobjTimeUpText;
        LWUIObject m_uiobjPauseText;
        LWUIObject m_uiobjPause_StartBtn;
        LWUIObject m_uiobjPause_BackBtn;

        /// <summary>
        /// Last values written into the gift and boss HP labels; both start at LWDefs.INVALID_DATA,
        /// and Update compares the live value against them before rebuilding text.
        /// </summary>
        int m_intCollectedGifts;
        int m_intBossHP;

        /// <summary>
        /// Last whole-second value written to the timer label; it starts at the int default of 0,
        /// so the first Update writes the label unless the computed value is also 0.
        /// </summary>
        int m_intTimeInSeconds;
        
        /// <summary>
        /// The standard constructor.
        /// </summary>
        /// <param name="gameParentIn">A handle to the Game instance that this manager will reside</param>
        public ES7_MainHudWnd(Game gameParentIn)
            : base(gameParentIn)
        {
            ScreenName = "MainHUD";

            ShouldDisplayMainGame = true;

            // The banner is created at Y -50 and given a target of Y 25, a 75-unit gap; the Y
            // velocity cap of 3.0 bounds how fast the object covers it.
            m_uiobjMainScroll = NewUIObject(
                    "LevelHud_BG", 243, -50, "ES7_UI_01",
                    new Rectangle(0, 192, 232, 16)
                );
            m_uiobjMainScroll.TargetPosition = new Vector3(243.0f, 25.0f, 0.0f);
            m_uiobjMainScroll.TextHasShadow = true;
            m_uiobjMainScroll.TextPosition = new Vector2(26, -10);
            m_uiobjMainScroll.SetYVelocityMax(3.0f);
            m_uiobjMainScroll.SetScale(3.0f);

            // Gift bar from an 8x7 source region, scaled up to at most 285 by 21 and holding
            // values from 0 to 50.
            m_statusbarGifts = NewStatusBar("LevelHud_MainStatusBar", 195, 15, "ES7_UI_01",
                    new Rectangle(0, 184, 8, 7)
                );
            m_statusbarGifts.Value = 0;
            m_statusbarGifts.MaxValue = 50;
            m_statusbarGifts.MaxHeight = 21;
            m_statusbarGifts.MaxWidth = 285;
            m_uiobjMainScroll.AddAttachedObject(m_statusbarGifts);

            // Second bar taken from the next 8x7 region (X 8 instead of 0) with the same limits;
            // it is assigned to the same field, which from here on refers to this bar.
            m_statusbarGifts = NewStatusBar("LevelHud_BossHPBar", 195, 15, "ES7_UI_01",
                    new Rectangle(8, 184, 8, 7)
                );
            m_statusbarGifts.Value = 0;
            m_statusbarGifts.MaxValue = 50;
            m_statusbarGifts.MaxHeight = 21;
            m_statusbarGifts.MaxWidth = 285;
            m_uiobjMainScroll.AddAttachedObject(m_statusbarGifts);

            // The "999/999" text is a placeholder until Update first sees a gift count that
            // differs from the cache.
            m_uiobjGifts = NewUIObject("LevelHud_GiftIcon", 640, 15, "ES7_UI_GiftIcon_Small");
            m_uiobjGifts.Text = "999/999";
            // Label is drawn 120 units in negative X and 8 in negative Y from the icon's own
            // position.
            m_uiobjGifts.TextPosition = new Vector2(
                    -120,
                    -8
                );
            m_uiobjGifts.TextHasOutline = true;
            m_uiobjGifts.TextColor = Color.White;
            m_uiobjGifts.TextShadowColor =
                new Color(
                        (151),
                        (45),
                        (18)
                    );
            m_uiobjMainScroll.AddAttachedObject(m_uiobjGifts);

            // Timer icon on the banner's other side; "70" stays until Update computes the first
            // seconds value.
            m_uiobjTimer = NewUIObject("LevelHud_ClockIcon", 13, 15, "ES7_UI_ClockIcon_Small");
            m_uiobjTimer.Text = "70";
            m_uiobjTimer.TextPosition = new Vector2(
                    45, -8
                );
            m_uiobjTimer.TextHasOutline = true;
            m_uiobjTimer.TextColor = Color.White;
            m_uiobjTimer.TextShadowColor =
                new Color(
                        (151),
                        (45),
                        (18)
                    );
            m_uiobjMainScroll.AddAttachedObject(m_uiobjTimer);

            // Shares position and icon with the gift label; Update shows only one of the two,
            // depending on whether the scene has a gift victory condition.
            m_uiobjBossHP = NewUIObject("LevelHud_BossHP", 640, 15, "ES7_UI_GiftIcon_Small");
            m_uiobjBossHP.Text = "999 HP";
            m_uiobjBossHP.TextPosition = new Vector2(
                    -120,
                    -8
                );
            m_uiobjBossHP.TextHasOutline = true;
            m_uiobjBossHP.TextColor = Color.White;
            m_uiobjBossHP.TextShadowColor =
                new Color(
                        (151),
                        (45),
                        (18)
                    );
            m_uiobjMainScroll.AddAttachedObject(m_uiobjBossHP);

            // Player entries are added to the window directly, not attached to the banner, at
            // (57,28), (940,28), (70,640) and (940,640).
            m_uihudPlayer1 = new ES7_UIPlayerHudEntry(this, "Player1HUD", 0);
            m_uihudPlayer1.SetPosition(57, 28);
            AddObject(m_uihudPlayer1);

            m_uihudPlayer2 = new ES7_UIPlayerHudEntry(this, "Player2HUD", 1);
            m_uihudPlayer2.SetPosition(940, 28);
            AddObject(m_uihudPlayer2);

            m_uihudPlayer3 = new ES7_UIPlayerHudEntry(this, "Player3HUD", 2);
            m_uihudPlayer3.SetPosition(70, 640);
            AddObject(m_uihudPlayer3);

            m_uihudPlayer4 = new ES7_UIPlayerHudEntry(this, "Player4HUD", 3);
            m_uihudPlayer4.SetPosition(940, 640);
            AddObject(m_uihudPlayer4);

            // Created idle and hidden; nothing else in this class shows it.
            m_uiobjSundialHud = NewUIObject("SundialHud", 600, 740, "ES7_UI_SundialHud");
            m_uiobjSundialHud.SetCurrentAnimation("Idle");
            m_uiobjSundialHud.Hide();

            // Pause overlay starts hidden; Update shows or hides it every frame from the scene's
            // pause state.
            m_uiobjPauseText = NewUIObject("PausedText", 600, 350, "ES7_UI_PAUSED_TEXT");
            m_uiobjPauseText.Hide();
            m_uiobjPause_StartBtn = NewUIObject("Paused_StartBtn", 400, 450, "ES7_UI_StartButton_Small");
            m_uiobjPause_StartBtn.Hide();
            m_uiobjPause_StartBtn.Text = "START - Back to Game";
            m_uiobjPause_StartBtn.TextHasOutline = true;
            m_uiobjPause_StartBtn.TextPosition = new Vector2(
                    50.0f, -5.0f
                );

            m_uiobjPause_BackBtn = NewUIObject("Paused_BackBtn", 400, 550, "ES7_UI_BackButton_Small");
            m_uiobjPause_BackBtn.Hide();
            m_uiobjPause_BackBtn.Text = "BACK - Quit to Main Menu";
            m_uiobjPause_BackBtn.TextHasOutline = true;
            m_uiobjPause_BackBtn.TextPosition = new Vector2(
                    50.0f, -5.0f
                );

            // Victory and time-up texts share the point (300,300) and both start hidden.
            m_uiobjVictoryText = NewUIObject("VictoryText", 300, 300, "ES7_UI_VICTORY_TEXT");
            m_uiobjVictoryText.Hide();
            m_uiobjTimeUpText = NewUIObject("TimeUpText", 300, 300, "ES7_UI_TIMEUP_TEXT");
            m_uiobjTimeUpText.Hide();

            // Sentinel start values for the gift and boss HP caches compared in Update.
            m_intCollectedGifts = LWDefs.INVALID_DATA;
            m_intBossHP = LWDefs.INVALID_DATA;
        }

        /// <summary>
        /// Shows the window, then sets each player entry from that player's ready state, so players
        /// who are not ready get no HUD.
        /// </summary>
        public override void Unhide()
        {
            base.Unhide();
            if (!LWGameplaySession.GetPlayer(0).IsReadyToPlay)
            {
                m_uihudPlayer1.Hide();
            }
            else
            {
                m_uihudPlayer1.Unhide();
            }
            if (!LWGameplaySession.GetPlayer(1).IsReadyToPlay)
            {
                m_uihudPlayer2.Hide();
            }
            else
            {
                m_uihudPlayer2.Unhide();
            }
            if (!LWGameplaySession.GetPlayer(2).IsReadyToPlay)
            {
                m_uihudPlayer3.Hide();
            }
            else
            {
                m_uihudPlayer3.Unhide();
            }
            if (!LWGameplaySession.GetPlayer(3).IsReadyToPlay)
            {
                m_uihudPlayer4.Hide();
            }
            else
            {
                m_uihudPlayer4.Unhide();
            }

            // Runs after the per-player checks so this debug mode hides every HUD element
            // regardless of ready state; Update also checks the flag before unhiding the gift and
            // boss labels.
            if (LWEngine.DebugMode_TakingMarketingVideo)
            {
                m_uihudPlayer1.Hide();
                m_uihudPlayer2.Hide();
                m_uihudPlayer3.Hide();
                m_uihudPlayer4.Hide();
                m_uiobjMainScroll.Hide();
                m_uiobjGifts.Hide();
                m_uiobjTimer.Hide();
                m_uiobjBossHP.Hide();
                m_statusbarGifts.Hide();
            }
        }

        /// <summary>
        /// Updates the HUD elements for this screen.
        /// </summary>
        /// <param name="gameTimeIn">Deltatime information</param>
        public override void Update(GameTime gameTimeIn, Microsoft.Xna.Framework.Content.ContentManager contentIn)
        {
            // The base update is given LWFileManager.ContentManager, not the contentIn argument.
            base.Update(gameTimeIn, LWFileManager.ContentManager);


            // If Paused, Unhide those UI Elements
            if (LWUIManager.MainGameScene != null &&
                LWUIManager.MainGameScene.ScenePaused &&
                !LWUIManager.MainGameScene.IsEditorEnabled())
            {
                m_uiobjPauseText.Unhide();
                m_uiobjPause_StartBtn.Unhide();
                m_uiobjPause_BackBtn.Unhide();
            }
            else//Hide when not paused.
            {
                m_uiobjPauseText.Hide();
                m_uiobjPause_StartBtn.Hide();
                m_uiobjPause_BackBtn.Hide();
            }

            // Update Timer
            int currentFrameTimeInSeconds =
                ((LWUIManager.MainGameScene.GameTimer / 100) + 1);
            // Work is done only when the seconds value changes, so each sound and countdown object
            // fires once per value, not once per frame.
            if (currentFrameTimeInSeconds != m_intTimeInSeconds)
            {
                m_intTimeInSeconds = currentFrameTimeInSeconds;
                m_uiobjTimer.Text = "" + currentFrameTimeInSeconds;
                // Example: at 9 to 7 only the label changes; at 6 the sound plays; at 5 through 1
                // the sound plays and a matching number object is also spawned.
                if (m_intTimeInSeconds < 10)
                {
                    if (m_intTimeInSeconds <= 6)
                    {
                        LWSoundsystem.playSingleSound("Audio/ES7_SFX_Countdown_1");
                    }
                    if (m_intTimeInSeconds == 5)
                    {
                        // Each countdown number is a short-lived object with a destruction timer
                        // of 100, starting with Y velocity -3.0 and a Y acceleration of +0.1, so
                        // its Y motion reverses after 30 steps of acceleration.
                        LWUIObject uiobjCountdown;
                        uiobjCountdown = NewUIObject("5", 600, 300, "ES7_UI_TIMEUP_COUNTDOWN_5_TEXT");
                        uiobjCountdown.SetDestructionTimer(100);
                        uiobjCountdown.SetYVelocity(-3.0f);
                        uiobjCountdown.SetYAcceleration(0.1f);
                    }
                    else if (m_intTimeInSeconds == 4)
                    {
                        LWUIObject uiobjCountdown;
                        uiobjCountdown = NewUIObject("4", 600, 300, "ES7_UI_TIMEUP_COUNTDOWN_4_TEXT");
                        uiobjCountdown.SetDestructionTimer(100);
                        uiobjCountdown.SetYVelocity(-3.0f);
                        uiobjCountdown.SetYAcceleration(0.1f);
                    }
                    else if (m_intTimeInSeconds == 3)
                    {
                        LWUIObject uiobjCountdown;
                        uiobjCountdown = NewUIObject("3", 600, 300, "ES7_UI_TIMEUP_COUNTDOWN_3_TEXT");
                        uiobjCountdown.SetDestructionTimer(100);
                        uiobjCountdown.SetYVelocity(-3.0f);
                        uiobjCountdown.SetYAcceleration(0.1f);
                    }
                    else if (m_intTimeInSeconds == 2)
                    {
                        LWUIObject uiobjCountdown;
                        uiobjCountdown = NewUIObject("2", 600, 300, "ES7_UI_TIMEUP_COUNTDOWN_2_TEXT");
                        uiobjCountdown.SetDestructionTimer(100);
                        uiobjCountdown.SetYVelocity(-3.0f);
                        uiobjCountdown.SetYAcceleration(0.1f);
                    }
                    else if (m_intTimeInSeconds == 1)
                    {
                        LWUIObject uiobjCountdown;
                        uiobjCountdown = NewUIObject("1", 600, 300, "ES7_UI_TIMEUP_COUNTDOWN_1_TEXT");
                        uiobjCountdown.SetDestructionTimer(100);
                        uiobjCountdown.SetYVelocity(-3.0f);
                        uiobjCountdown.SetYAcceleration(0.1f);
                    }
                }
            }
            // Applied after the timer step on every frame, so on defeat the label reads "0"
            // whatever the computed seconds value is.
            if (LWUIManager.MainGameScene.GameplayStatus ==
                    LWDefs.GAMEPLAY_STATUS.DEFEAT)
            {
                m_uiobjTimer.Text = "0";
            }

            // Update Gift Collector
            if (LWUIManager.MainGameScene.m_intVictoryCondition_TotalGifts != LWDefs.INVALID_DATA)
            {
                // Sum of items named "Gift" across the players' inventories, cast to int.
                int gifts = (int)LWGameplaySession.CalcTotalPlayerItemInInventoryCount("Gift");
                if (m_intCollectedGifts != gifts)
                {
                    // Rebuilds the label from the count and the scene's total, e.g. 12 of 50 gives
                    // "12 / 50".
                    m_intCollectedGifts = gifts;
                    m_uiobjGifts.Text = "";
                    m_uiobjGifts.Text += m_intCollectedGifts;
                    m_uiobjGifts.Text += " / ";
                    m_uiobjGifts.Text += LWUIManager.MainGameScene.m_intVictoryCondition_TotalGifts;
                }
                if (!LWEngine.DebugMode_TakingMarketingVideo)
                {
                    m_uiobjGifts.Unhide();
                }
                // Hidden every frame in gift mode so the boss label never overlaps the gift label.
                m_uiobjBossHP.Hide();
            }
            else
            {
                m_uiobjGifts.Hide();

                // Update Boss HP
                if (!LWEngine.DebugMode_TakingMarketingVideo)
                {
                    m_uiobjBossHP.Unhide();
                }
                // Boss mode assumes the scene is an EI2_MainGame; the label is updated only while
                // m_objKevinsHeart exists and its HP has changed, e.g. 40 gives "40 HP".
                EI2_MainGame mainGameScene = ((EI2_MainGame)LWUIManager.MainGameScene);
                if (mainGameScene.m_objKevinsHeart != null &&
                    m_intBossHP != mainGameScene.m_objKevinsHeart.CurrentHP)
                {
                    m_intBossHP = mainGameScene.m_objKevinsHeart.CurrentHP;
                    m_uiobjBossHP.Text = "";
                    m_uiobjBossHP.Text += m_intBossHP;
                    m_uiobjBossHP.Text += " HP";
                }
            }
        }
    }
}
