/*
 * Runs the game as a small state machine over six screens: intro, menu, game, instructions,
 * credits and controls. Initialize builds the shared subsystems and stores them in static fields,
 * and the base call then runs LoadContent, which loads assets, registers the particle systems and
 * builds the menu. Each frame, Update brackets the current screen's logic between InputBegin and
 * InputEnd and then advances graphics, sound and text. Draw picks the matching Draw method, and
 * most screens start with DrawMenuBackground so a live world stays visible behind them. Screen
 * changes go through ChangeState, which swaps the music and rebuilds the world. StartGame reads
 * the menu's settings and passes them to GameWorld.NewWorld.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Valvilix.SelveTro.TelriDex;
using Valvilix.SelveTro.MelraNex;
using Valvilix.SelveTro.DordaZo;
using Valvilix.SelveTro.TalraVex;
using GravityMatch.Graphics;
using GravityMatch.MenuSystem;
using GravityMatch.TextObjects;

namespace GravityMatch
{
    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Static, so any code can reach these subsystems through Game1. They stay null until
        /// Initialize assigns them, except graphics and sound, which the constructor sets, and
        /// profiles, which is allocated here.
        /// </summary>
        public static ControllerManager input;
        public static KaufGraphics graphicsEngine;
        public static Models models;
        public static Fonts fonts;
        public static Sprites sprites;
        public static GraphicsDeviceManager graphics;
        public static Primitives primitives;
        public static SoundEngine sound;
        public static TextManager textManager;
        /// <summary>
        /// The constructor fills indexes 0 to 3 without checking, so Variables.MAX_PLAYERS must be
        /// at least 4.
        /// </summary>
        public static Gamer[] profiles = new Gamer[Variables.MAX_PLAYERS];

        /// <summary>
        /// Selects which Update and Draw method runs each frame. Apart from the first assignment in
        /// Initialize, it is changed only through ChangeState so that each transition's music and
        /// world setup also runs.
        /// </summary>
        GameState state;
        Menu menu;
        Bloom bloom;
        SpriteBatch spriteBatch;
        GameWorld gameWorld;
        Texture2D background;
        Performance fps;

        /// <summary>
        /// Milliseconds spent in the intro. Nothing resets it, so the intro schedule plays only
        /// once per run, and DrawIntro reads it for the logo fade and the prompt text.
        /// </summary>
        int introTimer = 0;
        /// <summary>
        /// Current instructions page, kept between 1 and 9 by UpdateInstructions. It is 0 until
        /// ChangeState(Instructions) sets it to 1.
        /// </summary>
        int instructionsPage = 0;

        /// <summary>
        /// Repeat delay for stick navigation, shared by the menu and the instructions screen. Each
        /// move sets it to 200 ms, and stick input is ignored until it has counted back down to
        /// zero or below.
        /// </summary>
        int menuScrollTimer = 0;
        /// <summary>
        /// Total milliseconds since start, refreshed at the top of Update. The Draw methods feed it
        /// to the sine functions that animate the background zoom, the in-game tint and the trial
        /// banner scroll.
        /// </summary>
        int gameRuntime = 0;


        public Game1()
        {
            // The back buffer size and windowed mode must be set before the device is created. All
            // screen coordinates in the Draw methods assume this 1280×720 layout.
            graphics = new GraphicsDeviceManager(this);
            graphics.IsFullScreen = false;
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            // These are the XACT global settings, wave bank and sound bank files that every
            // PlayEffect and Music_ call in this class plays from.
            sound = new SoundEngine("Content/Sounds/SoundProject.xgs", 
                "Content/Sounds/Wave Bank.xwb", "Content/Sounds/Sound Bank.xsb");
            graphics.PreferMultiSampling = true;
            // MonoGame asks for 32 samples, which no GL device here offers; 4 was XNA's usual count
            graphics.PreparingDeviceSettings += (sender, e) => e.GraphicsDeviceInformation.PresentationParameters.MultiSampleCount = 4;
            Content.RootDirectory = "Content";
            fps = new Performance();

           

            // Gives every slot a default Gamer, built from its index, so the slots are usable
            // before anyone signs in. The sign-in handlers then overwrite the tag and picture in
            // place.
            profiles[0] = new Gamer(0);
            profiles[1] = new Gamer(1);
            profiles[2] = new Gamer(2);
            profiles[3] = new Gamer(3);
            // The GamerServicesComponent keeps the Guide and sign-in services running. The two
            // handlers registered below mirror sign-ins and sign-outs into profiles, using the
            // controller index as the slot.
            Components.Add(new Microsoft.Xna.Framework.GamerServices.GamerServicesComponent(this));
            Microsoft.Xna.Framework.GamerServices.SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(Gamer_SignedIn);
            Microsoft.Xna.Framework.GamerServices.SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(Gamer_SignedOut);
        }

        /// <summary>
        /// Copies the gamertag and picture of a newly signed-in gamer into the slot for their
        /// controller index, and ignores indexes at or above MAX_PLAYERS. The picture stream is
        /// read into a texture, and then both the stream and the profile are disposed by the using
        /// blocks.
        /// </summary>
        void Gamer_SignedIn(object sender, SignedInEventArgs e)
        {
            int i = (int)e.Gamer.PlayerIndex;
            if (i < Variables.MAX_PLAYERS)
            {
                profiles[i].Gamertag = e.Gamer.Gamertag;
                using (GamerProfile profile = e.Gamer.GetProfile())
                using (System.IO.Stream picture = profile.GetGamerPicture())
                {
                    profiles[i].Gamerpic = Texture2D.FromStream(graphics.GraphicsDevice, picture);
                }
            }
        }

        /// <summary>
        /// Restores the default "Player N" label for the slot and drops its picture, leaving
        /// Gamerpic null. Only slots 0 to 3 have a label case, so any higher slot below MAX_PLAYERS
        /// keeps its old tag.
        /// </summary>
        void Gamer_SignedOut(object sender, SignedOutEventArgs e)
        {
            int i = (int)e.Gamer.PlayerIndex;
            if (i < Variables.MAX_PLAYERS)
            {
                switch (i)
                {
                    case 0:
                        profiles[i].Gamertag = "Player One";
                        break;
                    case 1:
                        profiles[i].Gamertag = "Player Two";
                        break;
                    case 2:
                        profiles[i].Gamertag = "Player Three";
                        break;
                    case 3:
                        profiles[i].Gamertag = "Player Four";
                        break;
                }
                profiles[i].Gamerpic = null;
            }
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // The device exists by now, so the device-bound subsystems can be built. The sprite
            // batch is created before Bloom because Bloom is given this batch.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            graphicsEngine = new KaufGraphics(graphics.GraphicsDevice);
            input = new ControllerManager();
            models = new Models();
            fonts = new Fonts();
            sprites = new Sprites();
            primitives = new Primitives(graphics.GraphicsDevice);
            gameWorld = new GameWorld();
            bloom = new Bloom(graphics.GraphicsDevice, spriteBatch, 10.0f);
            textManager = new TextManager();
            // The first state is assigned directly rather than through ChangeState, so no music
            // change or world setup happens here. The intro music is started, and then paused, in
            // LoadContent.
            state = GameState.Intro;
            // In XNA, base.Initialize calls LoadContent, so every subsystem created above exists
            // by the time content is loaded into it.
            base.Initialize();
        }

        /// <summary>
        /// Builds a two-level menu: a base menu whose first item is the "Play!" submenu. The string
        /// ids given to each item are the keys that StartGame and GrayOutMenu look up with GetItem
        /// and cast to a concrete type, so renaming an id or changing an item's type breaks those
        /// lookups. It reads fonts, so it must run after fonts.LoadContent.
        /// </summary>
        private void SetupMenu()
        {
           
            Menu play = new Menu("Play!", "playMenu", fonts.Ocra16Bold);
            play.SelectedHorizontalOffset = 20;
            play.Color = Color.WhiteSmoke;
            play.SelectedColor = Color.Orange;

            // Where this option sits in the list is turned into Variables.GameTypes by adding 1,
            // so the strings must stay in enum order. For example, choosing Survival gives index
            // 2, which becomes GameTypes value 3.
            play.AddItem(new MenuTextOptions("Game mode", "gamemodeOption", new string[] { "Deathmatch", "Last-man-standing", "Survival" }));
            // StartGame passes this single value to NewWorld as both the width and the height of
            // the map.
            play.AddItem(new MenuTicker("Map size", "sizeTicker", 300, 800, 100));
            play.AddItem(new MenuTicker("Gravity wells", "gravityWellsTicker", 0, 10, 1));
            play.AddItem(new MenuTicker("Asteroid frequency", "stroidsTicker", 0, 10, 1));
            play.AddItem(new MenuSeparator());
            play.AddItem(new MenuTicker("Score limit", "scoreTicker", 5, 100, 5));
            play.AddItem(new MenuTicker("Lives", "livesTicker", 5, 100, 5));
            play.AddItem(new MenuSeparator());
            // Only these two toggles start switched on; every other toggle keeps MenuToggle's
            // default state.
            MenuToggle toggle = new MenuToggle("Powerups", "powerupsToggle", "Yes", "No");
            toggle.On = true;
            play.AddItem(toggle);
            toggle = new MenuToggle("Slow motion kills", "slowmoToggle", "Yes", "No");
            toggle.On = true;
            play.AddItem(toggle);
            play.AddItem(new MenuToggle("Asteroid belt", "stroidBeltToggle", "Yes", "No"));
            play.AddItem(new MenuToggle("Large asteroids", "megaStroidsToggle", "Yes", "No"));
            play.AddItem(new MenuToggle("Gravity well on death", "gravDeathToggle", "Yes", "No"));
            play.AddItem(new MenuSeparator());
            play.AddItem(new MenuButton("Start!", "start"));

            // In trial mode, GrayOutMenu disables "Game mode", the submenu's first item, so the
            // selection is moved down once before the menu is first shown.
            if (Guide.IsTrialMode)
            {
                play.Down();
            }

            // Each MenuButton's id here is the string that DoMenuAction matches when A is pressed.
            // The leading newline adds a gap above the quit entry.
            menu = new Menu("Base", "baseMenu", fonts.Ocra22Bold);
            menu.Color = Color.WhiteSmoke;
            menu.SelectedColor = Color.Orange;
            menu.SelectedHorizontalOffset = 20;
            menu.AddItem(play);
            menu.AddItem(new MenuButton("Controls", "controls"));
            menu.AddItem(new MenuButton("Instructions", "instructions"));
            menu.AddItem(new MenuButton("Credits", "credits"));
            menu.AddItem(new MenuButton("\nQuit to library", "quit"));
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
           
            // Models, fonts and sprites must be loaded before SetUpParticleSystems and SetupMenu
            // run, because both read their textures and fonts.
            background = Content.Load<Texture2D>("backgrounds//stars");
            models.LoadContent(Content);
            fonts.LoadContent(Content);
            sprites.LoadContent(Content);
            // The particles shader is handed to the graphics engine that draws all the systems
            // registered in SetUpParticleSystems.
            graphicsEngine.LoadShaders(Content.Load<Effect>("Shaders//particles"));
            spriteBatch = new SpriteBatch(GraphicsDevice);
            bloom.LoadContent(Content, "Shaders//bloom");
            SetUpParticleSystems();
            SetupMenu();
           
            // The intro theme is queued and paused at once. UpdateIntro resumes it when the timer
            // passes 4800 ms, near the end of the logo fade, and stops it at 30800 ms.
            sound.Music_PlayList("intro_theme");
            sound.Music_Pause();
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            
            // Stored as whole milliseconds, and read later by the Draw methods for their
            // time-based animation.
            gameRuntime = (int)gameTime.TotalGameTime.TotalMilliseconds;
            // InputBegin and InputEnd bracket all of this frame's state logic, and InputBegin
            // receives the elapsed milliseconds.
            input.InputBegin(gameTime.ElapsedGameTime.Milliseconds);

            switch (state)
            {
                case GameState.Intro:
                    UpdateIntro(gameTime);
                    break;
                case GameState.Menu:
                    UpdateMenu(gameTime);
                    break;
                case GameState.Game:
                    UpdateGame(gameTime);
                    break;
                case GameState.Instructions:
                    UpdateInstructions(gameTime);
                    break;
                case GameState.Credits:
                    UpdateCredits(gameTime);
                    break;
                // The controls screen reuses the credits logic: B returns to the menu, and the
                // background world keeps running.
                case GameState.Controls:
                    UpdateCredits(gameTime);
                    break;
            }


            input.InputEnd();
            // These subsystems advance in every state, so particles, sounds and queued text keep
            // moving during the intro and the menus.
            graphicsEngine.Update(gameTime.ElapsedGameTime.Milliseconds);
            sound.Update();
            textManager.Update(gameTime.ElapsedGameTime.Milliseconds);
            base.Update(gameTime);
        }

        /// <summary>
        /// Pages through the instructions and returns to the menu on B. Because &amp;&amp; binds
        /// tighter than ||, a D-pad press turns the page at once, while the stick turns it only
        /// after the cooldown runs out. A move at page 1 or 9 restarts the cooldown but does not
        /// change the page.
        /// </summary>
        private void UpdateInstructions(GameTime time)
        {
            if (menuScrollTimer > 0)
            {
                menuScrollTimer -= time.ElapsedGameTime.Milliseconds;
            }
            if (input.ButtonPressed(Buttons.B))
            {
                sound.PlayEffect("menuback");
                ChangeState(GameState.Menu);
            }
            if (input.ButtonPressed(Buttons.DPadLeft) || input.LeftStickDirection(ControllerManager.StickDirection.Left, 0.3f) && menuScrollTimer <= 0)
            {
                menuScrollTimer = 200;
                if (instructionsPage > 1)
                {
                    instructionsPage--;
                    sound.PlayEffect("menuselect");
                }
            }
            if (input.ButtonPressed(Buttons.DPadRight) || input.LeftStickDirection(ControllerManager.StickDirection.Right, 0.3f) && menuScrollTimer <= 0)
            {
                menuScrollTimer = 200;
                if (instructionsPage < 9)
                {
                    instructionsPage++;
                    sound.PlayEffect("menuselect");
                }
            }
            // The world behind the instructions panel keeps simulating, just as it does on the
            // menu.
            gameWorld.Update(time.ElapsedGameTime.Milliseconds);
        }

        private void UpdateCredits(GameTime time)
        {
            
            if (input.ButtonPressed(Buttons.B))
            {
                sound.PlayEffect("menuback");
                ChangeState(GameState.Menu);
            }
            gameWorld.Update(time.ElapsedGameTime.Milliseconds);
        }

        /// <summary>
        /// Plays a scripted intro. Comparing the previous and the new timer makes each event fire
        /// exactly once, on the frame that crosses its mark, even if a frame skips past it. For
        /// example, a step from 5490 to 5506 crosses 5500 once and queues the first pair of lines.
        /// </summary>
        private void UpdateIntro(GameTime time)
        {
            int introTimerPrevious = introTimer;
            introTimer += time.ElapsedGameTime.Milliseconds;

            // A first press during the logo jumps the timer to 4800. Because the previous value is
            // still below 4800, the music-resume check further down fires in the same frame. Any
            // press after 4800 leaves the intro.
            if (input.ButtonPressed(Buttons.A) || input.ButtonPressed(Buttons.B) || input.ButtonPressed(Buttons.Start) 
                || input.ButtonPressed(Buttons.Back) || input.ButtonPressed(Buttons.X) || input.ButtonPressed(Buttons.Y))
            {
                if (introTimer < 4800)
                {
                    introTimer = 4800;
                }
                else
                {
                    // ChangeState from Intro starts the menu music and builds the showcase world.
                    // The return stops the rest of the intro schedule from queuing text on this
                    // frame.
                    ChangeState(GameState.Menu);
                    sound.PlayEffect("ambient");
                    return;
                }
            }

            if (introTimerPrevious < 4800 && introTimer >= 4800)
            {
                sound.Music_Resume();
            }


            // Each block from here on hands IntroText entries to the TextManager once, and the
            // manager's Update and Draw then handle them. Positions assume the 1280×720 back
            // buffer.
            if(introTimerPrevious < 5500 && introTimer >= 5500)
            {
                textManager.AddText(new IntroText("2107", new Vector2(200, 270), fonts.Ocra22Bold, Color.White, 7000, 110));
                textManager.AddText(new IntroText("Humanity trivialized space travel", new Vector2(270, 300), fonts.Ocra16Bold, Color.White, 7000 + 200, 70));
            }
            if (introTimerPrevious < 8500 && introTimer >= 8500)
            {
                textManager.AddText(new IntroText("2127", new Vector2(250, 330), fonts.Ocra22Bold, Color.White, 7000, 70));
                textManager.AddText(new IntroText("Anyone could afford a space ship", new Vector2(320, 360), fonts.Ocra16Bold, Color.White, 7000 + 200, 50));
            }
            if (introTimerPrevious < 10500 && introTimer >= 10500)
            {
                textManager.AddText(new IntroText("2129", new Vector2(300, 390), fonts.Ocra22Bold, Color.White, 7000, 120));
                textManager.AddText(new IntroText("The most gruesome competition was conceived", new Vector2(370, 420), fonts.Ocra16Bold, Color.White, 7000 + 200, 80));
            }
            if (introTimerPrevious < 14500 && introTimer >= 14500)
            {
                textManager.AddText(new IntroText("In deep space", new Vector2(200, 300), fonts.Ocra22Bold, Color.White, 7000, 110));
            }
            if (introTimerPrevious < 16000 && introTimer >= 16000)
            {
                textManager.AddText(new IntroText("Honor...", new Vector2(270, 330), fonts.Ocra16Bold, Color.White, 5000, -30));
            }
            if (introTimerPrevious < 17500 && introTimer >= 17500)
            {
                textManager.AddText(new IntroText("Fame...", new Vector2(270, 360), fonts.Ocra16Bold, Color.White, 5000, -30));
            }
            if (introTimerPrevious < 20000 && introTimer >= 20000)
            {
                textManager.AddText(new IntroText("Death!", new Vector2(270, 390), fonts.Ocra22Bold, Color.White, 5000, -30));
            }
            if (introTimerPrevious < 25500 && introTimer >= 25500)
            {
                textManager.AddText(new IntroText("GravArena", new Vector2(170, 200), fonts.Ocra128, Color.White, 5000, 0));
            }
            // Stopping the music does not end the intro: the state stays Intro until a button is
            // pressed, and DrawIntro switches its prompt once INTRO_LENGTH is reached.
            if(introTimerPrevious < 30800 && introTimer >= 30800)
            {
                sound.Music_Stop();
            }
        }

        /// <summary>
        /// Handles at most one navigation action per frame, because of the else-if chain. The order
        /// of priority is up, down, left, right, A, then B. As on the instructions screen, the
        /// D-pad bypasses the 200 ms stick cooldown.
        /// </summary>
        private void UpdateMenu(GameTime time)
        {
            if (menuScrollTimer > 0)
            {
                menuScrollTimer -= time.ElapsedGameTime.Milliseconds;
            }
            if ((input.LeftStickDirection(ControllerManager.StickDirection.Up, 0.3f) && menuScrollTimer <= 0) ||
                input.ButtonPressed(Buttons.DPadUp))
            {
                menuScrollTimer = 200;
                sound.PlayEffect("menuselect");
                menu.Up();
            }
            else if ((input.LeftStickDirection(ControllerManager.StickDirection.Down, 0.3f) && menuScrollTimer <= 0)
                 || input.ButtonPressed(Buttons.DPadDown))
            {
                menuScrollTimer = 200;
                sound.PlayEffect("menuselect");
                menu.Down();
            }
            else if ((input.LeftStickDirection(ControllerManager.StickDirection.Left, 0.3f) && menuScrollTimer <= 0)
                 || input.ButtonPressed(Buttons.DPadLeft))
            {
                menuScrollTimer = 200;
                sound.PlayEffect("menuselect");
                menu.Left();
            }
            else if ((input.LeftStickDirection(ControllerManager.StickDirection.Right, 0.3f) && menuScrollTimer <= 0)
                 || input.ButtonPressed(Buttons.DPadRight))
            {
                menuScrollTimer = 200;
                sound.PlayEffect("menuselect");
                menu.Right();
            }
            else if (input.ButtonPressed(Buttons.A))
            {
                sound.PlayEffect("menuaction");
                // menu.Action returns the id of the chosen item, and DoMenuAction turns that id
                // into a state change or exits the game.
                DoMenuAction(menu.Action());
            }
            else if (input.ButtonPressed(Buttons.B))
            {
                sound.PlayEffect("menuback");
                menu.Back();
            }


            // Runs every frame, so changing the game mode or the asteroid belt toggle enables or
            // disables the related options immediately.
            GrayOutMenu();
            gameWorld.Update(time.ElapsedGameTime.Milliseconds);
        }

        private void UpdateGame(GameTime time)
        {

            gameWorld.Update(time.ElapsedGameTime.Milliseconds);
            // GameWorld.Dispose is a flag the world raises when a match is over. Going back
            // through ChangeState replaces the finished world with the showcase world and switches
            // to the menu music.
            if (gameWorld.Dispose)
            {
                ChangeState(GameState.Menu);
            }
        }

        /// <summary>
        /// Matches the ids given to the MenuButtons in SetupMenu. Any other string does nothing,
        /// and a null action would throw at Equals.
        /// </summary>
        private void DoMenuAction(string action)
        {
            if (action.Equals("quit"))
            {
                Exit();
            }
            else if (action.Equals("start"))
            {
                StartGame();
            }
            else if (action.Equals("credits"))
            {
                ShowCredits();
            }
            else if (action.Equals("instructions"))
            {
                ShowInstructions();
            }
            else if (action.Equals("controls"))
            {
                ShowControls();
            }

        }

        private void ShowControls()
        {
            ChangeState(GameState.Controls);
        }
        private void ShowInstructions()
        {
            ChangeState(GameState.Instructions);
        }

        private void ShowCredits()
        {
            ChangeState(GameState.Credits);
        }

        /// <summary>
        /// ChangeState runs first, clearing particles, replacing the TextManager and starting the
        /// battle music, and then the Play submenu's settings are read and passed to NewWorld. Each
        /// cast must match the item type registered under that id in SetupMenu, and the ticker
        /// values are cut to int.
        /// </summary>
        private void StartGame()
        {
            ChangeState(GameState.Game);
            Menu play = (Menu)menu.GetItem("playMenu");
            int mapSize = (int)((MenuValueItem)play.GetItem("sizeTicker")).Value;
            int gravityWells = (int)((MenuValueItem)play.GetItem("gravityWellsTicker")).Value;
            int stroids = (int)((MenuValueItem)play.GetItem("stroidsTicker")).Value;
            int lives = (int)((MenuValueItem)play.GetItem("livesTicker")).Value;
            int score = (int)((MenuValueItem)play.GetItem("scoreTicker")).Value;
            bool gravDeath = ((MenuToggle)play.GetItem("gravDeathToggle")).On;
            bool megaStroids = ((MenuToggle)play.GetItem("megaStroidsToggle")).On;
            bool powerups = ((MenuToggle)play.GetItem("powerupsToggle")).On;
            bool slowmo = ((MenuToggle)play.GetItem("slowmoToggle")).On;
            bool stroidBelt = ((MenuToggle)play.GetItem("stroidBeltToggle")).On;
            int mode = (int)((MenuValueItem)play.GetItem("gamemodeOption")).Value;
            // The option index plus 1 gives the enum value, so "Deathmatch" at index 0 maps to
            // GameTypes value 1.
            Variables.GameTypes gameMode = (Variables.GameTypes)mode + 1;
            gameWorld.NewWorld(mapSize, mapSize, gravityWells, stroids, powerups, gravDeath, slowmo, stroidBelt, megaStroids, lives, score,gameMode);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
           
            // Every screen except the intro and the game begins by calling DrawMenuBackground, so
            // the bloomed live world shows behind those screens.
            switch (state)
            {
                case GameState.Intro:
                    DrawIntro();
                    break;
                case GameState.Menu:
                    DrawMenu();
                    break;
                case GameState.Game:
                    DrawGame();
                    break;
                case GameState.Credits:
                    DrawCredits();
                    break;
                case GameState.Instructions:
                    DrawInstructions();
                    break;
                case GameState.Controls:
                    DrawControls();
                    break;
            }

            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws the current page's hard-coded title and text, then the "&lt;n/9&gt;" footer. A
        /// page outside 1 to 9, such as the initial 0, draws only the footer.
        /// </summary>
        private void DrawInstructions()
        {
            DrawMenuBackground();
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            switch (instructionsPage)
            {
                case 1:
                    spriteBatch.DrawString(fonts.Ocra22Bold, "Introduction", new Vector2(280, 220), Color.Orange);
                    spriteBatch.DrawString(fonts.Ocra16Bold, "In the distant future, a savage\nform of competition is taking\nplace.\n\nYou are in it!\n\nThe concept is up to four\ncompetitors fighting for their\nlives in an epic battle for\nglory and fame.\n\nDeep in space, amidst gravity\nwells and asteroids, these\nbattles take place in the\nlegendary GravArena!", new Vector2(280, 255), Color.WhiteSmoke);
                    break;
                case 2:
                    spriteBatch.DrawString(fonts.Ocra22Bold, "Game types [ 1 ]", new Vector2(280, 220), Color.Orange);
                    spriteBatch.DrawString(fonts.Ocra16Bold, "There are three game types to\ncompete in. First and foremost\nis the adrenaline filled\nDeathmatch.\n\n[ Deathmatch ]\nBattle your enemies in a\nviolent race to the target\nscore.\n\nPoints are awarded for kills\nbut are also deducted for\nunworthy performance: suicides!", new Vector2(280, 255), Color.WhiteSmoke);
                    break;
                case 3:
                    spriteBatch.DrawString(fonts.Ocra22Bold, "Game types [ 2 ]", new Vector2(280, 220), Color.Orange);
                    spriteBatch.DrawString(fonts.Ocra16Bold, "For those with more of a sense\nof tactics there is an\nalternative, namely Last Man\nStanding\n\n[ Last Man Standing ]\nUse all of your skills to defeat\nyour enemies, making sure you\nare the only one left alive.\n\nWhen only one player has lives\nleft, he is declared victorious!", new Vector2(280, 255), Color.WhiteSmoke);
                    break;
                case 4:
                    spriteBatch.DrawString(fonts.Ocra22Bold, "Game types [ 3 ]", new Vector2(280, 220), Color.Orange);
                    spriteBatch.DrawString(fonts.Ocra16Bold, "Some people don't want to battle\ntheir fellow man per se. For\nthem, a game of Survival is\npreferred.\n\n[ Survival ]\nThe simplest of the game-types.\nHuge asteroids and spawning\ngravity wells make this type\nharder with time. Evasion is the\nkey to victory.\n\nThe last man alive is victorious!", new Vector2(280, 255), Color.WhiteSmoke);
                    break;
                case 5:
                    spriteBatch.DrawString(fonts.Ocra22Bold, "Gameplay", new Vector2(280, 220), Color.Orange);
                    spriteBatch.DrawString(fonts.Ocra16Bold, "* A maximum of four players are\nallowed however players can join\nat any time!\n\n* Player 1-4 have respective\ncolours:\n\n* Asteroids may fly past, make\nsure to avoid them!\n\n* Gravity wells affect everything\nin the arena, avoid!\n\n* Firing takes energy from your\nshield!", new Vector2(280, 255), Color.WhiteSmoke);
                    // These four letters are placed along the line ending "colours:" and are
                    // tinted with each player's colour in turn.
                    spriteBatch.DrawString(fonts.Ocra16Bold, "B", new Vector2(400,370), Variables.PLAYERCOLOR[0]);
                    spriteBatch.DrawString(fonts.Ocra16Bold, "R", new Vector2(420, 370), Variables.PLAYERCOLOR[1]);
                    spriteBatch.DrawString(fonts.Ocra16Bold, "G", new Vector2(440, 370), Variables.PLAYERCOLOR[2]);
                    spriteBatch.DrawString(fonts.Ocra16Bold, "Y", new Vector2(460, 370), Variables.PLAYERCOLOR[3]);
                    break;
                case 6:
                    spriteBatch.DrawString(fonts.Ocra22Bold, "Power-ups [A-B]", new Vector2(280, 220), Color.Orange);
                    spriteBatch.DrawString(fonts.Ocra16Bold, "Power-ups basically gives you\nspecial abilities making it\neasier to win.\n\nThey only last 30 seconds though\nso take advantage of them ASAP!\n\nAttractor module: Creates a\ngravity field around you\n\nAuto-turret: Fires at nearest\nenemy\n\nBouncy ammo: Fired bullets bounce\n\n", new Vector2(280, 255), Color.WhiteSmoke);
                    break;
                case 7:
                    spriteBatch.DrawString(fonts.Ocra22Bold, "Power-ups [D-E]", new Vector2(280, 220), Color.Orange);
                    spriteBatch.DrawString(fonts.Ocra16Bold, "Diagonal shot: Adds a diagonal\nbullet per gun\n\nDual shot: Fire both guns at the\nsame time\n\nEnergy+: Speeds up your\nrecovery of energy\n\nEngine+: Improves your\nthrusters", new Vector2(280, 255), Color.WhiteSmoke);
                    break;
                case 8:
                    spriteBatch.DrawString(fonts.Ocra22Bold, "Power-ups [I-P]", new Vector2(280, 220), Color.Orange);
                    spriteBatch.DrawString(fonts.Ocra16Bold, "Grav-stabilizer: Negates gravity\nforces\n\nImpact absorber: Absorbs all\ncollision damage except for\ngravity wells\n\nPhased ammo: Makes your bullets\nfly through asteroids\n\nPhased ship: Makes you fly\nthrough asteroids", new Vector2(280, 255), Color.WhiteSmoke);
                    break;
                case 9:
                    spriteBatch.DrawString(fonts.Ocra22Bold, "Power-ups [R-W]", new Vector2(280, 220), Color.Orange);
                    spriteBatch.DrawString(fonts.Ocra16Bold, "Rapid fire: You fire faster\nthan normal\n\nRepell module: Creates an\nanti-gravity field around you\n\nShield+: Makes your shield\nstronger\n\nWeapon+: A better gun than\nyour standard weapon\n\nWeapon++: An even better\ngun than your standard weapon\n\n", new Vector2(280, 255), Color.WhiteSmoke);
                    break;
            }
            
            spriteBatch.DrawString(fonts.Ocra22Bold, "<" + instructionsPage + "/9>", new Vector2(280, 610), Color.WhiteSmoke);
            spriteBatch.End();
        }

        /// <summary>
        /// Draws the credits over the menu background: a header, one DrawCredit call per role, and
        /// a 64×64 QR sprite.
        /// </summary>
        private void DrawCredits()
        {
            DrawMenuBackground();
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            spriteBatch.DrawString(fonts.Kootenay20Bold, "Lantern Forge 2011", new Vector2(350, 210), Color.Orange);
            DrawCredit("Game Design & Programming", "Alex Brenner", new Vector2(280, 260));
            DrawCredit("Graphics", "Alex Brenner", new Vector2(280, 320));
            DrawCredit("Buttons, XNA Button Pack 3", "Chris Dalton - buttonpack.example", new Vector2(280, 380));
            DrawCredit("Sound", "Alex Brenner", new Vector2(280, 440));
            DrawCredit("Music", "Nora Lindqvist", new Vector2(280, 500));
            spriteBatch.Draw(sprites.qrCode, new Rectangle(650, 500, 64, 64), Color.White);
            spriteBatch.End();
        }

        /// <summary>
        /// The title is drawn in the 20-point font, and the second line sits 20 px right and 30 px
        /// lower. For example, a title at (280, 260) puts its second line at (300, 290).
        /// </summary>
        private void DrawCredit(string title, string underTitle, Vector2 titlePos)
        {
            spriteBatch.DrawString(fonts.Kootenay20Bold, title, titlePos, Color.Orange);
            spriteBatch.DrawString(fonts.Kootenay16Bold, underTitle, new Vector2(titlePos.X + 20, titlePos.Y + 30), Color.WhiteSmoke);
        }

        private void DrawControls()
        {
            DrawMenuBackground();
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            spriteBatch.DrawString(fonts.Ocra22Bold, "Controls", new Vector2(280, 220), Color.Orange);
            spriteBatch.DrawString(fonts.Ocra16Bold, "Standard scheme", new Vector2(280, 255), Color.Gold);
            spriteBatch.Draw(sprites.button_LThumb, new Rectangle(325, 280, 40, 40), Color.WhiteSmoke);
            spriteBatch.DrawString(fonts.Ocra16Bold, "Turn", new Vector2(370, 289), Color.WhiteSmoke);
            spriteBatch.Draw(sprites.button_LTrigger, new Rectangle(280, 325, 40, 40), Color.WhiteSmoke);
            spriteBatch.Draw(sprites.button_RTrigger, new Rectangle(325, 325, 40, 40), Color.WhiteSmoke);
            spriteBatch.DrawString(fonts.Ocra16Bold, "Thruster", new Vector2(370, 334), Color.WhiteSmoke);
            // Shifts the whole "General" column up or down at once; at 0 it lines up with the
            // "Standard scheme" rows.
            int OFFSET = 0;
            spriteBatch.DrawString(fonts.Ocra16Bold, "General", new Vector2(615, 255 + OFFSET), Color.Gold);
            spriteBatch.Draw(sprites.button_A, new Rectangle(670, 280 + OFFSET, 40, 40), Color.LightGreen);
            spriteBatch.DrawString(fonts.Ocra16Bold, "Shoot", new Vector2(595, 289 + OFFSET), Color.WhiteSmoke);
            spriteBatch.Draw(sprites.button_LBumper, new Rectangle(670, 325 + OFFSET, 40, 40), Color.WhiteSmoke);
            spriteBatch.Draw(sprites.button_RBumper, new Rectangle(670, 360 + OFFSET, 40, 40), Color.WhiteSmoke);
            spriteBatch.DrawString(fonts.Ocra16Bold, "Switch\nscheme", new Vector2(575, 340 + OFFSET), Color.WhiteSmoke);
            spriteBatch.DrawString(fonts.Ocra16Bold, "Light scheme", new Vector2(280, 385), Color.Gold);
            spriteBatch.Draw(sprites.button_LThumb, new Rectangle(325, 410, 40, 40), Color.WhiteSmoke);
            spriteBatch.DrawString(fonts.Ocra16Bold, "Turn to", new Vector2(370, 419), Color.WhiteSmoke);
            spriteBatch.Draw(sprites.button_LTrigger, new Rectangle(280, 455, 40, 40), Color.WhiteSmoke);
            spriteBatch.Draw(sprites.button_RTrigger, new Rectangle(325, 455, 40, 40), Color.WhiteSmoke);
            spriteBatch.DrawString(fonts.Ocra16Bold, "Thruster", new Vector2(370, 464), Color.WhiteSmoke);
            spriteBatch.DrawString(fonts.Ocra16Bold, "Simple scheme", new Vector2(280, 515), Color.Gold);
            spriteBatch.Draw(sprites.button_LThumb, new Rectangle(325, 540, 40, 40), Color.WhiteSmoke);
            spriteBatch.DrawString(fonts.Ocra16Bold, "Turn to + Thruster", new Vector2(374, 549), Color.WhiteSmoke);

            spriteBatch.End();
        }

        /// <summary>
        /// Fades the logo in over the first second, holds it at full until 4000 ms, and fades it
        /// out by 5000 ms. For example, at 500 ms and at 4500 ms the alpha is 0.5, and after a skip
        /// to 4800 it is 0.2. After 5000 ms it shows a pulsing prompt instead, along with the
        /// queued intro text.
        /// </summary>
        private void DrawIntro()
        {
            GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            spriteBatch.Draw(background, Vector2.Zero, new Color(25, 25, 25));
            

            if (introTimer < 5000)
            {
                Color c = Color.White;
                if (introTimer < 1000)
                {
                    c = new Color(1f, 1f, 1f, (float)introTimer / 1000);
                }
                else if (introTimer > 4000 && introTimer < 5000)
                {
                    c = new Color(1f, 1f, 1f, 1f - ((float)(introTimer - 4000) / 1000));
                }

                spriteBatch.Draw(sprites.logo, Vector2.Zero, c);
            }
            else
            {
                string skipText = "Press any button to skip!";
                if (introTimer >= Variables.INTRO_LENGTH)
                {
                    skipText = "Press any button to continue!";
                }
                // The text is centred on (640, 610) by subtracting half its measured size. Its
                // alpha is |sin(t/1000)|, so it pulses about every 3.14 seconds.
                spriteBatch.DrawString(fonts.Kootenay18Bold, skipText,
                    new Vector2(640, 610) - fonts.Kootenay18Bold.MeasureString(skipText) * 0.5f,
                    new Color(0.5f, 0.5f, 0.5f, (float)Math.Abs(Math.Sin(introTimer * 0.001f))));

            }
            textManager.Draw(spriteBatch);
            
            spriteBatch.End();
        }

        private void DrawMenu()
        {
            DrawMenuBackground();

            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

            menu.Draw(spriteBatch, new Vector2(280, 220));
            spriteBatch.End();
        }

        /// <summary>
        /// Draws the background, the world and the particles inside bloom.Begin and DrawFinal, so
        /// only those layers are bloomed. The dark panels, controller hints and header are drawn
        /// afterwards without bloom.
        /// </summary>
        private void DrawMenuBackground()
        {
            bloom.Begin();
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            // The scale stays between 1.00 and 1.02 and slowly changes over a period of about 6.3
            // seconds, so the starfield gently zooms but always covers at least its own size.
            spriteBatch.Draw(background, Vector2.Zero, null, Color.DarkGray, 0, Vector2.Zero, 1.01f + 0.01f * (float)Math.Sin(gameRuntime * 0.001f), SpriteEffects.None, 0f);
            spriteBatch.End();

            gameWorld.Draw();
            graphicsEngine.Draw();
            bloom.DrawFinal();

            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            // The healthbar sprite is reused here as a 65 % black panel. This one spans the 250 to
            // 750 column that the menu and the info pages draw into.
            spriteBatch.Draw(sprites.healthbar, new Rectangle(250, 0, 500, 720), new Color(0f, 0f, 0f, 0.65f));

            spriteBatch.Draw(sprites.healthbar, new Rectangle(780, 200, 500, 168), new Color(0f, 0f, 0f, 0.65f));

            spriteBatch.Draw(sprites.healthbar, new Rectangle(780, 500, 500, 72), new Color(0f, 0f, 0f, 0.65f));
            spriteBatch.Draw(sprites.menuHeader, new Vector2(270, 70), Color.White);


            spriteBatch.Draw(sprites.button_LThumb, new Rectangle(805, 215, 40, 40), Color.WhiteSmoke);
            spriteBatch.Draw(sprites.button_Dpad, new Rectangle(850, 215, 40, 40), Color.WhiteSmoke);
            spriteBatch.Draw(sprites.button_A, new Rectangle(805, 265, 40, 40), Color.LightGreen);
            spriteBatch.Draw(sprites.button_B, new Rectangle(805, 315, 40, 40), Color.PaleVioletRed);
            spriteBatch.DrawString(fonts.Kootenay20Bold, "Navigate", new Vector2(895, 218), Color.WhiteSmoke);
            spriteBatch.DrawString(fonts.Kootenay20Bold, "Select", new Vector2(850, 268), Color.WhiteSmoke);
            spriteBatch.DrawString(fonts.Kootenay20Bold, "Back", new Vector2(850, 318), Color.WhiteSmoke);
            spriteBatch.DrawString(fonts.Kootenay20Bold, "Lantern Forge", new Vector2(800, 520), Color.WhiteSmoke);
            spriteBatch.End();

            if (Guide.IsTrialMode)
            {

                // Scissor testing has to be enabled in the rasterizer state for ScissorRectangle
                // to clip. With Immediate sort mode, each draw uses the rectangle that is set at
                // the moment it is issued.
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, null, null, new RasterizerState { ScissorTestEnable = true, CullMode = CullMode.None });
                string text = "Full version includes: 3 game modes, 16 power-ups, 'Large asteroids', 'Gravity well on death' and 'Asteroid belt' game settings...";
                graphics.GraphicsDevice.ScissorRectangle = new Rectangle(250, 0, 500, 720);
                // The text moves left at 0.1 px per millisecond. It wraps after moving its own
                // width plus 500 px, which is exactly when its right end reaches x = 250, the left
                // edge of the clip area, so it restarts at 750 only once it has fully scrolled
                // out.
                spriteBatch.DrawString(fonts.Kootenay20Bold, text,
                    new Vector2(750 - gameRuntime * 0.1f % (fonts.Kootenay20Bold.MeasureString(text).X + 500), 180),
                    Color.WhiteSmoke);

                graphics.GraphicsDevice.ScissorRectangle = new Rectangle(400, 400, 200, 200);

                
                spriteBatch.End();
            }
        }

        /// <summary>
        /// Draws the same bloomed background, world and particles as the menu, then draws the HUD
        /// and text after DrawFinal so they stay sharp.
        /// </summary>
        private void DrawGame()
        {
            bloom.Begin();
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            // All three colour channels share the same value, 0.7 − 0.1·sin(...), so the starfield
            // flickers in grey between 0.6 and 0.8 brightness while using the same zoom as the
            // menu.
            spriteBatch.Draw(background, Vector2.Zero, null, new Color(0.7f - 0.1f * (float)Math.Sin(gameRuntime * 0.0131722f), 0.7f - 0.1f * (float)Math.Sin(gameRuntime * 0.0131722f), 0.7f - 0.1f * (float)Math.Sin(gameRuntime * 0.0131722f)), 0, Vector2.Zero, 1.01f + 0.01f * (float)Math.Sin(gameRuntime * 0.001f), SpriteEffects.None, 0f);


           
            spriteBatch.End();

            gameWorld.Draw();
            graphicsEngine.Draw();
            bloom.DrawFinal();
      
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            gameWorld.DrawHud(spriteBatch);
            textManager.Draw(spriteBatch);
            spriteBatch.End();
        }

        /// <summary>
        /// The parameter shadows the field, so the current screen is read through this.state. Music
        /// and world changes happen only on certain transitions.
        /// </summary>
        private void ChangeState(GameState state)
        {
            switch (state)
            {
                case GameState.Menu:
                    // Only leaving a match or the intro builds a new showcase world and restarts
                    // the menu music. Returning from credits, controls or instructions keeps the
                    // current world and track running.
                    if (this.state == GameState.Game || this.state == GameState.Intro)
                    {
                        sound.Music_PlayList("menu_theme");
                        gameWorld.NewWorld(500, 500, 1, 0, false, false, false, true, false, -1, -1, Variables.GameTypes.ShowOff);
                    }
                    this.state = GameState.Menu;
                    break;
                case GameState.Game:
                    graphicsEngine.Particles_ClearParticles();
                    // Replacing the static TextManager throws away any text still queued from the
                    // intro or an earlier match.
                    textManager = new TextManager();
                    sound.Music_PlayList("battle_theme");
                    this.state = GameState.Game;
                    break;
                case GameState.Instructions:
                    instructionsPage = 1;
                    this.state = GameState.Instructions;
                    break;
                default:
                    this.state = state;
                    break;
            }

        }

        /// <summary>
        /// Rebuilds the enabled flags from scratch each frame: it enables every item the rules
        /// cover, then disables items by game mode and by the asteroid belt, and finally applies
        /// the trial limits last so they override the rest. For example, Survival with the belt on
        /// disables score, lives, wells, grav-death and powerups.
        /// </summary>
        private void GrayOutMenu()
        {
            Menu play = (Menu)menu.GetItem("playMenu");
            if (!Guide.IsTrialMode)
            {
                play.GetItem("gamemodeOption").Enabled = true;
                play.GetItem("gravDeathToggle").Enabled = true;
                play.GetItem("megaStroidsToggle").Enabled = true;
                play.GetItem("stroidBeltToggle").Enabled = true;
            }

            // Uses the same index-plus-1 conversion as StartGame, so the options being greyed out
            // always match the mode that would start.
            int mode = (int)((MenuValueItem)play.GetItem("gamemodeOption")).Value;
            Variables.GameTypes gameMode = (Variables.GameTypes)mode + 1;

            play.GetItem("powerupsToggle").Enabled = true;
            play.GetItem("livesTicker").Enabled = true;
            play.GetItem("scoreTicker").Enabled = true;
            play.GetItem("gravityWellsTicker").Enabled = true;
            play.GetItem("gravDeathToggle").Enabled = true;

            switch (gameMode)
            {
                case Variables.GameTypes.Deathmatch:
                    play.GetItem("livesTicker").Enabled = false;
                    break;
                case Variables.GameTypes.LastManStanding:
                    play.GetItem("scoreTicker").Enabled = false;
                    break;
                case Variables.GameTypes.Survival:
                    play.GetItem("scoreTicker").Enabled = false;
                    play.GetItem("gravityWellsTicker").Enabled = false;
                    play.GetItem("gravDeathToggle").Enabled = false;
                    play.GetItem("powerupsToggle").Enabled = false;
                    play.GetItem("livesTicker").Enabled = false;
                    break;
            }
            // With the asteroid belt on, the gravity wells count cannot be changed, whatever the
            // mode.
            if (((MenuToggle)play.GetItem("stroidBeltToggle")).On)
            {
                play.GetItem("gravityWellsTicker").Enabled = false;
            }
            if (Guide.IsTrialMode)
            {
                play.GetItem("gamemodeOption").Enabled = false;
                play.GetItem("gravDeathToggle").Enabled = false;
                play.GetItem("megaStroidsToggle").Enabled = false;
                play.GetItem("stroidBeltToggle").Enabled = false;
            }
        }

        /// <summary>
        /// Registers every named particle system with the graphics engine. It reads sprite
        /// textures, so it must run after sprites.LoadContent. ParticleSettings is called in two
        /// shapes here: one with three Vector3 values before three final numbers, and one with only
        /// plain numbers.
        /// </summary>
        private void SetUpParticleSystems()
        {
            // The three bullet trail systems differ only in their size vector (8, 10 or 12) and in
            // their seventh argument (100, 110 or 120).
            graphicsEngine.Particles_AddSystem("bullettrail", new ParticleSettings(sprites.embullet,
                new Vector2(8, 8), 7500, false, 100, 50, 100, 1f, 0.5f, 0.0f, 1f, 0.5f, 0f, 0f, 1.5f, 3.14f, new Vector3(1f, 1f, 1f), new Vector3(0.5f, 0.5f, 0.5f), new Vector3(0f, 0f, 0f),0f, 0, 0));

            graphicsEngine.Particles_AddSystem("bullettrailmk2", new ParticleSettings(sprites.embullet,
                new Vector2(10, 10), 7500, false, 100, 50, 110, 1f, 0.5f, 0.0f, 1f, 0.5f, 0f, 0f, 1.5f, 3.14f, new Vector3(1f, 1f, 1f), new Vector3(0.5f, 0.5f, 0.5f), new Vector3(0f, 0f, 0f),0f, 0, 0));

            graphicsEngine.Particles_AddSystem("bullettrailmk3", new ParticleSettings(sprites.embullet,
                new Vector2(12, 12), 7500, false, 100, 50, 120, 1f, 0.5f, 0.0f, 1f, 0.5f, 0f, 0f, 1.5f, 3.14f, new Vector3(1f, 1f, 1f), new Vector3(0.5f, 0.5f, 0.5f), new Vector3(0f, 0f, 0f), 0f, 0f, 0f));


            graphicsEngine.Particles_AddSystem("blast1", new ParticleSettings(sprites.blob,
                new Vector2(50, 50), 20, false, 250, 0, 2500, 0f, 1.9f, 3.9f, 1f, 1f, 0f, 0f, 2.2f, 2.3f, new Vector3(1f, 0f, 0f), new Vector3(0.9f, 0.3f, 0.1f), new Vector3(1f, 1f, 1f), 3f,0,0));

            graphicsEngine.Particles_AddSystem("fsblast", new ParticleSettings(sprites.blob,
                new Vector2(500, 500), 3, false, 250, 0, 2500, 0f, 4.0f, 0.0f, 0f, .1f, 0f, 0f, 0f, 0f, new Vector3(0f, 0f, 1f), new Vector3(1f, 0.3f, 0.2f), new Vector3(1f, 0f, 0f),0,0,0));

            // The three emblast systems share the haloThick sprite and differ only in their size
            // vector and their tenth argument.
            graphicsEngine.Particles_AddSystem("emblast1", new ParticleSettings(sprites.haloThick,
                new Vector2(20, 20), 50, false, 200, 0, 400, 0, 1f, 1.3f, 1f, 1f, 0, 0f, 0.2f, 1f, 0f, 0f, 0f));

            graphicsEngine.Particles_AddSystem("emblast2", new ParticleSettings(sprites.haloThick,
                new Vector2(23, 23), 50, false, 200, 0, 400, 0, 1f, 2f, 1f, 1f, 0, 0f, 0.2f, 1f, 0f, 0f, 0f));

            graphicsEngine.Particles_AddSystem("emblast3", new ParticleSettings(sprites.haloThick,
                new Vector2(25, 25), 50, false, 200, 0, 400, 0, 1f, 2.4f, 1f, 1f, 0, 0f, 0.2f, 1f, 0f, 0f, 0f));

            graphicsEngine.Particles_AddSystem("shockwave1", new ParticleSettings(sprites.halo,
                new Vector2(20, 20), 20, false, 0, 0, 750, 0f, 0f, 35f, 0f, 0.7f, 0f, 0f, 0f, 0f, 1.2f, 0f, 0f));

            graphicsEngine.Particles_AddSystem("debree1", new ParticleSettings(sprites.debree1,
                new Vector2(15, 15), 300, false, 3500, 0, 6500, .3f, 1f, 1f, 1f, 1f, 0f, 0f, 2f, 4f, new Vector3(1f, 0f, 0f), new Vector3(1f, 0.9f, 0.7f), new Vector3(1f, 1f, 1f), 1.5f, 0f, 6f));

            graphicsEngine.Particles_AddSystem("debree2", new ParticleSettings(sprites.debree2,
                new Vector2(15, 15), 300, false, 3500, 0, 6500, .3f, 1f, 1f, 1f, 1f, 0f, 0f, 1f, 2f, 1.5f, 0f, 6f));

            graphicsEngine.Particles_AddSystem("debree_asteroid", new ParticleSettings(sprites.debree1,
            new Vector2(20, 20), 300, false, 3500, 0, 6500, .3f, 1f, 1f, 1f, 1f, 0f, 0f, 1f, 2f, 1.5f, 0f, 6f));

            graphicsEngine.Particles_AddSystem("debree_single", new ParticleSettings(sprites.debree_single,
                new Vector2(6, 6), 300, false, 2500, 0, 4500, 1f, 1f, 1f, 1f, 1f, 0f, 0f, 2f, 4f, 1.5f, 0f, 6f));

            graphicsEngine.Particles_AddSystem("embulletdie", new ParticleSettings(sprites.blob,
                new Vector2(11, 10), 100, false, 150, 0, 150, 0.1f, 1f, 2f, 0f, 1.0f, 0f, 0f, 3f, 6f, 0f, 0f, 6f));

            graphicsEngine.Particles_AddSystem("powerupdie", new ParticleSettings(sprites.haloThick,
                new Vector2(25, 21), 10, false, 200, 0,200, 0f, 1f, 2f, 1f, 1f, 0f, 0f, 1f, 2f, 0f, 0f, 6f));

            graphicsEngine.Particles_AddSystem("asteroiddie", new ParticleSettings(sprites.blob,
                new Vector2(10, 10), 100, false, 100, 0, 250, 0, 1f, 2f, 0f, 0.7f, 0f, 0f, 2f, 4f, 1f, 0f, 6f));
            
            graphicsEngine.Particles_AddSystem("thruster", new ParticleSettings(sprites.thruster,
                new Vector2(7f, 6f), 500, false, 110, 0, 370, .3f, 1f, 2.1f, 1f, 1f, 0f, 0f, 3, 6, new Vector3(1f, 1f, 1f), new Vector3(0.5f, 0.5f, 0.5f), Vector3.Zero,0,0, 6));

            graphicsEngine.Particles_AddSystem("thrusterupgraded", new ParticleSettings(sprites.thruster,
                new Vector2(7f, 6f), 500, false, 250, 0, 370, .4f, 1.5f, 3.1f, 1f, 1f, 0f, 0f, 3, 6, new Vector3(1f, 1f, 1f), new Vector3(0.9f, 0.9f, 0.9f), new Vector3(.6f, 0.6f, 0.6f), 0f, 0, 6));

            
            // The only system registered with true as its fourth argument. Its third argument
            // comes from Variables.MISC_DUSTPARTICLES rather than a literal.
            graphicsEngine.Particles_AddSystem("spacedust", new ParticleSettings(sprites.blob,
                   new Vector2(3, 3), Variables.MISC_DUSTPARTICLES, true, 0, 0, 100, 1f, 1f, 1f, 1f, 1f, 1, 0, 0, 0, 4f, 0f,0f));

            graphicsEngine.Particles_AddSystem("poweruppickup", new ParticleSettings(sprites.halo,
                   new Vector2(30, 30), 10, false, 150, 0, 150, 4f, 2f, 0f, 0f, 1f, 1f, 0f, 0f, 0f, 0f, 0f, 1f));

            graphicsEngine.Particles_AddSystem("spawn", new ParticleSettings(sprites.spawn,
                   new Vector2(50, 50), 10, false, 250, 250, 100, 16f, 1f, 0f, 0f, 1f, 0f, 0f, 2f, 4f, 0f, 0f, 1f));

            graphicsEngine.Particles_AddSystem("gravwellspawn", new ParticleSettings(sprites.blob,
                   new Vector2(50, 50), 5, false, 250, 250, 100, 18f, 1f, 0f, 0f, 1f, 1f, 0f, 2f, 4f, new Vector3(1,1,1), new Vector3(1,0,0), new Vector3(1,0,0), 0,0,1));

            graphicsEngine.Particles_AddSystem("gravwell", new ParticleSettings(sprites.gravwellEmission,
                   new Vector2(50, 50), 500, false, 4000, 0, 4000, .5f, 1f, 1.5f, 0f, 1f, 0f, 0f, 2, 4, new Vector3(1, 0, 0), new Vector3(1, 1, 0), new Vector3(0,0,0), 5, 0, 2f));
        }
    }
}
