using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;

namespace Manticore
{
    /// <summary>
    /// Plays sounds on a background and a foreground channel, caches loaded effects by name, caps
    /// live instances per sound, crossfades between two background tracks and lets a foreground
    /// sound pause the others.
    /// </summary>
    public class SoundManager
    {
        // maxiumum number of sound instances allowed per sound
        private const int SoundInstanceCap = 5;

        // container to hold sound effect instances
        private List<ActiveGameSound> mSoundEffectInstanceCache;

        // container to hold sound effects
        private Dictionary<string, SoundEffect> mSoundCache;

        // container all accounted sound instances
        private Dictionary<string, int> mSoundInstanceCount;

        // container of background sounds to be paused from the primary bg sound
        // will resume primary bg sound after all these pausing sounds stop
        private List<ActiveGameSound> mBgPausingSounds;

        // container of foreground sounds to be paused from the primary fg sound
        // will resume primary bg sound after all these pausing sounds stop
        private List<ActiveGameSound> mFgPausingSounds;

        // container of active foreground sounds
        private List<ActiveGameSound> mFgSounds;

        private float mBgMusicVolume = 0.2f;
        private float mFgSoundVolume = 0.8f;

        // storage handled, assignment for sounds
        private ActiveGameSound mPrimaryBgMusic;
        private ActiveGameSound mSecondaryBgMusic;
        private float mFadeOutBgVolume;
        private float mFadeInBgVolume;
        private float mBgFadeRate;
        private bool mBgSoundIsTransitioning;
        private string mPreviousMusicPlayed;

        public SoundManager()
        {
            mSoundCache = new Dictionary<string, SoundEffect>();
            mBgPausingSounds = new List<ActiveGameSound>();
            mFgPausingSounds = new List<ActiveGameSound>();
            mSoundEffectInstanceCache = new List<ActiveGameSound>(300);
            mSoundInstanceCount = new Dictionary<string, int>();
            mFgSounds = new List<ActiveGameSound>();

            mPrimaryBgMusic = null;
            mSecondaryBgMusic = null;
            mBgSoundIsTransitioning = false;
            mFadeOutBgVolume = 1.0f;
            mFadeInBgVolume = 0.0f;
            // Volume change per elapsed millisecond while crossfading; at 0.005 a full 1.0 fade
            // takes 200 ms. PlayMusicWithFade replaces it with its own fade speed.
            mBgFadeRate = 0.005f; // 1/200th per second * ms (1/200th per 5 second SplashScreen)
        }

        ////////////// PRIVATE METHODS //////////////

        private bool AlreadyHaveSound(string soundName)
        {
            return mSoundCache.ContainsKey(soundName);
        }

