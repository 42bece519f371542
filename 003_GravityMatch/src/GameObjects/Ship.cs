/*
 * Models one player's ship: input, physics, energy and hull, weapons, powerups, death and respawn,
 * and per-mode scoring. Each frame, Input reads the pad and turns it into a rotation step, a
 * thrust force and shots. Update then applies that force and rotation, refills or drains energy,
 * counts down the timers and powerups, and clears the pending force, rotation step and energy
 * change, so Input must run before Update within a frame. Other objects push the ship through
 * AddExternalForce and hurt it through Damage, which spills energy loss into the hull and calls
 * Kill. Kill credits the last attacker through the world's player array, and Spawn resets the ship
 * for another life.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Valvilix.SelveTro.TalraVex;
using GravityMatch.TextObjects;

namespace GravityMatch.GameObjects
{
    class Ship : GameObject3D
    {
        public string gamertag;
        public bool dispose;
        public bool alive;
        public bool joined;
        public bool gameover;
        private int playerIndex;
        public Texture2D gamerpic;
        private GameWorld world;
        public Shield shield;

        public int kills;
        public int deaths;
        public int suicides;
        public int bulletsFired;
        public int hits;
        public int timeAlive;
        public string score_text;
        public int score;
        public string stats_kills;
        public string stats_deaths;
        public string stats_suicides;
        public string stats_bullets;
        public string stats_hitmiss;
        public string stats_playtime;

        public float mass;
        /// <summary>
        /// Force summed from thrust and external pushes since the last Update, which applies it and
        /// then clears it.
        /// </summary>
        private Vector2 force = Vector2.Zero;
        public Vector3 velocity = Vector3.Zero;
        /// <summary>
        /// Rotation added to rotation.Z on the next Update, as a per-frame step that is not scaled
        /// by the frame time.
        /// </summary>
        private float deltaRotation;
        /// <summary>
        /// Chooses the gun for the next single shot, so consecutive shots alternate between the
        /// right and left guns.
        /// </summary>
        private bool fireRight;

        /// <summary>
        /// Reload countdown in milliseconds; a shot is allowed once it falls below 1.
        /// </summary>
        private int emBulletTimer;
        /// <summary>
        /// Milliseconds during which energy does not refill; Damage sets it when a hit reaches the
        /// hull.
        /// </summary>
        private int disabledTimer;
        /// <summary>
        /// While positive, lastHitBy is kept; once it runs out, Update resets lastHitBy to -1, so a
        /// later death counts as a suicide.
        /// </summary>
        public int lasthitTimer;
        public int spawntimer;
        public string spawntimer_text;
        public int shieldVisibleTimer;
        public int turretTimer;
        public int spawntimer_seconds;
        /// <summary>
        /// Index of the player who last hit this ship, or -1 for none; Kill uses it to award the
        /// kill.
        /// </summary>
        public int lastHitBy = -1;
        /// <summary>
        /// Remaining milliseconds for each powerup, indexed by PowerupTypes; 0 means inactive.
        /// </summary>
        public int[] powerupsActive = new int[Variables.POWERUP_NPOWERUPS];

        /// <summary>
        /// Last thrust amount, which the ThrusterEffect property reads and clears.
        /// </summary>
        private float thrusterEffect;
        private float energy;
        /// <summary>
        /// Energy change per second from thrusting, built up during Input and applied together with
        /// the refill on the next Update.
        /// </summary>
        private float deltaEnergy;
        /// <summary>
        /// Hull points; energy damage that goes past zero comes off the hull, and the ship dies
        /// once the hull goes below zero.
        /// </summary>
        private int hull;
        public int lives;

        public Ship(int PlayerIndex, int Lives, Vector3 SpecularColor, GameWorld World)
        {
            position = Vector3.Zero;
            rotation = Vector3.Zero;
            scale = Variables.SHIP_STANDARDSCALE;
            model = Game1.models.SHIP;
            specularColor = SpecularColor;
            specularPower = 6f;
            alpha = 1f;
            world = World;
            shield = new Shield();
            playerIndex = PlayerIndex;
            mass = Variables.SHIP_MASS;
            energy = Variables.SHIP_MAXENERGY;
            hull = Variables.SHIP_MAXHULL;
            lives = Lives;
            gamertag = "null";
            score_text = "null";
            spawntimer_text = "null";

            // Sets the starting HUD text for the game mode; Update rewrites it whenever the score
            // changes.
            switch(world.setting_gameType)
            {
                case (Variables.GameTypes.Deathmatch): score_text = "Score: 0"; break;
                case (Variables.GameTypes.Survival): score_text = "Time: 0"; break;
                case (Variables.GameTypes.LastManStanding): score_text = "Lives: " + lives.ToString(); break;
            }
        }

        public void Update(ref int Milliseconds)
        {
            float seconds = (float)Milliseconds / 1000f;

            timeAlive += Milliseconds;

            // Energy refills only while the ship is not disabled. The pending thrust cost in
            // deltaEnergy is combined with the fill rate, so heavy thrust can make the net change
            // negative. While the ship is disabled, that pending cost is dropped by the reset
            // below.
            if (disabledTimer < 1)
            {
                if (powerupsActive[(int)Variables.PowerupTypes.Energyrate] > 0)  { energy += seconds * (Variables.SHIP_ENERGYFILLRATE_UPGRADED + deltaEnergy); }
                else { energy += seconds * (Variables.SHIP_ENERGYFILLRATE + deltaEnergy); }
            }
            if(energy > Variables.SHIP_MAXENERGY) { energy = Variables.SHIP_MAXENERGY; }
            deltaEnergy = 0f;

            // Velocity is updated from force divided by mass first, and position then moves with
            // the new velocity.
            Vector2 acceleration = Vector2.Zero;
            acceleration.X = force.X / mass;
            acceleration.Y = force.Y / mass;
            velocity.X += acceleration.X * seconds;
            velocity.Y += acceleration.Y * seconds;
            position.X += velocity.X * seconds;
            position.Y += velocity.Y * seconds;
            rotation.Z += deltaRotation;

            // The PhasedShip powerup draws the ship at 30% opacity.
            if (powerupsActive[(int)Variables.PowerupTypes.PhasedShip] != 0) { alpha = 0.3f; }
            else { alpha = 1; }

            shield.position = position;
            shield.rotation = rotation;
            // Shield alpha starts at 2 right after a hit and falls linearly, reaching 1 halfway
            // through the visible time and 0 at its end.
            if(shieldVisibleTimer > 0)  {  shield.alpha = 2 * (float)shieldVisibleTimer / Variables.SHIP_SHIELDVISIBLETIMER; }
            else                { shield.alpha = 0; }

            // The Shielding powerup keeps the shield faintly visible, with alpha at least 0.2.
            if (powerupsActive[(int)Variables.PowerupTypes.Shielding] != 0 && shield.alpha < 0.2f)
            {
                shield.alpha = 0.2f;
            }

            if (shieldVisibleTimer > 0) { shieldVisibleTimer -= Milliseconds; }
            // The Firingrate powerup makes the countdown run twice as fast, which halves the
            // reload time.
            if (emBulletTimer > 0) { emBulletTimer -= ((powerupsActive[(int)Variables.PowerupTypes.Firingrate])>0)?Milliseconds*2:Milliseconds; }
            if(disabledTimer > 0)  { disabledTimer-=Milliseconds; }
            // The turret fires when its timer is spent. FireTurret resets the timer only when it
            // finds a target, so with no target it tries again every frame.
            if (powerupsActive[(int)Variables.PowerupTypes.Turret] > 0)
            {
                if (turretTimer > 0) { turretTimer -= Milliseconds; }
                else { FireTurret(); }
            }
            // Once the last-hit window expires, the attacker is forgotten.
            if (lasthitTimer > 0)  { lasthitTimer -= Milliseconds; }
            else { lastHitBy = -1; }

            // Each active powerup counts down; on reaching zero it is clamped to 0, and a floating
            // expiry label appears at the ship's screen position.
            for (int i = 0; i < powerupsActive.Length; i++)
            {
                if (powerupsActive[i] > 0)
                {
                    powerupsActive[i] -= Milliseconds;
                    if (powerupsActive[i] <= 0)
                    {
                        powerupsActive[i] = 0;
                        Game1.textManager.AddText(new PowerupFinished(Variables.PowerUpDescription((Variables.PowerupTypes)i).ToUpper(), 
                                                                        Game1.graphicsEngine.WorldToScreen(position), 
                                                                        Game1.fonts.Ocra22Bold, 
                                                                        Color.Red));
                    }
                }
            }

            // Cleared after use, so the next frame's input and external forces start from zero.
            force = Vector2.Zero;
            deltaRotation = 0f;

            switch(world.setting_gameType)
            {
                // Deathmatch score is kills minus suicides. A change shows a floating +N or -N at
                // the player's HUD position, lime for gains and red for losses.
                case (Variables.GameTypes.Deathmatch): int previousScore = score; score = this.kills - this.suicides;
                                                       if (score != previousScore)
                                                       { 
                                                           int scoreChange = score - previousScore;
                                                           Game1.textManager.AddText
                                                               (new ScoreEvent((scoreChange < 0 ? scoreChange.ToString():"+" + scoreChange.ToString()), 
                                                                               Variables.PLAYERHUDPOSITION[playerIndex],
                                                                               Game1.fonts.Ocra22Bold, 
                                                                               (scoreChange > 0 ? Color.Lime : Color.Red)));
                                                           // Plays a countdown voice when the player is 3, 2 or
                                                           // 1 points from the target score; e.g. target 10 and
                                                           // score 8 plays "two_kills".
                                                           switch (world.setting_targetScore - score)
                                                           {
                                                               
                                                               case (3): Game1.sound.PlayEffect("three_kills"); break;
                                                               case (2): Game1.sound.PlayEffect("two_kills"); break;
                                                               case (1): Game1.sound.PlayEffect("one_kills"); break;
                                                           }
                                                           score_text = "Score: " + score.ToString(); 
                                                       }
                                                       break;
                // Survival score is whole seconds alive, so timeAlive 4500 gives 4; each new
                // second shows a "+".
                case (Variables.GameTypes.Survival): if (score != timeAlive / 1000) 
                                                     {
                                                         Game1.textManager.AddText(new ScoreEvent("+", Variables.PLAYERHUDPOSITION[playerIndex], Game1.fonts.Ocra16Bold, Color.Lime));
                                                         score = timeAlive / 1000; 
                                                         score_text = "Time: " + score.ToString(); 
                                                     }
                                                     break;
                // Last Man Standing score mirrors lives, and a "-" appears whenever it changes.
                case (Variables.GameTypes.LastManStanding): if (score != lives)
                                                            {
                                                                Game1.textManager.AddText(new ScoreEvent("-", Variables.PLAYERHUDPOSITION[playerIndex], Game1.fonts.Ocra16Bold, Color.Red));
                                                                score = lives;
                                                                score_text = "Lives: " + score.ToString(); 
                                                            }
                                                            break;
            }
        }

        public void Input()
        {
            bool engineUpgradeActive = (powerupsActive[(int)Variables.PowerupTypes.Engine] > 0);

            string s = null;
            // The shoulder buttons cycle the scheme through 0 (standard), 1 (light) and 2
            // (simple), wrapping at both ends; e.g. LeftShoulder from 0 gives -1, which wraps to
            // 2. The new scheme's name then floats briefly over the player's HUD.
            if (Game1.input.ButtonPressed(Microsoft.Xna.Framework.Input.Buttons.LeftShoulder, playerIndex))
            {
                ControllerConfig.config[playerIndex]--;
                if (ControllerConfig.config[playerIndex] < 0) { ControllerConfig.config[playerIndex] = 2; }
                if (ControllerConfig.config[playerIndex] == 0) { s = "Standard controls"; }
                else if (ControllerConfig.config[playerIndex] == 1) { s = "Light controls"; }
                else { s = "Simple controls"; }
            }
            else if (Game1.input.ButtonPressed(Microsoft.Xna.Framework.Input.Buttons.RightShoulder, playerIndex))
            {
                ControllerConfig.config[playerIndex]++;
                if (ControllerConfig.config[playerIndex] > 2) { ControllerConfig.config[playerIndex] = 0; }
                if (ControllerConfig.config[playerIndex] == 0) { s = "Standard controls"; }
                else if (ControllerConfig.config[playerIndex] == 1) { s = "Light controls"; }
                else { s = "Simple controls"; }
            }
            if (s != null)
            {
                Game1.textManager.AddText(new IntroText(s, Variables.PLAYERHUDPOSITION[playerIndex], Game1.fonts.Kootenay20Bold, Color.White, 1000, 50));
            }

            Vector2 stick = Game1.input.LeftStick(playerIndex);
            // Per-frame turn limit, raised by the Engine powerup.
            float angle = (engineUpgradeActive) ? Variables.SHIP_ROTATESPEED * Variables.SHIP_ENGINEUPGRADE_MULTIPLIER : Variables.SHIP_ROTATESPEED;
            // Scheme 0 turns at a rate proportional to stick X, negated so that pushing right
            // lowers rotation.Z.
            if (ControllerConfig.config[playerIndex] == 0)
            {
                angle *= stick.X;
                this.deltaRotation = -angle;
            }
            else if (stick.Length() > 0.1f)
            {
                // Schemes 1 and 2 point the ship toward the stick direction once the stick is past
                // a 0.1 dead zone. The angle difference is wrapped into -π..π and clamped to the
                // turn limit, so the ship takes the short way round at limited speed.
                float targetangle = WrapAngle((float)Math.Atan2((double)stick.Y, (double)stick.X) - this.rotation.Z);
                this.deltaRotation = MathHelper.Clamp(targetangle, -angle, angle);
            }

            float thrustFactor = 0f;
            // The simple scheme thrusts by stick deflection; the other schemes use whichever
            // trigger is pressed harder.
            if (ControllerConfig.config[playerIndex] == 2) { thrustFactor = MathHelper.Clamp(stick.Length(), 0f, 1f); }
            else
            {
                float right = Game1.input.RightTrigger(playerIndex);
                float left = Game1.input.LeftTrigger(playerIndex);
                thrustFactor = (right > left) ? right : left;
            }
            // Thrust of 0.1 or less is ignored as a dead zone.
            if (thrustFactor > 0.1f) { Thruster(thrustFactor); }

            // Holding A fires repeatedly, at a rate set by ShootEM's reload timer.
            if (Game1.input.ButtonHeld(Microsoft.Xna.Framework.Input.Buttons.A, playerIndex))
            {
                ShootEM();
            }
        }

        public void Kill()
        {
            // dispose keeps a single death from being counted twice before Spawn clears it.
            if (!dispose)
            {
                dispose = true;
                spawntimer = Variables.SHIP_SPAWNTIME;
                this.deaths++;
                lives--;
                // gameover is set when lives reach exactly 0, and Spawn then refuses to respawn
                // the ship.
                if (lives == 0) { gameover = true; }
                // A death with no recent attacker counts as a suicide. Otherwise the attacker, if
                // still joined, gets the kill and the world triggers slow motion.
                if (lastHitBy == -1) { suicides++; }
                else if(world.players[lastHitBy].joined)   { world.players[lastHitBy].kills++; world.SetSlowmotion();}
            }
        }

        public void Spawn(Vector3 Position)
        {
            if (gameover) { return; }
            Game1.sound.PlayEffect("spawn");
            position.X = Position.X;
            position.Y = Position.Y;
            position.Z = 0f;
            // A fresh array clears every active powerup for the new life.
            powerupsActive = new int[Variables.POWERUP_NPOWERUPS];
            energy = Variables.SHIP_MAXENERGY;
            hull = Variables.SHIP_MAXHULL;
            velocity = Vector3.Zero;
            force = Vector2.Zero;
            alive = true;
            dispose = false;
            joined = true;
            lastHitBy = -1;
        }

        private void Thruster(float Amount)
        {
            // No thrust is possible below 1 energy.
            if (energy < 1) { return; }
            if (powerupsActive[(int)Variables.PowerupTypes.Engine] > 0)
            {
                // Force points along the heading rotation.Z and is scaled by the trigger or stick
                // amount, and also by the Engine multiplier while that powerup is active.
                force.X += Variables.SHIP_THRUSTFORCE * (float)Math.Cos(rotation.Z) * Variables.SHIP_ENGINEUPGRADE_MULTIPLIER * Amount;
                force.Y += Variables.SHIP_THRUSTFORCE * (float)Math.Sin(rotation.Z) * Variables.SHIP_ENGINEUPGRADE_MULTIPLIER * Amount;
            }
            else
            {
                force.X += Variables.SHIP_THRUSTFORCE * (float)Math.Cos(rotation.Z) * Amount;
                force.Y += Variables.SHIP_THRUSTFORCE * (float)Math.Sin(rotation.Z) * Amount;
            }

            // The cost is proportional to the amount and is applied per second of frame time on
            // the next Update.
            this.deltaEnergy -= Variables.SHIP_THRUSTCOST * Amount;
            this.thrusterEffect = Amount;

            Game1.input.SetVibration(playerIndex, 0f, (Amount - 0.6f), 10);
        }

        private void ShootEM()
        {
            // The gun does nothing in Survival mode.
            if (world.setting_gameType == Variables.GameTypes.Survival) { return; }
            // Firing needs the reload timer spent and enough energy for one shot; the cost is paid
            // once per trigger, however many bullets fly.
            if (emBulletTimer < 1 && energy >= Variables.EMGUN_BULLETCOST)
            {
                emBulletTimer = Variables.EMGUN_RELOADTIME;
                // The sound position is taken relative to the camera.
                Vector3 cam = Game1.graphicsEngine.CameraPosition;
                Vector3 soundPosition = Vector3.Zero;
                soundPosition.X = position.X - cam.X;
                soundPosition.Y = position.Y - cam.Y;
                soundPosition.Z = position.Z - cam.Z;

                Game1.input.SetVibration(playerIndex, 0f, 0.5f, 40);

                // DamageII outranks DamageI, and without either powerup shots are Mk1.
                Variables.DamageTypes damageType = (powerupsActive[(int)Variables.PowerupTypes.DamageII]>0)?Variables.DamageTypes.EMBulletMk3:((powerupsActive[(int)Variables.PowerupTypes.DamageI] > 0)?Variables.DamageTypes.EMBulletMk2:Variables.DamageTypes.EMBulletMk1);

                switch (damageType)
                {
                    case (Variables.DamageTypes.EMBulletMk1): Game1.sound.PlayEffect("lasermk1", soundPosition, 0f); break;
                    case (Variables.DamageTypes.EMBulletMk2): Game1.sound.PlayEffect("lasermk2", soundPosition, 0f); break;
                    case (Variables.DamageTypes.EMBulletMk3): Game1.sound.PlayEffect("lasermk3", soundPosition, 0f); break;
                }

                // Bullets start 5 units to either side of the heading: at heading 0 the right gun
                // sits at (x, y-5) and the left gun at (x, y+5). Multishot fires both guns at
                // once; otherwise shots alternate through fireRight. Every bullet flies at
                // EMGUN_BULLETSPEED along the heading and carries the PhasedShot and BouncyShot
                // flags.
                if (powerupsActive[(int)Variables.PowerupTypes.Multishot] != 0)
                {
                    world.bullets.Add(new Bullet(new Vector2(position.X + 5f * (float)Math.Sin(rotation.Z), position.Y - 5f * (float)Math.Cos(rotation.Z)), Variables.EMGUN_BULLETSPEED * new Vector2((float)Math.Cos(rotation.Z), (float)Math.Sin(rotation.Z)), playerIndex, damageType, world, powerupsActive[(int)Variables.PowerupTypes.PhasedShot] > 0, powerupsActive[(int)Variables.PowerupTypes.BouncyShot] > 0));
                    world.bullets.Add(new Bullet(new Vector2(position.X - 5f * (float)Math.Sin(rotation.Z), position.Y + 5f * (float)Math.Cos(rotation.Z)), Variables.EMGUN_BULLETSPEED * new Vector2((float)Math.Cos(rotation.Z), (float)Math.Sin(rotation.Z)), playerIndex, damageType, world, powerupsActive[(int)Variables.PowerupTypes.PhasedShot] > 0, powerupsActive[(int)Variables.PowerupTypes.BouncyShot] > 0));
                    bulletsFired += 2;
                    // Sideshot adds angled bullets from the same gun positions.
                    if (powerupsActive[(int)Variables.PowerupTypes.Sideshot] != 0)   {   FireSideBullet(true, damageType); FireSideBullet(false, damageType); }
                }
                else if (fireRight)
                {
                    world.bullets.Add(new Bullet(new Vector2(position.X + 5f * (float)Math.Sin(rotation.Z), position.Y - 5f * (float)Math.Cos(rotation.Z)), Variables.EMGUN_BULLETSPEED * new Vector2((float)Math.Cos(rotation.Z), (float)Math.Sin(rotation.Z)), playerIndex, damageType, world, powerupsActive[(int)Variables.PowerupTypes.PhasedShot] > 0, powerupsActive[(int)Variables.PowerupTypes.BouncyShot] > 0));
                    if (powerupsActive[(int)Variables.PowerupTypes.Sideshot] != 0) { FireSideBullet(true, damageType); }
                    fireRight = false;
                    bulletsFired++;

                }
                else
                {
                    world.bullets.Add(new Bullet(new Vector2(position.X - 5f * (float)Math.Sin(rotation.Z), position.Y + 5f * (float)Math.Cos(rotation.Z)), Variables.EMGUN_BULLETSPEED * new Vector2((float)Math.Cos(rotation.Z), (float)Math.Sin(rotation.Z)), playerIndex, damageType, world, powerupsActive[(int)Variables.PowerupTypes.PhasedShot] > 0, powerupsActive[(int)Variables.PowerupTypes.BouncyShot] > 0));
                    if (powerupsActive[(int)Variables.PowerupTypes.Sideshot] != 0) { FireSideBullet(false, damageType); }
                    fireRight = true;
                    bulletsFired++;
                }

                energy -= Variables.EMGUN_BULLETCOST;
            }
        }

        private void FireTurret()
        {
            Variables.DamageTypes damageType = (powerupsActive[(int)Variables.PowerupTypes.DamageII] > 0) ? Variables.DamageTypes.EMBulletMk3 : ((powerupsActive[(int)Variables.PowerupTypes.DamageI] > 0) ? Variables.DamageTypes.EMBulletMk2 : Variables.DamageTypes.EMBulletMk1);

            // Picks the nearest alive opponent by 3D distance; target stays -1 if there is none.
            int target = -1;
            float targetDistance = float.MaxValue;

            for (int i = 0; i < Variables.MAX_PLAYERS; i++ )
            {
                if(world.players[i].alive && i != playerIndex)
                {
                    float distance = (this.position - world.players[i].position).Length();
                    if (distance < targetDistance)
                    {
                        target = i;
                        targetDistance = distance;
                    }
                }
            }

            if (target != -1)
            {
                float x = position.X - world.players[target].position.X;
                float y = position.Y - world.players[target].position.Y;
                // (x, y) points from the target to this ship, so subtracting π turns it around to
                // aim at the target; a target 10 units along +x gives atan2(0, -10) = π, so the
                // shot flies at angle 0.
                double targetRotation = Math.Atan2(y, x) - Math.PI;
                Vector2 bulletVelocity = new Vector2((float)(Math.Cos(targetRotation) * Variables.EMGUN_BULLETSPEED), (float)(Math.Sin(targetRotation) * Variables.EMGUN_BULLETSPEED));

                world.bullets.Add(new Bullet(new Vector2(position.X, position.Y), bulletVelocity, playerIndex, damageType, world, (powerupsActive[(int)Variables.PowerupTypes.PhasedShot] > 0), (powerupsActive[(int)Variables.PowerupTypes.BouncyShot] > 0)));
                // Turret firing interval, halved by Firingrate.
                turretTimer = Variables.TURRETTIMER;
                if (powerupsActive[(int)Variables.PowerupTypes.Firingrate] > 0) { turretTimer /= 2; }
                bulletsFired++;

                Vector3 campos = Game1.graphicsEngine.CameraPosition;
                Vector3 soundposition = Vector3.Zero;
                soundposition.X = position.X - campos.X; soundposition.Y = position.Y - campos.Y; soundposition.Z = position.Z - campos.Z;
                
                switch(damageType)
                {
                    case(Variables.DamageTypes.EMBulletMk1): Game1.sound.PlayEffect("lasermk1", soundposition, 0f); break;
                    case(Variables.DamageTypes.EMBulletMk2): Game1.sound.PlayEffect("lasermk2", soundposition, 0f); break;
                    case(Variables.DamageTypes.EMBulletMk3): Game1.sound.PlayEffect("lasermk3", soundposition, 0f); break;
                }
            }
        }

        public void AddExternalForce(Vector2 ForceVector)
        {
            // The Stabilizer powerup makes the ship ignore outside forces.
            if (powerupsActive[(int)Variables.PowerupTypes.Stabilizer] <= 0) { force += ForceVector; }
        }

        public void AddPowerup(Variables.PowerupTypes type)
        {
            // Sets a 30-second duration; picking up the same powerup again restarts it rather than
            // adding time.
            powerupsActive[(int)type] = 30000;
            Game1.sound.PlayEffect("pickup");
            Game1.graphicsEngine.Particles_AddParticle("poweruppickup", position, velocity, Variables.PLAYERCOLOR[playerIndex].ToVector3());
            Game1.textManager.AddText(new PowerupPickup(Variables.PowerUpDescription(type).ToUpper(),
                                                        Game1.graphicsEngine.WorldToScreen(position),
                                                        Game1.fonts.Ocra22Bold,
                                                        Variables.PLAYERCOLOR[playerIndex]));
        }

        public void Damage(Variables.DamageTypes Type)
        {
            // The Shielding powerup adds SHIP_SHIELDING_DAMAGEMODIFIER to each bullet's energy
            // loss.
            bool shieldOn = (powerupsActive[(int)Variables.PowerupTypes.Shielding] > 0);
            switch (Type)
            {
                case (Variables.DamageTypes.EMBulletMk1): energy -= (shieldOn) ? Variables.EMGUN_BULLETDAMAGEMKI + Variables.SHIP_SHIELDING_DAMAGEMODIFIER : Variables.EMGUN_BULLETDAMAGEMKI; break;
                case (Variables.DamageTypes.EMBulletMk2): energy -= (shieldOn) ? Variables.EMGUN_BULLETDAMAGEMKII + Variables.SHIP_SHIELDING_DAMAGEMODIFIER : Variables.EMGUN_BULLETDAMAGEMKII; break;
                case (Variables.DamageTypes.EMBulletMk3): energy -= (shieldOn) ? Variables.EMGUN_BULLETDAMAGEMKIII + Variables.SHIP_SHIELDING_DAMAGEMODIFIER : Variables.EMGUN_BULLETDAMAGEMKIII; break;
                // A collision empties energy and kills at once, skipping hull damage, sounds and
                // particles.
                case (Variables.DamageTypes.Collition): energy = 0f; Kill(); return;
            }
            // Energy below 1 means the hit broke through, and the remaining energy, cast to int,
            // is added to the hull; e.g. 10 energy hit for 25 leaves -15, so the hull drops by 15,
            // while 0.5 left casts to 0 and costs no hull. Either way the ship is disabled and
            // energy is set to 0.
            if(energy < 1f)
            {
                hull += (int)energy;
                disabledTimer = Variables.SHIP_DISABLEDTIME;
                energy = 0f;
                float x = world.r.Next(-20, 20) + velocity.X;
                float y = world.r.Next(-20, 20) + velocity.Y;
                Game1.graphicsEngine.Particles_AddParticle("debree_single", position, new Vector3(x, y, 5), Vector3.One, (float)world.r.NextDouble());
                
                Game1.sound.PlayEffect("damagehull");
                // A hull of exactly 0 survives; only a negative hull kills.
                if(hull < 0) { Kill(); }
            }
            else
            {
                // A hit absorbed by energy only flashes the shield.
                Game1.sound.PlayEffect("shieldhit");
                shieldVisibleTimer = Variables.SHIP_SHIELDVISIBLETIMER;
            }
        }

        /// <summary>
        /// Shifts the angle by whole turns into -π..π, so 6.0 becomes about -0.28.
        /// </summary>
        private float WrapAngle(float radians)
        {
            while (radians < -MathHelper.Pi) { radians += MathHelper.TwoPi; }
            while (radians > MathHelper.Pi) { radians -= MathHelper.TwoPi; }
            return radians;
        }

        private void FireSideBullet(bool right, Variables.DamageTypes damageType)
        {
            // Side bullets leave from the same gun positions as the main shots, angled 0.1 radians
            // outward: the right gun's shot turns toward lower rotation.Z and the left gun's
            // toward higher.
            if (right)
            {
                world.bullets.Add(new Bullet(new Vector2(position.X + 5f * (float)Math.Sin(rotation.Z), position.Y - 5f * (float)Math.Cos(rotation.Z)), Variables.EMGUN_BULLETSPEED * new Vector2((float)Math.Cos(rotation.Z - 0.1f), (float)Math.Sin(rotation.Z - 0.1f)), playerIndex, damageType, world, powerupsActive[(int)Variables.PowerupTypes.PhasedShot] > 0, powerupsActive[(int)Variables.PowerupTypes.BouncyShot] > 0));
            }
            else
            {
                world.bullets.Add(new Bullet(new Vector2(position.X - 5f * (float)Math.Sin(rotation.Z), position.Y + 5f * (float)Math.Cos(rotation.Z)), Variables.EMGUN_BULLETSPEED * new Vector2((float)Math.Cos(rotation.Z + 0.1f), (float)Math.Sin(rotation.Z + 0.1f)), playerIndex, damageType, world, powerupsActive[(int)Variables.PowerupTypes.PhasedShot] > 0, powerupsActive[(int)Variables.PowerupTypes.BouncyShot] > 0));
            }
            bulletsFired++;
        }

        /// <summary>
        /// Calculates the stats to display for this player in the endgamescreen so it wont have to run every frame in the same screen.
        /// </summary>
        public void CalculateStats()
        {
            stats_bullets = bulletsFired.ToString(); 
            stats_deaths = deaths.ToString(); 
            stats_kills = kills.ToString(); 
            // Playtime is minutes:seconds without zero padding, so 125000 ms gives "2:5".
            stats_playtime = (timeAlive/1000/60).ToString() + ':' + (timeAlive/1000%60).ToString(); 
            stats_suicides = suicides.ToString();
            
            // Integer hit percentage. When misses are 0 or fewer, including when no shots were
            // fired, it shows 100%, which also avoids dividing by zero.
            if (bulletsFired - hits > 0) { stats_hitmiss = ((hits*100) / bulletsFired).ToString() + '%'; }
            else { stats_hitmiss = "100%"; }
        }

        /// <summary>
        /// Returns the last thrust amount and resets it, so only the first read after a thrust sees
        /// the value.
        /// </summary>
        public float ThrusterEffect
        {
            get { float f = thrusterEffect; thrusterEffect = 0; return f; }
        }
        public int EnergyLeftPercent_Integer
        {
            get { return (int)(100f * (energy/Variables.SHIP_MAXENERGY)); }
        }
        public float EnergyLeftPercent_Float
        {
            get { return (energy/Variables.SHIP_MAXENERGY); }
        }
        /// <summary>
        /// The hull can stay negative after Kill, which makes these percentages negative.
        /// </summary>
        public int HullLeftPercent_Integer
        {
            get { return (int)(100f * (hull/(float)Variables.SHIP_MAXHULL)); }
        }
        public float HullLeftPercent_Float
        {
            get { return (hull / (float)Variables.SHIP_MAXHULL); }
        }
    }
}
