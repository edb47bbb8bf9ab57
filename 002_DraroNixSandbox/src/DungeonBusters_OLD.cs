/*
 * A breakout-style scene built on the DraroNix engine and XNA input. Two gamepad-driven paddles
 * bounce one ball into a randomly generated field of bricks, and broken bricks spawn particles and
 * sometimes coins that the paddles collect for score. The constructor defines the sprite packs.
 * Initialize then creates the objects and brick positions, and LoadContent picks each brick's
 * texture and hit points, so Initialize must run before LoadContent. Update reads the pads and,
 * unless paused, moves everything and resolves ball, brick and coin collisions, while Draw renders
 * the scene.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using DraroNix;

namespace DraroNixSandbox
{
    /// <summary>
    /// Holds every object in the scene and shares a single Random among brick layout, particle,
    /// loot and animation choices.
    /// </summary>
    public class DungeonBusters_OLD : LWGameScene
    {
        #region Local Variables

        //Game Objects
        private LWGameObject m_gameobjPaddle;
        /// <summary>
        /// Second player's paddle, steered by the left stick of pad two and hit-tested against the
        /// ball and coins just like the first paddle.
        /// </summary>
        private LWGameObject m_gameobjPaddle_P2;
        /// <summary>
        /// The only ball; every brick and paddle collision in Update is tested against its adjusted
        /// bounding box.
        /// </summary>
        private LWGameObject m_gameobjBall;
        /// <summary>
        /// Cursor moved by pad one's right stick; clicking that stick places a new brick at the
        /// cursor's 32-pixel grid cell.
        /// </summary>
        private LWGameObject m_gameobjEditorNub;

        //Object Groups
        private LWObjectGroup m_BrickGameObjects;
        /// <summary>
        /// Coins dropped by destroyed bricks, hit-tested against both paddles each unpaused frame.
        /// </summary>
        private LWObjectGroup m_LootGameObjects;
        /// <summary>
        /// Short-lived debris spawned on brick hits and on first-player coin pickups.
        /// </summary>
        private LWObjectGroup m_ParticleGameObjects;

        //Sprite Packs
        private LWSpritePack m_TestSpritePack;
        /// <summary>
        /// Shared by coins and by the particles shown when the first paddle collects a coin.
        /// </summary>
        private LWSpritePack m_CoinSpritePack;

        private Random m_Random;

        //Score board
        int intPlayer1Score;
        /// <summary>
        /// Each score is incremented when its own paddle collects a coin; Draw does not render
        /// either score.
        /// </summary>
        int intPlayer2Score;

        //pause menu
        private bool m_bGamePaused;
        #endregion 

        /// <summary>
        /// Builds the two sprite packs only; game objects are created later in Initialize.
        /// </summary>
        public DungeonBusters_OLD(Game gameParentIn)
            : base(gameParentIn)
        {
            // Seeded from the clock by the parameterless constructor, so brick layout and effects
            // differ between runs.
            m_Random = new Random();
            // Starts unpaused; Start on pad one toggles this flag in Update.
            m_bGamePaused = false;

            //Temp Sprite Packs
            m_TestSpritePack = new LWSpritePack("DB_SwampTile_Sml1");
            // The three 32x32 idle states cover three quadrants of the 64x64 area used here, and
            // the four 16x16 particle frames tile the remaining quadrant from (32,32) to (64,64).
            m_TestSpritePack.SetSpriteSheetFilename("Swamp_SmallBlock_01");
            m_TestSpritePack.AddAnimationState("Idle", new Rectangle(0, 0, 32, 32),false);
            m_TestSpritePack.AddAnimationState("Idle_MidHealth", new Rectangle(32, 0, 32, 32),false);
            m_TestSpritePack.AddAnimationState("Idle_LowHealth", new Rectangle(0, 32, 32, 32),false);
            m_TestSpritePack.AddAnimationState("Particle1", new Rectangle(32, 32, 16, 16),false);
            m_TestSpritePack.AddAnimationState("Particle2", new Rectangle(32, 48, 16, 16),false);
            m_TestSpritePack.AddAnimationState("Particle3", new Rectangle(48, 32, 16, 16),false);
            m_TestSpritePack.AddAnimationState("Particle4", new Rectangle(48, 48, 16, 16),false);

            m_CoinSpritePack = new LWSpritePack("DB_Coin1");
            m_CoinSpritePack.SetSpriteSheetFilename("Loot_Coin_SpriteStrip01");
            // This overload takes a second 16x16 rectangle alongside the 48-pixel-wide area.
            m_CoinSpritePack.AddAnimationState("Idle", new Rectangle(0, 0, 48, 16),new Rectangle(0, 0, 16, 16),false);
            m_CoinSpritePack.AddAnimationState("Particle1", new Rectangle(0, 16, 48, 32),new Rectangle(0, 0, 16, 16),false);
        }

        /// <summary>
        /// Creates objects and positions without textures; LoadContent later iterates the brick
        /// group this method fills.
        /// </summary>
        public override void Initialize()
        {
            //Initialize Object Groups
            m_BrickGameObjects = new LWObjectGroup(this);

            int i;
            LWGameObject gameobjNewBrick;
            int curX;
            int curY;

            // Cells are drawn at random and are not checked for repeats, so with 500 bricks and
            // only 38 by 14 = 532 cells many bricks share a cell.
            for (i = 0; i < 500; i++)
            {
                gameobjNewBrick = new LWGameObject(this, "");

                if (gameobjNewBrick != null)
                {
                    // Random.Next excludes its upper bound, so columns run 2 to 39 and rows 1 to
                    // 14; at 32 pixels per cell that gives x from 64 to 1248 and y from 32 to 448.
                    curX = m_Random.Next(2, 40);
                    curY = m_Random.Next(1, 15);

                    gameobjNewBrick.SetPosition(curX*32, curY*32);
                    m_BrickGameObjects.AddObject(gameobjNewBrick);
                }
            }

            m_LootGameObjects = new LWObjectGroup(this);
            m_ParticleGameObjects = new LWObjectGroup(this);

            //Initialize Game Objects
            m_gameobjPaddle = new LWGameObject(this, "MainPaddle");
            // The same origin and bounds are used for both paddles so they behave identically;
            // only their Y positions differ.
            m_gameobjPaddle.SetOrigin(55, 15);
            m_gameobjPaddle.SetPosition(1280, 640);
            m_gameobjPaddle.SetMovementBounds(50, 50, 1230, 670);

            m_gameobjPaddle_P2 = new LWGameObject(this, "TempPaddleP2");
            m_gameobjPaddle_P2.SetOrigin(55, 15);
            m_gameobjPaddle_P2.SetPosition(1280, 660);
            m_gameobjPaddle_P2.SetMovementBounds(50, 50, 1230, 670);

            m_gameobjBall = new LWGameObject(this, "MainBall");
            m_gameobjBall.SetOrigin(9, 9);
            m_gameobjBall.SetPosition(200, 550);
            // The ball starts moving right and down at (5, 4), with each axis capped at 6.
            m_gameobjBall.SetXVelocity(5);
            m_gameobjBall.SetYVelocity(4);
            m_gameobjBall.SetXVelocityMax(6);
            m_gameobjBall.SetYVelocityMax(6);
            m_gameobjBall.SetShowTrails(true);
            m_gameobjBall.SetMovementBounds(50, 50, 1230, 670);

            // Gets no position here; its texture is loaded in LoadContent and it is moved only by
            // the right stick.
            m_gameobjEditorNub = new LWGameObject(this, "EditorNub");

            //Initialize an object group
            LWObjectGroup groupTestEnemies = new LWObjectGroup(this);
            // This group and object are held in locals and are not stored in any field.
            LWGameObject gameobjNewRect = new LWGameObject(this, "TestDynamicObj");
            gameobjNewRect.SetMaxHP(1234);
            groupTestEnemies.AddObject(gameobjNewRect);

            //ScoreBoard
            intPlayer1Score = 0;
            intPlayer2Score = 0;
        }

        /// <summary>
        /// Assigns each brick a texture and hit points by a chain of independent random draws, then
        /// loads textures for the paddles, ball and cursor.
        /// </summary>
        public override void LoadContent(ContentManager Content)
        {
            int i;
            // Slots up to the group's maximum size are visited, and the null check skips empty
            // slots.
            for (i = 0; i < m_BrickGameObjects.GetMaxGroupSize(); i++)
            {
                LWGameObject gameobjNewBrick = (LWGameObject)m_BrickGameObjects.GetObjectAtIndex(i);

                if (gameobjNewBrick != null)
                {
                    // Each condition makes a fresh draw, so the chances chain: large chest 1/50,
                    // then large block 1/25 of the rest, small chest 1/20 of what remains, then
                    // the sprite-pack block three times in four and the plain test block
                    // otherwise.
                    if (m_Random.Next(50) == 1)
                    { gameobjNewBrick.LoadContent(Content, "TreasureChest_LrgWooden_01"); }
                    else if (m_Random.Next(25) == 1)
                    {
                        // Chest branches set no hit points here, unlike the three block branches.
                        gameobjNewBrick.LoadContent(Content, "Swamp_LargeBlock_01");
                        gameobjNewBrick.SetMaxHP(3);
                    }
                    else if (m_Random.Next(20) == 1)
                    { gameobjNewBrick.LoadContent(Content, "TreasureChest_SmlWooden_01"); }
                    else if (m_Random.Next(4) != 1)
                    {
                        // Only this branch uses the sprite pack, so only these bricks have the
                        // health-named animation states.
                        gameobjNewBrick.SetSpritePack(m_TestSpritePack);
                        gameobjNewBrick.LoadContent(Content, m_TestSpritePack.GetSpriteSheetFilename());
                        gameobjNewBrick.SetMaxHP(3);
                    }
                    else
                    {
                        gameobjNewBrick.LoadContent(Content, "BlockTest");
                        gameobjNewBrick.SetMaxHP(1);
                    }

                    gameobjNewBrick.SetBoundingBoxUsingOffsets(-1, -1, -1, -1);
                    // Same destruction bounds as bricks placed from the editor cursor, so falling
                    // destroyed bricks are handled alike.
                    gameobjNewBrick.SetDestructionBounds(-9999, -9999, 9999, 1000);
                }
            }

            m_gameobjPaddle.LoadContent(Content, "SwordPaddleTest");
            m_gameobjPaddle.SetBoundingBoxUsingOffsets(3, 3, 5, 5);

            m_gameobjPaddle_P2.LoadContent(Content, "StaffPaddleTest");
            m_gameobjPaddle_P2.SetBoundingBoxUsingOffsets(3, 3, 5, 5);

            m_gameobjBall.LoadContent(Content, "BallTest");
            m_gameobjBall.SetBoundingBoxUsingOffsets(2, 2, 2, 2);

            m_gameobjEditorNub.LoadContent(Content, "Swamp_SmallBlock_01");
        }

        /// <summary>
        /// Editor and pause input run every frame, and everything inside the pause check runs only
        /// while unpaused; Content is passed in because new bricks, particles and coins load
        /// textures during play.
        /// </summary>
        public override void Update(GameTime gameTime, ContentManager Content)
        {
            int i;

            if (LWInputHandler.WasButtonPressed(PlayerIndex.One, Buttons.Start))
                m_bGamePaused = !m_bGamePaused;

            // Holding both shoulder buttons on pad one empties the brick group, and this works
            // even while paused.
            if (GamePad.GetState(PlayerIndex.One).Buttons.RightShoulder == ButtonState.Pressed )
            {
                if (GamePad.GetState(PlayerIndex.One).Buttons.LeftShoulder == ButtonState.Pressed)
                m_BrickGameObjects.Clear();
            }
            int curNum;
            // Stick X ranges from -1 to 1, so scaling by 10 and truncating toward zero gives
            // speeds from -10 to 10; a tilt of 0.55 gives 5.
            curNum = (int)(GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.X * 10);
            m_gameobjPaddle.SetXVelocity(curNum);

            curNum = (int)(GamePad.GetState(PlayerIndex.Two).ThumbSticks.Left.X * 10);
            m_gameobjPaddle_P2.SetXVelocity(curNum);

            curNum = (int)(GamePad.GetState(PlayerIndex.One).ThumbSticks.Right.X * 5);
            m_gameobjEditorNub.SetXVelocity(curNum);

            curNum = (int)(GamePad.GetState(PlayerIndex.One).ThumbSticks.Right.Y * 5);
            // Stick Y is positive when pushed up while screen Y grows downward, so the value is
            // negated to move the cursor up.
            m_gameobjEditorNub.SetYVelocity(curNum * -1);

            if (LWInputHandler.WasButtonPressed(PlayerIndex.One, Buttons.RightStick))
            {
                // Created through the group so it joins the brick update, draw and hit checks
                // immediately.
                LWGameObject gameobjNewBrick = (LWGameObject)m_BrickGameObjects.CreateNewGameObject("NewBrick");

                // Dividing by 32, truncating and multiplying snaps to the cell's corner: a cursor
                // at X 100 gives 100/32 = 3.125, then 3, then 96.
                int gridX = (int)(m_gameobjEditorNub.GetPostion().X / 32) * 32;
                int gridY = (int)(m_gameobjEditorNub.GetPostion().Y / 32) * 32;

                gameobjNewBrick.SetPosition(gridX, gridY);

                gameobjNewBrick.LoadContent(Content, "Swamp_SmallBlock_01");
                gameobjNewBrick.SetBoundingBoxUsingOffsets(0, 0, 0, 0);
                gameobjNewBrick.SetDestructionBounds(-9999, -9999, 9999, 1000);

                gameobjNewBrick.SetMaxHP(3);
            }
            // Moved outside the pause check, so the cursor keeps moving while the game is paused.
            m_gameobjEditorNub.UpdateMovement();

            // Everything below, including pad state updates, runs only while unpaused.
            if (!m_bGamePaused)
            {
                //Update Objects
                m_gameobjPaddle.UpdateObject(gameTime);
                m_gameobjPaddle_P2.UpdateObject(gameTime);
                m_gameobjBall.UpdateObject(gameTime);

                //Update Object Arrays
                m_BrickGameObjects.UpdateObjects(gameTime);
                m_LootGameObjects.UpdateObjects(gameTime);
                m_ParticleGameObjects.UpdateObjects(gameTime);

                //Collision Checks
                Rectangle rectBall = m_gameobjBall.CalcAdjustedBoundingBox();
                // Bounding boxes are read after the updates so collisions use this frame's
                // positions.
                Rectangle rectPaddleP1 = m_gameobjPaddle.CalcAdjustedBoundingBox();
                Rectangle rectPaddleP2 = m_gameobjPaddle_P2.CalcAdjustedBoundingBox();

                if (rectBall.Intersects(rectPaddleP1))
                {
                    // Any contact with the paddle reverses the vertical direction; the sign is not
                    // forced.
                    m_gameobjBall.SetYVelocity(m_gameobjBall.GetYVelocity() * -1);

                    // All operands are integers, so the percentage is truncated before becoming a
                    // float: with Left 1000, Width 110 and ball centre 1020, (20*100)/110 gives
                    // 18, which falls in the 10 to 29 band and nudges X velocity by -1.
                    float xPercent = (rectBall.Center.X - rectPaddleP1.Left) * 100 / rectPaddleP1.Width;

                    // Bands: under 10 gives -2, 10 to 29 gives -1, 30 to 69 leaves X velocity
                    // unchanged, 70 to 89 gives +1 and 90 or more gives +2.
                    if (xPercent < 10)
                    { m_gameobjBall.AdjustXVelocity(-2, false); }
                    else if (xPercent < 30)
                    { m_gameobjBall.AdjustXVelocity(-1, false); }
                    else if (xPercent >= 70)
                    {
                        if (xPercent < 90)
                        { m_gameobjBall.AdjustXVelocity(1, false); }
                        else
                        { m_gameobjBall.AdjustXVelocity(2, false); }
                    }

                    // The paddle that just hit moves to Y 660 and the other to 640, swapping which
                    // paddle sits lower.
                    m_gameobjPaddle.SetPosition(m_gameobjPaddle.GetPostion().X, 660);
                    m_gameobjPaddle_P2.SetPosition(m_gameobjPaddle_P2.GetPostion().X, 640);
                }

                // Mirrors the first paddle's check; if the ball touches both in one frame, both
                // blocks run and the vertical velocity is reversed twice.
                if (rectBall.Intersects(rectPaddleP2))
                {
                    m_gameobjBall.SetYVelocity(m_gameobjBall.GetYVelocity() * -1);

                    float xPercent = (rectBall.Center.X - rectPaddleP2.Left) * 100 / rectPaddleP2.Width;

                    if (xPercent < 10)
                    { m_gameobjBall.AdjustXVelocity(-2, false); }
                    else if (xPercent < 30)
                    { m_gameobjBall.AdjustXVelocity(-1, false); }
                    else if (xPercent >= 70)
                    {
                        if (xPercent < 90)
                        { m_gameobjBall.AdjustXVelocity(1, false); }
                        else
                        { m_gameobjBall.AdjustXVelocity(2, false); }
                    }

                    // The second paddle hit, so it takes Y 660 and the first paddle 640.
                    m_gameobjPaddle.SetPosition(m_gameobjPaddle.GetPostion().X, 640);
                    m_gameobjPaddle_P2.SetPosition(m_gameobjPaddle_P2.GetPostion().X, 660);
                }

                // Returns one brick touching the ball, or null; at most one brick is handled per
                // frame.
                LWGameObject gameobjHitBrick = (LWGameObject)m_BrickGameObjects.HitCheck(m_gameobjBall, false);

                if (gameobjHitBrick != null)
                {
                    // Four particles get X velocities i - 2, that is -2, -1, 0 and 1, so they
                    // spread mostly sideways.
                    for (i = 0; i < 4; i++)
                    {
                        LWGameObject gameobjParticle;
                        gameobjParticle = (LWGameObject)m_ParticleGameObjects.CreateNewGameObject("Particle");

                        if (gameobjParticle != null)
                        {
                            gameobjParticle.SetSpritePack(m_TestSpritePack);
                            gameobjParticle.LoadContent(Content, m_TestSpritePack.GetSpriteSheetFilename());

                            // Next(1, 3) returns 1 or 2, so each test passes half the time:
                            // Particle1 1/2, Particle2 1/4, Particle3 1/8 and Particle4 1/8.
                            if (m_Random.Next(1, 3) == 1)
                            { gameobjParticle.SetCurrentAnimation("Particle1"); }
                            else if (m_Random.Next(1, 3) == 1)
                            { gameobjParticle.SetCurrentAnimation("Particle2"); }
                            else if (m_Random.Next(1, 3) == 1)
                            { gameobjParticle.SetCurrentAnimation("Particle3"); }
                            else
                            { gameobjParticle.SetCurrentAnimation("Particle4"); }

                            gameobjParticle.SetPosition(gameobjHitBrick.GetPostion().X, gameobjHitBrick.GetPostion().Y);
                            // Gravity of 0.1 or 0.2 per update, an upward launch of 1 to 4 and a
                            // lifetime of 30 to 149 from the timer below.
                            gameobjParticle.SetYAcceleration(m_Random.Next(1, 3) * 0.1f);
                            gameobjParticle.SetYVelocity(-1 * m_Random.Next(1, 5));
                            gameobjParticle.SetXVelocity((i - 2));
                            gameobjParticle.SetBoundingBoxUsingOffsets(0, 0, 0, 0);
                            gameobjParticle.SetDestructionBounds(-9999, -9999, 9999, 750);
                            gameobjParticle.SetDestructionTimer(m_Random.Next(30, 150));
                        }
                    }

                    #region Update Ball Velocity
                    // The side struck is guessed from the ball box's top-left corner: whichever
                    // brick edge is strictly nearest to that corner wins.
                    Rectangle rectBrickAdjusted = gameobjHitBrick.CalcAdjustedBoundingBox();

                    // Top and bottom are measured against the ball's Y, left and right against its
                    // X.
                    int intDistFromTop = Math.Abs(rectBrickAdjusted.Top - rectBall.Y);
                    int intDistFromBottom = Math.Abs(rectBrickAdjusted.Bottom - rectBall.Y);
                    int intDistFromRight = Math.Abs(rectBrickAdjusted.Right - rectBall.X);
                    int intDistFromLeft = Math.Abs(rectBrickAdjusted.Left - rectBall.X);

                    // Example: brick top 96, bottom 128, left 64, right 96 and ball at (70, 90)
                    // give distances 6, 38, 26 and 6; top and left tie, no strict minimum exists,
                    // and the final else reverses both axes.
                    if (intDistFromTop < intDistFromBottom
                        && intDistFromTop < intDistFromRight
                        && intDistFromTop < intDistFromLeft)
                    {
                        // Hitting the top forces upward motion regardless of the current sign, and
                        // the ball is moved one pixel above the brick so the next frame does not
                        // hit it again from inside.
                        m_gameobjBall.SetYVelocity(Math.Abs(m_gameobjBall.GetYVelocity()) * -1);
                        m_gameobjBall.SetPosition(m_gameobjBall.GetPostion().X, rectBrickAdjusted.Top - 1);
                    }
                    else if (intDistFromBottom < intDistFromTop
                            && intDistFromBottom < intDistFromRight
                        && intDistFromBottom < intDistFromLeft)
                    {
                        // Bottom hit: velocity forced downward and the ball placed one pixel
                        // below.
                        m_gameobjBall.SetYVelocity(Math.Abs(m_gameobjBall.GetYVelocity()));
                        m_gameobjBall.SetPosition(m_gameobjBall.GetPostion().X, rectBrickAdjusted.Bottom + 1);
                    }
                    else if (intDistFromRight < intDistFromTop
                            && intDistFromRight < intDistFromBottom
                            && intDistFromRight < intDistFromLeft)
                    {
                        // Right-side hit: forced rightward and placed one pixel past the right
                        // edge.
                        m_gameobjBall.SetXVelocity(Math.Abs(m_gameobjBall.GetXVelocity()));
                        m_gameobjBall.SetPosition(rectBrickAdjusted.Right + 1, m_gameobjBall.GetPostion().Y);
                    }
                    else if (intDistFromLeft < intDistFromTop
                            && intDistFromLeft < intDistFromBottom
                            && intDistFromLeft < intDistFromRight)
                    {
                        // Left-side hit: forced leftward and placed one pixel before the left
                        // edge.
                        m_gameobjBall.SetXVelocity(Math.Abs(m_gameobjBall.GetXVelocity()) * -1);
                        m_gameobjBall.SetPosition(rectBrickAdjusted.Left - 1, m_gameobjBall.GetPostion().Y);
                    }
                    else
                    {
                        // Reached on any tie for the nearest edge; both components flip sign and
                        // the position is left as is.
                        m_gameobjBall.SetYVelocity(m_gameobjBall.GetYVelocity() * -1);
                        m_gameobjBall.SetXVelocity(m_gameobjBall.GetXVelocity() * -1);
                    }
                    #endregion
                    // Every hit removes one point, and the returned value is the brick's new HP.
                    int intNewHP = gameobjHitBrick.AdjustCurHP(-1, 0, 0);
                    // Only an exact zero breaks the brick, so the collapse and loot roll happen
                    // once, on the hit that brings HP to zero.
                    if (intNewHP == 0)
                    {
                        // The broken brick is thrown up at -2 and falls under a gravity of 0.2 or
                        // 0.4 until its destruction bounds take effect.
                        gameobjHitBrick.SetYAcceleration(m_Random.Next(1, 3) * 0.2f);
                        gameobjHitBrick.SetYVelocity(-2);
                        // A zero-size box keeps the falling brick from being hit again while it
                        // drops.
                        gameobjHitBrick.SetBoundingBox(0, 0, 0, 0);
                        gameobjHitBrick.SetIsDestroyed();

                        // Next(1, 10) returns 1 to 9, so loot drops on one broken brick in nine.
                        if (m_Random.Next(1, 10) == 1)
                        {
                            for (i = 0; i < 10; i++)
                            {
                                LWGameObject gameobjLoot;
                                gameobjLoot = (LWGameObject)m_LootGameObjects.CreateNewGameObject("LOOT");

                                if (gameobjLoot != null)
                                {
                                    gameobjLoot.SetSpritePack(m_CoinSpritePack);
                                    gameobjLoot.LoadContent(Content, m_CoinSpritePack.GetSpriteSheetFilename());

                                    gameobjLoot.SetPosition(gameobjHitBrick.GetPostion().X, gameobjHitBrick.GetPostion().Y);
                                    gameobjLoot.SetYAcceleration(m_Random.Next(1, 3) * 0.1f);
                                    gameobjLoot.SetYVelocity(-1 * m_Random.Next(1, 5));
                                    // Ten coins get X velocities from -5 to 4, fanning out from
                                    // the brick's position.
                                    gameobjLoot.SetXVelocity((i - 5));
                                    gameobjLoot.SetBoundingBoxUsingOffsets(0, 0, 0, 0);
                                    gameobjLoot.SetDestructionBounds(-9999, -9999, 9999, 750);
                                }
                            }
                        }
                    }

                }

                //Loot Collision Checks
                LWGameObject gameObjCoin = (LWGameObject)m_LootGameObjects.HitCheck(m_gameobjPaddle, true);

                // Only the first paddle's pickup spawns particles; the second paddle's pickup
                // below only moves the coin and scores.
                if (gameObjCoin != null)
                {
                    // Same spread as brick particles, but lifetimes of only 10 to 14 updates.
                    for (i = 0; i < 4; i++)
                    {
                        LWGameObject gameobjParticle;
                        gameobjParticle = (LWGameObject)m_ParticleGameObjects.CreateNewGameObject("Particle");

                        if (gameobjParticle != null)
                        {
                            gameobjParticle.SetSpritePack(m_CoinSpritePack);
                            gameobjParticle.LoadContent(Content, m_CoinSpritePack.GetSpriteSheetFilename());

                            gameobjParticle.SetPosition(gameObjCoin.GetPostion().X, gameObjCoin.GetPostion().Y);
                            gameobjParticle.SetYAcceleration(m_Random.Next(1, 3) * 0.1f);
                            gameobjParticle.SetYVelocity(-1 * m_Random.Next(1, 5));
                            gameobjParticle.SetXVelocity((i - 2));
                            gameobjParticle.SetBoundingBoxUsingOffsets(0, 0, 0, 0);
                            gameobjParticle.SetDestructionBounds(-9999, -9999, 9999, 750);
                            gameobjParticle.SetDestructionTimer(m_Random.Next(10, 15));
                            gameobjParticle.SetCurrentAnimation("Particle1");
                        }
                    }

                    // The coin is moved to (2000, 2000), outside the paddles' and ball's movement
                    // bounds and below the 750 limit given to SetDestructionBounds, rather than
                    // being removed from the group.
                    gameObjCoin.SetPosition(2000, 2000);


                    intPlayer1Score++;
                }

                // Checked after the first paddle, so a coin touching both paddles in one frame is
                // credited to player one and then moved away.
                gameObjCoin = (LWGameObject)m_LootGameObjects.HitCheck(m_gameobjPaddle_P2, true);

                if (gameObjCoin != null)
                {
                    gameObjCoin.SetPosition(2000, 2000);

                    intPlayer2Score++;
                }

                //Input Updates
                LWInputHandler.UpdateGamePadStates(gameTime);
            }
        }

        /// <summary>
        /// Draw calls go cursor, paddles, bricks, coins, ball and finally particles; the pause flag
        /// is not checked, so the scene still draws while paused.
        /// </summary>
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            m_gameobjEditorNub.Draw(spriteBatch);
            m_gameobjPaddle.Draw(spriteBatch);
            m_gameobjPaddle_P2.Draw(spriteBatch);

            m_BrickGameObjects.Draw(spriteBatch);
            m_LootGameObjects.Draw(spriteBatch);
            m_gameobjBall.Draw(spriteBatch);

            m_ParticleGameObjects.Draw(spriteBatch);
        }
    }
}
