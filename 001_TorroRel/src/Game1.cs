/*
 * Runs a two-player gamepad tank duel as a single state machine that steps through title, menu,
 * options, countdown, match and game-over screens. Update switches on currentState, reads pad one
 * for menu input, and compares each button with the snapshot saved at the end of the previous
 * frame so that a held button counts only once. It creates the two tanks and moves them and their
 * bullets during the match, and uses endTime as a millisecond timer for both the opening countdown
 * and the delay after a tank dies. Draw reads the same state and selection fields and paints every
 * screen in one sprite batch, using layer depth to order background, HUD, tanks and walls.
 * LoadContent has to run before the first Update, because every state reads the textures, sound
 * bank and wall lists it fills.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace TorroRel
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        private Texture2D wallTexture;

        // Player 1:
        Tank player1;

        // Player 2:
        Tank player2;

        /// <summary>
        /// Pad state from the end of the last Update. Comparing it with the live state, for example
        /// IsButtonDown now and IsButtonUp here, turns a held button into a single press on the
        /// frame it goes down.
        /// </summary>
        GamePadState prevGamePadState1 = GamePad.GetState(PlayerIndex.One, GamePadDeadZone.None);

        GamePadState prevGamePadState2 = GamePad.GetState(PlayerIndex.Two, GamePadDeadZone.None);

        // Used in collision detection
        private List<Wall> wallLayout;

        // Our character sprite sheet
        private Texture2D tankTexture, antiTankTexture;
        // Our bullet sprite sheet
        private Texture2D bulletTexture, antiBulletTexture, neutrinoTexture;
        // Our neutrino bullet sprite
        private Texture2D neutrinoBulletTexture;
        // Our HUD
        private Texture2D hud;
        // Our HUD with energy bars
        private Texture2D energies;
        // Our game menu backgrounds
        private Texture2D backgroundTexture;
        // Our screen, arena and wall preview backgrounds
        private Texture2D[] backgrounds = new Texture2D[13];
        // Our Game Menu Selector
        private Texture2D[] selections = new Texture2D[3];
        /// <summary>
        /// The overlay drawn as the current menu highlight. Menu and GameOver set it to
        /// selections[0] and Options sets it to selections[1], so it always matches the screen
        /// being drawn.
        /// </summary>
        private Texture2D selector;
        // Our countdown
        private Texture2D[] countdown = new Texture2D[3];

        // It's really hard to write text without a sprite font
        private SpriteFont font;

        #region Audio

        /// <summary>
        /// Audio objects are created in LoadContent and disposed in UnloadContent in the reverse
        /// order. Update calls audioEngine.Update once per frame so that cues played or stopped in
        /// that frame take effect.
        /// </summary>
        private AudioEngine audioEngine;
        private WaveBank waveBank;
        private SoundBank soundBank;
        /// <summary>
        /// The looping match music. Once stopped, it is disposed and replaced with a new cue from
        /// the sound bank before it plays again.
        /// </summary>
        private Cue backgroundCue;

        #endregion

        #region Game Management

        // Whether our game is in a title screen state, a game state, or an end game state
        private enum GameState { Title, Menu, Options, PreGame, InGame, GameOver };
        /// <summary>
        /// Update changes this field and Draw reads it in the same frame, so each frame draws the
        /// screen that Update left behind.
        /// </summary>
        private GameState currentState = GameState.Title;

        // Our game countdown at the beginning of the game
        private double endTime = -1000;

        // Who won the last round? (1 - Player 1, 2 - Player 2, otherwise noone)
        private int winner = 0;
        /// <summary>
        /// Set only when both tanks end a frame with health exactly 0. GameOver shows the tie
        /// screen only when this is true and winner is 0.
        /// </summary>
        private bool annihilated = false;

        // Current Selection
        private int selection = -1;
        // Background selection
        private int backgroundSelection = 0;
        // Wall Style Selction
        private int wallsSelection = 0;

        // Screen size
        public Vector2 screenSize = new Vector2(1280, 720);

        #endregion

        #region Walls

        /// <summary>
        /// Indexed by wallsSelection (0 to 2). LoadContent fills slots 0, 1 and 2, and the chosen
        /// list is copied into wallLayout when the options screen closes.
        /// </summary>
        private List<Wall>[] walls = new List<Wall>[4];

        #endregion

        /// <summary>
        /// Sets up the graphics manager and content root. Nothing is loaded here, because the
        /// graphics device does not exist yet.
        /// </summary>
        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            // The back buffer takes its size from screenSize (1280 x 720). Every full-screen
            // source rectangle in Draw and the tank spawn points are derived from the same vector.
            graphics.PreferredBackBufferWidth = (int)screenSize.X;
            graphics.PreferredBackBufferHeight = (int)screenSize.Y;


            // Asset names passed to Content.Load below are relative to this folder.
            Content.RootDirectory = "Content";
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {

            // Load all textures
            tankTexture = Content.Load<Texture2D>("Images\\tanksheet");
            // Player 2 is built from the "anti" tank and bullet sheets, and player 1 from the
            // plain ones.
            antiTankTexture = Content.Load<Texture2D>("Images\\antitanksheet");
            bulletTexture = Content.Load<Texture2D>("Images\\bullets");
            antiBulletTexture = Content.Load<Texture2D>("Images\\antibullets");
            neutrinoTexture = Content.Load<Texture2D>("Images\\neutrino");
            neutrinoBulletTexture = Content.Load<Texture2D>("Images\\neutrinobullets");

            // Background slots: 0 is the title and 1 the menu, 2 is options, 4 to 6 are the player
            // 1 win, player 2 win and tie screens, 7 to 9 are arenas, and 10 to 12 are wall
            // previews.
            backgrounds[0] = Content.Load<Texture2D>("Images\\splash");
            backgrounds[1] = Content.Load<Texture2D>("Images\\menu");
            backgrounds[2] = Content.Load<Texture2D>("Images\\options");
            backgrounds[3] = Content.Load<Texture2D>("Images\\splash");
            backgrounds[4] = Content.Load<Texture2D>("Images\\gameover1");
            backgrounds[5] = Content.Load<Texture2D>("Images\\gameover2");
            backgrounds[6] = Content.Load<Texture2D>("Images\\gameovertie");
            // Arena images are read as backgrounds[7 + backgroundSelection], so these three slots
            // must stay together and in this order.
            backgrounds[7] = Content.Load<Texture2D>("Images\\background");
            backgrounds[8] = Content.Load<Texture2D>("Images\\background1");
            backgrounds[9] = Content.Load<Texture2D>("Images\\background2");
            // Preview images are read as backgrounds[10 + wallsSelection], so slot 10 + n has to
            // show the layout built in walls[n] below.
            backgrounds[10] = Content.Load<Texture2D>("Images\\walls");
            backgrounds[11] = Content.Load<Texture2D>("Images\\walls1");
            backgrounds[12] = Content.Load<Texture2D>("Images\\walls2");

            // Slot 0 is the highlight used on the menu and game-over screens, and slot 1 is the
            // taller box used on the options screen.
            selections[0] = Content.Load<Texture2D>("Images\\selectionmenu");
            selections[1] = Content.Load<Texture2D>("Images\\selectionoptions");

            // Draw picks an image with (int)endTime / 1000. With endTime counting down from 2999,
            // that gives countdown3, then countdown2, then countdown1.
            countdown[0] = Content.Load<Texture2D>("Images\\countdown1");
            countdown[1] = Content.Load<Texture2D>("Images\\countdown2");
            countdown[2] = Content.Load<Texture2D>("Images\\countdown3");

            // Walls and the HUD strip both use the same plain image. Their shape comes only from
            // the source rectangle passed to each draw.
            wallTexture = Content.Load<Texture2D>("Images\\black");
            hud = Content.Load<Texture2D>("Images\\black");
            energies = Content.Load<Texture2D>("Images\\energies");

            // Gives selector a texture before any state sets it, so it is never null when Draw
            // first runs.
            selector = selections[0];

            // Load a font to write text
            font = Content.Load<SpriteFont>("Font//SpriteFont1");

            // Load audio
            audioEngine = new AudioEngine(@"Content\Audio\sounds.xgs");
            // The wave bank and sound bank attach to the audio engine, so the engine must be
            // created first.
            waveBank = new WaveBank(audioEngine, @"Content\Audio\Wave Bank.xwb");
            soundBank = new SoundBank(audioEngine, @"Content\Audio\Sound Bank.xsb");

            // Taken at load time so that PreGame can call Stop on it before the first match has
            // ever played music.
            backgroundCue = soundBank.GetCue("background");

            // Add our walls
            walls[0] = new List<Wall>();
            
            // 0: No walls, 1: Two Vertical Walls (easier), 2: A big H (harder)
            walls[1] = new List<Wall>();
            // Layout 1 is two 50 x 420 bars at x 300 and x 880. Each runs from y 200 to y 620, and
            // both lie between the tank spawn points at x 160 and x 1120.
            walls[1].Add(new Wall(wallTexture, new Vector2(300, 200), new Rectangle(0, 0, 50, 420), screenSize));
            walls[1].Add(new Wall(wallTexture, new Vector2(880, 200), new Rectangle(0, 0, 50, 420), screenSize));

            walls[2] = new List<Wall>();
            // Layout 2 is an 800 x 50 bar across x 200 to 1000 at y 175, a second one at y 595,
            // and a 50 x 220 post at x 590 from y 300 to 520 that joins them.
            walls[2].Add(new Wall(wallTexture, new Vector2(200, 175), new Rectangle(0, 0, 800, 50), screenSize));
            walls[2].Add(new Wall(wallTexture, new Vector2(200, 595), new Rectangle(0, 0, 800, 50), screenSize));
            walls[2].Add(new Wall(wallTexture, new Vector2(590, 300), new Rectangle(0, 0, 50, 220), screenSize));

            // By default, no wall level.
            wallLayout = walls[0];

            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
            // Release the audio
            backgroundCue.Dispose();
            // Disposed in the reverse order of creation, so the banks are released before the
            // engine they depend on.
            soundBank.Dispose();
            waveBank.Dispose();
            audioEngine.Dispose();
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Every branch sets backgroundTexture and, where needed, selector, because Draw reads
            // these without checking the state again.
            switch (currentState)
            {
                // Press A (with neither A nor B held in the last frame) or press Start. Because &&
                // binds tighter than ||, the two button checks are separate alternatives.
                case GameState.Title:

                    // Set background
                    backgroundTexture = backgrounds[0];

                    // Press A or Start to go to the menu

                    if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.A) && prevGamePadState1.IsButtonUp(Buttons.A) && prevGamePadState1.IsButtonUp(Buttons.B) || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.Start) && prevGamePadState1.IsButtonUp(Buttons.Start))
                    {
                        currentState = GameState.Menu;
                        // Places the menu highlight on its first item, Play.
                        selection = 0;

                        soundBank.PlayCue("menuselect");
                    }
                    break;
                // Three items wrap with modulo 3: 0 Play, 1 Options, 2 Exit. A selects the item
                // currently highlighted.
                case GameState.Menu:

                    // Select the menu
                    backgroundTexture = backgrounds[1];
                    selector = selections[0];

                    // Go back to title screen
                    if ( GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.B) && prevGamePadState1.IsButtonUp(Buttons.B) && prevGamePadState1.IsButtonUp(Buttons.A) || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.Back) && prevGamePadState1.IsButtonUp(Buttons.Back) )
                    {
                        // Leaves selection as it is, and the Title branch sets it back to 0 on the
                        // way back in.
                        currentState = GameState.Title;

                        soundBank.PlayCue("menuselect");
                    }

                    // Go Down in selection
                    if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftThumbstickDown) && prevGamePadState1.IsButtonUp(Buttons.LeftThumbstickDown) || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadDown) && prevGamePadState1.IsButtonUp(Buttons.DPadDown))
                    {
                        // Wraps downward: 2 + 1 = 3, and 3 % 3 = 0, so the highlight moves back to
                        // Play.
                        selection = (selection + 1) % 3;
                        soundBank.PlayCue("menumove");
                    }

                    // Go Up in Selection
                    if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftThumbstickUp) && prevGamePadState1.IsButtonUp(Buttons.LeftThumbstickUp) || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadUp) && prevGamePadState1.IsButtonUp(Buttons.DPadUp))
                    {
                        // In C#, % keeps the sign of the left side, so 0 - 1 gives -1 % 3 = -1.
                        // Adding 3 turns that into 2, the Exit item.
                        selection = (selection - 1) % 3;
                        if (selection < 0)
                            selection += 3;
                        soundBank.PlayCue("menumove");
                    }

                    // If you choose play
                    if (selection == 0 && GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.A) && prevGamePadState1.IsButtonUp(Buttons.A))
                    {
                        // Generate players
                        player1 = new Tank(tankTexture, bulletTexture, 64, 0, new Vector2(screenSize.X / 8, screenSize.Y / 2), Vector2.Zero, screenSize);
                        // Fresh tanks for every match, at one eighth and seven eighths of the
                        // width on the middle line: (160, 360) and (1120, 360). Player 2 starts
                        // rotated by pi so it faces player 1.
                        player2 = new Tank(antiTankTexture, antiBulletTexture, 64, (float)Math.PI, new Vector2(7 * screenSize.X / 8, screenSize.Y / 2), Vector2.Zero, screenSize);

                        // The countdown starts just under 3000 ms so that (int)endTime / 1000
                        // stays in the range 0 to 2 and indexes the three countdown images.
                        endTime = 2999;

                        // Starting the countdown also plays its first tick here. PreGame plays the
                        // other two ticks as the timer passes 2000 and 1000.
                        currentState = GameState.PreGame;
                        soundBank.PlayCue("countdowntick");
                    }

                    // If you choose options
                    if (selection == 1 && GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.A) && prevGamePadState1.IsButtonUp(Buttons.A))
                    {
                        selection = 0;
                        currentState = GameState.Options;
                        soundBank.PlayCue("menuselect");
                    }

                    // If you choose exit
                    if (selection == 2 && GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.A) && prevGamePadState1.IsButtonUp(Buttons.A))
                    {
                        // Exit asks the game loop to stop after this frame, so the cue played
                        // afterwards is still queued.
                        this.Exit();
                        soundBank.PlayCue("menumove");
                    }
                    break;
                case GameState.Options:
                    // Set background
                    backgroundTexture = backgrounds[2];
                    // Two rows, 0 for background and 1 for walls. Left and right change the value
                    // on the highlighted row.
                    selector = selections[1];


                    // Go Down in selection
                    if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftThumbstickDown) && prevGamePadState1.IsButtonUp(Buttons.LeftThumbstickDown) && Math.Abs(GamePad.GetState(PlayerIndex.One, GamePadDeadZone.None).ThumbSticks.Left.X) < 0.25f || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadDown) && prevGamePadState1.IsButtonUp(Buttons.DPadDown))
                    {
                        selection = (selection + 1) % 2;
                        soundBank.PlayCue("menumove");
                    }

                    // Go Up in Selection
                    if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftThumbstickUp) && prevGamePadState1.IsButtonUp(Buttons.LeftThumbstickUp) && Math.Abs(GamePad.GetState(PlayerIndex.One, GamePadDeadZone.None).ThumbSticks.Left.X) < 0.25f || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadUp) && prevGamePadState1.IsButtonUp(Buttons.DPadUp))
                    {
                        // Same negative-remainder correction as on the menu, with 2 rows: 0 - 1
                        // becomes -1, and adding 2 gives 1.
                        selection = (selection - 1) % 2;
                        if (selection < 0)
                            selection += 2;
                        soundBank.PlayCue("menumove");
                    }

                    // If you choose background
                    if (selection == 0 && (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftThumbstickRight) && prevGamePadState1.IsButtonUp(Buttons.LeftThumbstickRight) || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadRight) && prevGamePadState1.IsButtonUp(Buttons.DPadRight)))
                    {
                        // Cycles through the three arenas. The new value shows at once in the
                        // preview and is used in PreGame and InGame.
                        backgroundSelection = (backgroundSelection + 1) % 3;
                        soundBank.PlayCue("menumove");
                    }

                    // If you choose background
                    if (selection == 0 && (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftThumbstickLeft) && prevGamePadState1.IsButtonUp(Buttons.LeftThumbstickLeft) || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadLeft) && prevGamePadState1.IsButtonUp(Buttons.DPadLeft)))
                    {
                        // Going left from 0 gives -1, and adding 3 makes it 2, the last arena.
                        backgroundSelection = (backgroundSelection - 1) % 3;
                        if (backgroundSelection < 0)
                            backgroundSelection += 3;
                        soundBank.PlayCue("menumove");
                    }

                    // If you choose walls
                    if (selection == 1 && (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftThumbstickRight) && prevGamePadState1.IsButtonUp(Buttons.LeftThumbstickRight) || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadRight) && prevGamePadState1.IsButtonUp(Buttons.DPadRight)))
                    {
                        // Cycles through the three wall layouts. The preview changes at once, but
                        // the layout used in play changes only when this screen closes.
                        wallsSelection = (wallsSelection + 1) % 3;
                        soundBank.PlayCue("menumove");
                    }

                    // If you choose walls
                    if (selection == 1 && (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftThumbstickLeft) && prevGamePadState1.IsButtonUp(Buttons.LeftThumbstickLeft) || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadLeft) && prevGamePadState1.IsButtonUp(Buttons.DPadLeft)))
                    {
                        // Going left from 0 wraps to layout 2 in the same way.
                        wallsSelection = (wallsSelection - 1) % 3;
                        if (wallsSelection < 0)
                            wallsSelection += 3;
                        soundBank.PlayCue("menumove");
                    }

                    // Go back to menu
                    if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.B) && prevGamePadState1.IsButtonUp(Buttons.B) || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.A) && prevGamePadState1.IsButtonUp(Buttons.A) || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.Back) && prevGamePadState1.IsButtonUp(Buttons.Back))
                    {
                        // A, B or Back all close this screen and return to the menu on Play.
                        selection = 0;
                        currentState = GameState.Menu;
                        // Only this point applies the chosen wall layout to play, so a layout is
                        // never changed halfway through a match.
                        wallLayout = walls[wallsSelection];
                        soundBank.PlayCue("menuselect");
                    }

                    break;
                // Counts endTime down by the frame time and then starts the match. The tanks were
                // already built on leaving the menu or game-over screen.
                case GameState.PreGame:

                    // Set background
                    backgroundTexture = backgrounds[7 + backgroundSelection];

                    endTime -= gameTime.ElapsedGameTime.Milliseconds;
                    // Stops the match music from any earlier cue while the countdown runs. This is
                    // called every frame of the countdown.
                    backgroundCue.Stop(AudioStopOptions.AsAuthored);
                    // Ticks in the frame where the timer passes 2000 or 1000. For example, 2010
                    // minus 16 ms gives 1994: that is under 2000, while 1994 + 16 = 2010 is over
                    // it, so the tick plays once.
                    if (endTime < 1000 && endTime + gameTime.ElapsedGameTime.Milliseconds > 1000 || endTime < 2000 && endTime + gameTime.ElapsedGameTime.Milliseconds > 2000)
                        soundBank.PlayCue("countdowntick");
                    // Below zero, the match starts, and endTime goes back to -1000, which the
                    // match branch treats as "no end timer running".
                    if (endTime < 0)
                    {
                        currentState = GameState.InGame;
                        endTime = -1000;
                        soundBank.PlayCue("countdownend");
                        // A stopped cue cannot be played again, so it is disposed and a new one is
                        // taken from the sound bank each time a match starts.
                        backgroundCue.Dispose();
                        backgroundCue = soundBank.GetCue("background");
                        backgroundCue.Play();
                    }
                    break;
                #region GAME PLAY
                // Each frame finds the winner if a tank is down, moves both tanks, resolves
                // collisions, moves bullets, and then runs the 3-second delay before GameOver.
                case GameState.InGame:

                    // Set background
                    backgroundTexture = backgrounds[7 + backgroundSelection];

                    IsMouseVisible = true;
                    // If one player dies
                    if (player1.health <= 0 || player2.health <= 0)
                    {
                        // The tank with more health left wins. If both are at or below zero with
                        // equal health, winner stays 0, which GameOver treats as a tie when
                        // annihilated is set.
                        if (player1.health > player2.health)
                            winner = 1;
                        else if (player2.health > player1.health)
                            winner = 2;
                        else
                            winner = 0;

                    }

                    // Controls

                    player1.move(GamePad.GetState(PlayerIndex.One, GamePadDeadZone.None), prevGamePadState1, gameTime.ElapsedGameTime.Milliseconds, PlayerIndex.One, soundBank);
                    // Each tank gets its own pad's live state and last-frame state, the frame time
                    // in milliseconds, and the sound bank for its cues.
                    player2.move(GamePad.GetState(PlayerIndex.Two, GamePadDeadZone.None), prevGamePadState2, gameTime.ElapsedGameTime.Milliseconds, PlayerIndex.Two, soundBank);

                    // Get collisions
                    player1.checkCollisions(player2, wallLayout, GamePad.GetState(PlayerIndex.One, GamePadDeadZone.None), GamePad.GetState(PlayerIndex.Two, GamePadDeadZone.None), soundBank);

                    // Move returns true when a bullet should be removed from its owner's list.
                    for (int x = 0; x < player1.bullets.Count; x++)
                    {
                        if (player1.bullets[x].Move(wallLayout, soundBank))
                        {
                            // x-- after RemoveAt keeps the loop on the same index, because the
                            // next bullet has just shifted into this slot. Without it, that bullet
                            // would skip a move this frame.
                            player1.bullets.RemoveAt(x--);
                        }
                    }

                    for (int x = 0; x < player2.bullets.Count; x++)
                    {
                        if (player2.bullets[x].Move(wallLayout, soundBank))
                            player2.bullets.RemoveAt(x--);
                    }
                    
                    // Start countdown when a player runs out of health
                    if ( (player1.health <= 0 || player2.health <= 0) && endTime <= 0)
                    {
                        // Starts the 3-second delay only when no timer is running (endTime is
                        // still -1000 or 0 or less). Later frames in which a tank is still down do
                        // not restart it.
                        endTime = 3000;
                        backgroundCue.Stop(AudioStopOptions.AsAuthored);
                    }
                    // Decreases only while the delay runs, so the -1000 "idle" value is never
                    // reduced during normal play.
                    if (endTime > 0)
                        endTime -= gameTime.ElapsedGameTime.Milliseconds;

                    // After round end
                    if (endTime <= 0 && endTime != -1000)
                    {
                        currentState = GameState.GameOver;
                        selection = 0;
                    }

                    // Needs both health values to be exactly 0, so a tank pushed below zero does
                    // not count here.
                    if (player1.health == 0 && player2.health == 0)
                        annihilated = true;
                    break;

                #endregion

                // Shows the result screen and offers two choices: 0 plays again and 1 returns to
                // the title.
                case GameState.GameOver:

                    // Stop audio
                    backgroundCue.Stop(AudioStopOptions.AsAuthored);

                    // Set menu
                    selector = selections[0];

                    // Set backgrounds    
                    if (annihilated && winner == 0)
                        backgroundTexture = backgrounds[6];
                    else if (winner == 1)
                        backgroundTexture = backgrounds[4];
                    else if (winner == 2)
                        backgroundTexture = backgrounds[5];
                

                // Resets the timer to its idle value every frame on this screen, so the next match
                // starts with no delay running.
                endTime = -1000;
                
                // Go up in selection
                    if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftThumbstickRight) && prevGamePadState1.IsButtonUp(Buttons.LeftThumbstickRight) || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadRight) && prevGamePadState1.IsButtonUp(Buttons.DPadRight) && selection == 0)
                    {
                        // Right picks the second option (exit) and left picks the first. These are
                        // fixed values rather than a wrap-around.
                        selection = 1;
                    }

                    // Go Down in Selection
                    if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftThumbstickLeft) && prevGamePadState1.IsButtonUp(Buttons.LeftThumbstickLeft) || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadLeft) && prevGamePadState1.IsButtonUp(Buttons.DPadLeft) && selection == 1)
                    {
                        selection = 0;
                    }

                    // If you choose play
                    if (selection == 0 && GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.A) && prevGamePadState1.IsButtonUp(Buttons.A))
                    {
                        // Play again skips the menu: it restarts the countdown with the current
                        // arena and wall layout and builds new tanks.
                        currentState = GameState.PreGame;

                        endTime = 2999;

                        soundBank.PlayCue("countdowntick");

                        // Generate players
                        player1 = new Tank(tankTexture, bulletTexture, 64, 0, new Vector2(screenSize.X / 8, screenSize.Y / 2), Vector2.Zero, screenSize);
                        player2 = new Tank(antiTankTexture, antiBulletTexture, 64, (float)Math.PI, new Vector2(7 * screenSize.X / 8, screenSize.Y / 2), Vector2.Zero, screenSize);
                    }

                    // If you choose exit
                    if (selection == 1 && GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.A) && prevGamePadState1.IsButtonUp(Buttons.A))
                    {
                        // Returns to the title screen, and the title screen's A or Start then
                        // leads back to the menu on Play.
                        currentState = GameState.Title;
                    }
                    break;

            }

            // Saved after the switch so that every state above compares live input with the
            // previous frame's input. Moving this earlier would make each press look already held.
            prevGamePadState1 = GamePad.GetState(PlayerIndex.One, GamePadDeadZone.None);
            prevGamePadState2 = GamePad.GetState(PlayerIndex.Two, GamePadDeadZone.None);

            // Let the audio engine finish the cues played and stopped this frame
            audioEngine.Update();

            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Clears to black first, so any area that no sprite covers shows black.
            graphics.GraphicsDevice.Clear(Color.Black);

            // Begin drawing
            spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend);
            // FrontToBack draws sprites in order of rising layer depth, and later sprites paint
            // over earlier ones. The background (0) is drawn first, then the HUD (0.01), tanks
            // (0.75), and walls, bullets and highlights (1). Call order inside each case does not
            // matter.
            switch (currentState)
            {
                case GameState.Title:
                    // Just draw the title screen
                    spriteBatch.Draw(backgroundTexture, Vector2.Zero, new Rectangle(0, 0, (int)screenSize.X, (int)screenSize.Y), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                    break;
                // The highlight is placed at one of three fixed screen points, matching the Play,
                // Options and Exit items in the menu background.
                case GameState.Menu:
                    // Selection
                       
                    if (selection == 0)
                        spriteBatch.Draw(selector, new Vector2(693, 435), new Rectangle(0, 0, 500, 300), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    else if (selection == 1)
                        spriteBatch.Draw(selector, new Vector2(777, 498), new Rectangle(0, 0, 500, 300), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    else if (selection == 2)
                        spriteBatch.Draw(selector, new Vector2(847, 555), new Rectangle(0, 0, 500, 300), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                        
                    // Background
                    spriteBatch.Draw(backgroundTexture, Vector2.Zero, new Rectangle(0, 0, (int)screenSize.X, (int)screenSize.Y), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                    break;
                case GameState.Options:

                    // Selector boxes
                    spriteBatch.Draw(selector, new Vector2(150, selection * 270 + 60), new Rectangle(0, 0, 1020, 300), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, .5f);

                    // Background section
                    spriteBatch.Draw(backgrounds[7 + backgroundSelection], new Vector2(675, 85), new Rectangle(0, 0, 1280, 720), Color.White, 0, Vector2.Zero, .35f, SpriteEffects.None, 1);
                    spriteBatch.Draw(backgrounds[10 + wallsSelection], new Vector2(675, 365), new Rectangle(0, 0, 1280, 720), Color.White, 0, Vector2.Zero, .35f, SpriteEffects.None, 1);

                    // Background image
                    spriteBatch.Draw(backgroundTexture, Vector2.Zero, new Rectangle(0, 0, (int)screenSize.X, (int)screenSize.Y), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                    break;
                // The countdown screen already shows the arena, walls, HUD and tanks, so the match
                // looks the same as it will when play starts.
                case GameState.PreGame:

                    // Whole seconds left select the image: 2999 to 2000 gives slot 2, 1999 to 1000
                    // gives slot 1, and below 1000 gives slot 0.
                    spriteBatch.Draw(countdown[(int)endTime / 1000], new Vector2(512, 282), new Rectangle(0, 0, 256, 256), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);

                    // Energy bars
                    spriteBatch.Draw(energies, new Vector2(25, 25), new Rectangle(0, 0, (int)(player1.energy / 1000.0 * 500), 50), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);

                    // Player 2's bar ends at x 1255 and grows leftward. With 600 energy, both the
                    // screen x and the source x are 1255 - 300 = 955, so the right-hand part of
                    // the bar image is used.
                    spriteBatch.Draw(energies, new Vector2(1255 - (int)(player2.energy / 1000.0 * 500), 25), new Rectangle(1255 - (int)(player2.energy / 1000.0 * 500), 0, (int)(player2.energy / 1000.0 * 500), 50), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);

                    // Health hearts
                    spriteBatch.Draw(player1.texture, new Vector2(582, 50), new Rectangle(((8 - player1.health) % 3) * 65, ((8 - player1.health) / 3) * 65, 64, 64), Color.White, -(float)Math.Atan2(GamePad.GetState(PlayerIndex.One, GamePadDeadZone.None).ThumbSticks.Right.Y, GamePad.GetState(PlayerIndex.One, GamePadDeadZone.None).ThumbSticks.Right.X), new Vector2(player1.size / 2, player1.size / 2), 1, SpriteEffects.None, 0.75f);

                    // Before play, the tank is turned toward its pad's right stick. Atan2 is
                    // negated because screen y grows downward, and a centered stick gives angle 0.
                    spriteBatch.Draw(player2.texture, new Vector2(698, 50), new Rectangle(((8 - player2.health) % 3) * 65, ((8 - player2.health) / 3) * 65, 64, 64), Color.White, -(float)Math.Atan2(GamePad.GetState(PlayerIndex.Two, GamePadDeadZone.None).ThumbSticks.Right.Y, GamePad.GetState(PlayerIndex.Two, GamePadDeadZone.None).ThumbSticks.Right.X), new Vector2(player2.size / 2, player2.size / 2), 1, SpriteEffects.None, 0.75f);

                    // HUD
                    spriteBatch.Draw(hud, Vector2.Zero, new Rectangle(0, 0, 1280, 100), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.01f);

                    // Draw Players
                    spriteBatch.Draw(player1.texture, player1.position, new Rectangle(((8 - player1.health) % 3) * 65, ((8 - player1.health) / 3) * 65, 64, 64), Color.White, -(float)Math.Atan2(GamePad.GetState(PlayerIndex.One, GamePadDeadZone.None).ThumbSticks.Right.Y, GamePad.GetState(PlayerIndex.One, GamePadDeadZone.None).ThumbSticks.Right.X), new Vector2(player1.size / 2, player1.size / 2), 1, SpriteEffects.None, 0.75f);

                    // The origin is half the tank size, so the tank rotates about its center and
                    // position marks that center.
                    spriteBatch.Draw(player2.texture, player2.position, new Rectangle(((8 - player2.health) % 3) * 65, ((8 - player2.health) / 3) * 65, 64, 64), Color.White, -(float)Math.Atan2(GamePad.GetState(PlayerIndex.Two, GamePadDeadZone.None).ThumbSticks.Right.Y, GamePad.GetState(PlayerIndex.Two, GamePadDeadZone.None).ThumbSticks.Right.X), new Vector2(player2.size / 2, player2.size / 2), 1, SpriteEffects.None, 0.75f);

                    // Draw walls
                    foreach (Wall wall in wallLayout)
                        spriteBatch.Draw(wall.texture, wall.position, wall.shape, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);

                    // Draw Testing Blue Bullets
                    if (GamePad.GetState(PlayerIndex.One).Triggers.Left > 0)
                        spriteBatch.Draw(bulletTexture, player1.position + GamePad.GetState(PlayerIndex.One).Triggers.Left * 350 * new Vector2((float)Math.Cos(player1.rotation), -(float)Math.Sin(player1.rotation)), new Rectangle(0, 0, 20, 20), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);

                    // Player 2's marker uses the 20 px cell to the right in the same bullet sheet.
                    if (GamePad.GetState(PlayerIndex.Two).Triggers.Left > 0)
                        spriteBatch.Draw(bulletTexture, player2.position + GamePad.GetState(PlayerIndex.Two).Triggers.Left * 350 * new Vector2((float)Math.Cos(player2.rotation), -(float)Math.Sin(player2.rotation)), new Rectangle(20, 0, 20, 20), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);

                    // Background
                    spriteBatch.Draw(backgroundTexture, Vector2.Zero, new Rectangle(0, 0, (int)screenSize.X, (int)screenSize.Y), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                    break;
                // Tanks and their HUD icons are drawn only while health is above zero. Bullets and
                // walls are drawn every frame of the match.
                case GameState.InGame:


                    // Energy bars
                    spriteBatch.Draw(energies, new Vector2(25, 25), new Rectangle(0, 0, (int)(player1.energy / 1000.0 * 500), 50), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);

                    spriteBatch.Draw(energies, new Vector2(1255 - (int)(player2.energy / 1000.0 * 500), 25), new Rectangle(1255 - (int)(player2.energy / 1000.0 * 500), 0, (int)(player2.energy / 1000.0 * 500), 50), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);

                    // Health hearts
                    if (player1.health > 0)
                    {
                        // A tank in neutrino mode, or with neutrinosafety at any value other than
                        // -1, uses the neutrino sheet. Otherwise, if the other tank is entangled,
                        // it is drawn with the other tank's sheet, and otherwise with its own.
                        if (player1.neutrino || player1.neutrinosafety != -1)
                            spriteBatch.Draw(neutrinoTexture, new Vector2(582, 50), new Rectangle(((8 - player1.health) % 3) * 65, ((8 - player1.health) / 3) * 65, 64, 64), Color.White, -player1.rotation, new Vector2(player1.size / 2, player1.size / 2), 1, SpriteEffects.None, 0.75f);
                        else if (player2.entangled)
                            spriteBatch.Draw(player2.texture, new Vector2(582, 50), new Rectangle(((8 - player1.health) % 3) * 65, ((8 - player1.health) / 3) * 65, 64, 64), Color.White, -player1.rotation, new Vector2(player1.size / 2, player1.size / 2), 1, SpriteEffects.None, 0.75f);
                        else
                            spriteBatch.Draw(player1.texture, new Vector2(582, 50), new Rectangle(((8 - player1.health) % 3) * 65, ((8 - player1.health) / 3) * 65, 64, 64), Color.White, -player1.rotation, new Vector2(player1.size / 2, player1.size / 2), 1, SpriteEffects.None, 0.75f);
                    }

                    if (player2.health > 0)
                        {
                        // Mirrors player 1's rules. When player 1 is entangled, player 2 is drawn
                        // with player 1's sheet, still using player 2's own health frame and
                        // rotation.
                        if (player2.neutrino || player2.neutrinosafety != -1)
                            spriteBatch.Draw(neutrinoTexture, new Vector2(698, 50), new Rectangle(((8 - player2.health) % 3) * 65, ((8 - player2.health) / 3) * 65, 64, 64), Color.White, -player2.rotation, new Vector2(player2.size / 2, player2.size / 2), 1, SpriteEffects.None, 0.75f);
                        else if (player1.entangled)
                            spriteBatch.Draw(player1.texture, new Vector2(698, 50), new Rectangle(((8 - player2.health) % 3) * 65, ((8 - player2.health) / 3) * 65, 64, 64), Color.White, -player2.rotation, new Vector2(player2.size / 2, player2.size / 2), 1, SpriteEffects.None, 0.75f);
                        else
                            spriteBatch.Draw(player2.texture, new Vector2(698, 50), new Rectangle(((8 - player2.health) % 3) * 65, ((8 - player2.health) / 3) * 65, 64, 64), Color.White, -player2.rotation, new Vector2(player2.size / 2, player2.size / 2), 1, SpriteEffects.None, 0.75f);
                    }
                    // HUD
                    spriteBatch.Draw(hud, Vector2.Zero, new Rectangle(0, 0, 1280, 100), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.01f);

                    // Draw Players
                    if (player1.health > 0)
                    {
                        // Same texture choice as the HUD icon above, drawn at the tank's position
                        // and turned by its rotation instead of the right stick.
                        if (player1.neutrino || player1.neutrinosafety != -1)
                            spriteBatch.Draw(neutrinoTexture, player1.position, new Rectangle(((8 - player1.health) % 3) * 65, ((8 - player1.health) / 3) * 65, 64, 64), Color.White, -player1.rotation, new Vector2(player1.size / 2, player1.size / 2), 1, SpriteEffects.None, 0.75f);
                        else if (player2.entangled)
                            spriteBatch.Draw(player2.texture, player1.position, new Rectangle(((8 - player1.health) % 3) * 65, ((8 - player1.health) / 3) * 65, 64, 64), Color.White, -player1.rotation, new Vector2(player1.size / 2, player1.size / 2), 1, SpriteEffects.None, 0.75f);
                        else
                            spriteBatch.Draw(player1.texture, player1.position, new Rectangle(((8 - player1.health) % 3) * 65, ((8 - player1.health) / 3) * 65, 64, 64), Color.White, -player1.rotation, new Vector2(player1.size / 2, player1.size / 2), 1, SpriteEffects.None, 0.75f);
                    }

                    // A tank at zero health disappears from the arena, while its bullets still in
                    // flight keep being drawn below.
                    if (player2.health > 0)
                    {
                        if (player2.neutrino || player2.neutrinosafety != -1)
                            spriteBatch.Draw(neutrinoTexture, player2.position, new Rectangle(((8 - player2.health) % 3) * 65, ((8 - player2.health) / 3) * 65, 64, 64), Color.White, -player2.rotation, new Vector2(player2.size / 2, player2.size / 2), 1, SpriteEffects.None, 0.75f);
                        else if (player1.entangled)
                            spriteBatch.Draw(player1.texture, player2.position, new Rectangle(((8 - player2.health) % 3) * 65, ((8 - player2.health) / 3) * 65, 64, 64), Color.White, -player2.rotation, new Vector2(player2.size / 2, player2.size / 2), 1, SpriteEffects.None, 0.75f);
                        else
                            spriteBatch.Draw(player2.texture, player2.position, new Rectangle(((8 - player2.health) % 3) * 65, ((8 - player2.health) / 3) * 65, 64, 64), Color.White, -player2.rotation, new Vector2(player2.size / 2, player2.size / 2), 1, SpriteEffects.None, 0.75f);

                    }

                    // Draw walls
                    foreach (Wall wall in wallLayout)
                        spriteBatch.Draw(wall.texture, wall.position, wall.shape, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);

                    // Draw the bullets

                    foreach (Bullet b in player1.bullets)
                        if (b.neutrino)
                            spriteBatch.Draw(neutrinoBulletTexture, b.position, new Rectangle(0, 0, 20, 20), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                        else
                            spriteBatch.Draw(b.texture, b.position, b.shape, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);

                    // Neutrino bullets from player 2 use the (20, 20) cell of the neutrino bullet
                    // sheet, while player 1's use (0, 0). Other bullets draw their own texture and
                    // source rectangle.
                    foreach (Bullet b in player2.bullets)
                        if (b.neutrino)
                            spriteBatch.Draw(neutrinoBulletTexture, b.position, new Rectangle(20, 20, 20, 20), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                        else
                            spriteBatch.Draw(b.texture, b.position, b.shape, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);

                    // Draw Testing Blue Bullets
                    if (GamePad.GetState(PlayerIndex.One).Triggers.Left > 0)
                        spriteBatch.Draw(bulletTexture, player1.position + GamePad.GetState(PlayerIndex.One).Triggers.Left * 350 * new Vector2((float)Math.Cos(player1.rotation), -(float)Math.Sin(player1.rotation)), new Rectangle(0, 0, 20, 20), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);

                    // The same trigger-based aim marker as on the countdown screen, now following
                    // the tank's current rotation.
                    if (GamePad.GetState(PlayerIndex.Two).Triggers.Left > 0)
                        spriteBatch.Draw(bulletTexture, player2.position + GamePad.GetState(PlayerIndex.Two).Triggers.Left * 350 * new Vector2((float)Math.Cos(player2.rotation), -(float)Math.Sin(player2.rotation)), new Rectangle(20, 0, 20, 20), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);

                    // Background
                    spriteBatch.Draw(backgroundTexture, Vector2.Zero, new Rectangle(0, 0, (int)screenSize.X, (int)screenSize.Y), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                    break;
                case GameState.GameOver:

                    // Selection
                    spriteBatch.Draw(selector, new Vector2(228 + selection * 588 , 372), new Rectangle(0, 0, 200, 100), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                        
                    // Background
                    spriteBatch.Draw(backgroundTexture, Vector2.Zero, new Rectangle(0, 0, (int)screenSize.X, (int)screenSize.Y), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                    break;



            }
            // Stop drawing
            spriteBatch.End();

            // Lets the base class draw any registered components after the sprite batch has ended.
            base.Draw(gameTime);
        }
    }
}
