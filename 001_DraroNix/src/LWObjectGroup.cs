using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

namespace DraroNix
{
    /// <summary>
    /// Objects are keyed by GetHashCode(). Removals are collected in m_aObjectsToDestroy and
    /// applied after each loop, because a Dictionary cannot be modified while it is being
    /// enumerated.
    /// </summary>
    public class LWObjectGroup
    {
        /// <summary>
        /// Two distinct objects with equal hash codes share one slot. CreateNewGameObject
        /// overwrites that slot, while AddObject keeps the first.
        /// </summary>
        protected Dictionary<int, LWBasicObject> m_mapObjects;
        protected List<int> m_aObjectsToDestroy;
        protected int m_intMaxGroupSize;

        protected LWGameScene m_sceneParent;

        public LWObjectGroup(LWGameScene parentGameSceneIn)
        {
            m_mapObjects = new Dictionary<int, LWBasicObject>();
            m_aObjectsToDestroy = new List<int>();
            m_intMaxGroupSize = 0;

            m_sceneParent = parentGameSceneIn;
        }

        public void LoadContent()
        {
            foreach (KeyValuePair<int, LWBasicObject> keyValue in m_mapObjects)
            {
                keyValue.Value.LoadContent(LWFileManager.ContentManager);
            }
        }

        public void Clear()
        {
            // Every object is flagged destroyed and returned to the pool matching its type.
            // Objects of any other type are only flagged.
            foreach (KeyValuePair<int, LWBasicObject> keyValue in m_mapObjects)
            {
                // objects in scene are already loaded/initialized, so return object
                keyValue.Value.SetIsDestroyed();
                // m_aObjectsToDestroy, which is meant ot precede the deletion of
                // a hard to get game object has a desctructive side effect
                // in that it ALSO causes the deletion of any other objects which
                // match the specified hash key. Delete here, and purge what is there.
                m_aObjectsToDestroy.Add(keyValue.Key);

                if(keyValue.Value.GetObjectType() == LWDefs.OBJECT_TYPES.BASIC_OBJ)
                {
                    LWEngine.ReturnBasicObjectToPool(keyValue.Value);
                }
                else if (keyValue.Value.GetObjectType() == LWDefs.OBJECT_TYPES.GAME_OBJ)
                {
                    LWEngine.ReturnGameObjectToPool((LWGameObject)keyValue.Value);
                }
                else if (keyValue.Value.GetObjectType() == LWDefs.OBJECT_TYPES.SIDESCROLLER_OBJ)
                {
                    LWEngine.ReturnSidescrollerObjectToPool((LWSidescrollerObject)keyValue.Value);
                }
            }

            // Now purge the "replaced" versions of objects ...
            for (int intIndex = 0; intIndex < m_aObjectsToDestroy.Count(); intIndex++)
            {
                m_mapObjects.Remove(m_aObjectsToDestroy[intIndex]);
            }

            // Clearing after the removal pass leaves both collections empty whatever the removal
            // loop found.
            m_mapObjects.Clear();
            m_aObjectsToDestroy.Clear();
        }

        public void DestroyGeneratedObjects()
        {
            // Only flags objects; they leave the map in the next UpdateObjects pass.
            foreach (KeyValuePair<int, LWBasicObject> keyValue in m_mapObjects)
            {
                // if this object is not part of pre-set or hand-placed data, destroy it
                if (false == keyValue.Value.WasPlacedByEditor && false == keyValue.Value.WasHandPlaced)
                {
                    keyValue.Value.SetIsDestroyed();  // it will be deleted in next update pass ...
                }
            }
        }

        public LWBasicObject CreateNewGameObject(string strNewObjInternalNameIn)
        {
            LWBasicObject newObject = new LWBasicObject(m_sceneParent, strNewObjInternalNameIn);
            int hashKey = newObject.GetHashCode();

            m_mapObjects[hashKey] = newObject;

            return newObject;
        }

        public void AddObject(LWBasicObject objectIn)
        {
            int hashKey = objectIn.GetHashCode();

            // Adding an object that is already present is a no-op.
            if (!m_mapObjects.ContainsKey(hashKey))
            {
                m_mapObjects[hashKey] = objectIn;
            }
        }

