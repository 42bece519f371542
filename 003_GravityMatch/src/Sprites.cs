/*
 * Holds the game's 2D textures as public fields, grouped as HUD pieces, controller button icons,
 * static images and effect sprites, each null until LoadContent runs. LoadContent fills every
 * field with one ContentManager.Load call on a path under the sprites folder. The HUD and effects
 * groups come from subfolders. The textures belong to the ContentManager, so unloading it disposes
 * them while these fields still refer to them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace GravityMatch
{
    public class Sprites
    {
        // HUD sprites
        public Texture2D energybar;
        public Texture2D healthbar;
        public Texture2D energybarFrame;
        /// <summary>
        /// This is declared with the HUD sprites but, like embullet, is loaded from the sprites
        /// folder root.
        /// </summary>
        public Texture2D testImage;
        public Texture2D embullet;
        public Texture2D playerMarker;
        public Texture2D powerupBackground;
        public Texture2D player_hud_background;
        public Texture2D gamerPicBackground;
        public Texture2D pauseScreen;
        public Texture2D scoreboard_post;

        // button sprites
        public Texture2D button_A;
        public Texture2D button_B;
        public Texture2D button_Start;
        public Texture2D button_Dpad;
        public Texture2D button_LThumb;
        public Texture2D button_RTrigger;
        public Texture2D button_LTrigger;
        public Texture2D button_RBumper;
        public Texture2D button_LBumper;

        // static images
        public Texture2D menuHeader;
        public Texture2D qrCode;
        public Texture2D logo;

        // effects
        public Texture2D shiptrail;
        public Texture2D gravwellEmission;
        /// <summary>
        /// Three textures share one declaration, and each is loaded from its own asset in the
        /// effects folder.
        /// </summary>
        public Texture2D debree1, debree2, debree_single;
        public Texture2D thruster;
        public Texture2D blob;
        public Texture2D halo;
        public Texture2D haloThick;
        public Texture2D spawn;
        /// <summary>
        /// This is declared with the effects but loaded among the static images from the sprites
        /// folder root.
        /// </summary>
        public Texture2D black;

        /// <summary>
        /// Loads sprite assets.
        /// </summary>
        /// <param name="cm"></param>
        public void LoadContent(ContentManager cm)
        {
            // Loads run in order, and a missing asset makes Load throw, so every field after the
            // failing line stays null.
            energybar = cm.Load<Texture2D>("sprites//HUD//energybar");
            healthbar = cm.Load<Texture2D>("sprites//HUD//healthbar");
            energybarFrame = cm.Load<Texture2D>("sprites//HUD//energybarFrame");
            // Several fields load assets with different names, such as this one,
            // gamerPicBackground and haloThick. Renaming a field or an asset means changing the
            // string by hand.
            powerupBackground = cm.Load<Texture2D>("sprites//HUD//powerupDescriptionBackground");
            playerMarker = cm.Load<Texture2D>("sprites//HUD//playerMarker");
            player_hud_background = cm.Load<Texture2D>("sprites//HUD//player_hud_background");
            scoreboard_post = cm.Load<Texture2D>("sprites//HUD//scoreboard_post");
            gamerPicBackground = cm.Load<Texture2D>("sprites//HUD//picbackground");
            pauseScreen = cm.Load<Texture2D>("sprites//HUD//pausescreen");

            // Button icons come from the HUD folder under names that differ from their fields, for
            // example d-pad for button_Dpad.
            button_A = cm.Load<Texture2D>("sprites//HUD//facebutton_a");
            button_B = cm.Load<Texture2D>("sprites//HUD//facebutton_b");
            button_Start = cm.Load<Texture2D>("sprites//HUD//facebutton_start");
            button_Dpad = cm.Load<Texture2D>("sprites//HUD//d-pad");
            button_LThumb = cm.Load<Texture2D>("sprites//HUD//left_thumbstick");
            button_RTrigger = cm.Load<Texture2D>("sprites//HUD//right_trigger");
            button_LTrigger = cm.Load<Texture2D>("sprites//HUD//left_trigger");
            button_RBumper = cm.Load<Texture2D>("sprites//HUD//right_bumper");
            button_LBumper = cm.Load<Texture2D>("sprites//HUD//left_bumper");
            
            menuHeader = cm.Load<Texture2D>("sprites//menuheader");
            qrCode = cm.Load<Texture2D>("sprites//blogQR");
            logo = cm.Load<Texture2D>("sprites//IxviNex");
            black = cm.Load<Texture2D>("sprites//black");
            
            testImage = cm.Load<Texture2D>("sprites//testimage");
            embullet = cm.Load<Texture2D>("sprites//embullet");

            // effects
            shiptrail = cm.Load<Texture2D>("sprites//effects//shiptrail");
            gravwellEmission = cm.Load<Texture2D>("sprites//effects//gravitywellemission");

            debree1 = cm.Load<Texture2D>("sprites//effects//debree1");
            debree2 = cm.Load<Texture2D>("sprites//effects//debree2");
            debree_single = cm.Load<Texture2D>("sprites//effects//debree_single");

            thruster = cm.Load<Texture2D>("sprites//effects//thruster");
            blob = cm.Load<Texture2D>("sprites//effects//blob");
            halo = cm.Load<Texture2D>("sprites//effects//halo");
            haloThick = cm.Load<Texture2D>("sprites//effects//thickhalo");
            spawn = cm.Load<Texture2D>("sprites//effects//spawn");
        }
    }
}
