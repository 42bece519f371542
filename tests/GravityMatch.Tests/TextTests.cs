/*
 * Checks the game's floating texts by running a game and calling Update with elapsed milliseconds.
 * After each call it reads a TextObject's private color, position and scale. TextManager is
 * checked through its private list, which must drop each text once its lifespan has passed.
 */
using System.Collections.Generic;
using GravityMatch.TextObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Valvilix.SelveTro.TalraVex;
using Xunit;

namespace GravityMatch.Tests
{
    /// <summary>
    /// J17's text part: TextManager updates its texts and removes the dead ones; each TextObject's strategies.
    /// </summary>
    public class TextTests
    {
        /// <summary>
        /// Only the alpha of the color is compared, and the position and scale are compared to two
        /// decimal places.
        /// </summary>
        private static void Check(TextObject text, byte alpha, Vector2 position, float scale)
        {
            Assert.Equal(alpha, GameDriver.Field<Color>(text, "color").A);
            Vector2 at = GameDriver.Field<Vector2>(text, "position");
            Assert.Equal(position.X, at.X, 2);
            Assert.Equal(position.Y, at.Y, 2);
            Assert.Equal(scale, GameDriver.Field<float>(text, "scale"), 2);
        }

        [Fact]
        public void TextManagerUpdatesItsTextsAndRemovesThemAfterTheirLifespan()
        {
            GameDriver.Run(1, game =>
            {
                TextManager manager = new TextManager();
                List<TextObject> texts = GameDriver.Field<List<TextObject>>(manager, "list");
                // The fifth argument is the lifespan in milliseconds and the sixth the drift along
                // x per 1000 ms, so 600 ms moves shortText 100 × 0.6 = 60 units.
                IntroText shortText = new IntroText("short", Vector2.Zero, Game1.fonts.Ocra16Bold, Color.White, 1000, 100);
                IntroText longText = new IntroText("long", Vector2.Zero, Game1.fonts.Ocra16Bold, Color.White, 2000, 100);
                manager.AddText(shortText);
                manager.AddText(longText);

                manager.Update(600);
                Assert.Equal(2, texts.Count);
                Assert.Equal(60, GameDriver.Field<Vector2>(shortText, "position").X, 2);

                // After 1100 ms in total, shortText has outlived its 1000 ms and is removed;
                // longText stays until 2100 ms passes its 2000.
                manager.Update(500);
                Assert.Same(longText, Assert.Single(texts));
                Assert.True(shortText.Dead);

                manager.Update(1000);
                Assert.Empty(texts);
            });
        }

        [Fact]
        public void EachTextObjectFadesMovesAndScalesByItsStrategy()
        {
            GameDriver.Run(1, game =>
            {
                SpriteFont font = Game1.fonts.Ocra22Bold;
                Vector2 at = new Vector2(100, 200);

                // the story texts fade in over the first fifth of their life and out over the last, drifting along x
                IntroText intro = new IntroText("2107", at, font, Color.White, 1000, 50);
                // After 100 of 1000 ms the text is halfway through its 200 ms fade-in: 255 × 0.5 =
                // 127.5, stored as 127. It has drifted 50 × 0.1 = 5. At 900 ms it is halfway
                // through the fade-out that starts at 800 and has drifted 45.
                intro.Update(100);
                Check(intro, 127, at + new Vector2(5, 0), 1);
                intro.Update(800);
                Check(intro, 127, at + new Vector2(45, 0), 1);

                // score events swell out and back along a half sine
                ScoreEvent score = new ScoreEvent("+1", at, font, Color.Lime);
                score.Update(400);
                Check(score, 255, at + new Vector2(100, 0), 3);

                // picked-up power-ups rise, fade and shrink; finished ones rise, fade and grow
                PowerupPickup pickup = new PowerupPickup("SHIELD+", at, font, Color.Gold);
                // Alpha 191 is 255 × 0.75 = 191.25 truncated, and both texts rise 15 after 175 ms;
                // only the scale tells them apart, 2.05 for the pickup against 1.35 for the
                // finished one.
                pickup.Update(175);
                Check(pickup, 191, at - new Vector2(0, 15), 2.05f);
                PowerupFinished finished = new PowerupFinished("SHIELD+", at, font, Color.Red);
                finished.Update(175);
                Check(finished, 191, at - new Vector2(0, 15), 1.35f);
            });
        }
    }
}
