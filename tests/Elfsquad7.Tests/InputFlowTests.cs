/*
 * Drives the shared running game through its title screen, menus, character screen, intro, levels,
 * pause, post-game stats and trial gate, using the keyboard and up to four virtual pads. Game
 * state is read and changed inside m_game.Get and m_game.Do, time advances with Frames and
 * WaitUntil, and results are checked as window names, player slots, inventories and hero
 * positions. Most tests begin with ToTitleScreen, which resets the run, unjoins all four slots and
 * returns to Easy, so they do not depend on what an earlier test left behind. Private fields and
 * methods are reached by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DraroNix;
using DraroNixSandbox;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Elfsquad7.Tests
{
    // Input and screen flow: keyboard play, pads 1-4, and every window reachable and leaving as its code says
    [Collection("Game")]
    public class InputFlowTests
    {
        /// <summary>
        /// The fixture shared by the "Game" collection; reads and changes of game state in these
        /// tests are wrapped in its Do and Get.
        /// </summary>
        readonly GameFixture m_game;

        /// <summary>
        /// xUnit hands in the same fixture instance to every class in the "Game" collection, and
        /// tests in one collection do not run in parallel.
        /// </summary>
        public InputFlowTests(GameFixture game) { m_game = game; }

        /// <summary>
        /// Looks the field up on the object's runtime type, of any visibility; a private field
        /// declared only on a base class is not found, and then GetValue is called on null and
        /// throws.
        /// </summary>
        static object Field(object objectIn, string strName)
        {
            return objectIn.GetType().GetField(strName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(objectIn);
        }

        static LWGameObject Hero(int i) { return Play.Hero(i); }

        // The music cue LWSoundsystem is playing
        static string CurrentMusic() { return (string)typeof(LWSoundsystem).GetField("m_strCurMusic", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null); }

        /// <summary>
        /// Slots are 0-based, so pad n drives Player(n - 1): pad 3 is Player(2), whose input type
        /// is CONTROLLER_3.
        /// </summary>
        static LWPlayer Player(int i) { return LWGameplaySession.GetPlayer(i); }

        static LWUIObject Selected(string strWindow)
        {
            // Reads the window's private m_uiobjSelected, so callers must run it inside
            // m_game.Get.
            return (LWUIObject)Field(LWUIManager.FindWindowByName(strWindow), "m_uiobjSelected");
        }

        // A fresh title screen, as the game starts: the run reset by the game's own ResetES7GameData, no player joined, Easy
        void ToTitleScreen()
        {
            // The reset below waits until the game has a storage device and has moved off
            // CompanyBumperWnd; if that does not happen within the given bound, the test fails
            // here.
            Assert.True(m_game.WaitUntil(() => LWFileManager.StorageDevice != null && LWUIManager.GetActiveWindowName() != "CompanyBumperWnd", 2000));
            m_game.Do(() =>
            {
                // ResetES7GameData is looked up by name on the scene's runtime type and called
                // with no arguments; if the scene type lacks it, GetMethod gives null and this
                // line throws.
                LWUIManager.MainGameScene.GetType().GetMethod("ResetES7GameData").Invoke(LWUIManager.MainGameScene, null);
                // Each of the four slots is unjoined in two places, the session's input type and
                // its CharacterScroll1..4 on the character screen, so a later join starts from
                // not-joined on both.
                for (int i = 0; i < 4; i++)
                {
                    Player(i).InputType = LWDefs.INPUT_TYPE.INVALID;
                    ((ES7_UIChooseCharacterObject)LWUIManager.FindUIObjectInScreen("ChooseCharacterScreen", "CharacterScroll" + (i + 1))).SetMode(ES7_UIChooseCharacterObject.CHOOSECHARWND_MODE_PLAYER_NOT_JOINED);
                }
                // The loop stops only when toggling comes back round to 0 (Easy); a test that
                // leaves Medium set is undone here.
                while (LWGameplaySession.GetDifficulty() != 0)
                {
                    LWGameplaySession.ToggleDifficulty();
                }
                // With this flag set, the next Enter or pad press on the title screen counts as
                // the first player joining. The tests check this through LeadPlayerIndex and the
                // player's input type.
                LWUIManager.FindWindowByName("TitleScreen").WaitingForInitialPlayer = true;
                LWUIManager.SetActiveWindowByName("TitleScreen");
            });
            // Gives the game two frames after the window switch before any test sends input.
            m_game.Frames(2);
        }

        // Moves a menu's cursor down until the wanted entry is selected
        void Select(string strWindow, Func<LWUIObject, bool> isWanted, Action pressDown)
        {
            // The predicate is checked before each press, so nothing is pressed when the wanted
            // entry is already selected. At most four presses are made; for an entry three below
            // the cursor, three presses are made, and after the third the loop ends.
            for (int i = 0; i < 4 && !m_game.Get(() => isWanted(Selected(strWindow))); i++)
            {
                pressDown();
            }
            // Also fails the test when four presses did not reach the entry.
            Assert.True(m_game.Get(() => isWanted(Selected(strWindow))));
        }

        void SelectWithKeys(string strWindow, Func<LWUIObject, bool> isWanted)
        {
            // Menus answer the keyboard even when the lead is a pad; the pad tests use this too.
            Select(strWindow, isWanted, () => m_game.PressKey(Keys.Down));
        }

        void AssertWindow(string strWindow)
        {
            // Allows only a short wait of 5, so the window must come up almost at once; the
            // message gives the window that is active instead.
            Assert.True(m_game.WaitUntil(() => LWUIManager.GetActiveWindowName() == strWindow, 5), "expected " + strWindow + ", is " + m_game.ActiveWindow);
        }

        // From the title screen to the first level on the keys: Enter, Story, Enter, ready with Enter, skip the intro with Escape
        void StartLevelOnKeys()
        {
            ToTitleScreen();
            m_game.PressKey(Keys.Enter);
            AssertWindow("MainMenuWnd");
            SelectWithKeys("MainMenuWnd", o => o.InternalName == "StoryBG");
            m_game.PressKey(Keys.Enter);
            // This second Enter readies the one keyboard player on the character screen and leads
            // into the intro; the check comes later, at MainHUD.
            m_game.PressKey(Keys.Enter);
            m_game.PressKey(Keys.Escape);
            AssertWindow("MainHUD");
        }

        // With no pad: Enter on the title screen makes player 1 the lead on the keyboard, who goes through the main menu,
        // the character screen (Right, Space) and the intro (Space) to the first level, and moves and jumps there with the keys
        [Fact]
        public void KeyboardPlayerGoesFromTheTitleScreenToALevelAndPlays()
        {
            ToTitleScreen();
            m_game.PressKey(Keys.Enter);
            AssertWindow("MainMenuWnd");
            // The Enter that joins from the title screen also binds slot 0 to the keyboard and
            // makes it the lead.
            Assert.Equal(LWDefs.INPUT_TYPE.KEYBOARD, m_game.Get(() => Player(0).InputType));
            Assert.Equal(0, m_game.Get(() => LWGameplaySession.LeadPlayerIndex));

            SelectWithKeys("MainMenuWnd", o => o.InternalName == "StoryBG");
            m_game.PressKey(Keys.Enter);
            AssertWindow("ChooseCharacterScreen");
            // The default pick is read before Right so the expected value can be derived from it.
            string strFirst = m_game.Get(() => Player(0).SelectedCharacterToPlayAs);
            m_game.PressKey(Keys.Right);
            string strPicked = m_game.Get(() => Player(0).SelectedCharacterToPlayAs);
            // Right should advance to exactly the next available character; the helper is called
            // outside Get, on the test's side.
            Assert.Equal(LWPlayer.GetNextAvailableCharactersToPlayAs(strFirst), strPicked);
            m_game.PressKey(Keys.Space);
            AssertWindow("IntroWnd");

            // The intro must stay up through five Space presses. Only the sixth, below, takes it
            // to the level.
            for (int i = 0; i < 5; i++)
            {
                m_game.PressKey(Keys.Space);
                Assert.Equal("IntroWnd", m_game.ActiveWindow);
            }
            m_game.PressKey(Keys.Space);
            AssertWindow("MainHUD");
            Assert.Equal("ES7_Level1_1", m_game.Get(() => LWUIManager.MainGameScene.SceneName));
            Assert.Equal(strPicked, m_game.Get(() => Hero(0).ObjectTemplate.InternalName));

            // Waits for the hero to land (not Falling, no vertical speed), so the walk and jump
            // below start from the ground.
            Assert.True(m_game.WaitUntil(() => Hero(0).GetCurrentAnimation() != "Falling" && Hero(0).GetYVelocity() == 0, 300));
            float fStartX = m_game.Get(() => Hero(0).GetXPos());
            m_game.KeyDown(Keys.Right);
            m_game.Frames(20);
            m_game.KeyUp(Keys.Right);
            // Holding Right for 20 frames must cover more than 20 px, which is over 1 px per frame
            // on average.
            Assert.True(m_game.Get(() => Hero(0).GetXPos()) > fStartX + 20);

            float fStartY = m_game.Get(() => Hero(0).GetYPos());
            // A single Up press is a jump: the hero's y must be smaller (higher on screen) right
            // after it.
            m_game.PressKey(Keys.Up);
            Assert.True(m_game.Get(() => Hero(0).GetYPos()) < fStartY);

            // past the camera's view to the right, the hero is held 90 px inside it (EI2_MainGame's right offset -90),
            // as his update clamps him to the movement bounds taken from the camera
            var held = m_game.Get(() =>
            {
                LWCamera2D camera = LWUIManager.MainGameScene.GetMainCamera();
                Hero(0).SetPosition(camera.ViewportLeft + camera.ViewportWidth + 200, Hero(0).GetYPos());
                // The private UpdateMovementBoundsFromCamera is invoked by reflection to take the
                // bounds from the camera as it is now, before CheckMovementBounds clamps. For
                // example, with ViewportLeft 0 and ViewportWidth 1280, the hero is put at 1480 and
                // should come back to 1190.
                typeof(LWGameObject).GetMethod("UpdateMovementBoundsFromCamera", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Hero(0), null);
                Hero(0).CheckMovementBounds();
                return new { X = Hero(0).GetXPos(), ViewRight = camera.ViewportLeft + camera.ViewportWidth };
            });
            // Compares the floats exactly, so the clamp must land on the bound itself.
            Assert.Equal(held.ViewRight - 90, held.X);
        }

        // Four pads: pad 3's Start on the title screen makes player 3 the lead; on the character screen the lead's B from
        // joined returns to the main menu, pads 1, 2 and 4 join with A or Start, a joined pad's B steps out and a ready one's
        // back to joined, each picks its own character, and when all are ready the intro leads to a level with one hero
        // per pad, each moved by its own pad, and the gift target scaled by 2.2 for four
        [Fact]
        public void FourPadsJoinPickReadyAndPlayOneHeroEach()
        {
            // Attaches four virtual pads; (PlayerIndex)i maps 0..3 to One..Four, and each must
            // report connected before any input is sent.
            VirtualPads.Attach(m_game, 4);
            for (int i = 0; i < 4; i++)
            {
                Assert.True(m_game.Get(() => GamePad.GetState((PlayerIndex)i).IsConnected));
            }

            ToTitleScreen();
            // VirtualPads numbers pads from 1, so pad 3's Start should make slot 2 the lead.
            VirtualPads.Press(m_game, 3, VirtualPads.Start);
            AssertWindow("MainMenuWnd");
            Assert.Equal(2, m_game.Get(() => LWGameplaySession.LeadPlayerIndex));
            Assert.Equal(LWDefs.INPUT_TYPE.CONTROLLER_3, m_game.Get(() => Player(2).InputType));

            // Here the menu cursor is moved with pad 3's D-pad rather than the keys.
            Select("MainMenuWnd", o => o.InternalName == "StoryBG", () => VirtualPads.Press(m_game, 3, VirtualPads.DPadDown));
            VirtualPads.Press(m_game, 3, VirtualPads.A);
            AssertWindow("ChooseCharacterScreen");
            // The lead's B while only joined leaves the character screen; A on Story brings it
            // back.
            VirtualPads.Press(m_game, 3, VirtualPads.B);
            AssertWindow("MainMenuWnd");
            VirtualPads.Press(m_game, 3, VirtualPads.A);
            AssertWindow("ChooseCharacterScreen");

            VirtualPads.Press(m_game, 1, VirtualPads.A);
            VirtualPads.Press(m_game, 2, VirtualPads.Start);
            VirtualPads.Press(m_game, 4, VirtualPads.A);
            for (int i = 0; i < 4; i++)
            {
                // CONTROLLER_1 + i relies on CONTROLLER_1..4 being consecutive enum values, so pad
                // i+1 maps to slot i.
                Assert.Equal(LWDefs.INPUT_TYPE.CONTROLLER_1 + i, m_game.Get(() => Player(i).InputType));
            }
            // B from joined unjoins the slot (INVALID), and A joins it again on the same
            // controller.
            VirtualPads.Press(m_game, 2, VirtualPads.B);
            Assert.Equal(LWDefs.INPUT_TYPE.INVALID, m_game.Get(() => Player(1).InputType));
            VirtualPads.Press(m_game, 2, VirtualPads.A);
            Assert.Equal(LWDefs.INPUT_TYPE.CONTROLLER_2, m_game.Get(() => Player(1).InputType));

            string[] astrPicked = new string[4];
            for (int i = 0; i < 4; i++)
            {
                string strBefore = m_game.Get(() => Player(i).SelectedCharacterToPlayAs);
                // Pads 1 and 3 press Right and pads 2 and 4 press Left. For i = 1, pad 2 presses
                // Left and the expected pick is the previous character before strBefore.
                VirtualPads.Press(m_game, i + 1, i % 2 == 0 ? VirtualPads.DPadRight : VirtualPads.DPadLeft);
                astrPicked[i] = m_game.Get(() => Player(i).SelectedCharacterToPlayAs);
                Assert.Equal(i % 2 == 0 ? LWPlayer.GetNextAvailableCharactersToPlayAs(strBefore) : LWPlayer.GetPrevAvailableCharactersToPlayAs(strBefore), astrPicked[i]);
            }

            // B from ready goes back to joined and does not unjoin: IsReadyToPlay turns false, but
            // the input type stays CONTROLLER_1.
            VirtualPads.Press(m_game, 1, VirtualPads.A);
            Assert.True(m_game.Get(() => Player(0).IsReadyToPlay));
            VirtualPads.Press(m_game, 1, VirtualPads.B);
            Assert.False(m_game.Get(() => Player(0).IsReadyToPlay));
            Assert.Equal(LWDefs.INPUT_TYPE.CONTROLLER_1, m_game.Get(() => Player(0).InputType));
            VirtualPads.Press(m_game, 1, VirtualPads.A);
            VirtualPads.Press(m_game, 2, VirtualPads.A);
            VirtualPads.Press(m_game, 4, VirtualPads.A);
            // Three of four ready is not enough to leave the screen; the lead's A below is the
            // last one, and IntroWnd follows.
            Assert.Equal("ChooseCharacterScreen", m_game.ActiveWindow);
            VirtualPads.Press(m_game, 3, VirtualPads.A);
            AssertWindow("IntroWnd");

            VirtualPads.Press(m_game, 3, VirtualPads.Start);
            AssertWindow("MainHUD");
            Assert.Equal("ES7_Level1_1", m_game.Get(() => LWUIManager.MainGameScene.SceneName));
            // Reads the level's own target from its scene file: the value after '|' on the first
            // line starting with the tag. First throws if the tag is missing.
            string strTarget = File.ReadLines(Path.Combine(AppContext.BaseDirectory, "Data", "ES7_Level1_1.Scene"))
                .First(l => l.StartsWith("[VictoryCondition_TotalItems]|")).Split('|')[1];
            // The cast truncates. A target of 10 gives 22; a target of 7 gives 7 * 2.2f = 15.4,
            // stored as 15.
            Assert.Equal((int)(Convert.ToInt32(strTarget) * 2.2f), m_game.Get(() => LWUIManager.MainGameScene.m_intVictoryCondition_TotalGifts));

            // Every hero must have landed before the per-pad jump checks, or a still-falling hero
            // would spoil the y comparison.
            Assert.True(m_game.WaitUntil(() => Enumerable.Range(0, 4).All(i => Hero(i).GetYVelocity() == 0), 300));
            for (int i = 0; i < 4; i++)
            {
                Assert.False(m_game.Get(() => Hero(i).IsHidden()));
                Assert.Equal(astrPicked[i], m_game.Get(() => Hero(i).ObjectTemplate.InternalName));

                // The y of all four heroes is taken before each press. After pad i+1's A, only
                // hero i may be more than 1 px higher. Assert.Equal(i == j, ...) checks both that
                // it jumps and that the others do not.
                float[] afStartY = m_game.Get(() => Enumerable.Range(0, 4).Select(j => Hero(j).GetYPos()).ToArray());
                VirtualPads.Press(m_game, i + 1, VirtualPads.A);
                for (int j = 0; j < 4; j++)
                {
                    Assert.Equal(i == j, m_game.Get(() => Hero(j).GetYPos()) < afStartY[j] - 1);
                }
                // Hero i must land again before the next pad is tried.
                Assert.True(m_game.WaitUntil(() => Hero(i).GetYVelocity() == 0, 300));
            }
        }

        // In a level the lead pad's Start pauses (PAUSED shown, the timer and heroes stop) and resumes; Back while paused
        // returns to the main menu with the run reset
        [Fact]
        public void LeadPadPausesResumesAndQuitsToTheMainMenu()
        {
            VirtualPads.Attach(m_game, 1);
            ToTitleScreen();
            VirtualPads.Press(m_game, 1, VirtualPads.Start);
            AssertWindow("MainMenuWnd");
            // The pad player leads, but the menu cursor is moved with the keys.
            SelectWithKeys("MainMenuWnd", o => o.InternalName == "StoryBG");
            VirtualPads.Press(m_game, 1, VirtualPads.A);
            AssertWindow("ChooseCharacterScreen");
            // With one joined pad, the lead's A readies it and goes straight to the intro.
            VirtualPads.Press(m_game, 1, VirtualPads.A);
            AssertWindow("IntroWnd");
            VirtualPads.Press(m_game, 1, VirtualPads.Start);
            AssertWindow("MainHUD");
            // Ten frames of play let the timer and scene run before the pause.
            m_game.Frames(10);

            VirtualPads.Press(m_game, 1, VirtualPads.Start);
            Assert.True(m_game.Get(() => LWUIManager.MainGameScene.ScenePaused));
            Assert.False(m_game.Get(() => LWUIManager.FindUIObjectInScreen("MainHUD", "PausedText").IsHidden()));
            // The timer and hero position are taken right after pausing; 30 more frames must leave
            // both exactly as they were.
            int intTimer = m_game.Get(() => LWUIManager.MainGameScene.GameTimer);
            Vector2 v2Hero = m_game.Get(() => new Vector2(Hero(0).GetXPos(), Hero(0).GetYPos()));
            m_game.Frames(30);
            Assert.Equal(intTimer, m_game.Get(() => LWUIManager.MainGameScene.GameTimer));
            Assert.Equal(v2Hero, m_game.Get(() => new Vector2(Hero(0).GetXPos(), Hero(0).GetYPos())));

            VirtualPads.Press(m_game, 1, VirtualPads.Start);
            Assert.False(m_game.Get(() => LWUIManager.MainGameScene.ScenePaused));
            m_game.Frames(10);
            // The timer counts down, so after ten unpaused frames it must be below the value
            // frozen during the pause.
            Assert.True(m_game.Get(() => LWUIManager.MainGameScene.GameTimer) < intTimer);
            Assert.True(m_game.Get(() => LWUIManager.FindUIObjectInScreen("MainHUD", "PausedText").IsHidden()));

            m_game.Do(() =>
            {
                // Seeds inventory counts and sets continues to 1, so that the reset on quitting
                // shows: the counts go back to 0 and continues to 2.
                Player(0).AddToInventory("Gift", 3);
                Player(0).AddToInventory("EnemiesKilled", 2);
                Player(0).AddToInventory("SundialsGrabbed", 1);
                LWGameplaySession.RemainingContinues = 1;
            });
            // Start pauses again; Back counts as quitting only while paused.
            VirtualPads.Press(m_game, 1, VirtualPads.Start);
            VirtualPads.Press(m_game, 1, VirtualPads.Back);
            AssertWindow("MainMenuWnd");
            Assert.Equal("ES7_MainMenu_BG", m_game.Get(() => LWUIManager.MainGameScene.SceneName));
            Assert.False(m_game.Get(() => Player(0).IsReadyToPlay));
            Assert.Equal(0, m_game.Get(() => Player(0).GetItemCountFromInventory("Gift")));
            Assert.Equal(0, m_game.Get(() => Player(0).GetItemCountFromInventory("EnemiesKilled")));
            Assert.Equal(0, m_game.Get(() => Player(0).GetItemCountFromInventory("SundialsGrabbed")));
            Assert.Equal(2, m_game.Get(() => LWGameplaySession.RemainingContinues));
        }

        // Tutorial from the main menu: Left/Right turn its six pages round, the lead pad's B returns to the main menu,
        // and so does Escape for a keyboard player
        [Fact]
        public void TutorialTurnsItsSixPagesAndBReturns()
        {
            VirtualPads.Attach(m_game, 1);
            ToTitleScreen();
            // Here the pad's A, not Start, joins from the title screen.
            VirtualPads.Press(m_game, 1, VirtualPads.A);
            AssertWindow("MainMenuWnd");
            SelectWithKeys("MainMenuWnd", o => o.InternalName == "TutorialG");
            VirtualPads.Press(m_game, 1, VirtualPads.A);
            AssertWindow("TutorialWnd");

            // The visible page is the one UIObject0..5 not hidden. Single throws unless exactly
            // one is visible, so this also checks that one page at a time is shown.
            Func<int> page = () => m_game.Get(() => Enumerable.Range(0, 6).Single(i => !LWUIManager.FindUIObjectInScreen("TutorialWnd", "UIObject" + i).IsHidden()));
            int intFirst = page();
            // Six Rights make one full lap that wraps: from page 0 the pages go 1, 2, 3, 4, 5,
            // then 0.
            for (int i = 1; i <= 6; i++)
            {
                m_game.PressKey(Keys.Right);
                Assert.Equal((intFirst + i) % 6, page());
            }
            m_game.PressKey(Keys.Left);
            // Left from the start page steps back with wrap, for example from 0 to 5.
            Assert.Equal((intFirst + 5) % 6, page());

            VirtualPads.Press(m_game, 1, VirtualPads.B);
            AssertWindow("MainMenuWnd");

            SelectWithKeys("MainMenuWnd", o => o.InternalName == "TutorialG");
            // The keyboard can open and leave the tutorial too, by Enter and Escape.
            m_game.PressKey(Keys.Enter);
            AssertWindow("TutorialWnd");
            m_game.PressKey(Keys.Escape);
            AssertWindow("MainMenuWnd");
        }

        // Options from the main menu: Music, SoundFX and Player Arrows toggle, LWSoundsystem and the session follow
        // (a level started with arrows off puts none over the hero), Back to Menu returns
        [Fact]
        public void OptionsToggleMusicSoundFXAndPlayerArrows()
        {
            ToTitleScreen();
            m_game.PressKey(Keys.Enter);
            AssertWindow("MainMenuWnd");
            // The Options window opens from the main-menu entry named CreditsBG.
            SelectWithKeys("MainMenuWnd", o => o.InternalName == "CreditsBG");
            m_game.PressKey(Keys.Enter);
            AssertWindow("OptionsWnd");

            SelectWithKeys("OptionsWnd", o => o.Text.StartsWith("Music"));
            m_game.PressKey(Keys.Enter);
            Assert.False(m_game.Get(() => LWSoundsystem.MusicEnabled));
            // Each toggle also relabels the selected entry with its new state.
            Assert.Equal("Music - OFF", m_game.Get(() => Selected("OptionsWnd").Text));
            m_game.PressKey(Keys.Enter);
            Assert.True(m_game.Get(() => LWSoundsystem.MusicEnabled));
            Assert.Equal("Music - ON", m_game.Get(() => Selected("OptionsWnd").Text));

            SelectWithKeys("OptionsWnd", o => o.Text.StartsWith("SoundFX"));
            // The cue is taken before SoundFX is switched off. It must be the setup screen song
            // and must still be playing afterwards, so turning sound effects off leaves the music
            // alone.
            string strMusic = m_game.Get(CurrentMusic);
            m_game.PressKey(Keys.Enter);
            Assert.False(m_game.Get(() => LWSoundsystem.SoundFXEnabled));
            Assert.Equal("SoundFX - OFF", m_game.Get(() => Selected("OptionsWnd").Text));
            Assert.Equal("ES7_TheSetupScreenSong", strMusic);
            Assert.Equal(strMusic, m_game.Get(CurrentMusic));
            m_game.PressKey(Keys.Enter);
            Assert.True(m_game.Get(() => LWSoundsystem.SoundFXEnabled));

            SelectWithKeys("OptionsWnd", o => o.Text.StartsWith("Player Arrows"));
            // Arrows are left off on purpose for the level check below; the finally block turns
            // them back.
            m_game.PressKey(Keys.Enter);
            Assert.False(m_game.Get(() => LWGameplaySession.EnablePlayerArrows));
            Assert.Equal("Player Arrows - OFF", m_game.Get(() => Selected("OptionsWnd").Text));

            SelectWithKeys("OptionsWnd", o => o.Text == "Back to Menu");
            m_game.PressKey(Keys.Enter);
            AssertWindow("MainMenuWnd");

            try
            {
                // This relies on ToTitleScreen inside StartLevelOnKeys leaving the arrows setting
                // untouched.
                StartLevelOnKeys();
                // Reads the hero's attached-object list by reflection and counts PlayerHUDArrow
                // objects not yet destroyed; it must be none.
                Assert.Empty(m_game.Get(() => ((List<LWBasicObject>)Field(Hero(0), "m_aAttachedObjects")).Where(o => o.InternalName == "PlayerHUDArrow" && !o.IsDestroyed()).ToList()));
            }
            finally
            {
                // Toggles arrows back even if an assert above fails, so later tests on the shared
                // game start with them as before.
                m_game.Do(() => LWGameplaySession.TogglePlayerArrows());
            }
        }

        // Time up: the post-game stats come up once (their input countdown runs down instead of restarting every frame)
        // and, once it has run out, take the retry, which reloads the level with one continue less
        [Fact]
        public void TimeUpShowsThePostGameStatsOnceAndRetryReloadsTheLevel()
        {
            StartLevelOnKeys();
            // Setting the timer to 2 makes time run out within a few frames, which ends the level
            // as a DEFEAT.
            m_game.Do(() => LWUIManager.MainGameScene.GameTimer = 2);
            Assert.True(m_game.WaitUntil(() => LWUIManager.GetActiveWindowName() == "PostGameStatsWnd", 500));
            Assert.Equal(LWDefs.GAMEPLAY_STATUS.DEFEAT, m_game.Get(() => LWUIManager.MainGameScene.GameplayStatus));
            Func<int> countdown = () => m_game.Get(() => (int)Field(LWUIManager.FindWindowByName("PostGameStatsWnd"), "m_intInputCountdown"));
            int intCountdown = countdown();
            m_game.Frames(20);
            // Over 20 frames the countdown must fall by exactly 20, one per frame. A countdown
            // restarted each frame would still show its first value.
            Assert.Equal(intCountdown - 20, countdown());
            // The retry label shows the continues left, 2, before the retry is taken.
            Assert.Equal("Retry (2)", m_game.Get(() => LWUIManager.FindUIObjectInScreen("PostGameStatsWnd", "BBtn").Text));

            // Runs the rest of the countdown, so the stats window accepts the Enter that picks
            // retry.
            m_game.Frames(countdown());
            m_game.PressKey(Keys.Enter);
            AssertWindow("MainHUD");
            Assert.Equal(LWDefs.GAMEPLAY_STATUS.IN_PROGRESS, m_game.Get(() => LWUIManager.MainGameScene.GameplayStatus));
            Assert.Equal("ES7_Level1_1", m_game.Get(() => LWUIManager.MainGameScene.SceneName));
            // The retry uses one continue, 2 to 1.
            Assert.Equal(1, m_game.Get(() => LWGameplaySession.RemainingContinues));
        }

        // Exit on the main menu asks the game to exit (Game.Exit: the Exiting event; cancelled here to keep the shared game)
        [Fact]
        public void ExitOnTheMainMenuAsksTheGameToExit()
        {
            ToTitleScreen();
            m_game.PressKey(Keys.Enter);
            AssertWindow("MainMenuWnd");
            SelectWithKeys("MainMenuWnd", o => o.InternalName == "ExitBG");

            int intExitRequests = 0;
            // The handler counts exit requests and cancels each, so the shared game keeps running
            // for the other tests.
            EventHandler<ExitingEventArgs> onExiting = (sender, args) => { intExitRequests++; args.Cancel = true; };
            m_game.Do(() => m_game.Game.Exiting += onExiting);
            try
            {
                m_game.PressKey(Keys.Enter);
            }
            finally
            {
                // The handler is removed even if the press throws, so it does not outlive this
                // test.
                m_game.Do(() => m_game.Game.Exiting -= onExiting);
            }
            Assert.Equal(1, intExitRequests);
            m_game.Frames(2);
            // After the cancelled exit, the game must still be on the main menu two frames later.
            Assert.Equal("MainMenuWnd", m_game.ActiveWindow);
        }

        // Trial mode: the character screen on Medium goes to TrialWnd, where A (or Enter) with no gamer signed in shows
        // "Must Sign In!" and B (or Escape) leaves; on Easy the run stops after ES7_Level1_4 with TrialWnd
        [Fact]
        public void TrialModeGatesMediumAndTheLevelsAfterLevel1_4()
        {
            // Trial mode is switched on before any input, so the character screen and level end
            // below behave as in a trial.
            Guide.SetTrialModeForTest(true);
            VirtualPads.Attach(m_game, 1);
            ToTitleScreen();
            m_game.PressKey(Keys.Enter);
            AssertWindow("MainMenuWnd");
            SelectWithKeys("MainMenuWnd", o => o.InternalName == "StoryBG");
            m_game.PressKey(Keys.Enter);
            AssertWindow("ChooseCharacterScreen");
            // X raises the difficulty from 0 to 1, and the DifficultyLock marker appears for the
            // locked setting.
            m_game.PressKey(Keys.X);
            Assert.Equal(1, m_game.Get(() => LWGameplaySession.GetDifficulty()));
            Assert.False(m_game.Get(() => LWUIManager.FindUIObjectInScreen("ChooseCharacterScreen", "DifficultyLock").IsHidden()));
            m_game.PressKey(Keys.Enter);
            AssertWindow("TrialWnd");

            // Counts live "Must Sign In!" objects in TrialWnd's private object list. Each A or
            // Enter should add exactly one.
            Func<int> signInMessages = () => m_game.Get(() => ((List<LWUIObject>)Field(LWUIManager.FindWindowByName("TrialWnd"), "m_aUIObjects")).Count(o => o.Text == "Must Sign In!" && !o.IsDestroyed()));
            int intBefore = signInMessages();
            VirtualPads.Press(m_game, 1, VirtualPads.A);
            Assert.Equal(intBefore + 1, signInMessages());
            m_game.PressKey(Keys.Enter);
            Assert.Equal(intBefore + 2, signInMessages());
            Assert.Equal("TrialWnd", m_game.ActiveWindow);
            VirtualPads.Press(m_game, 1, VirtualPads.B);
            AssertWindow("MainMenuWnd");

            // back on Easy (X twice) into a level, then beat ES7_Level1_4, whose next level is ES7_Level1_5
            m_game.PressKey(Keys.Enter);
            // The main-menu cursor is still on Story, so one Enter opens the character screen
            // again.
            AssertWindow("ChooseCharacterScreen");
            // Two X presses go from 1 back round to 0, and the lock marker hides again.
            m_game.PressKey(Keys.X);
            m_game.PressKey(Keys.X);
            Assert.Equal(0, m_game.Get(() => LWGameplaySession.GetDifficulty()));
            Assert.True(m_game.Get(() => LWUIManager.FindUIObjectInScreen("ChooseCharacterScreen", "DifficultyLock").IsHidden()));
            m_game.PressKey(Keys.Enter);
            m_game.PressKey(Keys.Escape);
            AssertWindow("MainHUD");
            m_game.Do(() =>
            {
                // Jumps straight to ES7_Level1_4 and gives player 0 as many gifts as that level's
                // target, which meets the victory condition.
                LWUIManager.MainGameScene.LoadScene("ES7_Level1_4");
                Player(0).AddToInventory("Gift", LWUIManager.MainGameScene.m_intVictoryCondition_TotalGifts);
            });
            Assert.Equal("ES7_Level1_5", m_game.Get(() => LWUIManager.MainGameScene.NextLevel));
            Assert.True(m_game.WaitUntil(() => LWUIManager.GetActiveWindowName() == "PostGameStatsWnd", 700));
            Assert.True(m_game.WaitUntil(() => (int)Field(LWUIManager.FindWindowByName("PostGameStatsWnd"), "m_intInputCountdown") == 0, 500));
            // Once the stats accept input, Enter leads to TrialWnd instead of loading
            // ES7_Level1_5, and the scene stays ES7_Level1_4.
            m_game.PressKey(Keys.Enter);
            AssertWindow("TrialWnd");
            Assert.Equal("ES7_Level1_4", m_game.Get(() => LWUIManager.MainGameScene.SceneName));
            m_game.PressKey(Keys.Escape);
            AssertWindow("MainMenuWnd");
        }
    }
}
