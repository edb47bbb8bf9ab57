/*
 * Drives the one running game through whole rounds of play and checks the outcomes a player would
 * see. Test code never touches the game directly: every Play helper runs inside GameFixture.Do or
 * Get on the game thread, between frames. Play sets up the player slots, loads levels, reads
 * private scene fields by reflection and resets everything afterwards. Each test steps frames from
 * the test thread and asserts on gameplay status, the active window and HUD text. Every test saves
 * the players' inputs first and calls Play.Leave in finally, so the next test starts from the main
 * menu with the same inputs even after a failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DraroNix;
using DraroNix.AI;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Elfsquad7.Tests
{
    // Brings the shared game into a level as the character and intro screens do, and back to the main menu.
    // Everything here runs on the game thread (inside GameFixture.Do/Get).
    static class Play
    {
        /// <summary>
        /// Static is left out, so SceneField and Layer find only instance fields, public or
        /// private.
        /// </summary>
        const BindingFlags AnyMember = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static LWGameScene Scene { get { return LWUIManager.MainGameScene; } }
        public static LWDefs.GAMEPLAY_STATUS Status { get { return Scene.GameplayStatus; } }

        // The character screen makes the joined players ready; the intro then shows the HUD and loads the level
        public static void StartLevel(string strLevel, int intHeroes)
        {
            // All four slots are set on every call, so players left over from an earlier test
            // cannot join unless they fall below intHeroes.
            for (int i = 0; i < 4; i++)
            {
                LWPlayer player = LWGameplaySession.GetPlayer(i);
                // Slot 0 gets the keyboard and every other joined slot gets its index cast to
                // INPUT_TYPE. With intHeroes 2, for example, slot 0 gets KEYBOARD, slot 1 gets
                // (INPUT_TYPE)1, and slots 2 and 3 get INVALID and are not ready.
                player.InputType = i >= intHeroes ? LWDefs.INPUT_TYPE.INVALID
                                 : i == 0 ? LWDefs.INPUT_TYPE.KEYBOARD : (LWDefs.INPUT_TYPE)i;
                player.IsReadyToPlay = i < intHeroes;
                ClearStats(player);
            }
            LWGameplaySession.LeadPlayerIndex = 0;
            // Two continues, which is where test (b) expects the "Retry (2)" label to come from.
            LWGameplaySession.RemainingContinues = 2;
            LWUIManager.SetActiveWindowByName("MainHUD");
            Scene.LoadScene(strLevel);
        }

        // The players' inputs, then the lead player's index
        public static LWDefs.INPUT_TYPE[] SaveInputs()
        {
            // Returns five entries: the four input types, then the lead index cast to INPUT_TYPE.
            // Leave reads that fifth entry back through an int cast.
            return Enumerable.Range(0, 4).Select(i => LWGameplaySession.GetPlayer(i).InputType)
                .Concat(new[] { (LWDefs.INPUT_TYPE)LWGameplaySession.LeadPlayerIndex }).ToArray();
        }

        // Back to the main menu through the game's own reset, with the players' inputs and lead player as they were
        public static void Leave(LWDefs.INPUT_TYPE[] aInputs)
        {
            // The method is looked up on the scene's runtime type because Scene is typed as
            // LWGameScene. If the type had no public ResetES7GameData, Invoke would throw on a
            // null MethodInfo.
            Scene.GetType().GetMethod("ResetES7GameData").Invoke(Scene, null);
            // The saved inputs and cleared stats are applied after the reset, so they win over
            // whatever the reset leaves behind.
            for (int i = 0; i < 4; i++)
            {
                LWGameplaySession.GetPlayer(i).InputType = aInputs[i];
                ClearStats(LWGameplaySession.GetPlayer(i));
            }
            LWGameplaySession.LeadPlayerIndex = (int)aInputs[4];
        }

        static void ClearStats(LWPlayer player)
        {
            // Both the per-level counters and the totals are zeroed, so assertions such as
            // EnemiesKilled == 1 or TotalGifts == target count from zero.
            foreach (string strItem in new[] { "Gift", "TotalGifts", "EnemiesKilled", "TotalEnemiesKilled", "SundialsGrabbed", "TotalSundialsGrabbed" })
            {
                player.SetInventory(strItem, 0);
            }
        }

        public static LWGameObject Hero(int i)
        {
            // GetField without flags finds only public fields. The array is indexed by player
            // slot.
            return ((LWGameObject[])Scene.GetType().GetField("m_aHeroGameObjs").GetValue(Scene))[i];
        }

        public static LWGameObject Heart() { return SceneField<LWGameObject>("m_objKevinsHeart"); }

        public static T SceneField<T>(string strName)
        {
            return (T)Scene.GetType().GetField(strName, AnyMember).GetValue(Scene);
        }

        // The objects of one object layer (Enemy, Pickup, Bullet, Player) of the main scene
        public static List<LWBasicObject> Layer(string strLayer)
        {
            // The map is read from the field declared on LWGameScene itself. An unknown layer name
            // throws KeyNotFoundException.
            var groups = (Dictionary<string, LWObjectGroup>)typeof(LWGameScene).GetField("m_mapGameObjGroups", AnyMember).GetValue(Scene);
            LWObjectGroup group = groups[strLayer];
            return Enumerable.Range(0, group.GetObjectCount()).Select(i => group.GetObjectAtIndex(i)).ToList();
        }

        public static bool Shown(string strWindow, string strObject)
        {
            LWUIObject obj = LWUIManager.FindUIObjectInScreen(strWindow, strObject);
            // A missing object counts as not shown instead of throwing.
            return obj != null && !obj.IsHidden();
        }

        public static string Text(string strWindow, string strObject)
        {
            LWUIObject obj = LWUIManager.FindUIObjectInScreen(strWindow, strObject);
            // A missing object gives null, so Assert.Equal reports a mismatch rather than an
            // exception.
            return obj == null ? null : obj.Text;
        }

        // A template from the game's data whose AI ruleset chases players, preferring the enemies the game drops
        public static LWObjectTemplate ChasingEnemyTemplate()
        {
            // The three named templates come first, followed by every template by index, so
            // FirstOrDefault tries them before the rest. A name FindTemplate cannot find yields
            // null, and the filter below drops it.
            IEnumerable<LWObjectTemplate> all = new[] { "EI2_GinsuPolly", "EI2_TerribleTop", "EI2_AcidAlien" }
                .Select(LWObjectTemplateLibrary.FindTemplate)
                .Concat(Enumerable.Range(0, LWObjectTemplateLibrary.GetTemplateCount()).Select(LWObjectTemplateLibrary.FindTemplateByIndex));
            // A template qualifies only if it prefers the enemy layer, has an [AI] entry, and that
            // ruleset targets players. The method returns null when no template qualifies.
            return all.FirstOrDefault(t => t != null && t.PreferedObjectLayer == LWDefs.GAMEOBJ_LAYER_ENEMY
                && t.DoesGeneralDataExist("[AI]") && Chases(LWAIRulesetLibrary.FindRuleset(t.GetGeneralData("[AI]"))));
        }

        static bool Chases(LWAIRuleset ruleset)
        {
            // A ruleset name that cannot be found gives null, which counts as not chasing.
            return ruleset != null && Enumerable.Range(0, ruleset.GetAIRuleCount())
                .Any(i => ruleset.GetAIRuleByIndex(i).LogicType == LWDefs.AILOGIC_TARGET_PLAYER_OBJECTS);
        }

        // An enemy put into the level the way EI2_MainGame drops one from the sky
        public static LWGameObject DropEnemy(LWObjectTemplate template, float fX, float fY)
        {
            LWGameObject enemy = (LWGameObject)Scene.CreateObjectFromTemplate(template, true);
            // The bounds span the whole tilemap and reach 500 px above its top edge.
            enemy.SetDestructionBounds(0, -500, Scene.GetTilemap_Main().CalcTotalPixelWidth(), Scene.GetTilemap_Main().CalcTotalPixelHeight());
            enemy.SetPosition(fX, fY);
            enemy.SetTilemapParent(Scene.GetTilemap_Main());
            // A small downward acceleration makes the enemy fall; test (e) zeroes it so the enemy
            // hangs in place.
            enemy.SetYAcceleration(0.1f);
            return enemy;
        }

        // The shipped scene file that holds the given line, e.g. the boss level
        public static string FindLevel(Func<string[], bool> match)
        {
            string strFolder = Path.Combine(AppContext.BaseDirectory, "Data");
            // Sorting the file names makes the same first match win on every run. Each candidate
            // file is read whole and handed to match.
            return Directory.GetFiles(strFolder, "ES7_Level*.Scene").OrderBy(f => f)
                .Where(f => match(File.ReadAllLines(f))).Select(Path.GetFileNameWithoutExtension).FirstOrDefault();
        }
    }

    // Issue 4: the gameplay jobs through the real classes as LWBaseGame joins them
    [Collection("Game")]
    public class GameplayTests
    {
        const string FirstLevel = "ES7_Level1_1";
        readonly GameFixture m_game;

        // Enter on the post-game stats, again while the window is not yet taking input
        void ConfirmStats()
        {
            // At most 30 presses, and the loop ends as soon as another window is active.
            for (int i = 0; i < 30 && m_game.ActiveWindow == "PostGameStatsWnd"; i++)
            {
                m_game.PressKey(Keys.Enter);
                // After a press that did not leave the window, 16 more frames pass so the window
                // can start taking input. Each round is therefore 4 frames for the press plus 16,
                // about 600 frames at most.
                if (m_game.ActiveWindow == "PostGameStatsWnd") { m_game.Frames(16); }
            }
        }

        public GameplayTests(GameFixture game)
        {
            m_game = game;
            // xUnit builds a new instance for every test, so each test waits up to 120 frames for
            // the storage device before it starts.
            Assert.True(m_game.WaitUntil(() => LWFileManager.StorageDevice != null, 120), "the game never got its storage device");
        }

        // (a) the gifts of all players together reach the level's target: victory text, then the post-game stats
        [Fact]
        public void ReachingTheGiftTargetWinsTheLevelAndShowsThePostGameStats()
        {
            LWDefs.INPUT_TYPE[] aInputs = m_game.Get(Play.SaveInputs);
            try
            {
                // Starting the level and reading the target in one game-thread call ensures the
                // value belongs to the level just loaded.
                int intTarget = m_game.Get(() => { Play.StartLevel(FirstLevel, 2); return Play.Scene.m_intVictoryCondition_TotalGifts; });
                Assert.True(intTarget > 0, FirstLevel + " needs [VictoryCondition_TotalItems]");
                m_game.Frames(3);

                // gifts are added as a gift pickup's ADD_TO_PLAYER_INVENTORY adds them; one short of the target over both players
                m_game.Do(() =>
                {
                    // With a target of 10, player 0 gets 8 and player 1 gets 1, for 9 in total.
                    // The one gift added below makes 10, which shows the target counts all players
                    // together.
                    LWGameplaySession.GetPlayer(0).AddToInventory("Gift", intTarget - 2);
                    LWGameplaySession.GetPlayer(1).AddToInventory("Gift", 1);
                });
                m_game.Frames(3);
                Assert.Equal(LWDefs.GAMEPLAY_STATUS.IN_PROGRESS, m_game.Get(() => Play.Status));

                m_game.Do(() => LWGameplaySession.GetPlayer(1).AddToInventory("Gift", 1));
                // Victory must follow the last gift within 3 frames.
                Assert.True(m_game.WaitUntil(() => Play.Status == LWDefs.GAMEPLAY_STATUS.POSTGAME_VICTORY, 3));
                Assert.True(m_game.Get(() => Play.Shown("MainHUD", "VictoryText")), "the victory text is not shown");
                Assert.Equal("MainHUD", m_game.ActiveWindow);

                // Up to 600 frames are allowed for the victory display to give way to the stats
                // window.
                Assert.True(m_game.WaitUntil(() => LWUIManager.GetActiveWindowName() == "PostGameStatsWnd", 600), "no post-game stats after the victory");
                Assert.Equal(LWDefs.GAMEPLAY_STATUS.POSTGAME_STATS, m_game.Get(() => Play.Status));
                Assert.True(m_game.Get(() => Play.Scene.ScenePaused));
                Assert.False(m_game.Get(() => Play.Shown("MainHUD", "VictoryText")));
                Assert.Equal("Next Level", m_game.Get(() => Play.Text("PostGameStatsWnd", "BBtn")));
            }
            finally
            {
                m_game.Do(() => Play.Leave(aInputs));
            }
        }

        // (b) the timer runs out: DEFEAT with the time-up text, then the stats; confirming there retries the level
        // while continues remain, and returns to the main menu when none are left
        [Fact]
        public void RunningOutOfTimeLosesThenRetriesWithAContinueAndEndsWithoutOne()
        {
            LWDefs.INPUT_TYPE[] aInputs = m_game.Get(Play.SaveInputs);
            try
            {
                // The timer is set low so it runs out within the 40 frames waited next.
                m_game.Do(() => { Play.StartLevel(FirstLevel, 1); Play.Scene.GameTimer = 20; });
                Assert.True(m_game.WaitUntil(() => Play.Status == LWDefs.GAMEPLAY_STATUS.DEFEAT, 40), "the timer ran out without a DEFEAT");
                Assert.True(m_game.Get(() => Play.Shown("MainHUD", "TimeUpText")), "the time-up text is not shown");
                Assert.Equal("MainHUD", m_game.ActiveWindow);

                Assert.True(m_game.WaitUntil(() => LWUIManager.GetActiveWindowName() == "PostGameStatsWnd", 500), "no post-game stats after the defeat");
                Assert.Equal("Retry (2)", m_game.Get(() => Play.Text("PostGameStatsWnd", "BBtn")));
                // These gifts are added before the retry so the check below can show that the
                // retry clears Gift back to 0.
                m_game.Do(() => LWGameplaySession.GetPlayer(0).AddToInventory("Gift", 3));

                ConfirmStats();
                // Confirming Retry spends one continue, taking the count from 2 to 1.
                Assert.Equal(1, m_game.Get(() => LWGameplaySession.RemainingContinues));
                Assert.Equal("MainHUD", m_game.ActiveWindow);
                Assert.Equal(FirstLevel, m_game.Get(() => Play.Scene.SceneName));
                Assert.Equal(LWDefs.GAMEPLAY_STATUS.IN_PROGRESS, m_game.Get(() => Play.Status));
                Assert.Equal(0f, m_game.Get(() => LWGameplaySession.GetPlayer(0).GetItemCountFromInventory("Gift")));
                // A timer above 20 shows the retry reloaded the level's own timer instead of
                // keeping the 20 set earlier.
                Assert.True(m_game.Get(() => Play.Scene.GameTimer) > 20, "the retried level has no fresh timer: the level needs [GameTimer]");

                m_game.Do(() =>
                {
                    // With no continues left, the next defeat offers game over instead of a retry.
                    LWGameplaySession.RemainingContinues = 0;
                    Play.Scene.GameTimer = 20;
                });
                Assert.True(m_game.WaitUntil(() => LWUIManager.GetActiveWindowName() == "PostGameStatsWnd", 500));
                Assert.Equal("Main Menu (Game Over)", m_game.Get(() => Play.Text("PostGameStatsWnd", "BBtn")));

                ConfirmStats();
                Assert.Equal("MainMenuWnd", m_game.ActiveWindow);
                Assert.Equal("ES7_MainMenu_BG", m_game.Get(() => Play.Scene.SceneName));
                // After game over the continues read 2 again.
                Assert.Equal(2, m_game.Get(() => LWGameplaySession.RemainingContinues));
            }
            finally
            {
                m_game.Do(() => Play.Leave(aInputs));
            }
        }

        // (c) "Next Level" on the stats of a won level loads the level's [NextLevel], carrying the gifts into the totals
        [Fact]
        public void NextLevelOnThePostGameStatsLoadsTheLevelsNextLevel()
        {
            LWDefs.INPUT_TYPE[] aInputs = m_game.Get(Play.SaveInputs);
            try
            {
                // The next level's name is read right after loading; an empty string means the
                // level has none.
                string strNext = m_game.Get(() => { Play.StartLevel(FirstLevel, 1); return Play.Scene.NextLevel; });
                Assert.False(strNext == "", FirstLevel + " needs [NextLevel]");
                int intTarget = m_game.Get(() => Play.Scene.m_intVictoryCondition_TotalGifts);
                m_game.Do(() => LWGameplaySession.GetPlayer(0).AddToInventory("Gift", intTarget));
                Assert.True(m_game.WaitUntil(() => LWUIManager.GetActiveWindowName() == "PostGameStatsWnd", 600), "the level was not won");

                ConfirmStats();
                Assert.Equal(strNext, m_game.Get(() => Play.Scene.SceneName));
                Assert.Equal("MainHUD", m_game.ActiveWindow);
                Assert.Equal(LWDefs.GAMEPLAY_STATUS.IN_PROGRESS, m_game.Get(() => Play.Status));
                Assert.False(m_game.Get(() => Play.Scene.ScenePaused));
                // Gift is back to 0 in the new level while TotalGifts holds the whole target,
                // which shows the gifts were carried into the totals.
                Assert.Equal(0f, m_game.Get(() => LWGameplaySession.GetPlayer(0).GetItemCountFromInventory("Gift")));
                Assert.Equal((float)intTarget, m_game.Get(() => LWGameplaySession.GetPlayer(0).GetItemCountFromInventory("TotalGifts")));
            }
            finally
            {
                m_game.Do(() => Play.Leave(aInputs));
            }
        }

        // (d) an enemy whose ruleset has TARGET_PLAYER_OBJECTS walks toward the hero
        [Fact]
        public void AChasingEnemyMovesTowardTheHero()
        {
            LWDefs.INPUT_TYPE[] aInputs = m_game.Get(Play.SaveInputs);
            try
            {
                m_game.Do(() => Play.StartLevel(FirstLevel, 1));
                m_game.Frames(90);
                LWGameObject enemy = m_game.Get(() =>
                {
                    LWObjectTemplate template = Play.ChasingEnemyTemplate();
                    // The enemy is placed 500 px to the right of the hero and 60 px above, with
                    // the hero's position read in the same game-thread call.
                    return template == null ? null : Play.DropEnemy(template, Play.Hero(0).GetXPos() + 500, Play.Hero(0).GetYPos() - 60);
                });
                Assert.True(enemy != null, "no Enemy-layer template has an [AI] ruleset with [AIRULE]|TARGET_PLAYER_OBJECTS");
                // The starting horizontal distance, about 500 if neither object has moved yet.
                float fStart = m_game.Get(() => Math.Abs(enemy.GetXPos() - Play.Hero(0).GetXPos()));

                // Counts as closer once the distance drops by more than 150, for example from 500
                // to below 350, within 900 frames. Destruction also ends the wait, and the assert
                // below then fails.
                bool bCloser = m_game.WaitUntil(() => enemy.IsDestroyed() || Math.Abs(enemy.GetXPos() - Play.Hero(0).GetXPos()) < fStart - 150, 900);
                Assert.True(bCloser && !m_game.Get(() => enemy.IsDestroyed()),
                    "the enemy did not come 150 px closer: " + fStart + " -> " + m_game.Get(() => Math.Abs(enemy.GetXPos() - Play.Hero(0).GetXPos())));
            }
            finally
            {
                m_game.Do(() => Play.Leave(aInputs));
            }
        }

        // (e) the hero fires with the fire key (Space on the keyboard) and the enemy above him, where the shots fly, dies;
        // the kill counts in his EnemiesKilled
        [Fact]
        public void AHerosShotKillsTheEnemyInItsPathAndCountsTheKill()
        {
            LWDefs.INPUT_TYPE[] aInputs = m_game.Get(Play.SaveInputs);
            try
            {
                m_game.Do(() => Play.StartLevel(FirstLevel, 1));
                m_game.Frames(90);
                LWGameObject enemy = m_game.Get(() =>
                {
                    LWObjectTemplate template = Play.ChasingEnemyTemplate();
                    if (template == null) { return null; }
                    // The enemy sits 220 px straight above the hero, with fall and vertical speed
                    // zeroed so it stays in the shots' path.
                    LWGameObject obj = Play.DropEnemy(template, Play.Hero(0).GetXPos(), Play.Hero(0).GetYPos() - 220);
                    obj.SetYAcceleration(0);
                    obj.SetYVelocity(0);
                    return obj;
                });
                Assert.True(enemy != null, "no chasing enemy template in the data");
                Assert.True(m_game.Get(() => Play.Hero(0).GetWeapon() != null), "the hero has no weapon: ES7_WeaponDef_BulblobbingGearifle is missing");

                // Each round pins the enemy above the hero again, since chasing may move it. It
                // then presses Space (4 frames) and waits 10 frames, for at most 40 rounds.
                for (int i = 0; i < 40 && !m_game.Get(() => enemy.IsDestroyed()); i++)
                {
                    m_game.Do(() => { enemy.SetPosition(Play.Hero(0).GetXPos(), Play.Hero(0).GetYPos() - 220); enemy.SetYVelocity(0); });
                    m_game.PressKey(Keys.Space);
                    m_game.Frames(10);
                }
                Assert.True(m_game.Get(() => enemy.IsDestroyed()), "40 shots did not kill the enemy above the hero");
                // Exactly 1, because ClearStats zeroed the count when the level started.
                Assert.Equal(1f, m_game.Get(() => LWGameplaySession.GetPlayer(0).GetItemCountFromInventory("EnemiesKilled")));
            }
            finally
            {
                m_game.Do(() => Play.Leave(aInputs));
            }
        }

        // (f) the boss: grabbing the remote opens Kevin's heart to shots, destroying it wins; after the stats of the
        // last level comes the victory screen, whose confirm returns to the main menu
        [Fact]
        public void GrabbingTheRemoteAndShootingKevinsHeartWinsTheGame()
        {
            // This runs on the test thread because it only reads files. The boss level is the one
            // with that exact victory line and no [NextLevel] line.
            string strBoss = Play.FindLevel(lines => lines.Contains("[VictoryCondition_KillEnemy]|ES7_KevinsHeart") && !lines.Any(l => l.StartsWith("[NextLevel]|")));
            Assert.True(strBoss != null, "no level has [VictoryCondition_KillEnemy]|ES7_KevinsHeart and no [NextLevel]");
            LWDefs.INPUT_TYPE[] aInputs = m_game.Get(Play.SaveInputs);
            try
            {
                m_game.Do(() => Play.StartLevel(strBoss, 1));
                m_game.Frames(2);
                Assert.True(m_game.Get(() => Play.Heart() != null), "the boss level has no heart");
                // Before the remote is taken, the heart is not hit-checked against the bullet
                // layer.
                Assert.False(m_game.Get(() => Play.Heart().ShouldHitCheckBulletLayer), "the heart is shootable before the remote is grabbed");

                // the hero goes to the remote and takes it
                bool bOpen = m_game.WaitUntil(() =>
                {
                    // Every frame the hero is moved onto the remote, for at most 60 frames, until
                    // the heart opens.
                    LWGameObject remote = Play.SceneField<LWGameObject>("m_objKevinsRemote");
                    Play.Hero(0).SetPosition(remote.GetXPos(), remote.GetYPos());
                    return Play.Heart().ShouldHitCheckBulletLayer;
                }, 60);
                Assert.True(bOpen, "taking ES7_KevinsRemote did not open the heart (SEND_SCENE_MESSAGE ES7_Kevins_Remote_Grabbed)");

                // stand under the heart and fire until it is destroyed; take the remote again whenever the chest closes
                bool bWon = m_game.WaitUntil(() =>
                {
                    // Any status change ends the wait; the assert after the loop checks that the
                    // change was a victory.
                    if (Play.Status != LWDefs.GAMEPLAY_STATUS.IN_PROGRESS) { return true; }
                    LWGameObject heart = Play.Heart();
                    LWGameObject hero = Play.Hero(0);
                    if (heart.ShouldHitCheckBulletLayer)
                    {
                        // The hero stands 110 px below the heart with no vertical speed and fires
                        // through OnFireWeapon directly, one shot attempt per frame, with no key
                        // press involved.
                        hero.SetPosition(heart.GetXPos(), heart.GetYPos() + 110);
                        hero.SetYVelocity(0);
                        hero.OnFireWeapon();
                    }
                    else
                    {
                        // When the heart is closed again, the hero goes back onto the remote to
                        // reopen it.
                        LWGameObject remote = Play.SceneField<LWGameObject>("m_objKevinsRemote");
                        hero.SetPosition(remote.GetXPos(), remote.GetYPos());
                    }
                    return false;
                }, 4000);
                Assert.True(bWon, "the heart was not destroyed in 4000 frames, HP left " + m_game.Get(() => Play.Heart().CurrentHP));
                Assert.Equal(LWDefs.GAMEPLAY_STATUS.POSTGAME_VICTORY, m_game.Get(() => Play.Status));

                Assert.True(m_game.WaitUntil(() => LWUIManager.GetActiveWindowName() == "PostGameStatsWnd", 600));
                ConfirmStats();
                // After the stats of a level with no next level comes VictoryWnd.
                Assert.Equal("VictoryWnd", m_game.ActiveWindow);
                // Enter is a confirm there, so VictoryWnd calls ResetES7GameData and the game
                // returns to the main menu.
                m_game.PressKey(Keys.Enter);
                Assert.Equal("MainMenuWnd", m_game.ActiveWindow);
                Assert.Equal("ES7_MainMenu_BG", m_game.Get(() => Play.Scene.SceneName));
            }
            finally
            {
                m_game.Do(() => Play.Leave(aInputs));
            }
        }
    }
}
