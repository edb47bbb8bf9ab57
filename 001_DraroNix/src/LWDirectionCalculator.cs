/*
 * Turns an object's movement between its last and current base positions into one of the eight
 * DIRECTIONS headings. CalcDirection picks a strategy by DirectionCalcType. The full-rotation
 * mapping snaps the movement angle to the nearest 45-degree sector. The sidescrolling-heli mapping
 * lets upward headings apply at once, but otherwise only steps one 45-degree notch toward the new
 * heading after a turn timer passes its goal. That timer lives in each calculator instance and is
 * handed to the static heli method by ref, so successive calls on one instance share it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DraroNix
{
   public class LWDirectionCalculator
   {
      public enum DIRECTION_CALC_TYPES
      {
         FULL_ROTATION = 0, //Rotate completely around 8 directions
         SIDESCROLLING_HELI, //Avoid directions such as left while facing right, to simulate a heli type rotor

         COUNT
      }

      /// <summary>
      /// Holds a DIRECTION_CALC_TYPES value as an int; any other number makes CalcDirection return
      /// COUNT.
      /// </summary>
      private int m_intDirectionCalcType;
      private int m_intAutoRotationTimer; //Keep track of rotation count for DIRECTION_HELI calc type
      /// <summary>
      /// Defaults to 50; a larger goal makes the heli mapping turn more slowly.
      /// </summary>
      private int m_intAutoRotationTimerGoal; //How high does the timer have to get before auto-rotation

      public int DirectionCalcType { get { return m_intDirectionCalcType; } set { m_intDirectionCalcType = value; } }
      public int AutoRotationTimer { get { return m_intAutoRotationTimer; } set { m_intAutoRotationTimer = value; } }
      public int AutoRotationTimerGoal { get { return m_intAutoRotationTimerGoal; } set { m_intAutoRotationTimerGoal = value; } }

      public LWDirectionCalculator()
      {
         m_intAutoRotationTimer = 0;
         m_intAutoRotationTimerGoal = 50;
         m_intDirectionCalcType = (int)DIRECTION_CALC_TYPES.SIDESCROLLING_HELI;
      }

      /// <summary>
      /// Reads the object's LastPosition, BasePosition and Direction and returns the new heading
      /// without storing it on the object.
      /// </summary>
      public int CalcDirection(LWBasicObject objectIn)
      {
         if (m_intDirectionCalcType == (int)DIRECTION_CALC_TYPES.FULL_ROTATION)
            return CalcDirection_FullRotation(objectIn.LastPosition, objectIn.BasePosition);
         else if (m_intDirectionCalcType == (int)DIRECTION_CALC_TYPES.SIDESCROLLING_HELI)
            return CalcDirection_SidescrollingHeli(objectIn.LastPosition, objectIn.BasePosition, objectIn.Direction,
                                                     ref m_intAutoRotationTimer, m_intAutoRotationTimerGoal);

         return (int)LWDefs.DIRECTIONS.COUNT; //Should never reach code
      }

      public static int CalcDirection_FullRotation(Vector3 v3LastPos, Vector3 v3CurPos)
      {
         int iNewDirection = 0;

         //Determine the angle on a circle of this player
         float fDiffX = v3LastPos.X - v3CurPos.X;
         float fDiffY = v3LastPos.Y - v3CurPos.Y;
         // No movement yields COUNT rather than DEFAULT, which the heli method then treats as
         // 'keep the current heading'.
         if (fDiffX == 0.0f && fDiffY == 0.0f)
            return (int)LWDefs.DIRECTIONS.COUNT;
         
         // Negating both differences gives the movement vector (current minus last); Atan2 of it
         // yields its angle in radians from -pi to pi, with 0 meaning movement toward +X.
         float fCalcAtan2 = (float)Math.Atan2((double)-fDiffY, (double)-fDiffX);
         // Uses 3.14 in place of pi, so degrees come out about 0.05% high, e.g. pi radians becomes
         // about 180.09.
         float fCalcAtan2_degr = fCalcAtan2 * (180 / 3.14f);

         // Shifts the range to about 0..360, where 180 means moving toward +X and 90 means Y
         // decreasing, which maps to NORTH. Example: moving by (+1, -1) gives -45, then 135, which
         // falls in NORTH_EAST.
         float fAdjustedAtan2_degr = 180 + fCalcAtan2_degr;

         // Eight 45-degree sectors centred on multiples of 45; WEST owns both ends, at or below
         // 22.5 and above 337.5, because moving toward -X lands near 0 or 360.
         if (fAdjustedAtan2_degr <= 22.5f)
            iNewDirection = (int)LWDefs.DIRECTIONS.WEST;
         else if (fAdjustedAtan2_degr <= 67.5f)
            iNewDirection = (int)LWDefs.DIRECTIONS.NORTH_WEST;
         else if (fAdjustedAtan2_degr <= 112.5f)
            iNewDirection = (int)LWDefs.DIRECTIONS.NORTH;
         else if (fAdjustedAtan2_degr <= 157.5f)
            iNewDirection = (int)LWDefs.DIRECTIONS.NORTH_EAST;
         else if (fAdjustedAtan2_degr <= 202.5f)
            iNewDirection = (int)LWDefs.DIRECTIONS.EAST;
         else if (fAdjustedAtan2_degr <= 247.5f)
            iNewDirection = (int)LWDefs.DIRECTIONS.SOUTH_EAST;
         else if (fAdjustedAtan2_degr <= 292.5f)
            iNewDirection = (int)LWDefs.DIRECTIONS.SOUTH;
         else if (fAdjustedAtan2_degr <= 337.5f)
            iNewDirection = (int)LWDefs.DIRECTIONS.SOUTH_WEST;
         else
            iNewDirection = (int)LWDefs.DIRECTIONS.WEST;

         return iNewDirection;
      }

      /// <summary>
      /// The timer is read and updated in place through the ref parameter, and only on the stepping
      /// path, never on the immediate-return path.
      /// </summary>
      public static int CalcDirection_SidescrollingHeli(Vector3 v3LastPos, Vector3 v3CurPos, int intCurDirIn, ref int intAutoRotationTimerOut, int intAutoRotationTimerGoal)
      {
         //Allow standing still
         int intNewDirection = CalcDirection_FullRotation(v3LastPos, v3CurPos);
         // Upward headings, and SOUTH while currently facing NORTH, are taken at once with no
         // timer.
         if (intNewDirection == (int)LWDefs.DIRECTIONS.DEFAULT ||
             intNewDirection == (int)LWDefs.DIRECTIONS.NORTH_WEST ||
             intNewDirection == (int)LWDefs.DIRECTIONS.NORTH ||
             intNewDirection == (int)LWDefs.DIRECTIONS.NORTH_EAST ||
             (intNewDirection == (int)LWDefs.DIRECTIONS.SOUTH && intCurDirIn == (int)LWDefs.DIRECTIONS.NORTH))
         {
            return intNewDirection;
         }

         //If it returns faulty position, don't change!
         if (intNewDirection == (int)LWDefs.DIRECTIONS.COUNT)
            intNewDirection = intCurDirIn; //FULL_ROTATION will never return default

         //Otherwise, rotate the direction so the player can't go all the way around a circle
         int intDiff = intCurDirIn - intNewDirection;
         // Steps follow the numeric difference, not the shortest way round. A positive difference
         // means the target number is lower, so the heading goes down by one. A zero difference,
         // including the no-movement case, keeps the heading and leaves the timer alone. Example:
         // facing NORTH_WEST (8) while moving EAST (3) passes through 7, 6, 5 and 4.
         if (intDiff > 0)
         {
            // The post-increment compares the old count before adding one. With goal 50, a step
            // happens when the counter already stood at 51, i.e. on the 52nd counted call since
            // the last reset, and the count carries over between separate turns.
            if (intAutoRotationTimerOut++ > intAutoRotationTimerGoal)
            {
               intNewDirection = intCurDirIn - 1;
               intAutoRotationTimerOut = 0;
            }
            else
            {
               // Until the timer passes its goal, the heading stays as it was.
               intNewDirection = intCurDirIn;
            }
         }
         else if (intDiff < 0)
         {
            if (intAutoRotationTimerOut++ > intAutoRotationTimerGoal)
            {
               intNewDirection = intCurDirIn + 1;
               intAutoRotationTimerOut = 0;
            }
            else
            {
               intNewDirection = intCurDirIn;
            }
         }

         //Wrap around, positively or negative
         if (intNewDirection > (int)LWDefs.DIRECTIONS.NORTH_WEST)
            intNewDirection = (int)LWDefs.DIRECTIONS.NORTH;
         else if (intNewDirection < (int)LWDefs.DIRECTIONS.NORTH)
            intNewDirection = (int)LWDefs.DIRECTIONS.NORTH_WEST;

         // The wrap above keeps results in 1..8: stepping up from NORTH_WEST gives 9, which
         // becomes NORTH, and stepping down from NORTH gives 0, which becomes NORTH_WEST.
         return intNewDirection;
      }
   }
}
