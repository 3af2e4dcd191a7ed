/*
 * Plays matches with the options changed first, then checks that a rematch keeps them and that
 * going back to the title resets them. Each Steps iterator sets controls through s.pads, yields
 * null to let one frame pass, and reads the game's fields by name. Every held control is released
 * before the next menu step. One test wins by shooting and replays; the other ends in a crash and
 * returns to Title.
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
        public void PlayCountsDownARoundGoesToTheWinnerAndTheRematchKeepsTheSettings()
        {
            Game1 game = new Game1();
            Script.Run(game, Steps, 3000);

            IEnumerable Steps(Script s)
            {
                // The presses through Options end with backgrounds[8] as the arena and a bullet
                // speed of 8, one above the default 7 that Title restores in the next test.
                Texture2D[] backgrounds = Script.Field<Texture2D[]>(game, "backgrounds");
                yield return s.Press(Buttons.Start);
                yield return s.Press(Buttons.LeftThumbstickDown);
                yield return s.Press(Buttons.A);
                yield return s.Press(Buttons.LeftThumbstickRight);
                yield return s.Press(Buttons.LeftThumbstickUp);
                yield return s.Press(Buttons.LeftThumbstickRight);
                yield return s.Press(Buttons.A);
                yield return s.Press(Buttons.LeftThumbstickDown);
                yield return s.Press(Buttons.LeftThumbstickRight);
                yield return s.Press(Buttons.B);
                // A is held over a single frame so that PreGame can be checked as it begins, then
                // let go.
                s.pads.Set(PlayerIndex.One, Buttons.A, true);
                yield return null;
                Assert.Equal("PreGame", s.state);
                Assert.Equal(2999, Script.Field<double>(game, "endTime"));
                Tank player1 = Script.Field<Tank>(game, "player1"), player2 = Script.Field<Tank>(game, "player2");
                Assert.Equal(new Vector2(160, 360), player1.position);
                Assert.Equal(new Vector2(1120, 360), player2.position);
                Assert.Equal(0, player1.rotation);
                Assert.Equal((float)Math.PI, player2.rotation);
                Assert.Equal(8, player1.bulletSpeed);
                s.pads.Set(PlayerIndex.One, Buttons.A, false);

                // A 2999 ms countdown at 16 ms a frame is about 187 frames, hence 185 to 190.
                int frames = 0;
                do
                {
                    frames++;
                    yield return null;
                    Assert.Same(backgrounds[8], Script.Field<Texture2D>(game, "backgroundTexture"));
                } while (s.state == "PreGame");
                Assert.InRange(frames, 185, 190);
                Assert.Equal("InGame", s.state);

                // Player one faces player two from the start.
                yield return s.ShootDown(PlayerIndex.One, player1, player2);
                Assert.Equal(8, player1.health);
                Assert.Equal(1, Script.Field<int>(game, "winner"));
                // The round ends about 3 s after the kill, the same 185 to 190 frames the
                // countdown takes.
                frames = 0;
                while (s.state == "InGame")
                {
                    frames++;
                    yield return null;
                }
                Assert.InRange(frames, 185, 190);
                yield return null;
                Assert.Same(backgrounds[4], Script.Field<Texture2D>(game, "backgroundTexture"));

                // A from GameOver replays right away, with new Tank objects, full health, bullet
                // speed still 8 and a countdown just started. One frame later the chosen arena is
                // back.
                yield return s.Press(Buttons.A);
                Assert.Equal("PreGame", s.state);
                Tank fresh = Script.Field<Tank>(game, "player1");
                Assert.NotSame(player1, fresh);
                Assert.Equal(8, fresh.bulletSpeed);
                Assert.Equal(8, Script.Field<Tank>(game, "player2").health);
                Assert.InRange(Script.Field<double>(game, "endTime"), 2900, 2999);
                yield return null;
                Assert.Same(backgrounds[8], Script.Field<Texture2D>(game, "backgroundTexture"));
            }
        }

        [Fact]
        public void ACrashIsATieAndTheTitleRestoresTheDefaults()
        {
            Game1 game = new Game1();
            Script.Run(game, Steps);

            IEnumerable Steps(Script s)
            {
                // The presses through Options leave wallsSelection at 1 and a tank speed of 4,
                // twice the default 2 that is restored at the end.
                yield return s.Press(Buttons.Start);
                yield return s.Press(Buttons.LeftThumbstickDown);
                yield return s.Press(Buttons.A);
                yield return s.Press(Buttons.LeftThumbstickRight);
                yield return s.Press(Buttons.LeftThumbstickDown);
                yield return s.Press(Buttons.LeftThumbstickRight);
                yield return s.Press(Buttons.LeftThumbstickDown);
                yield return s.Press(Buttons.LeftThumbstickRight);
                yield return s.Press(Buttons.A);
                yield return s.Press(Buttons.LeftThumbstickRight);
                yield return s.Press(Buttons.LeftThumbstickRight);
                yield return s.Press(Buttons.LeftThumbstickDown);
                yield return s.Press(Buttons.LeftThumbstickLeft);
                yield return s.Press(Buttons.LeftThumbstickDown);
                yield return s.Press(Buttons.LeftThumbstickLeft);
                yield return s.Press(Buttons.B);
                Assert.Equal(1, Script.Field<int>(game, "wallsSelection"));
                yield return s.Press(Buttons.A);
                yield return Script.Until(() => s.state == "InGame");
                Tank player1 = Script.Field<Tank>(game, "player1"), player2 = Script.Field<Tank>(game, "player2");
                Assert.Equal(4, player1.tankSpeed);

                // Over the two columns, then into each other.
                s.pads.Set(PlayerIndex.One, Buttons.LeftThumbstickUp, true);
                s.pads.Set(PlayerIndex.Two, Buttons.LeftThumbstickUp, true);
                // 132 is the top limit a tank is held to, and both tanks wait there before turning
                // toward each other.
                yield return Script.Until(() => player1.position.Y == 132 && player2.position.Y == 132);
                s.pads.Set(PlayerIndex.One, Buttons.LeftThumbstickRight, true);
                s.pads.Set(PlayerIndex.Two, Buttons.LeftThumbstickLeft, true);
                // Driving head-on, both healths reach 0 in the same frame, which the game records
                // in annihilated. One frame later both pads' motors run at full.
                yield return Script.Until(() => player1.health == 0);
                Assert.Equal(0, player2.health);
                Assert.True(Script.Field<bool>(game, "annihilated"));
                yield return null;
                Assert.Equal(Vector2.One, StandInPads.rumble[0]);
                Assert.Equal(Vector2.One, StandInPads.rumble[1]);
                // Every control on both pads is released, so only the DPadRight press below moves
                // the GameOver choice.
                foreach (Buttons control in StandInPads.controls)
                {
                    s.pads.Set(PlayerIndex.One, control, false);
                    s.pads.Set(PlayerIndex.Two, control, false);
                }

                yield return Script.Until(() => s.state == "GameOver");
                yield return null;
                Assert.Same(Script.Field<Texture2D[]>(game, "backgrounds")[6], Script.Field<Texture2D>(game, "backgroundTexture"));
                // A tie shows backgrounds[6]. DPadRight steps the choice from 0 to 1, and A on it
                // goes to Title, which resets every option: tank speed 2, bullet speed 7,
                // infiniteEnergy 1, arena and walls 0, and an empty wall layout.
                yield return s.Press(Buttons.DPadRight);
                Assert.Equal(1, Script.Field<int>(game, "selection"));
                yield return s.Press(Buttons.A);
                Assert.Equal("Title", s.state);
                Assert.Equal(2, Script.Field<int>(game, "tankSpeed"));
                Assert.Equal(7, Script.Field<int>(game, "bulletSpeed"));
                Assert.Equal(1, Script.Field<int>(game, "infiniteEnergy"));
                Assert.Equal(0, Script.Field<int>(game, "backgroundSelection"));
                Assert.Equal(0, Script.Field<int>(game, "wallsSelection"));
                Assert.Empty(Script.Field<IEnumerable>(game, "wallLayout"));
            }
        }
    }
}
