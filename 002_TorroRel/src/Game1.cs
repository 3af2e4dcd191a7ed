/*
 * Runs a two-player gamepad tank duel as one state machine: Update reads both pads and moves a
 * GameState through title, menu, options, a countdown, the battle and a result screen, and Draw
 * renders what the current state needs. Settings chosen in the menus (speeds, energy mode,
 * background and wall layout) live in fields and are copied into two fresh Tank objects each time
 * a round begins. A button action fires only on the frame it is pressed, found by comparing the
 * live pad state with a snapshot saved at the end of each Update. The endTime field serves both
 * the pre-game countdown and the delay before the result screen, with -1000 marking that no delay
 * is running. Draw uses front-to-back depth sorting, so a full-screen background can be issued
 * last and still sit beneath everything else.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TorroRel
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        /// <summary>
        /// The two combatants. They stay null until a round is started from the menu, and the
        /// PreGame and InGame branches of Update and Draw expect that to have happened.
        /// </summary>
        Tank player1, player2;
        /// <summary>
        /// Points at one of the lists in walls, and the battle collides against it and draws it.
        /// After LoadContent it changes only when Options or MoreOptions is left for Menu, or when
        /// GameOver returns to the title.
        /// </summary>
        List<Wall> wallLayout;
        Texture2D tankTexture, antiTankTexture, bulletTexture, antiBulletTexture, tankAimer, antiTankAimer, neutrinoTexture, neutrinoBulletTexture;
        Texture2D hud, energies, selector, slider, yes, no, wallTexture, backgroundTexture;
        SpriteFont font;
        /// <summary>
        /// XACT objects. LoadContent creates them and UnloadContent disposes them.
        /// </summary>
        AudioEngine audioEngine;
        WaveBank waveBank;
        SoundBank soundBank;
        Cue backgroundCue;

        /// <summary>
        /// Also sets the back-buffer size, the tank start positions and every full-screen draw
        /// rectangle, so changing it moves all of those together; the hard-coded menu coordinates
        /// in Draw stay fixed.
        /// </summary>
        public Vector2 screenSize = new Vector2(1280, 720);

        /// <summary>
        /// Starts at Title, the enum member with value zero.
        /// </summary>
        GameState currentState;
        /// <summary>
        /// 0 means neither side leads by more than 2 health, and 1 or 2 names the leading player.
        /// GameOver consults it only after a double knock-out.
        /// </summary>
        int winner;
        /// <summary>
        /// Set when both healths read exactly 0 in the same frame.
        /// </summary>
        bool annihilated;
        /// <summary>
        /// Indexed by wallsSelection. LoadContent fills entries 0 to 2, and wallsSelection never
        /// leaves that range.
        /// </summary>
        List<Wall>[] walls = new List<Wall>[4];
        /// <summary>
        /// Milliseconds. In PreGame it counts down from 2999 to below zero. In InGame it holds
        /// -1000 until a tank drops to zero health, then counts down from 3000 to the result
        /// screen.
        /// </summary>
        double endTime = -1000;
        /// <summary>
        /// Each cycles through 0..2 in Options. backgroundSelection picks backgrounds[7 + n] for
        /// the arena and its preview; wallsSelection picks walls[n] and the preview backgrounds[10
        /// + n].
        /// </summary>
        int backgroundSelection = 0, wallsSelection = 0;
        /// <summary>
        /// Snapshot from the previous Update, used for press detection. It is seeded at
        /// construction so the very first frame has something to compare against.
        /// </summary>
        GamePadState prevGamePadState1 = GamePad.GetState(PlayerIndex.One, GamePadDeadZone.Circular);
        /// <summary>
        /// Player two's snapshot, read only by player two's move call.
        /// </summary>
        GamePadState prevGamePadState2 = GamePad.GetState(PlayerIndex.Two, GamePadDeadZone.Circular);

        /// <summary>
        /// Slots in backgrounds are reached by fixed index: 0 Title, 1 Menu, 2 Options, 4 to 6
        /// GameOver, 7 to 9 the arena, 10 to 12 the wall previews, 13 MoreOptions and 14 Controls.
        /// </summary>
        Texture2D[] backgrounds = new Texture2D[15], selections = new Texture2D[3], countdown = new Texture2D[3];

        /// <summary>
        /// MoreOptions keeps tankSpeed within 1..4 and bulletSpeed within 3..15, and toggles
        /// infiniteEnergy between 0 and 1. All three are passed to each new Tank. selection is the
        /// highlighted item on whichever screen is showing, and it is -1 until the title is left.
        /// </summary>
        int tankSpeed, bulletSpeed, infiniteEnergy, selection = -1;

        /// <summary>
        /// The numbers beside the members are their implicit enum values. Title is zero, which
        /// makes it the initial state.
        /// </summary>
        private enum GameState
        {
            Title,          //0
            Menu,           //1
            Options,        //2
            MoreOptions,    //3
            Controls,       //4
            PreGame,        //5
            InGame,         //6
            GameOver        //7
        };

        /// <summary>
        /// Sets the back buffer to screenSize. It also sets the match settings to 2, 7 and 1, the
        /// same defaults GameOver restores when returning to the title.
        /// </summary>
        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);

            graphics.PreferredBackBufferWidth = (int)screenSize.X;
            graphics.PreferredBackBufferHeight = (int)screenSize.Y;

            Content.RootDirectory = "Content";

            tankSpeed = 2;
            bulletSpeed = 7;
            infiniteEnergy = 1;
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // No setup of its own. In XNA, base.Initialize also triggers LoadContent.
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            //Images
            tankTexture = Content.Load<Texture2D>(@"Images\tanksheet");
            antiTankTexture = Content.Load<Texture2D>(@"Images\antitanksheet");
            bulletTexture = Content.Load<Texture2D>(@"Images\bullets");
            antiBulletTexture = Content.Load<Texture2D>(@"Images\antibullets");
            tankAimer = Content.Load<Texture2D>(@"Images\tankaim");
            antiTankAimer = Content.Load<Texture2D>(@"Images\antitankaim");
            neutrinoTexture = Content.Load<Texture2D>(@"Images\neutrino");
            neutrinoBulletTexture = Content.Load<Texture2D>(@"Images\neutrinobullets");
            backgrounds[0] = Content.Load<Texture2D>(@"Images\splash");
            backgrounds[1] = Content.Load<Texture2D>(@"Images\menu");
            backgrounds[2] = Content.Load<Texture2D>(@"Images\options");
            backgrounds[3] = Content.Load<Texture2D>(@"Images\splash");
            backgrounds[4] = Content.Load<Texture2D>(@"Images\gameover1");
            backgrounds[5] = Content.Load<Texture2D>(@"Images\gameover2");
            backgrounds[6] = Content.Load<Texture2D>(@"Images\gameovertie");
            backgrounds[7] = Content.Load<Texture2D>(@"Images\background");
            backgrounds[8] = Content.Load<Texture2D>(@"Images\background1");
            backgrounds[9] = Content.Load<Texture2D>(@"Images\background2");
            backgrounds[10] = Content.Load<Texture2D>(@"Images\walls");
            backgrounds[11] = Content.Load<Texture2D>(@"Images\walls1");
            backgrounds[12] = Content.Load<Texture2D>(@"Images\walls2");
            backgrounds[13] = Content.Load<Texture2D>(@"Images\moreoptions");
            backgrounds[14] = Content.Load<Texture2D>(@"Images\controls");
            selections[0] = Content.Load<Texture2D>(@"Images\selection1");
            selections[1] = Content.Load<Texture2D>(@"Images\selection2");
            selections[2] = Content.Load<Texture2D>(@"Images\selection3");
            slider = Content.Load<Texture2D>(@"Images\slider");
            yes = Content.Load<Texture2D>(@"Images\yes");
            no = Content.Load<Texture2D>(@"Images\no");
            countdown[0] = Content.Load<Texture2D>(@"Images\countdown1");
            countdown[1] = Content.Load<Texture2D>(@"Images\countdown2");
            countdown[2] = Content.Load<Texture2D>(@"Images\countdown3");
            wallTexture = Content.Load<Texture2D>(@"Images\wall");
            hud = Content.Load<Texture2D>(@"Images\black");
            energies = Content.Load<Texture2D>(@"Images\energies");

            // The menu cursor texture until a state picks another.
            selector = selections[0];
            //SpriteFont

            font = Content.Load<SpriteFont>(@"Font//SpriteFont1");

            // Sound
            audioEngine = new AudioEngine(@"Content\Audio\sounds.xgs");
            // The wave and sound banks are tied to this engine, and UnloadContent disposes them
            // before it.
            waveBank = new WaveBank(audioEngine, @"Content\Audio\Wave Bank.xwb");
            soundBank = new SoundBank(audioEngine, @"Content\Audio\Sound Bank.xsb");
            // Fetched but not played here. When a countdown ends, PreGame disposes it, fetches a
            // new cue and starts that one.
            backgroundCue = soundBank.GetCue("background");
            
            // Layout 0 has no walls. Layout 1 is two 50 by 420 pillars at x 300 and 880. Layout 2
            // is two 800 by 50 bars at y 175 and 595, plus a 50 by 220 post at (590, 300).
            walls[0] = new List<Wall>();
            walls[1] = new List<Wall>();
            walls[1].Add(new Wall(wallTexture, new Vector2(300, 200), new Rectangle(0, 0, 50, 420), screenSize));
            walls[1].Add(new Wall(wallTexture, new Vector2(880, 200), new Rectangle(0, 0, 50, 420), screenSize));
            walls[2] = new List<Wall>();
            walls[2].Add(new Wall(wallTexture, new Vector2(200, 175), new Rectangle(0, 0, 800, 50), screenSize));
            walls[2].Add(new Wall(wallTexture, new Vector2(200, 595), new Rectangle(0, 0, 800, 50), screenSize));
            walls[2].Add(new Wall(wallTexture, new Vector2(590, 300), new Rectangle(0, 0, 50, 220), screenSize));

            // The default arena is the empty layout, matching wallsSelection = 0.
            wallLayout = walls[0];
            spriteBatch = new SpriteBatch(GraphicsDevice);
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
            // The cue is disposed first, then the banks, then the engine they belong to.
            // backgroundCue holds whichever cue PreGame fetched last.
            backgroundCue.Dispose();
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
            // Each case handles one screen's input and transitions. A break inside an inner if
            // leaves the whole switch and skips the rest of that case, but the pad snapshots and
            // audio update after the switch still run.
            switch (currentState)
            {
                case GameState.Title:
                    backgroundTexture = backgrounds[0];
                    // A press of A advances only if both A and B were up last frame, while Start
                    // advances on its own press edge. C# binds && tighter than ||, so the two
                    // alternatives are independent.
                    if(GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.A) && prevGamePadState1.IsButtonUp(Buttons.A) && prevGamePadState1.IsButtonUp(Buttons.B)
                        || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.Start) && prevGamePadState1.IsButtonUp(Buttons.Start))
                    {
                        currentState = GameState.Menu;
                        // Menu items: 0 starts a round, 1 opens Options, 2 exits the game.
                        selection = 0;
                        soundBank.PlayCue("menuselect");
                    }
                    break;
                case GameState.Menu:
                    backgroundTexture = backgrounds[1];
                    // Menu always resets the first selector texture, because Options and
                    // MoreOptions swap it out.
                    selector = selections[0];
                    // B also needs A up last frame, mirroring the Title check.
                    if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.B) && prevGamePadState1.IsButtonUp(Buttons.B) && prevGamePadState1.IsButtonUp(Buttons.A)
                        || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.Back) && prevGamePadState1.IsButtonUp(Buttons.Back))
                    {
                        currentState = GameState.Title;
                        soundBank.PlayCue("menuselect");
                    }
                    // Down by D-pad or by stick, each counted on its press edge.
                    if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadDown) && prevGamePadState1.IsButtonUp(Buttons.DPadDown)
                        || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftThumbstickDown) && prevGamePadState1.IsButtonUp(Buttons.LeftThumbstickDown))
                    {
                        // Wraps downward, so 2 becomes 0.
                        selection = (selection + 1) % 3;
                        soundBank.PlayCue("menumove");
                    }
                    if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadUp) && prevGamePadState1.IsButtonUp(Buttons.DPadUp)
                        || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftThumbstickUp) && prevGamePadState1.IsButtonUp(Buttons.LeftThumbstickUp))
                    {
                        // C# keeps the sign of the dividend, so from 0 this yields -1, which the
                        // next line turns into 2.
                        selection = (selection - 1) % 3;
                        if (selection < 0) { selection += 3; }
                        soundBank.PlayCue("menumove");
                    }
                    if (selection == 0)
                    {
                        if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.A) && prevGamePadState1.IsButtonUp(Buttons.A))
                        {
                            // Both tanks get the current settings. Player one starts at (160, 360)
                            // with angle 0; player two starts at (1120, 360) with angle pi.
                            player1 = new Tank(tankTexture, bulletTexture, tankSpeed, bulletSpeed, infiniteEnergy, 64, 0, new Vector2(screenSize.X / 8, screenSize.Y / 2),
                            Vector2.Zero, screenSize);

                            player2 = new Tank(antiTankTexture, antiBulletTexture, tankSpeed, bulletSpeed, infiniteEnergy, 64, (float)Math.PI,
                                new Vector2(screenSize.X * 7 / 8, screenSize.Y / 2),
                                Vector2.Zero, screenSize);
                            currentState = GameState.PreGame;
                            // Starting at 2999 rather than 3000 keeps (int)endTime / 1000 at most
                            // 2, the last index of countdown, when Draw picks the digit.
                            endTime = 2999;
                            // The first of three ticks; the other two play as endTime crosses 2000
                            // and 1000.
                            soundBank.PlayCue("countdowntick");

                            break;
                        }
                    }
                    if (selection == 1)
                    {
                        if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.A) && prevGamePadState1.IsButtonUp(Buttons.A))
                        {
                            // Options opens on its first row.
                            selection = 0;
                            currentState = GameState.Options;
                            soundBank.PlayCue("menuselect");
                            break;
                        }
                    }
                    if (selection == 2)
                    {
                        if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.A) && prevGamePadState1.IsButtonUp(Buttons.A))
                        {
                            Exit();
                            soundBank.PlayCue("menumove");
                        }
                    }
                    break;
                case GameState.Options:
                    backgroundTexture = backgrounds[2];
                    // Rows 0 and 1 use the wide selector, and the two bottom buttons (2 and 3) use
                    // the small one.
                    if (selection < 2) { selector = selections[2]; }
                    else { selector = selections[0]; }
                    // Options has two stacked rows (0 and 1) above two side-by-side buttons (2 and
                    // 3). This else-if chain lets at most one navigation input act per frame. In
                    // each condition the D-pad edge is enough on its own, but the stick edge also
                    // needs the stick's other axis under 0.25, so a diagonal push is not read as a
                    // straight move.
                    if ((selection == 0 || selection == 1) &&
                        (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadDown) && prevGamePadState1.IsButtonUp(Buttons.DPadDown) ||
                        GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftThumbstickDown) && prevGamePadState1.IsButtonUp(Buttons.LeftThumbstickDown)
                        && Math.Abs(GamePad.GetState(PlayerIndex.One, GamePadDeadZone.Circular).ThumbSticks.Left.X) < 0.25f))
                    {
                        // From row 1 this lands on button 2.
                        selection++;
                        soundBank.PlayCue("menumove");
                    }
                    else if ((selection == 0 || selection == 1) &&
                        (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadUp) && prevGamePadState1.IsButtonUp(Buttons.DPadUp) ||
                        GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftThumbstickUp) && prevGamePadState1.IsButtonUp(Buttons.LeftThumbstickUp)
                        && Math.Abs(GamePad.GetState(PlayerIndex.One, GamePadDeadZone.Circular).ThumbSticks.Left.X) < 0.25f))
                    {
                        // From row 0 this wraps to button 2.
                        selection--;
                        if (selection < 0) { selection = 2; }
                        soundBank.PlayCue("menumove");
                    }
                    else if ((selection == 2 || selection == 3) &&
                        (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadDown) && prevGamePadState1.IsButtonUp(Buttons.DPadDown) ||
                        GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftThumbstickDown) && prevGamePadState1.IsButtonUp(Buttons.LeftThumbstickDown)
                        && Math.Abs(GamePad.GetState(PlayerIndex.One, GamePadDeadZone.Circular).ThumbSticks.Left.X) < 0.25f))
                    {
                        // Down from either bottom button wraps to row 0.
                        selection = 0;
                        soundBank.PlayCue("menumove");
                    }
                    else if ((selection == 2 || selection == 3) &&
                        (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadUp) && prevGamePadState1.IsButtonUp(Buttons.DPadUp) ||
                        GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftThumbstickUp) && prevGamePadState1.IsButtonUp(Buttons.LeftThumbstickUp)
                        && Math.Abs(GamePad.GetState(PlayerIndex.One, GamePadDeadZone.Circular).ThumbSticks.Left.X) < 0.25f))
                    {
                        // Up from either bottom button returns to row 1.
                        selection = 1;
                        soundBank.PlayCue("menumove");
                    }
                    else if (selection == 0 &&
                        (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadRight) && prevGamePadState1.IsButtonUp(Buttons.DPadRight) ||
                        GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftThumbstickRight) && prevGamePadState1.IsButtonUp(Buttons.LeftThumbstickRight)
                        && Math.Abs(GamePad.GetState(PlayerIndex.One, GamePadDeadZone.Circular).ThumbSticks.Left.Y) < 0.25f))
                    {
                        // Right and left on row 0 cycle the arena background through 0..2. The
                        // preview in Draw updates at once, and PreGame and InGame read the value
                        // directly.
                        backgroundSelection = (backgroundSelection + 1) % 3;
                        soundBank.PlayCue("menumove");
                    }
                    else if (selection == 0 &&
                        (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadLeft) && prevGamePadState1.IsButtonUp(Buttons.DPadLeft) ||
                        GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftThumbstickLeft) && prevGamePadState1.IsButtonUp(Buttons.LeftThumbstickLeft)
                        && Math.Abs(GamePad.GetState(PlayerIndex.One, GamePadDeadZone.Circular).ThumbSticks.Left.Y) < 0.25f))
                    {
                        // The same negative-remainder correction as in Menu, so 0 goes to 2.
                        backgroundSelection = (backgroundSelection - 1) % 3;
                        if (backgroundSelection < 0) { backgroundSelection += 3; }
                        soundBank.PlayCue("menumove");
                    }
                    else if (selection == 1 &&
                        (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadRight) && prevGamePadState1.IsButtonUp(Buttons.DPadRight) ||
                        GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftThumbstickRight) && prevGamePadState1.IsButtonUp(Buttons.LeftThumbstickRight)
                        && Math.Abs(GamePad.GetState(PlayerIndex.One, GamePadDeadZone.Circular).ThumbSticks.Left.Y) < 0.25f))
                    {
                        // Wall layout choice 0..2. Unlike the background, it reaches wallLayout
                        // only when Options or MoreOptions is left for Menu.
                        wallsSelection = (wallsSelection + 1) % 3;
                        soundBank.PlayCue("menumove");
                    }
                    else if (selection == 1 &&
                        (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadLeft) && prevGamePadState1.IsButtonUp(Buttons.DPadLeft) ||
                        GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftThumbstickLeft) && prevGamePadState1.IsButtonUp(Buttons.LeftThumbstickLeft)
                        && Math.Abs(GamePad.GetState(PlayerIndex.One, GamePadDeadZone.Circular).ThumbSticks.Left.Y) < 0.25f))
                    {
                        wallsSelection = (wallsSelection - 1) % 3;
                        if (wallsSelection < 0) { wallsSelection += 3; }
                        soundBank.PlayCue("menumove");
                    }
                    else if (selection == 2 &&
                        (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadRight) && prevGamePadState1.IsButtonUp(Buttons.DPadRight) ||
                        GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftThumbstickRight) && prevGamePadState1.IsButtonUp(Buttons.LeftThumbstickRight)
                        && Math.Abs(GamePad.GetState(PlayerIndex.One, GamePadDeadZone.Circular).ThumbSticks.Left.Y) < 0.25f))
                    {
                        // On the bottom buttons, right and left both just toggle between 2 and 3.
                        selection = 3;
                        soundBank.PlayCue("menumove");
                    }
                    else if (selection == 2 &&
                        (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadLeft) && prevGamePadState1.IsButtonUp(Buttons.DPadLeft) ||
                        GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftThumbstickLeft) && prevGamePadState1.IsButtonUp(Buttons.LeftThumbstickLeft)
                        && Math.Abs(GamePad.GetState(PlayerIndex.One, GamePadDeadZone.Circular).ThumbSticks.Left.Y) < 0.25f))
                    {
                        selection = 3;
                        soundBank.PlayCue("menumove");
                    }
                    else if (selection == 3 &&
                        (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadRight) && prevGamePadState1.IsButtonUp(Buttons.DPadRight) ||
                        GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftThumbstickRight) && prevGamePadState1.IsButtonUp(Buttons.LeftThumbstickRight)
                        && Math.Abs(GamePad.GetState(PlayerIndex.One, GamePadDeadZone.Circular).ThumbSticks.Left.Y) < 0.25f))
                    {
                        selection = 2;
                        soundBank.PlayCue("menumove");
                    }
                    else if (selection == 3 &&
                        (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadLeft) && prevGamePadState1.IsButtonUp(Buttons.DPadLeft) ||
                        GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftThumbstickLeft) && prevGamePadState1.IsButtonUp(Buttons.LeftThumbstickLeft)
                        && Math.Abs(GamePad.GetState(PlayerIndex.One, GamePadDeadZone.Circular).ThumbSticks.Left.Y) < 0.25f))
                    {
                        selection = 2;  
                        soundBank.PlayCue("menumove");
                    }

                    // B or Back returns to Menu and commits the wall choice. It is not part of the
                    // else-if chain, so it can fire in the same frame as a move.
                    if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.B) && prevGamePadState1.IsButtonUp(Buttons.B)
                        || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.Back) && prevGamePadState1.IsButtonUp(Buttons.Back))
                    {
                        selection = 0;
                        currentState = GameState.Menu;
                        wallLayout = walls[wallsSelection];
                        soundBank.PlayCue("menuselect");
                    }
                    // The A checks below see selection after any move made this frame.
                    if (selection == 2)
                    {
                        if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.A) && prevGamePadState1.IsButtonUp(Buttons.A))
                        {
                            selection = 0;
                            // Controls later returns here with selection 2, back on its own
                            // button.
                            currentState = GameState.Controls;
                            soundBank.PlayCue("menuselect");
                        }
                    }
                    if (selection == 3)
                    {
                        if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.A) && prevGamePadState1.IsButtonUp(Buttons.A))
                        {
                            selection = 0;
                            // MoreOptions starts on its first row, and its exit goes to Menu, not
                            // back to Options.
                            currentState = GameState.MoreOptions;
                            soundBank.PlayCue("menuselect");
                        }
                    }
                    break;
                case GameState.MoreOptions:
                    // MoreOptions has three rows, judged by the value each changes: 0 tank speed,
                    // 1 bullet speed, 2 energy mode. These checks are separate ifs rather than an
                    // else-if chain, so a row change and a value change can both happen in one
                    // frame.
                    backgroundTexture = backgrounds[13];
                    selector = selections[1];
                    if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadDown) && prevGamePadState1.IsButtonUp(Buttons.DPadDown) ||
                        GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftThumbstickDown) && prevGamePadState1.IsButtonUp(Buttons.LeftThumbstickDown)
                        && Math.Abs(GamePad.GetState(PlayerIndex.One, GamePadDeadZone.Circular).ThumbSticks.Left.X) < 0.25f)
                    {
                        // Up and down wrap over the three rows.
                        selection = (selection + 1) % 3;
                        soundBank.PlayCue("menumove");
                    }
                    if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadUp) && prevGamePadState1.IsButtonUp(Buttons.DPadUp) ||
                        GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftThumbstickUp) && prevGamePadState1.IsButtonUp(Buttons.LeftThumbstickUp)
                        && Math.Abs(GamePad.GetState(PlayerIndex.One, GamePadDeadZone.Circular).ThumbSticks.Left.X) < 0.25f)
                    {
                        selection = (selection - 1) % 3;
                        if (selection < 0) { selection += 3; }
                        soundBank.PlayCue("menumove");
                    }
                    if (selection == 0)
                    {
                        if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadRight) && prevGamePadState1.IsButtonUp(Buttons.DPadRight) ||
                            GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftThumbstickRight) && prevGamePadState1.IsButtonUp(Buttons.LeftThumbstickRight)
                            && Math.Abs(GamePad.GetState(PlayerIndex.One, GamePadDeadZone.Circular).ThumbSticks.Left.Y) < 0.25f)
                        {
                            // Kept at most 4 here and at least 1 below. The move sound still plays
                            // when the value is already at its limit.
                            if (tankSpeed < 4) { tankSpeed++; }
                            soundBank.PlayCue("menumove");
                        }
                    }
                    if (selection == 0)
                    {
                        if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadLeft) && prevGamePadState1.IsButtonUp(Buttons.DPadLeft) ||
                            GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftThumbstickLeft) && prevGamePadState1.IsButtonUp(Buttons.LeftThumbstickLeft)
                            && Math.Abs(GamePad.GetState(PlayerIndex.One, GamePadDeadZone.Circular).ThumbSticks.Left.Y) < 0.25f)
                        {
                            if (tankSpeed > 1) { tankSpeed--; }
                            soundBank.PlayCue("menumove");
                        }
                    }
                    if (selection == 1)
                    {
                        if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadRight) && prevGamePadState1.IsButtonUp(Buttons.DPadRight) ||
                            GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftThumbstickRight) && prevGamePadState1.IsButtonUp(Buttons.LeftThumbstickRight)
                            && Math.Abs(GamePad.GetState(PlayerIndex.One, GamePadDeadZone.Circular).ThumbSticks.Left.Y) < 0.25f)
                        {
                            // Range 3 to 15. Starting from the default 7, eight right presses
                            // reach 15, and further presses change nothing.
                            if (bulletSpeed < 15) { bulletSpeed++; }
                            soundBank.PlayCue("menumove");
                        }
                    }
                    if (selection == 1)
                    {
                        if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadLeft) && prevGamePadState1.IsButtonUp(Buttons.DPadLeft) ||
                            GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftThumbstickLeft) && prevGamePadState1.IsButtonUp(Buttons.LeftThumbstickLeft)
                            && Math.Abs(GamePad.GetState(PlayerIndex.One, GamePadDeadZone.Circular).ThumbSticks.Left.Y) < 0.25f)
                        {
                            if (bulletSpeed > 3) { bulletSpeed--; }
                            soundBank.PlayCue("menumove");
                        }
                    }
                    if (selection == 2)
                    {
                        if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadRight) && prevGamePadState1.IsButtonUp(Buttons.DPadRight) ||
                            GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftThumbstickRight) && prevGamePadState1.IsButtonUp(Buttons.LeftThumbstickRight)
                            && Math.Abs(GamePad.GetState(PlayerIndex.One, GamePadDeadZone.Circular).ThumbSticks.Left.Y) < 0.25f)
                        {
                            // With only two values, right and left both flip between 0 and 1; the
                            // negative fix below mirrors the other wraps.
                            infiniteEnergy = (infiniteEnergy + 1) % 2;
                            soundBank.PlayCue("menumove");
                        }
                    }
                    if (selection == 2)
                    {
                        if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadLeft) && prevGamePadState1.IsButtonUp(Buttons.DPadLeft) ||
                            GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftThumbstickLeft) && prevGamePadState1.IsButtonUp(Buttons.LeftThumbstickLeft)
                            && Math.Abs(GamePad.GetState(PlayerIndex.One, GamePadDeadZone.Circular).ThumbSticks.Left.Y) < 0.25f)
                        {
                            infiniteEnergy = (infiniteEnergy - 1) % 2;
                            if (infiniteEnergy < 0) { infiniteEnergy += 2; }
                            soundBank.PlayCue("menumove");
                        }
                    }
                    // A, B and Back all leave, and the wall layout is committed as in Options.
                    // Values changed here already sit in their fields and take effect at the next
                    // new Tank.
                    if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.B) && prevGamePadState1.IsButtonUp(Buttons.B)
                        || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.A) && prevGamePadState1.IsButtonUp(Buttons.A)
                        || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.Back) && prevGamePadState1.IsButtonUp(Buttons.Back))
                    {
                        selection = 0;
                        currentState = GameState.Menu;
                        wallLayout = walls[wallsSelection];
                        soundBank.PlayCue("menuselect");
                    }
                    break;
                case GameState.Controls:
                    // Controls shows a static screen, and A, B and Back all go back.
                    backgroundTexture = backgrounds[14];
                    if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.B) && prevGamePadState1.IsButtonUp(Buttons.B)
                        || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.A) && prevGamePadState1.IsButtonUp(Buttons.A)
                        || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.Back) && prevGamePadState1.IsButtonUp(Buttons.Back))
                    {
                        // Returns with the Controls button highlighted.
                        selection = 2;
                        currentState = GameState.Options;
                        soundBank.PlayCue("menuselect");
                    }
                    break;
                case GameState.PreGame:
                    // Arena background 7, 8 or 9 follows backgroundSelection.
                    backgroundTexture = backgrounds[7 + backgroundSelection];
                    endTime -= gameTime.ElapsedGameTime.Milliseconds;
                    
                    // Stop is called on every countdown frame, so no music plays until the new cue
                    // starts when the count ends.
                    backgroundCue.Stop(AudioStopOptions.Immediate);
                    // A tick plays on the frame endTime crosses a whole second. At 16 ms per
                    // frame, endTime drops from 2010 to 1994; 1994 < 2000 and 1994 + 16 = 2010 >
                    // 2000, so the second tick sounds. The third tick follows at the 1000
                    // crossing.
                    if ((endTime < 2000 && endTime + gameTime.ElapsedGameTime.Milliseconds > 2000) ||
                        (endTime < 1000 && endTime + gameTime.ElapsedGameTime.Milliseconds > 1000))
                    {

                        soundBank.PlayCue("countdowntick");
                    }
                    // Once endTime is below zero the fight starts, and -1000 puts endTime back to
                    // its idle marker for InGame.
                    if (endTime < 0) {
                        currentState = GameState.InGame;
                        // A double knock-out only speaks for the round in which it happened.
                        annihilated = false;
                        endTime = -1000;
                        soundBank.PlayCue("countdownend");
                        // A stopped XACT cue cannot be played again, so a fresh cue is fetched
                        // from the sound bank before each battle, and the old one is released.
                        backgroundCue.Dispose();
                        backgroundCue = soundBank.GetCue("background");
                        backgroundCue.Play();
                    }
                    break;
                case GameState.InGame:
                    // The same arena background as the countdown.
                    backgroundTexture = backgrounds[7 + backgroundSelection];
                    IsMouseVisible = true;
                    // winner is refreshed only while both tanks are alive, so after a knock-out it
                    // keeps the margin from the last frame before it. A lead needs a gap of more
                    // than 2: health 6 against 3 gives 1, and 5 against 3 gives 0.
                    if (player1.health > 0 && player2.health > 0)
                    {
                        if (player1.health > player2.health + 2)
                        {
                            winner = 1;
                        }
                        else if (player2.health > player1.health + 2)
                        {
                            winner = 2;
                        }
                        else
                        {
                            winner = 0;
                        }
                    }

                    // Each tank moves with its live pad state and the snapshot from the previous
                    // frame.
                    player1.move(GamePad.GetState(PlayerIndex.One, GamePadDeadZone.Circular), prevGamePadState1, gameTime.ElapsedGameTime.Milliseconds, PlayerIndex.One, soundBank);
                    player2.move(GamePad.GetState(PlayerIndex.Two, GamePadDeadZone.Circular), prevGamePadState2, gameTime.ElapsedGameTime.Milliseconds, PlayerIndex.Two, soundBank);

                    // A single call per frame, made on player one, receives player two, the wall
                    // layout and both live pad states.
                    player1.checkCollisions(player2, wallLayout, GamePad.GetState(PlayerIndex.One, GamePadDeadZone.Circular), GamePad.GetState(PlayerIndex.Two, GamePadDeadZone.Circular), soundBank);

                    // A bullet whose Move returns true is removed. Stepping i back after RemoveAt
                    // makes the loop revisit the slot the next bullet shifted into: with three
                    // bullets, removing index 1 moves the old index 2 to 1, and that bullet is
                    // still moved in this pass.
                    for (int i = 0; i < player1.bullets.Count; i++)
                    {
                        if (player1.bullets[i].Move(wallLayout, soundBank)) { player1.bullets.RemoveAt(i); i--; }
                    }
                    for (int i = 0; i < player2.bullets.Count; i++)
                    {
                        if (player2.bullets[i].Move(wallLayout, soundBank)) { player2.bullets.RemoveAt(i); i--; }
                    }
                    // The first frame either tank is at zero or below, a 3000 ms delay starts and
                    // the music is cut. The endTime <= 0 test stops the delay restarting on later
                    // frames, because endTime stays positive while it counts.
                    if (player1.health <= 0 || player2.health <= 0)
                    {
                        if(endTime <= 0) { endTime = 3000; backgroundCue.Stop(AudioStopOptions.Immediate); }
                    }
                    // Only a running delay is counted down; the idle -1000 stays put.
                    if (endTime > 0)
                    {
                        endTime -= gameTime.ElapsedGameTime.Milliseconds;
                    }
                    // The -1000 test tells the idle marker apart from a finished delay. With 10 ms
                    // left and a 16 ms frame, endTime becomes -6 and the result screen opens in
                    // that same Update.
                    if (endTime <= 0 && endTime != -1000)
                    {
                        currentState = GameState.GameOver;
                        // The result screen opens on its left choice.
                        selection = 0;
                    }
                    // annihilated is cleared when the next battle starts. While true, GameOver picks
                    // its screen from the winner margin rather than comparing the final health values.
                    if (player1.health == 0 && player2.health == 0)
                    {
                        annihilated = true;
                    }
                    break;
                case GameState.GameOver:
                    // Music is kept stopped on every frame of the result screen.
                    backgroundCue.Stop(AudioStopOptions.Immediate);
                    selector = selections[0];
                    // Outside a double knock-out the screen follows final health: background 4
                    // when player one has more, 5 when player two has more, and 6 when they are
                    // equal.
                    if (annihilated)
                    {
                        // winner holds the margin from the last frame both tanks were alive: 0
                        // shows the tie screen 6, and 1 and 2 show screens 4 and 5.
                        if (winner == 0)            { backgroundTexture = backgrounds[6]; }
                        else if (winner == 1)       { backgroundTexture = backgrounds[4]; }
                        else if (winner == 2)       { backgroundTexture = backgrounds[5]; }
                        // endTime goes back to its idle marker; a rematch sets it again.
                        endTime = -1000;
                    }
                    else if (player1.health > player2.health)
                    {
                        backgroundTexture = backgrounds[4];
                    }
                    else if (player2.health > player1.health)
                    {
                        backgroundTexture = backgrounds[5];
                    }
                    else
                    {
                        backgroundTexture = backgrounds[6];
                    }
                    // Right, by stick or D-pad, moves only from the left choice and left only from
                    // the right one.
                    if ((GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftThumbstickRight) && prevGamePadState1.IsButtonUp(Buttons.LeftThumbstickRight) ||
                        GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadRight) && prevGamePadState1.IsButtonUp(Buttons.DPadRight)) 
                        && selection == 0)
                    {
                        selection = (selection + 1) % 2;
                        soundBank.PlayCue("menumove");
                    }
                    if ((GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftThumbstickLeft) && prevGamePadState1.IsButtonUp(Buttons.LeftThumbstickLeft) ||
                        GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadLeft) && prevGamePadState1.IsButtonUp(Buttons.DPadLeft)) 
                        && selection == 1)
                    {
                        selection = (selection - 1) % 2;
                        if (selection < 0) { selection += 2; }
                        soundBank.PlayCue("menumove");
                    }
                    if (selection == 0)
                    {
                        // Rematch: fresh tanks with the current settings and a new countdown. The
                        // break skips the check for the other choice.
                        if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.A) && prevGamePadState1.IsButtonUp(Buttons.A))
                        {
                            currentState = GameState.PreGame;
                            endTime = 2999;
                            soundBank.PlayCue("countdowntick");
                            
                            player1 = new Tank(tankTexture, bulletTexture, tankSpeed, bulletSpeed, infiniteEnergy, 64, 0, new Vector2(screenSize.X / 8, screenSize.Y / 2),
                                Vector2.Zero, screenSize);

                            player2 = new Tank(antiTankTexture, antiBulletTexture, tankSpeed, bulletSpeed, infiniteEnergy, 64, (float)Math.PI,
                                new Vector2(screenSize.X * 7 / 8, screenSize.Y / 2),
                                Vector2.Zero, screenSize);
                            break;
                        }
                    }
                    if (selection == 1)
                    {
                        if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.A) && prevGamePadState1.IsButtonUp(Buttons.A))
                        {
                            // Restores the constructor defaults and the background and wall
                            // choices, then returns to the title.
                            tankSpeed = 2;
                            bulletSpeed = 7;
                            infiniteEnergy = 1;
                            wallsSelection = 0;
                            // wallLayout has to be reset along with wallsSelection, because the
                            // battle reads the list and not the index.
                            wallLayout = walls[wallsSelection];
                            backgroundSelection = 0;
                            currentState = GameState.Title;
                            soundBank.PlayCue("menuselect");
                        }
                    }
                    break;
            }
            // The snapshots are taken after all input has been handled, using the circular dead
            // zone, and serve as the previous state in the next Update.
            prevGamePadState1 = GamePad.GetState(PlayerIndex.One, GamePadDeadZone.Circular);
            prevGamePadState2 = GamePad.GetState(PlayerIndex.Two, GamePadDeadZone.Circular);
            // The audio engine finishes the cues played and stopped this frame.
            audioEngine.Update();
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Clears to black; everything after this goes through one sprite batch.
            GraphicsDevice.Clear(Color.Black);
            
            // FrontToBack sorts sprites by ascending layer depth, so depth 0 is drawn first and
            // depth 1 last, on top. That is why each case can issue its full-screen background at
            // depth 0 at the end and still have it appear beneath cursors, previews and units.
            spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend);
            switch (currentState)
            {
                case GameState.Title:
                    // Title draws only its background.
                    spriteBatch.Draw(backgroundTexture, Vector2.Zero, new Rectangle(0, 0, (int)screenSize.X, (int)screenSize.Y), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                    break;

                case GameState.Menu:
                    // Selector positions for the three menu items; the source rectangle is 500 by
                    // 300.
                    if (selection == 0)     { spriteBatch.Draw(selector, new Vector2(693, 435), new Rectangle(0, 0, 500, 300), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                    else if (selection == 1){ spriteBatch.Draw(selector, new Vector2(777, 498), new Rectangle(0, 0, 500, 300), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                    else if (selection == 2){ spriteBatch.Draw(selector, new Vector2(847, 555), new Rectangle(0, 0, 500, 300), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                    spriteBatch.Draw(backgroundTexture, Vector2.Zero, new Rectangle(0, 0, (int)screenSize.X, (int)screenSize.Y), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                    break;

                case GameState.Options:
                    if (selection < 2) {
                        // Rows 0 and 1 put the wide selector at y 60 and 330, from selection * 270
                        // + 60.
                        spriteBatch.Draw(selector, new Vector2(150, selection * 270 + 60), new Rectangle(0, 0, 1020, 300), 
                            Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f); 
                    }
                    else {
                        // Buttons 2 and 3 put the small selector at x 325 and 717, scaled by 1.15.
                        spriteBatch.Draw(selector, new Vector2(325 + (selection - 2) * 392, 640), new Rectangle(0, 0, 325, 75), 
                            Color.White, 0, Vector2.Zero, 1.15f, SpriteEffects.None, 0.5f); 
                    }
                   
                    // Previews of the chosen arena and wall layout: the 1280 by 720 source at
                    // scale 0.35 becomes 448 by 252 on screen, above the background.
                    spriteBatch.Draw(backgrounds[7 + backgroundSelection], new Vector2(675, 85), new Rectangle(0, 0, 1280, 720), Color.White, 0, Vector2.Zero, .35f, SpriteEffects.None, 1f);
                    spriteBatch.Draw(backgrounds[10 + wallsSelection], new Vector2(675, 365), new Rectangle(0, 0, 1280, 720), Color.White, 0, Vector2.Zero, .35f, SpriteEffects.None, 1f);
                    spriteBatch.Draw(backgroundTexture, Vector2.Zero, new Rectangle(0, 0, (int)screenSize.X, (int)screenSize.Y), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                    
                    break;

                case GameState.MoreOptions:

                    // Row selectors for tank speed, bullet speed and energy mode; the third is
                    // scaled by 1.1.
                    if (selection == 0)     { spriteBatch.Draw(selector, new Vector2(85, 115), new Rectangle(0, 0, 325, 75), 
                        Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f); }
                    if (selection == 1)     { spriteBatch.Draw(selector, new Vector2(113, 255), new Rectangle(0, 0, 325, 75), 
                        Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f); }
                    if (selection == 2)     { spriteBatch.Draw(selector, new Vector2(245, 411), new Rectangle(0, 0, 325, 75), 
                        Color.White, 0, Vector2.Zero, 1.1f, SpriteEffects.None, 0.5f); }
                    // Slider x grows 130 pixels per tank-speed step from 627, so speeds 1..4 map
                    // to 627..1017. Bullet speeds 3..15 move 32 pixels per step, spanning
                    // 627..1011, and the default 7 sits at 755.
                    spriteBatch.Draw(slider, new Vector2(627 + (tankSpeed - 1) * 130, 137), new Rectangle(0, 0, 24, 50),
                        Color.White, 0, Vector2.Zero, .5f, SpriteEffects.None, 1);
                    spriteBatch.Draw(slider, new Vector2(627 + (bulletSpeed - 3) * 32, 276), new Rectangle(0, 0, 24, 50),
                        Color.White, 0, Vector2.Zero, .5f, SpriteEffects.None, 1);
                    // infiniteEnergy 0 draws the yes texture and 1 draws the no texture; no other
                    // value draws either.
                    if (infiniteEnergy == 0) {
                        spriteBatch.Draw(yes, new Vector2(800, 432), new Rectangle(0, 0, 150, 60), 
                            Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1); 
                    }
                    else if (infiniteEnergy == 1) {
                        spriteBatch.Draw(no, new Vector2(800, 432), new Rectangle(0, 0, 150, 60), 
                            Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1); 
                    }
                    spriteBatch.Draw(backgroundTexture, Vector2.Zero, new Rectangle(0, 0, (int)screenSize.X, (int)screenSize.Y), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                    break;

                case GameState.Controls:

                    spriteBatch.Draw(backgroundTexture, Vector2.Zero, new Rectangle(0, 0, (int)screenSize.X, (int)screenSize.Y), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                    break;

                case GameState.PreGame:
                    // (int)endTime / 1000 is integer division: 2999 to 2000 show countdown[2],
                    // 1999 to 1000 show countdown[1], and lower values show countdown[0]. Update
                    // has already switched state once endTime goes negative, so the index does not
                    // drop below 0.
                    spriteBatch.Draw(countdown[(int)endTime / 1000], new Vector2(512, 282), new Rectangle(0, 0, 256, 256), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    // The energy bar is energy / 1000 * 500 pixels wide, so 1000 fills 500 pixels
                    // and 400 gives 200.
                    spriteBatch.Draw(energies, new Vector2(25, 25), new Rectangle(0, 0, (int)(player1.energy / 1000.0 * 500), 50), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    // Player two's bar is right-aligned to x 1255. With width 200 it starts at
                    // 1055, and the source rectangle starts at the same x, so it shows the
                    // matching right-hand slice of the texture.
                    spriteBatch.Draw(energies, new Vector2(1255 - (int)(player2.energy / 1000.0 * 500), 25), 
                        new Rectangle(1255 - (int)(player2.energy / 1000.0 * 500), 0, (int)(player2.energy / 1000.0 * 500), 50), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    // During the countdown, icons and tanks turn with the right stick: the angle
                    // is atan2 of the stick, negated because screen y grows downward, and an idle
                    // stick gives 0. The source frame comes from health, with (8 - health) % 3
                    // columns and (8 - health) / 3 rows of 65 pixels, so health 8 uses (0, 0) and
                    // health 5 uses (0, 65).
                    spriteBatch.Draw(player1.texture, new Vector2(582, 50), 
                        new Rectangle((8 - player1.health) % 3 * 65, (8 - player1.health) / 3 * 65, 64, 64), Color.White, 
                        (float)-Math.Atan2(GamePad.GetState(PlayerIndex.One, GamePadDeadZone.Circular).ThumbSticks.Right.Y,
                        GamePad.GetState(PlayerIndex.One, GamePadDeadZone.Circular).ThumbSticks.Right.X), new Vector2(player1.size / 2, player1.size / 2), 1, SpriteEffects.None, 0.75f);
                    // Player two's icon sits at x 698, next to player one's at 582.
                    spriteBatch.Draw(player2.texture, new Vector2(698, 50), 
                        new Rectangle((8 - player2.health) % 3 * 65, (8 - player2.health) / 3 * 65, 64, 64), Color.White, 
                        (float)-Math.Atan2(GamePad.GetState(PlayerIndex.Two, GamePadDeadZone.Circular).ThumbSticks.Right.Y, 
                        GamePad.GetState(PlayerIndex.Two, GamePadDeadZone.Circular).ThumbSticks.Right.X), new Vector2(player2.size / 2, player2.size / 2), 1, SpriteEffects.None, 0.75f);
                    // Black top strip at depth 0.01, above the background and below the bars and
                    // icons.
                    spriteBatch.Draw(hud, new Vector2(0, 0), new Rectangle(0, 0, 1280, 100), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.01f);
                    // Tanks at their start positions, rotated about their centre (size / 2) by the
                    // same stick angle as their icons.
                    spriteBatch.Draw(player1.texture, player1.position,
                            new Rectangle((8 - player1.health) % 3 * 65, (8 - player1.health) / 3 * 65, 64, 64), Color.White,
                            (float)-Math.Atan2(GamePad.GetState(PlayerIndex.One, GamePadDeadZone.Circular).ThumbSticks.Right.Y, GamePad.GetState(PlayerIndex.One, GamePadDeadZone.Circular).ThumbSticks.Right.X),
                            new Vector2(player1.size / 2, player1.size / 2), 1, SpriteEffects.None, 0.75f);
                    spriteBatch.Draw(player2.texture, player2.position, new Rectangle((8 - player2.health) % 3 * 65, (8 - player2.health) / 3 * 65, 64, 64), Color.White,
                        (float)-Math.Atan2(GamePad.GetState(PlayerIndex.Two, GamePadDeadZone.Circular).ThumbSticks.Right.Y, GamePad.GetState(PlayerIndex.Two, GamePadDeadZone.Circular).ThumbSticks.Right.X), 
                        new Vector2(player2.size / 2, player2.size / 2), 1, SpriteEffects.None, 0.75f);
                    // Each wall's source rectangle starts at the wall's own screen position, so it
                    // shows the region of the wall texture at the same coordinates.
                    foreach (Wall w in wallLayout)
                    {
                        spriteBatch.Draw(w.texture, w.position, new Rectangle((int)w.position.X, (int)w.position.Y, w.shape.Width, w.shape.Height), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.95f);
                    }
                    // The aimer appears while the left trigger is held and sits up to 350 pixels
                    // along the tank's facing. (cos r, -sin r) uses the same flipped y as the
                    // drawn rotation, so a half-pulled trigger places it 175 pixels ahead.
                    if (GamePad.GetState(PlayerIndex.One).Triggers.Left > 0)    {   spriteBatch.Draw(tankAimer, player1.position + (GamePad.GetState(PlayerIndex.One).Triggers.Left * 350 * new Vector2((float)Math.Cos(player1.rotation), -(float)Math.Sin(player1.rotation))), new Rectangle(0, 0, 32, 32), Color.White, 0, new Vector2(0, 16), 1, SpriteEffects.None, 1);   }
                    if (GamePad.GetState(PlayerIndex.Two).Triggers.Left > 0)    {   spriteBatch.Draw(antiTankAimer, player2.position + (GamePad.GetState(PlayerIndex.Two).Triggers.Left * 350 * new Vector2((float)Math.Cos(player2.rotation), -(float)Math.Sin(player2.rotation))), new Rectangle(0, 0, 32, 32), Color.White, 0, new Vector2(0, 16), 1, SpriteEffects.None, 1);   }
                    spriteBatch.Draw(backgroundTexture, Vector2.Zero, new Rectangle(0, 0, (int)screenSize.X, (int)screenSize.Y), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                    break;

                case GameState.InGame:

                    //HUD
                    spriteBatch.Draw(energies, new Vector2(25, 25), new Rectangle(0, 0, (int)(player1.energy / 1000.0 * 500), 50), 
                        Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    spriteBatch.Draw(energies, new Vector2(1255 - (int)(player2.energy / 1000.0 * 500), 25),

                        new Rectangle(1255 - (int)(player2.energy / 1000.0 * 500), 0, (int)(player2.energy / 1000.0 * 500), 50), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    // Dead tanks are not drawn. A tank uses the neutrino sprite while its neutrino
                    // flag is set or neutrinosafety is not -1; otherwise it uses the opponent's
                    // texture if the opponent is entangled; otherwise it uses its own. The frame
                    // always follows the tank's own health.
                    if (player1.health > 0)
                    {
                        if (player1.neutrino || player1.neutrinosafety != -1)
                        {

                            spriteBatch.Draw(neutrinoTexture, new Vector2(582, 50),
                                    new Rectangle((8 - player1.health) % 3 * 65, (8 - player1.health) / 3 * 65, 64, 64), Color.White,
                                    -player1.rotation,
                                    new Vector2(player1.size / 2, player1.size / 2), 1, SpriteEffects.None, 0.75f);
                        }
                        else if(player2.entangled)
                        {
                            spriteBatch.Draw(player2.texture, new Vector2(582, 50),
                                    new Rectangle((8 - player1.health) % 3 * 65, (8 - player1.health) / 3 * 65, 64, 64), Color.White, 
                                    -player1.rotation, 
                                    new Vector2(player1.size / 2, player1.size / 2), 1, SpriteEffects.None, 0.75f);

                        }
                        else
                        {

                            spriteBatch.Draw(player1.texture, new Vector2(582, 50),
                                    new Rectangle((8 - player1.health) % 3 * 65, (8 - player1.health) / 3 * 65, 64, 64), Color.White, -player1.rotation, new Vector2(player1.size / 2, player1.size / 2), 1, SpriteEffects.None, 0.75f);
                        }
                    }
                    // Player two's icon uses the same choice, checking player one's entangled
                    // flag.
                    if (player2.health > 0)
                    {
                        if (player2.neutrino || player2.neutrinosafety != -1)
                        {
                            spriteBatch.Draw(neutrinoTexture, new Vector2(698, 50),
                                    new Rectangle((8 - player2.health) % 3 * 65, (8 - player2.health) / 3 * 65, 64, 64), Color.White,
                                    -player2.rotation,
                                    new Vector2(player2.size / 2, player2.size / 2), 1, SpriteEffects.None, 0.75f);
                        }
                        else if (player1.entangled)
                        {
                            spriteBatch.Draw(player1.texture, new Vector2(698, 50),
                                    new Rectangle((8 - player2.health) % 3 * 65, (8 - player2.health) / 3 * 65, 64, 64),
                                    Color.White, -player2.rotation, new Vector2(player2.size / 2, player2.size / 2), 1, SpriteEffects.None, 0.75f);
                        }
                        else
                        {
                            spriteBatch.Draw(player2.texture, new Vector2(698, 50),
                                    new Rectangle((8 - player2.health) % 3 * 65, (8 - player2.health) / 3 * 65, 64, 64),
                                    Color.White, -player2.rotation, new Vector2(player2.size / 2, player2.size / 2), 1, SpriteEffects.None, 0.75f);

                        }
                    }
                    // The same black strip as during the countdown.
                    spriteBatch.Draw(hud, new Vector2(0, 0), new Rectangle(0, 0, 1280, 100), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.01f);

                    
                    // Tanks on the field use the same texture choice as their icons, at depth
                    // 0.75, below the walls at 0.95 and the bullets at 1.
                    if (player1.health > 0)
                    {
                        if (player1.neutrino || player1.neutrinosafety != -1)
                        {

                            spriteBatch.Draw(neutrinoTexture, player1.position,
                                    new Rectangle((8 - player1.health) % 3 * 65, (8 - player1.health) / 3 * 65, 64, 64), Color.White,
                                    -player1.rotation,
                                    new Vector2(player1.size / 2, player1.size / 2), 1, SpriteEffects.None, 0.75f);
                        }
                        else if (player2.entangled)
                        {
                            spriteBatch.Draw(player2.texture, player1.position,
                                    new Rectangle((8 - player1.health) % 3 * 65, (8 - player1.health) / 3 * 65, 64, 64), Color.White,
                                    -player1.rotation, new Vector2(player1.size / 2, player1.size / 2), 1, SpriteEffects.None, 0.75f);
                        }
                        else
                        {
                            spriteBatch.Draw(player1.texture, player1.position,
                                    new Rectangle((8 - player1.health) % 3 * 65, (8 - player1.health) / 3 * 65, 64, 64), Color.White, 
                                    -player1.rotation, new Vector2(player1.size / 2, player1.size / 2), 1, SpriteEffects.None, 0.75f);
                        }
                    }
                    if (player2.health > 0)
                    {
                        if (player2.neutrino || player2.neutrinosafety != -1)
                        {
                            spriteBatch.Draw(neutrinoTexture, player2.position,
                                    new Rectangle((8 - player2.health) % 3 * 65, (8 - player2.health) / 3 * 65, 64, 64), Color.White,
                                    -player2.rotation,
                                    new Vector2(player2.size / 2, player2.size / 2), 1, SpriteEffects.None, 0.75f);
                        }
                        else if (player1.entangled)
                        {
                            spriteBatch.Draw(player1.texture, player2.position,
                                    new Rectangle((8 - player2.health) % 3 * 65, (8 - player2.health) / 3 * 65, 64, 64),
                                    Color.White, -player2.rotation, new Vector2(player2.size / 2, player2.size / 2), 1, SpriteEffects.None, 0.75f);

                        }
                        else
                        {
                            spriteBatch.Draw(player2.texture, player2.position,
                                    new Rectangle((8 - player2.health) % 3 * 65, (8 - player2.health) / 3 * 65, 64, 64), Color.White,
                                    -player2.rotation, new Vector2(player2.size / 2, player2.size / 2), 1, SpriteEffects.None, 0.75f);
                        }
                    }
                    foreach(Wall w in wallLayout)
                    {
                        spriteBatch.Draw(w.texture, w.position, new Rectangle((int)w.position.X, (int)w.position.Y, w.shape.Width, w.shape.Height), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.95f);
                    }
                    // A neutrino bullet swaps its texture for a 20 by 20 frame of the neutrino
                    // bullet sheet, at (0, 0) for player one and (20, 20) for player two. Other
                    // bullets use their own texture and shape.
                    foreach (Bullet b in player1.bullets)
                    {
                        if (b.neutrino)
                        {
                            spriteBatch.Draw(neutrinoBulletTexture, b.position, new Rectangle(0, 0, 20, 20), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                        }
                        else
                        {
                            spriteBatch.Draw(b.texture, b.position, b.shape, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                        }
                    }
                    foreach (Bullet b in player2.bullets)
                    {
                        if (b.neutrino)
                        {
                            spriteBatch.Draw(neutrinoBulletTexture, b.position, new Rectangle(20, 20, 20, 20), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                        }
                        else
                        {
                            spriteBatch.Draw(b.texture, b.position, b.shape, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                        }
                    }
                    // The same aimer as during the countdown, now following each tank's current
                    // rotation.
                    if (GamePad.GetState(PlayerIndex.One).Triggers.Left > 0)    {   spriteBatch.Draw(tankAimer, player1.position + (GamePad.GetState(PlayerIndex.One).Triggers.Left * 350 * new Vector2((float)Math.Cos(player1.rotation), -(float)Math.Sin(player1.rotation))), new Rectangle(0, 0, 32, 32), Color.White, 0, new Vector2(0, 16), 1, SpriteEffects.None, 1);   }
                    if (GamePad.GetState(PlayerIndex.Two).Triggers.Left > 0)    {   spriteBatch.Draw(antiTankAimer, player2.position + (GamePad.GetState(PlayerIndex.Two).Triggers.Left * 350 * new Vector2((float)Math.Cos(player2.rotation), -(float)Math.Sin(player2.rotation))), new Rectangle(0, 0, 32, 32), Color.White, 0, new Vector2(0, 16), 1, SpriteEffects.None, 1);   }
                    spriteBatch.Draw(backgroundTexture, Vector2.Zero, new Rectangle(0, 0, (int)screenSize.X, (int)screenSize.Y), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                    break;

                case GameState.GameOver:
                    // The selector sits at x 228 for the rematch choice and at 816 for the return
                    // to the title.
                    spriteBatch.Draw(selector, new Vector2(228 + selection * 588, 372), new Rectangle(0, 0, 200, 100), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    spriteBatch.Draw(backgroundTexture, Vector2.Zero, new Rectangle(0, 0, (int)screenSize.X, (int)screenSize.Y), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                    break;
            }
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
