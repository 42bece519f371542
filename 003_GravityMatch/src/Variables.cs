using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace GravityMatch
{
    /// <summary>
    /// A static class containg vital applikation variables, especially balancing variables
    /// </summary>
    public static class Variables
    {
        #region Game

        /// <summary>
        /// How long the intro should take, before automatically taken to the menu, unless a player wants to leave early
        /// </summary>
        public static int INTRO_LENGTH = 32000;

        /// <summary>
        /// The number of players in a match: one for each pad, player colour and HUD slot
        /// </summary>
        public static int MAX_PLAYERS = 4;

        ////////////////////
        // POWERUP
        ////////////////////

        public static int POWERUP_NPOWERUPS = 16;

        /// <summary>
        /// Sets the color of the text that describes the active powerup
        /// </summary>
        public static Color POWERUP_DESCRIPTIONCOLOR = Color.Gold;


        /// <summary>
        /// Used for performance after pickup has been collected to turn off collition until spawned to a new location
        /// </summary>
        public static int POWERUP_COLLITIONRADII = 3;

        /// <summary>
        /// Sets the force of the powerup attractor, and the module that repels things away
        /// </summary>
        public static int ATTRACTREPELFORCE = 60000;

        /// <summary>
        /// Sets the duration of the shot that is fired by the AutoTurret powerup
        /// </summary>
        public static int TURRETTIMER = 150;

        /// <summary>
        /// Number of particles that is created when the planet changes position, for each player
        /// </summary>
        public static int MISC_DUSTPARTICLES = 2700;

        /// <summary>
        /// Sets the duration that a powerup waits after collition, before fading back in on a new location
        /// </summary>
        public static int MISC_OBJECTFADEINTIMER = 750;


        /// <summary>
        /// Sets the force when a ship dies, causing the ship to explode into 3 parts
        /// </summary>
        public static int EFFECTS_SHIPDEBREE_VELOCITY = 12;

        /// <summary>
        /// Sets the force of the particles built inside the emitter on the back of the ship
        /// </summary>
        public static float EFFECTS_THRUSTER_VELOCITY = 50f;



        /// <summary>
        /// Sets the duration of the slowmotion effect after a player has been killed
        /// </summary>
        public static int GAMEPLAY_KILLSLOWMO_TIMER = 400;

        /// <summary>
        /// As ships need to be spawned while travelling around the central planet, this sets how much iteration will be made
        /// while trying to resolve the safe position of the ship
        /// </summary>
        public static int GAMEPLAY_SPAWNPOINTS_MAXITERATIONS = 1400;
        /// <summary>
        /// Sets the magnitude of the force that moves the spawnpoint around in a random pattern, to avoid asteroids
        /// </summary>
        public static int GAMEPLAY_SPAWNPOINTS_MAXFORCE = 160;

        /// <summary>
        /// How many powerups that can spawn, ammount + 1
        /// </summary>
        public static int GAMEPLAY_POWERUP_MAX = 10;

        /// <summary>
        /// Sets the duration of a powerup, after this duration they will despawn
        /// </summary>
        public static int GAMEPLAY_POWERUP_TIMER = 6000;

        /// <summary>
        /// Sets the maximum ammount of asteroids that can be spawned, before the spawner stops making more
        /// </summary>
        public static int GAMEPLAY_ASTEROIDS_MAX = 100;

        /// <summary>
        /// Sets the distance that a asteroid will be spawned, as long as the gravitywell, 0,0,0 is the center of the world
        /// </summary>
        public static float GAMEPLAY_ASTEROIDSPAWNDISTANCE = 300f;

        /// <summary>
        /// The minimum distance that an asteroid must have from any other gameobject, before it can be spawned
        /// </summary>
        public static int GAMEPLAY_SPAWN_MINDISTANCE = 20;

        /// <summary>
        /// Slows down the scorekeeping when moving the camera around while not playing
        /// </summary>
        public static int GAMEPLAY_SURVIVAL_GWSPAWNRATE = 5000;

        /// <summary>
        /// While moving the camera while not playing, it takes this long before the score is updated
        /// </summary>
        public static int GAMEPLAY_SCOREBOARD_TIMER = 5000;

        /// <summary>
        /// After a kill, the number of the last killer will be displayed on the player ships hud while it takes 30% DPS
        /// </summary>
        public static int GAMEPLAY_LASTHIT_TIMER = 10000;



        /// <summary>
        /// Sets the multiplier causing large asteroids to be MEGAAAAA, default: 2
        /// </summary>
        public static float GAMEPLAY_MEGASTROIDMULTIPLIER = 2f;

        /// <summary>
        /// As the score is updated while moving the camera around, it needs to know the position on the screen to display
        /// </summary>
        public static Vector2 GAMEPLAY_SCOREBOARD_POSITION = new Vector2(400, 400);

        ////////////////////
        // GAMETYPE
        ////////////////////

        /// <summary>
        /// The different types of gameplay available in the game
        /// </summary>
        public enum GameTypes
        {
            /// <summary>
            /// Members take the values 0 to 3 in declaration order, so ShowOff is 0. Inserting or
            /// reordering members changes the number behind each name.
            /// </summary>
            ShowOff,
            Deathmatch,
            LastManStanding,
            Survival
        }

        #endregion

        #region Camera

        ////////////////////
        // CAMERA
        ////////////////////

        /// <summary>
        /// The FOV of the camera, so it is possible to zoom out individually
        /// </summary>
        public static float CAMERA_FIELDOFVIEW = 45f;

        /// <summary>
        /// The lower distance limit between the camera and the lookat position
        /// </summary>
        public static float CAMERA_MINHEIGHT = 170f;

        /// <summary>
        /// The maximum angle that the camera can reach, straight towards the gravitywell
        /// 1.57076 is the whole way, preventing you from looking underneath the world 
        /// </summary>
        public static float CAMERA_MAXANGLE = 0.5f;

        /// <summary>
        /// Gives the camera a little offset in position, along the lookvector. So it can avoid targets getting too close at times.
        /// </summary>
        public static float CAMERA_ANGLE_EXTRAPOSITION = -350f;

        #endregion

        #region Grid

        ////////////////////
        // GRID
        ////////////////////

        /// <summary>
        /// Sets the maximum number of points that will be updated every frame, to increase performance
        /// </summary>
        public static int GRID_POINTUPDATE_MAXINCREMENT = 100;

        /// <summary>
        /// Sets the distance between the points, in 3D space on the X and Z axis
        /// </summary>
        public static int GRID_SPACING = 10;

        /// <summary>
        /// While gravity is increasing, not to much of an effect needs to be placed on the point mesh, this sets the limit of how far down the points can travel
        /// </summary>
        public static int GRID_MAXDEPTH = -150;

        /// <summary>
        /// Sets the limit that from how far away a point on the mesh should be moved by any forces
        /// </summary>
        public static int GRID_POINTUPDATE_DISTANCE = 200;

        /// <summary>
        /// Basically how gravitys effect on the points is calculated
        /// </summary>
        public static float GRID_POINTFORCE_MULTIPLIER = 0.2f;

        /// <summary>
        /// When an intensity reaches this level, the projectionflash will be yellow
        /// </summary>
        public static int GRID_ZCOLOR_YELLOW = -3;

        /// <summary>
        /// When an intensity reaches this level, the projectionflash will be orange
        /// </summary>
        public static int GRID_ZCOLOR_ORANGE = -5;

        /// <summary>
        /// When an intensity reaches this level, the projectionflash will be red
        /// </summary>
        public static int GRID_ZCOLOR_RED = -10;



        /// <summary>
        /// While fading between the visibility of the grid, this sets the minimum distance from the center of the world that the grid can pull away
        /// </summary>
        public static int GRID_FADEOUT_MIN = 200;

        /// <summary>
        /// While fading between the visibility of the grid, this sets the minimum distance from the center of the world that the grid is fully faded in
        /// </summary>
        public static int GRID_FADEOUT_MAX = 500;

        /// <summary>
        /// Doesnt really work, as pulling the camera from the center, might break the nice vision of the map
        /// </summary>
        public static float GRID_FADEOUT_MINALPHA = 0.8f;

        #endregion

        #region GravityWell

        ////////////////////
        // GRAVITYWELL
        ////////////////////

        /// <summary>
        /// The size of the planet in the middle, and the necessary conversion value between size, and collition radius
        /// </summary>
        public static float GRAVWELL_COLLITIONRADII = 6f;

        /// <summary>
        /// The size the planet should be before any gravititational increases in size. Normally set to the same as max size
        /// </summary>
        public static float GRAVWELL_STANDARDSCALE = 7f;


        /// <summary>
        /// A value that tells how much mass is needed, before the planet starts to increase in size
        /// </summary>
        public static int GRAVWELL_MINMASS = 15000;

        /// <summary>
        /// Generally used for increasing the strength of the gravity, needing more mass to increase the force into all direction
        /// </summary>
        public static int GRAVWELL_MAXMASS = 150000;

        /// <summary>
        /// This value sets the maximum size that the central planet can reach as a result of increasing gravity
        /// </summary>
        public static int GRAVWELL_MAXSCALE = 15;

        /// <summary>
        /// Sets the duration of the shockwave after one of the players have changed force of gravity in the central planet
        /// </summary>
        public static int GRAVWELL_EFFECTTIMER = 800;

        /// <summary>
        /// Sets the limit if a shockwave reaches a border, to where it should travel from there to increase the radius of the impact
        /// </summary>
        public static int GRAVWELL_BORDERDISTANCE = 50;

        /// <summary>
        /// The minimum distance from any border that the planet can be moved to. To assure that there is always a way out of the level
        /// </summary>
        public static int GRAVWELL_MINDISTANCE = 50;


        #endregion

        #region Asteroid

        ////////////////////
        // Asteroids
        ////////////////////

        /// <summary>
        /// Sets the maximum scale of the asteroids
        /// </summary>
        public static float ASTEROID_MAXSCALE = 25f;

        /// <summary>
        /// Sets the minimum scale of an asteroid
        /// </summary>
        public static float ASTEROID_MINSCALE = 10f;

        /// <summary>
        /// sets the maximum and minimum starting velocity, when the asteroid spawner makes a new asteroid, it is given a random velocity between these values
        /// </summary>
        public static float ASTEROID_INITIALVELOCITY_MAX = 25f,
            ASTEROID_INITIALVELOCITY_MIN = 1f;

        /// <summary>
        /// Normally just a multiplier on the cap of speed of rotation of the astroids, between -1 and 1
        /// </summary>
        public static float ASTEROID_ROTATION_VELOCITY_MAX = 1f;

        /// <summary>
        /// Generally used for die off animation of the astroids, where they reduce in scale
        /// </summary>
        public static float ASTEROID_KILLSCALE = 3f;

        #endregion

        #region Emgun

        ////////////////////
        // EMGUN
        ////////////////////

        /// <summary>
        /// The reload time of the emgun
        /// </summary>
        public static int EMGUN_RELOADTIME = 100;

        /// <summary>
        /// The bullet travel speed
        /// </summary>
        public static int EMGUN_BULLETSPEED = 140;
        
        /// <summary>
        /// Sets the duration of the individual bullet that a player fires
        /// </summary>
        public static int EMGUN_BULLETLIFE = 10000;

        /// <summary>
        /// When a player fires a bullet, this is the cost that the capacitor pays
        /// </summary>
        public static int EMGUN_BULLETCOST = 40;


        /// <summary>
        /// The damage that a bullet does in Mk level damage
        /// </summary>
        public static int EMGUN_BULLETDAMAGEMKI = 140,
            EMGUN_BULLETDAMAGEMKII = 160,
            EMGUN_BULLETDAMAGEMKIII = 180;

        /// <summary>
        /// Sets the different types of damage available to cause. Reduced from earlier where all types resulted in different statuseffects on the ship.
        /// Did not work out
        /// </summary>
        public enum DamageTypes
        {
            /// <summary>
            /// Against SHIP_MAXHULL 1000, if each hit takes its full EMGUN_BULLETDAMAGE value with
            /// no modifier, Mk I, II and III destroy a ship in 8, 7 and 6 hits (140, 160 and 180
            /// damage).
            /// </summary>
            EMBulletMk1,
            EMBulletMk2,
            EMBulletMk3,
            Collition
        };

        #endregion

        #region Ships

        ////////////////////
        // SHIP
        ////////////////////

        /// <summary>
        /// This sets the speed of which the ship turns when maneuvering
        /// </summary>
        public static float SHIP_ROTATESPEED = 0.1f;

        /// <summary>
        /// Sets the effectiveness of the engines when thrusting, converted to impulse in the ship object
        /// </summary>
        public static float SHIP_THRUSTFORCE = 350f;

        /// <summary>
        /// Multiplier for the thrustforce that the Engine powerup results in. change to 2f to double the thrustforce
        /// </summary>
        public static float SHIP_ENGINEUPGRADE_MULTIPLIER = 1.4f;

        /// <summary>
        /// Sets the fixed scale of the ships, not to be modified
        /// </summary>
        public static float SHIP_STANDARDSCALE = 0.7f;

        /// <summary>
        /// Used for collition in gravitycalculation, not to be modified
        /// </summary>
        public static float SHIP_COLLITIONRADII = 4f;


        /// <summary>
        /// Sets the force that a ship will be impacted by while a shockwave passthrough
        /// </summary>
        public static float SHIP_EXPLOSIVEFORCE = 60000f;

        /// <summary>
        /// Sets the maximum area effect of a shockwave
        /// </summary>
        public static float SHIP_EXPLOSIVERANGE = 140f;

        /// <summary>
        /// Sets the maximum ammount of energy that the battery/capacitor can hold, allowing bullet fire, and thrusting
        /// </summary>
        public static float SHIP_MAXENERGY = 1000f;

        /// <summary>
        /// Sets the rate of which the capacitor will refill with energy
        /// </summary>
        public static float SHIP_ENERGYFILLRATE = 220f;

        /// <summary>
        /// Multiplier for the rate that the ship refills. Used with the EnergyRate powerup, refilling the battery faster
        /// </summary>
        public static float SHIP_ENERGYFILLRATE_UPGRADED = 330f;

        /// <summary>
        /// Multiplier to the damage taken, with the Shielding powerup
        /// </summary>
        public static int SHIP_SHIELDING_DAMAGEMODIFIER = -80;

        /// <summary>
        /// If a ship is holding thruster pulled down, it will deplete this ammount of energy per ms
        /// </summary>
        public static int SHIP_THRUSTCOST = 1;

        /// <summary>
        /// The maximum ammount of damage that a ship can take
        /// </summary>
        public static int SHIP_MAXHULL = 1000;

        /// <summary>
        /// Once the ship is defeated, before respawning, you can enable performance by setting the shield off during the respawn
        /// </summary>
        public static int SHIP_DISABLEDTIME = 2500;

        /// <summary>
        /// Decides the length of the splash kit that the ship is encased in while respawning in a safe location
        /// </summary>
        public static int SHIP_SPAWNTIME = 3000;

        /// <summary>
        /// Not in use, as the gravity calculation is wrong
        /// </summary>
        public static int SHIP_MASS = 10;


        /// <summary>
        /// The number of ms before the shield will remove a lingering shockwave, sets if the ship can take dmg or not
        /// </summary>
        public static int SHIP_SHIELDVISIBLETIMER = 300;

        /// <summary>
        /// The colors that the players are singled out with, can do up to way more than 4, need to edit the singleplayer and multiplayer sessions and add an extra ship model
        /// </summary>
        public static Color[] PLAYERCOLOR = new Color[]
       {
           new Color(188,212,255), //Pilot 1 - White
           new Color(227,20,34), //2 - Red
           new Color(102,255,0), //3 - Green
           new Color(255,239,0) //4 - Yellow
       };

        /// <summary>
        /// The Player names 
        /// </summary>
        public static String[] NUMBERS_STRING = 
        {"1","2","3","4"};

        /// <summary>
        /// The positions on the screen for the huds, for the respective four players
        /// </summary>
        public static Vector2[] PLAYERHUDPOSITION = 
        {
            new Vector2(128, 270),
            new Vector2(128, 315),
            new Vector2(128, 360),
            new Vector2(128, 405),
        };

        #endregion
        
        #region Text

        /// <summary>
        /// Displays a custom description for a given powerup.
        /// </summary>
        /// <param name="Type">Powerup type</param>
        /// <returns>String</returns>
        public static string PowerUpDescription(PowerupTypes Type)
        {
            // Has one case for each of the 16 PowerupTypes members, matching POWERUP_NPOWERUPS. A
            // new member needs a case here or it gets the default text.
            switch (Type)
            {
                case PowerupTypes.Attractor:
                    return "Attractor module";
                case PowerupTypes.BouncyShot:
                    return "Bouncy ammo";
                case PowerupTypes.DamageI:
                    return "Weapon+";
                case PowerupTypes.DamageII:
                    return "Weapon++";
                case PowerupTypes.Energyrate:
                    return "Energy+";
                case PowerupTypes.Engine:
                    return "Engine+";
                case PowerupTypes.Firingrate:
                    return "Rapid fire";
                case PowerupTypes.Multishot:
                    return "Dual shot";
                case PowerupTypes.PhasedShip:
                    return "Phased ship";
                case PowerupTypes.PhasedShot:
                    return "Phased ammo";
                case PowerupTypes.Repeller:
                    return "Repell module";
                case PowerupTypes.Shielding:
                    return "Shield+";
                case PowerupTypes.ShockAbsorber:
                    return "Impact absorber";
                case PowerupTypes.Sideshot:
                    return "Diagonal shot";
                case PowerupTypes.Stabilizer:
                    return "Grav-stabilizer";
                case PowerupTypes.Turret:
                    return "Auto-turret";

                // The literal text "Null", not a null reference, comes back for any value outside
                // the named members, such as (PowerupTypes)16.
                default: return "Null";
            }
        }


        /// <summary>
        /// Sets the powerups avaliable in the game
        /// </summary>
        public enum PowerupTypes
        {
            /// <summary>
            /// Engine is 0 and Turret is 15: sixteen members in declaration order, matching
            /// POWERUP_NPOWERUPS. Reordering changes the number each name stands for. Applied to
            /// SHIP_THRUSTFORCE as its comment says, the 1.4 engine multiplier gives 350 × 1.4 =
            /// 490.
            /// </summary>
            Engine,
            Firingrate,
            Multishot,
            DamageI,
            DamageII,
            Stabilizer,
            Shielding,
            /// <summary>
            /// SHIP_ENERGYFILLRATE_UPGRADED 330 is a rate in its own right, 1.5 times the base 220.
            /// A full 1000 battery pays for 25 shots at EMGUN_BULLETCOST 40, or 1000 ms of thrust
            /// at SHIP_THRUSTCOST 1 per ms, before any refill.
            /// </summary>
            Energyrate,
            Sideshot,
            ShockAbsorber,
            PhasedShip,
            PhasedShot,
            BouncyShot,
            /// <summary>
            /// Attractor and Repeller share ATTRACTREPELFORCE (60000), so changing it retunes both.
            /// </summary>
            Attractor,
            Repeller,
            Turret
        }
    };
    #endregion
}