        public void Remove(LWBasicObject gameObjectIn)
        {
            int hashKey = gameObjectIn.GetHashCode();
            if (m_mapObjects.ContainsKey(hashKey))
            {
                m_mapObjects.Remove(hashKey);
            }
        }

        public LWBasicObject GetObjectAtIndex(int intIndexIn)
        {
            if (intIndexIn >= m_mapObjects.Count())
            {
                return null;
            }

            // Order follows Dictionary enumeration, not placement order. ElementAt walks from the
            // start each call, so looping over all indices is quadratic. A negative index throws.
            return m_mapObjects[m_mapObjects.Keys.ElementAt(intIndexIn)];
        }

        public LWBasicObject FindObjectByName(string strNameIn)
        {
            foreach (KeyValuePair<int, LWBasicObject> keyValue in m_mapObjects)
            {
                // Returns the first match in enumeration order when several objects share a name.
                if (keyValue.Value.InternalName == strNameIn)
                {
                    return keyValue.Value;
                }
            }

            return null;
        }

        // This should be in Tilemap .... with two maps - one for objects and one for potential targets

        // for now we pass in position rather than object ...
        // Will need improving later based on actual need ...
        // Should we Use different list for targets?
        public LWBasicObject FindClosestObject(float fXIn, float fYIn, LWDataPool ruleDataIn)
        {
            LWBasicObject objClosestHit = null;
            // INVALID_DATA marks "nothing found yet"; the second test at the comparison below
            // accepts the first candidate unconditionally.
            float fClosestDist = LWDefs.INVALID_DATA;

            bool bTargetMustBeStopped = ruleDataIn.DoesDataExist("[TargetMustBeStopped]");

            bool bTargetMustBeOnATile = ruleDataIn.DoesDataExist("[TargetMustBeOnATile]");

            foreach (KeyValuePair<int, LWBasicObject> keyValue in m_mapObjects)
            {
                if (keyValue.Value != null)
                {
                    // Moving objects are skipped only when the rule asks for a stopped target.
                    if (bTargetMustBeStopped == false || keyValue.Value.IsMoving() == false)
                    {
                        if (bTargetMustBeOnATile == true)
                        {
                            // make sure that this object is on the ground - tile below it NOT EMPTY

                            LWSidescrollerObject sidescrollObj = (LWSidescrollerObject)keyValue.Value;
                            // This branch uses a direct cast, so with [TargetMustBeOnATile] set,
                            // every object in the group must be an LWSidescrollerObject.
                            if (null != sidescrollObj && (null == sidescrollObj.TileATop))
                            {
                                continue;
                            }
                        }


                        // This distance calc is fragile and does not support z axis.
                        // Also, this was a quick hack to get this project on time ... method only existed in side scroller classes,
                        // not the higher, more generic object classes ... and only there to close project as "Center" position may
                        // have been used already to move the line of fire. I ASSUME bottom,center tile point usage.
                        float fDist = keyValue.Value.CalcDistanceTo(fXIn, fYIn); 

                        // Strict less-than: on equal distances the first object enumerated is
                        // kept.
                        if (fDist < fClosestDist || fClosestDist == LWDefs.INVALID_DATA)
                        {
                            fClosestDist = fDist;
                            objClosestHit = keyValue.Value;
                        }
                    }
                }
            }

            // Null when the group is empty or every object was filtered out.
            return objClosestHit;
        }

        public int GetMaxGroupSize()
        {
            return m_intMaxGroupSize;
        }

        public int GetObjectCount()
        {
            return m_mapObjects.Count();
        }

