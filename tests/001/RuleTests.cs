/*
 * Calls Tank.move, Tank.checkCollisions and Bullet.Move directly, with no running game, on a 1280
 * by 720 field. Each Move call stands for one 16 ms frame of player one, and the earlier pad state
 * passed beside it decides which presses are new. Static fields share one sound bank, an idle pad
 * and a single wall column across all tests.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace TorroRel
{
    /// <summary>
    /// The rules of Tank and Bullet, with pad states built by hand and the game's own sound bank.
    /// </summary>
    public class RuleTests
    {
        static readonly Vector2 screen = new Vector2(1280, 720);
        static readonly SoundBank sounds = LoadSounds();
        static readonly GamePadState idle = Pad();

        /// <summary>
        /// The paths are relative to the working directory. The wave bank is created on the engine
        /// before the sound bank and is not kept.
        /// </summary>
        static SoundBank LoadSounds()
        {
            AudioEngine engine = new AudioEngine(@"Content\Audio\sounds.xgs");
            new WaveBank(engine, @"Content\Audio\Wave Bank.xwb");
            return new SoundBank(engine, @"Content\Audio\Sound Bank.xsb");
        }

        /// <summary>
        /// Stick y points up, as in GamePadState, so y: 1 drives a tank up the screen to a lower y.
        /// </summary>
        static GamePadState Pad(float x = 0, float y = 0, float aimX = 0, float aimY = 0, float leftTrigger = 0, float rightTrigger = 0, params Buttons[] buttons)
        {
            return new GamePadState(new Vector2(x, y), new Vector2(aimX, aimY), leftTrigger, rightTrigger, buttons);
        }

        static Tank NewTank(float x = 640, float y = 400)
        {
            return new Tank(null, null, 64, 0, new Vector2(x, y), Vector2.Zero, screen);
        }

        static Bullet NewBullet(float x, float y, float speed, float dirX = 1, float dirY = 0, bool neutrino = false)
        {
            return new Bullet(null, 2.0, speed, 1, neutrino, 20, new Rectangle(0, 0, 20, 20), new Vector2(x, y), new Vector2(dirX, dirY), screen);
        }

        static void Move(Tank tank, GamePadState pad, GamePadState previous)
        {
            tank.move(pad, previous, 16, PlayerIndex.One, sounds);
        }

        /// <summary>
        /// A single wall spanning x 300 to 350 and y 200 to 620. The pushes below leave tanks 32 px
        /// clear of these edges.
        /// </summary>
        static readonly List<Wall> column = new List<Wall> { new Wall(null, new Vector2(300, 200), new Rectangle(0, 0, 50, 420), screen) };

        [Fact]
        public void EnergyRegeneratesAndStaysWithinBounds()
        {
            Tank tank = NewTank();
            tank.energy = 500;
            Move(tank, idle, idle);
            Assert.Equal(504, tank.energy);

            // With slowregen set, the gain falls from 4 to 2. A frame that starts at 750 still
            // gains 2 and ends with slowregen cleared.
            tank.slowregen = true;
            Move(tank, idle, idle);
            Assert.Equal(506, tank.energy);
            tank.energy = 750;
            Move(tank, idle, idle);
            Assert.Equal(752, tank.energy);
            Assert.False(tank.slowregen);

            // Energy is held within 0 to 1000: 998 + 4 stops at 1000, and -50 ends the frame at 0.
            tank.energy = 998;
            Move(tank, idle, idle);
            Assert.Equal(1000, tank.energy);
            tank.energy = -50;
            Move(tank, idle, idle);
            Assert.Equal(0, tank.energy);

            // No regen for 250 ms after a spend, while linked, or while not back to normal wall state.
            tank.regentimer = 250;
            // The regen delay counts down by 16 per frame, 250 to 234, and no energy is gained
            // while it runs.
            Move(tank, idle, idle);
            Assert.Equal(0, tank.energy);
            Assert.Equal(234, tank.regentimer);
            tank.regentimer = 0;
            tank.entangletimer = 100;
            Move(tank, idle, idle);
            tank.entangletimer = 0;
            tank.neutrinosafety = -2;
            Move(tank, idle, idle);
            Assert.Equal(0, tank.energy);
        }

        [Fact]
        public void DrivingBoostsOnAAndStaysOnTheField()
        {
            Tank tank = NewTank();
            // Full stick on both axes moves 2 px along each axis: (640, 400) to (642, 398).
            Move(tank, Pad(x: 1, y: 1), idle);
            Assert.Equal(new Vector2(642, 398), tank.position);

            // Boosting with A moves 5 px instead of 2, leaves 995 energy and restarts the 250 ms
            // regen delay. With no energy the same input moves 3 px, from 647 to 650.
            Move(tank, Pad(x: 1, buttons: Buttons.A), idle);
            Assert.Equal(647, tank.position.X);
            Assert.Equal(995, tank.energy);
            Assert.Equal(250, tank.regentimer);

            tank.energy = 0;
            Move(tank, Pad(x: 1, buttons: Buttons.A), idle);
            Assert.Equal(650, tank.position.X);

            // The limits are x 32 and 1248, each 32 in from an edge, and y 132 at the top and 688
            // at the bottom.
            tank.position = new Vector2(1270, 110);
            Move(tank, Pad(x: 1, y: 1), idle);
            Assert.Equal(new Vector2(1248, 132), tank.position);
            tank.position = new Vector2(5, 715);
            Move(tank, Pad(x: -1, y: -1), idle);
            Assert.Equal(new Vector2(32, 688), tank.position);
        }

        [Fact]
        public void FiringCostsEnergyAndTheLeftTriggerSetsTheSpeed()
        {
            Tank tank = NewTank();
            // At rotation 0 a shot leaves at (7, 0), placed 44 px ahead of the centre and 10 back
            // on each axis, and costs 150 energy, leaving 850.
            Move(tank, Pad(rightTrigger: 1), idle);
            Assert.Single(tank.bullets);
            Assert.Equal(new Vector2(7, 0), tank.bullets[0].velocity);
            Assert.Equal(new Vector2(640 + 44 - 10, 400 - 10), tank.bullets[0].position);
            Assert.Equal(850, tank.energy);
            Assert.Equal(250, tank.regentimer);

            // Holding the trigger fires once.
            Move(tank, Pad(rightTrigger: 1), Pad(rightTrigger: 1));
            Assert.Single(tank.bullets);

            // Half the left trigger gives a shot speed of 4 instead of 7.
            Move(tank, Pad(leftTrigger: 0.5f, rightTrigger: 1), idle);
            Assert.Equal(4, tank.bullets[1].velocity.Length());

            // A full left trigger with more than 700 energy fires at double speed for 700 in all.
            tank.energy = 1000;
            Move(tank, Pad(leftTrigger: 1, rightTrigger: 1), idle);
            Assert.Equal(14, tank.bullets[2].velocity.Length());
            Assert.Equal(300, tank.energy);

            // At exactly 700 the double-speed shot is refused, and a speed 9 shot costs the usual
            // 150, taking 700 to 550. With 150, the same as a shot's cost, nothing fires.
            tank.energy = 700;
            Move(tank, Pad(leftTrigger: 1, rightTrigger: 1), idle);
            Assert.Equal(9, tank.bullets[3].velocity.Length());
            Assert.Equal(550, tank.energy);

            tank.energy = 150;
            Move(tank, Pad(rightTrigger: 1), idle);
            Assert.Equal(4, tank.bullets.Count);
        }

        [Fact]
        public void AimFollowsTheRightStickOnlyWhenBothAxesAreSet()
        {
            Tank tank = NewTank();
            // Aim is the angle of the stick with y up, so (-1, 1) gives 3pi/4. A stick with either
            // axis at 0 leaves the aim as it was.
            Move(tank, Pad(aimX: -1, aimY: 1), idle);
            Assert.Equal(3 * Math.PI / 4, tank.rotation, 5);
            Move(tank, Pad(aimX: 1), idle);
            Move(tank, Pad(aimY: -1), idle);
            Assert.Equal(3 * Math.PI / 4, tank.rotation, 5);
        }

        [Fact]
        public void NeutrinoOnRightShoulderDrainsPassesWallsAndBulletsAndExemptsItsWall()
        {
            GamePadState held = Pad(buttons: Buttons.RightShoulder);
            Tank tank = NewTank(290, 400), enemy = NewTank(1000, 400);
            // 596 is below the 600 the neutrino costs, so this frame only regenerates to 600. From
            // 1000, the next frame switches it on and leaves 400.
            tank.energy = 596;
            Move(tank, held, idle);
            Assert.Equal(600, tank.energy);
            Assert.False(tank.neutrino);

            tank.energy = 1000;
            Move(tank, held, idle);
            Assert.True(tank.neutrino);
            Assert.Equal(400, tank.energy);
            // Holding drains 5 a frame and, from the second frame on, stops regen.
            Move(tank, held, held);
            // 399 is 400 - 5 + 4, and 394 is 399 - 5.
            Assert.Equal(399, tank.energy);
            Move(tank, held, held);
            Assert.Equal(394, tank.energy);

            // Phasing, the tank is neither pushed out of the wall nor hit.
            tank.position = new Vector2(320, 400);
            enemy.bullets.Add(NewBullet(320, 400, 0));
            tank.checkCollisions(enemy, column, idle, idle, sounds);
            Assert.Equal(new Vector2(320, 400), tank.position);
            Assert.Equal(8, tank.health);

            // Released inside the wall, that wall lets the tank walk out; then it blocks again.
            Move(tank, idle, held);
            Assert.False(tank.neutrino);
            Assert.Equal(-2, tank.neutrinosafety);
            tank.checkCollisions(enemy, column, idle, idle, sounds);
            Assert.Equal(0, tank.neutrinosafety);
            Assert.Equal(new Vector2(320, 400), tank.position);
            tank.position = new Vector2(250, 400);
            tank.checkCollisions(enemy, column, idle, idle, sounds);
            Assert.Equal(-1, tank.neutrinosafety);
            tank.position = new Vector2(290, 400);
            tank.checkCollisions(enemy, column, idle, idle, sounds);
            Assert.Equal(268, tank.position.X);

            // Running dry ends it.
            tank.energy = 1000;
            Move(tank, held, idle);
            tank.energy = 3;
            Move(tank, held, held);
            Assert.False(tank.neutrino);
            Assert.Equal(-2, tank.neutrinosafety);
        }

        [Fact]
        public void EntangleOnLeftShoulderLinksBothTanksForTwoSeconds()
        {
            Tank tank = NewTank(300, 400), enemy = NewTank(900, 400);
            // 999 energy is not enough to entangle; it takes the full 1000, leaves 0 and sets
            // slowregen.
            tank.energy = 999;
            tank.regentimer = 250;
            Move(tank, Pad(buttons: Buttons.LeftShoulder), idle);
            Assert.False(tank.entangled);

            tank.energy = 1000;
            Move(tank, Pad(buttons: Buttons.LeftShoulder), idle);
            Assert.True(tank.entangled);
            Assert.Equal(0, tank.energy);
            Assert.True(tank.slowregen);

            // Each hit costs both tanks, and the linked tank's aim is copied to the other.
            tank.rotation = 1;
            // The tank's own shot on the enemy cuts both healths from 8 to 7 and gives the enemy
            // rotation 1.
            tank.bullets.Add(NewBullet(900, 400, 0));
            tank.checkCollisions(enemy, new List<Wall>(), idle, idle, sounds);
            Assert.Equal(7, enemy.health);
            Assert.Equal(7, tank.health);
            Assert.Equal(1, enemy.rotation);

            // 124 frames of 16 ms make 1984 ms, under the 2000 ms link, so the link holds. The
            // 125th frame ends it with the timer at 0. Energy stays 0 while linked, and the next
            // frame gains 2 because slowregen is still set.
            for (int i = 0; i < 124; i++)
                Move(tank, idle, idle);
            Assert.True(tank.entangled);
            Assert.Equal(0, tank.energy);
            Move(tank, idle, idle);
            Assert.False(tank.entangled);
            Assert.Equal(0, tank.entangletimer);
            Move(tank, idle, idle);
            Assert.Equal(2, tank.energy);
        }

        [Fact]
        public void WallsPushTanksOutTowardTheStick()
        {
            // Tanks on either side are pushed 32 px past the column's faces: 290 to 268 left of x
            // 300, and 360 to 382 right of x 350.
            Tank tank = NewTank(290, 400), enemy = NewTank(360, 400);
            tank.checkCollisions(enemy, column, idle, idle, sounds);
            Assert.Equal(new Vector2(268, 400), tank.position);
            Assert.Equal(new Vector2(382, 400), enemy.position);

            // Beside the top corner with the stick down, the tank goes onto the wall's top edge.
            tank.position = new Vector2(290, 190);
            // With an idle pad, the enemy below the column's bottom at 620 is pushed to 652.
            enemy.position = new Vector2(325, 630);
            tank.checkCollisions(enemy, column, Pad(y: -1), idle, sounds);
            Assert.Equal(new Vector2(290, 168), tank.position);
            Assert.Equal(new Vector2(325, 652), enemy.position);
        }

        [Fact]
        public void BulletsBounceOffEdgesAndWallsAndExpire()
        {
            // From 1265 at speed 7 the shot reaches the right edge and turns to -7 without
            // counting a bounce. Move returns false while the bullet stays and true when it is to
            // be removed, as it is at y 95.
            Bullet bullet = NewBullet(1265, 400, 7);
            Assert.False(bullet.Move(column, sounds));
            Assert.Equal(new Vector2(-7, 0), bullet.velocity);
            Assert.Equal(0, bullet.bounces);
            bullet.position = new Vector2(500, 95);
            Assert.True(bullet.Move(column, sounds));

            // A slow shot bounces off a wall's side.
            bullet = NewBullet(285, 400, 7);
            bullet.Move(column, sounds);
            Assert.Equal(new Vector2(-7, 0), bullet.velocity);

            // A fast shot goes through and leaves at half speed; a neutrino shot keeps its speed.
            bullet = NewBullet(285, 400, 14);
            Bullet neutrino = NewBullet(285, 400, 7, neutrino: true);
            // After six moves both shots head right at 7, and the neutrino shot's bounces is 1
            // although its direction never turned.
            for (int i = 0; i < 6; i++)
            {
                bullet.Move(column, sounds);
                neutrino.Move(column, sounds);
            }
            Assert.Equal(new Vector2(7, 0), bullet.velocity);
            Assert.Equal(new Vector2(7, 0), neutrino.velocity);
            Assert.Equal(1, neutrino.bounces);

            // 1500 pixels of travel at most.
            bullet = NewBullet(100, 400, 10);
            int moves = 1;
            while (!bullet.Move(new List<Wall>(), sounds))
                moves++;
            Assert.Equal(151, moves);
            Assert.Equal(0, bullet.bounces);
        }

        [Fact]
        public void BulletsCancelEachOtherAndHitTheirOwnTank()
        {
            Tank tank = NewTank(300, 400), enemy = NewTank(900, 400);
            // Shots 5 px apart overlap. The tank's shot at y 300 cancels the enemy's, and the
            // tank's own pair at y 500 and 505 both go. The enemy's pair at y 650, one of them
            // neutrino, both stay, which leaves it 2 of its 3.
            tank.bullets.Add(NewBullet(600, 300, 0));
            enemy.bullets.Add(NewBullet(605, 300, 0));
            tank.bullets.Add(NewBullet(600, 500, 0));
            tank.bullets.Add(NewBullet(600, 505, 0));
            enemy.bullets.Add(NewBullet(600, 650, 0, neutrino: true));
            enemy.bullets.Add(NewBullet(605, 650, 0));
            tank.checkCollisions(enemy, new List<Wall>(), idle, idle, sounds);
            Assert.Empty(tank.bullets);
            Assert.Equal(2, enemy.bullets.Count);

            // Each shot sits on its own firer, so each tank loses 1 health and both shots are
            // removed.
            tank.bullets.Add(NewBullet(300, 400, 0));
            enemy.bullets.Clear();
            enemy.bullets.Add(NewBullet(900, 400, 0));
            tank.checkCollisions(enemy, new List<Wall>(), idle, idle, sounds);
            Assert.Equal(7, tank.health);
            Assert.Equal(7, enemy.health);
            Assert.Empty(tank.bullets);
            Assert.Empty(enemy.bullets);
        }
    }
}
