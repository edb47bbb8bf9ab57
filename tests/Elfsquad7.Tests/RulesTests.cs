using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DraroNix;
using DraroNix.AI;
using Microsoft.Xna.Framework;
using Xunit;

namespace Elfsquad7.Tests
{
    // A bare scene with the game's grid sizes, to parse a scene file into without touching the game's own scene
    class ProbeScene : LWGameScene
    {
        /// <summary>
        /// Every layer gets a 50 x 20 grid of 48 px tiles, so tile (3, 4) starts at pixel (144,
        /// 192) in the asserts below.
        /// </summary>
        public ProbeScene(Game game) : base(game)
        {
            foreach (LWTilemap tilemap in m_mapTilemaps.Values) { tilemap.Init(50, 20, 48, 48); }
        }

        public LWTilemap Tilemap(string strLayer) { return m_mapTilemaps[strLayer]; }

        /// <summary>
        /// The queued layer moves run before the group is read, so objects created or parsed just
        /// before this call are found in their layer.
        /// </summary>
        public LWObjectGroup Group(string strLayer) { ProcessQueue_MoveObjectsToNewLayers(); return m_mapGameObjGroups[strLayer]; }
    }

    // Issue 4: the rules the gameplay rests on: the data parsers, the gift target per hero count, directions
    [Collection("Game")]
    public class RulesTests
    {
        readonly GameFixture m_game;

        public RulesTests(GameFixture game)
        {
            m_game = game;
            // Each test reads data files, so this fails once here with a clear message instead of
            // in every load.
            Assert.True(m_game.WaitUntil(() => LWFileManager.StorageDevice != null, 120), "the game never got its storage device");
        }

        /// <summary>
        /// The action runs through m_game.Get, and whatever it threw comes back as a value (null if
        /// nothing), so a test asserts on the exception instead of having it escape Get.
        /// </summary>
        Exception Catch(Action action)
        {
            return m_game.Get(() =>
            {
                try { action(); return null; }
                catch (Exception e) { return e; }
            });
        }

        /// <summary>
        /// Each test that needs the GT_ data loads both files again, so a test never depends on
        /// another test having run first.
        /// </summary>
        void LoadTestData()
        {
            m_game.Do(() =>
            {
                LWAIRulesetLibrary.LoadFromFile("Data/GT_Rules.aidefs");
                LWObjectTemplateLibrary.LoadTemplatesFromFile("Data/GT_Rules.objdefs");
            });
        }

        // Templates: tags fill their fields, unknown tags become general data, a nested rule block keeps its
        // modifiers and hands the following lines back to its template, weapon defs register, top-level junk is
        // skipped; a malformed number stops the load
        [Fact]
        public void TemplateFileParsesTemplatesRulesAndWeaponsAndRejectsABadNumber()
        {
            LoadTestData();
            var walker = m_game.Get(() =>
            {
                LWObjectTemplate t = LWObjectTemplateLibrary.FindTemplate("GT_Walker");
                LWModifierDef mod = t.GetObjectRule("ON_HIT_BULLET").GetModifier(0);
                return new
                {
                    t.ObjectType, t.PreferedObjectLayer, t.MaxHealth, t.MaxXVelocity, Rect = t.GetTextureRectangle(),
                    t.BoundingBoxOffsets_Top, t.BoundingBoxOffsets_Right, AI = t.GetGeneralData("[AI]"), Flag = t.DoesGeneralDataExist("[GT_Flag]"),
                    Unknown = t.GetGeneralData("[GT_UnknownTag]"), After = t.GetGeneralData("[DisplayName]"),
                    mod.Action, mod.NumericValue, mod.ApplyToHitObject, Rules = t.GetObjectRule("ON_HIT_BULLET").GetModifierCount()
                };
            });
            Assert.Equal("GameObject", walker.ObjectType);
            Assert.Equal("Enemy", walker.PreferedObjectLayer);
            Assert.Equal(3, walker.MaxHealth);
            Assert.Equal(2.5f, walker.MaxXVelocity);
            Assert.Equal(new Rectangle(1, 2, 3, 4), walker.Rect);
            Assert.Equal(5, walker.BoundingBoxOffsets_Top);
            Assert.Equal(8, walker.BoundingBoxOffsets_Right);
            Assert.Equal("GT_Chaser", walker.AI);
            Assert.True(walker.Flag);
            Assert.Equal("kept", walker.Unknown);
            // The tag after the nested rule block is still stored on GT_Walker, which shows the
            // block handed the following lines back to its template.
            Assert.Equal("Walker after the rule", walker.After);
            Assert.Equal(1, walker.Rules);
            Assert.Equal("ADJUST_HP", walker.Action);
            Assert.Equal(-1, walker.NumericValue);
            Assert.False(walker.ApplyToHitObject);

            Assert.Equal("BLOCKED", m_game.Get(() => LWObjectTemplateLibrary.FindTemplate("GT_Tile").TileType));
            var gun = m_game.Get(() => LWWeaponDef.FindWeaponDefByName("GT_Gun"));
            Assert.Equal("GT_Walker", gun.WeaponObjectTemplate);
            Assert.Equal(12, gun.ReloadTime);
            Assert.Equal("GT_Walker", gun.GetSpawnDefAtIndex_OnFire(0).SpawnObjTemplate);

            // Loaded after the good data, so the earlier templates are already in place when this
            // load throws.
            Assert.IsType<FormatException>(Catch(() => LWObjectTemplateLibrary.LoadTemplatesFromFile("Data/GT_BadNumber.objdefs")));
        }

