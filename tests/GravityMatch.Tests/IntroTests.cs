/*
 * Drives the intro frame by frame through the test driver and checks the music cue, the story
 * texts and the skip prompt's pixels. It also checks the presses that skip the intro and leave it.
 * Music and Texts read private fields by name, so each assertion sees the live cue and text list
 * at that moment.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Valvilix.SelveTro.TalraVex;
using Xunit;

namespace GravityMatch.Tests
{
    /// <summary>
    /// J1: the intro's timeline, and the presses that skip it and leave it.
    /// </summary>
    public class IntroTests
    {
        private static Cue Music()
        {
            return GameDriver.Field<Cue>(Game1.sound, "music");
        }

        private static List<string> Texts()
        {
            List<TextObject> texts = GameDriver.Field<List<TextObject>>(Game1.textManager, "list");
            // Maps each text object in the text manager's list to its text field, in list order,
            // so Last() is the newest text.
            return texts.Select(t => GameDriver.Field<string>(t, "text")).ToList();
        }

        [Fact]
        public void IntroResumesItsMusicAndShowsItsStoryThenTheTitle()
        {
            GameDriver.Run(1, game =>
            {
                // Each step is 100 ms. At 4.7 s the cue is paused and one step later, at 4.8 s, it
                // plays again. At 5.5 s the first two story texts show. At 25.5 s the title is the
                // last text and the state is still Intro. At 30.8 s the cue has stopped.
                Cue intro = Music();
                Assert.Equal("intro_theme", intro.Name);
                game.Step(100, 47, true);
                Assert.True(intro.IsPaused);

                game.Step(100, 1);
                Assert.False(intro.IsPaused);
                Assert.True(intro.IsPlaying);

                game.Step(100, 7, true);
                Assert.Equal(new[] { "2107", "Humanity trivialized space travel" }, Texts());

                game.Step(100, 200);
                Assert.Equal("GravArena", Texts().Last());
                Assert.Equal(GameState.Intro, GameDriver.Field<GameState>(game, "state"));

                game.Step(100, 53);
                Assert.True(intro.IsStopped);
            });
        }

        [Fact]
        public void SkipPromptIsCentredOnTheScreen()
        {
            GameDriver.Run(1, game =>
            {
                game.Step(100, 78);
                game.Step(50, 1, true);
                // Columns with red above 60 anywhere in rows 595 to 629 count as the prompt's ink.
                // For example, ink from column 500 to 780 gives a midpoint of 640.
                Color[] pixels = new Color[1280 * 720];
                game.GraphicsDevice.GetBackBufferData(pixels);
                List<int> lit = Enumerable.Range(0, 1280)
                    .Where(x => Enumerable.Range(595, 35).Any(y => pixels[y * 1280 + x].R > 60)).ToList();
                // the ink of the prompt, centred to within its glyphs' side bearings
                Assert.InRange((lit.First() + lit.Last()) / 2, 632, 648);
            });
        }

        [Fact]
        public void FirstPressSkipsToTheEndOfTheLogoAndTheSecondLeadsToTheMenu()
        {
            GameDriver.Run(1, game =>
            {
                game.Step(100, 10);
                game.Press(0, Buttons.B);
                // A press at 1 s moves the timer to 4.8–4.9 s, where the first test sees the music
                // resume.
                Assert.InRange(GameDriver.Field<int>(game, "introTimer"), 4800, 4900);
                Assert.False(Music().IsPaused);

                game.Press(0, Buttons.A);
                Assert.Equal(GameState.Menu, GameDriver.Field<GameState>(game, "state"));
                Assert.Equal("menu_theme", Music().Name);
                game.Step(16, 2, true);
            });
        }
    }
}
