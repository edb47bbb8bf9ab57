/*
 * Base class for clickable UI elements. Its mouse test also switches between a "MouseOver"
 * animation and the default idle one. A left click fires the object's ON_MOUSE_BUTTONPRESS_LEFT
 * rule. Modifiers drive UI actions: switching windows, loading the main game scene or entering
 * editor mode.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;
using System.Globalization;
using System.Linq;

namespace DraroNix
{
    public class LWUIObject : LWBasicObject
    {
        static int INVALID_DATA;

        public string m_strImageFile;
        protected int m_intHeight;
        protected int m_intWidth;

        public int Height
        {
            get { return m_intHeight; }
            set { m_intHeight = value; }
        }

        public int Width
        {
            get { return m_intWidth; }
            set { m_intWidth = value; }
        }


        public LWUIObject(LWGameScene parentGameSceneIn, string strInternalNameIn)
            : base(parentGameSceneIn, strInternalNameIn)
        {
            m_strImageFile = "";
            // Width and height start at LWDefs.INVALID_DATA until they are set.
            m_intHeight = LWDefs.INVALID_DATA;
            m_intWidth = LWDefs.INVALID_DATA;
        }

        public LWUIObject(LWGameScene parentGameSceneIn, string strInternalNameIn, string strTemplateIn)
            : base(parentGameSceneIn, strInternalNameIn)
        {
            m_strImageFile = "";
            m_intHeight = LWDefs.INVALID_DATA;
            m_intWidth = LWDefs.INVALID_DATA;
            SetObjectTemplate(strTemplateIn);
        }


        public virtual bool IsMouseOver(int intMouseXIn, int intMouseYIn)
        {
            // Every call also sets the animation, so calling it as the mouse moves keeps the hover
            // look current.
            if (CalcAdjustedBoundingBox().Contains(intMouseXIn, intMouseYIn))
            {
                SetCurrentAnimation("MouseOver");
                return true;
            }

            SetCurrentAnimation(m_strDefaultIdle);
            return false;
        }

        public virtual bool OnMouseButtonPress_Left(int intMouseXIn, int intMouseYIn)
        {
            // A click counts only inside the box; the rule is then applied through ApplyObjectRule
            // with no other object.
            if (!IsMouseOver(intMouseXIn, intMouseYIn))
            {
                return false;
            }

            // The player has clicked on the button, see if the UI should do anything ..
            ApplyObjectRule("ON_MOUSE_BUTTONPRESS_LEFT", null);

            return true;
        }

        // Apply this modifier to object
        public override void ApplyModifier(LWModifierDef modIn, LWBasicObject objectIn)
        {
            // Data
            if (modIn.DoesDataExist("[Likelihood]"))
            {
                // Likelihood is a percentage parsed with the invariant culture, so "." is the
                // decimal mark whatever the system locale. A roll above it skips the whole
                // modifier: with 25, a roll of 40 skips and a roll of 10 applies.
                float fLikelihood = (float.Parse(modIn.GetData("[Likelihood]"), CultureInfo.InvariantCulture));

                // Determine if this can be applied.
                if ((LWRandomizer.GetRandomNumber(0.0f, 100.0f) > fLikelihood))
                {
                    return;
                }
            }

            // We should SetActiveWindowByName
            if (modIn.DoesDataExist("[UISetActiveWindow]"))
            {
                // The actions here are checked independently and run in this order, so one
                // modifier can do several of them.
                LWUIManager.SetActiveWindowByName(modIn.GetData("[UISetActiveWindow]"));
            }

            // We should set the MainGameScene to use the scene specified. ..
            if (modIn.DoesDataExist("[UILoadMainGameScene]") )
            {
                if (LWUIManager.MainGameScene != null)
                {
                    // Loading needs a main game scene; once the scene is loaded, gameplay is put
                    // into the pre-game countdown.
                    LWUIManager.MainGameScene.LoadScene(modIn.GetData("[UILoadMainGameScene]"));
                    LWUIManager.MainGameScene.SetGameplayStatus(LWDefs.GAMEPLAY_STATUS.PREGAME_COUNTDOWN);
                }
            }

            // Set main screen to editor mode
            if( modIn.DoesDataExist("[UISetMainScreenEditMode]") )
            {
                if(LWUIManager.MainGameScene != null)
                {
                    LWUIManager.MainGameScene.EnterEditorMode();
                }
            }
        }
    }
}
