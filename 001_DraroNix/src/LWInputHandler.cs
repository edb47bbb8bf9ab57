using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Collections.Generic;
using System.Linq;
 
namespace DraroNix
{
    static public class LWInputHandler
    {
        #region variables
        /// <summary>
        /// Indexed by (int)PlayerIndex, with four slots. Updates move current into previous before
        /// reading new states.
        /// </summary>
        static private GamePadState [] m_aCurGamePadStates;
        static private GamePadState [] m_aPrevGamePadStates;

        static private KeyboardState m_prevKeyboardState;

        static private MouseState m_prevMouseState;

        static private bool m_bMouseBeingDragged;

        static private Vector2 m_v2PreDragMouseLocation;

        static private List<Keys> m_aKeysToStoreDoubleClicksOf;

        /// <summary>
        /// Values are the TotalGameTime in milliseconds of the key's latest release, not an elapsed
        /// interval. A key only gets an entry once it has been registered and released at least
        /// once.
        /// </summary>
        static private Dictionary<Keys, double> m_mapTimeSinceLastKeyPress;

        static private List<Buttons> m_aButtonsToStoreDoubleClicksOf;

        /// <summary>
        /// One map per player, holding the same release times as the key map. They are filled only
        /// for registered buttons.
        /// </summary>
        static private Dictionary<Buttons, double> m_mapTimeSinceLastButtonPressed_P1;
        static private Dictionary<Buttons, double> m_mapTimeSinceLastButtonPressed_P2;
        static private Dictionary<Buttons, double> m_mapTimeSinceLastButtonPressed_P3;
        static private Dictionary<Buttons, double> m_mapTimeSinceLastButtonPressed_P4;

        #endregion

        #region accessors/mutators
        static public bool IsMouseBeingDragged
        {
            get { return (m_bMouseBeingDragged); }
        }
        #endregion

        /// <summary>
        /// Must be called before any other member, because the arrays, lists and maps are null
        /// until then.
        /// </summary>
        static public void Init()
        {
            //init
            m_aCurGamePadStates = new GamePadState[4];
            m_aPrevGamePadStates = new GamePadState[4];

            m_v2PreDragMouseLocation = new Vector2(0.0f, 0.0f);

            m_aButtonsToStoreDoubleClicksOf = new List<Buttons> ();

            m_mapTimeSinceLastButtonPressed_P1 = new Dictionary<Buttons, double>();
            m_mapTimeSinceLastButtonPressed_P2 = new Dictionary<Buttons, double>();
            m_mapTimeSinceLastButtonPressed_P3 = new Dictionary<Buttons, double>();
            m_mapTimeSinceLastButtonPressed_P4 = new Dictionary<Buttons, double>();

            m_aKeysToStoreDoubleClicksOf = new List<Keys> ();

            m_mapTimeSinceLastKeyPress = new Dictionary<Keys, double>();
        }

        /// <summary>
        /// Edge test between the last two gamepad snapshots. Indices above Four return false
        /// instead of indexing past the four-slot arrays.
        /// </summary>
        static public bool WasButtonPressed(PlayerIndex playerIndexIn, Buttons buttonIn)
        {
            //validate player index
            if (playerIndexIn > PlayerIndex.Four)
            {
                return (false);
            }

            if (m_aCurGamePadStates[(int)playerIndexIn].IsButtonDown(buttonIn) &&
                m_aPrevGamePadStates[(int)playerIndexIn].IsButtonUp(buttonIn))
            {
                return (true);
            }
            return (false);
        }

        static public bool WasButtonReleased(PlayerIndex playerIndexIn, Buttons buttonIn)
        {
            if (m_aCurGamePadStates[(int)playerIndexIn].IsButtonUp(buttonIn) &&
                m_aPrevGamePadStates[(int)playerIndexIn].IsButtonDown(buttonIn))
            {
                return (true);
            }

            return (false);
        }

        static public bool IsButtonDown(PlayerIndex playerIndexIn, Buttons buttonIn)
        {
            return (m_aCurGamePadStates[(int)playerIndexIn].IsButtonDown(buttonIn));
        }

        /// <summary>
        /// Compares the live keyboard with the snapshot taken at the end of the last update.
        /// </summary>
        static public bool WasKeyPressed(Keys keyIn)
        {
            if (Keyboard.GetState().IsKeyDown(keyIn) &&
                m_prevKeyboardState.IsKeyUp(keyIn))
            {
                return (true);
            }
            return (false);
        }

        static public bool WasKeyReleased(Keys keyIn)
        {
            if (Keyboard.GetState().IsKeyUp(keyIn) &&
                m_prevKeyboardState.IsKeyDown(keyIn))
            {
                return (true);
            }
            return (false);
        }

