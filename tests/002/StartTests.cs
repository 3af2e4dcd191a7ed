using System.Collections;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace TorroRel
{
    public class StartTests
    {
        [Fact]
        public void LoadsItsContentAndDrawsTheTitleScreen()
        {
            Game1 game = new Game1();
            Script run = Script.Run(game, Title);

            Assert.True(run.draws >= 5);
            Assert.Equal(1280, game.GraphicsDevice.PresentationParameters.BackBufferWidth);
            Assert.Equal(720, game.GraphicsDevice.PresentationParameters.BackBufferHeight);
            Assert.Equal("Title", Script.Field<object>(game, "currentState").ToString());
            Texture2D splash = Script.Field<Texture2D[]>(game, "backgrounds")[0];
            Assert.Equal(Script.Colour(splash), run.Pixel(640, 360));
        }

        static IEnumerable Title(Script run)
        {
            while (run.draws < 5)
                yield return null;
            yield return run.Grab();
        }
    }
}
