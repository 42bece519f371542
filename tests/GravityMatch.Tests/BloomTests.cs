using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Valvilix.SelveTro.DordaZo;
using Xunit;

namespace GravityMatch.Tests
{
    /// <summary>
    /// The bloom post effect (J17) with the packed Shaders/bloom: its passes' glow, its blur weights and its errors
    /// before LoadContent.
    /// </summary>
    public class BloomTests
    {
        /// <summary>A 128x128 game loading the game's Content, which the build copies beside the tests.</summary>
        class BloomGame : Game
        {
            /// <summary>
            /// The manager registers itself with the game, so it needn't be kept. The 128x128 size
            /// makes pixel (x, y) sit at y * 128 + x in the screen array read below.
            /// </summary>
            public BloomGame()
            {
                new GraphicsDeviceManager(this) { PreferredBackBufferWidth = 128, PreferredBackBufferHeight = 128 };
                // An absolute root, so loading doesn't depend on the directory the test runner
                // starts in.
                Content.RootDirectory = Path.Combine(AppContext.BaseDirectory, "Content");
            }
        }

        /// <summary>Runs the body with a started game, on the graphics thread.</summary>
        static void OnGraphicsThread(Action<BloomGame> body)
        {
            GraphicsThread.Run(() =>
            {
                using (BloomGame game = new BloomGame())
                {
                    // The first frame sets up the graphics device and loads content, so the body
                    // gets a usable GraphicsDevice and Content.
                    game.RunOneFrame();
                    body(game);
                }
            });
        }

        /// <summary>Draws a background and maybe a pixel at (64, 64) through a sigma 2 Bloom; reads the screen.</summary>
        static Color[] Render(BloomGame g, Color background, Color? dot)
        {
            GraphicsDevice device = g.GraphicsDevice;
            SpriteBatch spriteBatch = new SpriteBatch(device);
            Bloom bloom = new Bloom(device, spriteBatch, 2f);
            bloom.LoadContent(g.Content, "Shaders/bloom");
            Texture2D white = new Texture2D(device, 1, 1);
            white.SetData(new[] { Color.White });

            bloom.Begin();
            device.Clear(background);
            if (dot.HasValue)
            {
                spriteBatch.Begin();
                spriteBatch.Draw(white, new Rectangle(64, 64, 1, 1), dot.Value);
                spriteBatch.End();
            }
            bloom.DrawFinal();
            // GetBackBufferData needs an array the size of the 128x128 back buffer.
            Color[] screen = new Color[128 * 128];
            device.GetBackBufferData(screen);
            return screen;
        }

        [Fact]
        public void DrawFinalSpreadsABrightPixelAlongBothAxes()
        {
            OnGraphicsThread(g =>
            {
                Color[] screen = Render(g, Color.Black, Color.White);
                // Pixel (64, 64) is the dot itself, and it stays fully white.
                Assert.Equal(Color.White, screen[64 * 128 + 64]);
                // the taps sit 1.5, 3.5, 5.5... texels from the centre: no gaps in the glow
                Assert.All(new[] { 60, 61, 62, 63, 65, 66, 67, 68 }, x => Assert.True(screen[64 * 128 + x].R > 0, "glow along x at " + x));
                Assert.All(new[] { 60, 61, 62, 63, 65, 66, 67, 68 }, y => Assert.True(screen[y * 128 + 64].R > 0, "glow along y at " + y));
                // Pixel (10, 10) is far beyond the blur's reach, so it stays black.
                Assert.Equal(Color.Black, screen[10 * 128 + 10]);
            });
        }

        [Fact]
        public void DrawFinalLeavesASceneBelowTheThresholdAsItWas()
        {
            OnGraphicsThread(g =>
            {
                Color dark = new Color(100, 100, 100);
                // A gray of 100 passes nothing to the glow, so every pixel must come out
                // unchanged.
                Assert.All(Render(g, dark, null), c => Assert.Equal(dark, c));
            });
        }

        [Fact]
        public void SetBlurSigmaReweightsTheBlur()
        {
            OnGraphicsThread(g =>
            {
                Bloom bloom = new Bloom(g.GraphicsDevice, new SpriteBatch(g.GraphicsDevice), 1f);
                bloom.LoadContent(g.Content, "Shaders/bloom");
                // ContentManager caches assets by name, so this is the same Effect that Bloom
                // uses, and its weights change with SetBlurSigma.
                EffectParameter weights = g.Content.Load<Effect>("Shaders/bloom").Parameters["SampleWeights"];
                float[] narrow = weights.GetValueSingleArray();
                bloom.SetBlurSigma(6f);
                float[] wide = weights.GetValueSingleArray();

                // For every sigma, the weights are normalised to sum to 1.
                Assert.Equal(1f, narrow.Sum(), 4);
                Assert.Equal(1f, wide.Sum(), 4);
                // A wider sigma moves weight from the centre tap to index 14, the outermost one
                // read here.
                Assert.True(wide[0] < narrow[0] && wide[14] > narrow[14]);
                // the second pair of taps weighs the Gaussian at 2: exp(-4 / 2) against the centre's 1
                Assert.Equal(Math.Exp(-2), narrow[3] / narrow[0], 4);
            });
        }

        [Fact]
        public void BloomRefusesToWorkBeforeLoadContentAndLoadContentWantsItsContent()
        {
            OnGraphicsThread(g =>
            {
                Bloom bloom = new Bloom(g.GraphicsDevice, new SpriteBatch(g.GraphicsDevice), 2f);
                // Before LoadContent, both calls fail with NullReferenceException, and the test
                // pins that type.
                Assert.Throws<NullReferenceException>(() => bloom.DrawFinal());
                Assert.Throws<NullReferenceException>(() => bloom.SetBlurSigma(3f));
                Assert.Throws<ArgumentNullException>(() => bloom.LoadContent(null, "Shaders/bloom"));
            });
        }
    }
}
