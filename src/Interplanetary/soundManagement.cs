using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;


using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Interplanetary
{
    //list of audio enums used for playSound
    enum AudioEnum
    {
        RailGunFireing = 0,
        ProjectileHit = 1,
        LockTarget = 2
    }

    //list of music enums used for playMusic
    enum MusicEnum
    {
        /// <summary>
        /// GameMusic is also its index in musicList, so it must stay 0.
        /// </summary>
        NoMusic = 1,
        GameMusic = 0
    }

    //list of music player values shown by GetMusicDebugInfo
    enum MusicPlayerDebugInfo
    {
        PlayStatus = 0,
        CurrentTrackPosition = 1,
        Volume = 2,
        LoopStatus = 3
    }

    /// <summary>
    /// Loads the effects and one song, plays effects at the clamped sound volume, and fades music
    /// out when the track changes.
    /// </summary>
    class SoundManager
    {
        private List<SoundEffect> soundList = new List<SoundEffect>();//sound list of sound assets loaded
        /// <summary>
        /// One instance per effect, indexed by AudioEnum value, so each effect plays as a single
        /// voice.
        /// </summary>
        private List<SoundEffectInstance> soundInstanceList = new List<SoundEffectInstance>();

        private List<Song> musicList = new List<Song>();//music list of sound assets loaded

        //trying to play a sound that is not offered with the sound activated brings a crash so we need to do some checks
        private bool isSoundsActive = true;
        
        
        /// <summary>
        /// Starts as NoMusic, so the first request for GameMusic counts as a change.
        /// </summary>
        private MusicEnum CurrentSong = MusicEnum.NoMusic;
       
        private float masterVolume = 1f;
        private float masterSoundVolume;


        private double retryTimer = 0;
        private bool m_playing;
        private bool m_triedAndFailed = false;
  
        //Used to pick the index of music from the musicList after a song is finished.
        private int musicIndex = 0;
        private TimeSpan songDuration;
        private bool changeMusicTrack = false;
        private bool loopEnabled = false;
       
        //Testing option is useful to reduce noise without affecting the functionality of the code.
        public bool tempMusicOn = true;

        /// <summary>
        /// This sets up the SoundManager class
        /// </summary>
        /// <param name="content">The ContentManager to use to load all content</param>
        public void InitAudioManager(ContentManager content)
        {
            //must match order of music list enum
            musicList.Add(content.Load<Song>("Sound/GameMusic"));

            //must match order of sound list enum
            soundList.Add(content.Load<SoundEffect>("Sound/RGFire"));
            soundList.Add(content.Load<SoundEffect>("Sound/RGHit"));
            soundList.Add(content.Load<SoundEffect>("Sound/LockTarget"));

            for (int i = 0; i < soundList.Count; i++)
            {
                soundInstanceList.Add(soundList[i].CreateInstance());
            }
            
        }
        public void SoundUpdate()
        {
            // Uses the active flag left by the last playSound. LockTarget's volume is set only
            // when it plays.
            masterSoundVolume = MathHelper.Clamp(settings.soundVolume, 0f, 1f);
            if (isSoundsActive)
            {
                soundInstanceList[(int)AudioEnum.RailGunFireing].Volume = masterSoundVolume;
                soundInstanceList[(int)AudioEnum.ProjectileHit].Volume = masterSoundVolume;

            }
            
        }



        /// <summary>
        /// Plays the given sound effect
        /// </summary>
        public void playSound(AudioEnum sound)
        {
            //(Added 0.0.2) - Make sure sound master volume is between 0.0f and 1.0f
            masterSoundVolume = MathHelper.Clamp(settings.soundVolume, 0f, 1f);
            // Zero volume disables every effect until a later call sees a positive volume.
            if (masterSoundVolume > 0.0f)
            {
                isSoundsActive = true;
            }
            else { isSoundsActive = false; }
            

            if (isSoundsActive)
            {
                //(Added 0.0.4)- Changed these magic numbers into enums
                if (sound == AudioEnum.RailGunFireing)
                {
                    soundInstanceList[(int)AudioEnum.RailGunFireing].Volume = masterSoundVolume;
                    soundInstanceList[(int)AudioEnum.RailGunFireing].Play();
                }

                if(sound == AudioEnum.ProjectileHit) 
                {
                    soundInstanceList[(int)AudioEnum.ProjectileHit].Volume = masterSoundVolume;
                    soundInstanceList[(int)AudioEnum.ProjectileHit].Play();
                }
                if (sound == AudioEnum.LockTarget)
                {
                    soundInstanceList[(int)AudioEnum.LockTarget].Volume = masterSoundVolume;
                    soundInstanceList[(int)AudioEnum.LockTarget].Play();

                }
            }
        
        }

        /// <summary>
        /// Music step for each call: fades out after a track change, then starts GameMusic once the
        /// player has stopped.
        /// </summary>
        public void MusicUpdate()
        {
            if (settings.musicVolume > 0.0f)
            {

           
                if (MediaPlayer.GameHasControl)
                {
                    try
                    {
                        //(Added 0.0.2)- Fading out the music when changing tracks
                        //REASON: Without this the music will just cut off
                        if (changeMusicTrack)
                        {
                            if (MediaPlayer.Volume > 0)
                            {
                                // From full volume the fade takes about 20 calls.
                                MediaPlayer.Volume -= 0.05f;
                            }
                            if (MediaPlayer.Volume == 0)
                            {
                                MediaPlayer.Stop();
                                MediaPlayer.Volume = masterVolume;
                                // Lets the check below start the new track once, now that the
                                // player is stopped.
                                loopEnabled = true;
                                changeMusicTrack = false;
                            }
                        }
                        else
                        {
                            //Sets music Volume here, this allows the volume to be updated at any time
                            MediaPlayer.Volume = masterVolume;
                        }

                        // Only GameMusic is restarted, so NoMusic leaves the player silent after
                        // the fade.
                        if (MediaPlayer.State == MediaState.Stopped && changeMusicTrack == false && CurrentSong == MusicEnum.GameMusic && loopEnabled == true)
                        {
                            MediaPlayer.Play(musicList[(int)MusicEnum.GameMusic]);


                            // MediaPlayer.IsRepeating loops the song from here; playing it again would hang its stream.
                            loopEnabled = false;
                        }
                    }
                    catch
                    {   
                        // Any player error zeroes the music setting, so later calls skip the
                        // player.
                        m_triedAndFailed = true;
                        settings.musicVolume = 0.0f;
                    }
                }
            }
            else 
            {
                // Zero music volume stops playback on every call rather than only muting.
                MediaPlayer.Stop();
            }

            if (m_triedAndFailed)
            {
                m_triedAndFailed = false;
            }
        }

        /// <summary>
        /// Only records the request. The song starts in MusicUpdate after the fade, and asking for
        /// the current song does nothing.
        /// </summary>
        public void playMusic(MusicEnum music, bool loop)
        {
            if (CurrentSong != music)
            {  
                CurrentSong = music;
                if (settings.musicVolume > 0.0f)
                {
                    try
                    {
                        if (MediaPlayer.GameHasControl)
                        {
                            changeMusicTrack = true;
                            // Set before the new song starts, so it applies to whatever plays
                            // next.
                            MediaPlayer.IsRepeating = loop;
                        }
                    }
                    catch
                    {
                        m_triedAndFailed = true;
                        settings.musicVolume = 0.0f;
                    }
                }
            }
        }

        public void ToggleMusicPause()
        {
            //(Added 0.0.2)- Added play and pause functionality, used for All music
            if (MediaPlayer.State == MediaState.Playing)
            {
                MediaPlayer.Pause();
            }
            else
            {
                MediaPlayer.Resume();
            }
        }

        public void ToggleLooping()
        {
            //(Added0.0.2)- Added looping toggle functionality, used for All music    
            if (MediaPlayer.IsRepeating == true)
            {
                MediaPlayer.IsRepeating = false;
            }
            else
            {
                MediaPlayer.IsRepeating = true;
            }
        }

        public void stopMusic()
        {
            //(Added 0.0.2)- Added stop music state
            if (MediaPlayer.State == MediaState.Playing)
            {
                MediaPlayer.Stop();
            }
        }

        /// <summary>
        /// Clamped to 0 to 1. The next MusicUpdate applies it unless a fade is running.
        /// </summary>
        public float GetSetMusicVolume
        {
            get { return masterVolume; }
            set { masterVolume = MathHelper.Clamp(value, 0f, 1f); }
        }


        /// <summary>
        /// Returns the chosen player value as text. LoopStatus falls to the default case.
        /// </summary>
        public string GetMusicDebugInfo(MusicPlayerDebugInfo state)
        {
            switch (state)
            {
                case MusicPlayerDebugInfo.PlayStatus:
                    {
                        return "" + MediaPlayer.State;
                    }
                // 65 seconds prints as 1:5.
                case MusicPlayerDebugInfo.CurrentTrackPosition:
                    {
                        //(Added 0.0.2)- Minutes and Seconds added to music Position, used for All music
                        return MediaPlayer.PlayPosition.Minutes + ":" + MediaPlayer.PlayPosition.Seconds;
                    }
                case MusicPlayerDebugInfo.Volume:
                    {
                        return "" + masterVolume;
                    }
                default:
                    {
                        return "" + MediaPlayer.IsRepeating;
                    }
            }
        }
    }
}
