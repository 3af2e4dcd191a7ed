/*
 * Walks the Options screen one press at a time and checks the pickers and the wall layout, reading
 * the game's fields by name. The arena and walls pickers each run from 0 to 2 and wrap at both
 * ends. The chosen layout becomes wallLayout only when Options is left.
 */
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace TorroRel
{
    public class MenuTests
    {
        [Fact]
        public void OptionsPickersWrapAndLeavingPutsTheLayoutInPlay()
        {
            Game1 game = new Game1();
            Script.Run(game, Steps);

            IEnumerable Steps(Script s)
            {
                // Read once so that each layout can be compared by reference with wallLayout.
                List<Wall>[] walls = Script.Field<List<Wall>[]>(game, "walls");
                yield return s.Press(Buttons.Start);
                yield return s.Press(Buttons.LeftThumbstickDown);
                yield return s.Press(Buttons.A);
                Assert.Equal("Options", s.state);
                Assert.Equal(0, Script.Field<int>(game, "selection"));
                Assert.Same(Script.Field<Texture2D[]>(game, "backgrounds")[2], Script.Field<Texture2D>(game, "backgroundTexture"));

                // Left from 0 wraps to 2 and Right from 2 wraps back to 0. DPadRight steps the
                // picker the same way the stick does.
                yield return s.Press(Buttons.LeftThumbstickLeft);
                Assert.Equal(2, Script.Field<int>(game, "backgroundSelection"));
                yield return s.Press(Buttons.LeftThumbstickRight);
                Assert.Equal(0, Script.Field<int>(game, "backgroundSelection"));
                yield return s.Press(Buttons.DPadRight);
                Assert.Equal(1, Script.Field<int>(game, "backgroundSelection"));

                // Down moves to the walls picker; stepping it leaves backgroundSelection at 1.
                yield return s.Press(Buttons.LeftThumbstickDown);
                Assert.Equal(1, Script.Field<int>(game, "selection"));
                yield return s.Press(Buttons.LeftThumbstickLeft);
                Assert.Equal(2, Script.Field<int>(game, "wallsSelection"));
                yield return s.Press(Buttons.LeftThumbstickRight);
                Assert.Equal(0, Script.Field<int>(game, "wallsSelection"));
                yield return s.Press(Buttons.LeftThumbstickRight);
                Assert.Equal(1, Script.Field<int>(game, "wallsSelection"));
                Assert.Equal(1, Script.Field<int>(game, "backgroundSelection"));
                // The layout changes only on leaving Options.
                Assert.Same(walls[0], Script.Field<List<Wall>>(game, "wallLayout"));

                // B leaves for Menu and puts walls[1], with its 2 walls, in play.
                yield return s.Press(Buttons.B);
                Assert.Equal("Menu", s.state);
                Assert.Same(walls[1], Script.Field<List<Wall>>(game, "wallLayout"));
                Assert.Equal(2, walls[1].Count);

                // A second visit also ends in Menu, this time with walls[2], the three-wall
                // layout, in play.
                yield return s.Press(Buttons.LeftThumbstickDown);
                yield return s.Press(Buttons.A);
                yield return s.Press(Buttons.LeftThumbstickUp);
                yield return s.Press(Buttons.LeftThumbstickRight);
                yield return s.Press(Buttons.A);
                Assert.Equal("Menu", s.state);
                Assert.Same(walls[2], Script.Field<List<Wall>>(game, "wallLayout"));
                Assert.Equal(3, walls[2].Count);
            }
        }
    }
}
