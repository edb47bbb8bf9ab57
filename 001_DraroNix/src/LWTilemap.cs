/*
 * Holds one scene layer as a two-dimensional grid of tile objects, with a parallel grid of zone
 * IDs that index a master zone list and an optional particle group. An object that spans several
 * tiles is stored in every cell it covers, but it is drawn, updated and saved only from its origin
 * cell. Either constructor path must end in Init before any method that touches the grid, because
 * Init allocates the tile array, the zone map, the zone list and the update group. Draw limits its
 * work to the camera's view and also updates tiles and clears destroyed ones. WriteToFile and
 * LoadFromFile share a pipe-delimited, tag-per-line format ending in [ENDTILEMAP], and
 * PerformPostLoadCleanup then links tiles to attachment parents by name through the scene.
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
	/// <summary>
	/// A tilemap that stores all of the backgrounds (floors, walls) of a given scene.
	/// </summary>
	public class LWTilemap
	{
        //---------------------------------------------------------------------------
        // Private values
        //---------------------------------------------------------------------------

        private LWTilemapObject[,] m_aTilemap;
        /// <summary>
        /// Tiles whose ShouldAddToUpdateList returns true are added here; ClearTile removes them
        /// before they go back to the pool.
        /// </summary>
        private LWObjectGroup m_groupTilemapObjectsToUpdate;

        /// <summary>
        /// Owning scene, used for pool calls, the main camera, the editor flag, particle spawning
        /// and name lookups.
        /// </summary>
        private LWGameScene m_sceneParent;
        
        /// <summary>
        /// Set only by the layer-type constructor and written into the saved header; the sizing
        /// constructor leaves it unset.
        /// </summary>
        private string m_strTilemapLayerType;
        
        /// <summary>
        /// Set by Init; while false, the size and center calculations return 0, RebuildGridlines
        /// does nothing and Draw returns before drawing.
        /// </summary>
        private bool m_bIsInitialized;
        /// <summary>
        /// CreateNewTilemapObject clears this flag, while Init and Clear set it; ClearTile leaves
        /// it unchanged.
        /// </summary>
        private bool m_bIsEmpty; // True if map is allocated but has no tiles

        /// <summary>
        /// Tilesheet handed to LoadContent for simple tiles during LoadFromFile, and written as the
        /// last header field.
        /// </summary>
        private string m_strDefaultTilesheet;

        /// <summary>
        /// Map size in tiles; after Init these match the array dimensions, and every bounds check
        /// and grid loop uses them.
        /// </summary>
        private int m_intMapWidth;
        private int m_intMapHeight;
        /// <summary>
        /// Tile size in pixels; world positions are divided by these values to get tile indexes,
        /// and tile indexes are multiplied by them to build rectangles.
        /// </summary>
        private int m_intTilePxlWidth;
        private int m_intTilePxlHeight;

        /// <summary>
        /// Created lazily by the first AddParticle call, so it stays null on maps that never spawn
        /// particles.
        /// </summary>
        private LWParticleGroup m_particleGroup;

        // Drawing stuff
        private Texture2D m_tex2dBlackSquare;
        /// <summary>
        /// One rectangle per grid line: a map of n tiles has n + 1 borders, so these arrays hold
        /// width + 1 and height + 1 entries.
        /// </summary>
        private Rectangle[] m_aGridlineDrawRects_Vertical;
        private Rectangle[] m_aGridlineDrawRects_Horizontal;
        /// <summary>
        /// Turned on only through the property or ToggleGridDisplay; Init resets it to off.
        /// </summary>
        private bool m_bDrawGrid;

        // Zone array, specified
        private List<LWTilemapZone> m_aTilemapZoneList;
        /// <summary>
        /// Each cell holds an index into m_aTilemapZoneList, or INVALID_DATA when the cell has no
        /// zone.
        /// </summary>
        private int[,] m_aintTilemapZoneMap;

        //---------------------------------------------------------------------------
        // public functions
        //---------------------------------------------------------------------------

        public string TilemapLayerType { get { return m_strTilemapLayerType; } }
        public bool IsInitialized { get { return m_bIsInitialized; } set { m_bIsInitialized = value; } }
        public bool IsEmpty { get { return m_bIsEmpty; } set { m_bIsEmpty = value; } }

        public string DefaultTilesheet { get { return m_strDefaultTilesheet; } set { m_strDefaultTilesheet = value; } }

        /// <summary>
        /// The setters change only the stored numbers and do not resize the arrays, so bounds
        /// checks trust these values to match the allocated grid.
        /// </summary>
        public int MapWidth { get { return m_intMapWidth; } set { m_intMapWidth = value; } }
        public int MapHeight { get { return m_intMapHeight; } set { m_intMapHeight = value; } }
        public int TilePixelWidth { get { return m_intTilePxlWidth; } set { m_intTilePxlWidth = value; } }
        public int TilePixelHeight { get { return m_intTilePxlHeight; } set { m_intTilePxlHeight = value; } }

        public bool DrawGrid { get { return m_bDrawGrid; } set { m_bDrawGrid = value; } }

        /// <summary>
        /// Initializes the tilemap at the given size.
        /// </summary>
        public LWTilemap( LWGameScene parentGameSceneIn, int intMapWidthIn, int intMapHeightIn, int intTileWidthIn, int intTileHeightIn )
        {
            // The scene is stored before Init runs, because Init builds the update group from it.
            m_sceneParent = parentGameSceneIn;
            Init( intMapWidthIn, intMapHeightIn, intTileWidthIn, intTileHeightIn );
        }

        /// <summary>
        /// Preconstructed tilemap that waits to be initalized.
        /// </summary>
        public LWTilemap( LWGameScene parentGameSceneIn, string strLayerTypeIn )
        {
            m_sceneParent = parentGameSceneIn;

            // No storage is allocated yet; the arrays and the zone list remain null until Init.
            m_bIsInitialized = false;
            m_bIsEmpty = true;
            m_strTilemapLayerType = strLayerTypeIn;

            m_aTilemap = null;
            m_groupTilemapObjectsToUpdate = null;

            // The dimensions are marked INVALID_DATA until Init stores the real sizes.
            m_intMapWidth = LWDefs.INVALID_DATA;
            m_intMapHeight = LWDefs.INVALID_DATA;
            m_intTilePxlWidth = LWDefs.INVALID_DATA;
            m_intTilePxlHeight = LWDefs.INVALID_DATA;

            m_bDrawGrid = false;

            m_aTilemapZoneList = null;
            m_aintTilemapZoneMap = null;

            m_particleGroup = null;
        }

        /// <summary>
        /// Initialize the tilemap.
        /// </summary>
        public void Init( int intMapWidthIn, int intMapHeightIn, int intTileWidthIn, int intTileHeightIn )
        {
            // Init Tilemap
            m_bIsInitialized = true;
            // A freshly initialized map has no tiles; CreateNewTilemapObject clears this flag once
            // the first tile is placed.
            m_bIsEmpty = true;

            // Both grids are indexed [x, y], with the width as the first dimension.
            m_aTilemap = new LWTilemapObject[intMapWidthIn, intMapHeightIn];
            m_aintTilemapZoneMap = new int[intMapWidthIn, intMapHeightIn];
            // A new zone list replaces any previous one, so zones added before Init are dropped.
            m_aTilemapZoneList = new List<LWTilemapZone>();

            for ( int x = 0; x < intMapWidthIn; x++ )
            {
                for ( int y = 0; y < intMapHeightIn; y++ )
                {
                    // Every cell starts with no zone assigned.
                    m_aintTilemapZoneMap[x, y] = LWDefs.INVALID_DATA;

                    int randomInt = LWRandomizer.GetRandomNumber( 1, 100 );
                }
            }

            // A new update group replaces the previous one; references in the old group are not
            // carried over.
            m_groupTilemapObjectsToUpdate = new LWObjectGroup( m_sceneParent );

            m_intMapWidth = intMapWidthIn;
            m_intMapHeight = intMapHeightIn;
            m_intTilePxlWidth = intTileWidthIn;
            m_intTilePxlHeight = intTileHeightIn;

            // RebuildGridlines needs the initialized flag and the dimensions set above, so it has
            // to run last.
            m_bDrawGrid = false;
            // draw grid (for editor only)
            RebuildGridlines();
        }

        /// <summary>
        /// Calls LoadContent on all of the currently allocated objects
        /// </summary>
        public void LoadContent( ContentManager Content )
        {
            // Only filled cells are visited, and an object covering several cells is loaded once
            // for each cell it covers.
            for ( int x = 0; x < m_intMapWidth; x++ )
            {
                for ( int y = 0; y < m_intMapHeight; y++ )
                {
                    if ( m_aTilemap[x, y] != null )
                    {
                        m_aTilemap[x, y].LoadContent( Content );
                    }
                }
            }

            // A 1x1 texture that Draw stretches over the gridline rectangles; the grid is skipped
            // while this texture is still null.
            m_tex2dBlackSquare = Content.Load<Texture2D>( "BlackSquare_1x1" );
        }

        /// <summary>
        /// Clears/deallocates all tiles from the tilemap.
        /// </summary>
        public void Clear()
        {
            // The particle group is emptied but kept, so later particles reuse it.
            m_bIsEmpty = true;

            if ( m_particleGroup != null )
            {
                m_particleGroup.Clear();
            }

            for ( int x = 0; x < m_intMapWidth; x++ )
            {
                for ( int y = 0; y < m_intMapHeight; y++ )
                {
                    if ( m_aTilemap[x, y] != null )
                    {
                        // ClearTile nulls every cell of the object's span, so the later cells of
                        // the same object read null and are skipped.
                        ClearTile( x, y );
                    }
                    
                    // The zone map is reset to no zone in every cell, covered or empty.
                    m_aintTilemapZoneMap[x, y] = LWDefs.INVALID_DATA;
                }
            }

            // Once the list is emptied, the next zone added to the master list gets ID 0 again.
            m_aTilemapZoneList.Clear();
        }

        /// <summary>
        /// Creates a new tilemap object at the specified position.
        /// Note: By creating the tile in this function, it allows the possibility for the tilemap object
        ///       to override tilemap functions (such as isTileBlocked...), but not needed currently
        /// </summary>
        public LWTilemapObject CreateNewTilemapObject( string strNewObjInternalNameIn, LWObjectTemplate templateIn, int intTileXIn, int intTileYIn )
        {
            // An empty name is replaced by a generated one: the template name (or SimpleTile)
            // followed by the tile coordinates, so template Wall at (3,4) becomes Wall_3_4.
            if ( strNewObjInternalNameIn == "" )
            {
                if ( templateIn == null )
                {
                    strNewObjInternalNameIn = "SimpleTile";
                }
                else
                {
                    strNewObjInternalNameIn = templateIn.InternalName;
                }
                strNewObjInternalNameIn += "_";
                strNewObjInternalNameIn += intTileXIn;
                strNewObjInternalNameIn += "_";
                strNewObjInternalNameIn += intTileYIn;
            }

            // The object comes from the engine pool with this tilemap as its owner, and its origin
            // is the tile passed in.
            LWTilemapObject newTilemapObject = LWEngine.GetTilemapObjectFromPool( m_sceneParent, strNewObjInternalNameIn, templateIn, this);
            newTilemapObject.SetOriginTilePostion( intTileXIn, intTileYIn );
            
            // Simple tiles default to a span of 1x1; a template with span 2x3 at (5,5) fills cells
            // x 5..6 and y 5..7.
            int intTileSpanX = 1;
            int intTileSpanY = 1;
            if ( templateIn != null )
            {
                intTileSpanX = templateIn.TileSpanX;
                intTileSpanY = templateIn.TileSpanY;
            }

            for ( int x = 0; x < intTileSpanX; x++ )
            {
                for ( int y = 0; y < intTileSpanY; y++ )
                {
                    // Cells of the span that fall off the map are skipped, so an object near the
                    // edge still gets created but covers only its in-bounds cells.
                    if ( IsTileInBounds( intTileXIn + x, intTileYIn + y ) )
                    {
                        // The cell's previous reference is replaced directly; releasing an object
                        // that was there is left to ClearTile.
                        m_aTilemap[intTileXIn + x, intTileYIn + y] = newTilemapObject;
                    }
                }
            }

            m_bIsEmpty = false;

            // Objects join the update group only when ShouldAddToUpdateList asks for it.
            if ( newTilemapObject.ShouldAddToUpdateList() )
            {
                AddTilemapObjectToUpdateList( newTilemapObject );
            }

            return newTilemapObject;
        }

        /// <summary>
        /// Clears and removes the specified tilemap object at the specified tile.
        /// </summary>
        public void ClearTile( int intTileXIn, int intTileYIn )
        {
            // Any covered cell can be passed, because the origin and span read from the object
            // locate and clear every cell it covers.
            LWTilemapObject obj = m_aTilemap[intTileXIn, intTileYIn];
            if ( obj != null )
            {
                int intTileOriginX = obj.GetOriginTileX();
                int intTileOriginY = obj.GetOriginTileY();
                int intTileSpanX = obj.GetTileSpan_Width();
                int intTileSpanY = obj.GetTileSpan_Height();

                for ( int x = 0; x < intTileSpanX; x++ )
                {
                    for ( int y = 0; y < intTileSpanY; y++ )
                    {
                        if ( IsTileInBounds( intTileOriginX + x, intTileOriginY + y ) )
                        {
                            m_aTilemap[intTileOriginX + x, intTileOriginY + y] = null;
                        }
                    }
                }

                // The object leaves the update group before it returns to the pool, so the group
                // never keeps a pooled object.
                m_groupTilemapObjectsToUpdate.Remove( obj );

                LWEngine.ReturnTilemapObjectToPool( obj );
            }
        }

        /// <summary>
        /// Adds the tilemap object to the update list.
        /// </summary>
        public void AddTilemapObjectToUpdateList( LWTilemapObject tilemapObjectIn )
        {
            m_groupTilemapObjectsToUpdate.AddObject( tilemapObjectIn );
        }

        /// <summary>
        /// Returns true if the tile is within the bounds of the map.
        /// </summary>
        public bool IsTileInBounds( int intTileXIn, int intTileYIn )
        {
            // The upper limits are exclusive: on a 20-wide map x runs from 0 to 19.
            return ( intTileXIn >= 0 && intTileYIn >= 0 && intTileXIn < m_intMapWidth && intTileYIn < m_intMapHeight );
        }

        /// <summary>
        /// Given the world position, returns the tile index on the x-axis.
        /// </summary>
        public int GetTileFromWorldPos_X( int intXIn )
        {
            // Zero and negative positions map to tile 0 instead of going out of range; with
            // 16-pixel tiles, x = 40 gives 2 and x = -10 gives 0.
            if ( intXIn > 0 )
            {
                return ( intXIn / m_intTilePxlWidth );
            }
            return 0;
        }

        /// <summary>
        /// Given the world position, returns the tile index on the y-axis.
        /// </summary>
        public int GetTileFromWorldPos_Y( int intYIn )
        {
            // The same rule applies on the y axis: 0 for non-positive input, otherwise integer
            // division by the tile height.
            if ( intYIn > 0 )
            {
                return ( intYIn / m_intTilePxlHeight );
            }
            return 0;
        }

        /// <summary>
        /// Returns the tilemap object that has the given position inside it.
        /// </summary>
        public LWTilemapObject GetTilemapObjectAtPosition( int intXIn, int intYIn )
        { 
            // Positions past the right or bottom edge come back out of bounds and yield null,
            // while negative positions fall on row or column 0.
            int intTileX = GetTileFromWorldPos_X( intXIn );
            int intTileY = GetTileFromWorldPos_Y( intYIn );
            if ( !IsTileInBounds( intTileX, intTileY ) )
            {
                return null;
            }
            return m_aTilemap[intTileX, intTileY];
        }

        /// <summary>
        /// Returns the tilemap object at the specified tile.
        /// </summary>
        public LWTilemapObject GetTilemapObject( int intTileXIn, int intTileYIn )
        {
            if ( !IsTileInBounds( intTileXIn, intTileYIn ) )
            {
                return null;
            }
            // Any covered cell of a multi-tile object returns that same object, not only its
            // origin cell.
            return m_aTilemap[intTileXIn, intTileYIn];
        }

        /// <summary>
        /// Returns the Rectangle of the tile which exists within the given position.
        /// </summary>
        public Rectangle GetTileRectAtPosition( int intXIn, int intYIn )
        {
            int intTileX = GetTileFromWorldPos_X( intXIn );
            int intTileY = GetTileFromWorldPos_Y( intYIn );
            if ( !IsTileInBounds( intTileX, intTileY ) )
            {
                return Rectangle.Empty;
            }

            // The rectangle snaps to the grid: with 16-pixel tiles, position (40,20) lands on tile
            // (2,1), giving a rectangle at (32,16) of size 16x16.
            return new Rectangle( intTileX * m_intTilePxlWidth, intTileY * m_intTilePxlHeight, m_intTilePxlWidth, m_intTilePxlHeight );
        }

        /// <summary>
        /// Returns the Rectangle of the tile at the given tile.
        /// </summary>
        public Rectangle GetTileRectAtTile( int intTileXIn, int intTileYIn )
        {
            if ( !IsTileInBounds( intTileXIn, intTileYIn ) )
            {
                return Rectangle.Empty;
            }

            // Out-of-range tiles return Rectangle.Empty instead of a rectangle outside the map.
            return new Rectangle( intTileXIn * m_intTilePxlWidth, intTileYIn * m_intTilePxlHeight, m_intTilePxlWidth, m_intTilePxlHeight );
        }

        /// <summary>
        /// Returns the LWBasicObject which has the given name.
        /// </summary>
        public LWBasicObject FindTileObjectByName( string strNameIn )
        {
            // Scans by column and then by row and returns the first match, so a multi-tile object
            // is found at its lowest-x, lowest-y covered cell.
            for ( int x = 0; x < MapWidth; x++ )
            {
                for ( int y = 0; y < MapHeight; y++ )
                {
                    if ( ( m_aTilemap[x, y] != null ) &&
                         ( m_aTilemap[x, y].InternalName == strNameIn ) )
                    {
                        return m_aTilemap[x, y];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the center position of the tilemap on the X axis.
        /// </summary>
        public int CalcTilemapCenterX()
        {
            if ( !m_bIsInitialized )
            {
                return 0;
            }

            // Integer division rounds down: a 21-tile map with 16-pixel tiles is 336 pixels wide,
            // giving a center of 168, and 23 tiles give 368 / 2 = 184.
            return ( m_intTilePxlWidth * m_intMapWidth ) / 2;
        }

        /// <summary>
        /// Returns the center position of the tilemap on the Y axis.
        /// </summary>
        public int CalcTilemapCenterY()
        {
            if ( !m_bIsInitialized )
            {
                return 0;
            }

            return ( m_intTilePxlHeight * m_intMapHeight ) / 2;
        }

        /// <summary>
        /// Returns the total pixel width of the tilemap. (Pixel dimensions of the tilemap -> how wide is this tilemap in pixels)
        /// </summary>
        public int CalcTotalPixelWidth()
        {
            if ( !m_bIsInitialized )
            {
                return 0;
            }
            // The width is the tile count times the tile pixel width, or 0 before Init.
            return m_intTilePxlWidth * m_intMapWidth;
        }

        /// <summary>
        /// Returns the total pixel height of the tilemap. (Pixel dimensions of the tilemap -> how tall is this tilemap in pixels)
        /// </summary>
        public int CalcTotalPixelHeight()
        {
            if ( !m_bIsInitialized )
            {
                return 0;
            }
            return m_intTilePxlHeight * m_intMapHeight;
        }

        //---------------------------------------------------
        // Collision functions
        //---------------------------------------------------
        public bool IsTileBlocked_Bottom( int intTileXIn, int intTileYIn )
        {
            // Out-of-bounds and empty cells count as open; a tile blocks from below when it is
            // fully blocked or one of the two south diagonals.
            if ( !IsTileInBounds( intTileXIn, intTileYIn ) )
            {
                return false;
            }

            if ( intTileYIn < 0 || intTileXIn < 0 )
            {
                return false;
            }

            if ( m_aTilemap[intTileXIn, intTileYIn] == null )
            {
                return false;
            }

            if ( m_aTilemap[intTileXIn, intTileYIn].GetTileType() == (int)LWTilemapObject.TILE_TYPE.BLOCKED ||
                 m_aTilemap[intTileXIn, intTileYIn].GetTileType() == (int)LWTilemapObject.TILE_TYPE.BLOCKED_DIAG_SW ||
                 m_aTilemap[intTileXIn, intTileYIn].GetTileType() == (int)LWTilemapObject.TILE_TYPE.BLOCKED_DIAG_SE )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Blocks from above when the tile is fully blocked or one of the two north diagonals (NW,
        /// NE).
        /// </summary>
        public bool IsTileBlocked_Top( int intTileXIn, int intTileYIn )
        {
            if ( !IsTileInBounds( intTileXIn, intTileYIn ) )
            {
                return false;
            }

            if ( m_aTilemap[intTileXIn, intTileYIn] == null )
            {
                return false;
            }

            if ( m_aTilemap[intTileXIn, intTileYIn].GetTileType() == (int)LWTilemapObject.TILE_TYPE.BLOCKED ||
                 m_aTilemap[intTileXIn, intTileYIn].GetTileType() == (int)LWTilemapObject.TILE_TYPE.BLOCKED_DIAG_NW ||
                 m_aTilemap[intTileXIn, intTileYIn].GetTileType() == (int)LWTilemapObject.TILE_TYPE.BLOCKED_DIAG_NE )
            {
                return true;
            }

            return false;
        }

         /// <summary>
         /// Blocks on the left side when the tile is fully blocked or one of the two west diagonals
         /// (NW, SW).
         /// </summary>
         public bool IsTileBlocked_Left( int intTileXIn, int intTileYIn )
        {
            if ( !IsTileInBounds( intTileXIn, intTileYIn ) )
            {
                return false;
            }

            if ( m_aTilemap[intTileXIn, intTileYIn] == null )
            {
                return false;
            }

            if ( m_aTilemap[intTileXIn, intTileYIn].GetTileType() == (int)LWTilemapObject.TILE_TYPE.BLOCKED ||
                 m_aTilemap[intTileXIn, intTileYIn].GetTileType() == (int)LWTilemapObject.TILE_TYPE.BLOCKED_DIAG_NW ||
                 m_aTilemap[intTileXIn, intTileYIn].GetTileType() == (int)LWTilemapObject.TILE_TYPE.BLOCKED_DIAG_SW )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Blocks on the right side when the tile is fully blocked or one of the two east diagonals
        /// (NE, SE).
        /// </summary>
        public bool IsTileBlocked_Right( int intTileXIn, int intTileYIn )
        {
            if ( !IsTileInBounds( intTileXIn, intTileYIn ) )
            {
                return false;
            }

            if ( intTileYIn < 0 || intTileXIn < 0 )
            {
                return false;
            }

            if ( m_aTilemap[intTileXIn, intTileYIn] == null )
            {
                return false;
            }

            if ( m_aTilemap[intTileXIn, intTileYIn].GetTileType() == (int)LWTilemapObject.TILE_TYPE.BLOCKED ||
                 m_aTilemap[intTileXIn, intTileYIn].GetTileType() == (int)LWTilemapObject.TILE_TYPE.BLOCKED_DIAG_NE ||
                 m_aTilemap[intTileXIn, intTileYIn].GetTileType() == (int)LWTilemapObject.TILE_TYPE.BLOCKED_DIAG_SE )
            {
                return true;
            }

            return false;
        }

        //
        // Tilemap zone functions
        //
        public bool IsValidTilemapZoneID( int intID )
        {
            // An ID passes when the zone list exists, the ID is not INVALID_DATA and the ID is
            // below the list count, because IDs are list indexes.
            if ( m_aTilemapZoneList == null )
            {
                return false;
            }

            if ( intID == LWDefs.INVALID_DATA )
            {
                return false;
            }

            if ( m_aTilemapZoneList.Count() <= intID )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The ID is written to the cell even when no zone exists for it yet; the tile is added to
        /// a zone's tile list only when the master list holds that zone.
        /// </summary>
        public void SetTilemapZoneIDAtTile( int intID, int X, int Y )
        {
            if ( !IsTileInBounds( X, Y ) || m_aintTilemapZoneMap == null )
            {
                return;
            }

            m_aintTilemapZoneMap[X, Y] = intID;

            // Update zone array
            if ( GetTilemapZoneFromMasterList( intID ) != null )
            {
                // The zone stores tile coordinates, not pixels; CalcRandomPositionFromZoneIndex
                // converts them to pixels later.
                GetTilemapZoneFromMasterList( intID ).m_av2Tiles.Add( new Vector2( X, Y ) );
            }
        }

        /// <summary>
        /// Clicking a cell that already carries this ID removes the zone from the cell; any other
        /// cell, including one with a different zone, gets this ID.
        /// </summary>
        public void ToggleTilemapZoneIDAtPosition( int intID, float fXIn, float fYIn )
        {
            int intTileX = GetTileFromWorldPos_X( (int)fXIn );
            int intTileY = GetTileFromWorldPos_Y( (int)fYIn );
            if ( !IsTileInBounds( intTileX, intTileY ) || m_aintTilemapZoneMap == null )
            {
                return;
            }

            if ( m_aintTilemapZoneMap[intTileX, intTileY] == intID )
            {
                m_aintTilemapZoneMap[intTileX, intTileY] = LWDefs.INVALID_DATA;
                if ( GetTilemapZoneFromMasterList( intID ) != null )
                {
                    // Vector2 compares by value, so a newly built vector finds and removes the
                    // first matching entry in the tile list.
                    GetTilemapZoneFromMasterList( intID ).m_av2Tiles.Remove( new Vector2( intTileX, intTileY ) );
                }
                return;
            }

            SetTilemapZoneIDAtTile( intID, intTileX, intTileY );
        }

        /// <summary>
        /// The float position is truncated by the int cast before the tile lookup, so 31.9 becomes
        /// 31.
        /// </summary>
        public void SetTilemapZoneIDAtPosition( int intID, float fXIn, float fYIn )
        {
            int intTileX = GetTileFromWorldPos_X( (int)fXIn );
            int intTileY = GetTileFromWorldPos_Y( (int)fYIn );
            if ( !IsTileInBounds( intTileX, intTileY ) || m_aintTilemapZoneMap == null )
            {
                return;
            }

            SetTilemapZoneIDAtTile( intID, intTileX, intTileY );
        }

        /// <summary>
        /// Returns null for out-of-bounds positions, for cells without a zone and for IDs beyond
        /// the end of the list.
        /// </summary>
        public LWTilemapZone GetTilemapZoneAtPosition( float fXIn, float fYIn )
        {
            int intTileX = GetTileFromWorldPos_X( (int)fXIn );
            int intTileY = GetTileFromWorldPos_Y( (int)fYIn );
            if ( !IsTileInBounds( intTileX, intTileY ) || m_aintTilemapZoneMap == null )
            {
                return null;
            }

            return GetTilemapZoneFromMasterList( m_aintTilemapZoneMap[intTileX, intTileY] );
        }

        /// <summary>
        /// Returns the integer ID of the zone at the given tile.
        /// </summary>
        public int GetTilemapZoneIDAtTile( int intXTileIn, int intYTileIn )
        {
            // Returns INVALID_DATA both for out-of-bounds tiles and for cells with no zone.
            if ( !IsTileInBounds( intXTileIn, intYTileIn ) || m_aintTilemapZoneMap == null )
            {
                return LWDefs.INVALID_DATA;
            }

            return m_aintTilemapZoneMap[intXTileIn, intYTileIn];
        }

        //
        // master list stuff
        //

        public void AddTilemapZoneToMasterList( LWTilemapZone tilemapZoneIn )
        {
            // A zone's ID is its position in the list when it is added: the third zone added gets
            // ID 2.
            if ( m_aTilemapZoneList == null )
            {
                m_aTilemapZoneList = new List<LWTilemapZone>();
            }

            m_aTilemapZoneList.Add( tilemapZoneIn );
        }

        public LWTilemapZone GetTilemapZoneFromMasterList( int intIDIn )
        {
            if ( m_aTilemapZoneList == null || intIDIn == LWDefs.INVALID_DATA )
            {
                return null;
            }

            // IDs at or past the list count yield null instead of throwing.
            if ( m_aTilemapZoneList.Count <= intIDIn )
            {
                return null;
            }

            return m_aTilemapZoneList[intIDIn];
        }

        /// <summary>
        /// Returns a random world position which exists within the specified zone index (of the master zone list)
        /// </summary>
        public Vector2 CalcRandomPositionFromZoneIndex( int intZoneIndexIn )
        {
            // The index is not range-checked here, so the caller must pass an existing index,
            // which IsValidTilemapZoneID can confirm; otherwise the list indexer throws.
            Vector2 v2Result = new Vector2( 0,0 );
            LWTilemapZone zone = m_aTilemapZoneList[intZoneIndexIn];
            if ( zone == null || zone.m_av2Tiles.Count() == 0 )
            {
                return v2Result;
            }

            // Pick a random tile
            int intRandomTile = LWRandomizer.GetRandomNumber( zone.m_av2Tiles.Count(), 0 );
            v2Result.X = zone.m_av2Tiles[intRandomTile].X * this.TilePixelWidth;
            v2Result.Y = zone.m_av2Tiles[intRandomTile].Y * this.TilePixelHeight;

            return v2Result;
        }

        //
        // particle stuff
        //
        public void AddParticle( LWBasicObject particleIn )
        {
            // The group is created on first use, so the particle methods work on maps without
            // particles.
            if ( m_particleGroup == null )
            {
                m_particleGroup = new LWParticleGroup( m_sceneParent );
            }

            // Add particle to our list
            m_particleGroup.AddObject( particleIn );
        }

        /// <summary>
        /// Looks up the template named by the spawn definition and creates CalcSpawnCount particles
        /// at one position; it returns the last one created, or null when the template is missing
        /// or the count is 0.
        /// </summary>
        public LWBasicObject AddParticleFromTemplate( LWSpawnDef templateSpawnDefIn, int intXIn, int intYIn )
        {
            LWObjectTemplate template = LWObjectTemplateLibrary.FindTemplate( templateSpawnDefIn.SpawnObjTemplate );
            LWBasicObject newParticle = null;

            if ( template != null )
            {
                int intSpawnCount = templateSpawnDefIn.CalcSpawnCount();
                for ( int i = 0; i < intSpawnCount; i++ )
                {
                    // Don't allow spawning too many particles, just to ensure game performance is lovely at all times
                    if ( m_particleGroup != null && m_particleGroup.GetObjectCount() > 50 )
                    {
                        return newParticle;
                    }
                    
                    // Each particle gets the same name, so looking particles up by name cannot
                    // tell them apart.
                    newParticle = LWEngine.GetBasicObjectFromPool( m_sceneParent, "NewParticle", template );
                    newParticle.SetPosition( intXIn, intYIn );

                    // Calculate lifetime
                    int intParticleLifetime = templateSpawnDefIn.CalcLifetime();
                    // A lifetime of INVALID_DATA leaves the destruction timer unset.
                    if ( intParticleLifetime != LWDefs.INVALID_DATA )
                    {
                        newParticle.SetDestructionTimer( intParticleLifetime );
                    }

                    // Add to our list of particles!
                    AddParticle( newParticle );
                }
            }

            return newParticle;
        }

        public int GetParticleCount()
        {
            if ( m_particleGroup == null )
            {
                return 0;
            }

            // Reports 0 until the first particle creates the group.
            return m_particleGroup.GetObjectCount();
        }

        /// <summary>
        /// Rebuilds the gridline drawing rectangles, which will be drawn in front of the map for debugging purposes.
        /// </summary>
        public void RebuildGridlines()
        {
            if ( !m_bIsInitialized )
            {
                return;
            }

            // These arrays are rebuilt whenever this runs, so they stay in step with the current
            // map and tile sizes.
            m_aGridlineDrawRects_Vertical = new Rectangle[m_intMapWidth + 1];
            m_aGridlineDrawRects_Horizontal = new Rectangle[m_intMapHeight + 1];

            int intMapHeightPxls = m_intMapHeight * m_intTilePxlHeight;
            int intMapWidthPxls = m_intMapWidth * m_intTilePxlWidth;


            for ( int x = 0; x < m_intMapWidth + 1; x++ )
            {
                // Each line is 5 pixels wide and centered on a tile border: with 16-pixel tiles,
                // border 1 spans x 14 to 18; vertical lines run the full map height.
                m_aGridlineDrawRects_Vertical[x] = new Rectangle( ( x * m_intTilePxlWidth ) - 2, 0, 5, intMapHeightPxls );
            }

            for ( int y = 0; y < m_intMapHeight + 1; y++ )
            {
                // Horizontal lines mirror this: they span the full map width and sit from 2 pixels
                // above each border to 2 below it.
                m_aGridlineDrawRects_Horizontal[y] = new Rectangle( 0, ( y * m_intTilePxlHeight ) - 2, intMapWidthPxls, 5 );
            }
        }

        /// <summary>
        /// Toggles the state of drawing the grid.
        /// </summary>
        public bool ToggleGridDisplay()
        {
            // Returns the new state so callers can show it.
            m_bDrawGrid = !m_bDrawGrid;
            return m_bDrawGrid;
        }

        //
        // update/draw functions
        //

        /// <summary>
        /// Updates the tiles
        /// </summary>
        public void UpdateTilemap( GameTime GameTimeIn )
        {
            // Only particles are updated here; tiles are updated inside Draw, one time for each
            // frame that draws them.
            if ( m_particleGroup != null )
            {
                m_particleGroup.UpdateObjects( GameTimeIn );
            }
        }

        /// <summary>
        /// Draws the tiles.
        /// </summary>
        public void Draw( SpriteBatch spriteBatchIn )
        {
            // Without a scene the editor flag stays false, which hides the zone labels and the
            // destination particles.
            bool bIsEditorEnabled = false;
            if ( m_sceneParent != null )
            {
                bIsEditorEnabled = m_sceneParent.IsEditorEnabled();
            }
            
            int intStartX = 0;
            int intStartY = 0;
            int intEndX = m_intMapWidth;
            int intEndY = m_intMapHeight;

            // Figure out if we want to draw this tile
            LWCamera2D camera = m_sceneParent.GetMainCamera();
            // Dividing by the zoom gives the viewport size in world pixels: a 1280-pixel screen at
            // zoom 2 shows 640 world pixels.
            int intViewportHeight = (int)(camera.ViewportHeight / camera.Zoom);
            int intViewportWidth = (int)(camera.ViewportWidth / camera.Zoom);

            // The visible range is padded by 3 tiles on each side: camera x 320, view width 640
            // and 16-pixel tiles give start 0/16 - 3 = -3 (clamped to 0) and end 640/16 + 3 = 43.
            intStartX = GetTileFromWorldPos_X( (int)camera.GetXPos() - (intViewportWidth / 2) ) - 3;
            intStartY = GetTileFromWorldPos_Y( (int)camera.GetYPos() - (intViewportHeight / 2) ) - 3;
            intEndX = GetTileFromWorldPos_X( (int)camera.GetXPos() + (intViewportWidth / 2) ) + 3;
            intEndY = GetTileFromWorldPos_Y( (int)camera.GetYPos() + (intViewportHeight / 2) ) + 3;

            // Clamp values to maps width/height
            if ( intStartX < 0 )
            {
                intStartX = 0;
            }
            if ( intStartY < 0 )
            {
                intStartY = 0;
            }
            // The end values are exclusive loop limits, so clamping to the map size still covers
            // the last column and row.
            if ( intEndX >= this.MapWidth )
            {
                intEndX = this.MapWidth;
            }
            if ( intEndY >= this.MapHeight )
            {
                intEndY = this.MapHeight;
            }



            // The visible range is computed before this check, so the camera is read even for an
            // uninitialized map.
            if ( !m_bIsInitialized )
            {
                return;
            }

            // Draw the black squares at the director of the tilegrid (for editory purpose only, probably)
            if ( m_bDrawGrid )
            {
                if ( m_tex2dBlackSquare != null )
                {
                    // The gridlines drawn are those whose indexes fall in the visible range, not
                    // the whole grid.
                    for ( int x = intStartX; x < intEndX; x++ )
                    {
                        spriteBatchIn.Draw( m_tex2dBlackSquare, m_aGridlineDrawRects_Vertical[x], Color.White );
                    }

                    for ( int y = intStartY; y < intEndY; y++ )
                    {
                        spriteBatchIn.Draw( m_tex2dBlackSquare, m_aGridlineDrawRects_Horizontal[y], Color.White );
                    }
                }
            }

            // An empty map skips both the tiles and the zone labels, but still draws the grid and
            // the particles.
            if ( !m_bIsEmpty )
            {
                // Iterate through tiles and draw
                for ( int y = intStartY; y < intEndY; y++ )
                {
                    for ( int x = intStartX; x < intEndX; x++ )
                    {
                        if ( IsTileInBounds( x, y ) )
                        {
                            // Draw
                            if ( m_aTilemap[x, y] != null )
                            {
                                // Only update / draw tiles which exists at their origin tile
                                if ( m_aTilemap[x, y].GetOriginTileX() == x && m_aTilemap[x, y].GetOriginTileY() == y )
                                {
                                     // A multi-tile object is updated and drawn only when its
                                     // origin cell is inside the visible range; UpdateObject
                                     // receives no GameTime here.
                                     m_aTilemap[x, y].UpdateObject(null);

                                    if ( m_aTilemap[x, y].IsDestroyed() )
                                    {
                                        // Tiles that are destroyed during their update are cleared
                                        // and pooled right away, which nulls every cell of their
                                        // span.
                                        ClearTile( x, y );
                                    }
                                    else
                                    {
                                        m_aTilemap[x, y].Draw( spriteBatchIn );
                                    }
                                }
                            }

                            // Draw zone!
                            if ( bIsEditorEnabled && m_aintTilemapZoneMap != null ) // Draw our zone sources only inside of the editor
                            {
                                if ( m_aintTilemapZoneMap[x, y] != LWDefs.INVALID_DATA )
                                {
                                    // The font is requested for each labeled cell; ContentManager
                                    // returns its cached copy after the first load.
                                    SpriteFont spriteFontRetroEletters = LWFileManager.ContentManager.Load<SpriteFont>( "Retro_Small" );
                                    string strDrawString = "Z";
                                    // The label reads Z plus the ID, for example Z2, drawn 5
                                    // pixels inside the tile's top-left corner at scale 3 and
                                    // layer depth 0.5.
                                    strDrawString += m_aintTilemapZoneMap[x, y];

                                    Vector2 v2Origin = new Vector2( 0, 0 );
                                    Vector2 v2Pos = new Vector2( ( x * m_intTilePxlWidth ) + 5, ( y * m_intTilePxlHeight ) + 5 );
                                    spriteBatchIn.DrawString( spriteFontRetroEletters, strDrawString, v2Pos, Color.White, 0, v2Origin, 3, SpriteEffects.None, 0.5f );

                                }
                            }
                        }
                    }
                }
            }

            // Spawn particles at the zones' destruction destinations (editor only)
            if ( bIsEditorEnabled )
            {
                // This runs on every editor frame: each zone with a non-zero destination may spawn
                // a short-lived particle there, and a zero vector means the zone has no
                // destination.
                for ( int i = 0; i < m_aTilemapZoneList.Count(); i++ )
                {
                    if ( m_aTilemapZoneList[i].AIDestructionDestination != Vector2.Zero )
                    {
                        LWSpawnDef spawnDef = new LWSpawnDef( "HCO_ParticleDef_ExaustTrail1" );
                        spawnDef.LifetimeMax = 20;
                        spawnDef.LifetimeMin = 10;
                        spawnDef.Likelihood = 60;
                        spawnDef.MaxSpawn = 1;
                        spawnDef.MinSpawn = 0;

                        // Particles go through the scene to the main layer's tilemap, not
                        // necessarily to this one.
                        m_sceneParent.AddParticleToFromTemplate( LWDefs.TILEMAP_LAYER_MAIN, spawnDef, 
                                                                 (int)m_aTilemapZoneList[i].AIDestructionDestination.X,
                                                                 (int)m_aTilemapZoneList[i].AIDestructionDestination.Y );
                    }
                }
            }

            // Draw particle group (always last, always in front)
            if ( m_particleGroup != null )
            {
                // Particles are drawn after the tiles so they appear in front of them.
                m_particleGroup.Draw( spriteBatchIn );
            }
        }

        //
        // File functions
        //
        public void WriteToFile( StreamWriter streamWriterIn )
        {
            // Write standard tilemap properties
            streamWriterIn.Write( "[TILEMAP]|" );
            // The header line is [TILEMAP] followed by width, height, tile width, tile height,
            // layer type and default tilesheet, for example [TILEMAP]|20|15|16|16|type|sheet.
            streamWriterIn.Write( m_intMapWidth );
            streamWriterIn.Write( "|" );
            streamWriterIn.Write( m_intMapHeight );
            streamWriterIn.Write( "|" );
            streamWriterIn.Write( m_intTilePxlWidth );
            streamWriterIn.Write( "|" );
            streamWriterIn.Write( m_intTilePxlHeight );
            streamWriterIn.Write( "|" );
            streamWriterIn.Write( m_strTilemapLayerType );
            streamWriterIn.Write( "|" );
            streamWriterIn.WriteLine( m_strDefaultTilesheet );

            // Write master list stuff (first only first, so it's loaded first when read)
            if ( m_aTilemapZoneList != null && m_aTilemapZoneList.Count > 0 )
            {
                // Zones are written in list order, so reading them back rebuilds the same indexes
                // that the [TILEMAPZONEID] lines refer to.
                for ( int i = 0; i < m_aTilemapZoneList.Count; i++ )
                {
                    LWTilemapZone zone = m_aTilemapZoneList[i];
                    streamWriterIn.Write( "[TILEMAPZONE]|" );
                    streamWriterIn.Write( zone.DisplayName );
                    streamWriterIn.Write( "|" );
                    streamWriterIn.Write( zone.ZoneType);
                    streamWriterIn.Write("|");
                    // The destination is written as its X and Y pixel values, the fourth and fifth
                    // fields that LoadFromFile reads.
                    streamWriterIn.Write( zone.AIDestructionDestination.X );
                    streamWriterIn.Write( "|" );
                    streamWriterIn.WriteLine( zone.AIDestructionDestination.Y );
                }
            }

            // Write tiles
            LWTilemapObject currentObject = null;
            for ( int x = 0; x < m_intMapWidth; x++ )
            {
                for ( int y = 0; y < m_intMapHeight; y++ )
                {
                    // Write tile map object if it exists at this tile
                    currentObject = m_aTilemap[x, y];
                    // Only the origin cell writes a record, so a multi-tile object is saved once.
                    if ( currentObject != null && currentObject.GetOriginTileX() == x && currentObject.GetOriginTileY() == y )
                    {
                        // An empty template name marks a simple tile, saved as its position,
                        // source offset in the tilesheet, flip flags and attachment parent name.
                        if ( currentObject.GetTemplateInternalName() == "" )
                        {
                            streamWriterIn.Write( "[TILE_SIMPLE]|" );
                            streamWriterIn.Write( x );
                            streamWriterIn.Write( "|" );
                            streamWriterIn.Write( y );
                            streamWriterIn.Write( "|" );
                       
                            streamWriterIn.Write( currentObject.DrawSourceRectangleOverride.X );
                            streamWriterIn.Write( "|" );
                            streamWriterIn.Write( currentObject.DrawSourceRectangleOverride.Y );
                            streamWriterIn.Write( "|" );

                            streamWriterIn.Write( currentObject.FlipHorizontal );
                            streamWriterIn.Write( "|" );
                            streamWriterIn.Write( currentObject.FlipVertical );
                            streamWriterIn.Write( "|" );
                            streamWriterIn.WriteLine(currentObject.GetAttachmentParentName());
                        }
                        else if ( currentObject.GetTemplateInternalName() == "LWEngine_Tile_GotoMap" || currentObject.GetTemplateInternalName() == "LWEngine_Tile_SpawnObjs" )
                        {
                            // Write custom data to file
                            currentObject.WriteToFile( streamWriterIn );
                        }
                        else
                        {
                            // Template tiles are saved as position, template name, flip flags and
                            // attachment parent name.
                            streamWriterIn.Write( "[TILE_DEFAULT]|" );
                            streamWriterIn.Write( x );
                            streamWriterIn.Write( "|" );
                            streamWriterIn.Write( y );
                            streamWriterIn.Write( "|" );
                            streamWriterIn.Write( currentObject.GetTemplateInternalName() );
                            streamWriterIn.Write( "|" );

                            streamWriterIn.Write( currentObject.FlipHorizontal );
                            streamWriterIn.Write( "|" );
                            streamWriterIn.Write( currentObject.FlipVertical );
                            streamWriterIn.Write( "|" );
                            streamWriterIn.WriteLine( currentObject.GetAttachmentParentName() );
                        }
                     }

                    // Write tilemap zone if it exists at this tile
                    int intZoneID = GetTilemapZoneIDAtTile( x, y );
                    if ( intZoneID != LWDefs.INVALID_DATA )
                    {
                        streamWriterIn.Write( "[TILEMAPZONEID]|" );
                        streamWriterIn.Write( x );
                        streamWriterIn.Write( "|" );
                        streamWriterIn.Write( y );
                        streamWriterIn.Write( "|" );
                        streamWriterIn.WriteLine( intZoneID );
                    }
                }
            }

            // End tilemap encoding
            streamWriterIn.WriteLine( "[ENDTILEMAP]" );
        }

        /// <summary>
        /// Opens up a file path, reads in tilemap data, then allocates and initializes the list of tilemap objects
        /// </summary>
        public void LoadFromFile( StreamReader streamReaderIn, ContentManager contentIn )
        {
            // Reads line by line until [ENDTILEMAP] or the end of the stream; blank lines and
            // unknown tags are passed over.
            string strLine = "";
            string[] delimitedStringArray;

            do
             {
                 strLine = streamReaderIn.ReadLine();
                 if ( strLine != "" )
                 {
                     // Fields are read by position after splitting on the pipe character, so the
                     // field order must match WriteToFile.
                     delimitedStringArray = strLine.Split( '|' );

                     if ( delimitedStringArray[0] == "[TILE_DEFAULT]" )
                     {
                         int intTileX = Convert.ToInt32( delimitedStringArray[1] );
                         int intTileY = Convert.ToInt32( delimitedStringArray[2] );
                         bool bFlipHorz = false;
                         bool bFlipVert = false;
                         // The flags were written as True or False by StreamWriter, which
                         // Convert.ToBoolean reads back.
                         bFlipHorz = Convert.ToBoolean( delimitedStringArray[4] );
                         bFlipVert = Convert.ToBoolean( delimitedStringArray[5] );
                         LWObjectTemplate template = LWObjectTemplateLibrary.FindTemplate( delimitedStringArray[3] );
                         // When the template name is not found, the whole line is skipped and no
                         // tile is created.
                         if ( template != null )
                         {
                             LWTilemapObject newTilemapObject = CreateNewTilemapObject( "", template, intTileX, intTileY );
                             newTilemapObject.FlipHorizontal = bFlipHorz; // Flip after load
                             newTilemapObject.FlipVertical = bFlipVert;
                             // The parent name is only stored here, because the parent object may
                             // not be loaded yet; PerformPostLoadCleanup links them later.
                             if ( delimitedStringArray.Count() == 7 && delimitedStringArray[6] != "" )
                             {
                                 newTilemapObject.PostLoadData_AttachmentParent = delimitedStringArray[6];
                             }
                             newTilemapObject.LoadContent( contentIn );
                         }
                     }
                     else if ( delimitedStringArray[0] == "[TILE_SIMPLE]" )
                     {
                         int intTileX = Convert.ToInt32( delimitedStringArray[1] );
                         int intTileY = Convert.ToInt32( delimitedStringArray[2] );
                         int intOverrideSourceX = Convert.ToInt32( delimitedStringArray[3] );
                         int intOverrideSourceY = Convert.ToInt32( delimitedStringArray[4] );
                         bool bFlipHorz = false;
                         bool bFlipVert = false;
                         bFlipHorz = Convert.ToBoolean( delimitedStringArray[5] );
                         bFlipVert = Convert.ToBoolean( delimitedStringArray[6] );

                         LWTilemapObject newTilemapObject = CreateNewTilemapObject( "", null, intTileX, intTileY );
                         // The source rectangle is always 16x16, whatever the map's tile pixel
                         // size is.
                         newTilemapObject.DrawSourceRectangleOverride = new Rectangle( intOverrideSourceX, intOverrideSourceY, 16, 16 );
                         newTilemapObject.FlipHorizontal = bFlipHorz;
                         newTilemapObject.FlipVertical = bFlipVert;
                         if ( delimitedStringArray.Count() == 8 && delimitedStringArray[7] != "" )
                         {
                             newTilemapObject.PostLoadData_AttachmentParent = delimitedStringArray[7];
                         }
                    	
                         // Loads from DefaultTilesheet, so the tilesheet has to be set before the
                         // tile lines are read.
                         newTilemapObject.LoadContent( contentIn, DefaultTilesheet );
                     }
                     else if ( delimitedStringArray[0] == "[TILE]" )
                     {
                         int intTileX = Convert.ToInt32( delimitedStringArray[1] );
                         int intTileY = Convert.ToInt32( delimitedStringArray[2] );
                         LWObjectTemplate template = LWObjectTemplateLibrary.FindTemplate( delimitedStringArray[3] );
                         LWTilemapObject newTilemapObject = CreateNewTilemapObject( "", template, intTileX, intTileY );
                         // The tile object reads its own further lines from the same reader, which
                         // moves the reader past them.
                         newTilemapObject.LoadFromFile( streamReaderIn );
                     }
                     else if ( delimitedStringArray[0] == "[TILEMAPZONE]" )
                     {
                         // Create our zone, and add to master list
                         LWTilemapZone zone = new LWTilemapZone();
                         zone.DisplayName = delimitedStringArray[1];
                         zone.ZoneType = delimitedStringArray[2];
                         // Lines with fewer than five fields leave the zone's destination at its
                         // default.
                         if ( delimitedStringArray.Count() >= 5 )
                         {
                             zone.AIDestructionDestination = new Vector2( float.Parse( delimitedStringArray[3], System.Globalization.CultureInfo.InvariantCulture ), float.Parse( delimitedStringArray[4], System.Globalization.CultureInfo.InvariantCulture ) );
                         }
                         AddTilemapZoneToMasterList( zone );
                     }
                     else if ( delimitedStringArray[0] == "[TILEMAPZONEID]" )
                     {
                         int intTileX = Convert.ToInt32( delimitedStringArray[1] );
                         int intTileY = Convert.ToInt32( delimitedStringArray[2] );
                         int intZoneID = Convert.ToInt32( delimitedStringArray[3] );
                         // The tile joins a zone's tile list only when that zone is already in the
                         // master list, which is why WriteToFile writes the zone lines before the
                         // tile lines.
                         SetTilemapZoneIDAtTile( intZoneID, intTileX, intTileY );
                      }
                     else if ( delimitedStringArray[0] == "[ENDTILEMAP]" )
                     {
                         break;
                     }
                 }
             }
             while ( !streamReaderIn.EndOfStream );
        
            // Fall back to a default set of zones when the file holds none
            if ( m_aTilemapZoneList.Count() == 0 )
            {
                // When the file defines no zones, five zones are added in this order, giving them
                // IDs 0 to 4.
                LWTilemapZone zone = new LWTilemapZone();
                zone.ZoneType = "HCO_ZONE_FAST_FOOD";
                AddTilemapZoneToMasterList( zone );

                zone = new LWTilemapZone();
                zone.ZoneType = "HCO_ZONE_FAST_PIZZA";
                AddTilemapZoneToMasterList( zone );

                zone = new LWTilemapZone();
                zone.ZoneType = "HCO_ZONE_FANCY_FOOD";
                AddTilemapZoneToMasterList( zone );

                zone = new LWTilemapZone();
                zone.ZoneType = "HCO_ZONE_OFFICE";
                AddTilemapZoneToMasterList( zone );

                zone = new LWTilemapZone();
                zone.ZoneType = "HCO_ZONE_FAST_FOOD";
                AddTilemapZoneToMasterList( zone );
            }
        }

        /// <summary>
        /// Anything the tilemap needs to do post load (to ensure overall integrity), should happen here!
        /// </summary>
        public void PerformPostLoadCleanup()
        {
            // This must run after everything in the scene is loaded, so attachment parents stored
            // by LoadFromFile can be found by name; each covered cell is visited.
            for ( int x = 0; x < m_intMapWidth; x++ )
            {
                for ( int y = 0; y < m_intMapHeight; y++ )
                {
                    if ( m_aTilemap[x, y] != null )
                    {
                        if ( m_aTilemap[x, y].PostLoadData_AttachmentParent != "" )
                        {
                            // A parent name that no scene object matches leaves the tile
                            // unattached.
                            LWBasicObject attachToObject = m_sceneParent.FindObjectByName( m_aTilemap[x, y].PostLoadData_AttachmentParent );
                            if ( attachToObject != null )
                            {
                                attachToObject.AddAttachedObject( m_aTilemap[x, y] );
                            }
                        }
                    }
                }
            }
        }
	}
}
