/*
 * Defines the base scene object that moves, collides, animates, draws and owns other objects, with
 * its starting state filled from an object template. A per-frame UpdateObject call runs
 * UpdateMovement (velocity, friction, target sliding, fades, destruction checks and the world
 * bounding box), then animation, countdowns, child updates, AI and spawning. Draw later renders
 * trails, children, a tint layer, the main sprite and text from that state. Positions are stored
 * relative to an optional parent and attachment parent, and GetPostion resolves the world position
 * recursively on every call. Destruction cascades down the child and attached lists, and template
 * rules looked up by event name apply modifiers to this object or to the other object involved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using System.Globalization;
using Microsoft.Xna.Framework.Media;
using DraroNix.AI;
using System.Security.Permissions;

namespace DraroNix {
    /// <summary>
    /// An object can hang off two kinds of owner at once: an object parent, whose world position is
    /// added to this one, and an attachment parent, which can also mirror the offset when it is
    /// flipped. Both owners keep this object in a list and cascade destruction to it.
    /// </summary>
    public class LWBasicObject {
        #region =====( members )=====
        protected LWDefs.OBJECT_TYPES m_objectType;
        protected String m_strInternalName;
        protected String m_strDisplayName;
        protected LWObjectTemplate m_objectTemplate;
        protected bool m_bWasPlacedByEditor;
        protected bool m_bWasHandPlaced;
        protected int m_intPlayerOwnership;
        protected bool m_bIsDestroyed;

        protected Vector3 m_v3BasePosition; //position without parent/attachment parent offsets
        /// <summary>
        /// Only the first SetPosition call copies its coordinates into the spawn position; Clear
        /// resets this flag so the next placement counts as the spawn again.
        /// </summary>
        protected bool m_bHasSpawnPositionBeenSet;
        protected Vector3 m_v3Position; //position with parent/attachment parent offsets
        /// <summary>
        /// Holds a copy of the base position taken at the start of every UpdateMovement, so
        /// UpdateMovementTowardsTargetPosition can tell whether this step crossed over the target.
        /// </summary>
        protected Vector3 m_v3LastPosition;
        protected Vector3 m_v3SpawnPosition;
        /// <summary>
        /// When true, SetIsDestroyed(true) moves the object back to its spawn point instead of
        /// marking it destroyed, as for a respawning item.
        /// </summary>
        protected bool m_bOnDestroyReturnToSpawnPos;

        protected Vector3 m_v3Velocity;
        /// <summary>
        /// Per-axis speed caps, applied symmetrically, so a cap of 4 keeps velocity between -4 and
        /// 4; Clear sets 9999 on each axis.
        /// </summary>
        protected Vector3 m_v3VelocityMax;
        protected Vector3 m_v3Acceleration;
        /// <summary>
        /// Friction values are magnitudes: UpdateMovement subtracts them in whichever direction
        /// brings the velocity toward zero and stops at zero rather than reversing.
        /// </summary>
        protected Vector3 m_v3Friction;

        /// <summary>
        /// Origin in unscaled texture pixels; it is passed straight to SpriteBatch and multiplied
        /// by m_fScale wherever it offsets world-space values such as the bounding box.
        /// </summary>
        protected Vector2 m_v2Origin;
        protected float m_fScale;
        protected Boolean m_bFlipHorizontal;
        protected Boolean m_bFlipVertical;
        protected Boolean m_bShouldAutoFlipBasedOnSpeed;
        /// <summary>
        /// Direction index handed to the sprite manager to choose the frame rectangle; the base
        /// RecalcDirection resets it to DEFAULT on every movement step.
        /// </summary>
        protected int m_intDirection;
        protected LWDirectionCalculator m_directionCalculator;
        /// <summary>
        /// Vector3.Zero means no target, so a target at the exact origin cannot be expressed; an
        /// axis set to LWDefs.INVALID_DATA is left free while the other axes slide.
        /// </summary>
        protected Vector3 m_v3TargetPosition;
        /// <summary>
        /// Acceleration magnitude applied toward the target on each axis that has not been reached
        /// yet.
        /// </summary>
        protected float m_fAccelerationTowardsTarget;
        /// <summary>
        /// Rotation used by Draw only while the X velocity sits exactly on plus or minus the X cap;
        /// zero turns tilting off.
        /// </summary>
        protected float m_fTiltAtFullXVelocity;
        /// <summary>
        /// Added to the scale once per UpdateMovement, so 0.05 grows a scale-1 object to 1.5 after
        /// ten updates unless m_fMaxScale caps it.
        /// </summary>
        protected float m_fScaleVelocity;
        /// <summary>
        /// Upper limit enforced by SetScale; LWDefs.INVALID_DATA means no limit.
        /// </summary>
        protected float m_fMaxScale;
        /// <summary>
        /// Opacity on a 0 to 255 scale; Draw multiplies the draw colour by m_fAlpha / 255, so 127.5
        /// draws at half strength.
        /// </summary>
        protected float m_fAlpha;
        protected float m_fAlphaVelocity;
        /// <summary>
        /// When set to something other than LWDefs.INVALID_DATA, the fade in UpdateMovement
        /// destroys the object once alpha drops to this value or lower.
        /// </summary>
        protected float m_fDestroySelfWhenAlphaIsBelow;

        /// <summary>
        /// Optional per-object world rectangle; an empty rectangle disables the check in
        /// CheckDestructionBounds.
        /// </summary>
        protected Rectangle m_rectDestructionBounds;
        /// <summary>
        /// Counts down once per UpdateObject while positive and destroys the object when it reaches
        /// zero; zero means no timer.
        /// </summary>
        protected int m_intDestructionTimer;

        /// <summary>
        /// Collision box in scaled pixels relative to the image's top-left corner, not to the
        /// origin; an empty box makes CalcAdjustedBoundingBox fall back to the full image size.
        /// </summary>
        protected Rectangle m_rectBoundingBox;
        /// <summary>
        /// The collision box moved into world space, refreshed at the end of every UpdateMovement;
        /// Intersects reads this cached value.
        /// </summary>
        protected Rectangle m_rectAdjustedBoundingBox;

        /// <summary>
        /// The world position of this object is added to the base position in GetPostion; the
        /// parent also lists this object in its m_aChildObjects.
        /// </summary>
        protected LWBasicObject m_objectParent;
        /// <summary>
        /// Set by AddAttachedObject on the owner; while set, GetPostion builds on the owner's
        /// position and CheckDestructionBounds is skipped.
        /// </summary>
        protected LWBasicObject m_objectAttachmentParent;
        protected LWGameScene m_sceneParent;
        /// <summary>
        /// Particles spawned by animation and objects from spawn defs go to this tilemap when set.
        /// </summary>
        protected LWTilemap m_tilemapParent;

        protected string m_strTextureName;
        /// <summary>
        /// Whichever texture is loaded last, from a template texture or a sprite pack's sheet; when
        /// it is null Draw renders only text and children.
        /// </summary>
        protected Texture2D m_tex2dSpriteTexture;
        protected LWSpriteManager m_spriteManager;
        /// <summary>
        /// Stores the default idle animation name; this class sets it in Clear and exposes it
        /// publicly.
        /// </summary>
        public string m_strDefaultIdle;
        protected Vector2 m_v2DrawPosition;
        /// <summary>
        /// When not empty, every sprite draw stretches into this screen rectangle instead of
        /// drawing at CalcDrawPosition with m_fScale.
        /// </summary>
        protected Rectangle m_rectDrawDestOverride;
        /// <summary>
        /// Source rectangle used when there is no sprite manager; Draw fills it with the whole
        /// texture the first time it is empty.
        /// </summary>
        protected Rectangle m_rectDrawSourceOverride;
        /// <summary>
        /// Ten past base positions with their matching source rectangles; slot 0 is the newest, and
        /// UpdateGFXTrails shifts the others one slot older each update.
        /// </summary>
        protected Vector2[] m_av2GFXTrails;
        protected Rectangle[] m_arectGFXTrailsDrawSource;
        protected bool m_bShowTrails;
        /// <summary>
        /// Color.Transparent means no tint layer; any other colour draws the animation's tint frame
        /// in that colour under the main sprite.
        /// </summary>
        protected Color m_tintColor;
        protected int m_intTransparency;
        protected bool m_bIgnoreGlobalTintOverride;

        protected bool m_bIsHidden;

        //child/attachment
        protected List<LWBasicObject> m_aChildObjects;
        /// <summary>
        /// Objects attached to this one by AddAttachedObject; they are destroyed and bounced with
        /// this object but are not updated or drawn through this list.
        /// </summary>
        protected List<LWBasicObject> m_aAttachedObjects;
        /// <summary>
        /// Gates whether GetPostion builds on the attachment parent's position; Clear sets it to
        /// true.
        /// </summary>
        protected bool m_bPositionBasedOnAttachmentParent;
        /// <summary>
        /// Updates left before the attachment countdown rule fires; LWDefs.INVALID_DATA means no
        /// countdown is running.
        /// </summary>
        protected int m_intAttachmentCountdown;

        /// <summary>
        /// Created only when the template carries an "[AI]" entry; UpdateAI does nothing while it
        /// is null.
        /// </summary>
        protected LWAIBrain m_AIBrain;
        /// <summary>
        /// Spawn definitions polled on each unpaused UpdateObject; each can create objects at this
        /// object's position.
        /// </summary>
        protected List<LWSpawnDef> m_aSpawnDefs;

        //text
        protected string m_strText;
        /// <summary>
        /// Offset of the text from the object's world position, not from its drawn top-left.
        /// </summary>
        protected Vector2 m_v2TextPosition;
        protected bool m_bTextHasShadow;
        protected bool m_bTextHasOutline;
        protected Color m_colorText;
        /// <summary>
        /// Also used for the outline ring in DrawText, not only for the drop shadow.
        /// </summary>
        protected Color m_colorTextShadow;

        //post-load data
        protected string m_postLoadData_strAttachmentParent;

        //jumping
        public int m_intDoubleJumpsMax;
        public int m_intDoubleJumps;
        #endregion

        #region =====( basic functionality )=====
        /// <summary>
        /// Subclasses override this to report their own type; the base version does not read
        /// m_objectType.
        /// </summary>
        public virtual LWDefs.OBJECT_TYPES GetObjectType() { return LWDefs.OBJECT_TYPES.BASIC_OBJ; }
        public String InternalName { get { return m_strInternalName; }
                                     set { m_strInternalName = value; } }
        public LWObjectTemplate ObjectTemplate { get { return m_objectTemplate; }
                                                 set { m_objectTemplate = value; } }
        public bool WasPlacedByEditor { get { return m_bWasPlacedByEditor; }
                                        set { m_bWasPlacedByEditor = value; } }
        public bool WasHandPlaced { get { return m_bWasHandPlaced; }
                                    set { m_bWasHandPlaced = value; } }
        public int PlayerOwnership { get { return m_intPlayerOwnership; }
                                   set { m_intPlayerOwnership = value; } }
        public Vector3 BasePosition { get { return m_v3BasePosition; }
                                      set { m_v3BasePosition = value; } }
        public Vector3 LastPosition { get { return m_v3LastPosition; }
                                      set { m_v3LastPosition = value; } }
        public Vector3 SpawnPosition { get { return m_v3SpawnPosition; }
                                       set { m_v3SpawnPosition = value; } }
        /// <summary>
        /// Consulted only by SetIsDestroyed(bool); the parameterless overload ignores it.
        /// </summary>
        public bool OnDestroyReturnToSpawnPos { get { return m_bOnDestroyReturnToSpawnPos; } 
                                                set { m_bOnDestroyReturnToSpawnPos = value; } }
        public float FrictionX { get { return m_v3Friction.X; }
                                 set { m_v3Friction.X = value; } }
        public float FrictionY { get { return m_v3Friction.Y; }
                                 set { m_v3Friction.Y = value; } }
        public bool FlipHorizontal { get { return m_bFlipHorizontal; }
                                     set 
                                     { 
                                         // Leaving early when nothing changes keeps the child
                                         // target positions below from being reset on every
                                         // repeated assignment.
                                         if(m_bFlipHorizontal == value) { return; }
                                         m_bFlipHorizontal = value; 

                                         //also apply this flip to all attached/child objects
                                         for (int i = 0; i < m_aChildObjects.Count(); i++) 
                                         {                           
                                             // Assigning through the property makes the flip
                                             // recurse down the whole child tree, grandchildren
                                             // included.
                                             m_aChildObjects[i].FlipHorizontal = value;
                                             if (!m_bFlipHorizontal) 
                                             { 
                                                 // Child base positions are relative to this object,
                                                 // so the target moves the child to the side it now
                                                 // faces: +10 when facing normally, -10 when
                                                 // mirrored.
                                                 m_aChildObjects[i].SetTargetPosX(10); 
                                             } 
                                             else 
                                             { 
                                                 m_aChildObjects[i].SetTargetPosX(-10); 
                                             }
                                             // Each flip also aims the child 15 units up, and
                                             // because UpdateMovement slides toward the target the
                                             // child glides there instead of jumping.
                                             m_aChildObjects[i].SetTargetPosY(-15);
                                         }
                                     } }
        /// <summary>
        /// Unlike FlipHorizontal, this does not pass the flip on to children.
        /// </summary>
        public bool FlipVertical { get { return m_bFlipVertical; }
                                   set { m_bFlipVertical = value; } }
        public bool ShouldAutoFlipBasedOnSpeed { get { return m_bShouldAutoFlipBasedOnSpeed; }
                                                 set { m_bShouldAutoFlipBasedOnSpeed = value; } }
        public int Direction { get { return m_intDirection; }
                               set { m_intDirection = value; } }
        public LWDirectionCalculator DirectionCalculator { get { return m_directionCalculator; }
                                                            set { m_directionCalculator = value; } }
        public Vector3 TargetPosition { get { return m_v3TargetPosition; }
                                        set { m_v3TargetPosition = value; } }
        public float AccelerationTowardsTarget { get { return m_fAccelerationTowardsTarget; } set { m_fAccelerationTowardsTarget = value; } }
        public float ScaleVelocity { get { return m_fScaleVelocity; }
                                        set { m_fScaleVelocity = value; } }
        public float MaxScale { get { return m_fMaxScale; }
                                        set { m_fMaxScale = value; } }
        public float Alpha { get { return m_fAlpha; }
                             set { m_fAlpha = value; } }
        public float AlphaVelocity { get { return m_fAlphaVelocity; }
                                     set { m_fAlphaVelocity = value; } }
        /// <summary>
        /// Stored on the same 0 to 255 scale as Alpha.
        /// </summary>
        public float DestroySelfWhenAlphaIsBelow { get { return m_fDestroySelfWhenAlphaIsBelow; } 
                                             set { m_fDestroySelfWhenAlphaIsBelow = value; } }
        public LWGameScene SceneParent { get { return m_sceneParent;  }
                                        set { m_sceneParent = value; } }
        public String TextureName { get { return m_strTextureName; } set { m_strTextureName = value; } }
        /// <summary>
        /// Read-only; SetSpritePack creates the manager and ClearSpritePack drops it.
        /// </summary>
        public LWSpriteManager SpriteManager { get { return m_spriteManager; } }
        /// <summary>
        /// Compared with Rectangle.Empty throughout Draw, so an empty rectangle means no override.
        /// </summary>
        public Rectangle DrawDestinationRectangleOverride { get { return m_rectDrawDestOverride; } 
                                                            set { m_rectDrawDestOverride = value; } }
        public Rectangle DrawSourceRectangleOverride { get { return m_rectDrawSourceOverride; } 
                                                            set { m_rectDrawSourceOverride = value; } }
        public int Transparency { get { return m_intTransparency; }
                                        set { m_intTransparency = value; } }
        public bool IgnoreGlobalTintOverride { get { return m_bIgnoreGlobalTintOverride; } 
                                            set { m_bIgnoreGlobalTintOverride = value; } }

        //attachment
        public int AttachmentCountdown { get { return m_intAttachmentCountdown; }
                                         set { m_intAttachmentCountdown = value; } }

        //ai
        public LWAIBrain AIBrain { get { return m_AIBrain; } }

        //text
        public string Text { get { return m_strText; } set { m_strText = value; } }
        public Vector2 TextPosition { get { return m_v2TextPosition; } set { m_v2TextPosition = value; } }
        public bool TextHasShadow { get { return m_bTextHasShadow; } set { m_bTextHasShadow = value; } }
        public bool TextHasOutline { get { return m_bTextHasOutline; } set { m_bTextHasOutline = value; } }
        public Color TextColor { get { return m_colorText; } set { m_colorText = value; } }
        public Color TextShadowColor { get { return m_colorTextShadow; } set { m_colorTextShadow = value; } }

        //post-load data
        public string PostLoadData_AttachmentParent { get { return m_postLoadData_strAttachmentParent; } 
                                                       // Holds the name of an attachment parent read at
                                                       // load time, kept as text until the scene can
                                                       // resolve it to an object.
                                                       set { m_postLoadData_strAttachmentParent = value; } }
        #endregion

        #region =====( initialization )=====
        /// <summary>
        /// Leaves the template null, so the object starts with the defaults from Clear and no
        /// sprite, texture or AI.
        /// </summary>
        public LWBasicObject(LWGameScene parentGameSceneIn, String strInternalNameIn) {
            m_sceneParent = parentGameSceneIn;
            m_strInternalName = strInternalNameIn;
            // Clear is virtual, so a subclass override runs here before the subclass constructor
            // body has executed.
            Clear();
        }
        /// <summary>
        /// Clear runs first because it nulls m_objectTemplate; assigning the template before it
        /// would lose the template.
        /// </summary>
        public LWBasicObject(LWGameScene parentGameSceneIn, String strInternalNameIn, LWObjectTemplate templateIn) {
            m_sceneParent = parentGameSceneIn;
            m_strInternalName = strInternalNameIn;
            Clear();

            m_objectTemplate = templateIn;
            SetDataFromTemplate();
            // Set last so it replaces whatever a Clear override may have written.
            m_objectType = LWDefs.OBJECT_TYPES.BASIC_OBJ;
        }
        /// <summary>
        /// Subclasses override this to reset their own state and call ClearBasicObjectData for the
        /// shared fields.
        /// </summary>
        public virtual void Clear()
        {
            ClearBasicObjectData();
        }
        /// <summary>
        /// The scene reference and internal name are kept, and so is the sprite texture; everything
        /// else goes back to defaults so an object can be reused.
        /// </summary>
        protected void ClearBasicObjectData()
        {
            m_strDisplayName = "";
            m_objectTemplate = null;
            m_bIsDestroyed = false;
            m_bWasPlacedByEditor = false;
            m_bWasHandPlaced = false;
            m_intPlayerOwnership = LWDefs.INVALID_DATA;
            m_v3BasePosition = new Vector3(0, 0, 0);
            m_v3Position = new Vector3(0, 0, 0);
            m_v3LastPosition = new Vector3(0, 0, 0);
            m_v3SpawnPosition = Vector3.Zero;
            m_bHasSpawnPositionBeenSet = false;
            m_bOnDestroyReturnToSpawnPos = false;
            m_v3Velocity = new Vector3(0, 0, 0);
            // 9999 acts as an effective no-limit cap until a template or caller sets a real one.
            m_v3VelocityMax = new Vector3(9999, 9999, 9999);
            m_v3Acceleration = new Vector3(0, 0, 0);
            m_v3Friction = new Vector3(0, 0, 0);
            m_v2DrawPosition = new Vector2(0, 0);
            m_v2Origin = new Vector2(0, 0);
            m_fScale = 1.0f; //1:1 scale ratio
            m_bFlipHorizontal = false;
            m_bFlipVertical = false;
            // Auto flipping is on by default, but it only takes effect for directions that
            // RecalcDirection produces.
            m_bShouldAutoFlipBasedOnSpeed = true;
            m_v3TargetPosition = Vector3.Zero;
            m_fAccelerationTowardsTarget = 0.3f;
            m_fTiltAtFullXVelocity = 0;
            m_fScaleVelocity = 0;
            m_fMaxScale = LWDefs.INVALID_DATA;
            // 255 is full opacity on this class's alpha scale.
            m_fAlpha = 255.0f;
            m_fAlphaVelocity = 0.0f;
            m_fDestroySelfWhenAlphaIsBelow = LWDefs.INVALID_DATA;
            m_intDirection = (int)LWDefs.DIRECTIONS.DEFAULT;
            m_directionCalculator = null;
            m_rectDestructionBounds = new Rectangle();
            m_intDestructionTimer = 0;
            m_rectBoundingBox = new Rectangle();
            m_rectAdjustedBoundingBox = new Rectangle();
            m_objectParent = null;
            m_objectAttachmentParent = null;
            // Ten trail slots; UpdateGFXTrails and Draw both walk the whole array, so its length
            // sets the trail length.
            m_av2GFXTrails = new Vector2[10];
            m_arectGFXTrailsDrawSource = new Rectangle[10];
            m_bShowTrails = false;
            m_spriteManager = null;
            m_strDefaultIdle = "Idle";
            // Transparent is the sentinel for no tint layer in Draw.
            m_tintColor = Color.Transparent;
            m_intTransparency = LWDefs.INVALID_DATA;
            m_bIgnoreGlobalTintOverride = false;
            m_bIsHidden = false;
            m_rectDrawDestOverride = Rectangle.Empty;
            m_rectDrawSourceOverride = Rectangle.Empty;
            // Existing lists are emptied rather than replaced, so any other code holding a
            // reference to them sees the cleared contents.
            if(m_aChildObjects != null) { m_aChildObjects.Clear(); }
            else { m_aChildObjects = new List<LWBasicObject>(); }
            if(m_aAttachedObjects != null) { m_aAttachedObjects.Clear(); }
            else { m_aAttachedObjects = new List<LWBasicObject>(); }
            m_intAttachmentCountdown = LWDefs.INVALID_DATA;
            m_bPositionBasedOnAttachmentParent = true;
            m_tilemapParent = null;
            // Unlike the child lists, spawn definitions always get a fresh list.
            m_aSpawnDefs = new List<LWSpawnDef>();
            m_AIBrain = null;
            m_strText = "";
            m_v2TextPosition = Vector2.Zero;
            m_bTextHasShadow = false;
            m_bTextHasOutline = false;
            m_colorText = Color.White;
            m_colorTextShadow = Color.Black;
            m_postLoadData_strAttachmentParent = "";
            m_intDoubleJumpsMax = 1;
            m_intDoubleJumps = 0;
        }
        public void SetParentGameScene(LWGameScene gamesceneParentIn) {
            m_sceneParent = gamesceneParentIn;
        }
        /// <summary>
        /// Order matters here: the sprite pack must exist before the starting animation is chosen,
        /// the velocity caps before the starting velocities so those are clamped to the template's
        /// caps, and scale and texture before the bounding box offsets, which are measured from the
        /// current scaled frame.
        /// </summary>
        public virtual void SetDataFromTemplate() {
            if(m_objectTemplate == null) { return; }

            //set initial data
            SetSpritePack(LWSpritePackLibrary.FindGameObjSpritePackByName(m_objectTemplate.SpritePack));
            // SetCurrentAnimation does nothing when the sprite pack name found no pack, so such an
            // object has no animation.
            SetCurrentAnimation(m_objectTemplate.StartingAnimation);
            SetXVelocityMax(m_objectTemplate.MaxXVelocity);
            SetYVelocityMax(m_objectTemplate.MaxYVelocity);
            // Each starting velocity goes through SetXVelocity or SetYVelocity and is clamped to
            // the caps set on the lines above.
            SetXVelocity(m_objectTemplate.CalcStartingXVelocity());
            SetYVelocity(m_objectTemplate.CalcStartingYVelocity());
            FrictionX = m_objectTemplate.FrictionX;
            FrictionY = m_objectTemplate.FrictionY;
            // Optional general-data entries are applied only when present; a present but
            // non-numeric value makes Convert.ToInt32 or float.Parse throw.
            if (m_objectTemplate.DoesGeneralDataExist("[DestructionTimer]")) { SetDestructionTimer(Convert.ToInt32(m_objectTemplate.GetGeneralData("[DestructionTimer]")));  }
            // Floats are parsed with the invariant culture so a value such as "0.25" reads the
            // same regardless of the machine's locale.
            if (m_objectTemplate.DoesGeneralDataExist("[AccelerationX]")) { SetXAcceleration(float.Parse(m_objectTemplate.GetGeneralData("[AccelerationX]"), CultureInfo.InvariantCulture)); }
            if (m_objectTemplate.DoesGeneralDataExist("[AccelerationY]")) { SetYAcceleration(float.Parse(m_objectTemplate.GetGeneralData("[AccelerationY]"), CultureInfo.InvariantCulture)); }
            // The scale is set before m_fMaxScale can come from anywhere, so no cap applies to the
            // template scale here.
            SetScale(m_objectTemplate.DefaultScale);
            if (m_objectTemplate.DoesGeneralDataExist("[ScaleVelocity]")) { ScaleVelocity = float.Parse(m_objectTemplate.GetGeneralData("[ScaleVelocity]"), CultureInfo.InvariantCulture); }
            if (m_objectTemplate.DoesGeneralDataExist("[AlphaVelocity]")) { AlphaVelocity = float.Parse(m_objectTemplate.GetGeneralData("[AlphaVelocity]"), CultureInfo.InvariantCulture); }
            if (m_objectTemplate.DoesGeneralDataExist("[DestroySelfWhenAlphaIsBelow]")) { DestroySelfWhenAlphaIsBelow = float.Parse(m_objectTemplate.GetGeneralData("[DestroySelfWhenAlphaIsBelow]"), CultureInfo.InvariantCulture); }
            // Only the presence of this key matters; its value is not read.
            if (m_objectTemplate.DoesGeneralDataExist("[IgnoreGlobalTintOverride]")) { m_bIgnoreGlobalTintOverride = true; }

            SetOrigin(m_objectTemplate.OriginX, m_objectTemplate.OriginY);
            SetShowTrails(m_objectTemplate.ShowTrails);
            if (m_objectTemplate.DoesGeneralDataExist("[TiltAtFullXVelocity]")) { m_fTiltAtFullXVelocity = float.Parse(m_objectTemplate.GetGeneralData("[TiltAtFullXVelocity]"), CultureInfo.InvariantCulture); }
            // A plain texture is loaded only when no sprite pack was set, so a sprite pack always
            // takes precedence over the template texture.
            if (m_spriteManager == null) {
                String strTextureName = m_objectTemplate.Texture;
                if(strTextureName != "") {
                    LoadContent(LWFileManager.ContentManager, strTextureName);
                    // The template can pick a sub-rectangle of the texture, which becomes the
                    // source rectangle for drawing and for CalcWidth and CalcHeight.
                    m_rectDrawSourceOverride = m_objectTemplate.GetTextureRectangle();
                }
            }
            // An all-zero set of offsets leaves the box empty, so collision uses the full image
            // size computed in CalcAdjustedBoundingBox.
            if(m_objectTemplate.BoundingBoxOffsets_Top != 0
               || m_objectTemplate.BoundingBoxOffsets_Bottom != 0
               || m_objectTemplate.BoundingBoxOffsets_Left != 0
               || m_objectTemplate.BoundingBoxOffsets_Right != 0) {
                   this.SetBoundingBoxUsingOffsets(m_objectTemplate.BoundingBoxOffsets_Top,
                                                   m_objectTemplate.BoundingBoxOffsets_Bottom,
                                                   m_objectTemplate.BoundingBoxOffsets_Left,
                                                   m_objectTemplate.BoundingBoxOffsets_Right);
            }

            // The brain is built around this object and gets its ruleset by the name stored under
            // "[AI]".
            if (m_objectTemplate.DoesGeneralDataExist("[AI]")) {
                m_AIBrain = new LWAIBrain(this);
                m_AIBrain.AIRuleSet = LWAIRulesetLibrary.FindRuleset(m_objectTemplate.GetGeneralData("[AI]"));

                // Objects with at least one motivation get a thought balloon child drawn above
                // them, plus an icon for the first motivation.
                if(m_AIBrain.GetAIMotivationCount() > 0) {
                    // The balloon template is looked up by a fixed name, and the false argument is
                    // passed through to the scene's creation routine.
                    LWBasicObject thoughtBalloon = m_sceneParent.CreateObjectFromTemplate(
                                                LWObjectTemplateLibrary.FindTemplate("HCO_ThoughtBalloon_1"), false);
                    m_aChildObjects.Add(thoughtBalloon);
                    // Child positions are relative to this object, so -25 places the balloon 25
                    // units above it and -57 puts the icon higher inside it.
                    thoughtBalloon.SetYPos(-25);
                    thoughtBalloon.SetParentObject(this);

                    // Only motivation index 0 chooses the icon; the icon template name comes from
                    // that motivation's "[IconObject]" data.
                    LWAIMotivation firstMotivation = m_AIBrain.GetAIMotivationFromIndex(0);
                    string strIconObjTemplate = firstMotivation.DataPool.GetDataAsString("[IconObject]");
                    LWBasicObject thoughtBalloonIcon = m_sceneParent.CreateObjectFromTemplate(
                        LWObjectTemplateLibrary.FindTemplate(strIconObjTemplate), false);
                    // A missing icon template leaves the balloon without an icon instead of adding
                    // a null child.
                    if(thoughtBalloonIcon != null) {
                        m_aChildObjects.Add(thoughtBalloonIcon);
                        thoughtBalloonIcon.SetYPos(-57);
                        thoughtBalloonIcon.SetParentObject(this);
                    }
                }
            }

            //new child object spawning
            int intSubObjectCount = m_objectTemplate.GetSubObjectCount();
            // Each sub-object the template lists becomes a child at its spawn definition's X/Y
            // offset from this object.
            for(int i = 0; i < intSubObjectCount; i++) {
                LWSpawnDef spawnDef = m_objectTemplate.GetSubObjectSpawnDef(i);
                // Null spawn definitions and templates that produce no object are skipped without
                // stopping the loop.
                if (spawnDef != null) {
                    LWBasicObject newObj = m_sceneParent.CreateObjectFromTemplate(
                                                LWObjectTemplateLibrary.FindTemplate(spawnDef.SpawnObjTemplate), false);
                    if (newObj != null) {
                        m_aChildObjects.Add(newObj);
                        newObj.SetXPos(spawnDef.XPosition);
                        newObj.SetYPos(spawnDef.YPosition);
                        newObj.SetParentObject(this);
                    }
                }
            }
        }
        /// <summary>
        /// The template found by name replaces the current one, and SetDataFromTemplate returns
        /// early if the name found nothing; fields already set are not cleared first.
        /// </summary>
        public virtual void SetObjectTemplate(String strTemplateNameIn) {
            this.ObjectTemplate = LWObjectTemplateLibrary.FindTemplate(strTemplateNameIn);
            SetDataFromTemplate();
        }
        public String GetTemplateInternalName() {
            if (m_objectTemplate != null) { return m_objectTemplate.InternalName; }
            return "";
        }
        /// <summary>
        /// Falls back to the default when there is no template or the key is absent; a present but
        /// non-numeric value makes Convert.ToInt32 throw.
        /// </summary>
        public int GetTemplateDataAsInt(String strDataKeyIn, int intDefaultValue) {
            if (m_objectTemplate == null || !m_objectTemplate.DoesGeneralDataExist(strDataKeyIn)) { 
                return intDefaultValue; 
            }
            return Convert.ToInt32(m_objectTemplate.GetGeneralData(strDataKeyIn));
        }
        #endregion

        #region =====( process assigned game object rules )=====
        /// <summary>
        /// Returns null without a template, which ApplyObjectRule treats as no rule.
        /// </summary>
        public LWObjectRule GetObjectRule(String strRuleTypeIn) {
            if (m_objectTemplate == null) { return null; }
            return m_objectTemplate.GetObjectRule(strRuleTypeIn);
        }
        /// <summary>
        /// Rules are looked up on this object's template by event name, so the same event can
        /// behave differently for different templates.
        /// </summary>
        public virtual void ApplyObjectRule(String strRuleTypeIn, LWBasicObject object2In) {
            String strRealRuleType = "";
            LWObjectRule objectRule = null;

            //search firstly for a rule with a specific secondary object
            if(object2In != null) {
                // A rule keyed for the other object's template wins; for example a "Hit" rule
                // meeting a "Wall" template first looks for "Hit_Wall".
                strRealRuleType = strRuleTypeIn + "_" + object2In.GetTemplateInternalName();
                objectRule = this.GetObjectRule(strRealRuleType);
            }

            //fallback on just the rule type being searched
            if (objectRule == null) {
                // With no specific match, or no second object at all, the plain event rule
                // applies, and without one the call does nothing.
                objectRule = this.GetObjectRule(strRuleTypeIn);
                if (objectRule == null) { return; }
            }

            //process the rule's modifiers
            int intModifierCount = objectRule.GetModifierCount();
            // Each modifier goes either to the other object with this object as its source, or to
            // this object with the other as source; null entries are skipped.
            for (int i = 0; i < intModifierCount; i++) {
                LWModifierDef mod = objectRule.GetModifier(i);
                if(mod != null) {
                    // ApplyToHitObject modifiers call ApplyModifier on the second object passed
                    // in.
                    if(mod.ApplyToHitObject) { 
                        object2In.ApplyModifier(mod, this);
                    }
                    else {
                        this.ApplyModifier(mod, object2In);
                    }
                }
            }

            //destroy self if needed (ex: a bullet hits a wall)
            if(objectRule.DestroySelf) { this.SetIsDestroyed(); }
        }
        /// <summary>
        /// Applies the rule as each child sees it, using each child's own template, while the same
        /// second object is passed on.
        /// </summary>
        public virtual void ApplyObjectRuleToChildObjects(String strRuleTypeIn, LWBasicObject object2In) {
            for (int i = 0; i < m_aChildObjects.Count(); i++) {
                m_aChildObjects[i].ApplyObjectRule(strRuleTypeIn, object2In);
            }
        }
        
        /// <summary>
        /// The base object ignores modifiers; subclasses override this to change health, speed and
        /// so on.
        /// </summary>
        public virtual void ApplyModifier(LWModifierDef modIn, LWBasicObject objectIn) {

        }
        #endregion

        #region =====( basic info & pos getters/setters )=====
        /// <summary>
        /// True with return-to-spawn enabled moves the object to its spawn X/Y with Z set to 0 and
        /// leaves it alive; false clears the flag without reviving children or attached objects.
        /// </summary>
        public virtual void SetIsDestroyed(bool bIn) { 
            //special case: this object needs to return to spawn pos when destroyed
            if(bIn && m_bOnDestroyReturnToSpawnPos) {
                // This branch does not destroy children or attached objects either.
                this.SetPosition(m_v3SpawnPosition.X, m_v3SpawnPosition.Y);
                return;
            }

            //normal behavior
            m_bIsDestroyed = bIn;
            // Calling the parameterless overload sets the flag again and cascades the destruction
            // to both lists.
            if(bIn) { 
                //also destroy any child/attached objects who want to be destroyed with this object
                this.SetIsDestroyed();
            }
        }
        /// <summary>
        /// Destroys this object, every child and every attached object recursively, without
        /// checking return-to-spawn; the timer, fade, bounds check and DestroySelf rules in this
        /// class all call this overload.
        /// </summary>
        public virtual void SetIsDestroyed()
        {
            m_bIsDestroyed = true;
            // Children are destroyed without any per-child opt-out in this base class.
            for (int i = 0; i < m_aChildObjects.Count(); i++) 
            { 
                //destroy the child
                m_aChildObjects[i].SetIsDestroyed();
            }
            for (int i = 0; i < m_aAttachedObjects.Count(); i++)
            {
                //destroy the attached item
                m_aAttachedObjects[i].SetIsDestroyed();
            }
        }
        public Boolean IsDestroyed() { return m_bIsDestroyed; }
        /// <summary>
        /// Destroys the object when its base position leaves either its own destruction rectangle
        /// or the scene's global one, and returns the destroyed flag; UpdateMovement calls it and
        /// ignores the result.
        /// </summary>
        protected bool CheckDestructionBounds() {
            //if this object is attached to another object, it has no destruction bounds
            if(m_objectAttachmentParent != null) { return m_bIsDestroyed; }
            // Templates tagged "[IgnoreDestructionBounds]" are exempt, like attached objects.
            if(m_objectTemplate != null && m_objectTemplate.DoesGeneralDataExist(
                                                "[IgnoreDestructionBounds]")) { return m_bIsDestroyed; }

            //has this scene set a destruction rect for this specific object?
            if(!m_rectDestructionBounds.IsEmpty) {
                //is this object outside the destruction bounds?
                if (!m_rectDestructionBounds.Contains((int)m_v3BasePosition.X, (int)m_v3BasePosition.Y)) {
                    // Rectangle.Contains includes the left and top edges but not the right and
                    // bottom, so bounds (0,0)-(800,600) destroy an object at X = 800.
                    SetIsDestroyed();
                }
            }

            //has the scene set a global destruction rect (tilemap bounds, scene bounds, etc)?
            if(m_sceneParent != null) {
                // The test uses the base position truncated to int, which is the world position
                // only for objects without a parent.
                Rectangle rectGlobalDestruction = m_sceneParent.GlobalDestructionRectangle;
                if(!rectGlobalDestruction.IsEmpty) {
                    //is this object outside the destruction bounds?
                    if(!m_sceneParent.GlobalDestructionRectangle.Contains(
                                                        (int)m_v3BasePosition.X, (int)m_v3BasePosition.Y)) {
                        // Objects outside the global rectangle go through the same cascading
                        // destroy as above.
                        SetIsDestroyed();
                    }
                }
            }

            // Already-destroyed objects stay destroyed; this method never clears the flag.
            return m_bIsDestroyed;
        }

        /// <summary>
        /// Rebuilds the world position on every call by starting from the base position and adding
        /// ancestor positions recursively, so deep chains cost one call per ancestor; the result is
        /// also cached in m_v3Position.
        /// </summary>
        public Vector3 GetPostion() {
            // Copying into the field reuses it as scratch space, so any earlier value in
            // m_v3Position is overwritten.
            m_v3Position.X = m_v3BasePosition.X;
            m_v3Position.Y = m_v3BasePosition.Y;
            m_v3Position.Z = m_v3BasePosition.Z;

            // A child's base position is an offset, so a base of (5,0,0) under a parent at
            // (100,40,0) gives a world position of (105,40,0).
            if(m_objectParent != null) {
                m_v3Position += m_objectParent.GetPostion();
            }
            // Objects with m_bPositionBasedOnAttachmentParent false keep only their own or
            // parent-based position.
            if(m_objectAttachmentParent != null && m_bPositionBasedOnAttachmentParent) {
                // When the attachment parent is flipped the X offset is mirrored: an offset of 5
                // under an owner at X 100 gives X 95 instead of 105, and in this branch the
                // owner's Z is not added.
                if(m_objectAttachmentParent.FlipHorizontal) { 
                                                            // The negation covers the whole X computed so far,
                                                            // including any object parent's contribution added
                                                            // above.
                                                            m_v3Position.X *= -1;
                                                            m_v3Position.X += m_objectAttachmentParent.GetXPos();
                                                            m_v3Position.Y += m_objectAttachmentParent.GetYPos();
                }
                else { m_v3Position += m_objectAttachmentParent.GetPostion(); }
            }
            return m_v3Position;
        }
        /// <summary>
        /// Returns the stored base position, without the parent offsets that GetPostion adds.
        /// </summary>
        public Vector3 GetBasePostion() {
            return m_v3BasePosition;
        }
        public float GetXPos() {
            return GetPostion().X;
        }
        /// <summary>
        /// These setters write the base position directly and do not record a spawn position.
        /// </summary>
        public virtual void SetXPos(float fIn) {
            m_v3BasePosition.X = fIn;
        }
        public float GetYPos() {
            return GetPostion().Y;
        }
        public virtual void SetYPos(float fIn) {
            m_v3BasePosition.Y = fIn;
        }
        public float GetZPos() {
            return GetPostion().Z;
        }
        public virtual void SetZPos(float fIn) {
            m_v3BasePosition.Z = fIn;
        }
        /// <summary>
        /// Sets Z to 0, so objects that use Z lose it through this overload.
        /// </summary>
        public virtual void SetPosition(float fXIn, float fYIn) {
            SetPosition(fXIn, fYIn, 0);
        }
        /// <summary>
        /// The first call after construction or Clear also records the spawn point that
        /// return-to-spawn uses.
        /// </summary>
        public virtual void SetPosition(float fXIn, float fYIn, float fZIn) {
            m_v3BasePosition.X = fXIn;
            m_v3BasePosition.Y = fYIn;
            m_v3BasePosition.Z = fZIn;

            // Because AdjustXPos and friends go through here, the first velocity step also records
            // the spawn point on an object that was never placed explicitly.
            if(!m_bHasSpawnPositionBeenSet) {
                m_v3SpawnPosition = m_v3BasePosition;
                m_bHasSpawnPositionBeenSet = true;
            }
        }
        /// <summary>
        /// Offsets the base position and goes through SetPosition, so spawn recording applies here
        /// too.
        /// </summary>
        public void AdjustXPos(float fChangeIn) {
            SetPosition(m_v3BasePosition.X + fChangeIn, m_v3BasePosition.Y,
                                      m_v3BasePosition.Z);
        }
        public void AdjustYPos(float fChangeIn) {
            SetPosition(m_v3BasePosition.X, m_v3BasePosition.Y + fChangeIn, 
                        m_v3BasePosition.Z);
        }
        public void AdjustZPos(float fChangeIn) {
            SetPosition(m_v3BasePosition.X, m_v3BasePosition.Y,
                        m_v3BasePosition.Z + fChangeIn);
        }

        /// <summary>
        /// Z is folded into Y, so a negative Z lifts the sprite on screen; world (10.7, 20.2, -5)
        /// draws at (10, 15) after truncation.
        /// </summary>
        public Vector2 CalcDrawPosition()
        {
            Vector3 v3GetPos = GetPostion();    //get my global X/Y position
            m_v2DrawPosition.X = (int)v3GetPos.X;
            // The cast truncates toward zero, so positions are snapped to whole pixels.
            m_v2DrawPosition.Y = (int)(v3GetPos.Y + v3GetPos.Z);
            return m_v2DrawPosition;
        }
        /// <summary>
        /// Compares straight-line distances from this object's world position; on a tie the second
        /// point is returned.
        /// </summary>
        public void CalcCloserPoint(float fX1, float fY1, float fX2, float fY2, ref Vector2 v2PositionOut) {
            float fDistance1 = (float)Math.Sqrt(Math.Pow(GetXPos() - fX1, 2) + Math.Pow(GetYPos() - fY1, 2));
            float fDistance2 = (float)Math.Sqrt(Math.Pow(GetXPos() - fX2, 2) + Math.Pow(GetYPos() - fY2, 2));

            // Strict less-than means equal distances choose (fX2, fY2).
            if(fDistance1 < fDistance2) 
            { 
                v2PositionOut = new Vector2(fX1, fY1); 
            }
            else 
            { 
                v2PositionOut = new Vector2(fX2, fY2); 
            }
        }
        /// <summary>
        /// Euclidean distance in X and Y from the world position; Z is ignored.
        /// </summary>
        public float CalcDistanceTo(float fXIn, float fYIn) {
            return (float)Math.Sqrt(Math.Pow(GetXPos() - fXIn, 2) + Math.Pow(GetYPos() - fYIn, 2));
        }
        public void SetOrigin(float fXIn, float fYIn) {
            m_v2Origin.X = fXIn;
            m_v2Origin.Y = fYIn;
        }
        /// <summary>
        /// With a cap of 2, SetScale(2.5) stores 2; a cap of LWDefs.INVALID_DATA disables the
        /// limit.
        /// </summary>
        public void SetScale(float fScaleIn) { 
            m_fScale = fScaleIn;
            if(m_fMaxScale != LWDefs.INVALID_DATA && m_fScale > m_fMaxScale) { m_fScale = m_fMaxScale; }
        }
        public float GetScale() { return m_fScale; }
        /// <summary>
        /// Scaled width of the current frame, texture or source rectangle in that order of
        /// preference, and 0 when nothing is loaded.
        /// </summary>
        public virtual float CalcWidth()
        {
            if(m_spriteManager != null) { 
                return m_spriteManager.GetRectForCurAnimation(m_intDirection).Width * m_fScale; 
            }
            else if (m_tex2dSpriteTexture != null) {
                // A template source rectangle makes the size that of the sub-image rather than the
                // whole texture.
                if (m_rectDrawSourceOverride == Rectangle.Empty) { return m_tex2dSpriteTexture.Width * m_fScale; }
                return m_rectDrawSourceOverride.Width * m_fScale;
            }
            return 0;
        }
        public virtual float CalcHeight()
        {
            if (m_spriteManager != null) {
                return m_spriteManager.GetRectForCurAnimation(m_intDirection).Height * m_fScale; 
            }
            else if (m_tex2dSpriteTexture != null) {
                if (m_rectDrawSourceOverride == Rectangle.Empty) { return m_tex2dSpriteTexture.Height * m_fScale; }
                return m_rectDrawSourceOverride.Height * m_fScale;
            }
            return 0;
        }
        /// <summary>
        /// Flips only this object's flag, skipping the child propagation and target moves of the
        /// FlipHorizontal setter.
        /// </summary>
        public void ToggleFlipHorizontal() {
            m_bFlipHorizontal = !m_bFlipHorizontal;
        }
        public void ToggleFlipVertical() {
            m_bFlipVertical = !m_bFlipVertical;
        }
        /// <summary>
        /// Subclasses override this to derive the facing from movement; the base always uses
        /// DEFAULT.
        /// </summary>
        public virtual void RecalcDirection() {
            m_intDirection = (int)LWDefs.DIRECTIONS.DEFAULT;
        }
        /// <summary>
        /// Counts acceleration too, so an object at rest with a pending acceleration is considered
        /// moving.
        /// </summary>
        public bool IsMoving() {
            return m_v3Velocity != Vector3.Zero || m_v3Acceleration != Vector3.Zero;
        }
        /// <summary>
        /// One movement step per call: remember the old position, apply acceleration then friction
        /// to the velocity, move, clamp at any target, then grow, fade, refresh direction, check
        /// bounds and rebuild the world bounding box.
        /// </summary>
        public virtual void UpdateMovement() {
            //calculate the position of this object
            m_v3LastPosition.X = m_v3BasePosition.X;
            m_v3LastPosition.Y = m_v3BasePosition.Y;
            m_v3LastPosition.Z = m_v3BasePosition.Z;

            //acceleration
            AdjustXVelocity(m_v3Acceleration.X, false);
            // Acceleration does not snap at zero, so it can push the velocity through zero into
            // the opposite direction.
            AdjustYVelocity(m_v3Acceleration.Y, false);
            AdjustZVelocity(m_v3Acceleration.Z, false);

            //friction
            if (m_v3Velocity.X > 0) { AdjustXVelocity(-m_v3Friction.X, true); }
            else if (m_v3Velocity.X < 0) { AdjustXVelocity(m_v3Friction.X, true); }
            // Friction snaps: a Y velocity of 0.5 with friction 1 becomes 0 instead of -0.5.
            if (m_v3Velocity.Y > 0) { AdjustYVelocity(-m_v3Friction.Y, true); }
            else if (m_v3Velocity.Y < 0) { AdjustYVelocity(m_v3Friction.Y, true); }
            if (m_v3Velocity.Z > 0) { AdjustZVelocity(-m_v3Friction.Z, true); }
            else if (m_v3Velocity.Z < 0) { AdjustZVelocity(m_v3Friction.Z, true); }

            // Flipping uses the direction from the previous step, because RecalcDirection runs
            // only at the end.
            UpdateAutoFlippingBasedOnSpeed();

            //velocity
            AdjustXPos(m_v3Velocity.X);
            // Moving goes through AdjustYPos and SetPosition, so the spawn point is recorded here
            // if it was never set.
            AdjustYPos(m_v3Velocity.Y);
            AdjustZPos(m_v3Velocity.Z);

            //slide towards target
            UpdateMovementTowardsTargetPosition();

            //adjust scale by the scale velocity? (GROW/SHRINK)
            if(m_fScaleVelocity != 0) { SetScale(GetScale() + m_fScaleVelocity); }

            //adjust alpha according to the alpha velocity (FADE)
            if(m_fAlphaVelocity != 0) { 
                // The fade is unclamped: alpha 255 with velocity -5 reaches 50 after 41 updates,
                // and with a threshold of 50 the object is destroyed on that update.
                m_fAlpha += m_fAlphaVelocity;
                // With the threshold left at LWDefs.INVALID_DATA the object keeps fading without
                // being destroyed.
                if(m_fDestroySelfWhenAlphaIsBelow != LWDefs.INVALID_DATA && m_fAlpha <= m_fDestroySelfWhenAlphaIsBelow) { 
                    this.SetIsDestroyed(); 
                }
            }

            //post-movement measurements
            RecalcDirection();
            // Runs after the move so an object that just left the bounds is destroyed in the same
            // step.
            CheckDestructionBounds();
            // Rebuilt here so collision tests after this update see the new position.
            CalcAdjustedBoundingBox();
        }

        /// <summary>
        /// Setting only one axis leaves the others as they were, and an axis left at 0 counts as
        /// having no target in SnapToTargetPosition.
        /// </summary>
        public void SetTargetPosX(float fXPosIn) {
            m_v3TargetPosition.X = fXPosIn;
        }
        public void SetTargetPosY(float fYPosIn) {
            m_v3TargetPosition.Y = fYPosIn;
        }
        /// <summary>
        /// Jumps to the target on each axis whose target is neither 0 nor LWDefs.INVALID_DATA, then
        /// drops the target and stops X/Y motion.
        /// </summary>
        public void SnapToTargetPosition() {
            // A target coordinate of exactly 0 is indistinguishable from no target on that axis,
            // so such an axis is not moved.
            if(m_v3TargetPosition.X != 0 && m_v3TargetPosition.X != LWDefs.INVALID_DATA) { 
                m_v3BasePosition.X = m_v3TargetPosition.X; }
            if(m_v3TargetPosition.Y != 0 && m_v3TargetPosition.Y != LWDefs.INVALID_DATA) { 
                m_v3BasePosition.Y = m_v3TargetPosition.Y; }
            if(m_v3TargetPosition.Z != 0 && m_v3TargetPosition.Z != LWDefs.INVALID_DATA) { 
                m_v3BasePosition.Z = m_v3TargetPosition.Z; }
            // Z acceleration and velocity are left untouched.
            m_v3TargetPosition = Vector3.Zero;
            SetXAcceleration(0);
            SetYAcceleration(0);
            SetXVelocity(0);
            SetYVelocity(0);
        }
        /// <summary>
        /// Runs after the velocity step: each axis that crossed its target during this move is
        /// clamped onto it, then the acceleration is pointed at the target until it is reached.
        /// </summary>
        public void UpdateMovementTowardsTargetPosition() {
            //if this object is trying to move towards a specific position, do so now
            if (m_v3TargetPosition != Vector3.Zero && m_v3TargetPosition != m_v3LastPosition) {

                //is the object approaching its target from the positive direction?
                if (m_v3TargetPosition.X != LWDefs.INVALID_DATA) {
                    // Crossing test per axis: last X 8, new X 12 and target 10 means the move
                    // passed the target, so X snaps to 10.
                    if (m_v3BasePosition.X > m_v3LastPosition.X) {
                        // Only a real crossing snaps; an object that is still short of the target
                        // or moving away from it keeps its position.
                        if (m_v3BasePosition.X > m_v3TargetPosition.X && m_v3LastPosition.X < m_v3TargetPosition.X) {
                            m_v3BasePosition.X = m_v3TargetPosition.X;
                        }
                    }
                    else if (m_v3BasePosition.X < m_v3LastPosition.X) {
                        // Same test when moving in the negative direction, for example from 12 to
                        // 8 past a target of 10.
                        if (m_v3BasePosition.X < m_v3TargetPosition.X && m_v3LastPosition.X > m_v3TargetPosition.X) {
                            m_v3BasePosition.X = m_v3TargetPosition.X;
                        }
                    }
                }
                // An axis marked LWDefs.INVALID_DATA is ignored, letting the object move freely
                // along it.
                if (m_v3TargetPosition.Y != LWDefs.INVALID_DATA) {
                    if (m_v3BasePosition.Y > m_v3LastPosition.Y) {
                        if (m_v3BasePosition.Y > m_v3TargetPosition.Y && m_v3LastPosition.Y < m_v3TargetPosition.Y) {
                            m_v3BasePosition.Y = m_v3TargetPosition.Y;
                        }
                    }
                    else if (m_v3BasePosition.Y < m_v3LastPosition.Y) {
                        if (m_v3BasePosition.Y < m_v3TargetPosition.Y && m_v3LastPosition.Y > m_v3TargetPosition.Y) {
                            m_v3BasePosition.Y = m_v3TargetPosition.Y;
                        }
                    }
                }
                // Z is clamped the same way, but the arrival check below compares all three axes,
                // so a target with a Z that is never reached keeps the slide going.
                if (m_v3TargetPosition.Z != LWDefs.INVALID_DATA) {
                    if (m_v3BasePosition.Z > m_v3LastPosition.Z) {
                        if (m_v3BasePosition.Z > m_v3TargetPosition.Z && m_v3LastPosition.Z < m_v3TargetPosition.Z) {
                            m_v3BasePosition.Z = m_v3TargetPosition.Z;
                        }
                    }
                    else if (m_v3BasePosition.Z < m_v3LastPosition.Z) {
                        if (m_v3BasePosition.Z < m_v3TargetPosition.Z && m_v3LastPosition.Z > m_v3TargetPosition.Z) {
                            m_v3BasePosition.Z = m_v3TargetPosition.Z;
                        }
                    }
                }

                //has this object reached its movement target?
                if (m_v3BasePosition == m_v3TargetPosition
                    || (m_v3TargetPosition.Y == LWDefs.INVALID_DATA && m_v3BasePosition.X == m_v3TargetPosition.X)
                    || (m_v3TargetPosition.X == LWDefs.INVALID_DATA && m_v3BasePosition.Y == m_v3TargetPosition.Y)
                    ) 
                {
                    //stop moving towards target
                    m_v3TargetPosition = Vector3.Zero;
                    // Arrival clears the target and stops X and Y, leaving any Z motion as it is.
                    SetXAcceleration(0);
                    SetYAcceleration(0);
                    SetXVelocity(0);
                    SetYVelocity(0);
                    return;
                }

                //still moving towards target, so adjust velocity accordingly
                float distanceFromTargetX = m_v3TargetPosition.X - m_v3BasePosition.X;
                // Signed distances choose the direction of the next push, and the push is a
                // constant acceleration regardless of distance.
                float distanceFromTargetY = m_v3TargetPosition.Y - m_v3BasePosition.Y;
                float distanceFromTargetZ = m_v3TargetPosition.Z - m_v3BasePosition.Z;
                // The crossing clamp above is what keeps this constant push from making the object
                // oscillate around the target.
                if (m_v3TargetPosition.X != LWDefs.INVALID_DATA) {
                    if (distanceFromTargetX > 0) { 
                        SetXAcceleration(m_fAccelerationTowardsTarget);
                    }
                    else if (distanceFromTargetX < 0) { 
                        SetXAcceleration(-m_fAccelerationTowardsTarget);
                    }
                    else { 
                        // Being exactly on the target on this axis stops the axis while the other
                        // axes keep sliding.
                        SetXAcceleration(0);
                        SetXVelocity(0);
                    }
                }
                if (m_v3TargetPosition.Y != LWDefs.INVALID_DATA) {
                    if (distanceFromTargetY > 0) {
                        SetYAcceleration(m_fAccelerationTowardsTarget);
                    }
                    else if (distanceFromTargetY < 0) { 
                        SetYAcceleration(-m_fAccelerationTowardsTarget);
                    }
                    else { 
                        SetYAcceleration(0);
                        SetYVelocity(0);
                    }
                }
                if (m_v3TargetPosition.Z != LWDefs.INVALID_DATA) {
                    if (distanceFromTargetZ > 0) { SetZAcceleration(m_fAccelerationTowardsTarget); }
                    else if (distanceFromTargetZ < 0) { SetZAcceleration(-m_fAccelerationTowardsTarget); }
                    else { 
                        SetZAcceleration(0);
                        SetZVelocity(0);
                    }
                }
            }
        }
        /// <summary>
        /// Zero means no target, matching the check in UpdateMovementTowardsTargetPosition.
        /// </summary>
        public bool HasTargetPosition() {
            return m_v3TargetPosition != Vector3.Zero;
        }
        /// <summary>
        /// Sets the horizontal flip from the current direction through the FlipHorizontal property,
        /// so children follow and get new targets whenever the flip changes.
        /// </summary>
        public virtual void UpdateAutoFlippingBasedOnSpeed() {
            if(!m_bShouldAutoFlipBasedOnSpeed) { return; }

            //if not flipped, use primary directions
            if(m_intDirection >= (int)LWDefs.DIRECTIONS.NORTH && m_intDirection <= (int)LWDefs.DIRECTIONS.SOUTH) {
                // Directions from NORTH to SOUTH are checked first and always clear the flip.
                this.FlipHorizontal = false;
                return;
            }
            // Because of the check above, only directions after SOUTH up to NORTH_WEST reach this
            // line and set the flip.
            if(m_intDirection >= (int)LWDefs.DIRECTIONS.NORTH && m_intDirection <= (int)LWDefs.DIRECTIONS.NORTH_WEST) {
                this.FlipHorizontal = true;
                return;
            }
        }

        public float GetXVelocity() { return m_v3Velocity.X; }
        /// <summary>
        /// X velocity is clamped to plus or minus the X cap, and objects owned by a player whose
        /// main item has one specific name get twice the cap.
        /// </summary>
        public void SetXVelocity(float fValueIn) { 
            float fCalcVelocityMax = this.m_v3VelocityMax.X;
            // Only owned objects consult the gameplay session; unowned ones hold
            // LWDefs.INVALID_DATA.
            if(this.PlayerOwnership != LWDefs.INVALID_DATA) {
                LWPlayer player = LWGameplaySession.GetPlayer(PlayerOwnership);
                // The main item name must match this literal exactly; with a cap of 5 the limit
                // becomes 10.
                if(player.MainItem == "ES7_Icon_CupOfSugar") {
                    fCalcVelocityMax *= 2;
                }
            }

            // Clamping both ways keeps velocity in [-cap, cap]; a request of 7 with a cap of 5
            // stores 5.
            fValueIn = Math.Min(fValueIn, fCalcVelocityMax);
            fValueIn = Math.Max(fValueIn, -fCalcVelocityMax);
            m_v3Velocity.X = fValueIn;
        }
        /// <summary>
        /// A zero change returns before any clamping, so a velocity already beyond a lowered cap
        /// stays there until something else sets it.
        /// </summary>
        public void AdjustXVelocity(float fChangeIn, bool bSnapToZero) {
            if (fChangeIn == 0) { return; }

            // Snapping is used for friction: a change that would carry the velocity across zero
            // stops it at zero instead.
            if (bSnapToZero) {
                // For example, velocity 0.3 with a change of -1 becomes 0, not -0.7.
                if (m_v3Velocity.X > 0 && m_v3Velocity.X + fChangeIn < 0) {
                    SetXVelocity(0);
                    return;
                }
                if (m_v3Velocity.X < 0 && m_v3Velocity.X + fChangeIn > 0) {
                    SetXVelocity(0);
                    return;
                }
            }
            SetXVelocity(m_v3Velocity.X + fChangeIn);
        }
        /// <summary>
        /// Writes the field directly, so the cap and the owned-object doubling are not applied.
        /// </summary>
        public void InvertXVelocity() {
            m_v3Velocity.X *= -1;
        }
        public float GetYVelocity() { return m_v3Velocity.Y; }
        /// <summary>
        /// Y and Z have no owned-item doubling; they clamp only to their own caps.
        /// </summary>
        public void SetYVelocity(float fValueIn) { 
            fValueIn = Math.Min(fValueIn, this.m_v3VelocityMax.Y);
            fValueIn = Math.Max(fValueIn, -m_v3VelocityMax.Y);
            m_v3Velocity.Y = fValueIn;
        }
        public void AdjustYVelocity(float fChangeIn, bool bSnapToZero) {
            if (fChangeIn == 0) { return; }

            if (bSnapToZero) {
                if (m_v3Velocity.Y > 0 && m_v3Velocity.Y + fChangeIn < 0) {
                    SetYVelocity(0);
                    return;
                }
                if (m_v3Velocity.Y < 0 && m_v3Velocity.Y + fChangeIn > 0) {
                    SetYVelocity(0);
                    return;
                }
            }
            SetYVelocity(m_v3Velocity.Y + fChangeIn);
        }
        public void InvertYVelocity() {
            m_v3Velocity.Y *= -1;
        }
        public float GetZVelocity() { return m_v3Velocity.Z; }
        public void SetZVelocity(float fValueIn) { 
            fValueIn = Math.Min(fValueIn, this.m_v3VelocityMax.Z);
            fValueIn = Math.Max(fValueIn, -m_v3VelocityMax.Z);
            m_v3Velocity.Z = fValueIn;
        }
        public void AdjustZVelocity(float fChangeIn, bool bSnapToZero) {
            if (fChangeIn == 0) { return; }

            if (bSnapToZero) {
                if (m_v3Velocity.Z > 0 && m_v3Velocity.Z + fChangeIn < 0) {
                    SetZVelocity(0);
                    return;
                }
                if (m_v3Velocity.Z < 0 && m_v3Velocity.Z + fChangeIn > 0) {
                    SetZVelocity(0);
                    return;
                }
            }
            SetZVelocity(m_v3Velocity.Z + fChangeIn);
        }
        public void InvertZVelocity() {
            m_v3Velocity.Z *= -1;
        }
        /// <summary>
        /// Changing a cap does not re-clamp the current velocity; the new limit applies from the
        /// next set or adjust.
        /// </summary>
        public void SetZVelocityMax(float fMaxVelocityZIn) { m_v3VelocityMax.Z = fMaxVelocityZIn; }
        public void SetXVelocityMax(float fMaxVelocityXIn) { m_v3VelocityMax.X = fMaxVelocityXIn; }
        public void SetYVelocityMax(float fMaxVelocityYIn) { m_v3VelocityMax.Y = fMaxVelocityYIn; }
        public void SetXAcceleration(float fValueIn) { m_v3Acceleration.X = fValueIn; }
        /// <summary>
        /// Same snap-at-zero rule as AdjustXVelocity, except that a zero change is not skipped
        /// first.
        /// </summary>
        public void AdjustXAcceleration(float fChangeIn, bool bSnapToZero) {
            if (bSnapToZero) {
                if (m_v3Acceleration.X > 0 && m_v3Acceleration.X + fChangeIn < 0) { m_v3Acceleration.X = 0; return; }
                if (m_v3Acceleration.X < 0 && m_v3Acceleration.X + fChangeIn > 0) { m_v3Acceleration.X = 0; return; }
            }
            m_v3Acceleration.X += fChangeIn;
        }
        public void SetYAcceleration(float fValueIn) { m_v3Acceleration.Y = fValueIn; }
        public void AdjustYAcceleration(float fChangeIn, bool bSnapToZero) {
            if (bSnapToZero) {
                if (m_v3Acceleration.Y > 0 && m_v3Acceleration.Y + fChangeIn < 0) { m_v3Acceleration.Y = 0; return; }
                if (m_v3Acceleration.Y < 0 && m_v3Acceleration.Y + fChangeIn > 0) { m_v3Acceleration.Y = 0; return; }
            }
            m_v3Acceleration.Y += fChangeIn;
        }
        public void SetZAcceleration(float fValueIn) { m_v3Acceleration.Z = fValueIn; }
        public void AdjustZAcceleration(float fChangeIn, bool bSnapToZero) {
            if (bSnapToZero) {
                if (m_v3Acceleration.Z > 0 && m_v3Acceleration.Z + fChangeIn < 0) { m_v3Acceleration.Z = 0; return; }
                if (m_v3Acceleration.Z < 0 && m_v3Acceleration.Z + fChangeIn > 0) { m_v3Acceleration.Z = 0; return; }
            }
            m_v3Acceleration.Z += fChangeIn;
        }
        /// <summary>
        /// Takes two corners and stores a rectangle, so (0,0) and (800,600) become width 800 and
        /// height 600.
        /// </summary>
        public void SetDestructionBounds(int intX1In, int intY1In, int intX2In, int intY2In) {
            m_rectDestructionBounds.X = intX1In;
            m_rectDestructionBounds.Y = intY1In;
            m_rectDestructionBounds.Width = intX2In - intX1In;
            m_rectDestructionBounds.Height = intY2In - intY1In;
        }

        /// <summary>
        /// A positive value starts the countdown; 0 or less means no timer.
        /// </summary>
        public void SetDestructionTimer(int intValIn) { m_intDestructionTimer = intValIn; }
        /// <summary>
        /// Called once per UpdateObject, so a timer of 60 destroys the object on the 60th update.
        /// </summary>
        public void UpdateDestructionTimer() {
            // When the timer is not positive nothing happens, so a stopped timer never destroys
            // the object.
            if(m_intDestructionTimer > 0) {
                m_intDestructionTimer--;
                if(m_intDestructionTimer <= 0) { this.SetIsDestroyed(); }
            }
        }
        #endregion

        #region =====( parent & attachment functions )=====
        /// <summary>
        /// Only the back-reference is stored; AddChildObject is what also adds this object to the
        /// parent's child list.
        /// </summary>
        public virtual void SetParentObject(LWBasicObject objectIn) { m_objectParent = objectIn; }
        /// <summary>
        /// Only the back-reference is stored; AddAttachedObject sets both sides.
        /// </summary>
        public virtual void SetAttachmentParentObject(LWBasicObject objectIn) { m_objectAttachmentParent = objectIn; }
        public string GetAttachmentParentName() {
            if (m_objectAttachmentParent == null) { return ""; }
            return m_objectAttachmentParent.InternalName;
        }
        /// <summary>
        /// Ignores an object that is already attached, then records this object as its attachment
        /// parent so GetPostion builds on this owner.
        /// </summary>
        public virtual void AddAttachedObject(LWBasicObject objectIn) {
            // Without this guard an object could be listed twice and would be destroyed and
            // bounced twice.
            if(m_aAttachedObjects.Contains(objectIn)) { return; }
            m_aAttachedObjects.Add(objectIn);

            //let the attached object know who attached it
            objectIn.SetAttachmentParentObject(this);
        }
        /// <summary>
        /// Only removes the object from the list; its attachment parent reference stays until
        /// UnattachFromAttachmentParent clears it.
        /// </summary>
        public void RemoveAttachedObject(LWBasicObject objectIn) {
            m_aAttachedObjects.Remove(objectIn);
        }
        /// <summary>
        /// Detaches this object, dropping it at its former owner's world position and clearing any
        /// countdown and hidden state.
        /// </summary>
        public void UnattachFromAttachmentParent()
        {
            //escape if this object isn't attached to anything
            if (m_objectAttachmentParent == null) { return; }

            //inherit the position of my parent
            float fNewXPos = m_objectAttachmentParent.GetXPos();
            // The owner's position is read before the link is broken, because afterwards this
            // object's base position no longer means an offset.
            float fNewYPos = m_objectAttachmentParent.GetYPos();

            //break attachment
            m_objectAttachmentParent.RemoveAttachedObject(this);
            // The reference is cleared before SetPosition so that later GetPostion calls stop
            // adding the owner's position.
            m_objectAttachmentParent = null;
            // The two-argument SetPosition sets Z to 0.
            this.SetPosition(fNewXPos, fNewYPos);
            // A running countdown is cancelled so it cannot fire its rule after the object has
            // left.
            m_intAttachmentCountdown = LWDefs.INVALID_DATA;
            // Attached objects may have been hidden while carried; detaching makes them visible
            // again.
            if(m_bIsHidden) { this.Unhide(); }
        }
        /// <summary>
        /// The countdown is counted in UpdateObject calls, not in seconds.
        /// </summary>
        public void StartAttachmentCountdown(int intCountdownGoalIn) {
            this.AttachmentCountdown = intCountdownGoalIn;
        }
        /// <summary>
        /// Ticks the countdown once per update and fires the attachment-expiry rule with no second
        /// object when it runs out.
        /// </summary>
        public void UpdateAttachmentCountdown() {
            // LWDefs.INVALID_DATA means no countdown is running.
            if(m_intAttachmentCountdown == LWDefs.INVALID_DATA) { return; }

            // A countdown of 3 fires on the third update after it was started.
            m_intAttachmentCountdown--;
            // A countdown started at 0 or below fires on the next update.
            if(m_intAttachmentCountdown <= 0) {
                // Reset before the rule runs, so the rule can start a new countdown without it
                // being cleared afterwards.
                m_intAttachmentCountdown = LWDefs.INVALID_DATA;
                this.ApplyObjectRule(LWDefs.OBJRULE_ON_ATTACHMENT_COUNTDOWN_EXPIRES, null);
            }
        }
        /// <summary>
        /// Returns the smallest running countdown among attached objects whose AI has the given
        /// motivation, or LWDefs.INVALID_DATA when none qualify.
        /// </summary>
        public int CalcLowestAttachmentCountdownBasedOnAIMotivation(string strMotivationName) {
            int intLowestCountdown = LWDefs.INVALID_DATA;

            //scan attached objects with a running countdown and the matching motivation
            for (int i = 0; i < m_aAttachedObjects.Count(); i++) {
                LWBasicObject attachedObject = m_aAttachedObjects[i];
                // Attached objects without a running countdown, or without the motivation, are
                // skipped.
                if (attachedObject.AttachmentCountdown != LWDefs.INVALID_DATA 
                    && attachedObject.HasAIMotivation(strMotivationName)) {
                    // The first match seeds the minimum; after that only strictly smaller
                    // countdowns replace it.
                    if (intLowestCountdown == LWDefs.INVALID_DATA || attachedObject.AttachmentCountdown < intLowestCountdown) {
                        intLowestCountdown = attachedObject.AttachmentCountdown;
                    }
                }
            }
            return intLowestCountdown;
        }

        /// <summary>
        /// Null is ignored; there is no duplicate check, so adding the same object twice updates
        /// and draws it twice.
        /// </summary>
        public void AddChildObject(LWBasicObject objectIn) { 
            // The child's base position is kept as it is and from now on counts as an offset from
            // this object.
            if(objectIn == null) { return; }

            //add the child
            m_aChildObjects.Add(objectIn);

            //set the child's parent
            objectIn.SetParentObject(this);
        }
        #endregion

        #region =====( tilemap parent function )=====
        /// <summary>
        /// The tilemap parent decides where spawned objects and animation particles go.
        /// </summary>
        public void SetTilemapParent(LWTilemap tilemapParentIn) { m_tilemapParent = tilemapParentIn; }
        /// <summary>
        /// Returns an empty string when the object belongs to no tilemap.
        /// </summary>
        public string GetTilemapParentLayerType() 
        {
            if (m_tilemapParent == null) { return ""; }
            return m_tilemapParent.TilemapLayerType;
        }
        #endregion

        #region =====( collision functions )=====
        /// <summary>
        /// Takes two corners relative to the image's top-left and stores width and height as the
        /// differences between them.
        /// </summary>
        public void SetBoundingBox(int intX1In, int intY1In, int intX2In, int intY2In) {
            m_rectBoundingBox.X = intX1In;
            m_rectBoundingBox.Y = intY1In;
            m_rectBoundingBox.Width = intX2In - intX1In;
            m_rectBoundingBox.Height = intY2In - intY1In;
        }
        /// <summary>
        /// Shrinks the current scaled frame by the given unscaled pixel insets on each side; it
        /// does nothing when neither a sprite manager nor a texture is loaded.
        /// </summary>
        public virtual void SetBoundingBoxUsingOffsets(
            int intTopOffsetIn, int intBottomOffsetIn, int intLeftOffsetIn, int intRightOffsetIn) {
            float fWidth = 0;
            float fHeight = 0;

            //determine the width/height of the image
            if(m_spriteManager == null && m_tex2dSpriteTexture != null) {
                // A plain texture uses its full size here, even when a template source rectangle
                // picks a sub-image.
                fWidth = m_tex2dSpriteTexture.Width * m_fScale;
                fHeight = m_tex2dSpriteTexture.Height * m_fScale;
            }
            else if (m_spriteManager != null) {
                // With a sprite manager the current animation frame for the current direction
                // gives the size, so the box depends on the animation playing when this is called.
                Rectangle rectFrameData = m_spriteManager.GetRectForCurAnimation(m_intDirection);
                fWidth = rectFrameData.Width * m_fScale;
                fHeight = rectFrameData.Height * m_fScale;
            }
            else { return; }

            //calculate the box
            int intX1 = (int)((float)intLeftOffsetIn * m_fScale);
            // Insets are scaled too: a 32x32 frame at scale 2 is 64x64, and offsets top 2, bottom
            // 4, left 3, right 5 give the box (6,4) to (54,56), 48 by 52.
            int intY1 = (int)((float)intTopOffsetIn * m_fScale);
            // Right and bottom insets are subtracted from the scaled far edges; the results are
            // truncated to int.
            int intX2 = (int)(fWidth - ((float)intRightOffsetIn * m_fScale));
            int intY2 = (int)(fHeight - ((float)intBottomOffsetIn * m_fScale));

            //apply the bounding box
            SetBoundingBox(intX1, intY1, intX2, intY2);
        }
        /// <summary>
        /// Returns the box cached by the last CalcAdjustedBoundingBox, which is one update old if
        /// the object moved since.
        /// </summary>
        public virtual Rectangle GetAdjustedBoundingBox() {
            return m_rectAdjustedBoundingBox;
        }
        /// <summary>
        /// Places the local box in world space by moving from the origin back to the image's
        /// top-left, then adding the box offset.
        /// </summary>
        public virtual Rectangle CalcAdjustedBoundingBox() {
            Vector2 v2AdjustedPos = new Vector2();
            Vector3 v3GetPos = GetPostion();
            // Position (100,50) with origin (16,16) at scale 2 gives a top-left of (68,18).
            v2AdjustedPos.X = v3GetPos.X - m_v2Origin.X * m_fScale;
            v2AdjustedPos.Y = v3GetPos.Y - m_v2Origin.Y * m_fScale;

            // With a box offset of (6,4) the example becomes (74,22).
            m_rectAdjustedBoundingBox.X = (int)v2AdjustedPos.X + m_rectBoundingBox.X;
            m_rectAdjustedBoundingBox.Y = (int)v2AdjustedPos.Y + m_rectBoundingBox.Y;
            // An empty box means use the whole scaled image, measured from the top-left corner
            // found above.
            if(m_rectBoundingBox == Rectangle.Empty) {
                m_rectAdjustedBoundingBox.Width = (int)this.CalcWidth();
                m_rectAdjustedBoundingBox.Height = (int)this.CalcHeight();
            }
            else {
                m_rectAdjustedBoundingBox.Width = m_rectBoundingBox.Width;
                m_rectAdjustedBoundingBox.Height = m_rectBoundingBox.Height;
            }

            return m_rectAdjustedBoundingBox;
        }
        /// <summary>
        /// True exactly when the box equals the empty rectangle, the same test
        /// CalcAdjustedBoundingBox uses.
        /// </summary>
        public bool HasEmptyBoundingBox() {
            return (m_rectBoundingBox.X == 0 &&
                    m_rectBoundingBox.Y == 0 &&
                    m_rectBoundingBox.Width == 0 &&
                    m_rectBoundingBox.Height == 0);
        }
        /// <summary>
        /// Adds a random offset from LWRandomizer, bounded by the image size, to the world position
        /// minus the scaled origin, so the point is measured from the drawn top-left corner.
        /// </summary>
        public Vector2 CalcRandomPointInObjectImage() {
            Vector2 v2Return = new Vector2(0, 0);
            float fWidth = CalcWidth();
            float fHeight = CalcHeight();

            // An axis with zero size is left at 0 rather than at the object's position.
            if(fWidth != 0) {
                v2Return.X = GetXPos() + LWRandomizer.GetRandomNumber(fWidth, 0) - ((m_v2Origin.X * m_fScale));
            }
            if (fHeight != 0) {
                v2Return.Y = GetYPos() + LWRandomizer.GetRandomNumber(fHeight, 0) - ((m_v2Origin.Y * m_fScale));
            }

            return v2Return;
        }
        /// <summary>
        /// Compares the cached world boxes, so both objects should have been updated since they
        /// last moved.
        /// </summary>
        public Boolean Intersects(LWBasicObject objectIn)
        {
            if(objectIn == null) { return false; }

            Rectangle rectRectangle1 = GetAdjustedBoundingBox();
            Rectangle rectRectangle2 = objectIn.GetAdjustedBoundingBox();

            return (rectRectangle1.Intersects(rectRectangle2));
        }
        /// <summary>
        /// Draw skips hidden objects and, with them, their children.
        /// </summary>
        public virtual void Hide() {
            m_bIsHidden = true;
        }
        public virtual void Unhide() {
            m_bIsHidden = false;
        }
        public virtual bool IsHidden() {
            return m_bIsHidden;
        }
        #endregion

        #region =====( spawning/AI functions )=====
        /// <summary>
        /// Definitions are polled in UpdateSpawnDefs and never removed by this class.
        /// </summary>
        public void AddSpawnDef(LWSpawnDef spawnDefIn) {
            m_aSpawnDefs.Add(spawnDefIn);
        }
        /// <summary>
        /// Each unpaused update asks every spawn definition whether to fire and creates its objects
        /// at this object's truncated world position in its tilemap.
        /// </summary>
        public void UpdateSpawnDefs() {
            //only active when unpaused
            if(m_sceneParent != null && m_sceneParent.ScenePaused) {
                return;
            }

            // Objects without a scene pass the pause check and reach the scene call below.
            for (int i = 0; i < m_aSpawnDefs.Count(); i++) {
                if(m_aSpawnDefs[i].CalcShouldSpawn()) {
                    // The spawned objects go into this object's tilemap parent, which may be null.
                    m_sceneParent.CreateObjectsFromSpawnDef(m_aSpawnDefs[i], (int)GetXPos(), (int)GetYPos(), 
                                                            m_tilemapParent, null);
                }
            }
        }
        #endregion

        #region =====( AI functions )=====
        /// <summary>
        /// Objects without a brain skip AI entirely.
        /// </summary>
        public void UpdateAI() {
            if(m_AIBrain == null) { return; }
            m_AIBrain.Update();
        }
        /// <summary>
        /// False without a brain, so plain objects never match motivation queries.
        /// </summary>
        public bool HasAIMotivation(string strMotivationNameIn) {
            if(m_AIBrain == null) { return false; }
            return m_AIBrain.HasAIMotivation(strMotivationNameIn);
        }
        /// <summary>
        /// Searches from this object's world position; returns null when the object has no scene.
        /// </summary>
        public LWBasicObject FindClosestPlayerObjectToMe(LWDataPool ruleDataIn) {
            if(m_sceneParent == null) { return null; }
            return m_sceneParent.FindClosestPlayerObject(GetXPos(), GetYPos(), ruleDataIn);
        }
        #endregion

        #region =====( update functions )=====
        /// <summary>
        /// Order per frame: movement first so animation, countdowns and children see the new
        /// position, then AI and spawning last.
        /// </summary>
        public virtual void UpdateObject(GameTime GameTimeIn)
        {
            UpdateMovement();
            // Trails record the position reached in this update.
            UpdateGFXTrails();

            //animation (updates hitbox)
            if (m_spriteManager != null) { 
                // The sprite manager advances its animation with the frame time, which can change
                // the frame size used for collision.
                m_spriteManager.Update(GameTimeIn);

                // The current animation can spawn particles at the object's truncated world
                // position.
                LWSpawnDef animParticleSpawnDef = m_spriteManager.GetAnimationParticlesSpawnDef();
                if(animParticleSpawnDef != null && animParticleSpawnDef.CalcShouldSpawn()) {
                    // Particles go to the object's own tilemap, or to the scene's main tilemap
                    // when it has none.
                    if(m_tilemapParent != null) {
                        m_tilemapParent.AddParticleFromTemplate(animParticleSpawnDef, (int)GetXPos(), (int)GetYPos());
                    }
                    else {
                        m_sceneParent.GetTilemap_Main().AddParticleFromTemplate(
                            animParticleSpawnDef, (int)GetXPos(), (int)GetYPos());
                    }
                }
            }

            //misc countdowns
            UpdateAttachmentCountdown();
            // A destruction timer that expires here also destroys children and attached objects,
            // which are still updated below.
            UpdateDestructionTimer();

            //update child objects
            for (int i = 0; i < m_aChildObjects.Count(); i++) { m_aChildObjects[i].UpdateObject(GameTimeIn); }

            // AI runs after the children, so its decisions are based on positions from this
            // update.
            UpdateAI();
            UpdateSpawnDefs();
        }
        /// <summary>
        /// Turning trails on does not clear old slots, so trails may start from stale positions.
        /// </summary>
        public void SetShowTrails(bool bIn) { 
            m_bShowTrails = bIn; 
        }
        /// <summary>
        /// Shifts every trail slot one older and stores the current base position and source frame
        /// in slot 0.
        /// </summary>
        public void UpdateGFXTrails()
        {
            if(m_bShowTrails) {
                // Copying from the end backwards keeps each value from being overwritten before it
                // has moved on.
                for (int i = m_av2GFXTrails.Length - 1; i > 0; i--)
                {
                    m_av2GFXTrails[i] = m_av2GFXTrails[i - 1];
                    m_arectGFXTrailsDrawSource[i] = m_arectGFXTrailsDrawSource[i-1];
                }
                // The base position is used, so trails of parented objects are drawn relative to
                // the origin rather than to the parent.
                m_av2GFXTrails[0] = new Vector2(m_v3BasePosition.X, m_v3BasePosition.Y);
                // Without a sprite manager the trail slot gets an empty source rectangle.
                if(m_spriteManager != null) {
                    m_arectGFXTrailsDrawSource[0] = m_spriteManager.GetRectForCurAnimation(m_intDirection);
                }
                else { m_arectGFXTrailsDrawSource[0] = Rectangle.Empty; }
            }
        }
        #endregion

        #region =====( sprite functions )=====
        /// <summary>
        /// A null pack leaves the current sprite manager and texture in place.
        /// </summary>
        public virtual void SetSpritePack(LWSpritePack spritePackIn) {
            if(spritePackIn == null) { return; }
            m_spriteManager = new LWSpriteManager(spritePackIn);
            // Loads the pack's spritesheet into m_tex2dSpriteTexture, replacing any texture loaded
            // before.
            LoadContent(LWFileManager.ContentManager);
        }
        /// <summary>
        /// Only the manager is dropped; the sheet texture stays and Draw falls back to the source
        /// override or the whole texture.
        /// </summary>
        public virtual void ClearSpritePack() {
            m_spriteManager = null;
        }
        public String GetSpritePackName() {
            if(m_spriteManager == null) { return ""; }
            return m_spriteManager.GetSpritePackName();
        }
        /// <summary>
        /// Does nothing without a sprite manager.
        /// </summary>
        public void SetCurrentAnimation(string strAnimIn)
        {
            if (m_spriteManager != null) { 
                m_spriteManager.SetCurAnimation(strAnimIn); 
            }
        }
        public String GetCurrentAnimation() {
            if(m_spriteManager != null) { return m_spriteManager.GetCurAnimation(); }
            return "";
        }
        /// <summary>
        /// Color.Transparent turns the tint layer off.
        /// </summary>
        public virtual void SetTintColor(Color colorIn) { 
            m_tintColor = colorIn; 
        }
        #endregion

        #region =====( gfx functions )=====
        /// <summary>
        /// The content manager caches assets by name, so loading the same texture for many objects
        /// returns the same asset instance.
        /// </summary>
        public virtual void LoadContent(ContentManager inContentManager, String inAssetName)
        {
            m_strTextureName = inAssetName;
            m_tex2dSpriteTexture = inContentManager.Load<Texture2D>(inAssetName);
        }
        /// <summary>
        /// Builds the texture straight from a title file stream, so it does not go through the
        /// content pipeline and does not record a texture name; the stream is closed when the using
        /// block ends.
        /// </summary>
        public void LoadContentFromFile(ContentManager inContentManager, String inAssetName, GraphicsDevice graphicsIn) {
            using (System.IO.Stream fileStream = TitleContainer.OpenStream(inAssetName)) {
                m_tex2dSpriteTexture = Texture2D.FromStream(graphicsIn, fileStream);
            }
        }
        /// <summary>
        /// Loads the sprite manager's sheet; an empty filename leaves the current texture
        /// unchanged.
        /// </summary>
        public virtual void LoadContent(ContentManager inContentManager) {
            if(m_spriteManager != null) {
                String strLoadFrom = m_spriteManager.GetSpritesheetFilename();
                if (strLoadFrom != "") {
                    m_tex2dSpriteTexture = inContentManager.Load<Texture2D>(strLoadFrom);
                }                
            }
        }

        /// <summary>
        /// Draws in this order: trails, children, tint layer, main sprite, then text; a hidden or
        /// destroyed object draws nothing, children included.
        /// </summary>
        public virtual void Draw(SpriteBatch inSpriteBatch)
        {
            //escape if this object is in editor-only mode
            if(m_objectTemplate != null && m_objectTemplate.DoesGeneralDataExist("[OnlyShowInEditor]")) {
                // Objects tagged "[OnlyShowInEditor]" need a scene, since the editor flag is read
                // from it.
                if(!m_sceneParent.IsEditorEnabled()) { return; }
            }

            //escape if this object is destroyed or invisible
            if (m_bIsDestroyed || m_bIsHidden) { return; }
            // With no texture the object shows only its text and children, so text-only objects
            // need no image.
            if(m_tex2dSpriteTexture == null) { 
                this.DrawText(inSpriteBatch);

                //draw any child objects (weapons, HUD graphics, etc)
                for (int intIndex = 0; intIndex < m_aChildObjects.Count(); intIndex++)
                {
                    m_aChildObjects[intIndex].Draw(inSpriteBatch);
                }
                return; 
            }

            //determine if image should be mirrored
            SpriteEffects intImageMirrored = SpriteEffects.None;
            // Flags combine, so an object can be mirrored both ways at once.
            if(m_bFlipHorizontal) { intImageMirrored = intImageMirrored | SpriteEffects.FlipHorizontally; }
            if(m_bFlipVertical) { intImageMirrored = intImageMirrored | SpriteEffects.FlipVertically; }
            // Starts as White and is overwritten by each trail colour, so after the loop it holds
            // the newest trail's shade.
            Color drawColor = Color.White;
            float drawAlpha;
            // Trails are drawn from oldest to newest and slot 0 is skipped because the main sprite
            // covers the current position.
            if(m_bShowTrails) {
                // The shade fades with age: slot 1 uses 140/255 and slot 9 uses 60/255.
                for (int i = m_av2GFXTrails.Length - 1; i > 0; i--)
                {
                    //calculate the shade used in drawing the trail
                    drawAlpha = (150 - (i * 10)) / 255.0f;
                    // Player 0 to 3 each get a fixed trail colour; any other ownership, including
                    // no owner, gets white.
                    if(m_intPlayerOwnership == 0) {
                        drawColor = new Color(255, 50, 50) * drawAlpha;
                    }
                    else if(m_intPlayerOwnership == 1) {
                        drawColor = new Color(24, 83, 233) * drawAlpha;
                    }
                    else if(m_intPlayerOwnership == 2) {
                        drawColor = new Color(255, 162, 0) * drawAlpha;
                    }
                    else if(m_intPlayerOwnership == 3) {
                        drawColor = new Color(27, 192, 0) * drawAlpha;
                    }
                    else { drawColor = new Color(255, 255, 255) * drawAlpha; }

                    //draw
                    if(m_rectDrawDestOverride == Rectangle.Empty) {
                        // Each trail copy is drawn at its recorded position with the frame it had
                        // then.
                        inSpriteBatch.Draw(m_tex2dSpriteTexture,
                                        m_av2GFXTrails[i],
                                        m_arectGFXTrailsDrawSource[i],
                                        drawColor,
                                        0,
                                        m_v2Origin, 
                                        m_fScale,
                                        intImageMirrored,
                                        0);
                    }
                    else {
                        // With a destination override all trail copies go into the same rectangle,
                        // so their recorded positions have no effect.
                        inSpriteBatch.Draw(m_tex2dSpriteTexture,
                                        m_rectDrawDestOverride,
                                        m_arectGFXTrailsDrawSource[i],
                                        drawColor,
                                        0,
                                        m_v2Origin, 
                                        intImageMirrored,
                                        0);
                    }
                }//end of draw loop (trails)
            }

            //draw any child objects (weapons, HUD graphics, etc)
            for (int intIndex = 0; intIndex < m_aChildObjects.Count(); intIndex++)
            {
                m_aChildObjects[intIndex].Draw(inSpriteBatch);
            }

            //tint section
            if (m_tintColor != Color.Transparent) {
                // The tint needs a sprite manager, because the tint frame comes from the current
                // animation.
                if (m_spriteManager != null) {
                    Rectangle rectTint = this.SpriteManager.GetTintFrameRectForCurAnimation(m_intDirection);
                    // An animation without a tint frame gets no tint layer even when a colour is
                    // set.
                    if (rectTint != Rectangle.Empty) {
                        if (m_rectDrawDestOverride != Rectangle.Empty) {
                            inSpriteBatch.Draw(m_tex2dSpriteTexture,
                                            m_rectDrawDestOverride,
                                            rectTint,
                                            m_tintColor,
                                            0,
                                            m_v2Origin,
                                            intImageMirrored,
                                            0);
                        }
                        else {
                            inSpriteBatch.Draw(m_tex2dSpriteTexture,
                                            this.CalcDrawPosition(),
                                            rectTint,
                                            m_tintColor,
                                            0,
                                            m_v2Origin,
                                            m_fScale,
                                            intImageMirrored,
                                            0);
                        }
                    }
                }
            }

            //normal drawing
            Rectangle rectDrawSource = Rectangle.Empty;
            // Frame source precedence: current animation frame, then template source rectangle,
            // then the whole texture.
            if(m_spriteManager != null) { rectDrawSource = m_spriteManager.GetRectForCurAnimation(m_intDirection); }
            else if (m_rectDrawSourceOverride != Rectangle.Empty) { rectDrawSource = m_rectDrawSourceOverride; }
            else { 
                // The whole-texture rectangle is cached in the override so later draws and
                // CalcWidth and CalcHeight use it.
                m_rectDrawSourceOverride = new Rectangle(0, 0, m_tex2dSpriteTexture.Width, m_tex2dSpriteTexture.Height);
                rectDrawSource = m_rectDrawSourceOverride;
            }

            //assume no tilt rotation unless...
            float fTiltRotation = 0.0f;

            //...this object wants to tilt to the right/left maximum velocity
            //only check if this object has tilt data to reduce confusion on objects like rockets and bullets
            if (m_fTiltAtFullXVelocity != 0) {
                // Exact equality means the tilt shows only while the velocity is pinned at the
                // cap, as friction and the clamp tend to hold it.
                if(GetXVelocity() == m_v3VelocityMax.X) { 
                    fTiltRotation = m_fTiltAtFullXVelocity;
                } else if(GetXVelocity() == -m_v3VelocityMax.X) { 
                    fTiltRotation = -m_fTiltAtFullXVelocity;
                }
            }

            //determine tint if invincible
            Color drawColorWithAlpha = Color.White;
            // Invincible objects flicker: each draw picks a random value and values 0 to 5 choose
            // a bright colour.
            if (this.IsInvincible()) {
                // Any other value keeps drawColor, which is White unless the trail loop ran and
                // left the newest trail's shade in it.
                int intColorPick = LWRandomizer.GetRandomNumber(15, 0);
                if (intColorPick == 0) { drawColorWithAlpha = Color.Aqua; }
                else if (intColorPick == 1) { drawColorWithAlpha = Color.Orange; }
                else if (intColorPick == 2) { drawColorWithAlpha = Color.Yellow; }
                else if (intColorPick == 3) { drawColorWithAlpha = Color.LightGreen; }
                else if (intColorPick == 4) { drawColorWithAlpha = Color.LightPink; }
                else if (intColorPick == 5) { drawColorWithAlpha = Color.LightBlue; }
                else { drawColorWithAlpha = drawColor; }
            }
            
            //adjust alpha if needed
            if(m_fAlpha != 255) {
                // Multiplying scales all four channels; alpha 51 draws at one fifth strength.
                drawColorWithAlpha *= (m_fAlpha / 255);
            }

            //check global tint override
            if(!m_bIgnoreGlobalTintOverride && m_sceneParent != null && 
                    m_sceneParent.ObjectTintOverride != Color.Transparent) {
                // The scene override replaces the colour entirely, so alpha fading and the
                // invincible flicker do not show while it is active.
                drawColorWithAlpha = m_sceneParent.ObjectTintOverride;
            }

            //basic draw
            if (m_rectDrawDestOverride != Rectangle.Empty)
            {
                // The destination rectangle ignores m_fScale and the position; the sprite
                // stretches to fill it.
                inSpriteBatch.Draw(m_tex2dSpriteTexture,
                                m_rectDrawDestOverride,
                                rectDrawSource,
                                drawColorWithAlpha,
                                fTiltRotation,
                                m_v2Origin,
                                intImageMirrored,
                                0);
            }
            else
            {
                // The normal draw uses the world position with Z folded into Y, and the origin and
                // scale are applied by SpriteBatch.
                inSpriteBatch.Draw(m_tex2dSpriteTexture,
                                CalcDrawPosition(),
                                rectDrawSource,
                                drawColorWithAlpha,
                                fTiltRotation,
                                m_v2Origin,
                                m_fScale,
                                intImageMirrored,
                                0);
            }

            //draw text
            DrawText(inSpriteBatch);
        }

        /// <summary>
        /// Draws the text relative to the world position at scale 3, optionally with a shadow and
        /// an outline, all in the shadow colour.
        /// </summary>
        protected void DrawText(SpriteBatch spriteBatchIn) {
            // An empty string skips the font load and all drawing.
            if(m_strText == "") { return; }

            // The content manager caches the font after the first load, so loading it on every
            // draw does not re-read the file.
            SpriteFont spriteFont = LWFileManager.ContentManager.Load<SpriteFont>("Retro_Small");

            Vector2 fontOrigin = new Vector2(0, 0);
            Vector2 v2TextPos;

            //black drop shadow (draw if enabled)
            if(m_bTextHasShadow) {
                // The shadow sits 3 pixels right and down, matching the text's scale of 3.
                v2TextPos = new Vector2(GetXPos() + m_v2TextPosition.X + 3, GetYPos() + m_v2TextPosition.Y + 3);
                spriteBatchIn.DrawString(spriteFont, m_strText, v2TextPos, m_colorTextShadow, 0, fontOrigin, 3, SpriteEffects.None, 0.5f);
            }
            //draw outline around text (if enabled)
            if(m_bTextHasOutline) { 
                Vector2 v2Pos = Vector2.Zero;
                int intTextX = (int)(GetXPos() + m_v2TextPosition.X);
                int intTextY = (int)(GetYPos() + m_v2TextPosition.Y);
                // Draws the text nine times in a 3x3 grid around the position, including the
                // centre, to form an outline.
                for (int x = -1; x <= 1; x++) {
                    for (int y = -1; y <= 1; y++) {
                        // The grid step is the object's scale, so the outline gets thicker on
                        // larger objects while the text stays at scale 3.
                        v2Pos.X = intTextX + x * m_fScale;
                        v2Pos.Y = intTextY + y * m_fScale;
                        spriteBatchIn.DrawString(spriteFont, m_strText, v2Pos, m_colorTextShadow, 0, fontOrigin, 
                                                 3, SpriteEffects.None, 0.5f);
                    }
                }
            }

            //main text
            v2TextPos = new Vector2(GetXPos() + m_v2TextPosition.X, GetYPos() + m_v2TextPosition.Y);
            // The main text goes last so it covers the shadow and outline.
            spriteBatchIn.DrawString(spriteFont, m_strText, v2TextPos, m_colorText, 0, fontOrigin, 3, SpriteEffects.None, 0.5f);
        }
        #endregion

        #region =====( weapon-related functions )=====
        /// <summary>
        /// Weapon hooks do nothing in the base object; armed subclasses override them.
        /// </summary>
        public virtual void SetWeaponByName(string strWeaponIn) { }
        public virtual bool OnFireWeapon() { return false; }
        public virtual bool IsWeaponEquipped(string strNameIn) { return false; }
        #endregion

        #region =====( animation-related effects )=====
        /// <summary>
        /// Pushes the object by the given velocity change and aims it back at where it stands, so
        /// it slides away and returns; children and attached objects get 1.5 times the push, and
        /// grandchildren 2.25 times.
        /// </summary>
        public void ApplyAnimationEffect_BounceBack(float fXVelocityChangeIn, float fYVelocityChangeIn) {
            // The push is not snapped at zero, so it can reverse the current motion.
            this.AdjustXVelocity(fXVelocityChangeIn, false);
            this.AdjustYVelocity(fYVelocityChangeIn, false);

            // An unfinished earlier bounce is completed first by jumping to its target, with Z set
            // to 0, so bounces do not drift.
            if (this.TargetPosition != Vector3.Zero) {
                this.SetPosition(this.TargetPosition.X, this.TargetPosition.Y);
                this.TargetPosition = Vector3.Zero;
            }

            // The return target is the current base X/Y with Z 0, and UpdateMovement slides the
            // object back to it.
            this.TargetPosition = new Vector3(this.m_v3BasePosition.X, this.m_v3BasePosition.Y, 0);

            // Children get a stronger push, so they swing further than the body they hang on.
            for(int i = 0; i < m_aChildObjects.Count(); i++) {
                m_aChildObjects[i].ApplyAnimationEffect_BounceBack(fXVelocityChangeIn * 1.5f, 
                                                                   fYVelocityChangeIn * 1.5f);
            }
            for (int i = 0; i < m_aAttachedObjects.Count(); i++) {
                m_aAttachedObjects[i].ApplyAnimationEffect_BounceBack(fXVelocityChangeIn * 1.5f,
                                                                      fYVelocityChangeIn * 1.5f);
            }
        }
        #endregion

        #region =====( STUB functions )=====
        /// <summary>
        /// These stubs return false; subclasses override them, and Draw uses IsInvincible to pick
        /// the flicker colour.
        /// </summary>
        public virtual bool IsInvincible() { return false; }
        public virtual bool IsInvulnerable() { return false; }
        #endregion
    }
}