        // private method to handle loading sounds
        private bool LoadSound(string soundName)
        {
            try
            {
                // return sound effect if found	  
                if (AlreadyHaveSound(soundName) == false)
                {
                    // Content is loaded from the "Sound" folder under the content root, so
                    // soundName is a path relative to that folder.
                    SoundEffect sound = ManticoreEngine.ContentManager.Load<SoundEffect>(@"Sound\" + soundName);
                    mSoundCache.Add(soundName, sound);
                    return true;
                }
            }
            catch (Exception)
            {
                // A load failure is only logged; the false return makes every PlaySound overload
                // drop the play.
                ManticoreEngine.Logger.LogError("Failed to load sound effect: " + soundName);                 
            }
            // Also false when the sound was already cached, so callers check AlreadyHaveSound
            // first.
            return false;
        }

        ////////////// PUBLIC METHODS //////////////

        public void ClearCache()
        {
            ManticoreEngine.Logger.LogMessage("Clearing Sound Cache...");
            // The cached instances and the per-name counts go with their effects, so a later play
            // makes new instances from the reloaded effect.
            foreach (var kvp in mSoundCache)
            {
                // dispose all consumed sounds through the content manager (which keys them with
                // forward slashes), so a later load reads them anew
                ManticoreEngine.ContentManager.UnloadAsset("Sound/" + kvp.Key);
            }
            mSoundCache.Clear();
            mSoundEffectInstanceCache.Clear();
            mSoundInstanceCount.Clear();
        }

        // Play a sound
        public void PlaySound(string soundName)
        {
            PlaySound(soundName, 0.0f, false, PlayType.None);
        }

        // Play a sound with specific play types
        public void PlaySound(string soundName, PlayType playType)
        {
            PlaySound(soundName, 0.0f, false, playType);
        }

        // Play a sound here with a loop parameter
        public void PlaySound(string soundName, bool loop)
        {
            PlaySound(soundName, 0.0f, loop, PlayType.None);
        }

        // Play a sound here with a pitch and a loop parameter
        public void PlaySound(string soundName, float pitch, bool loop, PlayType playType)
        {
            PlaySound(soundName, pitch, loop, PlayChannels.Foreground, playType);
        }
       
        // Play a sound here with all parameters
        public void PlaySound(string soundName, float pitch, bool loop, PlayChannels playChannel, PlayType playType)
        {
            SoundEffectInstance notUsed = null;
            // Callers that don't need the instance pass a throwaway ref target.
            PlaySound(soundName, pitch, loop, ref notUsed, playChannel, playType);
        }

        // Play a sound here with all parameters and a destination to place the new effect instance in
        public void PlaySound(string soundName, float pitch, bool loop, ref SoundEffectInstance outFxInstance, PlayChannels playChannel, PlayType playType)
        {
            // get our sound
            if (AlreadyHaveSound(soundName) == false)
            {
                bool loaded = LoadSound(soundName);
                // ok if we still didn't get it, bail.
                if (loaded == false) return;
            }
            // play the sound effect instance with the proper volume
            float volume = 0.5f;
            // Volume comes from the channel setting; the 0.5 default is always overwritten.
            if (playChannel == PlayChannels.Background)
            {
                volume = mBgMusicVolume;
            }
            else
            {
                volume = mFgSoundVolume;
            }


            // Null is written to outFxInstance when the instance cap is reached and nothing can be
            // reused.
            outFxInstance = DoPlaySound(soundName, volume, pitch, loop, playChannel, playType);
        }

        // Do the actual play call
        private SoundEffectInstance DoPlaySound(string soundName, float volume, float pitch, bool loop, PlayChannels channel, PlayType playType)
        {
            // try to get a free sound instance
            ActiveGameSound activeGameSoundInst;
            SoundEffectInstance soundInst;
            // try to reuse a sound instance
            bool bTryFree = FreeInstanceAvailable(soundName, loop, out activeGameSoundInst);
            // A new instance is made only when none is free. At most SoundInstanceCap (5) are
            // created per name, and only ClearCache lowers the count.
            if (bTryFree == false)
            {
                // only create if there hasn't been too many but keep track of instances
                if (mSoundInstanceCount.ContainsKey(soundName) == false || (mSoundInstanceCount.ContainsKey(soundName) && mSoundInstanceCount[soundName] < SoundInstanceCap))
                {
                    soundInst = mSoundCache[soundName].CreateInstance();
                    if (mSoundInstanceCount.ContainsKey(soundName) == false)
                    {
                        mSoundInstanceCount.Add(soundName, 1);
                    }
                    else
                    {
                        mSoundInstanceCount[soundName]++;
                    }

                    // set the looping as this is immutable
                    soundInst.IsLooped = loop;

                    activeGameSoundInst = new ActiveGameSound(soundName, soundInst);
                    mSoundEffectInstanceCache.Add(activeGameSoundInst); // ready for the next sound!!!

                }
                else
                {
                    // too many were found, and no free ones were found, instead drop this play					
                    return null;
                }
            }
            else // RECYCLE! RECYCLE!!!
            {
                // FreeInstanceAvailable took the instance out of the cache, so it is put back at
                // the end and stays available for later reuse.
                mSoundEffectInstanceCache.Add(activeGameSoundInst); // ready for the next sound!!!
                soundInst = activeGameSoundInst.Sound;
            }

            soundInst.Volume = volume;
            soundInst.Pitch = pitch;

            // foreground sounds may pause the other playing sounds
            if (channel == PlayChannels.Foreground && playType == PlayType.PauseBg)
            {
                PauseBgMusic(soundName, soundInst);
            }
            if (channel == PlayChannels.Foreground && playType == PlayType.PauseFg)
            {
                PauseFgSounds(soundName, soundInst);
            }

            if (channel == PlayChannels.Background)
            {
                // if bg music is already playing, stop it
                if (mPrimaryBgMusic != null)
                {
                    // bgSoundInst is already present, record the previous incase we are transitioning
                    PauseBgMusic(soundName, mPrimaryBgMusic.Sound);
                    mBgPausingSounds.Remove(mPrimaryBgMusic); // get this out of the list so we don't have multiple instances
                }

                // keep track of the current and last things we were playing
                mPreviousMusicPlayed = soundName;
                mPrimaryBgMusic = activeGameSoundInst;
                // Update resumes the primary once every sound in mBgPausingSounds has stopped or
                // paused.
                mPrimaryBgMusic.Sound.Play();
            }
            else
            {
                if (loop)
                {
                    soundInst.IsLooped = true;
                }

                soundInst.Play();
                // mFgSounds only grows; the same instance can be added again on every reuse.
                mFgSounds.Add(activeGameSoundInst);
            }

            return soundInst;
        }

        /// <summary>
        /// Linear search for a stopped or paused instance of the same name and looping (fixed once
        /// an instance is made). Paused counts as free, so a sound paused by PauseFgSounds can be
        /// taken over and restarted by another play.
        /// </summary>
        private bool FreeInstanceAvailable(string soundName, bool loop, out ActiveGameSound sound)
        {
            for (int i = 0; i < mSoundEffectInstanceCache.Count; ++i)
            {
                ActiveGameSound gameSoundInst = mSoundEffectInstanceCache[i];

                if (gameSoundInst.Name == soundName && gameSoundInst.Sound.IsLooped == loop)
                {
                    if (gameSoundInst.Sound.State == SoundState.Stopped || gameSoundInst.Sound.State == SoundState.Paused)
                    {

                        // Removed while iterating, which is fine because the method returns at
                        // once.
                        mSoundEffectInstanceCache.RemoveAt(i);
                        sound = gameSoundInst;
                        return true;
                    }
                }
            }
            sound = null;
            return false;
        }

        ////////////// BACKGROUND METHODS //////////////

        // Play a background sound here with a fade effect (final - old)
        public void PlayMusicWithFade(string soundName, bool loop, float fadeSpeed)
        {
            // get our sound
            if (AlreadyHaveSound(soundName) == false)
            {
                bool loadSuccessful = LoadSound(soundName);
                // ok if we still didn't get it, bail.
                if (loadSuccessful == false) return;
            }

            // check if the desired bgMusic is playing as the current or transitioning
            // transitioning songs are stored in bgSoundInst2
            if (mPrimaryBgMusic != null && mPrimaryBgMusic.Name == soundName
                || mSecondaryBgMusic != null && mSecondaryBgMusic.Name == soundName)
            { 
                return; // don't do anything
            }

            // a track still fading in is replaced, so stop it
            if (mSecondaryBgMusic != null)
            {
                mSecondaryBgMusic.Sound.Stop();
            }

            // play it!
            SoundEffectInstance soundInst = mSoundCache[soundName].CreateInstance();
            soundInst.Volume = mFadeInBgVolume; // start at the fade in's volume
            soundInst.Pitch = 0.0f;
            soundInst.Pan = 0.0f;

            if (loop == true)
            {
                soundInst.IsLooped = true;
            }

            soundInst.Play();

            mSecondaryBgMusic = new ActiveGameSound(soundName, soundInst);
            mSecondaryBgMusic.Sound.Volume = 0.0f;

            mFadeInBgVolume = 0.0f;
            // The outgoing track starts at the current music volume and the incoming one at 0,
            // moving by mBgFadeRate per ms.
            mFadeOutBgVolume = mBgMusicVolume;

            mBgFadeRate = fadeSpeed;

            mBgSoundIsTransitioning = true;
        }

        // update playing sounds
        private void UpdatePlayingSounds()
        {
            // update all necessary sounds
            if (mPrimaryBgMusic != null)
            {
                mPrimaryBgMusic.Sound.Volume = mBgMusicVolume;
            }
            foreach (var fgActiveSoundInstance in mFgSounds)
            {
                var fgSoundInst = fgActiveSoundInstance.Sound;
                fgSoundInst.Volume = mFgSoundVolume;
            }
        }

        private void PauseFgSounds(string soundName, SoundEffectInstance sound)
        {
            // pause other fg sounds
            foreach (var fgActiveSoundInstance in mFgSounds)
            {
                var fgSoundInst = fgActiveSoundInstance.Sound;
                fgSoundInst.Pause();

            }

            // keep track of things that are paused so we can resume them later
            ActiveGameSound resumableFgSound = new ActiveGameSound(soundName , sound);
            mFgPausingSounds.Add(resumableFgSound);
        }

        private void PauseBgMusic(string name, SoundEffectInstance sound)
        {
            // pause bg sound
            if (mPrimaryBgMusic != null)
            {
                mPrimaryBgMusic.Sound.Stop();
                mBgPausingSounds.Add(new ActiveGameSound(name , sound));
            }
        }

        private void UpdateMusicFade(GameTime gameTime)
        {
            // Only the Milliseconds component of the elapsed time is used, so a frame of one
            // second or more adds only its sub-second part.
            float fadeChange = gameTime.ElapsedGameTime.Milliseconds * mBgFadeRate;

            mFadeOutBgVolume -= fadeChange;
            mFadeInBgVolume += fadeChange;

            // chop off garbage at the boundaries
            if (mFadeOutBgVolume < 0.0f)
                mFadeOutBgVolume = 0.0f;

            if (mFadeInBgVolume > mBgMusicVolume)
                mFadeInBgVolume = mBgMusicVolume;

            // apply the volume adjustments
            if (mPrimaryBgMusic != null)
                mPrimaryBgMusic.Sound.Volume = mFadeOutBgVolume;
            // Called only while transitioning, and PlayMusicWithFade always sets the secondary
            // first; after Reset it is null and the flag is cleared.
            mSecondaryBgMusic.Sound.Volume = mFadeInBgVolume;

            // final check to see if we are done fading
            if (mFadeOutBgVolume <= 0.0f && mFadeInBgVolume >= mBgMusicVolume)
            {
                if (mPrimaryBgMusic != null)
                    mPrimaryBgMusic.Sound.Stop();
                mPrimaryBgMusic = mSecondaryBgMusic;
                mSecondaryBgMusic = null;
                mBgSoundIsTransitioning = false;
            }
        }

        // Generic update method; primarily for things related to transitioning
        public void Update(GameTime gameTime)
        {
            if (mBgSoundIsTransitioning == false)
            {
                // Pausing sounds are checked and the primary resumed only when no crossfade is
                // running.
                bool allBgPausingSoundsStopped = false;
                ProcessBgPausingSounds(out allBgPausingSoundsStopped);
                ResumeBgMusic(allBgPausingSoundsStopped);
            }
            else // we are fading the music via two controlled instances
            {
                UpdateMusicFade(gameTime);
            }

            // resume the fg sounds a PauseFg sound paused, once every pausing sound has stopped
            List<ActiveGameSound> fgPausingSoundsCleared;
            bool allFgPausingSoundsStopped = false;
            ProcessFgPausingSounds(out fgPausingSoundsCleared, out allFgPausingSoundsStopped);
            if (allFgPausingSoundsStopped && fgPausingSoundsCleared.Count > 0)
            {
                foreach (var fgActiveSoundInstance in mFgSounds)
                {
                    if (fgActiveSoundInstance.Sound.State == SoundState.Paused)
                        fgActiveSoundInstance.Sound.Resume();
                }
            }
        }

        private void ProcessBgPausingSounds(out bool allBgPausingSoundsStopped)
        {
            List<ActiveGameSound> instancesToClear = new List<ActiveGameSound>();

            // keep track if all pausing sounds have stopped, otherwise we wont resume yet
            allBgPausingSoundsStopped = true;
            // update our sounds that are pausing the bg sound
            foreach (var bgPausingActiveSound in mBgPausingSounds)
            {
                var bgPausingSound = bgPausingActiveSound.Sound;

                // kep wait till all pausing sounds have finished
                if (bgPausingSound.State != SoundState.Stopped && bgPausingSound.State != SoundState.Paused)
                {
                    allBgPausingSoundsStopped = false;
                }
                else
                {
                    // house keep the pausing sounds container
                    instancesToClear.Add(bgPausingActiveSound);
                }
            }
            ClearUnusedSounds(instancesToClear);
        }

        private void ProcessFgPausingSounds(out List<ActiveGameSound> instancesToClear, out bool allFgPausingSoundsStopped)
        {
            instancesToClear = new List<ActiveGameSound>();

            // keep track if all pausing sounds have stopped, otherwise we wont resume yet
            allFgPausingSoundsStopped = true;
            // update our sounds that are pausing the bg sound
            foreach (var fgPausingActiveSound in mFgPausingSounds)
            {
                var fgPausingSound = fgPausingActiveSound.Sound;

                // wait till all pausing sounds have finished
                if (fgPausingSound.State != SoundState.Stopped)
                {
                    allFgPausingSoundsStopped = false;
                }
                else
                {
                    // house keep the pausing sounds container
                    instancesToClear.Add(fgPausingActiveSound);
                }
            }

            ClearUnusedSounds(instancesToClear);
        }

        private void ResumeBgMusic(bool allBgPausingSoundsStopped)
        {
            // if all fg sounds have stopped, resume the "fg" music we paused
            if (allBgPausingSoundsStopped && mPrimaryBgMusic != null)
            {
                // Called every non-fading frame, so the primary is resumed whenever no pausers
                // remain, including when the list is empty.
                mPrimaryBgMusic.Sound.Resume();
            }
        }

        /// <summary>
        /// Shared by the background and foreground paths; each instance is removed from both lists.
        /// </summary>
        private void ClearUnusedSounds(List<ActiveGameSound> instancesToClear)
        {
            // clearing out the fg instance
            foreach (var inst in instancesToClear)
            {
                mBgPausingSounds.Remove(inst);
            }

            // remove the fg instance
            foreach (var inst in instancesToClear)
            {
                mFgPausingSounds.Remove(inst);
            }
        }

        ////////////// PROPERTY METHODS //////////////

        public float BgMusicVolume
        {
            get { return mBgMusicVolume; }
            set
            {
                // Setting a volume pushes it onto the primary and every tracked foreground
                // instance at once.
                mBgMusicVolume = value; UpdatePlayingSounds();
            }
        }

        public float FgSoundVolume
        {
            get { return mFgSoundVolume; }
            set
            {
                mFgSoundVolume = value; UpdatePlayingSounds();
            }
        }

        public string PreviousMusicPlayed
        {
            get { return mPreviousMusicPlayed; }
            set { mPreviousMusicPlayed = value; }
        }

        // used to fix issues with the splash screen and level persisting endlessly
        public void Reset()
        {
            // Stops both background tracks and cancels a crossfade. The cache, counts and pausing
            // lists are kept.
            if (mPrimaryBgMusic != null)
            {
                mPrimaryBgMusic.Sound.Stop();
                mPrimaryBgMusic = null;
            }

            if (mSecondaryBgMusic != null)
            {
                mSecondaryBgMusic.Sound.Stop();
                mSecondaryBgMusic = null;
            }

            mBgSoundIsTransitioning = false;
        }

        public enum PlayType
        {
            None,
            PauseBg,
            PauseFg,
            PauseSpecific
        }

        public enum PlayChannels
        {
            Background,
            Foreground
        }

        /// <summary>
        /// Pairs an instance with the sound name it was made from; names are how instances are
        /// matched for reuse.
        /// </summary>
        public class ActiveGameSound
        {
            private SoundEffectInstance mSound;
            private string mName;

            public ActiveGameSound(string name, SoundEffectInstance sound)
            {
                mSound = sound;
                mName = name;

            }

            public string Name
            {
                get { return mName; }
                set { mName = value; }
            }

            public SoundEffectInstance Sound
            {
                get { return mSound; }
                set { mSound = value; }
            }

        }
    }
}
