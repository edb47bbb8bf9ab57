using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DraroNix
{
    public class LWParticleGroup : LWObjectGroup
    {
        public LWParticleGroup(LWGameScene parentGameSceneIn) : base(parentGameSceneIn)
        {
        }

        /// <summary>
        /// Left empty because particles are updated from Draw; updating here as well would advance
        /// them twice per frame.
        /// </summary>
        public override void UpdateObjects(GameTime GameTimeIn)
        {
        }

        public override void Draw(SpriteBatch spriteBatchIn)
        {
            foreach (KeyValuePair<int, LWBasicObject> keyValue in m_mapObjects)
            {
                // Parent method does both draw and update; since particles do not have their own update
                // loop controlled by the game loop, this is called during draw
                keyValue.Value.UpdateObject(null);

                // if the return value from the update call is destroyed, add
                // the object to our delete list.  It will be removed soon.
                if (keyValue.Value.IsDestroyed() == true)
                {
                    // Keys are only collected here and removed after the loop, because changing
                    // m_mapObjects while enumerating it would break the foreach.
                    m_aObjectsToDestroy.Add(keyValue.Key);

                    // The cast relies on the object's type tag matching its class, so each object
                    // returns to its own pool.
                    if (keyValue.Value.GetObjectType() == LWDefs.OBJECT_TYPES.GAME_OBJ)
                    {
                        LWEngine.ReturnGameObjectToPool((LWGameObject)keyValue.Value);
                    }
                    else if (keyValue.Value.GetObjectType() == LWDefs.OBJECT_TYPES.SIDESCROLLER_OBJ)
                    {
                        LWEngine.ReturnSidescrollerObjectToPool((LWSidescrollerObject)keyValue.Value);
                    }
                    else
                    {
                        LWEngine.ReturnBasicObjectToPool(keyValue.Value);
                    }
                }
                else  // else particle can draw itself
                {
                    keyValue.Value.Draw(spriteBatchIn);
                }
            }

            // Now purge the "replaced" versions of objects ...
            for (int intIndex = 0; intIndex < m_aObjectsToDestroy.Count(); intIndex++)
            {
                m_mapObjects.Remove(m_aObjectsToDestroy[intIndex]);
            }
            // Cleared so the same keys are not removed again next frame.
            m_aObjectsToDestroy.Clear();
        }
    }
}