        /// <summary>
        /// Each requested modifier is satisfied by either its left or right key. Modifiers not
        /// requested are not required to be up, so Ctrl+Shift+S still matches a request for Shift+S
        /// only.
        /// </summary>
        static public bool WasKeyPressed(Keys keyIn, bool bAndShiftKey, bool bAndCtrlKey, bool bAndAltKey)
        {
            //if and shift key
            if(bAndShiftKey)
            {
                //and the left shift key was not down
                if(Keyboard.GetState().IsKeyDown(Keys.LeftShift) == false)
                {
                    //and the right shift key was not down
                    if (Keyboard.GetState().IsKeyDown(Keys.RightShift) == false)
                    {
                        //then the key was not pressed
                        return false;
                    }
                }
            }

            //if and ctrl key
            if (bAndCtrlKey)
            {
                //and the left ctrl key was not down
                if (Keyboard.GetState().IsKeyDown(Keys.LeftControl) == false)
                {
                    //and the right ctrl key was not down
                    if (Keyboard.GetState().IsKeyDown(Keys.RightControl) == false)
                    {
                        //then the key was not pressed
                        return false;
                    }
                }
            }

            //if and alt key
            if (bAndAltKey)
            {
                //and the left alt key was not down
                if (Keyboard.GetState().IsKeyDown(Keys.LeftAlt) == false)
                {
                    //and the right alt key was not down
                    if (Keyboard.GetState().IsKeyDown(Keys.RightAlt) == false)
                    {
                        //then the key was not pressed
                        return false;
                    }
                }
            }

            return (WasKeyPressed(keyIn));
        }

        static public bool IsKeyDown(Keys keyIn)
        {
            return (Keyboard.GetState().IsKeyDown(keyIn));
        }

        /// <summary>
        /// Only top-row digits are checked, in the order 1 to 9 and then 0. If several were
        /// pressed, the first in that order wins.
        /// </summary>
        static public int GetNumericKeypressAsValue()
        {
            //1
            if(WasKeyPressed(Keys.D1))
            {
                return (1);
            }
            //2
            else if(WasKeyPressed(Keys.D2))
            {
                return (2);
            }
            //3
            else if(WasKeyPressed(Keys.D3))
            {
                return (3);
            }
            //4
            else if(WasKeyPressed(Keys.D4))
            {
                return (4);
            }
            //5
            else if(WasKeyPressed(Keys.D5))
            {
                return (5);
            }
            //6
            else if(WasKeyPressed(Keys.D6))
            {
                return (6);
            }
            //7
            else if(WasKeyPressed(Keys.D7))
            {
                return (7);
            }
            //8
            else if (WasKeyPressed(Keys.D8))
            {
                return (8);
            }
            //9
            else if (WasKeyPressed(Keys.D9))
            {
                return (9);
            }
            //0
            else if (WasKeyPressed(Keys.D0))
            {
                return (0);
            }

            // Returned when no digit key was freshly pressed.
            return LWDefs.INVALID_DATA;
        }

        static public bool WasRightMouseBtnPressed()
        {
            if (Mouse.GetState().RightButton == ButtonState.Pressed &&
                m_prevMouseState.RightButton == ButtonState.Released)
            {
                return (true);
            }
            return (false);
        }

        static public bool WasLeftMouseBtnPressed()
        {
            if (Mouse.GetState().LeftButton == ButtonState.Pressed &&
                m_prevMouseState.LeftButton == ButtonState.Released)
            {
                return (true);
            }
            return (false);
        }

        /// <summary>
        /// Drag deltas are measured from this position, not frame to frame.
        /// </summary>
        static public void StartMouseDrag()
        {
            m_bMouseBeingDragged = true;
            m_v2PreDragMouseLocation.X = Mouse.GetState().X;
            m_v2PreDragMouseLocation.Y = Mouse.GetState().Y;
        }

        static public void EndMouseDrag()
        {
            m_bMouseBeingDragged = false;
        }

        /// <summary>
        /// Total horizontal movement since the drag started. For example, a start at x 200 and a
        /// current x of 260 gives 60. It still answers after the drag ends, using the last start
        /// position.
        /// </summary>
        static public float CalcChangeInMouseDragPosition_X()
        {
            float fCurMouseX = Mouse.GetState().X;
            
            return (fCurMouseX - m_v2PreDragMouseLocation.X);
        }

        static public float CalcChangeInMouseDragPosition_Y()
        {
            float fCurMouseY = Mouse.GetState().Y;

            return (fCurMouseY - m_v2PreDragMouseLocation.Y);
        }

