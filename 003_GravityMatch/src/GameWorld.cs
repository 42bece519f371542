/*
 * Runs one match of a gravity-based arena shooter. NewWorld applies the rules of the chosen game
 * mode and builds the ships, a fixed pool of asteroids, the gravity wells, bullets and powerups,
 * and then sets ready. Each Update call scales time for slow motion, moves each object under the
 * pull summed by ForceOnPoint, resolves collisions, removes disposed objects and checks every 500
 * ms of game time whether the match has ended. Draw and DrawHud render the world and the overlay
 * for the play, paused or match-over state. Every method relies on fields that NewWorld fills, so
 * Update and both draw methods do nothing until ready is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GravityMatch.GameObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Valvilix.SelveTro.TelriDex;

namespace GravityMatch {
	/// <summary>
	/// Owns all objects of one match. Ships, asteroids, bullets and powerups reach back into it
	/// through the reference passed to their constructors, and it exposes players, bullets, r,
	/// slowmoTimer and some settings as public fields.
	/// </summary>
	class GameWorld {
		//GAMEPLAY
		bool ready, dispose, qualityCollitionPass;
		/// <summary>
		/// Match options copied from the NewWorld arguments after the game-mode overrides have been
		/// applied; the rest of the class reads these and never the raw arguments.
		/// </summary>
		bool setting_powerups, setting_slowmo, setting_gravdeath;
		public bool setting_megastroids;
		Vector3 setting_backgroundcolor;
		int setting_asteroid_frequency;
		/// <summary>
		/// Arena size in world units. Gameplay positions run from 0 to these values, and objects
		/// outside that range are bounced, killed or disposed.
		/// </summary>
		int setting_sizeX, setting_sizeY;
		/// <summary>
		/// Set to -1 by NewWorld for LastManStanding and Survival, where UpdateGamelogic never
		/// compares scores against it.
		/// </summary>
		public int setting_targetScore;
		public Variables.GameTypes setting_gameType;
		/// <summary>
		/// Total of every millisecond value passed to Update, counted even before ready and while
		/// paused; only the idle camera orbit reads it.
		/// </summary>
		int elapsedTime;
		/// <summary>
		/// Number of players who have pressed A to join. It only goes up, and UpdateGamelogic
		/// compares it with the count of players who are out.
		/// </summary>
		int activePlayers;
		bool paused;
		/// <summary>
		/// Always MAX_PLAYERS entries, created up front whether or not anyone joins; the joined and
		/// alive flags decide which ones take part.
		/// </summary>
		public Ship[] players;
		/// <summary>
		/// Fixed pool of GAMEPLAY_ASTEROIDS_MAX asteroids. NewAsteroid reuses any slot whose alive
		/// flag is false, so the pool never grows.
		/// </summary>
		Asteroid[] asteroids;
		List<GravityWell> gravityWells;
		public List<Bullet> bullets;
		List<Powerup> powerups;
		/// <summary>
		/// Countdowns in milliseconds of scaled game time. They are decremented only while play is
		/// running, not during pause or after the match ends.
		/// </summary>
		int asteroidTimer, powerupTimer, gravwellTimer, gamerServicesTimer, matchStatusTimer;
		/// <summary>
		/// A positive value turns on slow motion. Update subtracts scaled time each frame, and
		/// ShowOff mode sets it to 1 on every frame.
		/// </summary>
		public int slowmoTimer;
		bool matchOver;
		/// <summary>
		/// Player indices ordered by final rank, filled by UpdateGamelogic when the match ends.
		/// Entries for places that no joined player takes stay -1.
		/// </summary>
		int[] scoreboard;
		Grid grid;

		/// <summary>
		/// One random generator shared by this class and, since it is public, by the objects that
		/// hold a reference to the world.
		/// </summary>
		public Random r;

		/// <summary>
		/// Leaves the world inert: nothing is allocated until NewWorld is called, and ready stays
		/// false so Update and Draw skip their work.
		/// </summary>
		public GameWorld() {
			ready = false;
			r = new Random();
		}

		#region NewWorld

		/// <summary>
		/// Builds a fresh match, replacing every list, array and timer. The game-mode switch runs
		/// first and overrides the arguments, so what the caller passes is only a request. ready is
		/// cleared at the start and set only at the very end, so a half-built world is never
		/// updated or drawn.
		/// </summary>
		public void NewWorld(int Width, int Height, int GravityWells, int AsteroidFrequency, bool Powerups, bool GravDeath, bool SlowMo, bool AsteroidBelt, bool MegaStroids, int Lives, int TargetScore, Variables.GameTypes GameType) {
			ready = false;
			int i;

			switch (GameType) {
				case Variables.GameTypes.Deathmatch:
					// Deathmatch lives are set to -1. UpdatePlayers respawns a dead ship whenever
					// lives is not 0.
					Lives = -1;
					break;
				case Variables.GameTypes.LastManStanding:
					TargetScore = -1;
					break;
				// Survival forces one life, no starting wells, no powerups and no gravity-death
				// wells. New wells come only from the survival spawn timer in UpdateGravitywells.
				case Variables.GameTypes.Survival:
					TargetScore = -1;
					GravityWells = 0;
					Lives = 1;
					GravDeath = false;
					Powerups = false;
					break;
				// ShowOff forces one well and no asteroid spawns or powerups. Update also skips
				// players, bullets and game logic in this mode, which makes it a slow-motion demo
				// view.
				case Variables.GameTypes.ShowOff:
					GravityWells = 1;
					AsteroidFrequency = 0;
					Powerups = false;
					MegaStroids = false;
					break;
			}

			// Checked after the mode switch, so a belt still gets its one well even in Survival.
			// The belt setup below needs gravityWells[0] to exist.
			if (AsteroidBelt) {
				GravityWells = 1;
			}

			//SETTINGS
			setting_sizeX = Width;
			setting_sizeY = Height;
			setting_powerups = Powerups;
			setting_gameType = GameType;
			setting_targetScore = TargetScore;
			setting_gravdeath = GravDeath;
			setting_slowmo = SlowMo;
			setting_asteroid_frequency = AsteroidFrequency;
			setting_megastroids = MegaStroids;

			// Each colour channel is a random value from 0 to 1.
			setting_backgroundcolor = new Vector3(((float)r.NextDouble()), ((float)r.NextDouble()), ((float)r.NextDouble()));

			//INIT GAME OBJECTS

			players = new Ship[Variables.MAX_PLAYERS];
			// The four ships get fixed tint colours. All four are built even though players join
			// later, because every update loop indexes all MAX_PLAYERS entries.
			players[0] = new Ship(0, Lives, new Vector3(0.6f, 0.6f, 1f), this);
			players[1] = new Ship(1, Lives, new Vector3(1f, 0.6f, 0.6f), this);
			players[2] = new Ship(2, Lives, new Vector3(0.6f, 1f, 0.6f), this);
			players[3] = new Ship(3, Lives, new Vector3(1f, 0.7f, 0.3f), this);

			// These lists must exist before NewGravwell runs below, since it adds to gravityWells
			// and reads players.
			gravityWells = new List<GravityWell>();
			bullets = new List<Bullet>();
			powerups = new List<Powerup>();
			asteroids = new Asteroid[Variables.GAMEPLAY_ASTEROIDS_MAX];

			for (i = 0; i < Variables.GAMEPLAY_ASTEROIDS_MAX; i++) {
				asteroids[i] = new Asteroid(this);
			}

			// -1 marks an unused place. DrawHud skips -1 entries.
			scoreboard = new int[] { -1, -1, -1, -1 };
			matchOver = false;
			activePlayers = 0;
			paused = false;
			dispose = false;

			// Powerups start only after one full timer period, while asteroidTimer at 0 lets the
			// first asteroid spawn on the first active update.
			powerupTimer = Variables.GAMEPLAY_POWERUP_TIMER;
			gravwellTimer = Variables.GAMEPLAY_SURVIVAL_GWSPAWNRATE;
			asteroidTimer = 0;
			gamerServicesTimer = 0;
			matchStatusTimer = 0;

			//NEW GRAVITY WELL
			for (i = 0; i < GravityWells; i++) {
				// Each call keeps retrying until it has added a well, so exactly GravityWells
				// wells exist afterwards.
				NewGravwell();
			}

			//INIT GRID
			grid = new Grid(Game1.graphics.GraphicsDevice, Width, Height, Variables.GRID_SPACING, 1);

			//INIT DUST PARTICLES
			Vector3 pos;

			// Scatters decorative dust over twice the arena. With a width of 800, X runs from -400
			// to 1199, so the dust reaches past every edge. Z is between -50 and -499, which keeps
			// it behind the play plane.
			for (i = 0; i < Variables.MISC_DUSTPARTICLES; i++) {
				pos = Vector3.Zero;
				pos.X = r.Next(0, setting_sizeX * 2);
				pos.Y = r.Next(0, setting_sizeY * 2);
				pos.X -= setting_sizeX / 2;
				pos.Y -= setting_sizeY / 2;
				pos.Z = -r.Next(50, 500);
				Game1.graphicsEngine.Particles_AddParticle("spacedust", pos, Vector3.One);
			}

			//INIT ASTEROID BELT
			if (AsteroidBelt) {
				Vector3 SpawnPos = Vector3.Zero;
				Vector3 RotationVector = Vector3.Zero;
				float Scale = 0f;

				// Places 75% of the pool, for example 30 of 40 asteroids, at random points in the
				// arena.
				for (int j = 0; j < Variables.GAMEPLAY_ASTEROIDS_MAX * 0.75f; j++) {
					// Scale is spread evenly between ASTEROID_MINSCALE and ASTEROID_MAXSCALE.
					Scale = Variables.ASTEROID_MINSCALE + (Variables.ASTEROID_MAXSCALE - Variables.ASTEROID_MINSCALE) * ((float)r.NextDouble());
					RotationVector.X = -Variables.ASTEROID_ROTATION_VELOCITY_MAX + Variables.ASTEROID_ROTATION_VELOCITY_MAX * 2f * ((float)r.NextDouble());

					// Up to 100 tries to find a spot that overlaps none of the asteroids placed
					// before. If all 100 overlap, the asteroid keeps its last spot and the zero
					// velocity passed to SetAsteroid.
					for (int iteration = 0; iteration < 100; iteration++) {
						SpawnPos.X = r.Next(0, setting_sizeX);
						SpawnPos.Y = r.Next(0, setting_sizeY);

						asteroids[j].SetAsteroid(SpawnPos, Vector2.Zero, RotationVector, Scale);

						// The first asteroid always fits. For later ones, done turns true only
						// when the loop reaches the last earlier asteroid without a break, which
						// means there was no overlap with any of them.
						bool done = (j == 0);
						for (int p = 0; p < j; p++) {
							// Overlap test: the distance between centres is less than the sum of
							// the two scales.
							if (((asteroids[p].position - asteroids[j].position).Length() < (asteroids[j].scale + asteroids[p].scale))) {
								break;
							} else {
								if (p == (j - 1)) {
									done = true;
								}
							}
						}
						if (done) {
							//set velocity
							Vector3 distvec = asteroids[j].position - gravityWells[0].position;

							// Adds a quarter turn to the angle from the well to the asteroid. This
							// gives the direction at a right angle to the radius, so the asteroid
							// starts moving around the well instead of towards it.
							double theta = Math.Atan2(distvec.Y, distvec.X) + (Math.PI / 2);
							Vector2 forcevec;

							ForceOnPoint(ref asteroids[j].position, asteroids[j].mass, out forcevec);

							// Speed for a circular orbit: setting the pull F equal to m·v²/r gives
							// v = √(r·F/m). For example, r = 100, F = 50 and m = 2 give v = √2500
							// = 50.
							float vel = (float)Math.Sqrt(distvec.Length() * forcevec.Length() / asteroids[j].mass);

							// Splits the orbital speed into X and Y along the direction at a right
							// angle to the radius; Z stays 0 so the asteroid remains on the play
							// plane.
							asteroids[j].velocity = new Vector3(vel * (float)Math.Cos(theta), vel * (float)Math.Sin(theta), 0);
							break;
						}
					}
				}
			}

			ready = true;
		}
		#endregion 

		//UPDATE
		public void Update(int milliseconds) {
			// Counted before the ready check, so the idle camera's clock also runs while loading.
			elapsedTime += milliseconds;

			if (ready) {
				
				// ShowOff keeps slow motion on for good by resetting the timer every frame.
				if (setting_gameType == Variables.GameTypes.ShowOff) {
					slowmoTimer = 1;
				}

				// Flipped on every ready update, including while paused, so which update does the
				// expensive checks changes from frame to frame.
				qualityCollitionPass = !qualityCollitionPass;

				int Milliseconds;

				// Slow motion gives every object a third of the real time, using integer division:
				// a 16 ms frame becomes 5 ms. The particle engine is given its own time scale to
				// match.
				if (slowmoTimer > 0) {
					Game1.graphicsEngine.TimeScale(-3);
					Milliseconds = milliseconds / 3;
				} else {
					Game1.graphicsEngine.TimeScale(0);
					Milliseconds = milliseconds;
				}

				// The camera updates in all three states, including paused and match over.
				UpdateCamera();

				// Paused and match-over states only read menu input and pass false to
				// Particles_Pause; the simulation below is not advanced.
				if (matchOver) {
					MatchOverInput();
					Game1.graphicsEngine.Particles_Pause(false);
				} else if (paused) {
					PausedInput();
					Game1.graphicsEngine.Particles_Pause(false);
				} else {

					Game1.graphicsEngine.Particles_Pause(true);
					// The order matters: wells move first, then asteroids, and UpdateDispose
					// removes dead bullets and powerups before powerups, players and bullets are
					// updated. CheckForPause comes last so the pause takes effect on the next
					// frame.
					grid.Update(ref gravityWells, Milliseconds);
					UpdateGravitywells(ref Milliseconds);
					UpdateAsteroids(ref Milliseconds);
					UpdateDispose();
					if (setting_gameType != Variables.GameTypes.ShowOff) {
						UpdatePowerups(ref Milliseconds);
						UpdatePlayers(ref Milliseconds);
						UpdateBullets(ref Milliseconds);
						UpdateGamelogic(ref Milliseconds);
						CheckForPause();
					}
					//incrementorts milliseconds
					slowmoTimer -= Milliseconds;
					powerupTimer -= Milliseconds;
					if (setting_gameType == Variables.GameTypes.Survival) {
						gravwellTimer -= Milliseconds;
					}
					gamerServicesTimer -= Milliseconds;
					asteroidTimer -= Milliseconds;
				}
				//GAMERSERVICE UPDATE
				if (gamerServicesTimer < 1) {
					UpdateGamerServices();
				}
			}
		}

		/// <summary>
		/// Moves each powerup under gravity and retires those that leave the arena or touch a well,
		/// then spawns a new one when the timer, the option and the cap all allow it.
		/// </summary>
		void UpdatePowerups(ref int Milliseconds) {
			Vector2 GravForce = new Vector2();

			foreach (Powerup point in powerups) {
				// A mass of 1 is passed, so the pull depends only on the wells' masses, distances
				// and any attractor or repeller.
				ForceOnPoint(ref point.position, 1, out GravForce);
				point.AddExternalForce(GravForce);
				point.Update(ref Milliseconds);
				// Leaving the arena disposes a powerup at once, with no bounce; UpdateDispose
				// removes it from the list on the next frame.
				if (point.position.X < 0 || point.position.X > setting_sizeX || point.position.Y < 0 || point.position.Y > setting_sizeY) {
					point.Dispose = true;
				}

				if (!point.Dispose && qualityCollitionPass) {
					foreach (GravityWell well in gravityWells) {
						if ((well.position - point.position).Length() < Variables.GRAVWELL_COLLITIONRADII) {
							point.Dispose = true;
							// Each powerup a well swallows adds 1 to the well's mass, so wells
							// slowly grow.
							well.mass += 1;
							Game1.graphicsEngine.Particles_AddParticle("powerupdie", point.position, Vector3.One);
						}
					}
				}
			}

			//SPAWN NEW POWERUP
			if (setting_powerups && powerupTimer < 0 && powerups.Count < Variables.GAMEPLAY_POWERUP_MAX) {
				// The spawn point is filtered by RandomSpawnPoint in the same way as a ship
				// respawn.
				powerups.Add(new Powerup(RandomPowerup(), RandomSpawnPoint(), Game1.models.POWERUP));
				powerupTimer = Variables.GAMEPLAY_POWERUP_TIMER;
			}
		}

		/// <summary>
		/// Moves every bullet under gravity. On collision passes it handles the arena edges and the
		/// wells, and on every frame it emits a trail particle tinted with the owner's colour.
		/// </summary>
		void UpdateBullets(ref int Milliseconds) {
			Vector2 GravForce = new Vector2();

			foreach (Bullet bullet in bullets) {
				ForceOnPoint(ref bullet.position, 1, out GravForce);
				bullet.AddExternalForce(GravForce);
				bullet.Update(ref Milliseconds);

				if (qualityCollitionPass) {
					// Bouncy bullets reflect the velocity component that crossed the edge; other
					// bullets are killed. X and Y are checked apart, so a corner exit reflects
					// both components.
					if (bullet.position.X < 0 || bullet.position.X > setting_sizeX) {
						if (bullet.bouncy) {
							bullet.velocity.X = -bullet.velocity.X;
						} else {
							bullet.KillBullet();
						}
					}
					if (bullet.position.Y < 0 || bullet.position.Y > setting_sizeY) {
						if (bullet.bouncy) {
							bullet.velocity.Y = -bullet.velocity.Y;
						} else {
							bullet.KillBullet();
						}
					}

					foreach (GravityWell well in gravityWells) {
						float dx = well.position.X - bullet.position.X;
						float dy = well.position.Y - bullet.position.Y;

						// A bullet that enters a well dies and adds 1 to that well's mass.
						if (Math.Sqrt(dx * dx + dy * dy) < Variables.GRAVWELL_COLLITIONRADII) {
							bullet.KillBullet();
							well.mass += 1;
						}
					}
				}

				// Only the three EM bullet types leave a trail; any other damage type leaves none.
				switch (bullet.damageType) {
					case Variables.DamageTypes.EMBulletMk1:
						Game1.graphicsEngine.Particles_AddParticle("bullettrail", bullet.position, Vector3.Zero, Variables.PLAYERCOLOR[bullet.ownerIndex].ToVector3(), 0);
						break;
					case Variables.DamageTypes.EMBulletMk2:
						Game1.graphicsEngine.Particles_AddParticle("bullettrailmk2", bullet.position, Vector3.Zero, Variables.PLAYERCOLOR[bullet.ownerIndex].ToVector3(), 0);
						break;
					case Variables.DamageTypes.EMBulletMk3:
						Game1.graphicsEngine.Particles_AddParticle("bullettrailmk3", bullet.position, Vector3.Zero, Variables.PLAYERCOLOR[bullet.ownerIndex].ToVector3(), 0);
						break;
				}
			}
		}

		/// <summary>
		/// Updates every well and adds its particle effect when EmitEffect is set. In Survival it
		/// also adds a new well each time the spawn timer runs out.
		/// </summary>
		void UpdateGravitywells(ref int Milliseconds) {
			foreach (GravityWell well in gravityWells) {
				well.Update(ref Milliseconds);
				if (well.EmitEffect == true) {
					// The effect sits at Z = 3, above the play plane, and drifts upward by 0.5 in
					// Z.
					Game1.graphicsEngine.Particles_AddParticle("gravwell", new Vector3(well.position.X, well.position.Y, 3), new Vector3(0, 0, 0.5f), new Vector3(0.8f, 0.2f, 0.2f), well.emissionSize);
				}
			}

			// Outside Survival the timer is never decremented, so after NewWorld sets it to
			// GAMEPLAY_SURVIVAL_GWSPAWNRATE this branch fires only if that value is below 1.
			if (gravwellTimer < 1) {
				gravwellTimer = Variables.GAMEPLAY_SURVIVAL_GWSPAWNRATE;
				NewGravwell();
			}
		}

		/// <summary>
		/// Gravity and movement run for each live asteroid on every frame. Collisions with wells,
		/// other asteroids and bullets, and the out-of-range kill, run only on collision passes. At
		/// the end a new asteroid may be spawned from the timer.
		/// </summary>
		void UpdateAsteroids(ref int Milliseconds) {
			Vector2 GravForce = new Vector2();

			for (int i = 0; i < Variables.GAMEPLAY_ASTEROIDS_MAX; i++) {
				if (asteroids[i].alive) {
					ForceOnPoint(ref asteroids[i].position, asteroids[i].mass, out GravForce);

					// The pull is added to the asteroid's force before its Update, so it acts this
					// frame.
					asteroids[i].force.X += GravForce.X;
					asteroids[i].force.Y += GravForce.Y;

					asteroids[i].Update(ref Milliseconds);

					if (qualityCollitionPass) {
						foreach (GravityWell well in gravityWells) {
							float dx = well.position.X - asteroids[i].position.X;
							float dy = well.position.Y - asteroids[i].position.Y;
							float cols = Variables.GRAVWELL_COLLITIONRADII + asteroids[i].collitionRadii;

							// Compares squared distances so that no square root is needed; the
							// radius sum is squared to match.
							if ((dx * dx + dy * dy) < (cols * cols)) {
								//BLOW UP!
								asteroids[i].Damage(Variables.DamageTypes.EMBulletMk3);
								asteroids[i].Damage(Variables.DamageTypes.EMBulletMk3);
								asteroids[i].Damage(Variables.DamageTypes.EMBulletMk3);

								// The well's gain is scaled far down from the asteroid's mass, so
								// a large asteroid adds mass to the well slowly.
								well.mass += asteroids[i].mass * 0.000003f;
							}
						}

						//ASTEROID COLLITION HANDLING
						float diffx, diffy, colrad;
						double dist, angle;

						float colx, coly;

						Vector3 camPos, diff;

						double theta, d;

						Vector3 vel1, vel2;
						double dv;
						float magnitude, vx, vy;


						// Starting j at i + 1 visits each pair once per collision pass.
						for (int j = i + 1; j < Variables.GAMEPLAY_ASTEROIDS_MAX; j++) {
							if (asteroids[j].alive) {
								//BOUNCE THEM!
								diffx = asteroids[j].position.X - asteroids[i].position.X;
								diffy = asteroids[j].position.Y - asteroids[i].position.Y;

								colrad = asteroids[j].collitionRadii + asteroids[i].collitionRadii;

								if ((diffx * diffx + diffy * diffy) < (colrad * colrad)) {
									//COLLITION EVENT

									dist = diffx * diffx + diffy * diffy;

									// angle points from asteroid j towards asteroid i, the
									// direction in which i is pushed out.
									angle = Math.Atan2(diffy, diffx) - Math.PI;

									// Overlap depth: with a radius sum of 10 and centres 7 apart,
									// i is moved 3 units away from j.
									float distance = (float)(colrad - Math.Sqrt(dist));

									float vecX = asteroids[j].velocity.X - asteroids[i].velocity.X;
									float vecY = asteroids[j].velocity.Y - asteroids[i].velocity.Y;

									// Relative speed picks the outcome. Above 150 both asteroids
									// are destroyed. Above 55, an asteroid more than 4 scale units
									// larger survives and the other is destroyed, or both take Mk3
									// damage. Above 35 both take Mk1 damage. At 35 or less they
									// only bounce.
									double abs = Math.Sqrt(vecX * vecX + vecY * vecY);

									if (abs > 150) {
										asteroids[j].Kill();
										asteroids[i].Kill();
									} else if (abs > 55) {
											if (asteroids[i].scale > (asteroids[j].scale + 4)) {
												asteroids[j].Kill();
											} else if ((asteroids[i].scale + 4) < asteroids[j].scale) {
												asteroids[i].Kill();
											} else {
												asteroids[i].Damage(Variables.DamageTypes.EMBulletMk3);
												asteroids[j].Damage(Variables.DamageTypes.EMBulletMk3);
											}
									} else if (abs > 35) {
										asteroids[i].Damage(Variables.DamageTypes.EMBulletMk1);
										asteroids[j].Damage(Variables.DamageTypes.EMBulletMk1);
									}

									// Only asteroid i is moved out of the overlap; j keeps its
									// position.
									asteroids[i].position.X += (float)(distance * Math.Cos(angle));
									asteroids[i].position.Y += (float)(distance * Math.Sin(angle));

									// The impulse size is the length of the difference of the two
									// momenta (velocity times mass).
									vx = (asteroids[i].velocity.X * asteroids[i].mass) - (asteroids[j].velocity.X * asteroids[j].mass);
									vy = (asteroids[i].velocity.Y * asteroids[i].mass) - (asteroids[j].velocity.Y * asteroids[j].mass);
									magnitude = (float)Math.Sqrt(vx * vx + vy * vy);

									d = magnitude;
									// Only 30% of that momentum difference is applied, along the
									// line from j to i.
									float bounceFactor = 0.30f;
									float moveVecX = (float)(d * Math.Cos(angle)) * bounceFactor;
									float moveVecY = (float)(d * Math.Sin(angle)) * bounceFactor;

									// Equal and opposite impulses, each divided by its own mass,
									// so a heavy asteroid changes speed less than a light one.
									asteroids[i].velocity.X += (moveVecX / asteroids[i].mass);
									asteroids[i].velocity.Y += (moveVecY / asteroids[i].mass);
									asteroids[j].velocity.X -= (moveVecX / asteroids[j].mass);
									asteroids[j].velocity.Y -= (moveVecY / asteroids[j].mass);
								}
							}
						}

						//CHECK FOR COLLITION WITH BULLETS
						int bulletRad;
						// Disposed and phased bullets are skipped. Bullet hit radius grows with
						// the bullet type: 1 for Mk1 or any other type, 2 for Mk2 and 3 for Mk3.
						foreach (Bullet projectile in bullets) {
							if (!projectile.dispose && !projectile.phased) {
								if (projectile.damageType == Variables.DamageTypes.EMBulletMk2) {
									bulletRad = 2;
								} else if (projectile.damageType == Variables.DamageTypes.EMBulletMk3) {
									bulletRad = 3;
								} else {
									bulletRad = 1;
								}

								colx = asteroids[i].position.X - projectile.position.X;
								coly = asteroids[i].position.Y - projectile.position.Y;
								colrad = asteroids[i].collitionRadii + bulletRad;

								if (colx * colx + coly * coly < colrad * colrad) {
									dist = colx * colx + coly * coly;
									// colrad becomes the squared radius here, and the bounce below
									// uses it as such.
									colrad *= colrad;
									camPos = Game1.graphicsEngine.CameraPosition;
									diff = Vector3.Zero;
									// The hit sound is placed by the asteroid's offset from the
									// camera.
									diff.X = asteroids[i].position.X - camPos.X;
									diff.Y = asteroids[i].position.Y - camPos.Y;
									diff.Z = asteroids[i].position.Z - camPos.Z;
									Game1.sound.PlayEffect("steroidhit", diff);
									switch (projectile.damageType) {
										case Variables.DamageTypes.EMBulletMk1:
											Game1.graphicsEngine.Particles_AddParticle("emblast1", projectile.position, asteroids[i].velocity, Vector3.One);
											break;
										case Variables.DamageTypes.EMBulletMk2:
											Game1.graphicsEngine.Particles_AddParticle("emblast2", projectile.position, asteroids[i].velocity, Vector3.One);
											break;
										case Variables.DamageTypes.EMBulletMk3:
											Game1.graphicsEngine.Particles_AddParticle("emblast3", projectile.position, asteroids[i].velocity, Vector3.One);
											break;
									}

									// The asteroid always takes the bullet's damage type, whether
									// the bullet then bounces or dies.
									asteroids[i].Damage(projectile.damageType);

									if (projectile.bouncy) {
										//bulletBounce
										theta = Math.Atan2(coly, colx) - Math.PI;
										// Square root of the squared radius minus the squared
										// distance: with a radius of 5 and a centre distance of 3
										// this is √(25 − 9) = 4 units.
										d = Math.Sqrt(colrad - dist);

										vel1 = new Vector3(projectile.velocity, 0);
										vel2 = asteroids[i].velocity;

										vx = vel1.X - vel2.X;
										vy = vel1.Y - vel2.Y;

										dv = Math.Sqrt(vx * vx + vy * vy);

										double cosT = Math.Cos(theta);
										double sinT = Math.Sin(theta);

										projectile.position.X += (float)(d * cosT);
										projectile.position.Y += (float)(d * sinT);

										// The bounced bullet keeps its speed relative to the
										// asteroid but now moves straight away from the asteroid's
										// centre.
										projectile.velocity.X = (float)(cosT * dv);
										projectile.velocity.Y = (float)(sinT * dv);
									} else {
										projectile.KillBullet();
									}
								}
							}
						}

						//CHECK FOR EXPLODE
						if (asteroids[i].position.X < -Variables.GAMEPLAY_ASTEROIDSPAWNDISTANCE ||
							asteroids[i].position.X > setting_sizeX + Variables.GAMEPLAY_ASTEROIDSPAWNDISTANCE ||
							asteroids[i].position.Y < -Variables.GAMEPLAY_ASTEROIDSPAWNDISTANCE ||
							asteroids[i].position.Y > setting_sizeY + Variables.GAMEPLAY_ASTEROIDSPAWNDISTANCE) {
							// Asteroids spawn up to GAMEPLAY_ASTEROIDSPAWNDISTANCE outside the
							// arena, so the kill zone starts only beyond that band.
							asteroids[i].Kill();
						}
					}
				}
			}

			//NEW ASTEROIDS
			if (setting_asteroid_frequency != 0 && asteroidTimer < 1) {
				asteroidTimer = 5000 - (setting_asteroid_frequency * 500);
				NewAsteroid();
			}
		}

		/// <summary>
		/// Handles each of the four slots. An unjoined slot waits for A to join. A dead joined ship
		/// counts down to respawn. A live ship reads input and moves, and on collision passes its
		/// hits with wells, asteroids, powerups and enemy bullets are resolved.
		/// </summary>
		void UpdatePlayers(ref int Milliseconds) {
			Vector2 GravForce = new Vector2();

			for (int i = 0; i < Variables.MAX_PLAYERS; i++) {
				if (players[i].joined == false) {
					// Pressing A on that controller index joins the player, and BalancePlayer then
					// brings the late joiner level with the weakest player already in.
					if (Game1.input.ButtonPressed(Buttons.A, (PlayerIndex)i)) {
						players[i].joined = true;
						activePlayers++;

						BalancePlayer(i);
					}
				} else {
					if (!players[i].alive) {
						// Respawning continues while lives is not 0, so the -1 lives of Deathmatch
						// never run out here.
						if (players[i].lives != 0) {
							players[i].spawntimer -= Milliseconds;
							if (players[i].spawntimer < 1) {
								players[i].Spawn(RandomSpawnPoint());
								Game1.graphicsEngine.Particles_AddParticle("spawn", players[i].position, Variables.PLAYERCOLOR[i].ToVector3());
							}

							// Shows the second counting down, rounded up: a timer of 2500 gives 2
							// and the text reads "Respawns in 3". The tick sound plays only when
							// that second changes.
							int current_second = players[i].spawntimer / 1000;

							if (players[i].spawntimer_seconds != current_second) {
								players[i].spawntimer_seconds = current_second;
								players[i].spawntimer_text = "Respawns in " + (players[i].spawntimer_seconds + 1);
								Game1.sound.PlayEffect("spawntimer");
							}
						} else {
							players[i].spawntimer_text = "Game Over";
						}
					} else {
						players[i].Input();

						ForceOnPoint(ref players[i].position, players[i].mass, out GravForce);
						players[i].AddExternalForce(GravForce);

						// Crossing a side edge kills the ship unless ShockAbsorber is active, in
						// which case the velocity component is reflected. The Y edges are checked
						// only when X is inside the arena.
						if (players[i].position.X < 0 || players[i].position.X > setting_sizeX) {
							if (players[i].powerupsActive[(int)Variables.PowerupTypes.ShockAbsorber] != 0) {
								players[i].velocity.X = -players[i].velocity.X;
							} else {
								players[i].Kill();
							}
						} else if (players[i].position.Y < 0 || players[i].position.Y > setting_sizeY) {
							if (players[i].powerupsActive[(int)Variables.PowerupTypes.ShockAbsorber] != 0) {
								players[i].velocity.Y = -players[i].velocity.Y;
							} else {
								players[i].Kill();
							}
						}

						//MOVEMENT
						players[i].Update(ref Milliseconds);

						//THRUSTER EFFECTS
						float ThrusterEffect = players[i].ThrusterEffect;

						if (ThrusterEffect > 0) {
							// Thrust particles leave from behind the ship, half a turn from its
							// heading, and inherit the ship's velocity so the exhaust moves with
							// it.
							float Angle = players[i].rotation.Z + MathHelper.Pi;

							Vector3 ParticleStartVelocity = Vector3.Zero;
							ParticleStartVelocity.X = (float)Math.Cos(Angle) * ThrusterEffect * Variables.EFFECTS_THRUSTER_VELOCITY;
							ParticleStartVelocity.Y = (float)Math.Sin(Angle) * ThrusterEffect * Variables.EFFECTS_THRUSTER_VELOCITY;

							ParticleStartVelocity.X += players[i].velocity.X;
							ParticleStartVelocity.Y += players[i].velocity.Y;

							Vector2 thrusterPosition = new Vector2(3.5f, 1.5f);

							Vector3 particleStartPositionStarboard = Vector3.Zero;
							// Rotates the nozzle offset (3.5, 1.5) by Angle to get one nozzle; the
							// port nozzle below uses the mirrored offset (3.5, −1.5).
							particleStartPositionStarboard.X = players[i].position.X + (thrusterPosition.X * (float)Math.Cos(Angle) - thrusterPosition.Y * (float)Math.Sin(Angle));
							particleStartPositionStarboard.Y = players[i].position.Y + (thrusterPosition.X * (float)Math.Sin(Angle) + thrusterPosition.Y * (float)Math.Cos(Angle));
							particleStartPositionStarboard.Z = players[i].position.Z + 0.1f;

							Vector3 particleStartPositionPort = Vector3.Zero;
							particleStartPositionPort.X = players[i].position.X + (thrusterPosition.X * (float)Math.Cos(Angle) - -thrusterPosition.Y * (float)Math.Sin(Angle));
							particleStartPositionPort.Y = players[i].position.Y + (thrusterPosition.X * (float)Math.Sin(Angle) + -thrusterPosition.Y * (float)Math.Cos(Angle));
							particleStartPositionPort.Z = players[i].position.Z + 0.1f;

							// An active Engine powerup switches both nozzles to the upgraded
							// particle effect.
							if (players[i].powerupsActive[(int)Variables.PowerupTypes.Engine] < 1) {
								Game1.graphicsEngine.Particles_AddParticle("thruster", particleStartPositionStarboard, ParticleStartVelocity, Variables.PLAYERCOLOR[i].ToVector3());
								Game1.graphicsEngine.Particles_AddParticle("thruster", particleStartPositionPort, ParticleStartVelocity, Variables.PLAYERCOLOR[i].ToVector3());
							} else {
								Game1.graphicsEngine.Particles_AddParticle("thrusterupgraded", particleStartPositionStarboard, ParticleStartVelocity, Variables.PLAYERCOLOR[i].ToVector3());
								Game1.graphicsEngine.Particles_AddParticle("thrusterupgraded", particleStartPositionPort, ParticleStartVelocity, Variables.PLAYERCOLOR[i].ToVector3());
							}
						}

						if (qualityCollitionPass) {
							//GRAVITY WELL COLLITIONS
							foreach (GravityWell well in gravityWells) {
								Vector3 distvec = players[i].position - well.position;
								// Touching a well damages the ship with a collision hit and adds
								// SHIP_MASS to the well.
								if (distvec.Length() < (Variables.SHIP_COLLITIONRADII + Variables.GRAVWELL_COLLITIONRADII)) {
									players[i].Damage(Variables.DamageTypes.Collition);
									well.mass += Variables.SHIP_MASS;
								}
							}

							//ASTEROID COLLITIONS
							if (players[i].powerupsActive[(int)Variables.PowerupTypes.PhasedShip] == 0) {
								for (int j = 0; j < Variables.GAMEPLAY_ASTEROIDS_MAX; j++) {
									if (asteroids[j].alive) {
										float dx = asteroids[j].position.X - players[i].position.X;
										float dy = asteroids[j].position.Y - players[i].position.Y;

										double d = Math.Sqrt(dx * dx + dy * dy);
										double rd = asteroids[j].collitionRadii + Variables.SHIP_COLLITIONRADII;

										if (d < rd) {
											//COLLITION EVENT
											double angle = Math.Atan2(dy, dx);
											// realAngle points from the asteroid towards the ship,
											// the direction the ship is pushed.
											double realAngle = angle - Math.PI;
											double pen = rd - d;

											float vx = players[i].velocity.X - asteroids[j].velocity.X;
											float vy = players[i].velocity.Y - asteroids[j].velocity.Y;

											double dv = Math.Sqrt(vx * vx + vy * vy);

											// Only the ship reacts: it gains the whole relative
											// speed along the push direction and is moved out by
											// the penetration depth; the asteroid's motion is
											// untouched.
											players[i].velocity.X += (float)(Math.Cos(realAngle) * dv);
											players[i].velocity.Y += (float)(Math.Sin(realAngle) * dv);

											players[i].position.X += (float)(Math.Cos(realAngle) * pen);
											players[i].position.Y += (float)(Math.Sin(realAngle) * pen);

											// Without ShockAbsorber, damage depends on the
											// relative speed. Above 90 the asteroid is destroyed
											// and the ship takes collision damage. Above 65 only
											// asteroids under scale 11 are destroyed, and the ship
											// still takes collision damage. Above 15 it takes a
											// light Mk1 hit.
											if (players[i].powerupsActive[(int)Variables.PowerupTypes.ShockAbsorber] == 0) {
												if (dv > 90f) {
													asteroids[j].Kill();
													players[i].Damage(Variables.DamageTypes.Collition);
												} else if (dv > 65) {
													if (asteroids[j].scale < 11) {
														asteroids[j].Kill();
													}
													players[i].Damage(Variables.DamageTypes.Collition);
												} else if (dv > 15) {
													players[i].Damage(Variables.DamageTypes.EMBulletMk1);
												}
											}
										}
									}
								}
							}

							//POWERUPS
							foreach (Powerup point in powerups) {
								if (!point.Dispose) {
									if ((players[i].position - point.position).Length() < (Variables.SHIP_COLLITIONRADII + Variables.POWERUP_COLLITIONRADII)) {
										players[i].AddPowerup(point.Type);
										point.Dispose = true;
									}
								}
							}

							//BULLET COLLITONS
							int bulletRad;
							foreach (Bullet bullet in bullets) {
								// Bullets never hit their owner, and bullets already disposed are
								// skipped.
								if (bullet.ownerIndex != i && !bullet.dispose) {
									if (bullet.damageType == Variables.DamageTypes.EMBulletMk2) {
										bulletRad = 2;
									} else if (bullet.damageType == Variables.DamageTypes.EMBulletMk3) {
										bulletRad = 3;
									} else {
										bulletRad = 1;
									}

									float dx = players[i].position.X - bullet.position.X;
									float dy = players[i].position.Y - bullet.position.Y;
									double d = Math.Sqrt(dx * dx + dy * dy);
									if (d < Variables.SHIP_COLLITIONRADII + bulletRad) {
										//TAAAAAAAT
										switch (bullet.damageType) {
											case Variables.DamageTypes.EMBulletMk1:
												Game1.graphicsEngine.Particles_AddParticle("emblast1", bullet.position, players[i].velocity, Variables.PLAYERCOLOR[i].ToVector3());
												break;
											case Variables.DamageTypes.EMBulletMk2:
												Game1.graphicsEngine.Particles_AddParticle("emblast2", bullet.position, players[i].velocity, Variables.PLAYERCOLOR[i].ToVector3());
												break;
											case Variables.DamageTypes.EMBulletMk3:
												Game1.graphicsEngine.Particles_AddParticle("emblast3", bullet.position, players[i].velocity, Variables.PLAYERCOLOR[i].ToVector3());
												break;
										}
										
										Game1.input.SetVibration(i, 0, 0.7f, 100);
										// Credits the shooter with a hit and records the shooter
										// and a timer on the victim, before the damage is applied.
										players[bullet.ownerIndex].hits += 1;
										players[i].lastHitBy = bullet.ownerIndex;
										players[i].Damage(bullet.damageType);
										players[i].lasthitTimer = Variables.GAMEPLAY_LASTHIT_TIMER;
										// The bullet is killed after one hit, so it cannot damage
										// several ships.
										bullet.KillBullet();
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Chooses a camera target for each state. After the match it frames the winner; with no
		/// one joined it flies a slow orbit over the arena; otherwise it fits the live ships into
		/// view, or does nothing when none are alive.
		/// </summary>
		void UpdateCamera() {
			float xMin, xMax, yMin, yMax;

			if (matchOver) {
				// scoreboard[0] is the top-ranked player. The camera sits a little to the side and
				// 30 units below them at height 40.
				Vector3 position = new Vector3(players[scoreboard[0]].position.X - 6f, players[scoreboard[0]].position.Y - 30, 40);
				Game1.graphicsEngine.SetCamera(position, 5);
				Game1.graphicsEngine.SetCameraLookAt(players[scoreboard[0]].position, 5);
			} else {
				// Idle orbit: X swings over the full arena width and height varies between 70 and
				// 350, each driven by a different slow cosine or sine of elapsedTime.
				if (activePlayers == 0) {
					float posX, posY, posZ;
					posX = (setting_sizeX * 0.5f) + (setting_sizeX * 0.5f) * (float)Math.Cos(elapsedTime * 0.00005f);
					posY = (setting_sizeX * 0.5f) * (float)Math.Sin(elapsedTime * 0.00003f);
					posZ = 210 + 140 * (float)Math.Cos(elapsedTime * 0.00001f);
					Game1.graphicsEngine.SetCamera(new Vector3(posX, posY, posZ), 50);
					Game1.graphicsEngine.SetCameraLookAt(new Vector3(setting_sizeX * 0.5f, setting_sizeY * 0.5f, 1), 50);
					return;
				}

				xMin = 0;
				xMax = 0;
				yMin = 0;
				yMax = 0;

				bool cont = false;

				// The first live ship sets all four bounds and the inner loop extends them with
				// the ships after it. As written, yMin ends holding the largest Y and yMax the
				// smallest, and the padding and centre lines below are written for that order.
				for (int i = 0; i < Variables.MAX_PLAYERS; i++) {
					if (players[i].alive) {
						xMin = players[i].position.X;
						xMax = players[i].position.X;
						yMin = players[i].position.Y;
						yMax = players[i].position.Y;

						cont = true;

						for (int j = i + 1; j < Variables.MAX_PLAYERS; j++) {
							if (players[j].alive) {
								if (players[j].position.X < xMin) {
									xMin = players[j].position.X;
								}
								if (players[j].position.X > xMax) {
									xMax = players[j].position.X;
								}
								if (players[j].position.Y > yMin) {
									yMin = players[j].position.Y;
								}
								if (players[j].position.Y < yMax) {
									yMax = players[j].position.Y;
								}
							}
						}
						break;
					}
				}

				if (!cont) return;

				// Equal X bounds, such as when only one ship is alive, give a fixed close view
				// straight down at CAMERA_MINHEIGHT.
				if (xMin == xMax) {
					Vector3 pos = new Vector3(xMin, yMin, Variables.CAMERA_MINHEIGHT);
					Game1.graphicsEngine.SetCamera(pos, 5);
					Game1.graphicsEngine.SetCameraLookAt(new Vector3(pos.X, pos.Y, -1), 5);
					return;
				} else {
					xMin += 0;
					xMax -= 0;
					yMin += 80;
					yMax -= 80;
				}

				// Midpoint of the padded bounds; yMax + (yMin − yMax) / 2 is the centre because
				// yMin holds the larger Y.
				Vector2 centerPos = new Vector2(xMin + (xMax - xMin) * 0.5f, yMax + (yMin - yMax) * 0.5f);

				// theta is the angle between the ground and the edge of the view, 90° minus half
				// the field of view. The height at which a half-span of distance fills the view is
				// then tan(theta) × distance.
				float theta = 90 - Variables.CAMERA_FIELDOFVIEW * 0.5f;
				float distance = 0;

				if (centerPos.X - xMin > distance) {
					distance = centerPos.X - xMin;
				}

				if (xMax - centerPos.X > distance) {
					distance = xMax - centerPos.X;
				}

				// This takes the larger of the horizontal and vertical half-spans, so every
				// tracked ship stays in view.
				if (yMin - centerPos.Y > distance) {
					distance = yMin - centerPos.Y;
				} else if (centerPos.Y - yMax > distance) {
					distance = centerPos.Y - yMax;
				}

				// For a 60° field of view theta is 60° and tan 60° ≈ 1.73, so a half-span of 100
				// needs a height of about 173.
				float dist = (float)(Math.Tan(MathHelper.ToRadians(theta)) * distance);

				if (dist < Variables.CAMERA_MINHEIGHT) {
					dist = Variables.CAMERA_MINHEIGHT;
				}

				// Below 500 the camera drops back 70 in Y, rises 50 and looks slightly forward,
				// giving a tilted view. From 500 up it looks straight down.
				if (dist < 500) {
					Vector3 pos = new Vector3(centerPos.X, (centerPos.Y - 70), dist + 50);
					Game1.graphicsEngine.SetCamera(pos, 5);
					Game1.graphicsEngine.SetCameraLookAt(new Vector3(pos.X, pos.Y + 0.1f, -1), 5);
				} else {
					Vector3 pos = new Vector3(centerPos.X, centerPos.Y, dist);
					Game1.graphicsEngine.SetCamera(pos, 5);
					Game1.graphicsEngine.SetCameraLookAt(new Vector3(pos.X, pos.Y, -1), 5);
				}
			}
		}

		/// <summary>
		/// Removes disposed bullets and powerups. Each live ship flagged for disposal explodes:
		/// effects, vibration and sound play, nearby objects are pushed away, the ship is marked
		/// dead, and with gravity death on a well is grown or created where it died.
		/// </summary>
		void UpdateDispose() {
			// Drawn once per call, so every ship that explodes in the same frame shares these two
			// values.
			float randomDbl = (float)r.NextDouble();
			float randomDbl2 = (float)r.NextDouble();

			// Bullets and powerups flagged during the previous update are removed here, before the
			// rest of this update uses the lists.
			bullets.RemoveAll(bullet => bullet.dispose);

			powerups.RemoveAll(powerup => powerup.Dispose);

			for (int i = 0; i < Variables.MAX_PLAYERS; i++) {
				if (players[i].alive && players[i].dispose) {

					//EFFEKTEREFFEKTER!! --- KAPOW! KAPOW! KAPOW!
					Game1.graphicsEngine.Particles_AddParticle("blast1", players[i].position, new Vector3(0, 0, 10), Vector3.One);
					Game1.graphicsEngine.Particles_AddParticle("blast1", players[i].position, new Vector3(0, 0, 10), Vector3.One, randomDbl2, 100);
					Game1.graphicsEngine.Particles_AddParticle("fsblast", players[i].position + new Vector3(0, 0, 10), Vector3.Zero, Vector3.One, randomDbl2);

					Game1.graphicsEngine.Particles_AddParticle("shockwave1", players[i].position, Color.DarkRed.ToVector3());
					Game1.graphicsEngine.Particles_AddParticle("shockwave1", players[i].position, Vector3.Zero, Color.DarkRed.ToVector3(), randomDbl, 100);

					int j;

					// Fifty debris particles alternate between two models. Each gets a random
					// velocity plus 30% of the ship's velocity.
					for (j = 0; j < 50; j++) {
						float tmpValue = (float)r.NextDouble();
						float velX = (float)r.Next(-Variables.EFFECTS_SHIPDEBREE_VELOCITY, Variables.EFFECTS_SHIPDEBREE_VELOCITY);
						float velY = (float)r.Next(-Variables.EFFECTS_SHIPDEBREE_VELOCITY, Variables.EFFECTS_SHIPDEBREE_VELOCITY);
						float velZ = (float)r.Next(-Variables.EFFECTS_SHIPDEBREE_VELOCITY, Variables.EFFECTS_SHIPDEBREE_VELOCITY);

						Vector3 vec = new Vector3(velX + players[i].velocity.X * 0.3f, velY + players[i].velocity.Y * 0.3f, velZ);

						if ((j % 2) == 0)
							Game1.graphicsEngine.Particles_AddParticle("debree1", players[i].position, vec, Vector3.One, (float)r.NextDouble());
						else
							Game1.graphicsEngine.Particles_AddParticle("debree2", players[i].position, vec, Vector3.One, (float)r.NextDouble());
					}

					Game1.input.SetVibration(i, 0.2f, 0.7f, 1000);

					Vector3 camPos = Game1.graphicsEngine.CameraPosition;
					Vector3 diff = Vector3.Zero;
					diff.X = players[i].position.X - camPos.X;
					diff.Y = players[i].position.Y - camPos.Y;
					diff.Z = players[i].position.Z - camPos.Z;
					Game1.sound.PlayEffect("explosion", diff);

					//REPEL ASTEROIDS, OTHER PLAYERS AND PROJECTILES

					//Players
					for (int j2 = 0; j2 < Variables.MAX_PLAYERS; j2++) {
						if (j2 != i) {
							float dx = players[i].position.X - players[j2].position.X;
							float dy = players[i].position.Y - players[j2].position.Y;

							float dist = (float)Math.Sqrt(dx * dx + dy * dy);

							if (dist < Variables.SHIP_EXPLOSIVERANGE) {
								// Direction from the exploding ship to the other object. The force
								// falls off in a straight line with distance: at a quarter of
								// SHIP_EXPLOSIVERANGE the push is 75% of SHIP_EXPLOSIVEFORCE, and
								// at the range edge it is zero.
								double angle = Math.Atan2(-dy, -dx);

								Vector2 forceVector = Vector2.Zero;

								float speed = Variables.SHIP_EXPLOSIVEFORCE * (1 - dist / Variables.SHIP_EXPLOSIVERANGE);

								forceVector.X = (float)Math.Cos(angle) * speed;
								forceVector.Y = (float)Math.Sin(angle) * speed;

								players[j2].AddExternalForce(forceVector);

							}
						}
					}

					//Bullets
					foreach (Bullet bullet in bullets) {
						float dx = players[i].position.X - bullet.position.X;
						float dy = players[i].position.Y - bullet.position.Y;

						float dist = (float)Math.Sqrt(dx * dx + dy * dy);

						if (dist < Variables.SHIP_EXPLOSIVERANGE) {
							double angle = Math.Atan2(-dy, -dx);

							Vector2 forceVector = Vector2.Zero;

							float speed = Variables.SHIP_EXPLOSIVEFORCE * (1 - dist / Variables.SHIP_EXPLOSIVERANGE);

							forceVector.X = (float)Math.Cos(angle) * speed;
							forceVector.Y = (float)Math.Sin(angle) * speed;

							bullet.AddExternalForce(forceVector);
						}
					}

					//Asteroids
					for (int j2 = 0; j2 < asteroids.Length; j2++) {
						float dx = players[i].position.X - asteroids[j2].position.X;
						float dy = players[i].position.Y - asteroids[j2].position.Y;

						float dist = (float)Math.Sqrt(dx * dx + dy * dy);

						if (dist < Variables.SHIP_EXPLOSIVERANGE) {
							double angle = Math.Atan2(-dy, -dx);

							Vector2 forceVector = Vector2.Zero;

							float speed = Variables.SHIP_EXPLOSIVEFORCE * (1 - dist / Variables.SHIP_EXPLOSIVERANGE);

							forceVector.X = (float)Math.Cos(angle) * speed;
							forceVector.Y = (float)Math.Sin(angle) * speed;

							asteroids[j2].AddExternalForce(forceVector);
						}
					}

					// alive is cleared here, so each disposal runs only once per death.
					players[i].alive = false;

					// Wells are capped at 10. Dying inside an existing well's reach makes that
					// well heavier instead of adding a second well on top of it.
					if (setting_gravdeath && gravityWells.Count < 10) {
						bool newGW = true;

						foreach (GravityWell well in gravityWells) {
							if ((players[i].position - well.position).Length() < (Variables.SHIP_COLLITIONRADII + Variables.GRAVWELL_COLLITIONRADII)) {
								// r.Next excludes its upper bound, so the added mass is
								// GRAVWELL_MINMASS up to GRAVWELL_MAXMASS − 1.
								well.mass += r.Next(Variables.GRAVWELL_MINMASS, Variables.GRAVWELL_MAXMASS);
								Game1.sound.PlayEffect("gwspawn");
								newGW = false;
								break;
							}
						}

						if (newGW) {
							gravityWells.Add(new GravityWell(players[i].position, r.Next(Variables.GRAVWELL_MINMASS, Variables.GRAVWELL_MAXMASS), Vector3.Zero));
							Game1.sound.PlayEffect("gwspawn");
						}
					}
				}
			}
		}

		/// <summary>
		/// Checks every 500 ms of scaled game time whether the match should end. When it does, it
		/// ranks the joined players into scoreboard, computes their stats and plays the game-over
		/// sound.
		/// </summary>
		void UpdateGamelogic(ref int Milliseconds) {
			if (matchStatusTimer < 1) {
				//UPDATE scores AND READ GAMESTATUS
				int deadPlayers = 0;

				for (int i = 0; i < Variables.MAX_PLAYERS; i++) {
					// deadPlayers is a running count, so each end condition is tested after every
					// joined player, not once after the loop.
					if (players[i].joined == true) {

						if (players[i].gameover) {
							deadPlayers++;
						}

						if (setting_gameType == Variables.GameTypes.Survival && deadPlayers == activePlayers) {
							matchOver = true;
						} else if (setting_gameType == Variables.GameTypes.Deathmatch && players[i].score >= setting_targetScore) {
							matchOver = true;
						} else if (setting_gameType == Variables.GameTypes.LastManStanding && deadPlayers == (activePlayers - 1) && deadPlayers > 0) {
							matchOver = true;
						}
					}
				}

				if (matchOver) {
					//SORT SCOREBOARD!
					List<ScoreBoardSort> sort = new List<ScoreBoardSort>(Variables.MAX_PLAYERS);
					for (int i = 0; i < Variables.MAX_PLAYERS; i++) {
						if (players[i].joined == true) {
							sort.Add(new ScoreBoardSort(i, players[i].score, players[i].deaths, players[i].timeAlive));
						}
					}

					// Deathmatch ranks the highest score first and Survival the longest time alive
					// first, by sorting ascending and then reversing. Every other mode ranks the
					// fewest deaths first. List.Sort is not stable, so the order of tied players
					// is not fixed.
					if (setting_gameType == Variables.GameTypes.Deathmatch) {
						sort.Sort(delegate(ScoreBoardSort s1, ScoreBoardSort s2) {
							return s1.Score.CompareTo(s2.Score);
						});
						sort.Reverse();
					} else if (setting_gameType == Variables.GameTypes.Survival) {
						sort.Sort(delegate(ScoreBoardSort s1, ScoreBoardSort s2) {
							return s1.TimeAlive.CompareTo(s2.TimeAlive);
						});
						sort.Reverse();
					} else {
						sort.Sort(delegate(ScoreBoardSort s1, ScoreBoardSort s2) {
							return s1.Deaths.CompareTo(s2.Deaths);
						});
					}

					// Only the first sort.Count places are written; the rest keep the -1 set in
					// NewWorld.
					for (int i = 0; i < sort.Count; i++) {
						scoreboard[i] = sort[i].PlayerIndex;
					}

					//CALCULATE PLAYER STATS
					for (int i = 0; i < Variables.MAX_PLAYERS; i++) {
						if (players[i].joined == true) {
							players[i].CalculateStats();
						}
					}

					Game1.sound.PlayEffect("gameover");
					// Returns without resetting matchStatusTimer; Update stops calling this method
					// once matchOver is set.
					return;
				}

				matchStatusTimer = 500;
			} else {
				matchStatusTimer -= Milliseconds;
			}
		}

		/// <summary>
		/// Copies each slot's gamertag and picture from the profile list and restarts the 1500 ms
		/// refresh timer.
		/// </summary>
		void UpdateGamerServices() {
			for (int i = 0; i < Variables.MAX_PLAYERS; i++) {
				players[i].gamertag = Game1.profiles[i].Gamertag;
				players[i].gamerpic = Game1.profiles[i].Gamerpic;
			}

			gamerServicesTimer = 1500;
		}

		#region DRAW

		/// <summary>
		/// Draws the world in layers: grid, player markers under the ships, wells, live asteroids,
		/// powerups, and then each live ship with its shield.
		/// </summary>
		public void Draw() {
			// Grid and Wells
			if (ready) {
				grid.Draw(Game1.graphicsEngine.ProjectionMatrix, Game1.graphicsEngine.ViewMatrix);

				for (int i = 0; i < Variables.MAX_PLAYERS; i++) {
					if (players[i].alive) {
						// Grows the marker as the camera rises. progress is 0 at GRID_FADEOUT_MIN
						// and 1 at GRID_FADEOUT_MAX, so halfway gives a scale of 15 × 12.5.
						// Heights outside that band extend the line and are not clamped.
						float progress = (Game1.graphicsEngine.CameraPosition.Z - Variables.GRID_FADEOUT_MIN) / (Variables.GRID_FADEOUT_MAX - Variables.GRID_FADEOUT_MIN);
						Vector2 scale = new Vector2(12 + (progress * 6), 10 + (progress * 5));

						// Drawn 0.5 below the ship so the ship model covers its centre.
						Game1.graphicsEngine.DrawBillboard(Game1.sprites.playerMarker, players[i].position + new Vector3(0, 0, -0.5f), scale, Variables.PLAYERCOLOR[i].ToVector4(), players[i].rotation);
					}
				}

				foreach (GravityWell well in gravityWells) {
					Game1.graphicsEngine.DrawGameObject(well);
				}
			}

			if (ready) {
				//Asteroids
				for (int i = 0; i < Variables.GAMEPLAY_ASTEROIDS_MAX; i++) {
					if (asteroids[i].alive) {
						Game1.graphicsEngine.DrawGameObject(asteroids[i]);
					}
				}

				//Powerups
				foreach (Powerup powerup in powerups) {
					Game1.graphicsEngine.DrawGameObject(powerup);
				}

				//Players and Shields
				for (int i = 0; i < Variables.MAX_PLAYERS; i++) {
					if (players[i].alive) {
						Game1.graphicsEngine.DrawGameObject(players[i]);
						Game1.graphicsEngine.DrawGameObject(players[i].shield);
					}
				}
			}
		}

		/// <summary>
		/// Draws the 2D overlay for the current state. Match over shows the ranked scoreboard and
		/// pause shows the pause panel, each then returning early. In play it shows powerup labels,
		/// ship bars and the per-slot HUD. Before NewWorld finishes it shows a loading message.
		/// </summary>
		public void DrawHud(SpriteBatch sb) {
			if (ready) {
				if (matchOver) {
					//YYEEAAAAH
					int j = 0;
					for (int i = 0; i < Variables.MAX_PLAYERS; i++) {
						if (scoreboard[i] != -1) {
							Vector2 pos = Vector2.Zero;
							pos.X = 188;
							pos.Y = 128 + j * 125;
							Color plaColor = Variables.PLAYERCOLOR[scoreboard[i]];
							plaColor.A = 200;
							sb.Draw(Game1.sprites.scoreboard_post, pos, plaColor);

							pos.X += 1;
							pos.Y += 1;

							//GAMERPIC!!
							if (players[scoreboard[i]].gamerpic != null) {
								// The picture is scaled by 1.81 to fill the panel.
								sb.Draw(players[scoreboard[i]].gamerpic, pos, null, Color.White, 0, Vector2.Zero, 1.81f, SpriteEffects.None, 0f);
							}

							pos.X += 80;
							pos.Y += 70;

							switch (i) {
								case 0:
									sb.DrawString(Game1.fonts.Ocra34Bold, "1", pos, Color.Gold);
									break;
								case 1:
									sb.DrawString(Game1.fonts.Ocra34Bold, "2", pos, Color.Silver);
									break;
								case 2:
									sb.DrawString(Game1.fonts.Ocra34Bold, "3", pos, Color.BurlyWood);
									break;
								case 3:
									sb.DrawString(Game1.fonts.Ocra34Bold, "4", pos, Color.Black);
									break;
							}

							pos.X += 47;
							pos.Y -= 66;

							sb.DrawString(Game1.fonts.Kootenay18Bold, players[scoreboard[i]].gamertag, pos, Color.Black);

							pos.Y += 22;
							pos.X += 5;

							// LastManStanding has no meaningful score, so the score line is left
							// out.
							if (setting_gameType != Variables.GameTypes.LastManStanding) {
								sb.DrawString(Game1.fonts.Kootenay18Bold, players[scoreboard[i]].score_text, pos, Color.Black);
							}
							pos.Y += 28;

							pos.X += 68;

							sb.DrawString(Game1.fonts.Kootenay14Bold, players[scoreboard[i]].stats_kills, pos, Color.Black);
							pos.Y += 19;
							sb.DrawString(Game1.fonts.Kootenay14Bold, players[scoreboard[i]].stats_deaths, pos, Color.Black);
							pos.Y += 19;
							sb.DrawString(Game1.fonts.Kootenay14Bold, players[scoreboard[i]].stats_suicides, pos, Color.Black);

							pos.Y -= 38;
							pos.X += 180;

							sb.DrawString(Game1.fonts.Kootenay14Bold, players[scoreboard[i]].stats_bullets, pos, Color.Black);
							pos.Y += 19;
							sb.DrawString(Game1.fonts.Kootenay14Bold, players[scoreboard[i]].stats_hitmiss, pos, Color.Black);
							pos.Y += 19;
							sb.DrawString(Game1.fonts.Kootenay14Bold, players[scoreboard[i]].stats_playtime, pos, Color.Black);

							j++;
						}
					}

					//THE OTHER STUFF
					sb.DrawString(Game1.fonts.Ocra22Bold, "Back to menu", new Vector2(900, 585), Color.WhiteSmoke);
					sb.Draw(Game1.sprites.button_B, new Rectangle(860, 580, 40, 40), Color.PaleVioletRed);

					return;
				} else if (paused) {
					//YAAAYRR
					sb.Draw(Game1.sprites.pauseScreen, new Vector2(300, 250), Color.White);
					sb.Draw(Game1.sprites.button_Start, new Rectangle(453, 403, 37, 37), Color.WhiteSmoke);
					sb.Draw(Game1.sprites.button_B, new Rectangle(454, 437, 37, 37), Color.PaleVioletRed);

					return;
				} else {
					//DRAW POINTS!---------------------
					foreach (Powerup point in powerups) {
						Vector2 pos = Game1.graphicsEngine.WorldToScreen(point.position);

						// Each powerup carries an upper-case label 30 pixels above its screen
						// position, centred by the measured text width, on a background rectangle
						// a few pixels wider than the text.
						string str = Variables.PowerUpDescription(point.Type).ToUpper();

						Vector2 strMeas = Game1.fonts.Ocra16Bold.MeasureString(str);
						Vector2 explPos = Vector2.Zero;
						explPos.X = pos.X - strMeas.X * 0.5f;
						explPos.Y = pos.Y - 30;


						Microsoft.Xna.Framework.Rectangle bounds = new Microsoft.Xna.Framework.Rectangle((int)explPos.X - 2, (int)explPos.Y, (int)strMeas.X + 6, (int)strMeas.Y);

						sb.Draw(Game1.sprites.powerupBackground, bounds, Color.White);

						sb.DrawString(Game1.fonts.Ocra16Bold, str, explPos, Variables.POWERUP_DESCRIPTIONCOLOR);
					}

					//DRAW PLAYER BARS
					for (int i = 0; i < Variables.MAX_PLAYERS; i++) {
						if (players[i].alive) {
							Vector2 pos = Game1.graphicsEngine.WorldToScreen(players[i].position);
							sb.Draw(Game1.sprites.energybarFrame, pos - new Vector2(Game1.sprites.energybarFrame.Width * 0.5f, 31), Color.White);
							// The health and energy bars are stretched horizontally by the
							// remaining fraction, so a value of 0.5 draws half the bar.
							sb.Draw(Game1.sprites.healthbar, pos - new Vector2(Game1.sprites.energybar.Width * 0.5f, 30), new Rectangle(0, 0, Game1.sprites.energybar.Width, Game1.sprites.energybar.Height), Variables.PLAYERCOLOR[i], 0, Vector2.Zero, new Vector2(players[i].HullLeftPercent_Float, 1), SpriteEffects.None, 0);
							sb.Draw(Game1.sprites.energybar, pos - new Vector2(Game1.sprites.energybar.Width * 0.5f, 30), new Rectangle(0, 0, Game1.sprites.energybar.Width, Game1.sprites.energybar.Height), Variables.PLAYERCOLOR[i], 0, Vector2.Zero, new Vector2(players[i].EnergyLeftPercent_Float, 1), SpriteEffects.None, 0);
							sb.DrawString(Game1.fonts.Kootenay14Bold, Variables.NUMBERS_STRING[i], new Vector2(pos.X - 47, pos.Y - 41), Variables.PLAYERCOLOR[i]);
						}
					}
				}

				//DRAW PVX PULSE BACKGROUNDS
				for (int i = 0; i < Variables.MAX_PLAYERS; i++) {
					if (players[i].joined) {
						sb.Draw(Game1.sprites.player_hud_background, Variables.PLAYERHUDPOSITION[i], Color.White);
					}
				}

				//DRAW HUD STUFF
				for (int i = 0; i < Variables.MAX_PLAYERS; i++) {
					
						Vector2 pos = Variables.PLAYERHUDPOSITION[i];
						if (!players[i].joined) {
							pos.X += 4;
							pos.Y += 10;
							// The gap in the text leaves room for the A button sprite drawn 57
							// pixels to the right.
							sb.DrawString(Game1.fonts.Kootenay14Bold, "Press      To Join!", pos, Color.WhiteSmoke);
							sb.Draw(Game1.sprites.button_A, new Rectangle((int)pos.X + 57, (int)pos.Y, 30, 30), new Color(0, 200, 0, 120));
						} else {
							if (players[i].alive) {
								pos.X += 4;
								pos.Y += 20;
								sb.DrawString(Game1.fonts.Kootenay14Bold, players[i].score_text, pos, Color.White);
							} else {
								pos.X += 4;
								pos.Y += 20;
								sb.DrawString(Game1.fonts.Kootenay14Bold, players[i].spawntimer_text, pos, Color.Red);
							}
							// The gamertag goes on the top line and the score or respawn text 20
							// pixels below it.
							pos.Y -= 20;
							sb.DrawString(Game1.fonts.Kootenay14Bold, players[i].gamertag, pos, Variables.PLAYERCOLOR[i]);
						}
					
				}
			} else {
				sb.DrawString(Game1.fonts.Kootenay46Bold, "LOADING...", new Vector2(600, 600), Color.White);
			}
		}
		#endregion

		//GENERAL

		#region CheckForPause()
		void CheckForPause() {
			bool pauseFlag = false;

			if (!paused) {
				for (int i = 0; i < Variables.MAX_PLAYERS; i++) {
					if (players[i].joined) {
						
						if (!Game1.input.ControllerConnected(i)) {
							pauseFlag = true;
						}
					}
				}

				if (Guide.IsVisible || Game1.input.ButtonPressed(Buttons.Start)) {
					pauseFlag = true;
				}
			}

			if (pauseFlag) {
				TogglePaused();
			}
		}
		#endregion

		/// <summary>
		/// Clearing ready stops Update and Draw at once; the owner is expected to see Dispose turn
		/// true and drop this world.
		/// </summary>
		void ExitGame() {
			Game1.sound.PlayEffect("exitgame");
			dispose = true;
			ready = false;
		}

		#region Input()
		void MatchOverInput() {
			if (Game1.input.ButtonPressed(Buttons.B)) {
				ExitGame();
			}
		}

		void PausedInput() {
			if (Game1.input.ButtonPressed(Buttons.Start)) {
				TogglePaused();
			} else if (Game1.input.ButtonPressed(Buttons.B)) {
				ExitGame();
			}
		}
		#endregion

		void TogglePaused() {
			Game1.sound.PlayEffect("pause");
			paused = !paused;
		}

		/// <summary>
		/// Brings a late joiner level with the weakest player still in. Deathmatch copies kills and
		/// suicides from the lowest-scoring player, LastManStanding copies the fewest lives, and
		/// Survival copies the shortest time alive. When no other eligible player exists, nothing
		/// changes.
		/// </summary>
		void BalancePlayer(int i) {
			//Set score or lives

			switch (setting_gameType) {
				case Variables.GameTypes.Deathmatch:
					int lowestScore = int.MaxValue;
					int lowest = -1;

					for (int j = 0; j < Variables.MAX_PLAYERS; j++) {
						if (j != i && players[j].joined && !players[j].gameover && players[j].score < lowestScore) {
							lowestScore = players[j].score;
							lowest = j;
						}
					}

					if (lowest != -1) {
						players[i].kills = players[lowest].kills;
						players[i].suicides = players[lowest].suicides;
					}

					break;
				case Variables.GameTypes.LastManStanding:
					int lowestLives = int.MaxValue;

					for (int j = 0; j < Variables.MAX_PLAYERS; j++) {
						if (j != i && players[j].joined && !players[j].gameover && players[j].lives < lowestLives) {
							lowestLives = players[j].lives;
						}
					}

					if (lowestLives != int.MaxValue) {
						players[i].lives = lowestLives;
					}

					break;
				case Variables.GameTypes.Survival:
					int lowestTime = int.MaxValue;

					for (int j = 0; j < Variables.MAX_PLAYERS; j++) {
						if (j != i && players[j].joined && !players[j].gameover && players[j].timeAlive < lowestTime) {
							lowestTime = players[j].timeAlive;
						}
					}

					if (lowestTime != int.MaxValue) {
						players[i].timeAlive = lowestTime;
					}

					break;
				default:
					return;
			}


		}

		/// <summary>
		/// Revives the first dead asteroid in the pool just outside the arena, aimed roughly at the
		/// centre. It does nothing when all slots are alive.
		/// </summary>
		void NewAsteroid() {
			int freeIndex = -1;
			int i;

			//FIRST, FIND A SUTABLE SPOT FOR IT
			for (i = 0; i < Variables.GAMEPLAY_ASTEROIDS_MAX; i++) {
				if (!asteroids[i].alive) {
					freeIndex = i;
					break;
				}
			}

			//NO SPOT WAS FOUND
			if (freeIndex == -1) {
				return;
			}

			Vector3 SpawnPoint = Vector3.Zero;
			Vector2 SpawnVelocity = Vector2.Zero;
			// Chooses the top or bottom band (random X) or the left or right band (random Y).
			// r.Next(2) picks one of the two outer edges. For a width of 800 and a spawn distance
			// of 50, X ranges from -50 to 850.
			if (r.Next(2) == 0) { // H
				SpawnPoint.X = -Variables.GAMEPLAY_ASTEROIDSPAWNDISTANCE + (setting_sizeX + 2 * Variables.GAMEPLAY_ASTEROIDSPAWNDISTANCE) * ((float)r.NextDouble());
				SpawnPoint.Y = -Variables.GAMEPLAY_ASTEROIDSPAWNDISTANCE + (setting_sizeY + 2 * Variables.GAMEPLAY_ASTEROIDSPAWNDISTANCE) * (r.Next(2));
			} else { // V
				SpawnPoint.X = -Variables.GAMEPLAY_ASTEROIDSPAWNDISTANCE + (setting_sizeX + 2 * Variables.GAMEPLAY_ASTEROIDSPAWNDISTANCE) * (r.Next(2));
				SpawnPoint.Y = -Variables.GAMEPLAY_ASTEROIDSPAWNDISTANCE + (setting_sizeY + 2 * Variables.GAMEPLAY_ASTEROIDSPAWNDISTANCE) * ((float)r.NextDouble());
			}

			float scale = Variables.ASTEROID_MINSCALE + (float)r.NextDouble() * (Variables.ASTEROID_MAXSCALE - Variables.ASTEROID_MINSCALE);

			float centerX = setting_sizeX * 0.5f;
			float centerY = setting_sizeY * 0.5f;
			// Since sin(2.5π − a) = cos a and cos(2.5π − a) = sin a, the sine and cosine used
			// below point the velocity straight at the centre.
			float targetAngle = MathHelper.Pi * 2.5f - (float)Math.Atan2(centerY - SpawnPoint.Y, centerX - SpawnPoint.X);

			// Adds up to 0.2 radians of random spread either way so asteroids do not all pass
			// through the exact centre.
			float launchAngle = targetAngle - 0.2f + (float)r.NextDouble() * 0.4f;
			float speed = Variables.ASTEROID_INITIALVELOCITY_MIN + (float)r.NextDouble() * (Variables.ASTEROID_INITIALVELOCITY_MAX - Variables.ASTEROID_INITIALVELOCITY_MIN);

			SpawnVelocity.X = speed * (float)Math.Sin(launchAngle);
			SpawnVelocity.Y = speed * (float)Math.Cos(launchAngle);

			Vector3 rotationVector = Vector3.Zero;
			rotationVector.X = -Variables.ASTEROID_ROTATION_VELOCITY_MAX + Variables.ASTEROID_ROTATION_VELOCITY_MAX * 2 * (float)r.NextDouble();

			asteroids[freeIndex].SetAsteroid(SpawnPoint, SpawnVelocity, rotationVector, scale);
		}

		/// <summary>
		/// Adds one well at a random point at least GRAVWELL_BORDERDISTANCE inside every edge. A
		/// point is accepted only if no live joined ship is within GRAVWELL_MINDISTANCE. After 100
		/// rejected points the next point is taken regardless, so the loop always ends.
		/// </summary>
		void NewGravwell() {
			Vector3 pos = Vector3.Zero;
			Vector2 distanceVector = Vector2.Zero;
			int burstCheck = 0;

			do {
				pos.X = r.Next(Variables.GRAVWELL_BORDERDISTANCE, setting_sizeX - Variables.GRAVWELL_BORDERDISTANCE);
				pos.Y = r.Next(Variables.GRAVWELL_BORDERDISTANCE, setting_sizeY - Variables.GRAVWELL_BORDERDISTANCE);
				for (int i = 0; i < Variables.MAX_PLAYERS; i++) {
					if (players[i].joined && players[i].alive) {
						distanceVector.X = pos.X - players[i].position.X;
						distanceVector.Y = pos.Y - players[i].position.Y;
						if (Math.Sqrt(distanceVector.X * distanceVector.X +
							distanceVector.Y * distanceVector.Y) <
							Variables.GRAVWELL_MINDISTANCE) {
							// The break skips the check below, so the candidate is rejected and
							// the outer loop draws a new one.
							break;
						}
					}
					// Reached on the last index only when no earlier ship rejected the point, so
					// it means every ship passed.
					if (i == (Variables.MAX_PLAYERS -1)) {
						gravityWells.Add(new GravityWell(pos, r.Next(Variables.GRAVWELL_MINMASS, Variables.GRAVWELL_MAXMASS), Vector3.Zero));
						Game1.graphicsEngine.Particles_AddParticle("gravwellspawn", pos, Vector3.One);
						Game1.sound.PlayEffect("gwspawn");
						return;
					}
				}

				if (burstCheck == 100) {
					gravityWells.Add(new GravityWell(pos, r.Next(Variables.GRAVWELL_MINMASS, Variables.GRAVWELL_MAXMASS), new Vector3(0, 0, 0)));
					Game1.graphicsEngine.Particles_AddParticle("gravwellspawn", pos, Vector3.One);
					Game1.sound.PlayEffect("gwspawn");
					return;
				} else {
					burstCheck++;
				}

			} while (true);
		}

		/// <summary>
		/// Sums an inverse-square pull on a point of the given mass from every well, plus any live
		/// ship with Attractor (pull) or Repeller (push) active. For example, a well of mass 1000
		/// acting on mass 2 at a squared distance of 100 gives a force of 20 towards the well.
		/// </summary>
		void ForceOnPoint(ref Vector3 Point, float mass, out Vector2 Return) {
			//GRAVITATIONAL CALCUALTIONS
			double vx = 0;
			double vy = 0;
			float dx, dy, d;
			double theta;
			double f;

			foreach (GravityWell well in gravityWells) {
				dx = well.position.X - Point.X;
				dy = well.position.Y - Point.Y;
				d = dx * dx + dy * dy;
				// A point exactly on a well gets no force from it instead of dividing by zero. The
				// same guard stops a ship's own attractor or repeller from acting on itself.
				f = d == 0 ? 0 : (well.mass * mass) / d;
				theta = Math.Atan2(dy, dx);
				vx += f * Math.Cos(theta);
				vy += f * Math.Sin(theta);
			}

			for (int i = 0; i < Variables.MAX_PLAYERS; i++) {
				if (players[i].alive) {
					if (players[i].powerupsActive[(int)Variables.PowerupTypes.Repeller] != 0 || players[i].powerupsActive[(int)Variables.PowerupTypes.Attractor] != 0) {
						// Attractor and Repeller both active cancel to a strength of 0.
						int strength = 0;
						if (players[i].powerupsActive[(int)Variables.PowerupTypes.Repeller] != 0) {
							strength -= Variables.ATTRACTREPELFORCE;
						}
						if (players[i].powerupsActive[(int)Variables.PowerupTypes.Attractor] != 0) {
							strength += Variables.ATTRACTREPELFORCE;
						}
						dx = players[i].position.X - Point.X;
						dy = players[i].position.Y - Point.Y;
						d = dx * dx + dy * dy;
						f = d == 0 ? 0 : (strength * mass) / d;
						theta = Math.Atan2(dy, dx);
						vx += f * Math.Cos(theta);
						vy += f * Math.Sin(theta);
					}
				}
			}

			Return = new Vector2((float)vx, (float)vy);
		}

		/// <summary>
		/// Finds a start point that is far enough from live ships and asteroids and where gravity
		/// on a ship-mass object is weak enough. It scans a grid of 10-unit steps from a random
		/// start and wraps at the edges. If every candidate fails, it returns an unchecked random
		/// point.
		/// </summary>
		public Vector3 RandomSpawnPoint() {
			int xPos = r.Next(10, setting_sizeX);
			int yPos = r.Next(10, setting_sizeY);
			const int GEN_STEP = 10;

			// The scan covers up to (sizeX/10 − 2) × (sizeY/10 − 2) candidates; an 800 × 600 arena
			// gives 78 × 58.
			for (int i = 0; i < setting_sizeX / GEN_STEP - 2; i++) {
				for (int j = 0; j < setting_sizeY / GEN_STEP - 2; j++) {
					bool success = true;
					Vector3 newPos = new Vector3(xPos, yPos, 0);

					//Player constrictions
					for (int i3 = 0; i3 < Variables.MAX_PLAYERS; i3++) {
						if (players[i3].alive) {
							if ((players[i3].position - newPos).Length() < Variables.GAMEPLAY_SPAWN_MINDISTANCE) {
								success = false;
								break;
							}
						}
					}

					//Asteroid constrictions
					if (success) {
						for (int i2 = 0; i2 < Variables.GAMEPLAY_ASTEROIDS_MAX; i2++) {
							if (asteroids[i2].alive) {
								float dx = newPos.X - asteroids[i2].position.X;
								float dy = newPos.Y - asteroids[i2].position.Y;
								// Keeps clear by twice an asteroid's collision radius plus the
								// ship's radius.
								if (Math.Sqrt(dx * dx + dy * dy) < (asteroids[i2].collitionRadii * 2.0f + Variables.SHIP_COLLITIONRADII)) {
									success = false;
									break;
								}
							}
						}

						if (success) {
							//Calculate Force and center
							Vector2 force;
							ForceOnPoint(ref newPos, Variables.SHIP_MASS, out force);

							if (force.Length() > Variables.GAMEPLAY_SPAWNPOINTS_MAXFORCE) {
								success = false;
							}
						}
					}

					if (success) {
						return newPos;
					} else {
						// Y wraps back to 10 near the far edge and is not reset for each new
						// column, so the scan moves on from where the last column stopped.
						if (yPos > setting_sizeY - 10) {
							yPos = 10;
						} else {
							yPos += GEN_STEP;
						}
					}
				}

				if (xPos > setting_sizeX - 10) {
					xPos = 10;
				} else {
					xPos += GEN_STEP;
				}
			}

			return new Vector3(r.Next(10, setting_sizeX - 10), r.Next(10, setting_sizeY - 10), 0);
		}

		/// <summary>
		/// In trial mode only five types can drop. Otherwise the cast maps 0 to POWERUP_NPOWERUPS −
		/// 1 directly onto the enum values.
		/// </summary>
		public Variables.PowerupTypes RandomPowerup() {
			if (Guide.IsTrialMode) {
				int v = r.Next(0, 5);
				switch (v) {
					case 0:
						return Variables.PowerupTypes.Attractor;
					case 1:
						return Variables.PowerupTypes.DamageI;
					case 2:
						return Variables.PowerupTypes.DamageII;
					case 3:
						return Variables.PowerupTypes.Multishot;
					case 4:
						return Variables.PowerupTypes.Shielding;
					default:
						return Variables.PowerupTypes.Attractor;
				}
			} else {
				return (Variables.PowerupTypes)r.Next(0, Variables.POWERUP_NPOWERUPS);
			}
		}

		/// <summary>
		/// Called from outside this class; it starts slow motion for GAMEPLAY_KILLSLOWMO_TIMER
		/// milliseconds of scaled time, and only when the slow-motion option is on.
		/// </summary>
		public void SetSlowmotion() {
			if (setting_slowmo) {
				slowmoTimer = Variables.GAMEPLAY_KILLSLOWMO_TIMER;
			}
		}

		/// <summary>
		/// True once NewWorld has finished and until ExitGame runs.
		/// </summary>
		public bool IsReady {
			get {
				return ready;
			}
		}

		/// <summary>
		/// True after the player leaves from the pause or match-over screen.
		/// </summary>
		public bool Dispose {
			get {
				return dispose;
			}
		}
	}
}
