using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DraroNix
{
    /******************************************************************************
    *
    *  Data used in between scenes in certain situations.  This includes players,
    *   powerups, puzzles, teleports, etc, where you're leaving one map and going
    *   into another and you need some of the data over there.
    *
    ******************************************************************************/
    public class LWSceneLoaderData
    {
        /// <summary>
        /// Names the scene to load next.
        /// </summary>
        private string m_strSceneToLoad;


        // variables currently used in the scene loader process
        private int m_intPlayerRepositioning;

        // transitions
        private int m_intTransitionOut;
        private int m_intTransitionIn;


        public string SceneToLoad { get { return m_strSceneToLoad; } set { m_strSceneToLoad = value; } }

        // Stores the offset you should shift the initial postion
        //   of players by.
        //
        public int PlayerRepositioning { get { return m_intPlayerRepositioning; } set { m_intPlayerRepositioning = value; } }

        // transitions
        public int TransitionOut { get { return m_intTransitionOut; } set { m_intTransitionOut = value; } }
        public int TransitionIn { get { return m_intTransitionIn; } set { m_intTransitionIn = value; } }


        /// <summary>
        /// Repositioning and both transitions start at zero, so a caller only sets the values that
        /// differ for this load.
        /// </summary>
        public LWSceneLoaderData(string strSceneToLoadIn)
        {
            m_strSceneToLoad = strSceneToLoadIn;

            PlayerRepositioning = 0;

            m_intTransitionOut = 0;
            m_intTransitionIn = 0;     
        }
    }
}