        // AI rulesets: rules in order with their offsets and extra data, comments and unknown tags skipped, an empty
        // ruleset registered; a malformed offset stops the load
        [Fact]
        public void AIRulesetFileParsesRulesAndRejectsABadOffset()
        {
            LoadTestData();
            var chaser = m_game.Get(() =>
            {
                LWAIRuleset r = LWAIRulesetLibrary.FindRuleset("GT_Chaser");
                return new
                {
                    Count = r.GetAIRuleCount(), First = r.GetAIRuleByIndex(0).LogicType, r.GetAIRuleByIndex(0).XOffsetMax,
                    OnTile = r.GetAIRuleByIndex(0).DataPool.DoesDataExist("[TargetMustBeOnATile]"), Second = r.GetAIRuleByIndex(1).LogicType,
                    Empty = LWAIRulesetLibrary.FindRuleset("GT_Empty").GetAIRuleCount()
                };
            });
            Assert.Equal(2, chaser.Count);
            Assert.Equal(LWDefs.AILOGIC_TARGET_PLAYER_OBJECTS, chaser.First);
            Assert.Equal(12.5f, chaser.XOffsetMax);
            Assert.True(chaser.OnTile);
            Assert.Equal(LWDefs.AILOGIC_PATROL, chaser.Second);
            Assert.Equal(0, chaser.Empty);

            Assert.IsType<FormatException>(Catch(() => LWAIRulesetLibrary.LoadFromFile("Data/GT_BadNumber.aidefs")));
        }

        // Scenes: the level settings, placed objects (unknown templates skipped), a tilemap block with its tiles and
        // zones; a malformed coordinate stops the load
        [Fact]
        public void SceneFileParsesSettingsObjectsAndTilemapZonesAndRejectsABadCoordinate()
        {
            LoadTestData();
            var scene = m_game.Get(() =>
            {
                ProbeScene probe = new ProbeScene(m_game.Game);
                // Read through TitleContainer from the test's own Data folder, not from the
                // storage container.
                using (StreamReader reader = new StreamReader(TitleContainer.OpenStream("Data/GT_Parse.Scene")))
                {
                    probe.ParseFromStream(reader);
                }
                LWObjectGroup enemies = probe.Group(LWDefs.GAMEOBJ_LAYER_ENEMY);
                LWBasicObject placed = enemies.GetObjectAtIndex(0);
                LWTilemap main = probe.Tilemap(LWDefs.TILEMAP_LAYER_MAIN);
                return new
                {
                    probe.BGColor, probe.Music, probe.NextLevel, probe.GameTimer, Target = probe.m_intVictoryCondition_TotalGifts,
                    Kill = probe.m_strVictoryCondition_KillEnemy, Objects = enemies.GetObjectCount(), Placed = placed.GetTemplateInternalName(),
                    X = placed.GetXPos(), Y = placed.GetYPos(), Flipped = placed.FlipHorizontal, Tile = main.GetTilemapObject(3, 4).GetTemplateInternalName(),
                    ZoneTile = main.CalcRandomPositionFromZoneIndex(1), ZoneB = main.GetTilemapZoneFromMasterList(1).ZoneType,
                    Destination = main.GetTilemapZoneFromMasterList(1).AIDestructionDestination, main.DefaultTilesheet
                };
            });
            Assert.Equal(new Color(10, 20, 30), scene.BGColor);
            // Names that resolve to nothing (no such cue, no such sheet) are still kept exactly as
            // parsed.
            Assert.Equal("GT_NoSuchCue", scene.Music);
            Assert.Equal("GT_TheNextOne", scene.NextLevel);
            Assert.Equal(1234, scene.GameTimer);
            Assert.Equal(7, scene.Target);
            Assert.Equal("GT_Walker", scene.Kill);
            // One object only: placements of unknown templates are dropped.
            Assert.Equal(1, scene.Objects);
            Assert.Equal("GT_Walker", scene.Placed);
            Assert.Equal(new Vector2(100, 200), new Vector2(scene.X, scene.Y));
            Assert.True(scene.Flipped);
            Assert.Equal("GT_Tile", scene.Tile);
            Assert.Equal("GT_NoSuchSheet", scene.DefaultTilesheet);
            Assert.Equal("GT_ZONE_B", scene.ZoneB);
            Assert.Equal(new Vector2(5, 6), scene.Destination);
            // The random pick gives an exact value only because zone 1 covers a single tile, (7,
            // 2): 7 * 48 = 336 and 2 * 48 = 96.
            Assert.Equal(new Vector2(7 * 48, 2 * 48), scene.ZoneTile);

            Assert.IsType<FormatException>(Catch(() =>
            {
                using (StreamReader reader = new StreamReader(TitleContainer.OpenStream("Data/GT_BadNumber.Scene")))
                {
                    new ProbeScene(m_game.Game).ParseFromStream(reader);
                }
            }));
        }