        /// <summary>
        /// ScrollWheelValue is cumulative, so subtracting the last snapshot gives the movement
        /// since the previous update.
        /// </summary>
        static public float CalcChangeInScrollWheel()
        {
            float fCurScrollWheelValue = Mouse.GetState().ScrollWheelValue;

            return (fCurScrollWheelValue - m_prevMouseState.ScrollWheelValue);
        }

        /// <summary>
        /// Duplicate entries are allowed. They just write the same timestamp again on release.
        /// </summary>
        static public void AddButtonToCheckForDoubleClicks(Buttons buttonIn)
        {
            m_aButtonsToStoreDoubleClicksOf.Add(buttonIn);
        }

        static public void AddKeyToCheckForDoubleClicks(Keys keyIn)
        {
            m_aKeysToStoreDoubleClicksOf.Add(keyIn);
        }

        /// <summary>
        /// True only on a fresh press that comes less than 150 ms after this player's last release
        /// of the button. For example, a release at 1000 ms and a press at 1120 ms gives 120, so
        /// this returns true. An unregistered or never-released button always returns false.
        /// </summary>
        static public bool WasButtonDoubleClicked(PlayerIndex playerIndexIn, Buttons buttonIn, GameTime gameTimeIn)
        {
            Dictionary<Buttons, double> mapToUse;
            if (playerIndexIn == PlayerIndex.One)
            {
                mapToUse = m_mapTimeSinceLastButtonPressed_P1;
            }
            else if ( playerIndexIn == PlayerIndex.Two )
            {
                mapToUse = m_mapTimeSinceLastButtonPressed_P2;
            }
            else if (playerIndexIn == PlayerIndex.Three)
            {
                mapToUse = m_mapTimeSinceLastButtonPressed_P3;
            }
            else 
            {
                // Any index other than One to Three falls through to player four's map.
                mapToUse = m_mapTimeSinceLastButtonPressed_P4;
            }

            //if the given button does not exist in the collection of tracked buttons
            if(mapToUse.ContainsKey(buttonIn) == false)
            {
                return (false);
            }

            //if the button hasn't just been pressed
            if (WasButtonPressed(playerIndexIn, buttonIn) == false)
            {
                return (false);
            }

            //calc the time since the last button press on the player index and given button
            double dSinceLastButtonPress = gameTimeIn.TotalGameTime.TotalMilliseconds - mapToUse[buttonIn];

            //since that time was within a 150 milisecond window
            if (dSinceLastButtonPress < 150)
            {
                //then it's still a double click
                return (true);
            }

            return (false);
        }

        /// <summary>
        /// Same rule as the button version: a fresh press less than 150 ms after the key's last
        /// recorded release.
        /// </summary>
        static public bool WasKeyDoubleClicked(Keys keyIn, GameTime gameTimeIn)
        {
            //if the given key does not exist in the collection of tracked key presses
            if (m_mapTimeSinceLastKeyPress.ContainsKey(keyIn) == false)
            {
                return (false);
            }

            //if the key hasn't just been pressed
            if (WasKeyPressed(keyIn) == false)
            {
                return (false);
            }

            //calc the time since the last press of the given key
            double dSinceLastKeyPress = gameTimeIn.TotalGameTime.TotalMilliseconds - m_mapTimeSinceLastKeyPress[keyIn];

            //since that time was within a 150 milisecond window
            if (dSinceLastKeyPress < 150)
            {
                //then it's still a double click
                return (true);
            }

            return (false);
        }

        /// <summary>
        /// The keyboard arrow counts for every player index. The pad and stick are checked only for
        /// the given player.
        /// </summary>
        static public bool WasAnyValidInputReceived_Left(PlayerIndex playerIndexIn)
        {
            //keyboard...
            if (WasKeyPressed(Keys.Left))
            {
                return (true);
            }
            //controller...
            else if (WasButtonPressed(playerIndexIn, Buttons.DPadLeft) ||
                WasButtonPressed(playerIndexIn, Buttons.LeftThumbstickLeft))
            {
                return (true);
            }

            return (false);
        }

        static public bool WasAnyValidInputReceived_Right(PlayerIndex playerIndexIn)
        {
            //keyboard...
            if (WasKeyPressed(Keys.Right))
            {
                return (true);
            }
            //controller...
            else if (WasButtonPressed(playerIndexIn, Buttons.DPadRight) ||
                WasButtonPressed(playerIndexIn, Buttons.LeftThumbstickRight))
            {
                return (true);
            }

            return (false);
        }

        static public bool WasAnyValidInputReceived_Up(PlayerIndex playerIndexIn)
        {
            //keyboard...
            if (WasKeyPressed(Keys.Up))
            {
                return (true);
            }
            //controller...
            else if (WasButtonPressed(playerIndexIn, Buttons.DPadUp) ||
                WasButtonPressed(playerIndexIn, Buttons.LeftThumbstickUp))
            {
                return (true);
            }

            return (false);
        }

