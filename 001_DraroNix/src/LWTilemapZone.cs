using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace DraroNix
{
    /// <summary>
    /// A named area of the tilemap, defined by a list of tile positions, with a type and an AI
    /// target point.
    /// </summary>
    public class LWTilemapZone
    {
        // e.g. "Tide Pool Ripples"
        private string m_strDisplayName;

        // the type of tilemap zone this is, e.g. "Special/Many/Rocky"
        private string m_strZoneType;

        // the AI-specific target to destroy the parent object being AI'd when it hits this zone, typically a tilemap edge (x, 0)
        Vector2 m_v2AIDestructionDestination;

        // list of tiles that define the area
        public List<Vector2> m_av2Tiles;


        // accessors/mutators
        public string DisplayName { get { return m_strDisplayName; } set { m_strDisplayName = value; } }
        public string ZoneType { get { return m_strZoneType; } set { m_strZoneType = value; } }
        public Vector2 AIDestructionDestination { get { return m_v2AIDestructionDestination; } set { m_v2AIDestructionDestination = value; } }

        // constructor
        public LWTilemapZone()
        {
            m_strDisplayName = "";
            m_strZoneType = "";
            // Stays zero until set.
            m_v2AIDestructionDestination = Vector2.Zero;
            // Starts empty; callers add tiles directly through this public field.
            m_av2Tiles = new List<Vector2>();
        }


    } // end class LWTilemapZone
} // end namespace
