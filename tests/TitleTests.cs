/*
 * Runs Game1 under Script.Run with an iterator script whose yields pace each test against the
 * game. The first test waits for five draws, grabs the screen, then checks the back buffer size,
 * the state and the centre pixel. The second presses buttons one at a time and checks the menu
 * state and cursor after each, so every check runs only once the script is resumed past the press
 * before it.
 */
using System.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace TorroRel
{
    /// <summary>
    /// The start and the title menu, the same in both programs: each test project compiles this
    /// file against its own Game1.
    /// </summary>
    public class TitleTests
    {
        [Fact]
        public void LoadsItsContentAndDrawsTheTitleScreen()
        {
            Game1 game = new Game1();
            // Script.Run returns the Script whose draws, state and Pixel are read below, after
            // Title has finished.
            Script run = Script.Run(game, Title);

            Assert.True(run.draws >= 5);
            Assert.Equal(1280, game.GraphicsDevice.PresentationParameters.BackBufferWidth);
            Assert.Equal(720, game.GraphicsDevice.PresentationParameters.BackBufferHeight);
            Assert.Equal("Title", run.state);
            Texture2D splash = Script.Field<Texture2D[]>(game, "backgrounds")[0];
            // 640,360 is the centre of the 1280 by 720 buffer, so the first background must cover
            // the middle of the title screen.
            Assert.Equal(Script.Colour(splash), run.Pixel(640, 360));
        }

        static IEnumerable Title(Script run)
        {
            // Yielding null takes no action until the fifth draw, so the grab comes last.
            while (run.draws < 5)
                yield return null;
            yield return run.Grab();
        }

        [Fact]
        public void TitleMenuCursorAndExit()
        {
            Game1 game = new Game1();
            Script.Run(game, Steps);

            IEnumerable Steps(Script s)
            {
                yield return s.Press(Buttons.A);
                Assert.Equal("Menu", s.state);
                Assert.Equal(0, Script.Field<int>(game, "selection"));
                yield return s.Press(Buttons.B);
                Assert.Equal("Title", s.state);
                yield return s.Press(Buttons.Start);
                Assert.Equal("Menu", s.state);
                yield return s.Press(Buttons.Back);
                Assert.Equal("Title", s.state);
                yield return s.Press(Buttons.Start);
                yield return s.Press(Buttons.LeftThumbstickUp);
                // Up from 0 wraps the cursor to 2, and the Down after it wraps back to 0.
                Assert.Equal(2, Script.Field<int>(game, "selection"));
                yield return s.Press(Buttons.LeftThumbstickDown);
                Assert.Equal(0, Script.Field<int>(game, "selection"));
                yield return s.Press(Buttons.DPadDown);
                Assert.Equal(1, Script.Field<int>(game, "selection"));
                // Up returns the cursor from 1 to 0, so the next Up wraps it to 2 again for the
                // final press.
                yield return s.Press(Buttons.DPadUp);
                yield return s.Press(Buttons.LeftThumbstickUp);
                Assert.Equal(2, Script.Field<int>(game, "selection"));
                // A played cue leaves the game's audio engine once its sound has ended.
                for (int i = 0; i < 30; i++)
                    yield return null;
                Assert.Empty(Script.Field<IList>(Script.Field<AudioEngine>(game, "audioEngine"), "ActiveCues"));
                // Exit ends the game loop, and with it this script, well before the time limit.
                s.pads.Set(PlayerIndex.One, Buttons.A, true);
                // The condition never holds, so only the end of the game loop stops this wait.
                yield return Script.Until(() => false);
            }
        }
    }
}
