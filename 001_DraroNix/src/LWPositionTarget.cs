/*
 * Holds an optional target position per axis. Each SetXTarget, SetYTarget or SetZTarget call
 * stores that coordinate and raises its Has flag, and each per-axis clear lowers the flag and
 * zeroes the coordinate, so a coordinate on an axis without a goal reads 0.
 * DestroyWhenTargetReached is kept alongside for callers to read and set.
 */
using Microsoft.Xna.Framework;


namespace DraroNix
{
    //
    // A helper class providing a target position control
    // Initially used for helping with the mouse controls (mouse targeting)
    //
    public class LWPositionTarget
    {

        bool m_bHasXGoal;
        public bool HasXGoal
        {
            get { return m_bHasXGoal; }
        }
        
        bool m_bHasYGoal;
        public bool HasYGoal
        {
            get { return m_bHasYGoal; }
        }

        bool m_bHasZGoal;
        public bool HasZGoal
        {
            get { return m_bHasZGoal; }
        }

        Vector3 m_v3PositionTarget;

        public float X
        {
            get { return m_v3PositionTarget.X; }
        }

        public float Y
        {
            get { return m_v3PositionTarget.Y; }
        }

        public float Z
        {
            get { return m_v3PositionTarget.Z; }
        }

        bool    m_bDestroyWhenTargetReached;
        public bool DestroyWhenTargetReached
        {
            get { return m_bDestroyWhenTargetReached; }
            set { m_bDestroyWhenTargetReached = value; }
        }
        

        public LWPositionTarget()
        {
            // Starting through Clear means a new target has no goal on any axis, and X, Y and Z
            // read 0.
            Clear();
        }
        
        /// <summary>
        /// Clear also resets DestroyWhenTargetReached, unlike ClearXGoal, ClearYGoal and
        /// ClearZGoal, which leave it and the other axes alone.
        /// </summary>
        public void Clear()
        {
            m_bHasXGoal = false;
            m_bHasYGoal = false;
            m_bHasZGoal = false;
            m_v3PositionTarget = Vector3.Zero;
            m_bDestroyWhenTargetReached = false;
        }

        //
        // Set the X target to move toward
        //
        public void SetXTarget( float fTargetIn )
        {
            // Setting one axis leaves the other two axes' goals as they were.
            m_bHasXGoal = true;
            m_v3PositionTarget.X = fTargetIn;
        }

        //
        // Set the Y target to move toward
        //
        public void SetYTarget( float fTargetIn )
        {
            m_bHasYGoal = true;
            m_v3PositionTarget.Y = fTargetIn;
        }

        //
        // Set the Z target to move toward
        //
        public void SetZTarget( float fTargetIn )
        {
            m_bHasZGoal = true;
            m_v3PositionTarget.Z = fTargetIn;
        }

        public void ClearXGoal()
        {
            m_bHasXGoal = false;
            m_v3PositionTarget.X = 0.0f;
        }

        public void ClearYGoal()
        {
            m_bHasYGoal = false;
            m_v3PositionTarget.Y = 0.0f;
        }

        public void ClearZGoal()
        {
            m_bHasZGoal = false;
            m_v3PositionTarget.Z = 0.0f;
        }

    }   // end class LWPositionTarget

}   // end namespace DraroNix
