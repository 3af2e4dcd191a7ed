using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

// Each test runs a whole Game on its own loop, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TorroRel
{
    /// <summary>
    /// Runs a game through its own loop as its start does, with the stand-in pads, taking one
    /// step of a script after each frame's Update; a step that yields a sequence runs that
    /// sequence first. The game ends when the script ends. Grab reads the next frame drawn.
    /// </summary>
    class Script : DrawableGameComponent
    {
        readonly Stack<IEnumerator> steps = new Stack<IEnumerator>();
        readonly int maxFrames;
        public readonly StandInPads pads;
        public int frames, draws;
        bool grab;
        Color[] screen;

        Script(Game game, Func<Script, IEnumerable> script, int max)
            : base(game)
        {
            pads = new StandInPads(game, false);
            steps.Push(script(this).GetEnumerator());
            maxFrames = max;
        }

        public override void Update(GameTime gameTime)
        {
            if (++frames > maxFrames)
                throw new TimeoutException("The script did not end within " + maxFrames + " frames");
            while (steps.Count > 0)
            {
                if (!steps.Peek().MoveNext())
                    steps.Pop();
                else if (steps.Peek().Current is IEnumerable inner)
                    steps.Push(inner.GetEnumerator());
                else
                    return;
            }
            Game.Exit();
        }

        public override void Draw(GameTime gameTime)
        {
            if (grab)
            {
                screen = new Color[1280 * 720];
                GraphicsDevice.GetBackBufferData(screen);
                grab = false;
            }
            draws++;
        }

        public static Script Run(Game game, Func<Script, IEnumerable> script, int maxFrames = 1500)
        {
            Script runner = new Script(game, script, maxFrames);
            game.Components.Add(runner.pads);
            game.Components.Add(runner);
            game.Run();
            return runner;
        }

        /// <summary>
        /// Presses a control of player one's pad (or the given pad) for one frame, and lets the
        /// game read its release.
        /// </summary>
        public IEnumerable Press(Buttons control, PlayerIndex player = PlayerIndex.One)
        {
            pads.Set(player, control, true);
            yield return null;
            pads.Set(player, control, false);
            yield return null;
        }

        public IEnumerable Hold(Buttons control, int count, PlayerIndex player = PlayerIndex.One)
        {
            pads.Set(player, control, true);
            for (int i = 0; i < count; i++)
                yield return null;
            pads.Set(player, control, false);
        }

        /// <summary>
        /// Starts a match from the title on the chosen settings and waits for the battle.
        /// </summary>
        public IEnumerable Play()
        {
            yield return Press(Buttons.Start);
            yield return Press(Buttons.A);
            yield return Until(() => state == "InGame");
        }

        /// <summary>
        /// Fires the given tank's pad whenever it can, until the other tank is out of health.
        /// </summary>
        public IEnumerable ShootDown(PlayerIndex player, Tank shooter, Tank target)
        {
            int wait = 0;
            while (target.health > 0)
            {
                bool fire = wait-- <= 0 && shooter.energy > shooter.bulletCost;
                pads.Set(player, Buttons.RightTrigger, fire);
                if (fire)
                    wait = 8;
                yield return null;
            }
            pads.Set(player, Buttons.RightTrigger, false);
        }

        public IEnumerable Grab()
        {
            grab = true;
            while (grab)
                yield return null;
        }

        public Color Pixel(int x, int y)
        {
            return screen[y * 1280 + x];
        }

        public static IEnumerable Until(Func<bool> done)
        {
            while (!done())
                yield return null;
        }

        public string state
        {
            get { return Field<object>(Game, "currentState").ToString(); }
        }

        /// <summary>
        /// Reads one of an object's fields, private ones included.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>
        /// The colour of a texture's first pixel; the placeholder art is one flat colour a file.
        /// </summary>
        public static Color Colour(Texture2D texture)
        {
            Color[] pixel = new Color[1];
            texture.GetData(0, new Rectangle(0, 0, 1, 1), pixel, 0, 1);
            return pixel[0];
        }
    }
}