        static public bool WasAnyValidInputReceived_Down(PlayerIndex playerIndexIn)
        {
            //keyboard...
            if (WasKeyPressed(Keys.Down))
            {
                return (true);
            }
            //controller...
            else if (WasButtonPressed(playerIndexIn, Buttons.DPadDown) ||
                WasButtonPressed(playerIndexIn, Buttons.LeftThumbstickDown))
            {
                return (true);
            }

            return (false);
        }

        /// <summary>
        /// Release times are recorded before the snapshots are refreshed. At that point "current"
        /// is the gamepad state read on the previous call and "previous" is the one before it, so
        /// gamepad edges are seen one update late. Call this once per frame, after all edge queries
        /// for that frame.
        /// </summary>
        static public void UpdateGamePadStates(GameTime gameTime)
        {
            //for each of the buttons that we're storing the states for...
            for (int n = 0; n < m_aButtonsToStoreDoubleClicksOf.Count(); ++n)
            {
                Buttons buttonCur = m_aButtonsToStoreDoubleClicksOf[n];

                //if the button was released on this update
                if (WasButtonReleased(PlayerIndex.One, buttonCur))
                {
                    //pretty straightforward...
                    m_mapTimeSinceLastButtonPressed_P1[buttonCur] = gameTime.TotalGameTime.TotalMilliseconds;
                }

                //if the button was released on this update
                if (WasButtonReleased(PlayerIndex.Two, buttonCur))
                {
                    //pretty straightforward...
                    m_mapTimeSinceLastButtonPressed_P2[buttonCur] = gameTime.TotalGameTime.TotalMilliseconds;
                }

                //if the button was released on this update
                if (WasButtonReleased(PlayerIndex.Three, buttonCur))
                {
                    //pretty straightforward...
                    m_mapTimeSinceLastButtonPressed_P3[buttonCur] = gameTime.TotalGameTime.TotalMilliseconds;
                }

                //if the button was released on this update
                if (WasButtonReleased(PlayerIndex.Four, buttonCur))
                {
                    //pretty straightforward...
                    m_mapTimeSinceLastButtonPressed_P4[buttonCur] = gameTime.TotalGameTime.TotalMilliseconds;
                }
            }

            //for each of the keys that we're storing the states for...
            for (int n = 0; n < m_aKeysToStoreDoubleClicksOf.Count(); ++n)
            {
                Keys keyCur = m_aKeysToStoreDoubleClicksOf[n];

                //if the button was released on this update
                if (WasKeyReleased(keyCur))
                {
                    //pretty straightforward...
                    m_mapTimeSinceLastKeyPress[keyCur] = gameTime.TotalGameTime.TotalMilliseconds;
                }
            }

            //if the mouse is currently being dragged
            if (m_bMouseBeingDragged)
            {
                //get the current state of the mouse
                MouseState mouseState;
                mouseState = Mouse.GetState();
                //if hte middle mouse button has been released
                if (mouseState.MiddleButton == ButtonState.Released)
                {
                    //done dragging
                    LWInputHandler.EndMouseDrag();
                }
            }
            //else if the mouse is not currently being dragged
            else
            {
                //if the middle mouse button has been pressed
                if (Mouse.GetState().MiddleButton == ButtonState.Pressed)
                {
                    //Start Mouse Drag
                    LWInputHandler.StartMouseDrag();
                }
            }

            //copy (current gamepad states) to (previous gamepad states)
            m_aPrevGamePadStates[0] = m_aCurGamePadStates[0];
            m_aPrevGamePadStates[1] = m_aCurGamePadStates[1];
            m_aPrevGamePadStates[2] = m_aCurGamePadStates[2];
            m_aPrevGamePadStates[3] = m_aCurGamePadStates[3];

            //get current (game pad states) for each of the gamepads
            m_aCurGamePadStates[0] = GamePad.GetState(PlayerIndex.One);
            m_aCurGamePadStates[1] = GamePad.GetState(PlayerIndex.Two);
            m_aCurGamePadStates[2] = GamePad.GetState(PlayerIndex.Three);
            m_aCurGamePadStates[3] = GamePad.GetState(PlayerIndex.Four);

            // Key edge queries compare the live keyboard against this snapshot. Right after this
            // line they report no edges until a key changes again, so they must run before this
            // update in the frame.
            m_prevKeyboardState = Keyboard.GetState();

            //update the mouse state
            m_prevMouseState = Mouse.GetState();
        }
    } //end class LWInputHandler

} //end namespace DraroNix