        public virtual void UpdateObjects(GameTime GameTimeIn)
        {
            foreach (KeyValuePair<int, LWBasicObject> keyValue in m_mapObjects)
            {
                keyValue.Value.UpdateObject(GameTimeIn);

                // if the return value from the update call is destroyed, add
                // the object to our delete list.  It will be removed soon.
                if (keyValue.Value.IsDestroyed() == true)
                {
                    // The key is removed only after the loop, so the map is not changed during
                    // enumeration.
                    m_aObjectsToDestroy.Add(keyValue.Key);

                    // Return references to memory pool here - BEFORE we remove from
                    // our controlling dictionary. This will ensure that number of particles
                    // existing is constrained to spawner def maximums.

                    if (keyValue.Value.GetObjectType() == LWDefs.OBJECT_TYPES.BASIC_OBJ)
                    {
                        LWEngine.ReturnBasicObjectToPool(keyValue.Value);
                    }
                    else if (keyValue.Value.GetObjectType() == LWDefs.OBJECT_TYPES.GAME_OBJ)
                    {
                        LWEngine.ReturnGameObjectToPool((LWGameObject)keyValue.Value);
                    }
                    else if (keyValue.Value.GetObjectType() == LWDefs.OBJECT_TYPES.SIDESCROLLER_OBJ)
                    {
                        LWEngine.ReturnSidescrollerObjectToPool((LWSidescrollerObject)keyValue.Value);
                    }
                }
            }

            // Now purge the "replaced" versions of objects ...
            for (int intIndex = 0; intIndex < m_aObjectsToDestroy.Count(); intIndex++)
            {
                m_mapObjects.Remove(m_aObjectsToDestroy[intIndex]);
            }

            // Emptied each pass so keys are not removed twice in later updates.
            m_aObjectsToDestroy.Clear();
        }

        public virtual void Draw(SpriteBatch spriteBatchIn)
        {
            foreach (KeyValuePair<int, LWBasicObject> keyValue in m_mapObjects)
            {
                keyValue.Value.Draw(spriteBatchIn);
            }
        }

        public LWBasicObject HitCheck(LWBasicObject gameobjIn, bool bUseBoundingRect)
        {
            Rectangle rectHit = gameobjIn.GetAdjustedBoundingBox();
            Vector3 vPos = gameobjIn.GetPostion();

            foreach (KeyValuePair<int, LWBasicObject> keyValue in m_mapObjects)
            {
                LWBasicObject currObj = keyValue.Value;
                if (currObj != null)  // better not be null!
                {
                    Rectangle rectCurr = currObj.GetAdjustedBoundingBox();
                    LWGameScene.intHitCheckCalls++;  // Scene HUD debugger !
                    // Returns the first hit in enumeration order. If gameobjIn itself belongs to
                    // this group, it can match its own box.
                    if (bUseBoundingRect == true && rectCurr.Intersects(rectHit))
                    {
                        return currObj;
                    }

                    // Point test against the position truncated to int, instead of a box overlap.
                    if (bUseBoundingRect == false && rectCurr.Contains((int)vPos.X, (int)vPos.Y))
                    {
                        return currObj;
                    }
                }
            }

            return null;
        }

        public void WriteToFile(StreamWriter streamWriterIn)
        {
            foreach (KeyValuePair<int, LWBasicObject> keyValue in m_mapObjects)
            {
                LWBasicObject currObj = keyValue.Value;
                // Only write objects if they were placed in the editor!
                if (null != currObj && currObj.WasPlacedByEditor)
                {
                    // One line per editor-placed object:
                    // "[OBJECT]|x|y|template|flipH|flipV|attachParent|layerType". Positions are
                    // truncated to int, and bools are written as True/False. Generated objects are
                    // not saved.
                    streamWriterIn.Write("[OBJECT]|");
                    streamWriterIn.Write((int)currObj.GetXPos());
                    streamWriterIn.Write("|");
                    streamWriterIn.Write((int)currObj.GetYPos());
                    streamWriterIn.Write("|");
                    streamWriterIn.Write(currObj.GetTemplateInternalName());
                    streamWriterIn.Write("|");
                    streamWriterIn.Write(currObj.FlipHorizontal);
                    streamWriterIn.Write("|");
                    streamWriterIn.Write(currObj.FlipVertical);
                    streamWriterIn.Write("|");
                    streamWriterIn.Write(currObj.GetAttachmentParentName());
                    streamWriterIn.Write("|");
                    streamWriterIn.WriteLine(currObj.GetTilemapParentLayerType());
                }
            }
        }
    }
}
