/*
 * Drives a whole Game1 through the title, Options, Controls and MoreOptions screens by pressing
 * pad controls and reads its private fields by reflection after each step. Each test body is an
 * iterator that Script.Run advances once per frame, so every yield is a frame boundary and each
 * assert runs after the game has handled the press before it. The first test covers the two
 * pickers, the buttons below them, the ways out of Controls and when the picked wall set reaches
 * the game. The second covers the three MoreOptions rows, their limits and the values that new
 * tanks take from them.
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
        /// <summary>
        /// Start, down and A lead from the title to Options with the cursor on the first picker
        /// (0), which is the starting point for every press that follows.
        /// </summary>
        [Fact]
        public void OptionsPickersButtonsAndControls()
        {
            Game1 game = new Game1();
            Script.Run(game, Steps);

            IEnumerable Steps(Script s)
            {
                // Assert.Same below checks reference identity, so wallLayout is expected to be one
                // of these three lists itself, not a copy of it.
                List<Wall>[] walls = Script.Field<List<Wall>[]>(game, "walls");
                yield return s.Press(Buttons.Start);
                yield return s.Press(Buttons.LeftThumbstickDown);
                yield return s.Press(Buttons.A);
                Assert.Equal("Options", s.state);
                Assert.Equal(0, Script.Field<int>(game, "selection"));

                // Left from the starting background gives 2 and right from 2 gives 0, so the
                // picker wraps over three choices, and the d-pad steers it just as the stick does.
                yield return s.Press(Buttons.LeftThumbstickLeft);
                Assert.Equal(2, Script.Field<int>(game, "backgroundSelection"));
                yield return s.Press(Buttons.DPadRight);
                Assert.Equal(0, Script.Field<int>(game, "backgroundSelection"));
                // Down moves to the walls picker (selection 1); left gives 2, then right twice
                // goes 2 to 0 to 1, while backgroundSelection stays 0, so a picker changes only
                // while the cursor is on it.
                yield return s.Press(Buttons.LeftThumbstickDown);
                yield return s.Press(Buttons.LeftThumbstickLeft);
                Assert.Equal(2, Script.Field<int>(game, "wallsSelection"));
                yield return s.Press(Buttons.LeftThumbstickRight);
                yield return s.Press(Buttons.LeftThumbstickRight);
                Assert.Equal(1, Script.Field<int>(game, "wallsSelection"));
                Assert.Equal(0, Script.Field<int>(game, "backgroundSelection"));

                // Down and up between the pickers (0, 1) and the buttons below them (2, 3).
                yield return s.Press(Buttons.LeftThumbstickDown);
                Assert.Equal(2, Script.Field<int>(game, "selection"));
                yield return s.Press(Buttons.LeftThumbstickRight);
                Assert.Equal(3, Script.Field<int>(game, "selection"));
                yield return s.Press(Buttons.DPadLeft);
                Assert.Equal(2, Script.Field<int>(game, "selection"));
                // Up from a button returns to the walls picker, up again reaches picker 0, and one
                // more up wraps to button 2, the left button, not 3.
                yield return s.Press(Buttons.LeftThumbstickUp);
                Assert.Equal(1, Script.Field<int>(game, "selection"));
                yield return s.Press(Buttons.LeftThumbstickUp);
                yield return s.Press(Buttons.LeftThumbstickUp);
                Assert.Equal(2, Script.Field<int>(game, "selection"));
                // Down from button 2 wraps to picker 0; wallsSelection is 1 here, yet wallLayout
                // is still walls[0], so the pick has not taken effect while Options is open.
                yield return s.Press(Buttons.DPadDown);
                Assert.Equal(0, Script.Field<int>(game, "selection"));
                Assert.Same(walls[0], Script.Field<List<Wall>>(game, "wallLayout"));

                // A on Controls opens it; A, B and Back each come back to the Controls button.
                yield return s.Press(Buttons.LeftThumbstickUp);
                // The cursor is on button 2, the Controls button; each pass reopens Controls and
                // leaves with a different button, so all three exits are checked.
                foreach (Buttons back in new[] { Buttons.A, Buttons.B, Buttons.Back })
                {
                    yield return s.Press(Buttons.A);
                    Assert.Equal("Controls", s.state);
                    // One more frame lets the Controls screen set its background before the
                    // texture is compared.
                    yield return null;
                    Assert.Same(Script.Field<Texture2D[]>(game, "backgrounds")[14], Script.Field<Texture2D>(game, "backgroundTexture"));
                    yield return s.Press(back);
                    Assert.Equal("Options", s.state);
                    Assert.Equal(2, Script.Field<int>(game, "selection"));
                }

                // Right moves to button 3, which opens MoreOptions with its own cursor at 0.
                yield return s.Press(Buttons.LeftThumbstickRight);
                yield return s.Press(Buttons.A);
                Assert.Equal("MoreOptions", s.state);
                Assert.Equal(0, Script.Field<int>(game, "selection"));
                // Back from MoreOptions goes straight to Menu, and only now does wallLayout become
                // walls[1], the pick made earlier.
                yield return s.Press(Buttons.Back);
                Assert.Equal("Menu", s.state);
                Assert.Same(walls[1], Script.Field<List<Wall>>(game, "wallLayout"));

                // Back into Options, down to the walls picker, right from 1 to 2, then B leaves;
                // the third set is applied and holds three walls.
                yield return s.Press(Buttons.LeftThumbstickDown);
                yield return s.Press(Buttons.A);
                yield return s.Press(Buttons.LeftThumbstickDown);
                yield return s.Press(Buttons.LeftThumbstickRight);
                yield return s.Press(Buttons.B);
                Assert.Equal("Menu", s.state);
                Assert.Same(walls[2], Script.Field<List<Wall>>(game, "wallLayout"));
                Assert.Equal(3, walls[2].Count);
            }
        }

        /// <summary>
        /// From Options, up wraps to the Controls button and right moves to button 3, which opens
        /// MoreOptions.
        /// </summary>
        [Fact]
        public void MoreOptionsStayInRangeAndTheNextTanksTakeThem()
        {
            Game1 game = new Game1();
            Script.Run(game, Steps);

            // Presses one control a number of times; Script runs the returned sequence to its end
            // before taking the next step, so each press still takes its two frames.
            IEnumerable Press(Script s, Buttons control, int times)
            {
                for (int i = 0; i < times; i++)
                    yield return s.Press(control);
            }

            IEnumerable Steps(Script s)
            {
                yield return s.Press(Buttons.Start);
                yield return s.Press(Buttons.LeftThumbstickDown);
                yield return s.Press(Buttons.A);
                yield return s.Press(Buttons.LeftThumbstickUp);
                yield return s.Press(Buttons.LeftThumbstickRight);
                yield return s.Press(Buttons.A);
                Assert.Equal("MoreOptions", s.state);

                // Two lefts end at 1 and four rights end at 4, so tankSpeed is held to 1..4
                // whatever it started at.
                yield return Press(s, Buttons.LeftThumbstickLeft, 2);
                Assert.Equal(1, Script.Field<int>(game, "tankSpeed"));
                yield return Press(s, Buttons.DPadRight, 4);
                Assert.Equal(4, Script.Field<int>(game, "tankSpeed"));

                // Row 1: nine rights end at 15 and thirteen lefts end at 3, so bulletSpeed is
                // clamped to 3..15; the last right leaves it at 4.
                yield return s.Press(Buttons.LeftThumbstickDown);
                yield return Press(s, Buttons.LeftThumbstickRight, 9);
                Assert.Equal(15, Script.Field<int>(game, "bulletSpeed"));
                yield return Press(s, Buttons.LeftThumbstickLeft, 13);
                Assert.Equal(3, Script.Field<int>(game, "bulletSpeed"));
                yield return s.Press(Buttons.LeftThumbstickRight);

                // Row 2: infiniteEnergy reads 0 after the first right and 1 after the second, and
                // further lefts stop at 0.
                yield return s.Press(Buttons.LeftThumbstickDown);
                yield return s.Press(Buttons.LeftThumbstickRight);
                Assert.Equal(0, Script.Field<int>(game, "infiniteEnergy"));
                yield return s.Press(Buttons.LeftThumbstickRight);
                Assert.Equal(1, Script.Field<int>(game, "infiniteEnergy"));
                yield return s.Press(Buttons.LeftThumbstickLeft);
                Assert.Equal(0, Script.Field<int>(game, "infiniteEnergy"));
                yield return s.Press(Buttons.LeftThumbstickLeft);
                yield return s.Press(Buttons.LeftThumbstickLeft);
                Assert.Equal(0, Script.Field<int>(game, "infiniteEnergy"));

                // The cursor wraps over the three rows.
                yield return s.Press(Buttons.LeftThumbstickDown);
                Assert.Equal(0, Script.Field<int>(game, "selection"));
                yield return s.Press(Buttons.LeftThumbstickUp);
                Assert.Equal(2, Script.Field<int>(game, "selection"));

                // A on row 2 returns to Menu and A again starts PreGame; both tanks then carry
                // tankSpeed 4, bulletSpeed 4 and infiniteEnergy 0 from the rows set above.
                yield return s.Press(Buttons.A);
                Assert.Equal("Menu", s.state);
                yield return s.Press(Buttons.A);
                Assert.Equal("PreGame", s.state);
                foreach (Tank tank in new[] { Script.Field<Tank>(game, "player1"), Script.Field<Tank>(game, "player2") })
                {
                    Assert.Equal(4, tank.tankSpeed);
                    Assert.Equal(4, tank.bulletSpeed);
                    Assert.Equal(0, tank.infiniteEnergy);
                }
            }
        }
    }
}
