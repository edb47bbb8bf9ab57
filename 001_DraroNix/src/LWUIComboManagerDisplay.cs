/*
 * Shows a combo as a row of icon objects, one per combo entry. Each update sets every icon's
 * animation from its position relative to the manager's current entry. The icons are built on the
 * first update where a manager is set, the manager has entries and no icons exist yet.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraroNix
{
    public class LWUIComboManagerDisplay : LWUIObject
    {
        public LWComboManager ComboManager
        {
            get { return m_comboManager; }
            set { m_comboManager = value; }
        }


        public LWUIComboManagerDisplay(LWGameScene parentGameSceneIn, string strInternalNameIn)
            : base(parentGameSceneIn, strInternalNameIn)
        {
            m_comboManager = null;

            m_vobjComboEntries = new List<LWBasicObject>();
        }

        public override void UpdateObject(GameTime gameTimeIn)
        {
            base.UpdateObject(gameTimeIn);

            if(m_comboManager != null)
            {
                // Building happens only while the icon list is empty, so it runs once. Later
                // changes in the number of entries neither add nor remove icons.
                if ((m_comboManager.GetNumComboEntries() > 0) && (m_vobjComboEntries.Count == 0))
                {
                    // Initialize the combo entries.
                    for (int intIndex = 0; intIndex < m_comboManager.GetNumComboEntries(); intIndex++)
                    {
                        // The entry string is used as the icon's template name. The icons are
                        // added as child objects, 40 pixels apart starting at x 0, y 0.
                        string strIconName = m_comboManager.GetComboEntryAtIndex(intIndex);

                        string strObjectName = "ComboEntry" + intIndex;

                        LWBasicObject objComboIcon = new LWBasicObject(m_sceneParent, strObjectName,
                                LWObjectTemplateLibrary.FindTemplate(strIconName));

                        objComboIcon.SetXPos(intIndex * 40);
                        objComboIcon.SetYPos(0);

                        m_vobjComboEntries.Add(objComboIcon);
                        AddChildObject(objComboIcon);
                    }
                }

                for(int i = 0; i < m_vobjComboEntries.Count(); i++ )
                {
                    // Entries before the current index show Completed, the current one Selected
                    // and later ones Idle. With current index 2 of four, icons 0 and 1 are
                    // Completed, icon 2 is Selected and icon 3 is Idle.
                    if(i < m_comboManager.CurrentComboEntryIndex)
                    {
                        m_vobjComboEntries[i].SetCurrentAnimation("Completed");
                    }
                    else if(i == m_comboManager.CurrentComboEntryIndex)
                    {
                        m_vobjComboEntries[i].SetCurrentAnimation("Selected");
                    }
                    else
                    {
                        m_vobjComboEntries[i].SetCurrentAnimation("Idle");
                    }
                }
            }
        }

        LWComboManager m_comboManager;

        List<LWBasicObject> m_vobjComboEntries;
    }
}
