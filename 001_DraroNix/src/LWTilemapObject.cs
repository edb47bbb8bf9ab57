/*
 * A game object placed on a tilemap grid. It keeps its tile coordinate and derives its pixel
 * position, collision box and draw scale from the parent tilemap's tile size and the template's
 * tile span. Its tile type comes from a template string, and a horizontal flip mirrors the
 * diagonal blocked types. Each tile writes itself as tagged text lines ending in [ENDTILE], and
 * LoadFromFile reads known tags back, which needs InitDataTags to have run first. UpdateObject
 * clears a rendered flag that Draw sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.IO;

namespace DraroNix
{
    public class LWTilemapObject : LWGameObject
    {
        /// <summary>
        /// These values are compared as ints elsewhere in this class: NONE is 0, BLOCKED is 1, and
        /// the four diagonals are 2 to 5 in NE, SE, SW, NW order.
        /// </summary>
        public enum TILE_TYPE
        {
            NONE = 0,
            BLOCKED,
            BLOCKED_DIAG_NE,
            BLOCKED_DIAG_SE,
            BLOCKED_DIAG_SW,
            BLOCKED_DIAG_NW,
            CLIMBABLE,
            PASSTHROUGH,
            INSTANT_DEATH,
            GOTO_MAP,
            AUTOLOAD_SCENE_ABOVE,
            AUTOLOAD_SCENE_BELOW,
            AUTOLOAD_SCENE_LEFT,
            AUTOLOAD_SCENE_RIGHT,
            SPAWN_PLAYER_1,
            SPAWN_PLAYER_2,
            SPAWN_PLAYER_3,
            SPAWN_PLAYER_4,
            SPAWN_OBJECTS,
        }

        // Start: Tilemap file data module

        public enum DATATAGS
        {
            DATATAG_ID_TILEX = 0,
            DATATAG_ID_TILEY,
            DATATAG_ID_OBJTEMPLATE,
            DATATAG_ID_FLIPHORIZONTAL,
            DATATAG_ID_FLIPVERTICAL,
            DATATAG_ID_ATTACHMENTPARENT,
            DATATAG_ID_SPAWNDEF,
            DATATAG_ID_END
        };

        /// <summary>
        /// Maps the first '|'-separated field of a line to its tag; it is null until InitDataTags
        /// runs.
        /// </summary>
        static Dictionary<String, DATATAGS> m_mapDataTags;

        public static void InitDataTags()
        {
            // A fresh dictionary is built on every call, so calling it again replaces the map
            // instead of failing on duplicate keys.
            m_mapDataTags = new Dictionary<string, DATATAGS>();
            m_mapDataTags.Add("[TileX]", DATATAGS.DATATAG_ID_TILEX);
            m_mapDataTags.Add("[TileY]", DATATAGS.DATATAG_ID_TILEY);
            m_mapDataTags.Add("[ObjTemplate]", DATATAGS.DATATAG_ID_OBJTEMPLATE);
            m_mapDataTags.Add("[FlipHorizontal]", DATATAGS.DATATAG_ID_FLIPHORIZONTAL);
            m_mapDataTags.Add("[FlipVertical]", DATATAGS.DATATAG_ID_FLIPVERTICAL);
            m_mapDataTags.Add("[AttachmentParent]", DATATAGS.DATATAG_ID_ATTACHMENTPARENT);
            m_mapDataTags.Add("[SPAWNDEF]", DATATAGS.DATATAG_ID_SPAWNDEF);
            m_mapDataTags.Add("[ENDTILE]", DATATAGS.DATATAG_ID_END);
        }
        // End: Tilemap file data module

        public LWTilemapObject(LWGameScene parentGameSceneIn, string strInternalNameIn, LWObjectTemplate templateIn, LWTilemap tilemapIn) : base(parentGameSceneIn, strInternalNameIn, templateIn)
        {
            // A new tile moves by default and sits at tile (0, 0) until SetOriginTilePostion
            // places it.
            m_bApplyMovement = true;
            m_bHasBeenRendered = false;

            m_tilemapParent = tilemapIn;
            m_v2OriginTilePosition = new Vector2(0, 0);

            if (templateIn != null)
            {
                // The sprite pack is looked up in the library by the template's pack name; a
                // missing name passes null to SetSpritePack.
                SetSpritePack(LWSpritePackLibrary.FindTileSpritePackByName(templateIn.SpritePack));
                SetCurrentAnimation(templateIn.StartingAnimation);
            }

            m_objectType = LWDefs.OBJECT_TYPES.TILEMAP_OBJ;
        }

        /// <summary>
        /// Clears from the most derived class to the least: tilemap fields first, then game-object
        /// data, then basic-object data.
        /// </summary>
        public virtual void ClearAll()
        {
            ClearTilemapObjectData();
            ClearGameObjectData();
            ClearBasicObjectData();
        }

        public void ClearTilemapObjectData()
        {
            m_bApplyMovement = true;
            m_bHasBeenRendered = false;
            m_tilemapParent = null;
            m_v2OriginTilePosition = new Vector2(0, 0);

            // Unlike the constructor, this also drops the sprite manager and the scene loader
            // data, and detaches the tile from its tilemap.
            m_spriteManager = null;
            m_objectType = LWDefs.OBJECT_TYPES.TILEMAP_OBJ;
            m_sceneLoaderData = null;
        }

        public override void SetDataFromTemplate()
        {
            // The base data is applied first, then the sprite pack and starting animation are
            // replaced by the tile-pack lookup.
            base.SetDataFromTemplate();
            if (m_objectTemplate == null)
            {
                return;
            }
          
            SetSpritePack(LWSpritePackLibrary.FindTileSpritePackByName(m_objectTemplate.SpritePack));
            SetCurrentAnimation(m_objectTemplate.StartingAnimation);
        }

        public void SetOriginTilePostion(int intTileXIn, int intTileYIn)
        {
            m_v2OriginTilePosition.X = intTileXIn;
            m_v2OriginTilePosition.Y = intTileYIn;

            if (m_tilemapParent != null)
            {
                // The pixel position is the tile index times the tile size, e.g. tile (3, 2) with
                // 16x16 tiles goes to (48, 32). Without a parent tilemap only the tile coordinate
                // is stored, and the pixel position is left as it was.
                SetPosition(m_tilemapParent.TilePixelWidth * intTileXIn, m_tilemapParent.TilePixelHeight * intTileYIn, 0.0f);
                // Each placement sets TargetPosition X and Y to LWDefs.INVALID_DATA.
                TargetPosition = new Vector3(LWDefs.INVALID_DATA, LWDefs.INVALID_DATA, 0.0f);
            }
        }

        public void SetOriginTilePostion_X(int intTileXIn)
        {
            m_v2OriginTilePosition.X = intTileXIn;
           
            if (m_tilemapParent != null)
            {
                // Same conversion as SetOriginTilePostion on one axis; the other axis keeps its
                // pixel position.
                SetXPos(m_tilemapParent.TilePixelWidth * intTileXIn);
                TargetPosition = new Vector3(LWDefs.INVALID_DATA, LWDefs.INVALID_DATA, 0.0f);
            }
        }

        public void SetOriginTilePostion_Y(int intTileYIn)
        {
            m_v2OriginTilePosition.Y = intTileYIn;

            if (m_tilemapParent != null)
            {
                SetYPos(m_tilemapParent.TilePixelHeight * intTileYIn);
                TargetPosition = new Vector3(LWDefs.INVALID_DATA, LWDefs.INVALID_DATA, 0.0f);
            }
        }

        public int GetOriginTileX()
        {
            // The tile coordinates are stored as floats in a Vector2 but are only ever set from
            // ints, so the cast back is exact.
            return (int)m_v2OriginTilePosition.X;
        }

        public int GetOriginTileY()
        {
            return (int)m_v2OriginTilePosition.Y;
        }

        public int GetTileType()
        {
            // A tile without a template is treated as fully blocked.
            string strTileType = "BLOCKED";
            if (m_objectTemplate != null)
            {
                strTileType = m_objectTemplate.TileType;
            }

            // Any string not listed below, including names such as CLIMBABLE or PASSTHROUGH, maps
            // to NONE.
            int intTileType = (int)TILE_TYPE.NONE;

            if (strTileType == "BLOCKED")
            {
                intTileType = (int)TILE_TYPE.BLOCKED;
            }
            else if (strTileType == "BLOCKED_DIAG_NE")
            {
                intTileType = (int)TILE_TYPE.BLOCKED_DIAG_NE;
            }
            else if (strTileType == "BLOCKED_DIAG_NW")
            {
                intTileType = (int)TILE_TYPE.BLOCKED_DIAG_NW;
            }
            else if (strTileType == "BLOCKED_DIAG_SE")
            {
                intTileType = (int)TILE_TYPE.BLOCKED_DIAG_SE;
            }
            else if (strTileType == "BLOCKED_DIAG_SW")
            {
                intTileType = (int)TILE_TYPE.BLOCKED_DIAG_SW;
            }
            else if (strTileType == "GOTO_MAP")
            {
                intTileType = (int)TILE_TYPE.GOTO_MAP;
            }
            else if (strTileType == "SPAWN_OBJECTS")
            {
                intTileType = (int)TILE_TYPE.SPAWN_OBJECTS;
            }

            // A horizontal flip swaps east and west, so a BLOCKED_DIAG_NE template flipped
            // horizontally reports BLOCKED_DIAG_NW (5 instead of 2). A vertical flip does not
            // change the type.
            if (m_bFlipHorizontal)
            {
                if (intTileType == (int)TILE_TYPE.BLOCKED_DIAG_NE)
                {
                    intTileType = (int)TILE_TYPE.BLOCKED_DIAG_NW;
                }
                else if (intTileType == (int)TILE_TYPE.BLOCKED_DIAG_NW)
                {
                    intTileType = (int)TILE_TYPE.BLOCKED_DIAG_NE;
                }
                else if (intTileType == (int)TILE_TYPE.BLOCKED_DIAG_SE)
                {
                    intTileType = (int)TILE_TYPE.BLOCKED_DIAG_SW;
                }
                else if (intTileType == (int)TILE_TYPE.BLOCKED_DIAG_SW)
                {
                    intTileType = (int)TILE_TYPE.BLOCKED_DIAG_SE;
                }
            }

            return intTileType;
        }

        public bool IsBlockedTile()
        {
            int intTileType = GetTileType();

            // The plain blocked type and all four diagonals count as blocked; every other type,
            // NONE included, does not.
            if (intTileType == (int)TILE_TYPE.BLOCKED ||
                intTileType == (int)TILE_TYPE.BLOCKED_DIAG_NE ||
                intTileType == (int)TILE_TYPE.BLOCKED_DIAG_NW ||
                intTileType == (int)TILE_TYPE.BLOCKED_DIAG_SE ||
                intTileType == (int)TILE_TYPE.BLOCKED_DIAG_SW)

            {
                return true;
            }

            return false;
        }

        public int GetTileSpan_Width()
        {
            // With no template a tile spans one tile each way.
            if (m_objectTemplate != null)
            {
                return m_objectTemplate.TileSpanX;
            }

            return 1;
        }

        public int GetTileSpan_Height()
        {
            if (m_objectTemplate != null)
            {
                return m_objectTemplate.TileSpanY;
            }

            return 1;
        }

        public override LWDefs.OBJECT_TYPES GetObjectType()
        {
            return LWDefs.OBJECT_TYPES.TILEMAP_OBJ;
        }

        public void SetApplyMovement(bool bApplyMovementIn)
        {
            m_bApplyMovement = bApplyMovementIn;
        }

        /// <summary>
        /// Left empty so a tile keeps its flip state as loaded and speed never changes it.
        /// </summary>
        public override void UpdateAutoFlippingBasedOnSpeed()
        {
        }

        public override void RecalcDirection()
        {
            // Tiles always use the default direction, and LoadContent then uses that direction to
            // pick the animation rectangle.
            m_intDirection = (int)LWDefs.DIRECTIONS.DEFAULT;
        }

        public bool ShouldAddToUpdateList()
        {
            // A tile needs per-frame updates only in three cases: its animation has more than one
            // frame, it is moving with movement enabled, or its destruction timer is running. A
            // still tile with a single-frame animation returns false.
            if ((m_spriteManager != null) && (m_spriteManager.GetCurAnimation_TotalFrames() > 1))
            {
                return true;
            }

            if (m_bApplyMovement)
            {
                if (m_v3Acceleration != Vector3.Zero ||
                    m_v3Velocity != Vector3.Zero)
                {
                    return true;
                }
            }

            if (m_intDestructionTimer != 0)
            {
                return true;
            }

            return false;
        }

        public override Rectangle CalcAdjustedBoundingBox()
        {
            Vector2 v2AdjPos;
            v2AdjPos = new Vector2();

            // The top-left corner is the base position minus the draw origin, plus the bounding
            // box's own offset.
            v2AdjPos.X = (m_v3BasePosition.X - m_v2Origin.X);
            v2AdjPos.Y = (m_v3BasePosition.Y - m_v2Origin.Y);

            m_rectAdjustedBoundingBox.X = ((int)v2AdjPos.X) + m_rectBoundingBox.X;
            m_rectAdjustedBoundingBox.Y = ((int)v2AdjPos.Y) + m_rectBoundingBox.Y;

            // This is a tilemap object so we should just use tile size for bounding box, too.
            if (m_tilemapParent != null)
            {
                // The size comes from the tile grid, not the sprite: a 2 by 1 span on 16x16 tiles
                // gives a 32 by 16 box. Without a parent, the width and height already in the
                // adjusted box are kept.
                m_rectAdjustedBoundingBox.Width = GetTileSpan_Width() * m_tilemapParent.TilePixelWidth;
                m_rectAdjustedBoundingBox.Height = GetTileSpan_Height() * m_tilemapParent.TilePixelHeight;
            }

            return m_rectAdjustedBoundingBox;
        }

        public override int AdjustCurHP(int intChangeIn, int intHitPosXIn, int intHitPosYIn)
        {
            // Comparing the destroyed state before and after the base call means the drop below
            // runs only on the hit that destroys the tile, not on later hits.
            bool bPreDestroyed = IsDestroyed();

            int intCurHP = base.AdjustCurHP(intChangeIn, intHitPosXIn, intHitPosYIn);

            if (IsDestroyed() && !bPreDestroyed)
            {
                // On a matching random roll, a coin object is created in the parent scene from its
                // template. It is placed 20 pixels right of and 30 pixels above the tile's
                // position.
                if(LWRandomizer.GetRandomNumber(14, 0) == 1)
                {
                    int intXPos = (int)GetXPos() + 20;
                    int intYPos = (int)GetYPos() - 30;
                    LWBasicObject objGoldfishCoin = m_sceneParent.CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("ES7_GoldfishCoin_1"), true);
                    objGoldfishCoin.SetPosition(intXPos, intYPos);
                }
            }

            return intCurHP;
        }

        public override void LoadContent(ContentManager inContentManager, string inAssetName)
        {
            // After the base load, the scale is forced so that the drawn width covers the tile
            // span exactly.
            base.LoadContent(inContentManager, inAssetName);

            // This section is to enforce the tile size.
            if (m_tilemapParent != null)
            {
                float fRequiredWidth = 0.0f;
                
                if(m_spriteManager != null)
                {
                    fRequiredWidth = m_tilemapParent.TilePixelWidth * GetTileSpan_Width();
                    // The scale is the required width over the source width, e.g. a 2-tile span of
                    // 16-pixel tiles over a 64-pixel-wide frame gives 32 / 64 = 0.5. Only width is
                    // used. With neither a sprite manager nor a draw-source override, the scale
                    // stays as the base load set it.
                    m_fScale = fRequiredWidth / m_spriteManager.GetRectForCurAnimation(m_intDirection).Width;
                }
                else if(m_rectDrawSourceOverride != Rectangle.Empty)
                {
                    fRequiredWidth = m_tilemapParent.TilePixelWidth * GetTileSpan_Width();
                    m_fScale = fRequiredWidth / m_rectDrawSourceOverride.Width;
                }
            }
        }


        public override void LoadContent(ContentManager inContentManager)
        {
            // Same tile-size scaling as the overload that takes an asset name, applied after the
            // base load.
            base.LoadContent(inContentManager);

            // This section is to enforce the tile size.
            if (m_tilemapParent != null)
            {
                float fRequiredWidth = 0.0f;

                if (m_spriteManager != null)
                {
                    fRequiredWidth = m_tilemapParent.TilePixelWidth * GetTileSpan_Width();
                    m_fScale = fRequiredWidth / m_spriteManager.GetRectForCurAnimation(m_intDirection).Width;
                }
                else if (m_rectDrawSourceOverride != Rectangle.Empty)
                {
                    fRequiredWidth = m_tilemapParent.TilePixelWidth * GetTileSpan_Width();
                    m_fScale = fRequiredWidth / m_rectDrawSourceOverride.Width;
                }
            }
        }

        public override void UpdateObject(GameTime GameTimeIn)
        {
            // The base update is not called here; a tile only advances its animation and its spawn
            // definitions.
            if(m_spriteManager != null)
            {
                m_spriteManager.Update(GameTimeIn);
            }
            UpdateSpawnDefs();
            // Cleared on every update and set again by Draw, so it reads true only if the tile was
            // drawn after its latest update.
            m_bHasBeenRendered = false;
        }

        public override void Draw(SpriteBatch inSpriteBatch)
        {
            base.Draw(inSpriteBatch);
            m_bHasBeenRendered = true;
        }

        // Tilemap File
        // [TILE]|<intTileX>|<intTileY>|objectTemplate
        // [FlipHorizontal]
        // [FlipVertical]
        // [AttachmentParent]|<strInternalName>
        // [SPAWNDEF] ..
        // [ENDTILE]
        public void WriteToFile(StreamWriter streamWriterIn)
        {
            // The first line is "[TILE]|x|y|" followed by the template's internal name, or nothing
            // when there is no template. A tile at (3, 7), for example, writes "[TILE]|3|7|" and
            // then its template name.
            streamWriterIn.Write("[TILE]" + "|");
            streamWriterIn.Write(GetOriginTileX());
            streamWriterIn.Write("|");
            streamWriterIn.Write(GetOriginTileY());
            streamWriterIn.Write("|");
            if (m_objectTemplate != null)
            {
                streamWriterIn.WriteLine(m_objectTemplate.InternalName);
            }
            else
            {
                streamWriterIn.WriteLine("");
            }

            // The flip flags and the attachment parent are written only when set, so a missing
            // line means false or none.
            if(m_bFlipHorizontal)
            {
                streamWriterIn.WriteLine("[FlipHorizontal]");
            }
            if (m_bFlipVertical)
            {
                streamWriterIn.WriteLine("[FlipVertical]");
            }

            if (GetAttachmentParentName() != "")
            {
                streamWriterIn.Write("[AttachmentParent]" + "|");
                streamWriterIn.WriteLine(GetAttachmentParentName());
            }

            // SpawnDefs ..
            for(int i = 0; i < m_aSpawnDefs.Count(); i++)
            {
                m_aSpawnDefs[i].WriteToFile(streamWriterIn);
            }

            // This closing tag is what stops LoadFromFile.
            streamWriterIn.WriteLine("[ENDTILE]");
        }

        public void LoadFromFile(StreamReader streamReaderIn)
        {
            string stringLine;
            String[] stringArray;
            DATATAGS eDataTag;

            do
            {
                // Reads one line per pass until it meets [ENDTILE] or the stream ends. Empty
                // lines, lines whose first field is "//" and lines whose first field is not a
                // known tag are skipped.
                stringLine = streamReaderIn.ReadLine();
                if (stringLine != "")
                {
                    stringArray = stringLine.Split('|');
                    if ((stringArray[0] != "") && (stringArray[0] != "//") &&
                        m_mapDataTags.ContainsKey(stringArray[0]))
                    {
                        eDataTag = m_mapDataTags[stringArray[0]];

                        if (eDataTag == DATATAGS.DATATAG_ID_TILEX)
                        {
                            // Numeric fields go through Convert.ToInt32, which throws
                            // FormatException on non-numeric text. A tag line with no second field
                            // throws when index 1 is read.
                            SetOriginTilePostion_X(System.Convert.ToInt32(stringArray[1]));
                        }
                        else if (eDataTag == DATATAGS.DATATAG_ID_TILEY)
                        {
                            SetOriginTilePostion_Y(System.Convert.ToInt32(stringArray[1]));
                        }
                        else if (eDataTag == DATATAGS.DATATAG_ID_OBJTEMPLATE)
                        {
                            SetObjectTemplate(stringArray[1]);
                        }
                        else if (eDataTag == DATATAGS.DATATAG_ID_FLIPHORIZONTAL)
                        {
                            FlipHorizontal = true;
                        }
                        else if (eDataTag == DATATAGS.DATATAG_ID_FLIPVERTICAL)
                        {
                            FlipVertical = true;
                        }
                        else if (eDataTag == DATATAGS.DATATAG_ID_ATTACHMENTPARENT)
                        {
                            // Only the parent's name is kept here; the object it names is not
                            // looked up while reading.
                            PostLoadData_AttachmentParent = stringArray[1];
                        }
                        else if (eDataTag == DATATAGS.DATATAG_ID_SPAWNDEF)
                        {
                            // The spawn definition reads its own following lines from the same
                            // reader, so the outer loop resumes after them.
                            LWSpawnDef spawndefNew = new LWSpawnDef("");
                            spawndefNew.ParseFromStream(streamReaderIn);
                            AddSpawnDef(spawndefNew);
                        }
                        else if (eDataTag == DATATAGS.DATATAG_ID_END)
                        {
                            // Returning on [ENDTILE] leaves the reader at the next line, where the
                            // next tile's data can start.
                            return;
                        }
                    }
                }
            } while (!streamReaderIn.EndOfStream);
        }



        /// <summary>
        /// Decides whether velocity and acceleration make this tile need updates; see
        /// ShouldAddToUpdateList.
        /// </summary>
        protected bool m_bApplyMovement;
        /// <summary>
        /// True between Draw and the next UpdateObject.
        /// </summary>
        protected bool m_bHasBeenRendered;
        /// <summary>
        /// Grid coordinate counted in tiles, not pixels.
        /// </summary>
        protected Vector2 m_v2OriginTilePosition;

        protected LWSceneLoaderData m_sceneLoaderData;
    }
}
