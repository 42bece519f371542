/*
 * Checks the match rules by building each GameWorld by hand inside a running GameDriver, so
 * Game1's shared input, text manager, sound and graphics engine exist. Helpers place ships and
 * asteroids in fixed pool slots, call private methods and set private fields by reflection, and
 * read results back through GameDriver.Field. Step opens Game1.input around each private update
 * call, so any input read during it falls inside a frame as ControllerManager requires. Tick runs
 * one ship's own Update instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GravityMatch.GameObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Valvilix.SelveTro.TalraVex;
using Xunit;
using P = GravityMatch.Variables.PowerupTypes;
using D = GravityMatch.Variables.DamageTypes;
using G = GravityMatch.Variables.GameTypes;

namespace GravityMatch.Tests
{
    /// <summary>
    /// The rules the matches rest on (J8-J11): scoring, damage, power-ups, asteroids, gravity, spawn points, the end
    /// of a match. Each test drives a GameWorld of its own, with the statics of a started Game1; the world's private
    /// update steps are called directly, with 0 ms where nothing should move.
    /// </summary>
    public class GameRulesTests
    {
        /// <summary>
        /// Instance members only, public or not. GetMethod with these flags throws
        /// AmbiguousMatchException if a name is overloaded, and neither lookup finds private
        /// members declared on base types.
        /// </summary>
        private const BindingFlags All = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

        /// <summary>
        /// The fixed seed 5 makes random placements repeat from run to run. It is set before
        /// NewWorld so that any draws NewWorld makes from r come from it. size serves as both width
        /// and height.
        /// </summary>
        private static GameWorld NewWorld(G type, int size = 500, int lives = 5, int target = 10, bool belt = false)
        {
            GameWorld world = new GameWorld();
            world.r = new Random(5);
            world.NewWorld(size, size, 0, 0, false, false, false, belt, false, lives, target, type);
            return world;
        }

        private static object Call(object owner, string name, params object[] args)
        {
            try
            {
                // Invoke wraps anything the method throws in TargetInvocationException, and
                // rethrowing the inner exception lets the test see the real failure. A name with
                // no matching instance method leaves GetMethod null, which surfaces as
                // NullReferenceException.
                return owner.GetType().GetMethod(name, All).Invoke(owner, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// Looks only on the runtime type; unlike GameDriver.Field, it does not walk base types.
        /// </summary>
        private static void Set(object owner, string name, object value)
        {
            owner.GetType().GetField(name, All).SetValue(owner, value);
        }

        /// <summary>Runs one of the world's update steps as a collision pass, with the input open as Game1 has it.</summary>
        private static void Step(GameWorld world, string update, int milliseconds = 0)
        {
            // Each call is made a collision pass, as the checks in the tests expect.
            Set(world, "qualityCollitionPass", true);
            // The finally block closes the input even when the step throws; a frame left open
            // would make the next InputBegin throw InvalidOperationException.
            Game1.input.InputBegin(16);
            try
            {
                // milliseconds is boxed as an int, so the named method must take exactly one int.
                Call(world, update, milliseconds);
            }
            finally
            {
                Game1.input.InputEnd();
            }
        }

        private static void Tick(Ship ship, int milliseconds)
        {
            // Update takes its time by ref; passing a local copy keeps the caller's argument as it
            // was, whatever Update does with it.
            ship.Update(ref milliseconds);
        }

        private static Ship Spawn(GameWorld world, int index, float x, float y, params P[] powerups)
        {
            // Ships come from the world's fixed players array, so spawning an index again reuses
            // the same object. A test may keep its Ship variable across respawns, and each respawn
            // starts the ship over with only the power-ups given here.
            Ship ship = world.players[index];
            ship.Spawn(new Vector3(x, y, 0));
            foreach (P powerup in powerups)
            {
                ship.AddPowerup(powerup);
            }
            return ship;
        }

        private static Asteroid Rock(GameWorld world, int index, float x, float y, float scale, float vx = 0)
        {
            // Asteroids live in a fixed pool. SetAsteroid revives the slot at that index with the
            // given place, an X-only velocity and a scale, so reusing an index moves the same
            // rock, even one killed earlier.
            Asteroid rock = GameDriver.Field<Asteroid[]>(world, "asteroids")[index];
            rock.SetAsteroid(new Vector3(x, y, 0), new Vector2(vx, 0), Vector3.Zero, scale);
            return rock;
        }

        /// <summary>The bullets one shot of the ship adds, its reload cleared first.</summary>
        private static List<Bullet> Shoot(GameWorld world, Ship ship)
        {
            // Counting first and skipping that many afterwards keeps only this shot's bullets,
            // which relies on ShootEM appending to the end of world.bullets. Clearing the reload
            // timer lets a ship fire again right after its last shot.
            int before = world.bullets.Count;
            Set(ship, "emBulletTimer", 0);
            Call(ship, "ShootEM");
            return world.bullets.Skip(before).ToList();
        }

        private static Vector2 Force(GameWorld world, float x, float y)
        {
            // ForceOnPoint returns its result through its third parameter. Invoke copies the
            // by-ref value back into this same array, which reaches Call intact because an
            // object[] passed to params is used as the array itself. The gravity tests expect mass
            // × 10 / distance².
            object[] args = { new Vector3(x, y, 0), 10f, null };
            Call(world, "ForceOnPoint", args);
            return (Vector2)args[2];
        }

        private static float Energy(Ship ship)
        {
            return GameDriver.Field<float>(ship, "energy");
        }

        private static List<TextObject> Texts()
        {
            return GameDriver.Field<List<TextObject>>(Game1.textManager, "list");
        }

        private static string Text(TextObject text)
        {
            return GameDriver.Field<string>(text, "text");
        }

        private static List<Cue> Cues()
        {
            return GameDriver.Field<List<Cue>>(GameDriver.Field<AudioEngine>(Game1.sound, "engine"), "ActiveCues");
        }

        /// <summary>The depth speeds of the asteroid debris particles so far.</summary>
        private static List<float> DebrisDepths()
        {
            // Finds the debris system by its name in the engine's dictionary, then reads the Z of
            // every vertex velocity. Each particle has four vertices, so three particles give
            // twelve values.
            object debris = GameDriver.Field<System.Collections.IList>(Game1.graphicsEngine, "particleSystems")
                [GameDriver.Field<Dictionary<string, int>>(Game1.graphicsEngine, "particleSystemDictionary")["debree_asteroid"]];
            Array vertices = GameDriver.Field<Array>(debris, "particleVertices");
            FieldInfo velocity = vertices.GetType().GetElementType().GetField("velocity", All);
            return Enumerable.Range(0, 4 * GameDriver.Field<int>(debris, "nParticles"))
                .Select(i => ((Vector3)velocity.GetValue(vertices.GetValue(i))).Z).ToList();
        }

        private static float Angle(Bullet bullet)
        {
            // Gives 0 for a bullet flying along +X; a positive angle turns it towards +Y.
            return (float)Math.Atan2(bullet.velocity.Y, bullet.velocity.X);
        }

        // ---- scoring ----

        [Fact]
        public void AKillGoesToTheLastHitterWhileItsMemoryLastsAndIsASuicideAfter()
        {
            GameDriver.Run(1, game =>
            {
                GameWorld world = NewWorld(G.Deathmatch);
                Ship victim = Spawn(world, 0, 100, 100);
                Ship shooter = Spawn(world, 1, 300, 300);
                Ship behind = Spawn(world, 2, 102, 100);

                // a bullet over two ships hits the first only
                world.bullets.Add(new Bullet(new Vector2(101, 100), Vector2.Zero, 1, D.EMBulletMk1, world, false, false));
                // The bullet of owner 1 sits between the victim at x 100 and the ship behind it at
                // x 102. Only the victim records player 1 as last hitter, and the shooter's hits
                // count rises to 1.
                Step(world, "UpdatePlayers");
                Assert.Equal(1, victim.lastHitBy);
                Assert.Equal(1, shooter.hits);
                Assert.Equal(-1, behind.lastHitBy);
                Assert.True(world.bullets[0].dispose);

                // One millisecond short of the last-hit timer, the collision death still credits
                // player 1 with the kill, so it is not counted as a suicide.
                Tick(victim, Variables.GAMEPLAY_LASTHIT_TIMER - 1);
                victim.Damage(D.Collition);
                Assert.Equal(new[] { 1, 0, 1 }, new[] { shooter.kills, victim.suicides, victim.deaths });

                Spawn(world, 0, 100, 100);
                world.bullets.Add(new Bullet(new Vector2(100, 100), Vector2.Zero, 1, D.EMBulletMk1, world, false, false));
                Step(world, "UpdatePlayers");
                // Running past the full timer forgets the hitter, so the next collision death
                // counts as a suicide: kills stay at 1 while suicides and deaths rise.
                Tick(victim, Variables.GAMEPLAY_LASTHIT_TIMER);
                Tick(victim, 1);
                Assert.Equal(-1, victim.lastHitBy);
                victim.Damage(D.Collition);
                Assert.Equal(new[] { 1, 1, 2 }, new[] { shooter.kills, victim.suicides, victim.deaths });
            });
        }

        [Fact]
        public void DeathmatchScoreIsKillsLessSuicidesWithItsTextAndCalloutsNearTheLimit()
        {
            GameDriver.Run(1, game =>
            {
                GameWorld world = NewWorld(G.Deathmatch, target: 10);
                Ship ship = Spawn(world, 0, 100, 100);
                ship.kills = 6;
                // This first tick takes in the jump to six kills, so each tick in the loop sees
                // exactly one kill more.
                Tick(ship, 16);

                // With a target of 10, kills 7, 8 and 9 leave three, two and one to go. Each
                // brings a "+1" text and exactly one new cue with the matching callout.
                foreach (string callout in new[] { "three_kills", "two_kills", "one_kills" })
                {
                    int cues = Cues().Count;
                    ship.kills++;
                    Tick(ship, 16);
                    Assert.Equal("+1", Text(Texts().Last()));
                    Assert.Equal(callout, Cues().Skip(cues).Single().Name);
                }
                // score_text follows kills less suicides, 9 here.
                Assert.Equal("Score: 9", ship.score_text);

                // A suicide lowers the score to 8 and shows "-1" in red.
                ship.suicides++;
                Tick(ship, 16);
                Assert.Equal(8, ship.score);
                Assert.Equal("-1", Text(Texts().Last()));
                Assert.Equal(Color.Red.ToVector3(), GameDriver.Field<Color>(Texts().Last(), "color").ToVector3());
            });
        }

        [Fact]
        public void ALateJoinerIsBalancedToTheWeakestPlayerStillInThePerMode()
        {
            GameDriver.Run(1, game =>
            {
                GameWorld deathmatch = NewWorld(G.Deathmatch);
                Ship a = Spawn(deathmatch, 0, 100, 100), b = Spawn(deathmatch, 1, 300, 300);
                a.kills = 5; a.suicides = 1; a.score = 4;
                b.kills = 4; b.suicides = 1; b.score = 3;
                deathmatch.players[3].joined = true;
                // In deathmatch the joiner copies the kills and suicides of the lowest scorer: 4
                // and 1 from player 1, who has a score of 3.
                Call(deathmatch, "BalancePlayer", 3);
                Assert.Equal(new[] { 4, 1 }, new[] { deathmatch.players[3].kills, deathmatch.players[3].suicides });

                GameWorld lastMan = NewWorld(G.LastManStanding);
                Spawn(lastMan, 0, 100, 100).lives = 6;
                Spawn(lastMan, 1, 300, 300).lives = 4;
                Spawn(lastMan, 2, 200, 200).lives = 0;
                // Player 2 is out of the game, so its 0 lives are passed over, and the joiner gets
                // 4, the fewest among the players still in.
                lastMan.players[2].gameover = true;
                lastMan.players[3].joined = true;
                Call(lastMan, "BalancePlayer", 3);
                Assert.Equal(4, lastMan.players[3].lives);

                GameWorld survival = NewWorld(G.Survival);
                Spawn(survival, 0, 100, 100).timeAlive = 9000;
                Spawn(survival, 1, 300, 300).timeAlive = 4000;
                survival.players[3].joined = true;
                // In survival the joiner takes the shortest time alive, 4000 ms.
                Call(survival, "BalancePlayer", 3);
                Assert.Equal(4000, survival.players[3].timeAlive);
            });
        }

        // ---- damage ----

        [Fact]
        public void BulletsDrainEnergyThenTheHullShieldingSoftensThemAndCollisionsKill()
        {
            GameDriver.Run(1, game =>
            {
                GameWorld world = NewWorld(G.Deathmatch);
                Ship ship = Spawn(world, 0, 100, 100);
                ship.Damage(D.EMBulletMk1);
                // A fresh spawn has 1000 energy; Mk1, Mk2 and Mk3 bullets take 140, 160 and 180 of
                // it.
                Assert.Equal(1000f - 140, Energy(ship));
                ship.Damage(D.EMBulletMk2);
                Assert.Equal(1000f - 140 - 160, Energy(ship));
                ship.Damage(D.EMBulletMk3);
                Assert.Equal(1000f - 140 - 160 - 180, Energy(ship));

                Set(ship, "energy", 100f);
                // With only 100 energy left, the 140 bullet empties the energy to exactly 0 rather
                // than below it, and the hull drops to 960 without the ship dying.
                ship.Damage(D.EMBulletMk1);
                Assert.Equal(0f, Energy(ship));
                Assert.Equal(960, GameDriver.Field<int>(ship, "hull"));
                Assert.False(ship.dispose);
                // A hull of 10 cannot take an Mk3 hit, so the ship is disposed.
                Set(ship, "hull", 10);
                ship.Damage(D.EMBulletMk3);
                Assert.True(ship.dispose);

                // The respawn restores full energy, and Shielding cuts the Mk1 hit from 140 to 60,
                // so 940 remains.
                Spawn(world, 0, 100, 100, P.Shielding);
                ship.Damage(D.EMBulletMk1);
                Assert.Equal(1000f - 140 + 80, Energy(ship));
                // A collision kills even a shielded ship that has energy to spare.
                ship.Damage(D.Collition);
                Assert.True(ship.dispose);
            });
        }

        // ---- power-ups ----

        [Fact]
        public void EngineRaisesTheThrustAndEnergyrateTheRefill()
        {
            GameDriver.Run(1, game =>
            {
                GameWorld world = NewWorld(G.Deathmatch);
                foreach (P[] powerups in new[] { new P[0], new[] { P.Engine } })
                {
                    Ship ship = Spawn(world, 0, 100, 100, powerups);
                    // Full thrust for one second gives 35 units per second without power-ups and
                    // 49 with Engine, 1.4 times as much.
                    Call(ship, "Thruster", 1f);
                    Tick(ship, 1000);
                    Assert.Equal(powerups.Length == 0 ? 35f : 49f, ship.velocity.X, 3);
                }
                foreach (P[] powerups in new[] { new P[0], new[] { P.Energyrate } })
                {
                    Ship ship = Spawn(world, 0, 100, 100, powerups);
                    // Starting from empty, one second refills 220 energy without power-ups and 330
                    // with Energyrate, 1.5 times as much.
                    Set(ship, "energy", 0f);
                    Tick(ship, 1000);
                    Assert.Equal(powerups.Length == 0 ? 220f : 330f, Energy(ship), 3);
                }
            });
        }

        [Fact]
        public void MultishotFiresBothGunsAndSideshotAddsAnOutwardDiagonalPerGun()
        {
            GameDriver.Run(1, game =>
            {
                GameWorld world = NewWorld(G.Deathmatch);
                Ship ship = Spawn(world, 0, 100, 100);
                Bullet single = Shoot(world, ship).Single();
                // A plain shot from a fresh spawn leaves along +X at 140 and costs
                // EMGUN_BULLETCOST energy.
                Assert.Equal(new Vector2(140, 0), single.velocity);
                Assert.Equal(1000f - Variables.EMGUN_BULLETCOST, Energy(ship));

                Spawn(world, 0, 100, 100, P.Multishot);
                List<Bullet> dual = Shoot(world, ship);
                // Multishot fires from two guns 5 units either side of the ship's y of 100, both
                // straight ahead.
                Assert.Equal(new[] { 95f, 105f }, dual.Select(b => b.position.Y).OrderBy(y => y));
                Assert.All(dual, b => Assert.Equal(new Vector2(140, 0), b.velocity));

                Spawn(world, 0, 100, 100, P.Sideshot);
                List<Bullet> side = Shoot(world, ship);
                Assert.Equal(2, side.Count);
                // Sideshot alone adds a second bullet from the same spot, turned 0.1 radians
                // towards the side of y 100 that the spot lies on, so it points outward.
                Assert.Equal(side[0].position, side[1].position);
                Assert.Equal(0f, Angle(side[0]), 4);
                Assert.Equal(0.1f * Math.Sign(side[1].position.Y - 100), Angle(side[1]), 4);

                Spawn(world, 0, 100, 100, P.Multishot, P.Sideshot);
                List<Bullet> four = Shoot(world, ship);
                // Both power-ups together give four bullets, two of them straight, with every
                // diagonal turned outward from its gun's side.
                Assert.Equal(4, four.Count);
                Assert.All(four.Where(b => Angle(b) != 0), b => Assert.Equal(0.1f * Math.Sign(b.position.Y - 100), Angle(b), 4));
                Assert.Equal(2, four.Count(b => Angle(b) == 0));

                GameWorld survival = NewWorld(G.Survival);
                // In survival a ship fires no bullets at all.
                Assert.Empty(Shoot(survival, Spawn(survival, 0, 100, 100)));
            });
        }

        [Fact]
        public void WeaponPowerupsMarkTheBulletsAndRapidFireHalvesTheReload()
        {
            GameDriver.Run(1, game =>
            {
                GameWorld world = NewWorld(G.Deathmatch);
                Ship ship = Spawn(world, 0, 100, 100);
                // Adding DamageI, then DamageII, raises the bullet mark from Mk1 to Mk2 to Mk3.
                Assert.Equal(D.EMBulletMk1, Shoot(world, ship)[0].damageType);
                ship.AddPowerup(P.DamageI);
                Assert.Equal(D.EMBulletMk2, Shoot(world, ship)[0].damageType);
                ship.AddPowerup(P.DamageII);
                Assert.Equal(D.EMBulletMk3, Shoot(world, ship)[0].damageType);

                Ship plain = Spawn(world, 1, 300, 100), rapid = Spawn(world, 2, 300, 300, P.Firingrate);
                foreach (Ship s in new[] { plain, rapid })
                {
                    Shoot(world, s);
                    // Half the reload time later, ShootEM is called without clearing the timer.
                    // Only the Firingrate ship fires again, which leaves it with two bullets
                    // against the plain ship's one.
                    Tick(s, Variables.EMGUN_RELOADTIME / 2);
                    Call(s, "ShootEM");
                }
                Assert.Equal(1, world.bullets.Count(b => b.ownerIndex == 1));
                Assert.Equal(2, world.bullets.Count(b => b.ownerIndex == 2));
            });
        }

        [Fact]
        public void PhasedShotsPassThroughAsteroidsAndBouncyShotsBounceOffThemAndTheBorder()
        {
            GameDriver.Run(1, game =>
            {
                GameWorld world = NewWorld(G.Deathmatch);
                Asteroid rock = Rock(world, 0, 250, 250, 20);
                Bullet plain = Shoot(world, Spawn(world, 0, 100, 100))[0];
                Bullet phased = Shoot(world, Spawn(world, 1, 100, 300, P.PhasedShot))[0];
                Bullet bouncy = Shoot(world, Spawn(world, 2, 300, 100, P.BouncyShot))[0];
                // Only the bullets of the two powered ships carry the phased and bouncy flags.
                Assert.True(phased.phased && bouncy.bouncy && !plain.phased && !plain.bouncy);

                phased.position = new Vector3(245, 250, 0);
                // A phased bullet inside the rock is neither disposed nor shrinks it.
                Step(world, "UpdateAsteroids");
                Assert.False(phased.dispose);
                Assert.Equal(20f, rock.scale);

                plain.position = new Vector3(245, 250, 0);
                // A plain Mk1 bullet is used up and takes 0.3 off the scale, from 20 to 19.7.
                Step(world, "UpdateAsteroids");
                Assert.True(plain.dispose);
                Assert.Equal(19.7f, rock.scale, 4);

                // With the phased bullet moved out of the way, the bouncy one survives the rock
                // with its X velocity reversed and still chips 0.3 off, from 19.7 to 19.4.
                phased.position = new Vector3(400, 400, 0);
                bouncy.position = new Vector3(245, 250, 0);
                Step(world, "UpdateAsteroids");
                Assert.False(bouncy.dispose);
                Assert.True(bouncy.velocity.X < 0);
                Assert.Equal(19.4f, rock.scale, 4);

                bouncy.position = new Vector3(-1, 100, 0);
                bouncy.velocity = new Vector2(-140, 0);
                phased.position = new Vector3(-1, 200, 0);
                // At x -1, the bouncy bullet heading left is turned back to +140, while the phased
                // one outside the arena is disposed.
                Step(world, "UpdateBullets");
                Assert.Equal(140f, bouncy.velocity.X);
                Assert.False(bouncy.dispose);
                Assert.True(phased.dispose);
            });
        }

        [Fact]
        public void TurretFiresAtTheNearestLivingEnemy()
        {
            GameDriver.Run(1, game =>
            {
                GameWorld world = NewWorld(G.Deathmatch);
                Ship ship = Spawn(world, 0, 20, 20, P.Turret);
                Spawn(world, 1, 120, 20);
                Spawn(world, 2, 20, 70);
                // From (20, 20), the enemies lie 100 units to the right and 50 units below. One
                // tick fires a single shot at speed 140 straight along +Y, at the nearer one.
                Tick(ship, 16);
                Bullet shot = world.bullets.Single();
                Assert.Equal(0, shot.ownerIndex);
                Assert.Equal(0f, shot.velocity.X, 3);
                Assert.Equal(140f, shot.velocity.Y, 3);
            });
        }

        [Fact]
        public void APowerupLastsThirtySecondsAndSaysWhenItIsFinished()
        {
            GameDriver.Run(1, game =>
            {
                GameWorld world = NewWorld(G.Deathmatch);
                Ship ship = Spawn(world, 0, 100, 100, P.Engine);
                Assert.Equal("ENGINE+", Text(Texts().Last()));
                // At 29999 ms the power-up still counts once. The next millisecond ends it at
                // exactly 30000 ms and adds one PowerupFinished text with the same label.
                Tick(ship, 29999);
                Assert.Equal(1, ship.powerupsActive[(int)P.Engine]);
                int texts = Texts().Count;
                Tick(ship, 1);
                Assert.Equal(0, ship.powerupsActive[(int)P.Engine]);
                TextObject finished = Texts().Skip(texts).Single();
                Assert.Equal("PowerupFinished", finished.GetType().Name);
                Assert.Equal("ENGINE+", Text(finished));
            });
        }

        // ---- collisions of ships ----

        [Fact]
        public void ShipsHittingAsteroidsTakeDamageBySpeedAndFastHitsBreakBoth()
        {
            GameDriver.Run(1, game =>
            {
                GameWorld world = NewWorld(G.Deathmatch);
                // relative speed, asteroid scale: ship killed, asteroid killed, energy left
                foreach ((float speed, float scale, bool shipDies, bool rockDies, float energy) in new[]
                {
                    (100f, 20f, true, true, 0f), (80f, 10f, true, true, 0f), (80f, 12f, true, false, 0f), (20f, 20f, false, false, 860f)
                })
                {
                    // Player 0 and asteroid 0 are reused each round. The rock's centre is placed
                    // scale × 0.8, its collision radius, ahead of the ship's centre, so the two
                    // meet in this step.
                    Ship ship = Spawn(world, 0, 100, 100);
                    ship.velocity.X = speed;
                    Asteroid rock = Rock(world, 0, 100 + scale * 0.8f, 100, scale);
                    Step(world, "UpdatePlayers");
                    // At 100 against scale 20, and at 80 against scale 10, both break. At 80 a
                    // scale 12 rock survives while the ship dies. At 20 the ship only loses 140
                    // energy, and the ship is slowed in every case.
                    Assert.Equal(shipDies, ship.dispose);
                    Assert.Equal(rockDies, !rock.alive);
                    Assert.Equal(energy, Energy(ship));
                    Assert.True(ship.velocity.X < speed);
                }
            });
        }

        [Fact]
        public void ImpactAbsorberBouncesOffTheBorderAndAsteroidsButNotWellsAndPhasedShipFliesThrough()
        {
            GameDriver.Run(1, game =>
            {
                GameWorld world = NewWorld(G.Deathmatch);
                // At x -1 and moving left, a ship without power-ups dies on the border.
                Ship ship = Spawn(world, 0, -1, 100);
                ship.velocity.X = -20;
                Step(world, "UpdatePlayers");
                Assert.True(ship.dispose);

                // With ShockAbsorber, the same hit reflects the velocity to +20 instead.
                Spawn(world, 0, -1, 100, P.ShockAbsorber);
                ship.velocity.X = -20;
                Step(world, "UpdatePlayers");
                Assert.False(ship.dispose);
                Assert.Equal(20f, ship.velocity.X);

                Spawn(world, 0, 100, 100, P.ShockAbsorber);
                ship.velocity.X = 100;
                // A rock of scale 20 has radius 16, so at x 116 it meets the ship. The absorber
                // keeps both whole and the energy at 1000 while slowing the ship.
                Asteroid rock = Rock(world, 0, 116, 100, 20);
                Step(world, "UpdatePlayers");
                Assert.False(ship.dispose);
                Assert.True(rock.alive);
                Assert.Equal(1000f, Energy(ship));
                Assert.True(ship.velocity.X < 100);

                // PhasedShip flies on through at an unchanged speed, and the rock stays alive.
                Spawn(world, 0, 100, 100, P.PhasedShip);
                ship.velocity.X = 100;
                Rock(world, 0, 116, 100, 20);
                Step(world, "UpdatePlayers");
                Assert.False(ship.dispose);
                Assert.True(rock.alive);
                Assert.Equal(100f, ship.velocity.X);

                // The rock is killed first, so only the well 5 units away acts, and the absorber
                // does not save the ship from it.
                rock.alive = false;
                Spawn(world, 0, 100, 100, P.ShockAbsorber);
                GameDriver.Field<List<GravityWell>>(world, "gravityWells").Add(new GravityWell(new Vector3(105, 100, 0), 15000, Vector3.Zero));
                Step(world, "UpdatePlayers");
                Assert.True(ship.dispose);
            });
        }

        // ---- gravity ----

        [Fact]
        public void WellsPullTowardsThemFallingWithTheSquareOfTheDistanceAndStabilizerNegatesThem()
        {
            GameDriver.Run(1, game =>
            {
                GameWorld world = NewWorld(G.Deathmatch);
                GameDriver.Field<List<GravityWell>>(world, "gravityWells").Add(new GravityWell(new Vector3(250, 250, 0), 15000, Vector3.Zero));
                // With mass 15000 at (250, 250): 100 units away the pull is 15000 × 10 / 100² = 15
                // towards the well; at 200 units it is a quarter of that, 3.75; directly below it
                // is the same 15 along +Y, with no sideways part.
                Vector2 near = Force(world, 150, 250), far = Force(world, 50, 250), below = Force(world, 250, 150);
                Assert.Equal(15000f * 10 / (100 * 100), near.X, 3);
                Assert.Equal(near.X / 4, far.X, 3);
                Assert.Equal(near.X, below.Y, 3);
                Assert.Equal(0f, near.Y, 3);

                Ship pulled = Spawn(world, 0, 150, 250), stable = Spawn(world, 1, 250, 350, P.Stabilizer);
                // After 100 ms the ship left of the well moves right, towards it, while the
                // Stabilizer ship stays at rest.
                Step(world, "UpdatePlayers", 100);
                Assert.True(pulled.velocity.X > 0);
                Assert.Equal(Vector3.Zero, stable.velocity);
            });
        }

        [Fact]
        public void AttractorPullsOthersInAndRepellerPushesThemAway()
        {
            GameDriver.Run(1, game =>
            {
                GameWorld world = NewWorld(G.Deathmatch);
                Ship ship = Spawn(world, 0, 250, 250, P.Attractor);
                // An Attractor ship pulls like a well of mass 60000: 100 units to its right the
                // force is -60 along X, back towards it. At the ship's own position the force is
                // zero.
                Assert.Equal(-60000f * 10 / (100 * 100), Force(world, 350, 250).X, 3);
                Assert.Equal(Vector2.Zero, Force(world, 250, 250));

                // After respawning with only Repeller, the same point is pushed away with +60.
                Spawn(world, 0, 250, 250, P.Repeller);
                Assert.Equal(60000f * 10 / (100 * 100), Force(world, 350, 250).X, 3);
            });
        }

        // ---- asteroids ----

        [Fact]
        public void BulletsShrinkAsteroidsByTheirMarkAndSmallOnesDie()
        {
            GameDriver.Run(1, game =>
            {
                GameWorld world = NewWorld(G.Deathmatch);
                Asteroid rock = Rock(world, 0, 250, 250, 20);
                float scale = 20;
                foreach ((D mark, float shrink) in new[] { (D.EMBulletMk1, 0.3f), (D.EMBulletMk2, 0.6f), (D.EMBulletMk3, 0.9f) })
                {
                    // Bullets of owner 0 sit at the rock's centre with no velocity. Mk1, Mk2 and
                    // Mk3 take 0.3, 0.6 and 0.9, so the scale goes from 20 to 19.7, 19.1 and 18.2,
                    // and the collision radius stays 0.8 of the scale, 14.56 at the end.
                    world.bullets.Add(new Bullet(new Vector2(250, 250), Vector2.Zero, 0, mark, world, false, false));
                    Step(world, "UpdateAsteroids");
                    scale -= shrink;
                    Assert.Equal(scale, rock.scale, 4);
                    Assert.Equal(scale * 0.8f, rock.collitionRadii, 4);
                }
                Assert.True(rock.alive);
                // each hit's debris flies off at a random depth speed, not always 5
                List<float> depths = DebrisDepths();
                // The three hits leave twelve vertex velocities, which is three debris particles.
                Assert.Equal(12, depths.Count);
                Assert.DoesNotContain(5f, depths);

                // Just 0.2 above ASTEROID_KILLSCALE, one Mk1 hit's 0.3 takes the rock below it,
                // and the rock dies.
                Rock(world, 0, 250, 250, Variables.ASTEROID_KILLSCALE + 0.2f).Damage(D.EMBulletMk1);
                Assert.False(rock.alive);
            });
        }

        [Fact]
        public void AsteroidsCollidingFastBreakTheSmallerOrBothAndSlowerOnesChip()
        {
            GameDriver.Run(1, game =>
            {
                GameWorld world = NewWorld(G.Deathmatch);
                // first's speed, scales; which die, and each one's scale lost
                foreach ((float speed, float s0, float s1, bool dies0, bool dies1, float lost) in new[]
                {
                    (200f, 12f, 12f, true, true, 0f), (100f, 20f, 12f, false, true, 0f), (100f, 12f, 20f, true, false, 0f),
                    (100f, 14f, 12f, false, false, 0.9f), (40f, 12f, 12f, false, false, 0.3f), (20f, 12f, 12f, false, false, 0f)
                })
                {
                    // The first rock moves right at the given speed towards the second, which is
                    // 15 units ahead and at rest.
                    Asteroid a = Rock(world, 0, 200, 250, s0, speed), b = Rock(world, 1, 215, 250, s1);
                    Step(world, "UpdateAsteroids");
                    // At 200 both 12s break. At 100 only the smaller of a 20 and a 12 breaks,
                    // while a 14 and a 12 both survive and lose 0.9 each. At 40 each chips 0.3,
                    // and at 20 nothing is lost.
                    Assert.Equal(new[] { dies0, dies1 }, new[] { !a.alive, !b.alive });
                    if (!dies0 && !dies1)
                    {
                        Assert.Equal(s0 - lost, a.scale, 4);
                        Assert.Equal(s1 - lost, b.scale, 4);
                        // A surviving first rock ends up behind where it started, pushed back by
                        // the collision.
                        Assert.True(a.position.X < 200);
                    }
                }
            });
        }

        [Fact]
        public void TheAsteroidBeltOrbitsItsWell()
        {
            GameDriver.Run(1, game =>
            {
                GameWorld world = NewWorld(G.Deathmatch, belt: true);
                Vector3 well = GameDriver.Field<List<GravityWell>>(world, "gravityWells").Single().position;
                Asteroid[] rocks = GameDriver.Field<Asteroid[]>(world, "asteroids").Where(a => a.alive).ToArray();
                // Belt mode adds one well and 75 live asteroids. Each asteroid's velocity is at
                // right angles to its radius from the well, the direction of a circular orbit.
                Assert.Equal(75, rocks.Length);
                Assert.All(rocks, a =>
                {
                    Vector3 radius = a.position - well;
                    Assert.True(a.velocity.Length() > 0);
                    Assert.Equal(0f, Vector3.Dot(Vector3.Normalize(a.velocity), Vector3.Normalize(radius)), 3);
                });
            });
        }

        // ---- spawn points ----

        [Fact]
        public void SpawnPointsAreInsideTheArenaAwayFromPlayersAndAsteroids()
        {
            GameDriver.Run(1, game =>
            {
                // big asteroids every 60 units leave only a band along the top free
                GameWorld world = NewWorld(G.Deathmatch, size: 300);
                int n = 0;
                for (int x = 0; x <= 300; x += 60)
                {
                    for (int y = 20; y <= 200; y += 60)
                    {
                        // Six columns at x 0 to 300, by four rows at y 20 to 200, fill slots 0 to
                        // 23 with rocks of scale 25 and radius 20.
                        Rock(world, n++, x, y, 25);
                    }
                }
                Ship other = Spawn(world, 1, 150, 270);
                Asteroid[] rocks = GameDriver.Field<Asteroid[]>(world, "asteroids").Where(a => a.alive).ToArray();

                // Twenty draws are each checked against the arena bounds, the minimum distance
                // from the other ship, and every live rock's clearance of twice its radius plus
                // the ship's.
                for (int i = 0; i < 20; i++)
                {
                    Vector3 p = world.RandomSpawnPoint();
                    Assert.InRange(p.X, 0, 300);
                    Assert.InRange(p.Y, 0, 300);
                    Assert.True((p - other.position).Length() >= Variables.GAMEPLAY_SPAWN_MINDISTANCE);
                    Assert.All(rocks, a => Assert.True((p - a.position).Length() >= a.collitionRadii * 2 + Variables.SHIP_COLLITIONRADII, "spawned at " + p));
                }
            });
        }

        // ---- the end of a match ----

        private static bool Over(GameWorld world, int[] order)
        {
            // activePlayers is recomputed from the joined flags, and matchStatusTimer is zeroed
            // before each check. order is read only when the match is over, so callers pass null
            // when they expect it to go on.
            Set(world, "activePlayers", world.players.Count(s => s.joined));
            Set(world, "matchStatusTimer", 0);
            Step(world, "UpdateGamelogic");
            bool over = GameDriver.Field<bool>(world, "matchOver");
            if (over)
            {
                Assert.Equal(order, GameDriver.Field<int[]>(world, "scoreboard").Take(order.Length));
            }
            return over;
        }

        [Fact]
        public void MatchesEndPerModeWithTheScoreboardInTheModesOrder()
        {
            GameDriver.Run(1, game =>
            {
                // Scores of 3, 9 and 5 fall short of 10. Once player 1 reaches 10 the match ends,
                // with the scoreboard in score order: 1, 2, 0.
                GameWorld deathmatch = NewWorld(G.Deathmatch, target: 10);
                Spawn(deathmatch, 0, 100, 100).score = 3;
                Spawn(deathmatch, 1, 200, 100).score = 9;
                Spawn(deathmatch, 2, 300, 100).score = 5;
                Assert.False(Over(deathmatch, null));
                deathmatch.players[1].score = 10;
                Assert.True(Over(deathmatch, new[] { 1, 2, 0 }));

                GameWorld lastMan = NewWorld(G.LastManStanding);
                int[] deaths = { 5, 2, 4 };
                for (int i = 0; i < 3; i++)
                {
                    Spawn(lastMan, i, 100 + 100 * i, 100).deaths = deaths[i];
                }
                // With one player out, two are left standing and the match goes on. With player 2
                // out too, only player 1 is left; the scoreboard puts player 1 first, then player
                // 2, then player 0.
                lastMan.players[0].gameover = true;
                Assert.False(Over(lastMan, null));
                lastMan.players[2].gameover = true;
                Assert.True(Over(lastMan, new[] { 1, 2, 0 }));

                GameWorld survival = NewWorld(G.Survival);
                Spawn(survival, 0, 100, 100).timeAlive = 5000;
                Spawn(survival, 1, 200, 100).timeAlive = 9000;
                // In survival the match goes on while anyone is still in. Once both are out,
                // player 1 with 9000 ms leads player 0 with 5000 ms.
                survival.players[0].gameover = true;
                Assert.False(Over(survival, null));
                survival.players[1].gameover = true;
                Assert.True(Over(survival, new[] { 1, 0 }));
            });
        }
    }
}
