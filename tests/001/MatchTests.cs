/*
 * Drives whole matches through the game's own loop. Each test builds a Game1 and gives Script.Run
 * a local iterator that sets pad controls through s.pads, yields, and then checks the game's
 * fields, which it reads by name. A yield of null is counted as one frame. A control set through
 * s.pads stays down until it is set back, so each held control is released before the next step.
 * The tests cover the countdown and start layout, a win by shooting followed by a rematch, and a
 * head-on crash that ends in a tie and a return to the title.
 */
using System;
using System.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace TorroRel
{
    public class MatchTests
    {
        [Fact]
        public void PlayPlacesTheTanksAndCountsDownToBattleOnTheChosenArena()
        {
            Game1 game = new Game1();
            Script.Run(game, Steps);

            IEnumerable Steps(Script s)
            {
                Texture2D[] backgrounds = Script.Field<Texture2D[]>(game, "backgrounds");
                // Start, Down and A open Options. Left wraps the arena picker from 0 to 2, as
                // MenuTests shows, and B returns to the menu, where the held A below starts the
                // match.
                yield return s.Press(Buttons.Start);
                yield return s.Press(Buttons.LeftThumbstickDown);
                yield return s.Press(Buttons.A);
                yield return s.Press(Buttons.LeftThumbstickLeft);
                yield return s.Press(Buttons.B);
                // A is held over a single frame instead of using s.Press, so PreGame can be
                // checked as it begins before A is let go.
                s.pads.Set(PlayerIndex.One, Buttons.A, true);
                yield return null;
                Assert.Equal("PreGame", s.state);
                Assert.Equal(2999, Script.Field<double>(game, "endTime"));
                Tank player1 = Script.Field<Tank>(game, "player1"), player2 = Script.Field<Tank>(game, "player2");
                // The tanks start 160 in from either side, mirrored about x 640 at y 360, with
                // rotations 0 and pi so that they face each other.
                Assert.Equal(new Vector2(160, 360), player1.position);
                Assert.Equal(new Vector2(1120, 360), player2.position);
                Assert.Equal(0, player1.rotation);
                Assert.Equal((float)Math.PI, player2.rotation);
                s.pads.Set(PlayerIndex.One, Buttons.A, false);

                // A 2999 ms countdown at 16 ms a frame takes about 187 frames, hence the bounds
                // 185 to 190.
                int frames = 0;
                do
                {
                    frames++;
                    yield return null;
                    // Checked on every countdown frame: arena picker value 2 shows backgrounds[9]
                    // for the whole of PreGame.
                    Assert.Same(backgrounds[9], Script.Field<Texture2D>(game, "backgroundTexture"));
                } while (s.state == "PreGame");
                // 60 frames a second, 16 ms each: the countdown lasts about 3 s.
                Assert.InRange(frames, 185, 190);
                Assert.Equal("InGame", s.state);
                Assert.Equal(-1000, Script.Field<double>(game, "endTime"));
            }
        }

        [Fact]
        public void PlayerOneShootsPlayerTwoDownThenPlaysAgain()
        {
            Game1 game = new Game1();
            Script.Run(game, Steps, 3000);

            IEnumerable Steps(Script s)
            {
                yield return s.Play();
                // The tank objects are read once and then watched in place by the Until conditions
                // below.
                Tank player1 = Script.Field<Tank>(game, "player1"), player2 = Script.Field<Tank>(game, "player2");

                // Player one drives to the top edge and player two to the bottom one.
                s.pads.Set(PlayerIndex.One, Buttons.LeftThumbstickUp, true);
                s.pads.Set(PlayerIndex.Two, Buttons.LeftThumbstickDown, true);
                // 132 and 688 are the top and bottom limits that a tank is held to, the same
                // clamps RuleTests checks.
                yield return Script.Until(() => player1.position.Y == 132 && player2.position.Y == 688);
                s.pads.Set(PlayerIndex.One, Buttons.LeftThumbstickUp, false);
                s.pads.Set(PlayerIndex.Two, Buttons.LeftThumbstickDown, false);

                // Then right, until player two lies straight down-right of player one.
                s.pads.Set(PlayerIndex.One, Buttons.LeftThumbstickRight, true);
                // Player two rests at (1120, 688) and player one at y 132, so the vertical gap is
                // 556. The condition turns true once 1120 - x <= 556, which is at x = 564.
                yield return Script.Until(() => player2.position.X - player1.position.X <= player2.position.Y - player1.position.Y);
                s.pads.Set(PlayerIndex.One, Buttons.LeftThumbstickRight, false);
                Assert.Equal(564, player1.position.X);

                // Aim down-right, then fire until player two is out of health.
                s.pads.Set(PlayerIndex.One, Buttons.RightThumbstickDown, true);
                s.pads.Set(PlayerIndex.One, Buttons.RightThumbstickRight, true);
                yield return null;
                s.pads.Set(PlayerIndex.One, Buttons.RightThumbstickDown, false);
                s.pads.Set(PlayerIndex.One, Buttons.RightThumbstickRight, false);
                yield return null;
                Assert.Equal(-(float)Math.PI / 4, player1.rotation, 4);
                yield return s.ShootDown(PlayerIndex.One, player1, player2);
                // Health 8 afterwards means player one took no hit while firing.
                Assert.Equal(8, player1.health);
                Assert.Equal("InGame", s.state);

                int frames = 0;
                while (s.state == "InGame")
                {
                    frames++;
                    yield return null;
                }
                Assert.InRange(frames, 185, 190);
                Assert.Equal("GameOver", s.state);
                yield return null;
                // One frame into GameOver a win shows backgrounds[4]; a crash tie shows
                // backgrounds[6] instead.
                Assert.Same(Script.Field<Texture2D[]>(game, "backgrounds")[4], Script.Field<Texture2D>(game, "backgroundTexture"));

                // A from GameOver starts a rematch right away, with new Tank objects at full
                // health 8, the start spots, and the countdown already under way.
                yield return s.Press(Buttons.A);
                Assert.Equal("PreGame", s.state);
                Tank fresh = Script.Field<Tank>(game, "player2");
                Assert.NotSame(player2, fresh);
                Assert.Equal(8, fresh.health);
                Assert.Equal(new Vector2(160, 360), Script.Field<Tank>(game, "player1").position);
                Assert.InRange(Script.Field<double>(game, "endTime"), 2900, 2999);
            }
        }

        [Fact]
        public void ACrashEndsInATieThenBackToTheTitle()
        {
            Game1 game = new Game1();
            Script.Run(game, Steps);

            IEnumerable Steps(Script s)
            {
                yield return s.Play();
                Tank player1 = Script.Field<Tank>(game, "player1"), player2 = Script.Field<Tank>(game, "player2");
                s.pads.Set(PlayerIndex.One, Buttons.LeftThumbstickRight, true);
                s.pads.Set(PlayerIndex.Two, Buttons.LeftThumbstickLeft, true);
                // Both drive head-on along y 360 until they meet. The crash empties both healths
                // in the same frame, with the centres 60 to 64 apart.
                yield return Script.Until(() => player1.health == 0);
                Assert.Equal(0, player2.health);
                Assert.InRange(player2.position.X - player1.position.X, 60, 64);
                yield return null;
                // One frame later both of player one's motors run at full, each scaled to 1.
                Assert.Equal(Vector2.One, StandInPads.rumble[0]);
                s.pads.Set(PlayerIndex.One, Buttons.LeftThumbstickRight, false);
                s.pads.Set(PlayerIndex.Two, Buttons.LeftThumbstickLeft, false);

                yield return Script.Until(() => s.state == "GameOver");
                yield return null;
                Assert.Same(Script.Field<Texture2D[]>(game, "backgrounds")[6], Script.Field<Texture2D>(game, "backgroundTexture"));
                // Right moves the GameOver choice from 0 to 1, and A on that choice returns to
                // Title instead of replaying.
                yield return s.Press(Buttons.LeftThumbstickRight);
                Assert.Equal(1, Script.Field<int>(game, "selection"));
                yield return s.Press(Buttons.A);
                Assert.Equal("Title", s.state);
            }
        }
    }
}
