/*
 * Wraps the XNA audio objects for music, event cues and pooled sound effects behind static calls.
 * Init loads the audio engine, wave bank and sound bank and turns music and sound effects on.
 * Before Init, PlayMusic and PlayEventCue return false and playSingleSound does nothing, because
 * their null checks find no bank or engine. Music and event cues come from the sound bank, while
 * playSingleSound loads effects through LWFileManager's content manager and keeps a per-name list
 * of instances to reuse.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;

namespace DraroNix
{
    public static class LWSoundsystem
    {
        private static AudioEngine m_audioEngine;
        private static WaveBank m_waveBank;
        private static SoundBank m_soundBank;

        private static Cue m_cueMusic;
        private static Cue m_cueEventCue;

        private static string m_strCurMusic;

        /// <summary>
        /// Counts instances created by playSingleSound across all effect names; it is only ever
        /// increased.
        /// </summary>
        private static int m_intSoundEffectInstancesCount;
        
        private static bool m_bMusicEnabled;
        public static bool MusicEnabled
        {
            get { return m_bMusicEnabled; }
        }
                
        private static bool m_bSoundFXEnabled;
        public static bool SoundFXEnabled
        {
            get { return m_bSoundFXEnabled; }
        }

        /// <summary>
        /// Keyed by the content name passed to playSingleSound; each list holds every instance made
        /// for that effect.
        /// </summary>
        private static Dictionary<string, List<SoundEffectInstance>> m_mapSingleInstancesCache;


        public static void Init( string strAudioEngineFilename, string strWaveBankFilename, string strSoundBankFilename )
        {
            m_audioEngine = new AudioEngine( strAudioEngineFilename );
            m_waveBank = new WaveBank( m_audioEngine, strWaveBankFilename );
            m_soundBank = new SoundBank( m_audioEngine, strSoundBankFilename );
            m_cueMusic = null;
            m_cueEventCue = null;
            m_strCurMusic = "";

            m_mapSingleInstancesCache = new Dictionary<string, List<SoundEffectInstance>>();

            m_bMusicEnabled = true;
            m_bSoundFXEnabled = true;
        }

        /// <summary>
        /// Toggling only changes the flag; music already playing keeps playing until StopMusic is
        /// called.
        /// </summary>
        public static bool ToggleMusic()
        {
            m_bMusicEnabled = !m_bMusicEnabled;
            return m_bMusicEnabled;
        }

        public static bool ToggleSoundFX()
        {
            m_bSoundFXEnabled = !m_bSoundFXEnabled;
            return m_bSoundFXEnabled;
        }

        public static bool PlayMusic( string strCueNameIn )
        {
            if( strCueNameIn == "" || m_soundBank == null || m_bMusicEnabled == false )
            {
                return false;
            }

            // Asking for the cue that is already current does nothing and returns false, so a
            // repeated request does not restart the track.
            if( m_strCurMusic == strCueNameIn )
            {
                // Already playing this cue
                return false;
            }

            StopMusic();

            m_cueMusic = m_soundBank.GetCue( strCueNameIn );
            if( m_cueMusic != null )
            {
                m_cueMusic.Play();
                m_strCurMusic = strCueNameIn;
                return true;
            }

            return false;
        }

        public static void StopMusic()
        {
            if( m_cueMusic != null )
            {
                // Stopping clears the current name but keeps the cue reference, so a later
                // PlayMusic with the same name is no longer treated as already playing.
                m_cueMusic.Stop( AudioStopOptions.AsAuthored );
                m_strCurMusic = "";
            }
        }

        public static bool PlayEventCue( string strCueNameIn )
        {
            // Event cues are gated by the music setting, not the sound-effect one.
            if( m_soundBank == null || m_bMusicEnabled == false )
            {
                return false;
            }

            // Each call replaces the stored cue, so StopEventCue reaches only the most recent
            // event cue.
            m_cueEventCue = m_soundBank.GetCue( strCueNameIn );
            if( m_cueEventCue != null )
            {
                m_cueEventCue.Play();
                return true;
            }

            return false;
        }

        public static void StopEventCue()
        {
            if( m_cueEventCue != null )
            {
                m_cueEventCue.Stop( AudioStopOptions.AsAuthored );
            }
        }
        
        //
        // Play a sound effect loaded through the content manager
        //
        public static void playSingleSound( string strSoundEffectIn )
        {
            if( m_audioEngine == null || m_bSoundFXEnabled == false )
            {
                return;
            }

            

            SoundEffect se = LWFileManager.ContentManager.Load<SoundEffect>( strSoundEffectIn );

            List<SoundEffectInstance> aInstances;
            if( m_mapSingleInstancesCache.ContainsKey( strSoundEffectIn ) == false )
            {
                aInstances = new List<SoundEffectInstance>( 10 );
                m_mapSingleInstancesCache[strSoundEffectIn] = aInstances;
            }
            else
            {
                aInstances = m_mapSingleInstancesCache[strSoundEffectIn];
            }

            int i;
            SoundEffectInstance inst;
            // The first instance found in the Stopped state is restarted; playing or paused
            // instances are passed over, so overlapping calls for one effect each get their own
            // instance.
            for( i = 0; i < aInstances.Count; i++ )
            {
                inst = aInstances[i];
                if( inst.State == SoundState.Stopped )
                {
                    // Every effect plays at volume 0.2, whether the instance is reused or new.
                    inst.Volume = 0.2f;
                    inst.Play();
                    return;
                }
            }

            // When every instance is busy, a new one is created and added, so the list never
            // shrinks.
            SoundEffectInstance seNew = se.CreateInstance();
            m_mapSingleInstancesCache[strSoundEffectIn].Add( seNew );
            seNew.Volume = 0.2f;
            seNew.Play();

            m_intSoundEffectInstancesCount++;

        }   // end playSingleSound()


        public static void PlaySFX_Jump()
        {
            // Results 0 through 5 pick the first six jump sounds, and any other result picks the
            // seventh.
            int iRandom = LWRandomizer.GetRandomNumber( 7, 1 );
            if( iRandom == 0 )
            {
                playSingleSound( "Audio/ES7_SFX_Jump_1" );
            }
            else if( iRandom == 1 )
            {
                playSingleSound( "Audio/ES7_SFX_Jump_2" );
            }
            else if( iRandom == 2 )
            {
                playSingleSound( "Audio/ES7_SFX_Jump_3" );
            }
            else if( iRandom == 3 )
            {
                playSingleSound( "Audio/ES7_SFX_Jump_4" );
            }
            else if( iRandom == 4 )
            {
                playSingleSound( "Audio/ES7_SFX_Jump_5" );
            }
            else if( iRandom == 5 )
            {
                playSingleSound( "Audio/ES7_SFX_Jump_6" );
            }
            else
            {
                playSingleSound( "Audio/ES7_SFX_Jump_7" );
            }
        }

    }   // end class LWSoundsystem

}   // end namespace DraroNix
