/*
 * Drives the menu and its screens through Game1 from the pads and checks selection, the menu
 * sounds, grayed items and value bounds. It also checks that the chosen settings reach the started
 * match, plus sign-in and the trial's banner and powerups. ToMenu leaves the intro first. The
 * helpers read private fields by name, sample the audio engine's active cues and read the back
 * buffer. GameDriver.Bought wraps the checks that need the full version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GravityMatch.GameObjects;
using GravityMatch.MenuSystem;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Valvilix.SelveTro.TalraVex;
using Xunit;
using Types = GravityMatch.Variables.PowerupTypes;

namespace GravityMatch.Tests
{
    /// <summary>
    /// J2-J7, J13, J14: the menu, its screens, sign-in and the trial, through Game1 driven by its pads.
    /// </summary>
    public class MenuJobsTests
    {
        /// <summary>Leaves the intro after its first story texts: a press ends the logo, a second leads to the menu.</summary>
        private static Menu ToMenu(GameDriver game)
        {
            // The first A ends the logo, 0.8 s later the story is running, and the second A leads
            // to the menu.
            game.Press(0, Buttons.A);
            game.Step(100, 8);
            game.Press(0, Buttons.A);
            return GameDriver.Field<Menu>(game, "menu");
        }

        private static int Selected(Menu menu) => GameDriver.Field<int>(menu, "selectedItem");

        private static int Page(GameDriver game) => GameDriver.Field<int>(game, "instructionsPage");

        private static int Wells(GameWorld world) => GameDriver.Field<List<GravityWell>>(world, "gravityWells").Count;

        private static void Press(GameDriver game, Buttons button, int times = 1)
        {
            for (int i = 0; i < times; i++)
            {
                game.Press(0, button);
            }
        }

        /// <summary>Presses a button; returns the cues started by the frame that saw it go down.</summary>
        private static List<string> PressHeard(GameDriver game, Buttons button)
        {
            // The new cue names are those active after the frame but not before it.
            List<Cue> cues = GameDriver.Field<List<Cue>>(GameDriver.Field<AudioEngine>(Game1.sound, "engine"), "ActiveCues");
            List<Cue> before = new List<Cue>(cues);
            game.Pads.SetButton(0, button, true);
            game.Step(16);
            List<string> heard = cues.Except(before).Select(c => c.Name).ToList();
            // Releasing the button and stepping one more frame lets the next press register as a
            // new one.
            game.Pads.SetButton(0, button, false);
            game.Step(16);
            return heard;
        }

        private static string[] Grayed(Menu play) =>
            Enumerable.Range(0, 15).Select(play.GetItem).Where(i => !i.Enabled && i.Name != "").Select(i => i.Name).ToArray();

        /// <summary>Steps the selected value item past both its bounds and leaves it at the top.</summary>
        private static void StepToBounds(GameDriver game, Menu play, string name, float min, float max)
        {
            MenuValueItem item = (MenuValueItem)play.GetItem(name);
            // The item must already be selected, since the presses go to the selection.
            Assert.Same(item, play.GetItem(Selected(play)));
            // Twenty-five presses each way must reach the bound and hold there; the item is left
            // at its maximum.
            Press(game, Buttons.DPadLeft, 25);
            Assert.Equal(min, item.Value);
            Press(game, Buttons.DPadRight, 25);
            Assert.Equal(max, item.Value);
        }

        [Fact]
        public void J2_MainMenuMovesWithDPadAndRepeatingStickActsWithAAndGoesBackWithB()
        {
            GameDriver.Run(1, game =>
            {
                Menu menu = ToMenu(game);
                // Stick y of -1 moves the selection down, and holding it repeats.
                game.Pads.SetStick(0, 0, 0, -1);
                // The first 20 ms frame moves the selection to 1, the next 180 ms leave it there,
                // and the frame at 200 ms moves it to 2.
                game.Step(20);
                Assert.Equal(1, Selected(menu));
                game.Step(20, 9);
                Assert.Equal(1, Selected(menu));
                game.Step(20);
                Assert.Equal(2, Selected(menu));
                game.Pads.SetStick(0, 0, 0, 1);
                // Holding the stick up for 200 ms moves the selection back only once.
                game.Step(20, 10);
                Assert.Equal(1, Selected(menu));
                game.Pads.SetStick(0, 0, 0, 0);

                Assert.Equal(new[] { "menuselect" }, PressHeard(game, Buttons.DPadUp));
                Assert.Equal(0, Selected(menu));
                // The selection wraps: up from 0 goes to the last item, 4, and down from 4 returns
                // to 0.
                Press(game, Buttons.DPadUp);
                Assert.Equal(4, Selected(menu));
                Press(game, Buttons.DPadDown);
                Assert.Equal(0, Selected(menu));

                // A on the first item opens Play! with the action sound, and B returns with the
                // back sound.
                Assert.Equal(new[] { "menuaction" }, PressHeard(game, Buttons.A));
                Assert.Same(menu.GetItem("playMenu"), GameDriver.Field<Menu>(menu, "activeChild"));
                Assert.Equal(new[] { "menuback" }, PressHeard(game, Buttons.B));
                Assert.Same(menu, GameDriver.Field<Menu>(menu, "activeChild"));
                Assert.Equal(GameState.Menu, game.State);
            });
        }

        [Fact]
        public void J3_TrialPlaySettingsStepToTheirBoundsSkipGrayedItemsAndStartTheMatchWithThem()
        {
            GameDriver.Run(1, game =>
            {
                Menu play = (Menu)ToMenu(game).GetItem("playMenu");
                Press(game, Buttons.A);
                // In the trial, only the game mode, lives and the three full-version options are
                // grayed.
                Assert.Equal(new[] { "gamemodeOption", "livesTicker", "stroidBeltToggle", "megaStroidsToggle", "gravDeathToggle" }, Grayed(play));

                StepToBounds(game, play, "sizeTicker", 300, 800);
                Press(game, Buttons.DPadDown);
                StepToBounds(game, play, "gravityWellsTicker", 0, 10);
                Press(game, Buttons.DPadDown);
                StepToBounds(game, play, "stroidsTicker", 0, 10);
                Press(game, Buttons.DPadDown);
                StepToBounds(game, play, "scoreTicker", 5, 100);
                Press(game, Buttons.DPadDown);
                // A left press turns each toggle off.
                Press(game, Buttons.DPadLeft);
                Assert.False(((MenuToggle)play.GetItem("powerupsToggle")).On);
                Press(game, Buttons.DPadDown);
                Press(game, Buttons.DPadLeft);
                Assert.False(((MenuToggle)play.GetItem("slowmoToggle")).On);
                Press(game, Buttons.DPadDown);
                // The selection is now on the start item, so A starts the match with every ticker
                // at its top value.
                Press(game, Buttons.A);

                Assert.Equal(GameState.Game, game.State);
                GameWorld world = game.World;
                Assert.Equal(Variables.GameTypes.Deathmatch, world.setting_gameType);
                Assert.Equal(800, GameDriver.Field<int>(world, "setting_sizeX"));
                Assert.Equal(10, Wells(world));
                Assert.Equal(10, GameDriver.Field<int>(world, "setting_asteroid_frequency"));
                Assert.Equal(100, world.setting_targetScore);
                Assert.False(GameDriver.Field<bool>(world, "setting_powerups"));
                Assert.False(GameDriver.Field<bool>(world, "setting_slowmo"));
                // the intro's story texts stay behind
                Assert.Empty(GameDriver.Field<List<TextObject>>(Game1.textManager, "list"));
            });
        }

        [Fact]
        public void J3_FullVersionOffersTheGameModesAndTheThreeOptions()
        {
            GameDriver.Bought(() =>
            {
                GameDriver.Run(1, game =>
                {
                    Menu play = (Menu)ToMenu(game).GetItem("playMenu");
                    Press(game, Buttons.A);
                    // In a full-version Deathmatch, only lives are grayed.
                    Assert.Equal(new[] { "livesTicker" }, Grayed(play));
                    // Mode 2 is Survival, which grays the wells, score, lives, powerups and the
                    // well-at-death option.
                    StepToBounds(game, play, "gamemodeOption", 0, 2);
                    Assert.Equal(new[] { "gravityWellsTicker", "scoreTicker", "livesTicker", "powerupsToggle", "gravDeathToggle" }, Grayed(play));
                    // One left press gives Last Man Standing, where only the score target is
                    // grayed.
                    Press(game, Buttons.DPadLeft);
                    Assert.Equal(new[] { "scoreTicker" }, Grayed(play));

                    // The four down presses land on lives because the grayed score ticker is
                    // passed over.
                    Press(game, Buttons.DPadDown, 4);
                    StepToBounds(game, play, "livesTicker", 5, 100);
                    Press(game, Buttons.DPadDown, 3);
                    // Turning the belt on grays the wells ticker, since the belt brings its own
                    // single well.
                    Press(game, Buttons.DPadRight);
                    Assert.Equal(new[] { "gravityWellsTicker", "scoreTicker" }, Grayed(play));
                    Press(game, Buttons.DPadDown);
                    Press(game, Buttons.DPadRight);
                    Press(game, Buttons.DPadDown);
                    Press(game, Buttons.DPadRight);
                    Press(game, Buttons.DPadDown);
                    // After the large asteroids and the well at death are toggled on, A starts the
                    // match.
                    Press(game, Buttons.A);

                    GameWorld world = game.World;
                    Assert.Equal(Variables.GameTypes.LastManStanding, world.setting_gameType);
                    // Every ship is given the lives setting, including the fourth, unjoined one.
                    Assert.Equal(100, world.players[3].lives);
                    Assert.Equal(1, Wells(world));
                    Assert.True(world.setting_megastroids);
                    Assert.True(GameDriver.Field<bool>(world, "setting_gravdeath"));
                });
            });
        }

        [Fact]
        public void J4_ControlsShowAndBLeadsBack()
        {
            GameDriver.Run(1, game =>
            {
                Menu menu = ToMenu(game);
                Press(game, Buttons.DPadDown);
                Press(game, Buttons.A);
                Assert.Equal(GameState.Controls, game.State);
                game.Step(16, 1, true);
                Press(game, Buttons.B);
                Assert.Equal(GameState.Menu, game.State);
                // Returning from the controls screen keeps the menu selection on that item.
                Assert.Equal(1, Selected(menu));
            });
        }

        [Fact]
        public void J5_InstructionsTurnTheirNinePagesWithinBoundsAndBLeadsBack()
        {
            GameDriver.Run(1, game =>
            {
                ToMenu(game);
                Press(game, Buttons.DPadDown, 2);
                Press(game, Buttons.A);
                Assert.Equal(GameState.Instructions, game.State);
                // Left on page 1 stays on page 1, and right on page 9 stays on 9.
                Press(game, Buttons.DPadLeft);
                for (int page = 1; page <= 9; page++)
                {
                    Assert.Equal(page, Page(game));
                    game.Step(16, 1, true);
                    Press(game, Buttons.DPadRight);
                }
                Assert.Equal(9, Page(game));

                game.Step(20, 10);
                // Holding the stick left turns back a page on its first frame and again 200 ms
                // later.
                game.Pads.SetStick(0, 0, -1, 0);
                game.Step(20, 10);
                Assert.Equal(8, Page(game));
                game.Step(20);
                Assert.Equal(7, Page(game));
                game.Pads.SetStick(0, 0, 0, 0);

                Press(game, Buttons.B);
                Assert.Equal(GameState.Menu, game.State);
            });
        }

        [Fact]
        public void J6_CreditsShowAndBLeadsBack()
        {
            GameDriver.Run(1, game =>
            {
                ToMenu(game);
                Press(game, Buttons.DPadDown, 3);
                Press(game, Buttons.A);
                Assert.Equal(GameState.Credits, game.State);
                game.Step(16, 1, true);
                Press(game, Buttons.B);
                Assert.Equal(GameState.Menu, game.State);
            });
        }

        [Fact]
        public void J7_QuitToLibraryAsksMonoGameToExit()
        {
            GameDriver.Run(1, game =>
            {
                ToMenu(game);
                // Up from the first item wraps to the last item, which asks the game to exit.
                Press(game, Buttons.DPadUp);
                Assert.False(GameDriver.Field<bool>(game, "_shouldExit"));
                Press(game, Buttons.A);
                Assert.True(GameDriver.Field<bool>(game, "_shouldExit"));
            });
        }

        [Fact]
        public void J13_SignedInGamertagAndPictureReachTheMatchUntilSignOut()
        {
            GameDriver.Run(1, game =>
            {
                // Signing in pad one before the match lets its ship take the gamertag and picture.
                SignedInGamer.SignIn(PlayerIndex.One, "Alex");
                ToMenu(game);
                Press(game, Buttons.A);
                // In Play!, up from the first item lands on start.
                Press(game, Buttons.DPadUp);
                Press(game, Buttons.A);
                game.Step(16, 1, true);
                Ship ship = game.World.players[0];
                Assert.True(ship.joined);
                Assert.Equal("Alex", ship.gamertag);
                Assert.NotNull(ship.gamerpic);

                SignedInGamer.SignOut(PlayerIndex.One);
                // 1.6 s after sign-out, the ship falls back to the default name and has no
                // picture.
                game.Step(100, 16);
                Assert.Equal("Player One", ship.gamertag);
                Assert.Null(ship.gamerpic);
            });
        }

        /// <summary>Where the banner's strip is bright: its text, as the panel darkens the world behind.</summary>
        private static bool[] BannerStrip(GameDriver game)
        {
            // Reads a 500 by 30 strip at (250, 180) and marks the pixels whose three channels all
            // exceed 200.
            game.Step(16, 1, true);
            Color[] strip = new Color[500 * 30];
            game.GraphicsDevice.GetBackBufferData(new Rectangle(250, 180, 500, 30), strip, 0, strip.Length);
            return strip.Select(c => c.R > 200 && c.G > 200 && c.B > 200).ToArray();
        }

        private static Types[] PowerupKinds(GameWorld world)
        {
            // Reseeding the world's generator makes the 1000 draws repeat, and the distinct kinds
            // are sorted by their enum value.
            world.r = new Random(1);
            return Enumerable.Range(0, 1000).Select(i => world.RandomPowerup()).Distinct().OrderBy(t => t).ToArray();
        }

        [Fact]
        public void J14_TrialScrollsItsBannerAndGivesFivePowerupKindsTheFullVersionNeither()
        {
            GameDriver.Run(1, game =>
            {
                ToMenu(game);
                bool[] banner = BannerStrip(game);
                Assert.Contains(true, banner);
                game.Step(100, 5);
                // Half a second later the bright pixels have moved, so the banner scrolls.
                Assert.NotEqual(banner, BannerStrip(game));
                // The trial only draws these five powerup kinds.
                Assert.Equal(new[] { Types.Multishot, Types.DamageI, Types.DamageII, Types.Shielding, Types.Attractor }, PowerupKinds(game.World));

                GameDriver.Bought(() =>
                {
                    // In the full version the strip has no bright pixels, and every powerup kind
                    // can be drawn.
                    Assert.DoesNotContain(true, BannerStrip(game));
                    Assert.Equal(Variables.POWERUP_NPOWERUPS, PowerupKinds(game.World).Length);
                });
            });
        }
    }
}
