/*
 * Plays the game's music and effects through a SoundEngine built from the XACT project, wave bank
 * and sound bank under Content/Sounds. It then checks the results on MonoGame Cue objects read
 * from non-public fields by reflection. The music is read from the engine's music field. Each
 * effect is taken as the newest entry in the AudioEngine's active cue list, so those checks rely
 * on that list keeping the order in which cues start.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Valvilix.SelveTro.MelraNex;
using Xunit;

namespace GravityMatch.Tests
{
    /// <summary>
    /// SoundEngine's rules as the game uses them, seen through MonoGame's cues. Needs a sound device: run with
    /// ALSOFT_CONF=$PWD/stubs/openal/alsoft.conf (OpenAL Soft's wave driver). Content/Sounds comes with the game.
    /// </summary>
    public class SoundEngineTests
    {
        private static SoundEngine NewSoundEngine()
        {
            return new SoundEngine("Content/Sounds/SoundProject.xgs", "Content/Sounds/Wave Bank.xwb",
                "Content/Sounds/Sound Bank.xsb");
        }

        private static Cue Music(SoundEngine sound)
        {
            // Reads the SoundEngine's private music field, the cue that the Music_ calls replace,
            // pause, resume and stop.
            return GameDriver.Field<Cue>(sound, "music");
        }

        /// <summary>
        /// The cue started last: MonoGame's AudioEngine keeps each cue it plays until an Update finds it stopped.
        /// Such a cue has its wave (not IsStopped) until then, however long the wave lasts.
        /// </summary>
        private static Cue LastStarted(SoundEngine sound)
        {
            // ActiveCues is a non-public list inside the AudioEngine; its last entry is the cue
            // started most recently, and it must already be playing, neither merely prepared nor
            // stopped.
            List<Cue> active = GameDriver.Field<List<Cue>>(GameDriver.Field<AudioEngine>(sound, "engine"), "ActiveCues");
            Cue cue = active[active.Count - 1];
            Assert.False(cue.IsPrepared);
            Assert.False(cue.IsStopped);
            return cue;
        }

        [Fact]
        public void PlayListReplacesThePlayingMusic()
        {
            SoundEngine sound = NewSoundEngine();
            sound.Music_PlayList("intro_theme");
            Cue intro = Music(sound);

            sound.Music_PlayList("battle_theme");

            Assert.True(intro.IsStopped);
            Assert.Equal("battle_theme", Music(sound).Name);
            Assert.True(Music(sound).IsPlaying);
        }

        [Fact]
        public void PauseResumeAndStopActOnTheMusic()
        {
            SoundEngine sound = NewSoundEngine();
            sound.Music_PlayList("intro_theme");
            Cue intro = Music(sound);

            sound.Music_Pause();
            // The engine is updated before IsPaused is checked, while the Resume and Stop results
            // are checked straight after the call.
            sound.Update();
            Assert.True(intro.IsPaused);

            sound.Music_Resume();
            Assert.False(intro.IsPaused);
            Assert.True(intro.IsPlaying);

            sound.Music_Stop();
            Assert.True(intro.IsStopped);
        }

        [Fact]
        public void EffectPlaysItsCue()
        {
            SoundEngine sound = NewSoundEngine();
            sound.PlayEffect("menuselect");
            Assert.Equal("menuselect", LastStarted(sound).Name);
        }

        [Fact]
        public void PositionalEffectPlaysItsCueAtItsDistanceFromTheListener()
        {
            SoundEngine sound = NewSoundEngine();
            // The expected Distance is the length of (300, 0, -400), the square root of 90000 +
            // 160000, which is 500; with no pitch argument, the cue's Pitch stays 0.
            sound.PlayEffect("explosion", new Vector3(300, 0, -400));

            Cue explosion = LastStarted(sound);
            Assert.Equal("explosion", explosion.Name);
            Assert.Equal(500f, explosion.GetVariable("Distance"), 0.01f);
            Assert.Equal(0f, explosion.GetVariable("Pitch"));
        }

        [Fact]
        public void PitchedEffectPlaysItsCueWithThatPitch()
        {
            SoundEngine sound = NewSoundEngine();
            sound.PlayEffect("lasermk2", new Vector3(0, 0, -200), 0.5f);

            Cue laser = LastStarted(sound);
            Assert.Equal("lasermk2", laser.Name);
            // The third argument of PlayEffect is what ends up in the cue's Pitch variable.
            Assert.Equal(0.5f, laser.GetVariable("Pitch"));
        }

        [Fact]
        public void UnknownCueFails()
        {
            SoundEngine sound = NewSoundEngine();
            // A name missing from the sound bank throws ArgumentException, both for music and for
            // effects.
            Assert.Throws<ArgumentException>(() => sound.Music_PlayList("no_theme"));
            Assert.Throws<ArgumentException>(() => sound.PlayEffect("nosound"));
        }
    }
}
