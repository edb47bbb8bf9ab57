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
    // Issue 4: the item shop's purchases and unlock files, and the level editor's save and reload
    [Collection("Game")]
    public class ShopAndEditorTests
    {
        /// <summary>
        /// Reflection needs these flags to reach the private fields and statics read below.
        /// </summary>
        const BindingFlags AnyMember = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        /// <summary>
        /// The two unlockables show the same name, so only the price in the shown text tells them
        /// apart.
        /// </summary>
        const string Rudolfatron = "?????? - 50 GP";
        const string Santa = "?????? - 100 GP";
        const string Peppamint = "Peppamint Flavabeam - 10 GP";
        const string Juggler = "The Juggler - 15 GP";

        readonly GameFixture m_game;

        public ShopAndEditorTests(GameFixture game)
        {
            m_game = game;
            Assert.True(m_game.WaitUntil(() => LWFileManager.StorageDevice != null, 120), "the game never got its storage device");
        }

        string StorageFile(string strName) { return Path.Combine(m_game.StorageFolder, "Elfsquad7", strName); }

        string SelectedItem { get { return m_game.Get(() => Play.Text("ItemShop", "ItemShop_SelectedItemText")); } }

        int Gold { get { return m_game.Get(() => LWGameplaySession.GlobalDataPool.GetDataAsInt("Gold")); } }

        void SetGold(int intGold) { m_game.Do(() => LWGameplaySession.GlobalDataPool.AddData("Gold", "" + intGold)); }

        // Walks the 4x3 grid with the arrow keys (right along a row, down at its end) until the item is selected
        void Select(string strItem)
        {
            // 12 moves cover the 4 x 3 grid. Each press waits for the cursor to stop, and only a
            // press that changed the selection counts, so a press swallowed during a move is
            // repeated.
            for (int intMoves = 0; intMoves < 12 && SelectedItem != strItem; )
            {
                m_game.WaitUntil(() => !LWUIManager.FindUIObjectInScreen("ItemShop", "ItemShop_Cursor").IsMoving(), 120);
                string strBefore = SelectedItem;
                m_game.PressKey(intMoves % 4 == 3 ? Keys.Down : Keys.Right);
                if (SelectedItem != strBefore) { intMoves++; }
            }
            Assert.Equal(strItem, SelectedItem);
        }

        // Ctrl+S in the editor, then Escape out of it
        void SaveAndLeaveTheEditor()
        {
            // Ctrl is down a frame before S so the game sees Ctrl+S, and it is up a frame before
            // Escape so Escape is read on its own.
            m_game.KeyDown(Keys.LeftControl);
            m_game.Frames(1);
            m_game.PressKey(Keys.S);
            m_game.KeyUp(Keys.LeftControl);
            m_game.Frames(1);
            m_game.PressKey(Keys.Escape);
        }

        // The unlock file is there and closed (nobody holds it open)
        void AssertUnlockFileWritten(string strName)
        {
            Assert.True(File.Exists(StorageFile(strName)), strName + " was not written to the storage container");
            // FileShare.None throws if any handle is still open on the file, so this also checks
            // the game closed it.
            using (File.Open(StorageFile(strName), FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
        }

        /// <summary>
        /// Clears the unlock flag and every copy of the character through private fields, so the
        /// purchase can happen again in this or a later run.
        /// </summary>
        static void ForgetUnlock(string strData, string strCharacter)
        {
            ((Dictionary<string, string>)typeof(LWDataPool).GetField("m_mapData", AnyMember).GetValue(LWGameplaySession.GlobalDataPool)).Remove(strData);
            ((List<string>)typeof(LWPlayer).GetField("g_astrAvailableCharactersToPlayAs", AnyMember).GetValue(null)).RemoveAll(s => s == strCharacter);
        }

        // (g) Gold buys an item at its price and only once; too little Gold is refused; the trial locks the
        // full-game columns; Rudolfatron and Santa write their unlock files and join the characters
        [Fact]
        public void TheItemShopSellsByPriceLocksTheTrialAndWritesTheUnlockFiles()
        {
            LWDefs.INPUT_TYPE[] aInputs = m_game.Get(Play.SaveInputs);
            try
            {
                m_game.Do(() =>
                {
                    LWGameplaySession.LeadPlayerIndex = 0;
                    LWGameplaySession.ClearRoulettePowerupList();
                    ForgetUnlock("RudolfatronUnlocked", "ES7_Rudolphatron");
                    ForgetUnlock("SantaUnlocked", "EI2_Santa");
                    // 50 Gold is exactly Rudolfatron's price, so a refusal under the trial comes
                    // from the lock and not from the price.
                    LWGameplaySession.GlobalDataPool.AddData("Gold", "50");
                    LWUIManager.SetActiveWindowByName("ItemShop");
                });
                Assert.Equal("ItemShop", m_game.ActiveWindow);

                // trial: the unlockable is locked whatever the Gold
                Select(Rudolfatron);
                m_game.PressKey(Keys.Enter);
                Assert.Equal(50, Gold);
                Assert.False(File.Exists(StorageFile("RudolfatronUnlocked.txt")));

                // the full game, shop opened again
                m_game.Do(() => { Guide.SetTrialModeForTest(false); LWUIManager.SetActiveWindowByName("ItemShop"); });
                m_game.PressKey(Keys.Enter);
                Assert.Equal(0, Gold);
                AssertUnlockFileWritten("RudolfatronUnlocked.txt");
                Assert.True(m_game.Get(() => LWGameplaySession.GlobalDataPool.DoesDataExist("RudolfatronUnlocked")));
                Assert.Equal("ES7_Rudolphatron", m_game.Get(() => LWPlayer.GetNextAvailableCharactersToPlayAs("EI2_Zoe")));

                // a full-game item: bought, and shown under the crate of bought items, no longer under the trial lock
                Select(Juggler);
                SetGold(15);
                m_game.PressKey(Keys.Enter);
                Assert.True(m_game.Get(() => LWGameplaySession.IsItemInRoulettePowerupList("ES7_TheJuggler_Icon")));
                Assert.Equal(0, Gold);
                Assert.Equal("ES7_Icon_CrateOverlay", m_game.Get(() =>
                {
                    // Cell [2, 0] of the private crate grid is read as The Juggler's crate.
                    LWBasicObject crate = ((LWBasicObject[,])typeof(ES7_ItemShopWnd).GetField("m_auiobjCrateIconGrid", AnyMember).GetValue(LWUIManager.FindWindowByName("ItemShop")))[2, 0];
                    return crate.IsHidden() ? "hidden" : crate.GetTemplateInternalName();
                }));

                // a 10 GP item: refused with no Gold, bought with 10, not bought twice
                Select(Peppamint);
                m_game.PressKey(Keys.Enter);
                Assert.False(m_game.Get(() => LWGameplaySession.IsItemInRoulettePowerupList("ES7_PeppamintFlavabeam_Icon")));
                SetGold(10);
                m_game.PressKey(Keys.Enter);
                Assert.True(m_game.Get(() => LWGameplaySession.IsItemInRoulettePowerupList("ES7_PeppamintFlavabeam_Icon")));
                Assert.Equal(0, Gold);
                // With the item already bought, a second Enter must leave the 10 Gold untouched.
                SetGold(10);
                m_game.PressKey(Keys.Enter);
                Assert.Equal(10, Gold);

                // Santa: 99 GP is not enough, 100 is
                Select(Santa);
                // One Gold short of the price.
                SetGold(99);
                m_game.PressKey(Keys.Enter);
                Assert.Equal(99, Gold);
                Assert.False(File.Exists(StorageFile("SantaUnlocked.txt")));
                SetGold(100);
                m_game.PressKey(Keys.Enter);
                Assert.Equal(0, Gold);
                AssertUnlockFileWritten("SantaUnlocked.txt");
                Assert.True(m_game.Get(() => LWGameplaySession.GlobalDataPool.DoesDataExist("SantaUnlocked")));
            }
            finally
            {
                m_game.Do(() =>
                {
                    // Trial mode is turned back on and all unlocks forgotten, so other tests start
                    // from the trial with nothing bought.
                    Guide.SetTrialModeForTest(true);
                    ForgetUnlock("RudolfatronUnlocked", "ES7_Rudolphatron");
                    ForgetUnlock("SantaUnlocked", "EI2_Santa");
                    LWGameplaySession.ClearRoulettePowerupList();
                    LWGameplaySession.GlobalDataPool.AddData("Gold", "0");
                    Play.Leave(aInputs);
                });
                File.Delete(StorageFile("RudolfatronUnlocked.txt"));
                File.Delete(StorageFile("SantaUnlocked.txt"));
            }
        }

        // (h) E enters the editor in a level, Ctrl+S saves <scene>.Scene to the storage container, Escape leaves it;
        // loading the level then takes the saved copy, which must give back the level as it was plus the edit
        [Fact]
        public void TheEditorSavesTheLevelToStorageAndLoadingPrefersTheSavedCopy()
        {
            const string Level = "ES7_Level1_1";
            const string Toy = "ES7_Toy_Red_1";
            string strSaved = StorageFile(Level + ".Scene");
            LWDefs.INPUT_TYPE[] aInputs = m_game.Get(Play.SaveInputs);
            try
            {
                // No saved copy may exist yet, or the first start would load it instead of the
                // shipped level.
                File.Delete(strSaved);
                var shipped = m_game.Get(() =>
                {
                    Play.StartLevel(Level, 1);
                    return new { Next = Play.Scene.NextLevel, Color = Play.Scene.BGColor };
                });
                // The shipped file's [OBJECT] lines are the baseline: the saved copy must hold
                // exactly one more.
                string[] astrShippedObjects = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Data", Level + ".Scene")).Where(l => l.StartsWith("[OBJECT]|")).ToArray();
                m_game.Frames(30);

                m_game.PressKey(Keys.E);
                Assert.True(m_game.Get(() => Play.Scene.IsEditorEnabled()), "E did not enter the editor");
                Assert.True(m_game.Get(() => Play.Scene.ScenePaused));

                // Ctrl+Shift+H shows or hides the other tile layers once per press, however long it is held
                Func<bool> hideOtherLayers = () => (bool)typeof(LWGameScene).GetField("m_bEditor_HideOtherLayers", AnyMember).GetValue(Play.Scene);
                bool bHidden = m_game.Get(hideOtherLayers);
                m_game.KeyDown(Keys.LeftControl);
                m_game.KeyDown(Keys.LeftShift);
                m_game.Frames(1);
                m_game.KeyDown(Keys.H);
                // The toggle must happen within 5 of the wait, and then one more held frame must
                // not flip it back.
                Assert.True(m_game.WaitUntil(() => hideOtherLayers() != bHidden, 5), "Ctrl+Shift+H did not toggle the other layers");
                m_game.Frames(1);
                bool bHeld = m_game.Get(hideOtherLayers);
                m_game.KeyUp(Keys.H);
                m_game.KeyUp(Keys.LeftShift);
                m_game.KeyUp(Keys.LeftControl);
                m_game.Frames(1);
                Assert.True(bHeld != bHidden, "holding Ctrl+Shift+H toggled the other layers again");

                // an object dropped as the editor's left click drops it (LWGameScene.HandleEditorInput): at the editor nub,
                // which follows the mouse and the camera
                Vector2 v2Placed = m_game.Get(() =>
                {
                    LWBasicObject nub = (LWBasicObject)typeof(LWGameScene).GetField("m_gameobjEditorNub", AnyMember).GetValue(Play.Scene);
                    LWBasicObject placed = Play.Scene.CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate(Toy), true);
                    // The object is put at the nub, which follows the mouse and the camera, as the
                    // left click puts it.
                    placed.SetPosition(nub.GetXPos(), nub.GetYPos());
                    placed.SetTilemapParent(Play.Scene.GetTilemap_Main());
                    placed.WasPlacedByEditor = true;
                    return new Vector2(placed.GetXPos(), placed.GetYPos());
                });

                SaveAndLeaveTheEditor();
                Assert.True(File.Exists(strSaved), "Ctrl+S did not save " + Level + ".Scene in the storage container");
                Assert.False(m_game.Get(() => Play.Scene.IsEditorEnabled()), "Escape did not leave the editor");
                Assert.False(m_game.Get(() => Play.Scene.ScenePaused));

                // the level again, as a retry loads it: from the saved copy
                var reloaded = m_game.Get(() =>
                {
                    // A load failure is returned instead of thrown, so the message can name where
                    // the object was placed.
                    try { Play.StartLevel(Level, 1); }
                    catch (Exception e) { return new { Error = e, Next = "", Color = Color.Black }; }
                    return new { Error = (Exception)null, Next = Play.Scene.NextLevel, Color = Play.Scene.BGColor };
                });
                Assert.True(reloaded.Error == null, "the saved copy (object placed at " + v2Placed + ") does not load: " + reloaded.Error);
                m_game.Frames(1);
                // The toy is looked for in both the pickup and enemy layers and matched on its
                // whole-pixel x.
                int intToysReloaded = m_game.Get(() => Play.Layer(LWDefs.GAMEOBJ_LAYER_PICKUP).Concat(Play.Layer(LWDefs.GAMEOBJ_LAYER_ENEMY))
                    .Count(o => o.GetTemplateInternalName() == Toy && (int)o.GetXPos() == (int)v2Placed.X));
                string[] astrSavedObjects = File.ReadAllLines(strSaved).Where(l => l.StartsWith("[OBJECT]|")).ToArray();

                // a second editing session on the reloaded level saves it again, with the object still in it
                m_game.PressKey(Keys.E);
                SaveAndLeaveTheEditor();
                // Surrounding the name with pipes keeps longer names that start with the toy's
                // name from matching.
                int intToysSavedAgain = File.ReadAllLines(strSaved).Count(l => l.StartsWith("[OBJECT]|") && l.Contains("|" + Toy + "|"));
                // Assert.Multiple reports every failing check together instead of stopping at the
                // first.
                Assert.Multiple(
                    () => Assert.Equal(shipped.Next, reloaded.Next),
                    () => Assert.Equal(shipped.Color, reloaded.Color),
                    () => Assert.True(astrSavedObjects.Length == astrShippedObjects.Length + 1,
                        "the saved copy holds " + astrSavedObjects.Length + " [OBJECT] lines, the level " + astrShippedObjects.Length + " plus the new one"),
                    () => Assert.True(intToysReloaded == 1, "the object placed in the editor is not in the reloaded level"),
                    () => Assert.True(intToysSavedAgain == 1, "saving the reloaded level again lost the object placed in the editor"));
            }
            finally
            {
                // The saved copy is removed so later tests load the shipped level.
                File.Delete(strSaved);
                m_game.Do(() => Play.Leave(aInputs));
            }
        }
    }
}
