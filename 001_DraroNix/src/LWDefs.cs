/*
 * Holds the engine's shared constants: string tags for layers, object rules, modifiers and AI
 * data, plus enums for directions, game states, input sources and object kinds. The string and int
 * fields have no initializers, so they stay null or 0 until Init assigns them. Init therefore has
 * to run before anything reads them, including LWUIStatusBar's constructor, which copies
 * INVALID_DATA. GetDirectionFromString turns a direction's enum name into its DIRECTIONS value as
 * an int.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DraroNix
{
   public static class LWDefs
   {
      /// <summary>
      /// Becomes -1 in Init and serves as the 'not set' value, e.g. for every size and value field
      /// of a new LWUIStatusBar.
      /// </summary>
      public static int INVALID_DATA;

      //Standard tilemap layer names
      public static string TILEMAP_LAYER_FAR_BG;
      public static string TILEMAP_LAYER_NEAR_BG;
      public static string TILEMAP_LAYER_MAIN;
      public static string TILEMAP_LAYER_FG;
      public static string TILEMAP_LAYER_NONE;

      //Standard object layer names
      public static string GAMEOBJ_LAYER_PLAYER;
      public static string GAMEOBJ_LAYER_ENEMY;
      public static string GAMEOBJ_LAYER_PICKUP;
      public static string GAMEOBJ_LAYER_BULLET;

      //ECA Rule Conditions
      public static string OBJRULE_ON_HIT_PLAYER;
      /// <summary>
      /// Each condition field holds the same text as its own name minus the OBJRULE_ prefix, e.g.
      /// "ON_HIT_ENEMY".
      /// </summary>
      public static string OBJRULE_ON_HIT_ENEMY;
      public static string OBJRULE_ON_HIT_BULLET;
      public static string OBJRULE_ON_HIT_BLOCKED_TILE;
      public static string OBJRULE_ON_ATTACHMENT_COUNTDOWN_EXPIRES;

      //Common modifier names
      public static string MODIFIER_ADD_TO_PLAYER_INVENTORY;
      /// <summary>
      /// Modifier names likewise equal their field name minus the MODIFIER_ prefix, with no
      /// brackets.
      /// </summary>
      public static string MODIFIER_ATTACH_TO_HIT_OBJECT;
      public static string MODIFIER_UNATTACH;
      public static string MODIFIER_ADJUST_HP;

      //Common modifier data tags
      public static string MOD_DATA_HIDE_SELF;
      public static string MOD_DATA_UNHIDE_SELF; //If target obj has Unhidden, destroy it & remake it from template in 'Hidden' state - used for items that respawn after time
      /// <summary>
      /// Modifier data tags carry square brackets, e.g. "[AttachmentCountdown]", unlike the bare
      /// condition and modifier names above.
      /// </summary>
      public static string MOD_DATA_ATTACHMENT_COUNTDOWN;
      public static string MOD_DATA_MOVE_TO_OBJ_LAYER;

      //Enemy AI power definition tags
      public static string AILOGIC_TARGET_PLAYER_OBJECTS;
      /// <summary>
      /// AI logic names are bare text like "PATROL", while the AIRULE_DATA_ tags below are
      /// bracketed like the modifier data tags.
      /// </summary>
      public static string AILOGIC_PATROL;

      //Data Pool tags
      public static string AIRULE_DATA_PATROL_MAX_X_OFFSET;
      public static string AIRULE_DATA_PATROL_MIN_X_OFFSET;
      public static string AIRULE_DATA_ONLY_PATROL_X_AXIS;
      public static string AIRULE_DATA_REROUTE_IF_ABOUT_TO_FALL;
      public static string AIRULE_DATA_PATROL_STYLE;
      public static string AIRULE_DATA_IGNORE_LOS;
      public static string AIRULE_DATA_ATTACK_LIKELIHOOD;
      public static string AIRULE_DATA_RANDOM_PAUSE_LIKELIHOOD;
      public static string AIRULE_DATA_IDLE_PAUSE_MAX;
      public static string AIRULE_DATA_IDLE_PAUSE_MIN;
      public static string AIRULE_DATA_RETURN_TO_SPAWN_POINT;

      /// <summary>
      /// DEFAULT is 0, so an int left at its default value reads as DEFAULT.
      /// </summary>
      public enum COLLISION_BEHAVIORS
      {
         DEFAULT = 0,
         REBOUND,
      }

      /// <summary>
      /// COUNT comes out as 4 and counts the values before it, INVALID included.
      /// </summary>
      public enum COMBO_STATUS
      {
         INVALID = 0,
         BROKEN,
         INCOMPLETE,
         COMPLETE,

         COUNT
      }

      /// <summary>
      /// Headings are numbered 1 to 8 clockwise from NORTH, so adding or subtracting 1 turns by 45
      /// degrees. LWDirectionCalculator relies on this and wraps 9 back to 1 and 0 to 8. DEFAULT
      /// (0) is not a heading, and COUNT (9) doubles as the 'no direction' result.
      /// </summary>
      public enum DIRECTIONS
      {
         DEFAULT = 0,
         NORTH = 1,
         NORTH_EAST = 2,
         EAST = 3,
         SOUTH_EAST = 4,
         SOUTH = 5,
         SOUTH_WEST = 6,
         WEST = 7,
         NORTH_WEST = 8,
         COUNT = 9,
      }

      public enum EDITOR_MODE
      {
         DISABLED = 0,
         ENABLED,
         PICK_SIMPLE_TILE, //In ENABLED, mouseclicks can affect the scene. In this state, just picks a simple tile for use with Brush.

         COUNT
      }

      /// <summary>
      /// PREGAME_COUNTDOWN is 0, so a status left at its default value reads as the countdown
      /// stage; COUNT is 6.
      /// </summary>
      public enum GAMEPLAY_STATUS
      {
         PREGAME_COUNTDOWN = 0,
         IN_PROGRESS,
         POSTGAME_VICTORY,
         POSTGAME_STATS,
         DEFEAT,
         UNKNOWN,

         COUNT
      }

      /// <summary>
      /// The four controller slots take values 0 to 3, ahead of KEYBOARD (4) and INVALID (5).
      /// </summary>
      public enum INPUT_TYPE
      {
        CONTROLLER_1 = 0,
        CONTROLLER_2,
        CONTROLLER_3,
        CONTROLLER_4,
        KEYBOARD,
        INVALID,

        COUNT
      }

      /// <summary>
      /// OBJECT_TYPE_COUNT comes out as 6, the number of object kinds listed before it.
      /// </summary>
      public enum OBJECT_TYPES
      {
         BASIC_OBJ = 0,
         GAME_OBJ,
         SIDESCROLLER_OBJ,
         TILEMAP_OBJ,
         STRETCH_OBJ,
         CAMERA_OBJ,

         OBJECT_TYPE_COUNT //Must be after the last object type
      }

      /// <summary>
      /// NONE is 0, and the four ADJUST_ values follow in top, bottom, left, right order, the same
      /// order and numbers as the SLIDE_ values of SCENELOADER_TRANSITION.
      /// </summary>
      public enum SCENELOADER_PLAYER_REPOSITION
      {
         NONE = 0,
         ADJUST_TOP,
         ADJUST_BOTTOM,
         ADJUST_LEFT,
         ADJUST_RIGHT,

         COUNT
      }

      public enum SCENELOADER_TRANSITION
      {
         NONE = 0,
         SLIDE_UP,
         SLIDE_DOWN,
         SLIDE_LEFT,
         SLIDE_RIGHT,

         COUNT
      }

      /// <summary>
      /// Sides run clockwise from TOP (1) to LEFT (4), with INVALID as 0; this order differs from
      /// the ADJUST_ order above.
      /// </summary>
      public enum SIDE_OF_RECTANGLE
      {
         INVALID = 0,
         TOP,
         RIGHT,
         BOTTOM,
         LEFT,

         COUNT
      }

      /// <summary>
      /// Assigns every constant; calling it again just rewrites the same values.
      /// </summary>
      public static void Init()
      {
         INVALID_DATA = -1;

         TILEMAP_LAYER_FAR_BG = "FarBG";
         TILEMAP_LAYER_NEAR_BG = "NearBG";
         TILEMAP_LAYER_MAIN = "Main";
         TILEMAP_LAYER_FG = "FG";
         TILEMAP_LAYER_NONE = "";

         GAMEOBJ_LAYER_PLAYER = "Player";
         GAMEOBJ_LAYER_ENEMY = "Enemy";
         GAMEOBJ_LAYER_PICKUP = "Pickup";
         GAMEOBJ_LAYER_BULLET = "Bullet";

         OBJRULE_ON_HIT_PLAYER = "ON_HIT_PLAYER";
         OBJRULE_ON_HIT_ENEMY = "ON_HIT_ENEMY";
         OBJRULE_ON_HIT_BULLET = "ON_HIT_BULLET";
         OBJRULE_ON_HIT_BLOCKED_TILE = "ON_HIT_BLOCKED_TILE";
         OBJRULE_ON_ATTACHMENT_COUNTDOWN_EXPIRES = "ON_ATTACHMENT_COUNTDOWN_EXPIRES";

         MODIFIER_ADD_TO_PLAYER_INVENTORY = "ADD_TO_PLAYER_INVENTORY";
         MODIFIER_ATTACH_TO_HIT_OBJECT = "ATTACH_TO_HIT_OBJECT";
         MODIFIER_UNATTACH = "UNATTACH";
         MODIFIER_ADJUST_HP = "ADJUST_HP";

         MOD_DATA_HIDE_SELF = "[HideSelf]";
         MOD_DATA_UNHIDE_SELF = "[UnhideSelf]";
         MOD_DATA_ATTACHMENT_COUNTDOWN = "[AttachmentCountdown]";
         MOD_DATA_MOVE_TO_OBJ_LAYER = "[MoveToObjectLayer]";

         AILOGIC_TARGET_PLAYER_OBJECTS = "TARGET_PLAYER_OBJECTS";
         AILOGIC_PATROL = "PATROL";

         AIRULE_DATA_PATROL_MAX_X_OFFSET = "[PatrolMaxXOffset]";
         AIRULE_DATA_PATROL_MIN_X_OFFSET = "[PatrolMinXOffset]";
         AIRULE_DATA_ONLY_PATROL_X_AXIS = "[OnlyPatrolXAxis]";
         AIRULE_DATA_REROUTE_IF_ABOUT_TO_FALL = "[RerouteIfAboutToFall]";
         AIRULE_DATA_PATROL_STYLE = "[PatrolStyle]";
         AIRULE_DATA_IGNORE_LOS = "[IgnoreLos]";
         AIRULE_DATA_ATTACK_LIKELIHOOD = "[AttackLikelihood]";
         AIRULE_DATA_RANDOM_PAUSE_LIKELIHOOD = "[RandomPauseLikelihood]";
         AIRULE_DATA_IDLE_PAUSE_MAX = "[IdlePauseMax]";
         AIRULE_DATA_IDLE_PAUSE_MIN = "[IdlePauseMin]";
         AIRULE_DATA_RETURN_TO_SPAWN_POINT = "[ReturnToSpawnPoint]";
      }

      /// <summary>
      /// Matches the exact, case-sensitive enum name, e.g. "SOUTH_WEST" gives 6; "south_west", null
      /// or any other text falls through to COUNT (9).
      /// </summary>
      public static int GetDirectionFromString(string strIn)
      {
         if (strIn == "DEFAULT")
            return (int)DIRECTIONS.DEFAULT;
         else if (strIn == "NORTH")
            return (int)DIRECTIONS.NORTH;
         else if (strIn == "NORTH_EAST")
            return (int)DIRECTIONS.NORTH_EAST;
         else if (strIn == "EAST")
            return (int)DIRECTIONS.EAST;
         else if (strIn == "SOUTH_EAST")
            return (int)DIRECTIONS.SOUTH_EAST;
         else if (strIn == "SOUTH")
            return (int)DIRECTIONS.SOUTH;
         else if (strIn == "SOUTH_WEST")
            return (int)DIRECTIONS.SOUTH_WEST;
         else if (strIn == "WEST")
            return (int)DIRECTIONS.WEST;
         else if (strIn == "NORTH_WEST")
            return (int)DIRECTIONS.NORTH_WEST;
         return (int)DIRECTIONS.COUNT; //Should never reach; just needs to return something
      }
   }
}
