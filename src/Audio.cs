/*
 * Wraps the XACT audio engine for the game. Init loads the engine settings, wave bank and sound
 * bank, then prepares one ready cue for each Sounds value whose position has a name in
 * m_SoundNames. Play starts that cue, records it in PlayList and puts a fresh cue in its place, so
 * the same sound can overlap itself. Stop, StopAllExcept, PauseAll, ResumePaused and
 * StopAmbientSounds act only on cues held in PlayList. Init must run before any Play, and Update
 * should be called every frame so the engine keeps advancing its cues.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PRIRATIX;

namespace PRIRATIX
{
    public class Audio
    {
        #region Sound param structs

        /// <summary>
        /// Carries a sound and its volume through EventScheduler, whose callback receives a single
        /// object.
        /// </summary>
        private class ScheduledSound
        {
            internal float Volume;
            internal Sounds Sound;
            public ScheduledSound(Sounds snd, float vol)
            {
                Sound = snd; Volume = vol;
            }
        }

        #endregion
        static AudioEngine m_AudioEngine;
        static Cue m_MusicCue;
        public static SoundBank m_SoundBank;
        /// <summary>
        /// Cue names matched to Sounds by position: entry i belongs to the enum value with integer
        /// i. Its 17 entries cover GeneralCommunication through BodyCheck; later enum values have
        /// no name here.
        /// </summary>
        static string[] m_SoundNames = new string[]
			{			
                "General",
                "defense",	
                "jeer",	
                "CrowdAmbient",
                "crowdOh",
                "menuMusic",
                "CrowdSave",
                "GoalieSave",

                "CrowdGoal",	
                "homeGoal",	
                "horn",	
                "punch",	
                "swish",	
                "ballHitNet",
                "stick",
                "stickSwing",
                "bodyCheck",
            };

        /// <summary>
        /// COUNT is not a sound; it sizes the cue array. Values from BodyHit onward lie past the
        /// end of m_SoundNames, so they never get a cue and Play returns null for them.
        /// </summary>
        public enum Sounds
        {
            GeneralCommunication,
            CrowdDefense,				// Defense
            CrowdOffense,				// Offense
            CrowdAmbient2,
            VisitorSave,
            MenuMusic,
            HomeSave,
            GoalieSave,
            CrowdGoal,
            HomeCrowdGoal,
            Horn,
            Punch,
            Swish,
            BallHitNet,
            Stick,
            StickSwing,
            BodyCheck,
            BodyHit,
            BodyHitMetal,
            QuickSwing,
            MenuAccept,
            OutOfDodgesNotify,
            Explode,
            SmallExplode,
            EntryStinger,
            FightMusic,
            MenuUpDown,
            MailButton,
            Typing,
            EmailMusic,
            MenuPopUp,
            WomanPain,
            WomanDeath,
            ManPain,
            ManDeath,
            VictoryMusic,
            MenuOut,
            MenuLeftRight,
            COUNT

        };


        /// <summary>
        /// The first five names, General through crowdOh, count as looping ambience for
        /// StopAmbientSounds.
        /// </summary>
        static int NUM_AMBIENT_SOUNDS = 5;
        static int NUM_SOUNDS = (int)Sounds.COUNT;
        /// <summary>
        /// One cue waiting to be played per Sounds value, indexed by the enum's integer; a slot
        /// stays null when its value has no name.
        /// </summary>
        static Cue[] m_SoundEffect = new Cue[NUM_SOUNDS];

        public static AudioCategory MusicCategory;


        public static WaveBank m_WaveBank;

        public static void Init()
        {
            string directory = @"Content\Audio\";

            m_AudioEngine = new AudioEngine(directory + @"LAXAudio.xgs");
            MusicCategory = m_AudioEngine.GetCategory("Music");

            //Load the Wave Bank for the project
            m_WaveBank = new WaveBank(m_AudioEngine, directory + @"WaveBank.xwb");

            // Create the in memory version of the Sound Bank
            m_SoundBank = new SoundBank(m_AudioEngine, directory + @"SoundBank.xsb");


            // The array is rebuilt here, so a second Init drops the cues prepared by the first.
            m_SoundEffect = new Cue[NUM_SOUNDS];

            // Make some cues
            for (int i = 0; i < NUM_SOUNDS; ++i)
            {
                // Stops at the end of the name list, leaving the remaining slots null.
                if (i >= m_SoundNames.Length)
                    return;
                m_SoundEffect[i] = m_SoundBank.GetCue(m_SoundNames[i]);
            }
        }

        public static void StartMusic(Sounds snd)
        {
            // Keeps the started cue so StopMusic can find it; a later StartMusic replaces it
            // without stopping the earlier one.
            m_MusicCue = Play(snd);
        }

        public static void Update()
        {
            // The XACT engine only advances cue state, such as IsStopped, when this is called.
            m_AudioEngine.Update();
        }

        public static void Stop(Sounds snd)
        {

            // Only cues started through Play are searched; stopped and paused sounds are skipped
            // by the state check below.
            if (PlayList != null)
            {
                foreach (Cue s in PlayList)
                {
                    if (s != null && (s.IsPlaying || s.IsPaused))
                    {

                        // Matches on the cue's name, so every live instance of the sound stops,
                        // not just the latest. AsAuthored lets the sound bank's own fade or
                        // release play out.
                        if ((int)snd < m_SoundNames.Length && s.Name == m_SoundNames[(int)snd])
                        {
                            s.Stop(AudioStopOptions.AsAuthored);
                        }

                    }
                }
            }
        }

        public static void StopAllExcept(Sounds snd)
        {

            if (PlayList != null)
            {
                foreach (Cue s in PlayList)
                {
                    if (s != null && (s.IsPlaying || s.IsPaused))
                    {

                        // A value with no name matches nothing, so every live cue is stopped,
                        // immediately.
                        if ((int)snd >= m_SoundNames.Length || s.Name != m_SoundNames[(int)snd])
                        {
                            s.Stop(AudioStopOptions.Immediate);
                        }

                    }
                }
            }
        }
        public static void PauseAll()
        {
            if (PlayList != null)
            {
                foreach (Cue s in PlayList)
                {
                    // Only playing cues are paused, so ResumePaused later restarts just these and
                    // leaves others alone.
                    if (s != null && s.IsPlaying)
                    {
                        s.Pause();
                    }
                }
            }
        }

        public static void ResumePaused()
        {
            if (PlayList != null)
            {
                foreach (Cue s in PlayList)
                {
                    if (s != null && s.IsPaused)
                    {
                        s.Resume();

                    }
                }
            }
        }
        /// <summary>
        /// Stop any sounds that are effectively looping ambient sounds like the crowd in offense vs crowd defense
        /// </summary>
        public static void StopAmbientSounds()
        {
            if (PlayList != null)
            {
                foreach (Cue s in PlayList)
                {
                    if (s != null && (s.IsPlaying || s.IsPaused))
                    {
                        // Compares each live cue against the first NUM_AMBIENT_SOUNDS names,
                        // indices 0 to 4.
                        for (int i = 0; i < NUM_AMBIENT_SOUNDS; i++)
                        {
                            if (s.Name == m_SoundNames[i])
                            {
                                s.Stop(AudioStopOptions.Immediate);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Plays at volume 1, which always passes Play's volume check.
        /// </summary>
        public static Cue Play(Sounds snd)
        {
            return Play(snd, 1);
        }

        public static void PlayScheduled(Sounds snd, float when)
        {
            PlayScheduled(snd, when, 1.0f);
        }

        public static void PlayScheduled(Sounds snd, float when, float volume)
        {
            // The method group binds to the private object overload below, which EventScheduler
            // calls once the delay `when` has passed.
            EventScheduler.ScheduleFunction(PlayScheduled, new ScheduledSound(snd, volume), when);
        }

        /// <summary>
        /// Unpacks the ScheduledSound passed through EventScheduler and plays it as though Play
        /// were called then.
        /// </summary>
        private static void PlayScheduled(object obj)
        {
            ScheduledSound ss = (ScheduledSound)obj;
            Play(ss.Sound, ss.Volume);
        }

        /// <summary>
        /// Cues that may still be playing or paused; pruned of stopped cues on each Play so it does
        /// not grow without bound.
        /// </summary>
        static List<Cue> PlayList = new List<Cue>();
        public static Cue Play(Sounds snd, float volume)
        {
            // The volume is only used here: zero or less returns null without playing, and any
            // positive value plays the cue as authored.
            if (volume <= 0)
                return null;

            // Null for Sounds values past the name list, or when Init has not run.
            if (m_SoundEffect[(int)snd] == null)
                return null;


            Cue soundEffect = m_SoundEffect[(int)snd];
            // Drops finished cues first, so the list holds only cues that can still be stopped,
            // paused or resumed.
            PlayList.RemoveAll(cue => cue.IsStopped);
            soundEffect.Play();

            PlayList.Add(soundEffect);

            // An XACT cue can be played only once, so a new cue is fetched for the next call while
            // the returned one keeps playing.
            m_SoundEffect[(int)snd] = m_SoundBank.GetCue(m_SoundNames[(int)snd]);
            return soundEffect;
        }

        public static void StopMusic()
        {
            // A paused music cue is not IsPlaying, so it is left as it is.
            if (m_MusicCue != null && m_MusicCue.IsPlaying)
                m_MusicCue.Stop(AudioStopOptions.AsAuthored);
        }


    }

}
