/*
 * Builds one player's HUD panel out of child UI objects and refreshes it from that player's state.
 * The children are a background with gift count text, a player circle, a weapon icon, a button
 * prompt and an item icon. UpdateObject does work only while the player's ShouldUpdateHud flag is
 * set, and it clears the flag at the end. Any code that changes the gifts, main item or weapon has
 * to set that flag for the panel to change. The weapon icon comes from the hero objects held by
 * the main game scene.
 */
using DraroNix;
using Microsoft.Xna.Framework;

namespace DraroNixSandbox
{
    public class ES7_UIPlayerHudEntry : LWUIObject
    {
        
        private int                                 m_intPlayerIndex;
        private LWPlayer                            m_Player;
        private LWGameObject                        m_gameobjHero;
        private int                                 m_intCurGiftCount;

        private LWUIObject m_uiobjBG;
        private LWUIObject m_uiobjPlayerIndexCircle;
        private LWUIObject m_uiobjSelectedWeaponIcon;
        private LWUIObject m_uiobjWeaponBtn;
        private LWUIObject m_uiobjSelectedItemIcon;
        private LWUIObject m_uiobjItemBtn;

        public ES7_UIPlayerHudEntry(LWGameScene parentGameSceneIn, string strInternalNameIn, int intPlayerIndexIn)
            : base(parentGameSceneIn, strInternalNameIn)
        {
            m_intPlayerIndex = intPlayerIndexIn;
            m_Player = LWGameplaySession.GetPlayer(m_intPlayerIndex);
            m_gameobjHero = null;
            m_intCurGiftCount = 0;

            // Template names embed the one-based player number, so index 0 gives
            // "ES7_UI_P1Hud_BG". Text colour is set only for indices 0 to 3 and is left at its
            // default for any other index.
            string strTemplateName = "ES7_UI_P" + (m_intPlayerIndex + 1) + "Hud_BG";
            m_uiobjBG = new LWUIObject(null, "PlayerHud_BG", strTemplateName);
            m_uiobjBG.Text = "0";
            m_uiobjBG.TextPosition = new Vector2(65, -1);
            if (intPlayerIndexIn == 0)
            {
                m_uiobjBG.TextColor = Color.DarkRed;
            }
            else if (intPlayerIndexIn == 1)
            {
                m_uiobjBG.TextColor = Color.DarkBlue;
            }
            else if (intPlayerIndexIn == 2)
            {
                m_uiobjBG.TextColor = Color.DarkOrange;
            }
            else if (intPlayerIndexIn == 3)
            {
                m_uiobjBG.TextColor = Color.DarkGreen;
            }
            m_uiobjBG.TextHasOutline = true;
            m_uiobjBG.TextShadowColor = Color.White;
            AddChildObject(m_uiobjBG);

            strTemplateName = "ES7_UI_P" + (m_intPlayerIndex + 1) + "Hud_CircleIcon";
            m_uiobjPlayerIndexCircle = new LWUIObject(null, "PlayerHud_CircleIcon", strTemplateName);
            AddChildObject(m_uiobjPlayerIndexCircle);

            m_uiobjSelectedWeaponIcon = new LWUIObject(null, "WeaponIcon", "ES7_BulblobbingGearifle_Icon");
            m_uiobjSelectedWeaponIcon.SetPosition(146, 20);
            AddChildObject(m_uiobjSelectedWeaponIcon);

            m_uiobjWeaponBtn = new LWUIObject(null, "WeaponButton", "ES7_UI_XButton_Small");
            m_uiobjWeaponBtn.SetPosition(110, 30);
            AddChildObject(m_uiobjWeaponBtn);

            m_uiobjSelectedItemIcon = new LWUIObject(null, "ItemIcon", "ES7_Icon_CupOfSugar");
            m_uiobjSelectedItemIcon.SetPosition(200, 20);
            AddChildObject(m_uiobjSelectedItemIcon);

            m_uiobjItemBtn = null;


        }

        public override void UpdateObject(GameTime GameTimeIn)
        {
            base.UpdateObject(GameTimeIn);

            if (!m_Player.ShouldUpdateHud)
            {
                return;
            }

            // The count is compared with the cached value, which starts at 0 to match the initial
            // "0" text. This way the label is rewritten only when the count changes.
            int intGiftCount = (int)m_Player.GetItemCountFromInventory("Gift");
            if (m_intCurGiftCount != intGiftCount)
            {
                m_intCurGiftCount = intGiftCount;
                m_uiobjBG.Text = "" + m_intCurGiftCount;
            }

            // A null or empty main item hides the icon; any other value is used directly as a
            // template name.
            if (m_Player.MainItem != null && m_Player.MainItem != "")
            {
                m_uiobjSelectedItemIcon.SetObjectTemplate(m_Player.MainItem);
                m_uiobjSelectedItemIcon.Unhide();
            }
            else
            {
                m_uiobjSelectedItemIcon.Hide();
            }


            // This is a direct cast, so MainGameScene must be null or an EI2_MainGame, or it
            // throws InvalidCastException.
            EI2_MainGame mainGameScene = (EI2_MainGame)LWUIManager.MainGameScene;
            if (mainGameScene != null)
            {
                if (mainGameScene.m_aHeroGameObjs[m_intPlayerIndex] != null)
                {
                    LWWeaponDef weapondefCur = mainGameScene.m_aHeroGameObjs[m_intPlayerIndex].GetWeapon();
                    // With no weapon, the icon keeps its previous template.
                    if (weapondefCur != null)
                    {
                        m_uiobjSelectedWeaponIcon.SetObjectTemplate(weapondefCur.IconTemplate);
                    }
                }
            }



            // Clearing the flag last means the panel refreshes once each time the flag is set.
            m_Player.ShouldUpdateHud = false;
        }
    }
}
