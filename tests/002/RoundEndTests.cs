/*
 * Plays rounds through Game1's own loop and checks what a battle shows: the energy bars after both
 * tanks fire once, the background picked for each round's result, and how the cursor on the result
 * screen moves. Pixels come from the back buffer that Script.Grab copies on the next Draw, and the
 * bar colour is read from the first pixel of the energies texture.
 */
using System.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace TorroRel
{
    public class RoundEndTests
    {
        [Fact]
        public void EnergyBarsScaleWithEnergy()
        {
            Game1 game = new Game1();
            Script.Run(game, Steps);

            IEnumerable Steps(Script s)
            {
                // The trigger stays down for a single frame, so each tank fires exactly one shot
                // before the frame is grabbed.
                yield return s.Play();
                Tank player1 = Script.Field<Tank>(game, "player1"), player2 = Script.Field<Tank>(game, "player2");
                s.pads.Set(PlayerIndex.One, Buttons.RightTrigger, true);
                s.pads.Set(PlayerIndex.Two, Buttons.RightTrigger, true);
                yield return null;
                s.pads.Set(PlayerIndex.One, Buttons.RightTrigger, false);
                s.pads.Set(PlayerIndex.Two, Buttons.RightTrigger, false);
                yield return s.Grab();

                Color bar = Script.Colour(Script.Field<Texture2D>(game, "energies"));
                Assert.Equal(850, player1.energy);
                Assert.Equal(850, player2.energy);
                // 850 of 1000 is 425 of the bars' 500 px, from x 25 and up to x 1255.
                Assert.Equal(bar, s.Pixel(25 + 422, 50));
                Assert.Equal(Color.Black, s.Pixel(25 + 428, 50));
                Assert.Equal(bar, s.Pixel(1255 - 422, 50));
                Assert.Equal(Color.Black, s.Pixel(1255 - 428, 50));
            }
        }

        [Fact]
        public void AnAnnihilationSpeaksOnlyForItsRoundAndTheChoiceMovesOneWay()
        {
            Game1 game = new Game1();
            // The limit is raised from the default 1500 frames to 3000 because this test plays two
            // rounds.
            Script.Run(game, Steps, 3000);

            IEnumerable Steps(Script s)
            {
                Texture2D[] backgrounds = Script.Field<Texture2D[]>(game, "backgrounds");
                yield return s.Play();
                // Both sticks push the tanks toward each other and stay held until the round ends;
                // the frame after the release lets the result screen set backgroundTexture.
                s.pads.Set(PlayerIndex.One, Buttons.LeftThumbstickRight, true);
                s.pads.Set(PlayerIndex.Two, Buttons.LeftThumbstickLeft, true);
                yield return Script.Until(() => s.state == "GameOver");
                s.pads.Set(PlayerIndex.One, Buttons.LeftThumbstickRight, false);
                s.pads.Set(PlayerIndex.Two, Buttons.LeftThumbstickLeft, false);
                yield return null;
                Assert.Same(backgrounds[6], Script.Field<Texture2D>(game, "backgroundTexture"));

                // Right moves only from the left choice, left only from the right one.
                yield return s.Press(Buttons.LeftThumbstickLeft);
                Assert.Equal(0, Script.Field<int>(game, "selection"));
                yield return s.Press(Buttons.LeftThumbstickRight);
                Assert.Equal(1, Script.Field<int>(game, "selection"));
                yield return s.Press(Buttons.LeftThumbstickRight);
                Assert.Equal(1, Script.Field<int>(game, "selection"));
                yield return s.Press(Buttons.DPadRight);
                Assert.Equal(1, Script.Field<int>(game, "selection"));
                yield return s.Press(Buttons.LeftThumbstickLeft);
                Assert.Equal(0, Script.Field<int>(game, "selection"));
                yield return s.Press(Buttons.DPadLeft);
                Assert.Equal(0, Script.Field<int>(game, "selection"));

                // The rematch: player two hits player one five times, then player one wins 3 to 0,
                // a lead of only 2 while both lived.
                yield return s.Press(Buttons.A);
                yield return Script.Until(() => s.state == "InGame");
                Tank player1 = Script.Field<Tank>(game, "player1"), player2 = Script.Field<Tank>(game, "player2");
                // Each shot is a two-frame press followed by eight idle frames, ten frames per
                // shot; waiting until player two has no bullets left means none is still in flight
                // when player one's health is read.
                for (int shot = 0; shot < 5; shot++)
                {
                    yield return s.Press(Buttons.RightTrigger, PlayerIndex.Two);
                    for (int i = 0; i < 8; i++)
                        yield return null;
                }
                yield return Script.Until(() => player2.bullets.Count == 0);
                Assert.Equal(3, player1.health);
                // ShootDown fires player one's trigger every ninth frame while energy exceeds the
                // bullet cost, stopping once player two's health reaches 0.
                yield return s.ShootDown(PlayerIndex.One, player1, player2);
                Assert.Equal(0, Script.Field<int>(game, "winner"));
                yield return Script.Until(() => s.state == "GameOver");
                yield return null;
                // This round ended by shooting, and the background is backgrounds[4], not the
                // backgrounds[6] of the first round, so the earlier result is not carried over.
                Assert.Same(backgrounds[4], Script.Field<Texture2D>(game, "backgroundTexture"));
            }
        }
    }
}
