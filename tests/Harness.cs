using System;
using System.Collections;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

// Each test runs a whole Game on its own loop, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TorroRel
{
    /// <summary>
    /// Runs a game through its own loop as its start does, taking one step of a script after
    /// each frame's Update, and ends the game when the script ends. It also reads the centre
    /// pixel of each frame the game draws.
    /// </summary>
    class Script : DrawableGameComponent
    {
        readonly IEnumerator steps;
        readonly int maxFrames;
        public int frames, draws;
        public Color centre;

        Script(Game game, Func<Script, IEnumerable> script, int max)
            : base(game)
        {
            steps = script(this).GetEnumerator();
            maxFrames = max;
        }

        public override void Update(GameTime gameTime)
        {
            if (++frames > maxFrames)
                throw new TimeoutException("The script did not end within " + maxFrames + " frames");
            if (!steps.MoveNext())
                Game.Exit();
        }

        public override void Draw(GameTime gameTime)
        {
            Color[] pixel = new Color[1];
            GraphicsDevice.GetBackBufferData(new Rectangle(640, 360, 1, 1), pixel, 0, 1);
            centre = pixel[0];
            draws++;
        }

        public static Script Run(Game game, Func<Script, IEnumerable> script, int maxFrames = 1200)
        {
            Script runner = new Script(game, script, maxFrames);
            game.Components.Add(runner);
            game.Run();
            return runner;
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
