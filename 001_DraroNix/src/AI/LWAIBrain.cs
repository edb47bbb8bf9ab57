/*
 * Drives one game object's simple movement AI around a single horizontal goal kept in a
 * LWPositionTarget. Each Update walks the assigned rule set's rules, which may set that goal to a
 * random patrol point or to the nearest player object's X, then nudges the parent's X velocity
 * toward it until it is within one unit. onHitWall and the zone callback also set or clear the
 * same goal. A zone with an AI destination flags the goal so that reaching it destroys the parent.
 * With no rule set, Update and HasAIMotivation do nothing, but the other rule-set methods
 * dereference it directly and need one assigned first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using DraroNix;

namespace DraroNix.AI
{
    public class LWAIBrain
    {
        LWAIRuleset m_curAIRuleSet;
        LWBasicObject m_parentObject;
        /// <summary>
        /// Created once in the constructor and reused; goals are set and cleared on this object
        /// rather than replacing it.
        /// </summary>
        LWPositionTarget m_positionTarget;
        /// <summary>
        /// Remembered only so Update can tell when a previously found player object is no longer
        /// found, and then stop the parent.
        /// </summary>
        LWBasicObject m_objectTarget;

        // accessors/mutators
        public LWAIRuleset AIRuleSet { get { return m_curAIRuleSet; } set { m_curAIRuleSet = value; } }

        // constructors
        public LWAIBrain(LWBasicObject parentObjectIn)
        {
            m_curAIRuleSet = null;
            m_parentObject = parentObjectIn;

            m_positionTarget = new LWPositionTarget();

            m_objectTarget = null;
        }

        // methods
        public int GetAIMotivationCount() { return m_curAIRuleSet.GetAIMotivationCount(); }
        public LWAIMotivation GetAIMotivationFromIndex(int intIndexIn) { return m_curAIRuleSet.GetAIMotivationFromIndex(intIndexIn); }

        public bool HasAIMotivation(string strMotivationNameIn)
        {
            if (m_curAIRuleSet == null)
            {
                return false;
            }
            return m_curAIRuleSet.HasAIMotivation(strMotivationNameIn);
        }

        public void onHitWall()
        {
            // Only a grounded object reacts; while the current animation is Jumping, Falling or
            // Doublejump, a wall contact is ignored.
            if (m_parentObject.GetCurrentAnimation() != "Jumping" && m_parentObject.GetCurrentAnimation() != "Falling" && m_parentObject.GetCurrentAnimation() != "Doublejump")
            {
                // Usually the object stops and drops its X goal. When the draw between 1 and 5
                // returns 1 it jumps instead and keeps its X goal, so Update keeps pushing it
                // toward the target unless it is falling.
                if (LWRandomizer.GetRandomNumber(5, 1) != 1)
                {
                    m_parentObject.SetCurrentAnimation("Idle");
                    m_parentObject.SetXVelocity(0.0f);
                    m_positionTarget.ClearXGoal();
                }
                else
                {
                    m_parentObject.SetCurrentAnimation("Jumping");
                    m_parentObject.SetYVelocity(m_parentObject.GetTemplateDataAsInt("[JumpYVelocity]", -8));
                }
            }
        }

        public void Update( )
        {
            if (m_curAIRuleSet == null)
            {
                return;
            }

            // run through logic for each rule
            int intNumLogicRules = m_curAIRuleSet.GetAIRuleCount();
            for (int i = 0; i < intNumLogicRules; i++)
            {
                // Null entries in the rule set are skipped.
                LWAIRule curLogicRule = m_curAIRuleSet.GetAIRuleByIndex(i);
                if (curLogicRule != null)
                {
                    if (curLogicRule.LogicType == LWDefs.AILOGIC_PATROL)
                    {
                        // occasionally pick a new random X target while standing idle
                        if (m_parentObject.GetCurrentAnimation() == "Idle" && LWRandomizer.GetRandomNumber(50, 1) == 1 && !m_positionTarget.HasXGoal)
                        {
                            int intMaxX = 10;
                            int intMinX = -10;

                            intMaxX = 2300;
                            intMinX = 100;

                            // A patrol point is chosen only while idle, with no current X goal,
                            // and when the draw between 1 and 50 returns 1. It is drawn with 2300
                            // as the upper and 100 as the lower bound, e.g. a draw of 1200 sets
                            // the goal X to 1200.
                            int intTargetX = LWRandomizer.GetRandomNumber(intMaxX, intMinX);
                            m_positionTarget.SetXTarget(intTargetX);
                        }
                    }
                    else if (curLogicRule.LogicType == LWDefs.AILOGIC_TARGET_PLAYER_OBJECTS)
                    {
                        // set X target to the one of the player objects
                        LWBasicObject foundObject = m_parentObject.FindClosestPlayerObjectToMe(curLogicRule.DataPool);
                        // A found player object retargets the goal only when the draw between 1
                        // and 20 returns 1, so a chaser refreshes its target X only now and then;
                        // a found object with a failed draw changes nothing.
                        if (foundObject != null && LWRandomizer.GetRandomNumber(20, 1) == 1)
                        {
                            m_positionTarget.SetXTarget(foundObject.GetXPos());
                            m_objectTarget = foundObject;
                        }
                        else if (m_objectTarget != null && foundObject == null)
                        {
                            // lost the target
                            m_objectTarget = null;
                            // Runs only when a target had been remembered and no player object is
                            // found now; the parent stops as if it had reached its goal, but
                            // without the destroy check.
                            m_parentObject.SetCurrentAnimation("Idle");
                            m_parentObject.SetXVelocity(0.0f);
                            m_positionTarget.ClearXGoal();
                        }
                    }
                }
            }

            // update X velocity based on target, if there is one
            if (m_positionTarget.HasXGoal)
            {
                // can't move left or right while falling
                if (m_parentObject.GetCurrentAnimation() != "Falling")
                {
                    float fCurX = m_parentObject.GetXPos();
                    // The gap is measured against where the object will be after this frame's
                    // velocity, e.g. target 500, X 498.6 and velocity 0.8 give a gap of 0.6, so
                    // the object stops here.
                    float fXDiff = m_positionTarget.X - (fCurX + m_parentObject.GetXVelocity());
                    if (fXDiff > -1.0f && fXDiff < 1.0f)
                    {
                        // reached target, clear goal, adjust velocity
                        m_parentObject.SetCurrentAnimation("Idle");
                        m_parentObject.SetXVelocity(0.0f);
                        m_positionTarget.ClearXGoal();
                        // This brain sets the flag only in InformAI_ParentObjStopsInZone, so only
                        // zone-driven goals destroy the parent on arrival.
                        if (m_positionTarget.DestroyWhenTargetReached == true)
                        {
                            m_parentObject.SetIsDestroyed();
                        }
                    }
                    else if (m_positionTarget.X > fCurX)
                    {
                        // Direction is decided from the current X, not the predicted one, and each
                        // frame adds 0.5 toward the target, e.g. target 500 at X 400 adds +0.5.
                        m_parentObject.AdjustXVelocity(0.5f, false);
                    }
                    else if (m_positionTarget.X < fCurX)
                    {
                        m_parentObject.AdjustXVelocity(-0.5f, false);
                    }
                }
            }
        }

        public void InformAI_ParentObjStopsInZone(LWTilemapZone tilemapZoneIn, LWBasicObject parentObjectIn)
        {
            LWAIMotivation foundMotivation = null;
            // Needs a rule set. Each motivation of type ParentObjectStopsInZone whose [ZoneName]
            // equals the zone's ZoneType (not its DisplayName) triggers the steps below.
            for (int intNumMotivations = m_curAIRuleSet.GetAIMotivationCount(), i = 0; i < intNumMotivations; i++)
            {
                foundMotivation = m_curAIRuleSet.GetAIMotivationFromIndex(i);
                if (foundMotivation != null && foundMotivation.MotivationType == "ParentObjectStopsInZone")
                {
                    if (foundMotivation.DataPool.GetDataAsString("[ZoneName]") == tilemapZoneIn.ZoneType)
                    {
                        // we're in the right zone now, so process the motivation
                        m_parentObject.UnattachFromAttachmentParent();
                        // A zero vector means the zone has no destination; otherwise only its X is
                        // used, and the goal is flagged so Update destroys the parent when it
                        // arrives.
                        if (tilemapZoneIn.AIDestructionDestination != Vector2.Zero)
                        {
                            m_positionTarget.SetXTarget(tilemapZoneIn.AIDestructionDestination.X);
                            m_positionTarget.DestroyWhenTargetReached = true;
                        }
                        // The move to the Bullet layer is only queued here; the scene applies it
                        // when it processes its queue.
                        if (m_parentObject.SceneParent != null)
                        {
                            m_parentObject.SceneParent.AddToQueue_MoveObjectToNewLayer(m_parentObject, "Bullet");
                        }
                    }
                }
            }
        }


    } // end class LWAIBrain
} // end namespace
