/*
 * Plays whole matches through Game1 on the virtual pads. StartMatch skips the intro and opens
 * Play!, lets each test change settings on the menu items, then starts the match and joins pads
 * one and two. The helpers move ships by their public fields, hold the fire button until a kill,
 * or drop a ship past the arena's left edge at x = 0. Checks read private fields by name:
 * matchOver, scoreboard, the gravity wells, the paused flag and the audio engine's active cues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GravityMatch.GameObjects;
using GravityMatch.MenuSystem;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace GravityMatch.Tests
{
    /// <summary>
    /// The match's jobs through Game1 as Program runs it, played on the virtual pads: J8 Deathmatch, J9 Last-man-standing,
    /// J10 Survival, J11 match options, J12 pause, J16 rumble. Ships are placed by their public fields; the game does the rest.
    /// </summary>
    public class MatchTests
    {
        private static Menu PlayMenu(GameDriver game)
        {
            // Reads the game's menu field and returns its playMenu item cast to a Menu.
            return (Menu)GameDriver.Field<Menu>(game, "menu").GetItem("playMenu");
        }

        /// <summary>
        /// Skips the intro, opens Play!, lets the caller change the settings and starts the match with pad one's A
        /// (which joins pad one), then joins pad two with its A.
        /// </summary>
        private static GameWorld StartMatch(GameDriver game, Action<Menu> settings)
        {
            // The first A ends the logo, the second leads to the menu, and the third acts on the
            // first menu item, which opens Play!.
            game.Press(0, Buttons.A);
            game.Press(0, Buttons.A);
            game.Press(0, Buttons.A);
            // The settings change items directly and not through the pad, so the selection is
            // still on the first item.
            settings(PlayMenu(game));
            // From the first item DPadUp is expected to land on the start item, which the next
            // assertion checks before A starts the match.
            game.Press(0, Buttons.DPadUp);
            Assert.Equal("start", PlayMenu(game).Action());
            game.Press(0, Buttons.A);
            Assert.Equal(GameState.Game, game.State);
            game.Press(1, Buttons.A);
            GameWorld world = game.World;
            Assert.True(world.players[0].alive && world.players[1].alive);
            return world;
        }

        private static void Right(Menu play, string item, int times = 1)
        {
            // Calls Right on the item directly, once per count, without pad input or menu sounds.
            for (int i = 0; i < times; i++)
            {
                ((MenuItem)play.GetItem(item)).Right();
            }
        }

        /// <summary>Holds a ship still at a point, facing along +X.</summary>
        private static void Place(Ship ship, float x, float y)
        {
            ship.position = new Vector3(x, y, 0);
            ship.velocity = Vector3.Zero;
            ship.rotation = Vector3.Zero;
        }

        /// <summary>Pad one's ship shoots pad two's ship from 200 units until it blows up.</summary>
        private static void ShootDown(GameDriver game, GameWorld world)
        {
            // The death count is taken first so the loop can wait for exactly one more death.
            int deaths = world.players[1].deaths;
            // The ships sit 200 units apart along x, and the target is 3 units off the shooter's
            // line.
            Place(world.players[0], 50, 150);
            // the guns sit 5 units either side of the nose: one of them lines up with the target
            Place(world.players[1], 250, 153);
            game.Pads.SetButton(0, Buttons.A, true);
            // Fire is held for at most 1000 frames of 16 ms, about 16 s, so a shot that never
            // lands ends the loop instead of hanging the test.
            for (int i = 0; i < 1000 && world.players[1].deaths == deaths; i++)
            {
                game.Step(16);
            }
            game.Pads.SetButton(0, Buttons.A, false);
            Assert.Equal(deaths + 1, world.players[1].deaths);
        }

        /// <summary>Flies a ship out of the arena, where the border blows it up.</summary>
        private static void Crash(GameDriver game, Ship ship)
        {
            // The arena spans 0 to 300 here, with its centre at 150, so x = -1 is one unit past
            // its left edge; two frames are given for the border to act.
            ship.position = new Vector3(-1, 150, 0);
            game.Step(16, 2);
            Assert.False(ship.alive);
        }

        private static void AssertRumble(float low, float high, Vector2 rumble)
        {
            // X carries the low-frequency motor and Y the high one, and both are compared to two
            // decimal places.
            Assert.Equal(low, rumble.X, 2);
            Assert.Equal(high, rumble.Y, 2);
        }

        [Fact]
        public void J8_DeathmatchKillsScoreUpToTheLimitThenTheScoreboardAndBBackToTheMenu()
        {
            GameDriver.Run(2, game =>
            {
                // The empty settings leave the defaults, a Deathmatch, and the match switches the
                // music to the battle theme.
                GameWorld world = StartMatch(game, play => { });
                Assert.Equal("battle_theme", GameDriver.Field<Cue>(Game1.sound, "music").Name);

                ShootDown(game, world);
                Assert.Equal(1, world.players[0].kills);
                // Firing stops at the kill, so between 2 and 200 shots were fired.
                Assert.InRange(world.players[0].bulletsFired, 2, 200);
                game.Step(16, 1, true);
                Assert.Equal("Score: 1", world.players[0].score_text);
                Assert.StartsWith("Respawns in", world.players[1].spawntimer_text);

                // three seconds, and the slow motion after the kill
                game.Step(100, 40);
                // Forty steps of 100 ms is 4 s, which covers the respawn delay after the kill.
                Assert.True(world.players[1].alive);
                // Presetting four kills makes the next kill the fifth, which the following
                // assertions show ends the match.
                world.players[0].kills = 4;
                ShootDown(game, world);
                game.Step(100, 6, true);
                Assert.True(GameDriver.Field<bool>(world, "matchOver"));
                // The scoreboard lists pad indexes, winner first, with -1 for the two pads that
                // never joined.
                Assert.Equal(new[] { 0, 1, -1, -1 }, GameDriver.Field<int[]>(world, "scoreboard"));
                Assert.Equal("5", world.players[0].stats_kills);
                // Pad two has died twice, once from each ShootDown.
                Assert.Equal("2", world.players[1].stats_deaths);
                // hits out of bullets fired
                Assert.Equal(world.players[0].hits * 100 / world.players[0].bulletsFired + "%", world.players[0].stats_hitmiss);

                // B on the scoreboard returns to the menu and its theme.
                game.Press(0, Buttons.B);
                Assert.Equal(GameState.Menu, game.State);
                Assert.Equal("menu_theme", GameDriver.Field<Cue>(Game1.sound, "music").Name);
            });
        }

        [Fact]
        public void J9_LastManStandingCountsLivesDownToGameOverAndEndsWithOnePlayerLeft()
        {
            GameDriver.Bought(() => GameDriver.Run(2, game =>
            {
                // One step right from the first game mode selects Last Man Standing in the full
                // version.
                GameWorld world = StartMatch(game, play => Right(play, "gamemodeOption"));
                Assert.Equal(Variables.GameTypes.LastManStanding, world.setting_gameType);
                Ship two = world.players[1];
                // Two lives make the second crash final.
                two.lives = 2;

                Crash(game, two);
                // After 3.1 s the ship is back with one life left, shown as its score text.
                game.Step(100, 31);
                Assert.True(two.alive);
                Assert.Equal("Lives: 1", two.score_text);

                Crash(game, two);
                game.Step(100, 6, true);
                Assert.Equal("Game Over", two.spawntimer_text);
                Assert.True(GameDriver.Field<bool>(world, "matchOver"));
                // Pad one outlives pad two, so it heads the scoreboard.
                Assert.Equal(new[] { 0, 1, -1, -1 }, GameDriver.Field<int[]>(world, "scoreboard"));
            }));
        }

        [Fact]
        public void J10_SurvivalHasNoShotsSpawnsAWellEveryFiveSecondsAndEndsWhenAllAreOut()
        {
            GameDriver.Bought(() => GameDriver.Run(2, game =>
            {
                // Two steps right select Survival, the last mode.
                GameWorld world = StartMatch(game, play => Right(play, "gamemodeOption", 2));
                List<GravityWell> wells = GameDriver.Field<List<GravityWell>>(world, "gravityWells");
                Assert.Empty(wells);

                // Fire is held for 4.9 s: the assertions show Survival fires no bullets and has
                // spawned no well yet.
                game.Pads.SetButton(0, Buttons.A, true);
                game.Step(100, 49);
                game.Pads.SetButton(0, Buttons.A, false);
                Assert.Empty(world.bullets);
                Assert.Empty(wells);
                // Two more steps take the clock to 5.1 s, past the five-second mark, and the first
                // well appears.
                game.Step(100, 2);
                Assert.Single(wells);

                Crash(game, world.players[1]);
                // With one ship still flying after a further second the match goes on; it only
                // ends once pad one's ship is out too.
                game.Step(100, 10);
                Assert.False(GameDriver.Field<bool>(world, "matchOver"));
                Crash(game, world.players[0]);
                game.Step(100, 6, true);
                Assert.True(GameDriver.Field<bool>(world, "matchOver"));
                Assert.Equal(new[] { 0, 1, -1, -1 }, GameDriver.Field<int[]>(world, "scoreboard"));
                // Survival spawns no powerups.
                Assert.Empty(GameDriver.Field<List<Powerup>>(world, "powerups"));
            }));
        }

        private static List<Asteroid> Asteroids(GameWorld world)
        {
            // Only live asteroids count, so dead slots in the array are left out.
            return GameDriver.Field<Asteroid[]>(world, "asteroids").Where(a => a.alive).ToList();
        }

        [Fact]
        public void J11_AsteroidFrequencySendsAsteroidsInFromTheEdges()
        {
            GameDriver.Run(2, game =>
            {
                // frequency 8: one asteroid a second
                GameWorld world = StartMatch(game, play => Right(play, "stroidsTicker", 8));
                List<Asteroid> before = Asteroids(world);
                // The match starts with one live asteroid.
                Assert.Single(before);
                int frames = 0;
                // Counts 16 ms frames until a second asteroid appears, up to 200 frames; 55 to 65
                // frames is about 0.88 to 1.04 s.
                while (Asteroids(world).Count == 1 && frames++ < 200)
                {
                    game.Step(16);
                }
                Assert.InRange(frames, 55, 65);

                // it starts on the line 300 units outside the arena and heads into it
                Asteroid next = Asteroids(world).Except(before).Single();
                Vector3 p = next.position;
                // The edges lie on x = -300, x = 600, y = -300 and y = 600, each within one unit.
                Assert.True(Math.Abs(p.X + 300) < 1 || Math.Abs(p.X - 600) < 1 || Math.Abs(p.Y + 300) < 1 || Math.Abs(p.Y - 600) < 1);
                // A positive dot product of the vector to the arena centre (150, 150) and the
                // velocity means the asteroid moves inward.
                Assert.True(Vector2.Dot(new Vector2(150 - p.X, 150 - p.Y), new Vector2(next.velocity.X, next.velocity.Y)) > 0);
                game.Step(100, 10, true);
                // After one more second it has reached full opacity.
                Assert.Equal(1f, next.alpha);
            });
        }

        [Fact]
        public void J11_FullVersionBeltLargeAsteroidsAndAGravityWellWhereAShipBlewUp()
        {
            GameDriver.Bought(() => GameDriver.Run(2, game =>
            {
                GameWorld world = StartMatch(game, play =>
                {
                    // Five steps right raise the arena size, and the three toggles turn on the
                    // belt, the large asteroids and a well at each blown-up ship.
                    Right(play, "sizeTicker", 5);
                    Right(play, "stroidBeltToggle");
                    Right(play, "megaStroidsToggle");
                    Right(play, "gravDeathToggle");
                });
                // the belt: three quarters of the asteroids, twice as large, orbiting the one well it asks for
                List<GravityWell> wells = GameDriver.Field<List<GravityWell>>(world, "gravityWells");
                Assert.Single(wells);
                List<Asteroid> belt = Asteroids(world);
                Assert.Equal(75, belt.Count);
                // At least one asteroid is larger than the normal maximum scale, which only the
                // large-asteroid option allows.
                Assert.True(belt.Max(a => a.scale) > Variables.ASTEROID_MAXSCALE);
                // An asteroid counts as orbiting if it moves and its velocity is nearly
                // perpendicular to the line from the well. A cosine under 0.05 is within about 3
                // degrees of the tangent.
                int orbiting = belt.Count(a => a.velocity.Length() > 1 &&
                    Math.Abs(Vector3.Dot(Vector3.Normalize(a.position - wells[0].position), Vector3.Normalize(a.velocity))) < 0.05f);
                Assert.InRange(orbiting, 60, 75);
                game.Step(16, 1, true);

                Crash(game, world.players[0]);
                // The crash adds a second well, placed exactly where pad one's ship was.
                Assert.Equal(2, wells.Count);
                Assert.Equal(world.players[0].position, wells[1].position);
            }));
        }

        [Fact]
        public void J12_StartPausesAndResumesAnUnpluggedPadPausesAndBLeaves()
        {
            GameDriver.Run(2, game =>
            {
                GameWorld world = StartMatch(game, play => { });
                Ship one = world.players[0];
                // A speed of 10 gives the ship motion that a pause must freeze.
                one.velocity = new Vector3(10, 0, 0);

                game.Press(0, Buttons.Start);
                Assert.True(GameDriver.Field<bool>(world, "paused"));
                Vector3 held = one.position;
                game.Step(100, 5, true);
                // Half a second of paused frames leaves the position unchanged.
                Assert.Equal(held, one.position);
                // Pad two's Start also resumes, so any joined pad can end the pause, and the
                // moving ship then changes position.
                game.Press(1, Buttons.Start);
                Assert.False(GameDriver.Field<bool>(world, "paused"));
                Assert.NotEqual(held, one.position);

                // Unplugging pad two pauses within one frame, and plugging it back keeps the pause
                // until a Start press.
                game.Pads.Unplug(1);
                game.Step(16);
                Assert.True(GameDriver.Field<bool>(world, "paused"));
                game.Pads.Plug(1);
                game.Step(16);
                Assert.True(GameDriver.Field<bool>(world, "paused"));
                game.Press(0, Buttons.Start);
                Assert.False(GameDriver.Field<bool>(world, "paused"));

                game.Press(1, Buttons.Start);
                // B while paused leaves the match, and the menu's world behind it is a show-off
                // world again.
                game.Press(1, Buttons.B);
                Assert.Equal(GameState.Menu, game.State);
                Assert.Equal(Variables.GameTypes.ShowOff, game.World.setting_gameType);
            });
        }

        [Fact]
        public void J15_ShotsAndExplosionsPlayTheirCuesPlacedRelativeToTheCamera()
        {
            GameDriver.Run(2, game =>
            {
                GameWorld world = StartMatch(game, play => { });
                // Reads the audio engine's list of active cues so the shot and explosion cues can
                // be found by name.
                List<Cue> cues = GameDriver.Field<List<Cue>>(GameDriver.Field<AudioEngine>(Game1.sound, "engine"), "ActiveCues");
                Place(world.players[0], 50, 150);

                // A shoots once it is held: the shot's cue is placed from the camera of that frame
                game.Pads.SetButton(0, Buttons.A, true);
                game.Step(16);
                // The distance is taken after the first held frame, from that frame's camera, and
                // the laser cue's Distance variable must match it to one decimal place.
                float distance = (world.players[0].position - Game1.graphicsEngine.CameraPosition).Length();
                game.Step(16);
                game.Pads.SetButton(0, Buttons.A, false);
                Assert.Equal(distance, cues.Last(c => c.Name == "lasermk1").GetVariable("Distance"), 1);

                Crash(game, world.players[1]);
                // The crash far to the left of the camera plays an explosion cue with a positive
                // distance.
                Assert.Contains(cues, c => c.Name == "explosion" && c.GetVariable("Distance") > 0);
            });
        }

        [Fact]
        public void J16_ShotsThrustHitsAndDeathsRumbleTheirPadForATime()
        {
            GameDriver.Run(2, game =>
            {
                GameWorld world = StartMatch(game, play => { });
                Place(world.players[0], 50, 150);
                // The ships are 10 units apart so a shot reaches pad two's ship within a few
                // frames.
                Place(world.players[1], 60, 153);
                game.Step(100, 2);
                // After 0.2 s with no input neither motor of pad one runs.
                Assert.Equal(Vector2.Zero, game.Pads.Rumble(0));

                game.Press(0, Buttons.RightTrigger);
                // A thrust press sets the high motor to 0.4 and clears it one 16 ms frame later.
                AssertRumble(0, 0.4f, game.Pads.Rumble(0));
                game.Step(16);
                Assert.Equal(Vector2.Zero, game.Pads.Rumble(0));

                // a shot: a short buzz for the shooter, a longer one for the pad whose ship it hits
                game.Pads.SetButton(0, Buttons.A, true);
                game.Step(16, 2);
                game.Pads.SetButton(0, Buttons.A, false);
                game.Step(16);
                // One frame after firing, the shooter's high motor is at 0.5; three frames later
                // it has stopped.
                AssertRumble(0, 0.5f, game.Pads.Rumble(0));
                game.Step(16, 3);
                Assert.Equal(Vector2.Zero, game.Pads.Rumble(0));
                // Waits up to 20 frames for the hit to reach pad two, whose buzz of 0.7 is gone
                // seven frames later.
                for (int i = 0; i < 20 && game.Pads.Rumble(1) == Vector2.Zero; i++)
                {
                    game.Step(16);
                }
                AssertRumble(0, 0.7f, game.Pads.Rumble(1));
                game.Step(16, 7);
                Assert.Equal(Vector2.Zero, game.Pads.Rumble(1));

                Crash(game, world.players[1]);
                game.Step(16);
                // A death sets both motors, 0.2 low and 0.7 high. They still run after 0.9 s and
                // have stopped by 1.1 s.
                AssertRumble(0.2f, 0.7f, game.Pads.Rumble(1));
                game.Step(100, 9);
                AssertRumble(0.2f, 0.7f, game.Pads.Rumble(1));
                game.Step(100, 2);
                Assert.Equal(Vector2.Zero, game.Pads.Rumble(1));
            });
        }

        [Fact]
        public void ShowOffWorldBehindTheMenuTakesNoPlayerAndNoPause()
        {
            GameDriver.Run(2, game =>
            {
                // Two A presses leave the intro; the world shown behind the menu is then a
                // show-off world.
                game.Press(0, Buttons.A);
                game.Press(0, Buttons.A);
                GameWorld world = game.World;
                Assert.Equal(Variables.GameTypes.ShowOff, world.setting_gameType);

                // Pad two's A, Start and B change nothing: the ship stays unjoined, the world is
                // not replaced and it stays ready.
                game.Press(1, Buttons.A);
                game.Press(1, Buttons.Start);
                game.Press(1, Buttons.B);
                game.Step(16, 1, true);
                Assert.False(world.players[1].joined);
                Assert.True(world.IsReady);
                Assert.Same(world, game.World);
            });
        }
    }
}
