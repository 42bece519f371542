using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Valvilix.SelveTro.MelraNex
{
    /// <summary>
    /// Plays the game's XACT cues: one music cue at a time, and effects, placed in 3D or not.
    /// </summary>
    public class SoundEngine
    {
        private AudioEngine engine;
        private WaveBank waveBank;
        private SoundBank soundBank;
        private Cue music;

        private AudioListener listener;
        private AudioEmitter emitter;

        /// <summary>
        /// Loads the XACT project's settings, wave bank and sound bank.
        /// </summary>
        /// <param name="settingsFile">Global settings file (.xgs)</param>
        /// <param name="waveBankFile">Wave bank file (.xwb)</param>
        /// <param name="soundBankFile">Sound bank file (.xsb)</param>
        public SoundEngine(string settingsFile, string waveBankFile, string soundBankFile)
        {
            engine = new AudioEngine(settingsFile);
            waveBank = new WaveBank(engine, waveBankFile);
            soundBank = new SoundBank(engine, soundBankFile);

            // callers pass positions relative to the camera, so the listener stays at the origin
            listener = new AudioListener();
            emitter = new AudioEmitter();
        }

        /// <summary>
        /// Stops the music that is playing and starts the named music cue (an unknown name throws first).
        /// </summary>
        /// <param name="cue">Name of the music cue</param>
        public void Music_PlayList(string cue)
        {
            Cue next = soundBank.GetCue(cue);
            Music_Stop();
            music = next;
            music.Play();
        }

        /// <summary>
        /// Pauses the music.
        /// </summary>
        public void Music_Pause()
        {
            if (music != null)
            {
                music.Pause();
            }
        }

        /// <summary>
        /// Resumes the paused music.
        /// </summary>
        public void Music_Resume()
        {
            if (music != null)
            {
                music.Resume();
            }
        }

        /// <summary>
        /// Stops the music.
        /// </summary>
        public void Music_Stop()
        {
            if (music != null)
            {
                music.Stop(AudioStopOptions.Immediate);
                music.Dispose();
                music = null;
            }
        }

        /// <summary>
        /// Plays an effect cue.
        /// </summary>
        /// <param name="cue">Name of the cue</param>
        public void PlayEffect(string cue)
        {
            soundBank.PlayCue(cue);
        }

        /// <summary>
        /// Plays an effect cue placed in 3D.
        /// </summary>
        /// <param name="cue">Name of the cue</param>
        /// <param name="position">Position of the sound relative to the camera</param>
        public void PlayEffect(string cue, Vector3 position)
        {
            PlayEffect(cue, position, 0f);
        }

        /// <summary>
        /// Plays an effect cue placed in 3D, with its pitch shifted.
        /// </summary>
        /// <param name="cue">Name of the cue</param>
        /// <param name="position">Position of the sound relative to the camera</param>
        /// <param name="pitch">Pitch offset in octaves (-1 to 1), 0 leaves the cue as it is</param>
        public void PlayEffect(string cue, Vector3 position, float pitch)
        {
            Cue effect = soundBank.GetCue(cue);
            effect.SetVariable("Pitch", pitch);
            emitter.Position = position;

            // before Play for the distance curve; again after it, as MonoGame pans only a cue that plays
            effect.Apply3D(listener, emitter);
            effect.Play();
            effect.Apply3D(listener, emitter);
        }

        /// <summary>
        /// Updates the audio engine; call once a frame.
        /// </summary>
        public void Update()
        {
            engine.Update();
        }
    }
}
