/*
 * Runs an item shop screen with a 4×3 grid of items laid on a scroll that slides in beside a cat
 * image. The player moves a cursor over the grid, which wraps at the edges, and confirms to buy
 * the item under it. A purchase is rejected if the item is already owned, a character is already
 * unlocked or there isn't enough gold. Otherwise gold is deducted and the item either adds a
 * continue, unlocks a playable character, or joins the roulette powerup list. Unhide reads trial
 * mode, refreshes the gold and overlays, and restarts the slide-in. In trial mode, columns 2 and 3
 * are covered by an overlay and can't be bought.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using DraroNix;

namespace DraroNixSandbox
{
	public class ES7_ItemShopWnd : LWBasicWindow
	{
		/// <summary>
		/// Column in X (0–3) and row in Y (0–2). It is stored as floats and cast to int wherever it
		/// indexes the grids, so it must only hold whole numbers in those ranges.
		/// </summary>
		private Vector2 m_v2SelectedGridEntry;
		/// <summary>
		/// Item keys indexed [column, row] in the same layout as the icon grids.
		/// UpdateCrateIconsForPurchased checks each key against the roulette powerup list to decide
		/// which cells show as owned.
		/// </summary>
		private string[,] m_astrShopItems;
	
		private LWBasicObject m_uiobjCatImage;
		private LWBasicObject m_uiobjScrollBG;
		
		private LWBasicObject[,] m_auiobjItemGrid;
		/// <summary>
		/// Overlay parallel to m_auiobjItemGrid, placed exactly over each item. It shows a crate
		/// for owned items and a trial overlay for locked cells.
		/// </summary>
		private LWBasicObject[,] m_auiobjCrateIconGrid;
		private LWBasicObject m_uiobjSelectionCursor;
		
		private LWBasicObject m_uiobjAButtonImage;
		private LWBasicObject m_uiobjBButtonImage;
		private LWBasicObject m_uiobjGoldImage;
		private LWBasicObject m_uiobjScreenTitleText;
		
		private LWBasicObject m_uiobjSelectedItemText;
		private LWBasicObject m_uiobjSelectedItemDescription;
		
		/// <summary>
		/// Refreshed from Guide.IsTrialMode on every Unhide. It selects the descriptions, the
		/// overlays and whether purchases in columns 2–3 are attempted.
		/// </summary>
		private bool m_bIsInTrialMode;
		
		public ES7_ItemShopWnd(Game gameParentIn) : base(gameParentIn)
        {            
			this.m_v2SelectedGridEntry = new Vector2(0,0);

			this.ShouldDisplayMainGame = false;
            this.BGImage = "ES7_UI_ItemShopBG";
			
			m_astrShopItems = new string[4,3];
			m_astrShopItems[0,0] = "ES7_PeppamintFlavabeam_Icon";
			m_astrShopItems[1,0] = "ES7_Bubblegun_Icon";
			m_astrShopItems[2,0] = "ES7_TheJuggler_Icon";
			m_astrShopItems[3,0] = "ES7_Boomhonker_Icon";
			
			m_astrShopItems[0,1] = "ES7_Icon_CupOfSugar";
			m_astrShopItems[1,1] = "ES7_Icon_Springroll";
			m_astrShopItems[2,1] = "ES7_Icon_GoldenCookie";
			m_astrShopItems[3,1] = "ES7_Icon_HalfPie";
			
			m_astrShopItems[0,2] = "ES7_Icon_Timepuff";
			m_astrShopItems[1,2] = "ES7_Icon_1Up";
			m_astrShopItems[2,2] = "ES7_Icon_Questionmark";	
			m_astrShopItems[3,2] = "ES7_Icon_Questionmark";	
			
			m_uiobjCatImage = NewUIObject("ItemShop_Cat", -10, 50, "ES7_UI_ItemShopCat");
			
			m_uiobjScrollBG = NewUIObject("ItemShop_Scroll", 600, 100, "ES7_UI_ItemShopScroll");
			
			m_auiobjItemGrid = new LWBasicObject[4, 3];
			m_auiobjCrateIconGrid = new LWBasicObject[4, 3];
			
			m_auiobjItemGrid[0,0] = NewUIObject("ItemShop_Item_0_0", 0, 0, "ES7_PeppamintFlavabeam_Icon");
			m_auiobjItemGrid[1,0] = NewUIObject("ItemShop_Item_1_0", 0, 0, "ES7_Bubblegun_Icon");
			m_auiobjItemGrid[2,0] = NewUIObject("ItemShop_Item_2_0", 0, 0, "ES7_TheJuggler_Icon");
			m_auiobjItemGrid[3,0] = NewUIObject("ItemShop_Item_3_0", 0, 0, "ES7_Boomhonker_Icon");
			
			m_auiobjItemGrid[0,1] = NewUIObject("ItemShop_Item_0_1", 0, 0, "ES7_Icon_CupOfSugar");
			m_auiobjItemGrid[1,1] = NewUIObject("ItemShop_Item_1_1", 0, 0, "ES7_Icon_Springroll");
			m_auiobjItemGrid[2,1] = NewUIObject("ItemShop_Item_2_1", 0, 0, "ES7_Icon_GoldenCookie");
			m_auiobjItemGrid[3,1] = NewUIObject("ItemShop_Item_3_1", 0, 0, "ES7_Icon_HalfPie");
			
			m_auiobjItemGrid[0,2] = NewUIObject("ItemShop_Item_0_2", 0, 0, "ES7_Icon_Timepuff");
			m_auiobjItemGrid[1,2] = NewUIObject("ItemShop_Item_1_2", 0, 0, "ES7_Icon_1Up");
			m_auiobjItemGrid[2,2] = NewUIObject("ItemShop_Item_2_2", 0, 0, "ES7_Icon_Questionmark");
			m_auiobjItemGrid[3,2] = NewUIObject("ItemShop_Item_3_2", 0, 0, "ES7_Icon_Questionmark");
			
			// Each cell is 98 apart horizontally and 96 vertically; for example column 2, row 1
			// gives X = 115 + 196 = 311 and Y = 77 + 96 = 173. The item and its overlay get the
			// same coordinates so the overlay covers the icon.
			for(int intCol = 0; intCol < 4; intCol++)
			{
				for(int intRow = 0; intRow < 3; intRow++)
				{
					m_uiobjScrollBG.AddAttachedObject(this.m_auiobjItemGrid[intCol, intRow]);
					
					float fItemPosX = 115 + (float)intCol * 98;
					float fItemPosY = 77 + (float)intRow * 96;
					
					this.m_auiobjItemGrid[intCol, intRow].SetPosition(fItemPosX, fItemPosY);
					
					this.m_auiobjCrateIconGrid[intCol, intRow] = NewUIObject("ItemShop_CrateIcon", 0, 0, "ES7_Icon_CrateOverlay");
					m_uiobjScrollBG.AddAttachedObject(this.m_auiobjCrateIconGrid[intCol, intRow]);
					this.m_auiobjCrateIconGrid[intCol, intRow].SetPosition(fItemPosX, fItemPosY);
                    // Overlays start hidden; Unhide decides which ones to show.
                    this.m_auiobjCrateIconGrid[intCol, intRow].Hide();                    
				}
			}
			
			m_uiobjAButtonImage = NewUIObject("ItemShop_ABtn", 82, 454, "ES7_UI_AButton_Small");			
            m_uiobjAButtonImage.Text = "Buy It!";
			m_uiobjAButtonImage.TextPosition = new Vector2(40.0f, -10.0f);
			m_uiobjAButtonImage.TextColor = new Color(145, 62, 41);
			m_uiobjScrollBG.AddAttachedObject(m_uiobjAButtonImage);
			
			m_uiobjBButtonImage = NewUIObject("ItemShop_BBtn", 270, 454, "ES7_UI_BButton_Small");			
            m_uiobjBButtonImage.Text = "Leave Shop";
			m_uiobjBButtonImage.TextPosition = new Vector2(40.0f, -10.0f);
			m_uiobjBButtonImage.TextColor = new Color(145, 62, 41);
			m_uiobjScrollBG.AddAttachedObject(m_uiobjBButtonImage);
			
			m_uiobjGoldImage = NewUIObject("ItemShop_GoldfishCoin", 185, 563, "ES7_GoldfishCoin_1");			
            // Placeholder; UpdateGoldText replaces it with the real gold count whenever the window
            // is shown.
            m_uiobjGoldImage.Text = "x 32 GP";
			m_uiobjGoldImage.TextPosition = new Vector2(50.0f, -30.0f);
			// Zeroes the coin's velocity and acceleration so it has no motion of its own.
			m_uiobjGoldImage.SetXVelocity(0.0f);
			m_uiobjGoldImage.SetYVelocity(0.0f);
			m_uiobjGoldImage.SetYAcceleration(0.0f);
			m_uiobjScrollBG.AddAttachedObject(m_uiobjGoldImage);
			
			// Not attached to the scroll, unlike the labels and button images below.
			m_uiobjScreenTitleText = NewUIObject("ItemShop_ScreenText", 290 + 232, 41, "");
			m_uiobjScreenTitleText.SetScale(3.0f);
            m_uiobjScreenTitleText.Text = "Item Shop";   
			m_uiobjScreenTitleText.TextShadowColor = new Color(38, 58, 41);
			m_uiobjScreenTitleText.TextHasOutline = true;
	
			m_uiobjSelectedItemText = NewUIObject("ItemShop_SelectedItemText", 59 + 10, 317, "");
			m_uiobjSelectedItemText.SetScale(3.0f);
            m_uiobjSelectedItemText.Text = "";
			m_uiobjSelectedItemText.TextColor = new Color(145, 62, 41);
			m_uiobjSelectedItemText.TextShadowColor = Color.White;
			m_uiobjSelectedItemText.TextHasOutline = true;
			m_uiobjScrollBG.AddAttachedObject(m_uiobjSelectedItemText);
			
			m_uiobjSelectedItemDescription = NewUIObject("ItemShop_SelectedItemText", 59 + 10, 357, "");
			m_uiobjSelectedItemDescription.SetScale(3.0f);
            // Placeholder text; the UpdateCursor call at the end of the constructor overwrites it
            // with the description for cell (0,0).
            m_uiobjSelectedItemDescription.Text = "Text test\nTest down here too.";
			m_uiobjSelectedItemDescription.TextColor = new Color(145, 62, 41);
			m_uiobjScrollBG.AddAttachedObject(m_uiobjSelectedItemDescription);
			
			m_uiobjSelectionCursor = NewUIObject("ItemShop_Cursor", 0, 0, "ES7_UI_RedArrow");
			// The cursor glides to its target; HandleInput ignores navigation while it is still
			// moving.
			m_uiobjSelectionCursor.AccelerationTowardsTarget = 2.0f;
			
			// Fills the name and description labels for the initial cell (0,0) before the window
			// is first shown.
			UpdateCursor();
			
			LoadContent(LWFileManager.ContentManager);
        }   
		
		/// <summary>
		/// In trial mode, columns 2–3 get the trial overlay and are shown. Otherwise they revert to
		/// the crate template and are hidden, so that UpdateCrateIconsForPurchased can re-show only
		/// the owned ones. It must therefore run before that method.
		/// </summary>
		private void UpdateScreenForTrialMode()
		{
			if(m_bIsInTrialMode)
			{
				for(int intCol = 2; intCol <= 3; intCol++)
				{
					for(int intRow = 0; intRow < 3; intRow++)
					{
						m_auiobjCrateIconGrid[intCol, intRow].Unhide();       
						m_auiobjCrateIconGrid[intCol, intRow].SetObjectTemplate("ES7_Icon_Shop_TrialModeOverlay");
					}
				}					
			}
			else
			{
				for(int intCol = 2; intCol <= 3; intCol++)
				{
					for(int intRow = 0; intRow < 3; intRow++)
					{
						m_auiobjCrateIconGrid[intCol, intRow].SetObjectTemplate("ES7_Icon_CrateOverlay");
						m_auiobjCrateIconGrid[intCol, intRow].Hide();       
					}
				}		
			}
		}
		
		/// <summary>
		/// SnapToTargetPosition first completes any glide still in progress, so the cursor starts
		/// from the previous cell and glides to the new one, offset 10 right and down from the
		/// icon. The labels are then chosen by row and column. Trial mode swaps the descriptions
		/// for columns 2–3, and the character cells read the unlock flags.
		/// </summary>
		private void UpdateCursor()
		{		
			int intCol = (int)m_v2SelectedGridEntry.X;
			int intRow = (int)m_v2SelectedGridEntry.Y;
			
			this.m_uiobjSelectionCursor.SnapToTargetPosition();
			
			this.m_uiobjSelectionCursor.SetTargetPosX(this.m_auiobjItemGrid[intCol, intRow].GetXPos() + 10.0f);
			this.m_uiobjSelectionCursor.SetTargetPosY(this.m_auiobjItemGrid[intCol, intRow].GetYPos() + 10.0f);

			if(intRow == 0)
			{
				if(intCol == 0)
				{
					m_uiobjSelectedItemText.Text = "Peppamint Flavabeam - 10 GP";
					m_uiobjSelectedItemDescription.Text = "Fire a minty-fresh beam,\nwrapping all toys above you.";
				}
				else if(intCol == 1)
				{
					m_uiobjSelectedItemText.Text = "Rubbery Bubblegun - 10 GP";
					m_uiobjSelectedItemDescription.Text = "Wrap toys in a safety bubble,\nkeeping them from falling.";
				}
				else if(intCol == 2)
				{
					m_uiobjSelectedItemText.Text = "The Juggler - 15 GP";
					if(!m_bIsInTrialMode)
					{
						m_uiobjSelectedItemDescription.Text = "Spread Shot!!!! Has a 75%\n chance of wrapping hit toys.";
					}
					else
					{
						m_uiobjSelectedItemDescription.Text = "Spread Shot!!!!\nUNLOCK IN FULL GAME!";
					}
				}
				else if(intCol == 3)
				{
					m_uiobjSelectedItemText.Text = "Explosive Boomhonker - 15 GP";
					if(!m_bIsInTrialMode)
					{
						m_uiobjSelectedItemDescription.Text = "Explodes on contact,\nwrapping all gifts in the area!";
					}
					else
					{
						m_uiobjSelectedItemDescription.Text = "Wraps all gifts in the area!\nUNLOCK IN FULL GAME!";
					}
				}
			}
			else if(intRow == 1)
			{
				if(intCol == 0)
				{
					m_uiobjSelectedItemText.Text = "Cupfulla Sugar - 10 GP";
					m_uiobjSelectedItemDescription.Text = "Use this heaping cup of raw\nsugar to go insanely fast.";
				}
				else if(intCol == 1)
				{
					m_uiobjSelectedItemText.Text = "Springroll - 10 GP";
					m_uiobjSelectedItemDescription.Text = "Rock the triple-jump\n with a Springroll!";
				}
				else if(intCol == 2)
				{
					m_uiobjSelectedItemText.Text = "Golden Cookie - 20 GP";
					if(!m_bIsInTrialMode)
					{
						m_uiobjSelectedItemDescription.Text = "INVINCIBILITY!!!! Instantly\nwrap gifts and smash foes.";
					}
					else
					{
						m_uiobjSelectedItemDescription.Text = "INVINCIBILITY!!!!\nUNLOCK IN FULL GAME!";
					}
				}
				else if(intCol == 3)
				{
					m_uiobjSelectedItemText.Text = "Half Pie - 25 GP";
					if(!m_bIsInTrialMode)
					{
						m_uiobjSelectedItemDescription.Text = "Gifts will be worth 1.57 \nElves love a good math pun.";
					}
					else
					{
						m_uiobjSelectedItemDescription.Text = "Gifts will be worth 1.57 \nUNLOCK IN FULL GAME!";
					}
				}
			}
			else if(intRow == 2)
			{
				if(intCol == 0)
				{
					m_uiobjSelectedItemText.Text = "Timepuff - 20 GP";
					m_uiobjSelectedItemDescription.Text = "Puts 8 seconds back on the\nbig clock!";
				}
				else if(intCol == 1)
				{
					m_uiobjSelectedItemText.Text = "Strange Fungus - 25 GP";
					m_uiobjSelectedItemDescription.Text = "Down on your luck? 1UPs\ngive you an extra continue!";
				}
				else if(intCol == 2)
				{
					// Same flag key that AttemptToPurchase writes when this character is bought.
					if(LWGameplaySession.GlobalDataPool.DoesDataExist("RudolfatronUnlocked"))
					{
						m_uiobjSelectedItemText.Text = "Rudolfatron - Unlocked!";
						m_uiobjSelectedItemDescription.Text = "Clancy's faithful robot\nis now a playable character!";						
					}
					else
					{
						m_uiobjSelectedItemText.Text = "?????? - 50 GP";
						if(!m_bIsInTrialMode)
						{
							m_uiobjSelectedItemDescription.Text = "? ? ?";
						}
						else
						{
							m_uiobjSelectedItemDescription.Text = "? ? ?\nUNLOCK IN FULL GAME!";
						}
					}
				}
				else if(intCol == 3)
				{
					if(LWGameplaySession.GlobalDataPool.DoesDataExist("SantaUnlocked"))
					{
						m_uiobjSelectedItemText.Text = "Santa Claus - Unlocked!";
						m_uiobjSelectedItemDescription.Text = "The big boss himself is\nnow a playable character!";						
					}
					else
					{
						m_uiobjSelectedItemText.Text = "?????? - 100 GP";
						if(!m_bIsInTrialMode)
						{
							m_uiobjSelectedItemDescription.Text = "? ? ?";
						}
						else
						{
							m_uiobjSelectedItemDescription.Text = "? ? ?\nUNLOCK IN FULL GAME!";
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Appends the stored integer to the prefix; for example, 47 gold gives "x 47".
		/// </summary>
		private void UpdateGoldText()
		{
			string strGoldCount = "x ";
			strGoldCount += LWGameplaySession.GlobalDataPool.GetDataAsInt("Gold");
			m_uiobjGoldImage.Text = strGoldCount;
		}
		
		/// <summary>
		/// In trial mode, columns 2–3 are skipped so the trial overlays set by
		/// UpdateScreenForTrialMode stay visible. Every other cell shows the crate only if its key
		/// is in the roulette powerup list.
		/// </summary>
		private void UpdateCrateIconsForPurchased()
		{
			for(int intCol = 0; intCol < 4; intCol++)
			{
				if(!m_bIsInTrialMode || intCol < 2)
				{
					for(int intRow = 0; intRow < 3; intRow++)
					{
					
						bool bHasItem = LWGameplaySession.IsItemInRoulettePowerupList(m_astrShopItems[intCol, intRow]);
						
						if(bHasItem)
						{
							this.m_auiobjCrateIconGrid[intCol, intRow].Unhide();
						}
						else
						{
							this.m_auiobjCrateIconGrid[intCol, intRow].Hide();
						}
					}
				}
			}
			
	
			// Swaps the question-mark icons for the character icons once unlocked. Nothing here
			// swaps them back.
			if(LWGameplaySession.GlobalDataPool.DoesDataExist("RudolfatronUnlocked"))
			{
				this.m_auiobjItemGrid[2, 2].SetObjectTemplate("ES7_Icon_Rudolfatron");
			}
			
			if(LWGameplaySession.GlobalDataPool.DoesDataExist("SantaUnlocked"))
			{
				this.m_auiobjItemGrid[3, 2].SetObjectTemplate("ES7_Icon_Santa");
			}			
		}
		
		public override void Unhide()
		{
			LWSoundsystem.PlayMusic("ES7_TheItemShopSong");
			
			// The trial flag is read first because the overlay, description and purchase logic all
			// depend on it.
			m_bIsInTrialMode = Guide.IsTrialMode;	
			UpdateScreenForTrialMode();
			
			UpdateGoldText();
			UpdateCrateIconsForPurchased();
			
			// Places the cursor directly on cell (0,0)'s position without changing
			// m_v2SelectedGridEntry.
			m_uiobjSelectionCursor.SetXPos(this.m_auiobjItemGrid[0, 0].GetXPos() + 10.0f);
			m_uiobjSelectionCursor.SetYPos(this.m_auiobjItemGrid[0, 0].GetYPos() + 10.0f);
			
			// The cat is pushed 600 left of where it sits and then targets X = -10 at its current
			// Y, so it slides in horizontally. For example, from -10 it starts at -610 and glides
			// back to -10.
			int intTargetPosX = -10;
			int intTargetPosY = (int)m_uiobjCatImage.GetYPos();
			
			m_uiobjCatImage.AdjustXPos(-600.0f);
			m_uiobjCatImage.SetTargetPosX((float)intTargetPosX);
			m_uiobjCatImage.SetTargetPosY((float)intTargetPosY);
			m_uiobjCatImage.AccelerationTowardsTarget = 0.2f;
			
			intTargetPosX = 600;
			intTargetPosY = (int)m_uiobjScrollBG.GetYPos();
			
			// The scroll is pushed 800 right, so from 600 it starts at 1400 and glides back to
			// 600. It uses a higher acceleration (1.0) than the cat (0.2).
			m_uiobjScrollBG.AdjustXPos(800.0f);
			m_uiobjScrollBG.SetTargetPosX((float)intTargetPosX);
			m_uiobjScrollBG.SetTargetPosY((float)intTargetPosY);
			m_uiobjScrollBG.AccelerationTowardsTarget = 1.0f;
		}
		
		/// <summary>
		/// Returns false, with nothing changed, if the key is already in the roulette list, the
		/// cost exceeds the gold, or the requested character is already unlocked. Equal gold is
		/// enough: 10 gold buys a 10 GP item and leaves 0. "ES7_Icon_1Up" is never added to the
		/// list, so it can be bought repeatedly.
		/// </summary>
		private bool AttemptToPurchase(string strIn, int intCost)
		{
			if(LWGameplaySession.IsItemInRoulettePowerupList(strIn))
			{
				return(false);
			}
			
			if(intCost > LWGameplaySession.GlobalDataPool.GetDataAsInt("Gold"))
			{
				return(false);
			}
			
			if(strIn == "RUDOLFATRON")
			{
				if(LWGameplaySession.GlobalDataPool.DoesDataExist("RudolfatronUnlocked"))
				{
					return(false);
				}
			}

			if(strIn == "SANTA")
			{
				if(LWGameplaySession.GlobalDataPool.DoesDataExist("SantaUnlocked"))
				{
					return(false);
				}
			}
			
			// Gold is deducted by adding the negated cost. This happens only after every rejection
			// check has passed.
			LWGameplaySession.GlobalDataPool.AddIntData("Gold", -intCost);
			
			if(strIn == "ES7_Icon_1Up")
			{
				LWGameplaySession.RemainingContinues += 1;
			}
			else
			{
				if(strIn == "RUDOLFATRON")
				{
					// A marker file is written only when a connected storage device is present and
					// the container opens. The in-memory flag and character unlock below happen
					// either way.
					if( (LWFileManager.StorageDevice != null) && (LWFileManager.StorageDevice.IsConnected))
					{
						StorageContainer container = LWFileManager.OpenStorageContainer("Elfsquad7");
						
						if( container != null )
						{
							container.CreateFile("RudolfatronUnlocked.txt").Dispose();
							container.Dispose();
						}
					}
					
					// This key is what the guard above, UpdateCursor and
					// UpdateCrateIconsForPurchased check.
					LWGameplaySession.GlobalDataPool.AddData("RudolfatronUnlocked", "true");
					LWPlayer.AddAvailableCharactersToPlayAs("ES7_Rudolphatron");
				}
				else if(strIn == "SANTA")
				{
					if( (LWFileManager.StorageDevice != null) && (LWFileManager.StorageDevice.IsConnected))
					{
						StorageContainer container = LWFileManager.OpenStorageContainer("Elfsquad7");
						
						if( container != null )
						{
							container.CreateFile("SantaUnlocked.txt").Dispose();
							container.Dispose();
						}
					}
					
					LWGameplaySession.GlobalDataPool.AddData("SantaUnlocked", "true");
					LWPlayer.AddAvailableCharactersToPlayAs("EI2_Santa");
				}
				else
				{
					// Only ordinary items reach the roulette list. That list membership is what
					// blocks rebuying them and shows their crate overlay.
					LWGameplaySession.AddItemToRoulettePowerupList(strIn);
				}
			}
			
			// Refreshes the gold text, the overlays and the selected item's labels so the purchase
			// is visible at once.
			UpdateGoldText();
			UpdateCrateIconsForPurchased();
			UpdateCursor();
			
			return(true);
		}
		
		/// <summary>
		/// Navigation is read only from the lead player and only while the cursor isn't moving. The
		/// else-if chain accepts one direction per call. Purchase and leave input are checked on
		/// every call, even while the cursor moves.
		/// </summary>
		public override void HandleInput(GameTime gameTimeIn)
		{
			bool bPlayerSelectionNav = false;
			
			
			if(m_uiobjSelectionCursor.IsMoving() == false)
            {
				if(LWInputHandler.WasAnyValidInputReceived_Left((PlayerIndex)LWGameplaySession.LeadPlayerIndex) == true)    
                {    
					bPlayerSelectionNav = true;
					// Wraps around: moving left from column 0 gives -1, which becomes 3.
					this.m_v2SelectedGridEntry.X -= 1.0f;
					if(this.m_v2SelectedGridEntry.X < 0.0f)
					{
						this.m_v2SelectedGridEntry.X = 3;
					}
                }
                else if(LWInputHandler.WasAnyValidInputReceived_Right((PlayerIndex)LWGameplaySession.LeadPlayerIndex) == true)    
                {       
					bPlayerSelectionNav = true;
					this.m_v2SelectedGridEntry.X += 1.0f;
					if(this.m_v2SelectedGridEntry.X > 3)
					{
						this.m_v2SelectedGridEntry.X = 0.0f;
					}
                }
                else if(LWInputHandler.WasAnyValidInputReceived_Up((PlayerIndex)LWGameplaySession.LeadPlayerIndex) == true)    
                {    
					bPlayerSelectionNav = true;
					this.m_v2SelectedGridEntry.Y -= 1.0f;
					if(this.m_v2SelectedGridEntry.Y < 0.0f)
					{
						this.m_v2SelectedGridEntry.Y = 2;
					}

                }
                else if(LWInputHandler.WasAnyValidInputReceived_Down((PlayerIndex)LWGameplaySession.LeadPlayerIndex) == true)    
                {      
					bPlayerSelectionNav = true;
					this.m_v2SelectedGridEntry.Y += 1.0f;
					// Moving down from row 2 gives 3, which wraps to 0.
					if(this.m_v2SelectedGridEntry.Y > 2)
					{
						this.m_v2SelectedGridEntry.Y = 0.0f;
					}
                }	

				if(bPlayerSelectionNav == true)
                {
                    // Bounces the name label to signal the move, then retargets the cursor and
                    // refreshes the labels.
                    m_uiobjSelectedItemText.ApplyAnimationEffect_BounceBack(0.0f, -1.5f);	
					UpdateCursor();
				}
			}
			
			// Enter or the lead player's A button buys the selected cell. The result of
			// AttemptToPurchase is ignored, so a rejected purchase gives no feedback. Trial-locked
			// cells skip the call entirely.
			if(LWInputHandler.WasKeyPressed(Keys.Enter) || LWInputHandler.WasButtonPressed((PlayerIndex)LWGameplaySession.LeadPlayerIndex, Buttons.A))
            {      
					int intRow = (int)this.m_v2SelectedGridEntry.Y;
					int intCol = (int)this.m_v2SelectedGridEntry.X;
					
					if(intRow == 0)
					{
						if(intCol == 0)
						{
							AttemptToPurchase("ES7_PeppamintFlavabeam_Icon", 10);
						}
						else if(intCol == 1)
						{
							AttemptToPurchase("ES7_Bubblegun_Icon", 10);
						}
						else if(intCol == 2)
						{
							if(!m_bIsInTrialMode)
							{
								AttemptToPurchase("ES7_TheJuggler_Icon", 15);
							}
						}
						else if(intCol == 3)
						{
							if(!m_bIsInTrialMode)
							{
								AttemptToPurchase("ES7_Boomhonker_Icon", 15);
							}
						}
					}
					else if(intRow == 1)
					{
						if(intCol == 0)
						{
							AttemptToPurchase("ES7_Icon_CupOfSugar", 10);
						}
						else if(intCol == 1)
						{
							AttemptToPurchase("ES7_Icon_Springroll", 10);
						}
						else if(intCol == 2)
						{
							if(!m_bIsInTrialMode)
							{
								AttemptToPurchase("ES7_Icon_GoldenCookie", 20);
							}
						}
						else if(intCol == 3)
						{
							if(!m_bIsInTrialMode)
							{
								AttemptToPurchase("ES7_Icon_HalfPie", 25);
							}
						}
					}
					else if(intRow == 2)
					{
						if(intCol == 0)
						{
							AttemptToPurchase("ES7_Icon_Timepuff", 20);
						}
						else if(intCol == 1)
						{
							AttemptToPurchase("ES7_Icon_1Up", 25);
						}
						else if(intCol == 2)
						{
							if(!m_bIsInTrialMode)
							{
								AttemptToPurchase("RUDOLFATRON", 50);
							}
						}
						else if(intCol == 3)
						{
							if(!m_bIsInTrialMode)
							{
								AttemptToPurchase("SANTA", 100);
							}
						}
					}
				}
				
			// Escape or B on any of the four pads leaves the shop by activating the window named
			// "PostGameStatsWnd".
			if(LWInputHandler.WasKeyPressed(Keys.Escape) 
			|| LWInputHandler.WasButtonPressed(PlayerIndex.One, Buttons.B) 
			|| LWInputHandler.WasButtonPressed(PlayerIndex.Two, Buttons.B) 
			|| LWInputHandler.WasButtonPressed(PlayerIndex.Three, Buttons.B) 
			|| LWInputHandler.WasButtonPressed(PlayerIndex.Four, Buttons.B)) 
			{
				LWUIManager.SetActiveWindowByName("PostGameStatsWnd");
			}	
		}
	}
}