        // EI2_MainGame.LoadScene raises a level's [VictoryCondition_TotalItems] for 2, 3 and 4 heroes by x1.4, x1.8, x2.2
        [Fact]
        public void TheGiftTargetGrowsWithTheNumberOfHeroes()
        {
            // StartLevel changes the inputs; they are put back in finally even if an assert fails.
            LWDefs.INPUT_TYPE[] aInputs = m_game.Get(Play.SaveInputs);
            try
            {
                int[] aintTargets = m_game.Get(() => Enumerable.Range(1, 4).Select(intHeroes =>
                {
                    // Each start reads the base 10 from the level again, so the raises do not
                    // compound: 10, 10 * 1.4 = 14, 10 * 1.8 = 18, 10 * 2.2 = 22.
                    Play.StartLevel("GT_GiftLevel", intHeroes);
                    return Play.Scene.m_intVictoryCondition_TotalGifts;
                }).ToArray());
                Assert.Equal(new[] { 10, 14, 18, 22 }, aintTargets);
            }
            finally
            {
                m_game.Do(() => Play.Leave(aInputs));
            }
        }

        // A line's y at its own first point and along a level line; a float read under a tag never stored is 0, as the
        // int and string getters give; a spawn def written as the editor saves tiles and read back keeps its sound
        // effect and its attach flag
        [Fact]
        public void LinesDataPoolsAndWrittenSpawnDefsGiveBackTheirValues()
        {
            // The slope is (192 - 240) / (192 - 144) = -1, and at its own first x the line must
            // give that point's y, 240.
            Assert.Equal(240f, new LWLine(144, 240, 192, 192).CalcYAtX(144));
            Assert.Equal(100f, new LWLine(0, 100, 50, 100).CalcYAtX(20));
            // A tag that was never stored reads as 0, not as an exception.
            Assert.Equal(0f, new LWDataPool().GetDataAsFloat("[GT_NeverStored]"));

            LWSpawnDef spawnDef = new LWSpawnDef("");
            // [AttachToParentObj] has no value, so its presence alone sets the flag; [ENDSPAWNDEF]
            // ends the parse.
            using (StreamReader reader = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes("[ObjTemplate]|GT_Walker\n[SoundFX]|Audio/GT_Boom\n[AttachToParentObj]\n[ENDSPAWNDEF]\n"))))
            {
                spawnDef.ParseFromStream(reader);
            }
            MemoryStream written = new MemoryStream();
            // Disposing the writer flushes it and closes written; MemoryStream.ToArray still
            // returns the bytes after close.
            using (StreamWriter writer = new StreamWriter(written)) { spawnDef.WriteToFile(writer); }
            LWSpawnDef reread = new LWSpawnDef("");
            using (StreamReader reader = new StreamReader(new MemoryStream(written.ToArray()))) { reread.ParseFromStream(reader); }
            Assert.Equal("GT_Walker", reread.SpawnObjTemplate);
            Assert.Equal("Audio/GT_Boom", reread.SoundFX);
            Assert.True(reread.AttachToParentObj);
        }

        // In a bare scene: a weapon whose object template is missing fires from its holder; a rule applied with no hit
        // object runs its nested modifiers on the object itself and skips the hit object's; a slope tile (SE) blocks
        // from below; a hero on the last pixel row above a slope tile stays there; the editor's tile-pack list holds
        // the game's tile packs and not the templates' sprite packs
        [Fact]
        public void WeaponsNestedRulesSlopesAndTilePacksInABareScene()
        {
            LoadTestData();
            var scene = m_game.Get(() =>
            {
                ProbeScene probe = new ProbeScene(m_game.Game);
                LWTilemap main = probe.Tilemap(LWDefs.TILEMAP_LAYER_MAIN);
                LWGameObject holder = (LWGameObject)probe.CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("GT_Walker"), false);
                holder.SetPosition(300, 400);
                holder.SetWeaponByName("GT_BareGun");
                bool bFired = holder.OnFireWeapon();
                LWBasicObject shot = probe.Group(LWDefs.GAMEOBJ_LAYER_ENEMY).GetObjectAtIndex(0);

                LWGameObject nester = (LWGameObject)probe.CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("GT_Nester"), false);
                nester.ApplyObjectRule(LWDefs.OBJRULE_ON_ATTACHMENT_COUNTDOWN_EXPIRES, null);

                // Tile (3, 5) covers pixels x 144..191 and y 240..287.
                main.CreateNewTilemapObject("", LWObjectTemplateLibrary.FindTemplate("GT_SlopeSE"), 3, 5);
                LWSidescrollerObject hero = new LWSidescrollerObject(probe, "GT_Hero", null);
                hero.SetTilemapParent(main);
                hero.SetHitCheckTilemapParent(true);
                // x = 154 sits inside the slope tile's column, and y = 239 is the last pixel row
                // above it; the hero must stay at 239.
                hero.SetPosition(3 * 48 + 10, 5 * 48 - 1);
                hero.GetPostion();
                hero.UpdateCollisionDetection();

                return new
                {
                    bFired, Shot = new Vector2(shot.GetXPos(), shot.GetYPos()), Nested = nester.GetYVelocity(),
                    Blocked = main.IsTileBlocked_Bottom(3, 5), HeroY = hero.GetYPos(),
                    Packs = Enumerable.Range(0, LWSpritePackLibrary.GetTileSpritePackCount()).Select(i => LWSpritePackLibrary.FindTileSpritePackByIndex(i).GetInternalName()).ToArray()
                };
            });
            Assert.True(scene.bFired);
            // GT_BareGun's template is missing, so the shot takes the holder's x (300) and sits 80
            // px above its y (400 to 320).
            Assert.Equal(new Vector2(300, 320), scene.Shot);
            // -7 comes only from the nested modifier acting on the object itself, because no hit
            // object was passed.
            Assert.Equal(-7f, scene.Nested);
            Assert.True(scene.Blocked);
            Assert.Equal(5 * 48 - 1, scene.HeroY);
            Assert.Equal(new[] { "HeliGame_Tile_Road_01", "HeliGame_Tile_Road_02", "HeliGame_Tile_RoadToGrass_01", "HeliGame_Tile_Grass_01" }, scene.Packs);
        }

        // Direction names as data spell them; anything else is COUNT
        [Fact]
        public void DirectionNamesMapToTheirDirections()
        {
            var names = new Dictionary<string, LWDefs.DIRECTIONS>
            {
                { "DEFAULT", LWDefs.DIRECTIONS.DEFAULT }, { "NORTH", LWDefs.DIRECTIONS.NORTH }, { "NORTH_EAST", LWDefs.DIRECTIONS.NORTH_EAST },
                { "EAST", LWDefs.DIRECTIONS.EAST }, { "SOUTH_EAST", LWDefs.DIRECTIONS.SOUTH_EAST }, { "SOUTH", LWDefs.DIRECTIONS.SOUTH },
                { "SOUTH_WEST", LWDefs.DIRECTIONS.SOUTH_WEST }, { "WEST", LWDefs.DIRECTIONS.WEST }, { "NORTH_WEST", LWDefs.DIRECTIONS.NORTH_WEST },
                { "north", LWDefs.DIRECTIONS.COUNT }, { "UP", LWDefs.DIRECTIONS.COUNT }
            };
            foreach (KeyValuePair<string, LWDefs.DIRECTIONS> pair in names)
            {
                // "north" maps to COUNT, so matching is case-sensitive; the enum is cast because
                // the lookup returns an int.
                Assert.True((int)pair.Value == LWDefs.GetDirectionFromString(pair.Key), pair.Key);
            }
        }
    }
}
