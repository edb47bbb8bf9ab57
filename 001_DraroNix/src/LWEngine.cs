/*
 * Starts the engine's subsystems in order and keeps reusable object pools. Init hands the content
 * manager to LWFileManager, initializes the libraries and the InitDataTags tables, then pre-builds
 * 300 basic, 10 tilemap, 500 game and 500 sidescroller objects. For basic, game and sidescroller
 * objects, the Get methods take the front object of their list and rebind it to a scene, name and
 * template, or construct a new object when the list is empty. The matching Return methods clear
 * the object, mark it destroyed and append it to the back. Init must be called before any pool
 * method, since the lists are created there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using DraroNix.AI;

namespace DraroNix
{

    public static class LWEngine
    {
        private static List<LWBasicObject> g_aBasicObjectPool;
        private static List<LWGameObject> g_aGameObjectPool;
        private static List<LWSidescrollerObject> g_aSidescrollerObjectPool;
        private static List<LWTilemapObject> g_aTilemapObjectPool;

        private static bool g_bDebugMode_LeadPlayerControlsAllPlayers;
        public static bool DebugMode_LeadPlayerControlsAllPlayers
        {
            get { return g_bDebugMode_LeadPlayerControlsAllPlayers; }
            set { g_bDebugMode_LeadPlayerControlsAllPlayers = value; }
        }

        private static bool g_bDebugMode_TakingMarketingVideo;
        public static bool DebugMode_TakingMarketingVideo
        {
            get { return g_bDebugMode_TakingMarketingVideo; }
            set { g_bDebugMode_TakingMarketingVideo = value; }
        }

        public static void Init( ContentManager contentManagerIn )
        {

            LWDefs.Init();
            LWFileManager.Init();
            LWFileManager.ContentManager = contentManagerIn;

            LWUIManager.Init();
            LWSpritePackLibrary.Init();
            LWObjectTemplateLibrary.Init();
            LWInputHandler.Init();
            LWRandomizer.Init();
            LWGameplaySession.Init();

            LWModifierDef.InitDataTags();
            LWPrereq.InitDataTags();
            LWObjectRule.InitDataTags();
            LWObjectAction.InitDataTags();
            LWObjectTemplate.InitDataTags();
            LWSpritePack.InitDataTags();
            LWSpriteState.InitDataTags();
            LWTilemapObject.InitDataTags();

            // Initialize AI-related libraries and tags
            LWAIRulesetLibrary.Init();
            LWAIRuleset.InitDataTags();
            // LWAIRule and LWAIMotivation parse against static tag tables that stay null until
            // these calls, and LWWeaponDef.Init also creates the weapon registry its constructor
            // writes into.
            LWAIRule.InitDataTags();
            LWAIMotivation.InitDataTags();
            LWWeaponDef.Init();


            g_aBasicObjectPool = new List<LWBasicObject>();
            g_aGameObjectPool = new List<LWGameObject>();
            g_aSidescrollerObjectPool = new List<LWSidescrollerObject>();
            g_aTilemapObjectPool = new List<LWTilemapObject>();
            // Pooled objects are built with a null scene and an empty name; they get real values
            // only when handed out by a Get method.
            for( int v = 0; v < 300; v++ )
            {
                g_aBasicObjectPool.Add( new LWBasicObject( null, "" ) );
            }

            for( int v = 0; v < 10; v++ )
            {
                g_aTilemapObjectPool.Add( new LWTilemapObject( null, "", null, null ) );
            }

            for( int v = 0; v < 500; v++ )
            {
                g_aGameObjectPool.Add( new LWGameObject( null, "" ) );
                g_aSidescrollerObjectPool.Add( new LWSidescrollerObject( null, "", null ) );
            }

            // Both debug flags start off on every Init.
            g_bDebugMode_LeadPlayerControlsAllPlayers = false;
            g_bDebugMode_TakingMarketingVideo = false;
        }

        public static LWBasicObject GetBasicObjectFromPool( LWGameScene parentGameSceneIn, string strInternalNameIn, LWObjectTemplate templateIn )
        {
            // When all pre-built objects are out, a fresh object is constructed with the template
            // itself instead of being taken from the list; handing it back through
            // ReturnBasicObjectToPool grows the list past its starting size.
            if( g_aBasicObjectPool.Count() == 0 )
            {
                return new LWBasicObject( parentGameSceneIn, strInternalNameIn, templateIn );
            }
            else
            {
                // Objects leave from the front and return to the back, so the one returned longest
                // ago is reused first.
                LWBasicObject objRet = g_aBasicObjectPool[0];
                g_aBasicObjectPool.RemoveAt( 0 );

                objRet.SetParentGameScene( parentGameSceneIn );
                objRet.InternalName = strInternalNameIn;
                // A reused object gets the template by its InternalName, while a new one gets the
                // template object, so templateIn must be non-null on this path.
                objRet.SetObjectTemplate( templateIn.InternalName );
                objRet.SetIsDestroyed( false );
                objRet.GetObjectType();
               

                return objRet;
            }
        }

        public static void ReturnBasicObjectToPool( LWBasicObject objIn )
        {
            // Basic objects are reset with Clear, while game and sidescroller objects use
            // ClearAll; each is marked destroyed before going back to its list.
            objIn.Clear();
            objIn.SetIsDestroyed();
            g_aBasicObjectPool.Add( objIn );
        }

        public static int GetBasicObjectPoolCount()
        {
            return g_aBasicObjectPool.Count();
        }
        
        public static LWGameObject GetGameObjectFromPool( LWGameScene parentGameSceneIn, string strInternalNameIn, LWObjectTemplate templateIn )
        {
            if( g_aGameObjectPool.Count() == 0 )
            {
                return new LWGameObject( parentGameSceneIn, strInternalNameIn, templateIn );
            }
            else
            {
                LWGameObject objRet = g_aGameObjectPool[0];
                g_aGameObjectPool.RemoveAt( 0 );

                objRet.SetParentGameScene( parentGameSceneIn );
                objRet.InternalName = strInternalNameIn;
                objRet.SetObjectTemplate( templateIn.InternalName );
                objRet.SetIsDestroyed( false );
                objRet.GetObjectType();


                return objRet;
            }
        }

        public static void ReturnGameObjectToPool( LWGameObject objIn )
        {
            objIn.ClearAll();
            objIn.SetIsDestroyed();
            g_aGameObjectPool.Add( objIn );
        }

        public static LWSidescrollerObject GetSidescrollerObjectFromPool( LWGameScene parentGameSceneIn, string strInternalNameIn, LWObjectTemplate templateIn )
        {
            if( g_aSidescrollerObjectPool.Count() == 0 )
            {
                return new LWSidescrollerObject( parentGameSceneIn, strInternalNameIn, templateIn );
            }
            else
            {
                LWSidescrollerObject objRet = g_aSidescrollerObjectPool[0];
                g_aSidescrollerObjectPool.RemoveAt( 0 );

                objRet.SetParentGameScene( parentGameSceneIn );
                objRet.InternalName = strInternalNameIn;
                objRet.SetObjectTemplate( templateIn.InternalName );
                objRet.SetIsDestroyed( false );
                objRet.GetObjectType();


                return objRet;
            }
        }

        public static void ReturnSidescrollerObjectToPool( LWSidescrollerObject objIn )
        {
            // Sidescroller objects also get their tilemap hit check set to false before being
            // cleared and pooled.
            objIn.SetHitCheckTilemapParent( false );
            objIn.ClearAll();
            objIn.SetIsDestroyed();
            g_aSidescrollerObjectPool.Add( objIn );
        }

        public static LWTilemapObject GetTilemapObjectFromPool( LWGameScene parentGameSceneIn, string strInternalNameIn, LWObjectTemplate templateIn, LWTilemap tilemapIn )
        {
            return new LWTilemapObject( parentGameSceneIn, strInternalNameIn, templateIn, tilemapIn );
        }

        public static void ReturnTilemapObjectToPool( LWTilemapObject objIn )
        {
        }

        public static int GetTilemapObjectPoolCount()
        {
            return g_aTilemapObjectPool.Count();
        }

    }   // end class LWEngine

}   // end namespace DraroNix
