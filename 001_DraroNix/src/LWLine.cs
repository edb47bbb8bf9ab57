using System;
using Microsoft.Xna.Framework;

namespace DraroNix
{
    /// <summary>
    /// Segment between two endpoints. CalcYAtX treats it as an infinite line, while IsPointOnLine
    /// and IntersectsLine clip to the segment.
    /// </summary>
    public class LWLine
    {
        // Ex:  y = mx + b
        Vector2 m_v2PointA;
        Vector2 m_v2PointB;

        public LWLine( float fXaIn, float fYaIn, float fXbIn, float fYbIn )
        {
            m_v2PointA = new Vector2( fXaIn, fYaIn );
            m_v2PointB = new Vector2( fXbIn, fYbIn );
        }

        public Vector2 GetPointA()
        {
            return m_v2PointA;
        }

        public Vector2 GetPointB()
        {
            return m_v2PointB;
        }


        //
        // Given an x value, calculate the y value of this line at that x value
        //
        public float CalcYAtX( float fXIn )
        {
            float fRetVal = 0.0f;

            // Linear interpolation from A. E.g. A=(0,0), B=(10,5), x=4 gives 0 + 4*5/10 = 2. An x
            // outside A..B is extrapolated, not clamped.
            float f1 = (fXIn - m_v2PointA.X) * (m_v2PointB.Y - m_v2PointA.Y);
            float f2 = m_v2PointB.X - m_v2PointA.X;
            // A vertical segment has no single y. It returns 0, which callers cannot tell apart
            // from a real y of 0.
            if( f2 == 0.0f )
            {
                return 0.0f;
            }

            fRetVal = m_v2PointA.Y + (f1/f2);

            return fRetVal;
        }

        public bool IsPointOnLine( Vector2 v2PointIn )
        {
            // If the pt is on the line, the area of the triangle it makes with the line should be 0
            // area of triangle with points A, B, and C is:
            // |Ax(By - Cy) + Bx(Cy - Ay) + Cx(Ay - By)|
            float f1 = (v2PointIn.Y - m_v2PointA.Y) * (m_v2PointB.X - m_v2PointA.X) - (v2PointIn.X - m_v2PointA.X) * (m_v2PointB.Y - m_v2PointA.Y);

            // Since the area is always a positive number, make f1 positive and check for 0
            float f2 = Math.Abs( f1 );
            // Exact float comparison: only points exactly collinear with A and B get past this
            // check.
            if( f2 != 0.0 )
            {
                // Current pt is not on the line
                return false;
            }


            // Dot product of (P-A) and (B-A). It is negative when the projection of P falls before
            // A.
            float f3 = (v2PointIn.X - m_v2PointA.X) * (m_v2PointB.X - m_v2PointA.X) + (v2PointIn.Y - m_v2PointA.Y) * (m_v2PointB.Y - m_v2PointA.Y);
            if( f3 < 0.0 )
            {
                // Current pt is before the line segment
                return false;
            }

            // Squared length of AB. A dot product larger than this puts P past B, e.g. A=(0,0),
            // B=(2,0), P=(3,0) gives 3 > 4 false, while P=(5,0) gives 5 > 4.
            float f4 = (m_v2PointB.X - m_v2PointA.X) * (m_v2PointB.X - m_v2PointA.X) + (m_v2PointB.Y - m_v2PointA.Y) * (m_v2PointB.Y - m_v2PointA.Y);
            if( f3 > f4 )
            {
                // Current pt is after the line segment
                return false;
            }


            return true;
        }

        //
        // Returns true if this line intersects the given line at some point
        // If so, fills v2IntersectionPtOut with the intersection point
        //
        public bool IntersectsLine( LWLine line2dIn, ref Vector2 v2IntersectionPtOut )
        {
            v2IntersectionPtOut = Vector2.Zero;


            // A zero-length segment cannot be intersected as a line, so it is tested as a single
            // point instead.
            if( m_v2PointA == m_v2PointB )
            {
                // This is not a line so check if the given line contains it
                bool bOnLine1 = line2dIn.IsPointOnLine( m_v2PointA );
                if( bOnLine1 == true )
                {
                    v2IntersectionPtOut = m_v2PointA;
                }

                return bOnLine1;
            }


            Vector2 v2LPtA = line2dIn.GetPointA();
            Vector2 v2LPtB = line2dIn.GetPointB();
            
            // Compute the intersection distance T
            float f1 = ( m_v2PointA.Y - v2LPtA.Y ) * ( v2LPtB.X - v2LPtA.X ) - ( m_v2PointA.X - v2LPtA.X ) * ( v2LPtB.Y - v2LPtA.Y );
            // Cross product of the two directions. It is 0 for parallel lines and also for
            // collinear overlapping segments, which therefore report no intersection.
            float f2 = ( m_v2PointB.X - m_v2PointA.X ) * ( v2LPtB.Y - v2LPtA.Y ) - ( m_v2PointB.Y - m_v2PointA.Y ) * ( v2LPtB.X - v2LPtA.X );
            if( f2 == 0.0f )
            {
                // The lines are parallel
                return false;
            }
            // f3 is the position along this segment (0 at A, 1 at B). f4 below is the position
            // along line2dIn.
            float f3 = f1 / f2;

            // Now find the intersection for the second line and check if both intersect
            f1 = ( m_v2PointA.Y - v2LPtA.Y ) * ( m_v2PointB.X - m_v2PointA.X ) - ( m_v2PointA.X - v2LPtA.X ) * ( m_v2PointB.Y - m_v2PointA.Y );
            float f4 = f1 / f2;

            // Check if the intersection point is beyond the ends of the lines
            if( f3 < 0.0f || f3 > 1.0f || f4 < 0.0f || f4 > 1.0f )
            {
                // The lines do not intersect each other
                return false;
            }


            // Calculate the intersection using the calculated distances
            v2IntersectionPtOut.X = m_v2PointA.X + (int)Math.Floor( 0.5f + ( f3 * ( m_v2PointB.X - m_v2PointA.X ) ) );
            // Both offsets from A are rounded with floor(v + 0.5), so the point snaps to whole
            // units, e.g. 2.5 gives 3 and -2.5 gives -2.
            v2IntersectionPtOut.Y = m_v2PointA.Y + (int)Math.Floor( 0.5f + ( f3 * ( m_v2PointB.Y - m_v2PointA.Y ) ) );

            return true;
        }   // end IntersectsLine()

        
    }   // end class LWLine

}   // end namespace DraroNix
