/*
 * Holds the data that describes one kind of game object, loaded from a pipe-delimited text stream,
 * and answers questions about it when objects are spawned. InitDataTags fills a static map from
 * bracketed tag strings to DATATAGS values, and it must run before any ParseFromStream call,
 * because parsing looks every line's first field up in that map. ParseFromStream reads lines from
 * a StreamReader the caller passes in. It sets fields for known tags and hands nested blocks
 * (spawn definitions, rules, sprite packs, actions) to their own parsers, which keep reading from
 * the same reader. Tags it does not recognise are kept as free-form general data. After loading,
 * SpritePack, GetTextureRectangle and the CalcStarting*Velocity methods use LWRandomizer to pick
 * among the loaded values, so objects made from the same template can differ.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using DraroNix;
using System.IO;

namespace DraroNix
{
    public class LWObjectTemplate
    {
        /// <summary>
        /// Shared by every template and null until InitDataTags runs. Keys match exactly, including
        /// the square brackets and letter case, so "[scale]" would not match "[Scale]" and would be
        /// stored as general data instead.
        /// </summary>
        private static Dictionary<string, DATATAGS> m_mapDataTags;
        /// <summary>
        /// ParseFromStream compares each known tag against these values. Both END and
        /// ENDOBJECTTEMPLATE end the parse loop.
        /// </summary>
        public enum DATATAGS
        {
            DATATAG_ID_SPRITEPACK,
            DATATAG_ID_OBJECTTYPE,
            DATATAG_ID_STARTINGANIMAITON,
            DATATAG_ID_STARTINGXVELOCITY,
            DATATAG_ID_STARTINGYVELOCITY,
            DATATAG_ID_MAXXVELOCITY,
            DATATAG_ID_MAXYVELOCITY,
            DATATAG_ID_FRICTIONX,
            DATATAG_ID_FRICTIONY,
            DATATAG_ID_DEFAULTSCALE,
            DATATAG_ID_ORIGIN,
            DATATAG_ID_SHOWTRAILS,
            DATATAG_ID_SCALE,
            DATATAG_ID_FORCETINTCOLOR,
            DATATAG_ID_TEXTURE,
            DATATAG_ID_TEXTURERECT,
            DATATAG_ID_SETBOUNDINGOFFSETS,
            DATATAG_ID_MAXHEALTH,
            DATATAG_ID_OBJTOSPAWNONDEATH,
            DATATAG_ID_PREFEREDOBJLAYER,
            DATATAG_ID_ONDEATHPARTICLE,
            DATATAG_ID_ONHITPARTICLE,
            DATATAG_ID_TILESPAN,
            DATATAG_ID_TILETYPE,
            DATATAG_ID_IGNOREREBOUNDONFINALHIT,
            DATATAG_ID_OBJECTRULE,
            DATATAG_ID_SUBOBJECT,
            DATATAG_ID_SPRITEPACKDEF,
            DATATAG_ID_ACTION,


            DATATAG_ID_END,
            DATATAG_ID_ENDOBJECTTEMPLATE
        }

        protected string m_strInternalName;
        public string InternalName
        {
            set { m_strInternalName = value; }
            get { return m_strInternalName; }
        }

        protected string m_strObjectType;
        public string ObjectType
        {
            set { m_strObjectType = value; }
            get { return m_strObjectType; }
        }

        /// <summary>
        /// Each [SpritePack] line appends one name, so listing several lines builds a pool that the
        /// SpritePack getter picks from.
        /// </summary>
        protected List<string> m_astrSpritePacks;
        public string SpritePack
        {
            get 
            {
                // With no packs loaded the getter returns an empty string rather than indexing an
                // empty list. Otherwise it asks LWRandomizer for an index, passing the count as
                // the upper argument and 0 as the lower.
                if (m_astrSpritePacks.Count() == 0)
                {
                    return ""; 
                }

                return m_astrSpritePacks[LWRandomizer.GetRandomNumber(m_astrSpritePacks.Count(), 0)];
            }
        }

        protected string m_strStartingAnimation;
        public string StartingAnimation
        {
            set { m_strStartingAnimation = value; }
            get { return m_strStartingAnimation; }
        }

        /// <summary>
        /// Receives the first number of a [StartingXVelocity] line. When no minimum is given, this
        /// is the exact starting speed, not an upper bound.
        /// </summary>
        protected float m_fStartingXVelocityMax;
        public float StartingXVelocityMax
        {
            set { m_fStartingXVelocityMax = value; }
            get { return m_fStartingXVelocityMax; }
        }
        /// <summary>
        /// Stays at LWDefs.INVALID_DATA unless the [StartingXVelocity] line has a third field.
        /// CalcStartingXVelocity treats that sentinel as "no range".
        /// </summary>
        protected float m_fStartingXVelocityMin;
        public float StartingXVelocityMin
        {
            set { m_fStartingXVelocityMin = value; }
            get { return m_fStartingXVelocityMin; }
        }

        /// <summary>
        /// Same scheme as the X pair: the first field of [StartingYVelocity] goes here, and the
        /// optional second field fills StartingYVelocityMin.
        /// </summary>
        protected float m_fStartingYVelocityMax;
        public float StartingYVelocityMax
        {
            set { m_fStartingYVelocityMax = value; }
            get { return m_fStartingYVelocityMax; }
        }
        protected float m_fStartingYVelocityMin;
        public float StartingYVelocityMin
        {
            set { m_fStartingYVelocityMin = value; }
            get { return m_fStartingYVelocityMin; }
        }

        /// <summary>
        /// Defaults to 99999 in the constructor, so an object has this large cap until
        /// [MaxXVelocity] or [MaxYVelocity] overrides it.
        /// </summary>
        protected float m_fMaxXVelocity;
        public float MaxXVelocity
        {
            set { m_fMaxXVelocity = value; }
            get { return m_fMaxXVelocity; }
        }
        protected float m_fMaxYVelocity;
        public float MaxYVelocity
        {
            set { m_fMaxYVelocity = value; }
            get { return m_fMaxYVelocity; }
        }


        /// <summary>
        /// Friction defaults to 0 on both axes. [FrictionX] and [FrictionY] each take one
        /// invariant-culture float.
        /// </summary>
        protected float m_fFrictionX;
        public float FrictionX
        {
            set { m_fFrictionX = value; }
            get { return m_fFrictionX; }
        }
        protected float m_fFrictionY;
        public float FrictionY
        {
            set { m_fFrictionY = value; }
            get { return m_fFrictionY; }
        }

        /// <summary>
        /// Both [DefaultScale] and [Scale] write this field, so whichever of the two appears later
        /// in the stream wins.
        /// </summary>
        protected float m_fDefaultScale;
        public float DefaultScale
        {
            set { m_fDefaultScale = value; }
            get { return m_fDefaultScale; }
        }

        /// <summary>
        /// Origin is read as a pair from one [Origin]|x|y line, and both integers are required.
        /// </summary>
        protected int m_intOriginX;
        public int OriginX
        {
            set { m_intOriginX = value; }
            get { return m_intOriginX; }
        }
        protected int m_intOriginY;
        public int OriginY
        {
            set { m_intOriginY = value; }
            get { return m_intOriginY; }
        }

        protected bool m_bShowTrails;
        public bool ShowTrails
        {
            set { m_bShowTrails = value; }
            get { return m_bShowTrails; }
        }


        /// <summary>
        /// Starts as Color.Transparent and changes only through SetTintColorToForce. The
        /// [ForceTintColor] branch of the parser leaves it untouched.
        /// </summary>
        protected Color m_colorForcedTint;


       

        /// <summary>
        /// Rules keyed by their rule type and actions keyed by their name. A second block with the
        /// same key replaces the first, because the parser assigns through the indexer.
        /// </summary>
        protected Dictionary<string, LWObjectRule> m_mapObjectRules;
        /// <summary>
        /// Each [SUBOBJECT] block appends one entry in stream order. GetSubObjectSpawnDef indexes
        /// into this list in the same order.
        /// </summary>
        protected List<LWSpawnDef> m_aSubObjectSpawnDefs;
        protected Dictionary<string, LWObjectAction> m_mapObjectActions;
        

        /// <summary>
        /// These four offsets are read-only outside the class and are set only by a
        /// [SetBoundingBoxUsingOffsets] line, whose fields are in the order top, bottom, left,
        /// right.
        /// </summary>
        protected int m_intBoundingBoxOffsets_Top;
        public int BoundingBoxOffsets_Top
        {
            get { return m_intBoundingBoxOffsets_Top; }
        }
        protected int m_intBoundingBoxOffsets_Bottom;
        public int BoundingBoxOffsets_Bottom
        {
            get { return m_intBoundingBoxOffsets_Bottom; }
        }
        protected int m_intBoundingBoxOffsets_Left;
        public int BoundingBoxOffsets_Left
        {
            get { return m_intBoundingBoxOffsets_Left; }
        }
        protected int m_intBoundingBoxOffsets_Right;
        public int BoundingBoxOffsets_Right
        {
            get { return m_intBoundingBoxOffsets_Right; }
        }

        /// <summary>
        /// Holds LWDefs.INVALID_DATA until a [MaxHealth] line is read, so callers can tell "not
        /// given" apart from a real value.
        /// </summary>
        protected int m_intMaxHealth;
        public int MaxHealth
        {
            set { m_intMaxHealth = value; }
            get { return m_intMaxHealth; }
        }

        /// <summary>
        /// Spawn lists filled by their New* methods, each entry appended in stream order. Particle
        /// entries come from single-line tags, while death spawns come from nested blocks.
        /// </summary>
        protected List<LWSpawnDef> m_aObjectToSpawnOnDeath;

        protected List<LWSpawnDef> m_aParticles_OnHit;
        protected List<LWSpawnDef> m_aParticles_OnDeath;

        /// <summary>
        /// Defaults to 1 by 1 and is overridden as a pair by one [TileSpan]|x|y line.
        /// </summary>
        protected int m_intTileSpanX;
        public int TileSpanX
        {
            set { m_intTileSpanX = value; }
            get { return m_intTileSpanX; }
        }
        protected int m_intTileSpanY;
        public int TileSpanY
        {
            set { m_intTileSpanY = value; }
            get { return m_intTileSpanY; }
        }

        protected bool m_bIgnoreReboundOnFinalHit;
        public bool IgnoreReboundOnFinalHit
        {
            set { m_bIgnoreReboundOnFinalHit = value; }
            get { return m_bIgnoreReboundOnFinalHit; }
        }

        protected string m_strTileType;
        public string TileType
        {
            set { m_strTileType = value; }
            get { return m_strTileType; }
        }
        protected string m_strPreferedObjectLayer;
        public string PreferedObjectLayer
        {
            set { m_strPreferedObjectLayer = value; }
            get { return m_strPreferedObjectLayer; }
        }

        /// <summary>
        /// Pool of source rectangles. Every [TextureRect] line adds one, and GetTextureRectangle
        /// picks one at random.
        /// </summary>
        protected List<Rectangle> m_aTextureRectangles;

        protected string m_strTexture;
        public string Texture
        {
            set { m_strTexture = value; }
            get { return m_strTexture; }
        }

        /// <summary>
        /// Catch-all store for any line whose first field is not a known tag. The key is that first
        /// field exactly as written.
        /// </summary>
        protected Dictionary<string, string> m_mapGeneralData;




        /// <summary>
        /// Sets every field to a default, so a template parsed from a sparse block still has usable
        /// values. Sentinel values (INVALID_DATA, TILEMAP_LAYER_NONE) mark fields that the data did
        /// not supply.
        /// </summary>
        public LWObjectTemplate(string strInternalNameIn)
        {
            m_strInternalName = strInternalNameIn;
            m_astrSpritePacks = new List<string>();
            // An object starts in the "Idle" animation unless a [StartingAnimation] line names
            // another.
            m_strStartingAnimation = "Idle";
            m_fStartingXVelocityMax = 0;
            // The sentinel here, together with a maximum of 0, makes CalcStartingXVelocity return
            // exactly 0 for templates that never set a starting velocity.
            m_fStartingXVelocityMin = LWDefs.INVALID_DATA;
            m_fStartingYVelocityMax = 0;
            m_fStartingYVelocityMin = LWDefs.INVALID_DATA;
            m_fMaxXVelocity = 99999.0f;
            m_fMaxYVelocity = 99999.0f;

            m_fFrictionX = 0.0f;
            m_fFrictionY = 0.0f;
            m_fDefaultScale = 1.0f;
            m_intOriginX = m_intOriginY = 0;
            m_bShowTrails = false;
            m_colorForcedTint = Color.Transparent;

            m_strTexture = "";
            m_aTextureRectangles = new List<Rectangle>();

            m_mapObjectRules = new Dictionary<string, LWObjectRule>();
            m_aSubObjectSpawnDefs = new List<LWSpawnDef>();
            m_mapObjectActions = new Dictionary<string, LWObjectAction>();

           
            m_intBoundingBoxOffsets_Top =
            m_intBoundingBoxOffsets_Bottom =
            m_intBoundingBoxOffsets_Left =
            m_intBoundingBoxOffsets_Right = 0;
          
            m_intMaxHealth = LWDefs.INVALID_DATA;

            m_aObjectToSpawnOnDeath = new List<LWSpawnDef>();

            m_aParticles_OnHit = new List<LWSpawnDef>();
            m_aParticles_OnDeath = new List<LWSpawnDef>();

            m_intTileSpanX = 1;
            m_intTileSpanY = 1;

            m_bIgnoreReboundOnFinalHit = false;

            
            m_strPreferedObjectLayer = LWDefs.TILEMAP_LAYER_NONE;

            m_mapGeneralData = new Dictionary<string, string>();
        }

        /// <summary>
        /// Builds an XNA Color from the four integer channels and replaces any earlier forced tint.
        /// </summary>
        public void SetTintColorToForce(int r, int g, int b, int a)
        {
            m_colorForcedTint = new Color(r, g, b, a);
        }

        /// <summary>
        /// Example: "[StartingXVelocity]|3" leaves the minimum at INVALID_DATA, so this returns 3
        /// every time. "[StartingXVelocity]|3|1" sets the minimum to 1, so LWRandomizer is asked
        /// for a value with 3 as the upper argument and 1 as the lower.
        /// </summary>
        public float CalcStartingXVelocity()
        {
            if (m_fStartingXVelocityMin == LWDefs.INVALID_DATA)
            {
                return m_fStartingXVelocityMax;
            }

            return LWRandomizer.GetRandomNumber(m_fStartingXVelocityMax, m_fStartingXVelocityMin);
        }


        /// <summary>
        /// Same rule as CalcStartingXVelocity, using the Y pair: a missing minimum means a fixed
        /// speed, and a present one means a random pick between the two.
        /// </summary>
        public float CalcStartingYVelocity()
        {
            if (m_fStartingYVelocityMin == LWDefs.INVALID_DATA)
            {
                return m_fStartingYVelocityMax;
            }

            return LWRandomizer.GetRandomNumber(m_fStartingYVelocityMax, m_fStartingYVelocityMin);
        }


        /// <summary>
        /// Appends the new definition and returns it so the caller can fill it in. The parser
        /// passes an empty name and then lets the definition read its own lines from the stream.
        /// </summary>
        public LWSpawnDef NewObjectToSpawnOnDeath(string strObjTemplateIn)
        {
            LWSpawnDef spawnDef = new LWSpawnDef(strObjTemplateIn);
            m_aObjectToSpawnOnDeath.Add(spawnDef);

            return spawnDef;
        }

        /// <summary>
        /// An index at or past the end returns null instead of throwing, so callers can loop until
        /// they get null or use GetObjectToSpawnOnDeathCount.
        /// </summary>
        public LWSpawnDef GetObjectToSpawnOnDeathAtIndex(int intIndexIn)
        {
            if (m_aObjectToSpawnOnDeath.Count() <= intIndexIn)
            {
                return null;
            }

            return m_aObjectToSpawnOnDeath[intIndexIn];
        }

        public int GetObjectToSpawnOnDeathCount()
        {
            return m_aObjectToSpawnOnDeath.Count();
        }

        public int GetSubObjectCount()
        {
            return m_aSubObjectSpawnDefs.Count();
        }

        /// <summary>
        /// Follows the same null-past-the-end rule as the other indexed getters.
        /// </summary>
        public LWSpawnDef GetSubObjectSpawnDef(int intIndexIn)
        {
            if (m_aSubObjectSpawnDefs.Count() <= intIndexIn)
            {
                return null;
            }

            return m_aSubObjectSpawnDefs[intIndexIn];
        }

        /// <summary>
        /// Works like NewObjectToSpawnOnDeath, but the parser fills the returned definition from
        /// fields on the same line instead of from a nested block.
        /// </summary>
        public LWSpawnDef NewParticleSpawnDef_OnHit(string strObjTemplateIn)
        {
            LWSpawnDef spawnDef = new LWSpawnDef(strObjTemplateIn);
            m_aParticles_OnHit.Add(spawnDef);

            return spawnDef;
        }

        /// <summary>
        /// Returns null for an index at or past the end of the on-hit particle list.
        /// </summary>
        public LWSpawnDef GetParticleSpawnDefAtIndex_OnHit(int intIndexIn)
        {
            if (m_aParticles_OnHit.Count() <= intIndexIn)
            {
                return null;
            }

            return m_aParticles_OnHit[intIndexIn];
        }

        public int GetParticleSpawnDefCount_OnHit()
        {
            return m_aParticles_OnHit.Count();
        }



        /// <summary>
        /// On-death counterpart of NewParticleSpawnDef_OnHit, appending to its own list.
        /// </summary>
        public LWSpawnDef NewParticleSpawnDef_OnDeath(string strObjTemplateIn)
        {
            LWSpawnDef spawnDef = new LWSpawnDef(strObjTemplateIn);
            m_aParticles_OnDeath.Add(spawnDef);

            return spawnDef;
        }

        /// <summary>
        /// Returns null for an index at or past the end of the on-death particle list.
        /// </summary>
        public LWSpawnDef GetParticleSpawnDefAtIndex_OnDeath(int intIndexIn)
        {
            if (m_aParticles_OnDeath.Count() <= intIndexIn)
            {
                return null;
            }

            return m_aParticles_OnDeath[intIndexIn];
        }

        public int GetParticleSpawnDefCount_OnDeath()
        {
            return m_aParticles_OnDeath.Count();
        }

        public void AddTextureRectangle(Rectangle rectangleIn)
        {
            m_aTextureRectangles.Add(rectangleIn);
        }

        /// <summary>
        /// Returns Rectangle.Empty when no [TextureRect] was loaded. Otherwise it picks one
        /// rectangle using the same count-and-zero call to LWRandomizer as SpritePack.
        /// </summary>
        public Rectangle GetTextureRectangle()
        {
            if (m_aTextureRectangles.Count() == 0)
            {
                return Rectangle.Empty;
            }

            return m_aTextureRectangles[LWRandomizer.GetRandomNumber(m_aTextureRectangles.Count(), 0)];
        }

        /// <summary>
        /// Checks for the key first, so a rule type the template lacks yields null instead of an
        /// exception.
        /// </summary>
        public LWObjectRule GetObjectRule(string strRuleTypeIn)
        {
            if (!m_mapObjectRules.ContainsKey(strRuleTypeIn))
            {
                return null;
            }

            return m_mapObjectRules[strRuleTypeIn];
        }

        /// <summary>
        /// Assigns through the indexer, so a repeated tag keeps only its last value.
        /// </summary>
        public void AddGeneralData(string strTagIn, string strDataIn)
        {
            m_mapGeneralData[strTagIn] = strDataIn;
        }

        /// <summary>
        /// A null tag returns an empty string. A non-null tag that was never stored makes the
        /// dictionary indexer throw KeyNotFoundException, so call DoesGeneralDataExist first when a
        /// tag is optional.
        /// </summary>
        public string GetGeneralData(string strTagIn)
        {
            if (strTagIn == null)
            {
                return "";
            }

            return m_mapGeneralData[strTagIn];
        }

        public bool DoesGeneralDataExist(string strTagIn)
        {
            return m_mapGeneralData.ContainsKey(strTagIn);
        }

        /// <summary>
        /// Reads one line at a time until an end tag or the end of the stream. Each line is split
        /// on '|': the first field picks the handler and the remaining fields are its arguments.
        /// Nested-block tags pass the same reader to a child parser, which consumes the block's
        /// lines, and this loop then resumes with the next unread line. Virtual, so a derived
        /// template can replace the whole parse.
        /// </summary>
        public virtual void ParseFromStream(StreamReader streamReaderIn)
        {
            do
            {
                string strCurrLine = streamReaderIn.ReadLine();

                // Skips only lines that are exactly empty. A line holding only spaces goes on to
                // be split and is treated as an unknown tag.
                if (strCurrLine != "")
                {
                    // Example: "[Origin]|16|32" splits into "[Origin]", "16" and "32". A line with
                    // no '|' gives a one-element array.
                    string[] aDataChunks = strCurrLine.Split('|');

                    // Unknown first field: "Speed|4" stores GeneralData["Speed"] = "4", a bare
                    // "Flag" stores an empty string, and any fields after the second are dropped.
                    if (!m_mapDataTags.ContainsKey(aDataChunks[0]))
                    {
                        if (aDataChunks.Count() == 1)
                        {
                            AddGeneralData(aDataChunks[0], "");
                        }
                        else
                        {
                            AddGeneralData(aDataChunks[0], aDataChunks[1]);
                        }
                    }
                    else
                    {
                        DATATAGS dataTag = m_mapDataTags[aDataChunks[0]];

                        // Each branch below indexes the field positions its tag needs. A line with
                        // too few fields for its tag makes that index throw, and the exception
                        // ends the whole parse.
                        if (dataTag == DATATAGS.DATATAG_ID_SPRITEPACK)
                        {
                            m_astrSpritePacks.Add(aDataChunks[1]);
                        }
                        else if (dataTag == DATATAGS.DATATAG_ID_OBJECTTYPE)
                        {
                            ObjectType = aDataChunks[1];
                        }
                        else if (dataTag == DATATAGS.DATATAG_ID_STARTINGANIMAITON)
                        {
                            StartingAnimation = aDataChunks[1];
                        }
                        else if (dataTag == DATATAGS.DATATAG_ID_STARTINGYVELOCITY)
                        {
                            // Parses with the invariant culture so "0.5" reads the same whatever
                            // the machine's locale, where a comma-decimal culture would otherwise
                            // misread it.
                            StartingYVelocityMax = float.Parse(aDataChunks[1], System.Globalization.CultureInfo.InvariantCulture);

                            if (aDataChunks.Count() >= 3)
                            {
                                StartingYVelocityMin = float.Parse(aDataChunks[2], System.Globalization.CultureInfo.InvariantCulture);
                            }
                        }
                        else if (dataTag == DATATAGS.DATATAG_ID_STARTINGXVELOCITY)
                        {
                            StartingXVelocityMax = float.Parse(aDataChunks[1], System.Globalization.CultureInfo.InvariantCulture);

                            if (aDataChunks.Count() >= 3)
                            {
                                StartingXVelocityMin = float.Parse(aDataChunks[2], System.Globalization.CultureInfo.InvariantCulture);
                            }
                        }
                        else if (dataTag == DATATAGS.DATATAG_ID_MAXXVELOCITY)
                        {
                            MaxXVelocity = float.Parse(aDataChunks[1], System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else if (dataTag == DATATAGS.DATATAG_ID_MAXYVELOCITY)
                        {
                             MaxYVelocity = float.Parse(aDataChunks[1], System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else if (dataTag == DATATAGS.DATATAG_ID_FRICTIONX)
                        {
                            FrictionX = float.Parse(aDataChunks[1], System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else if (dataTag == DATATAGS.DATATAG_ID_FRICTIONY)
                        {
                            FrictionY = float.Parse(aDataChunks[1], System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else if (dataTag == DATATAGS.DATATAG_ID_DEFAULTSCALE)
                        {
                            DefaultScale = float.Parse(aDataChunks[1], System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else if (dataTag == DATATAGS.DATATAG_ID_ORIGIN)
                        {
                            OriginX = Convert.ToInt32(aDataChunks[1]);
                            OriginY = Convert.ToInt32(aDataChunks[2]);
                        }
                        else if (dataTag == DATATAGS.DATATAG_ID_SHOWTRAILS)
                        {
                            // Convert.ToBoolean accepts "true" or "false" in any letter case and
                            // throws on anything else, such as "1" or "yes".
                            ShowTrails = Convert.ToBoolean(aDataChunks[1]);
                        }
                        else if (dataTag == DATATAGS.DATATAG_ID_SCALE)
                        {
                            DefaultScale = float.Parse(aDataChunks[1], System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else if (dataTag == DATATAGS.DATATAG_ID_FORCETINTCOLOR)
                        {
                        }
                        else if (dataTag == DATATAGS.DATATAG_ID_TEXTURE)
                        {
                            Texture = aDataChunks[1];
                        }
                        else if (dataTag == DATATAGS.DATATAG_ID_TEXTURERECT)
                        {
                            // Fields are x, y, width, height in that order, matching XNA's
                            // Rectangle constructor. Each line adds another rectangle to the
                            // random pool.
                            AddTextureRectangle(new Rectangle(Convert.ToInt32(aDataChunks[1]), Convert.ToInt32(aDataChunks[2]),
                                Convert.ToInt32(aDataChunks[3]), Convert.ToInt32(aDataChunks[4])));
                        }
                        else if (dataTag == DATATAGS.DATATAG_ID_SETBOUNDINGOFFSETS)
                        {
                            m_intBoundingBoxOffsets_Top = Convert.ToInt32(aDataChunks[1]);
                            m_intBoundingBoxOffsets_Bottom = Convert.ToInt32(aDataChunks[2]);
                            m_intBoundingBoxOffsets_Left = Convert.ToInt32(aDataChunks[3]);
                            m_intBoundingBoxOffsets_Right = Convert.ToInt32(aDataChunks[4]);
                        }
                        else if (dataTag == DATATAGS.DATATAG_ID_MAXHEALTH)
                        {
                            MaxHealth = Convert.ToInt32(aDataChunks[1]);
                        }
                        else if (dataTag == DATATAGS.DATATAG_ID_OBJTOSPAWNONDEATH)
                        {
                            // Opens a nested block. The spawn definition reads the following lines
                            // from the same reader, so whatever it leaves unread is where this
                            // loop picks up.
                            LWSpawnDef objDef = NewObjectToSpawnOnDeath("");
                            objDef.ParseFromStream(streamReaderIn);
                        }
                        else if (dataTag == DATATAGS.DATATAG_ID_PREFEREDOBJLAYER)
                        {
                            PreferedObjectLayer = aDataChunks[1];
                        }
                        else if (dataTag == DATATAGS.DATATAG_ID_ONDEATHPARTICLE)
                        {
                            // Example: "[OnDeathParticle]|Spark|50|3|1|20|10|true" sets template
                            // Spark, Likelihood 50, MaxSpawn 3, MinSpawn 1, LifetimeMax 20,
                            // LifetimeMin 10 and RandomizeSpawnPosition true. Fields through the
                            // seventh are required, and the eighth is optional.
                            LWSpawnDef pSpawnDef = NewParticleSpawnDef_OnDeath(aDataChunks[1]);
                            pSpawnDef.Likelihood = Convert.ToInt32(aDataChunks[2]);
                            pSpawnDef.MaxSpawn = Convert.ToInt32(aDataChunks[3]);
                            pSpawnDef.MinSpawn = Convert.ToInt32(aDataChunks[4]);
                            pSpawnDef.LifetimeMax = Convert.ToInt32(aDataChunks[5]);
                            pSpawnDef.LifetimeMin = Convert.ToInt32(aDataChunks[6]);

                            if (aDataChunks.Count() > 7)
                            {
                                pSpawnDef.RandomizeSpawnPosition = Convert.ToBoolean(aDataChunks[7]);
                            }
                        }
                        else if (dataTag == DATATAGS.DATATAG_ID_ONHITPARTICLE)
                        {
                            // Same field layout and optional eighth field as [OnDeathParticle],
                            // but the entry goes into the on-hit list.
                            LWSpawnDef pSpawnDef = NewParticleSpawnDef_OnHit(aDataChunks[1]);
                            pSpawnDef.Likelihood = Convert.ToInt32(aDataChunks[2]);
                            pSpawnDef.MaxSpawn = Convert.ToInt32(aDataChunks[3]);
                            pSpawnDef.MinSpawn = Convert.ToInt32(aDataChunks[4]);
                            pSpawnDef.LifetimeMax = Convert.ToInt32(aDataChunks[5]); ;
                            pSpawnDef.LifetimeMin = Convert.ToInt32(aDataChunks[6]);

                            if (aDataChunks.Count() > 7)
                            {
                                pSpawnDef.RandomizeSpawnPosition = Convert.ToBoolean(aDataChunks[7]);
                            }
                        }
                        else if (dataTag == DATATAGS.DATATAG_ID_TILESPAN)
                        {
                            // Both spans come from one line. Omitting the second number throws
                            // instead of keeping the default of 1.
                            TileSpanX = Convert.ToInt32(aDataChunks[1]);
                            TileSpanY = Convert.ToInt32(aDataChunks[2]);
                        }
                        else if (dataTag == DATATAGS.DATATAG_ID_IGNOREREBOUNDONFINALHIT)
                        {
                            IgnoreReboundOnFinalHit = Convert.ToBoolean(aDataChunks[1]);
                        }
                        else if (dataTag == DATATAGS.DATATAG_ID_TILETYPE)
                        {
                            TileType = aDataChunks[1];
                        }
                        else if (dataTag == DATATAGS.DATATAG_ID_OBJECTRULE)
                        {
                            LWObjectRule objRule = new LWObjectRule();

                            // The rule is stored under its type before its block is parsed, so the
                            // map already holds this instance while ParseFromStream fills it.
                            objRule.RuleType = aDataChunks[1];
                            m_mapObjectRules[aDataChunks[1]] = objRule;
                            objRule.ParseFromStream(streamReaderIn);
                        }
                        else if (dataTag == DATATAGS.DATATAG_ID_SPRITEPACKDEF)
                        {
                            // The parsed sprite pack is registered with the shared
                            // LWSpritePackLibrary and not kept on this template, so other
                            // templates can name it in [SpritePack].
                            LWSpritePack pSpritePackLocal = new LWSpritePack(aDataChunks[1]);
                            pSpritePackLocal.ParseFromStream(streamReaderIn);
                            LWSpritePackLibrary.AddSpritePack(pSpritePackLocal);
                        }
                        else if (dataTag == DATATAGS.DATATAG_ID_SUBOBJECT)
                        {
                            // Appended before parsing, so sub-objects keep the order their blocks
                            // appear in the stream.
                            LWSpawnDef objSpawnDef = new LWSpawnDef("");
                            m_aSubObjectSpawnDefs.Add(objSpawnDef);
                            objSpawnDef.ParseFromStream(streamReaderIn);
                        }
                        else if (dataTag == DATATAGS.DATATAG_ID_ACTION)
                        {
                            // The action is stored under its name only after its block has been
                            // fully parsed.
                            LWObjectAction action = new LWObjectAction(aDataChunks[1]);
                            action.ParseFromStream(streamReaderIn);

                            m_mapObjectActions[aDataChunks[1]] = action;
                        }
                        else if (dataTag == DATATAGS.DATATAG_ID_END ||
                            dataTag == DATATAGS.DATATAG_ID_ENDOBJECTTEMPLATE)
                        {
                            // Leaves the loop straight away, so any lines after the end tag stay
                            // in the reader for the caller to handle.
                            break;
                        }
                    }
                }
            }
            while (!streamReaderIn.EndOfStream);
        }

        /// <summary>
        /// Creates a new dictionary on each call, so calling it again rebuilds the map instead of
        /// throwing on duplicate keys. It must run before any template is parsed. "[End]" is the
        /// only string mapped to an end tag here.
        /// </summary>
        public static void InitDataTags()
        {
            m_mapDataTags = new Dictionary<string, DATATAGS>();

            m_mapDataTags.Add("[SpritePack]", DATATAGS.DATATAG_ID_SPRITEPACK);
            m_mapDataTags.Add("[ObjectType]", DATATAGS.DATATAG_ID_OBJECTTYPE);
            m_mapDataTags.Add("[StartingAnimation]", DATATAGS.DATATAG_ID_STARTINGANIMAITON);
            m_mapDataTags.Add("[StartingXVelocity]", DATATAGS.DATATAG_ID_STARTINGXVELOCITY);
            m_mapDataTags.Add("[StartingYVelocity]", DATATAGS.DATATAG_ID_STARTINGYVELOCITY);
            m_mapDataTags.Add("[MaxXVelocity]", DATATAGS.DATATAG_ID_MAXXVELOCITY);
            m_mapDataTags.Add("[MaxYVelocity]", DATATAGS.DATATAG_ID_MAXYVELOCITY);
            m_mapDataTags.Add("[FrictionX]", DATATAGS.DATATAG_ID_FRICTIONX);
            m_mapDataTags.Add("[FrictionY]", DATATAGS.DATATAG_ID_FRICTIONY);
            m_mapDataTags.Add("[DefaultScale]", DATATAGS.DATATAG_ID_DEFAULTSCALE);
            m_mapDataTags.Add("[Origin]", DATATAGS.DATATAG_ID_ORIGIN);
            m_mapDataTags.Add("[ShowTrails]", DATATAGS.DATATAG_ID_SHOWTRAILS);
            m_mapDataTags.Add("[Scale]", DATATAGS.DATATAG_ID_SCALE);
            m_mapDataTags.Add("[ForceTintColor]", DATATAGS.DATATAG_ID_FORCETINTCOLOR);
            m_mapDataTags.Add("[Texture]", DATATAGS.DATATAG_ID_TEXTURE);
            m_mapDataTags.Add("[TextureRect]", DATATAGS.DATATAG_ID_TEXTURERECT);
            m_mapDataTags.Add("[SetBoundingBoxUsingOffsets]", DATATAGS.DATATAG_ID_SETBOUNDINGOFFSETS);
            m_mapDataTags.Add("[MaxHealth]", DATATAGS.DATATAG_ID_MAXHEALTH);
            m_mapDataTags.Add("[OBJTOSPAWNONDEATH]", DATATAGS.DATATAG_ID_OBJTOSPAWNONDEATH);
            m_mapDataTags.Add("[PreferedObjectLayer]", DATATAGS.DATATAG_ID_PREFEREDOBJLAYER);
            m_mapDataTags.Add("[OnDeathParticle]", DATATAGS.DATATAG_ID_ONDEATHPARTICLE);       
            m_mapDataTags.Add("[OnHitParticle]", DATATAGS.DATATAG_ID_ONHITPARTICLE);
            m_mapDataTags.Add("[TileSpan]", DATATAGS.DATATAG_ID_TILESPAN);
            m_mapDataTags.Add("[TileType]", DATATAGS.DATATAG_ID_TILETYPE);
            m_mapDataTags.Add("[IgnoreReboundOnFinalHit]", DATATAGS.DATATAG_ID_IGNOREREBOUNDONFINALHIT);
            m_mapDataTags.Add("[OBJECTRULE]", DATATAGS.DATATAG_ID_OBJECTRULE);
            m_mapDataTags.Add("[SUBOBJECT]", DATATAGS.DATATAG_ID_SUBOBJECT);
            m_mapDataTags.Add("[SPRITEPACKDEF]", DATATAGS.DATATAG_ID_SPRITEPACKDEF);
            m_mapDataTags.Add("[ACTION]", DATATAGS.DATATAG_ID_ACTION);
            m_mapDataTags.Add("[End]", DATATAGS.DATATAG_ID_END);
        }

       
    }
}
