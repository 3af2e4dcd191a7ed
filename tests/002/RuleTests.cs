/*
 * Each test builds tanks and bullets directly, calls move, checkCollisions or Bullet.Move once or
 * a few times, and asserts the positions, energy, health and flags that result. The previous pad
 * state passed with each call decides whether a press is fresh or held, so tests pass idle for a
 * fresh press and the same state again for a hold.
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
        /// <summary>
        /// Field size given to every tank and bullet; the edge limits asserted below follow from
        /// it.
        /// </summary>
        static readonly Vector2 screen = new Vector2(1280, 720);
        /// <summary>
        /// Loaded once for the class; the paths are relative, so they resolve against the directory
        /// the tests run in.
        /// </summary>
        static readonly SoundBank sounds = LoadSounds();
        /// <summary>
        /// Sticks centred, triggers at 0 and no buttons; passed as the previous state, it makes any
        /// press in the current state fresh.
        /// </summary>
        static readonly GamePadState idle = Pad();

        static SoundBank LoadSounds()
        {
            AudioEngine engine = new AudioEngine(@"Content\Audio\sounds.xgs");
            new WaveBank(engine, @"Content\Audio\Wave Bank.xwb");
            return new SoundBank(engine, @"Content\Audio\Sound Bank.xsb");
        }

        /// <summary>
        /// Only the left stick, the two triggers and the buttons vary; the right stick is always
        /// zero.
        /// </summary>
        static GamePadState Pad(float x = 0, float y = 0, float leftTrigger = 0, float rightTrigger = 0, params Buttons[] buttons)
        {
            return new GamePadState(new Vector2(x, y), Vector2.Zero, leftTrigger, rightTrigger, buttons);
        }

        /// <summary>
        /// The defaults put the tank mid-field with bulletSpeed 7 and infiniteEnergy 1; a full
        /// stick moves it 2 per call, and the edge clamps keep it 32 px, half of the 64, from the
        /// side and bottom edges.
        /// </summary>
        static Tank NewTank(float x = 640, float y = 400, int bulletSpeed = 7, int infiniteEnergy = 1)
        {
            return new Tank(null, null, 2, bulletSpeed, infiniteEnergy, 64, 0, new Vector2(x, y), Vector2.Zero, screen);
        }

        /// <summary>
        /// A 20 by 20 bullet heading along +x at the given speed; with speed 0 it stays where it is
        /// placed, which the collision tests use to park bullets on a target.
        /// </summary>
        static Bullet NewBullet(float x, float y, float speed, bool neutrino = false)
        {
            return new Bullet(null, 2, speed, 1, neutrino, 20, new Rectangle(0, 0, 20, 20), new Vector2(x, y), new Vector2(1, 0), screen);
        }

        /// <summary>
        /// Every move in these tests is player one's, with a fixed 16 as the third argument.
        /// </summary>
        static void Move(Tank tank, GamePadState pad, GamePadState previous)
        {
            tank.move(pad, previous, 16, PlayerIndex.One, sounds);
        }

        /// <summary>
        /// A single wall whose rectangle spans x 300 to 350 and y 200 to 620 from its position; the
        /// push-out results below match these edges plus 32.
        /// </summary>
        static readonly List<Wall> column = new List<Wall> { new Wall(null, new Vector2(300, 200), new Rectangle(0, 0, 50, 420), screen) };

        /// <summary>
        /// At 500, energy gains 4 per move, or 2 while slowregen is set, and slowregen clears by
        /// 750; energy is capped at 1000 (998 becomes 1000) and floored at 0 (-50 becomes 0).
        /// </summary>
        [Fact]
        public void EnergyRegeneratesAndStaysWithinBounds()
        {
            Tank tank = NewTank();
            tank.energy = 500;
            Move(tank, idle, idle);
            Assert.Equal(504, tank.energy);
            tank.slowregen = true;
            Move(tank, idle, idle);
            Assert.Equal(506, tank.energy);
            tank.energy = 750;
            Move(tank, idle, idle);
            Assert.False(tank.slowregen);

            tank.energy = 998;
            Move(tank, idle, idle);
            Assert.Equal(1000, tank.energy);
            tank.energy = -50;
            Move(tank, idle, idle);
            Assert.Equal(0, tank.energy);

            // Energy starts this block at 0 and an idle move never lowers it, so the final 0 shows
            // that a running regentimer, a running entangletimer and neutrinosafety 0 each blocked
            // regen on their own move.
            tank.regentimer = 250;
            Move(tank, idle, idle);
            tank.regentimer = 0;
            tank.entangletimer = 100;
            Move(tank, idle, idle);
            tank.entangletimer = 0;
            tank.neutrinosafety = 0;
            Move(tank, idle, idle);
            Assert.Equal(0, tank.energy);
        }

        /// <summary>
        /// A full stick right moves 2 and A adds nothing; RightShoulder boosts the step to 5 at a
        /// cost of 5 energy (1000 to 995), and at 0 energy the boosted step comes out at 3.
        /// </summary>
        [Fact]
        public void DrivingBoostsOnRightShoulderAndStaysOnTheField()
        {
            Tank tank = NewTank();
            Move(tank, Pad(x: 1, buttons: Buttons.A), idle);
            Assert.Equal(642, tank.position.X);
            Move(tank, Pad(x: 1, buttons: Buttons.RightShoulder), idle);
            Assert.Equal(647, tank.position.X);
            Assert.Equal(995, tank.energy);
            tank.energy = 0;
            Move(tank, Pad(x: 1, buttons: Buttons.RightShoulder), idle);
            Assert.Equal(650, tank.position.X);

            // The clamps keep the centre 32 px inside the right (1248) and bottom (688) edges; at
            // the top the limit is y 132.
            tank.position = new Vector2(1270, 110);
            Move(tank, Pad(x: 1, y: 1), idle);
            Assert.Equal(new Vector2(1248, 132), tank.position);
            tank.position = new Vector2(5, 715);
            Move(tank, Pad(x: -1, y: -1), idle);
            Assert.Equal(new Vector2(32, 688), tank.position);
        }

        [Fact]
        public void FiringUsesTheBulletSpeedAndCostsEnergy()
        {
            // At rotation 0 the shot flies along +x, so its velocity is (12, 0); one shot costs
            // 150, and holding the trigger over from the previous state fires nothing more.
            Tank tank = NewTank(bulletSpeed: 12);
            Move(tank, Pad(rightTrigger: 1), idle);
            Assert.Equal(new Vector2(12, 0), tank.bullets[0].velocity);
            Assert.Equal(850, tank.energy);
            Move(tank, Pad(rightTrigger: 1), Pad(rightTrigger: 1));
            Assert.Single(tank.bullets);

            // The left trigger changes the shot: at 0.3 it gives speed 4; fully down with 1000
            // energy it gives 24, twice the 12, and leaves 300 energy; with 700 energy the same
            // press gives 16.
            Move(tank, Pad(leftTrigger: 0.3f, rightTrigger: 1), idle);
            Assert.Equal(4, tank.bullets[1].velocity.Length());
            tank.energy = 1000;
            Move(tank, Pad(leftTrigger: 1, rightTrigger: 1), idle);
            Assert.Equal(24, tank.bullets[2].velocity.Length());
            Assert.Equal(300, tank.energy);
            tank.energy = 700;
            Move(tank, Pad(leftTrigger: 1, rightTrigger: 1), idle);
            Assert.Equal(16, tank.bullets[3].velocity.Length());
            // With energy at 150 the trigger fires nothing.
            tank.energy = 150;
            Move(tank, Pad(rightTrigger: 1), idle);
            Assert.Equal(4, tank.bullets.Count);

            // No shot while the tank is not back in normal wall state.
            tank.energy = 1000;
            tank.neutrinosafety = -2;
            Move(tank, Pad(rightTrigger: 1), idle);
            Assert.Equal(4, tank.bullets.Count);
        }

        [Fact]
        public void InfiniteEnergyZeroMakesEveryCostFree()
        {
            // With infiniteEnergy 1 each of these actions costs energy, yet here the tank keeps
            // 1000: the charged shot still goes out at 14, twice 7, and LeftShoulder and a fresh
            // Back still switch on neutrino and entangle.
            Tank tank = NewTank(infiniteEnergy: 0);
            tank.energy = 1000;
            Move(tank, Pad(leftTrigger: 1, rightTrigger: 1, buttons: Buttons.RightShoulder), idle);
            Assert.Single(tank.bullets);
            Assert.Equal(14, tank.bullets[0].velocity.Length());
            Move(tank, Pad(buttons: Buttons.LeftShoulder), idle);
            // Back counts as fresh because the previous state holds only LeftShoulder.
            Move(tank, Pad(buttons: new[] { Buttons.LeftShoulder, Buttons.Back }), Pad(buttons: Buttons.LeftShoulder));
            Assert.True(tank.neutrino);
            Assert.True(tank.entangled);
            Assert.Equal(1000, tank.energy);
        }

        [Fact]
        public void NeutrinoOnLeftShoulderDrainsPassesWallsAndExemptsItsWall()
        {
            GamePadState held = Pad(buttons: Buttons.LeftShoulder);
            Tank tank = NewTank(290, 400), enemy = NewTank(1000, 400);
            tank.energy = 496;
            Move(tank, held, idle);
            Assert.False(tank.neutrino);
            tank.energy = 1000;
            Move(tank, held, idle);
            Assert.True(tank.neutrino);
            Assert.Equal(500, tank.energy);
            Move(tank, held, held);
            Move(tank, held, held);
            Assert.Equal(494, tank.energy);

            // Inside the column with neutrino on, the tank is not pushed out and an enemy bullet
            // parked on it does no harm, so health stays at 8.
            tank.position = new Vector2(320, 400);
            enemy.bullets.Add(NewBullet(320, 400, 0));
            tank.checkCollisions(enemy, column, idle, idle, sounds);
            Assert.Equal(new Vector2(320, 400), tank.position);
            Assert.Equal(8, tank.health);

            // After release, the tank still inside the wall is left in place and neutrinosafety
            // reads 0; once clear of the wall at x 250 it reads -1.
            Move(tank, idle, held);
            Assert.False(tank.neutrino);
            tank.checkCollisions(enemy, column, idle, idle, sounds);
            Assert.Equal(0, tank.neutrinosafety);
            Assert.Equal(new Vector2(320, 400), tank.position);
            tank.position = new Vector2(250, 400);
            tank.checkCollisions(enemy, column, idle, idle, sounds);
            Assert.Equal(-1, tank.neutrinosafety);

            // Switching neutrino on with 1000 energy and then holding it at 3 energy ends it, and
            // neutrinosafety reads -2.
            tank.energy = 1000;
            Move(tank, held, idle);
            tank.energy = 3;
            Move(tank, held, held);
            Assert.False(tank.neutrino);
            Assert.Equal(-2, tank.neutrinosafety);
        }

        [Fact]
        public void EntangleOnAFreshBackPressLinksBothTanks()
        {
            GamePadState back = Pad(buttons: Buttons.Back);
            Tank tank = NewTank(300, 400), enemy = NewTank(900, 400);
            Move(tank, back, back);
            Assert.False(tank.entangled);
            Move(tank, back, idle);
            Assert.True(tank.entangled);
            Assert.Equal(0, tank.energy);
            Assert.True(tank.slowregen);

            // While entangled, a hit on the enemy costs both tanks a point (8 to 7), and the enemy
            // takes the shooter's rotation.
            tank.rotation = 1;
            tank.bullets.Add(NewBullet(900, 400, 0));
            tank.checkCollisions(enemy, new List<Wall>(), idle, idle, sounds);
            Assert.Equal(7, enemy.health);
            Assert.Equal(7, tank.health);
            Assert.Equal(1, enemy.rotation);

            // After 125 more moves the entanglement has ended; regen was held off the whole time,
            // so the next idle move adds only the slow 2.
            for (int i = 0; i < 125; i++)
                Move(tank, back, back);
            Assert.False(tank.entangled);
            Move(tank, idle, idle);
            Assert.Equal(2, tank.energy);
        }

        [Fact]
        public void WallsPushTanksOutAlongTheStick()
        {
            Tank tank = NewTank(290, 400), enemy = NewTank(360, 400);
            tank.checkCollisions(enemy, column, idle, idle, sounds);
            Assert.Equal(new Vector2(268, 400), tank.position);
            Assert.Equal(new Vector2(382, 400), enemy.position);

            // Beside a corner, a stick pushed left above the wall or right below it moves the
            // tank onto the wall's top or bottom edge.
            tank.position = new Vector2(290, 190);
            enemy.position = new Vector2(360, 630);
            tank.checkCollisions(enemy, column, Pad(x: -1), Pad(x: 1), sounds);
            // The first pad goes with the tank and the second with the enemy; 168 is the top edge
            // 200 minus 32, and 652 is the bottom edge 620 plus 32.
            Assert.Equal(new Vector2(290, 168), tank.position);
            Assert.Equal(new Vector2(360, 652), enemy.position);
        }

        [Fact]
        public void BulletsBounceOffEdgesAndWallsAndExpire()
        {
            // Near the right edge a move reverses the bullet and returns false, so it carries on;
            // placed at y 95, the next move returns true, which is the sign that it is spent.
            Bullet bullet = NewBullet(1265, 400, 7);
            Assert.False(bullet.Move(column, sounds));
            Assert.Equal(new Vector2(-7, 0), bullet.velocity);
            bullet.position = new Vector2(500, 95);
            Assert.True(bullet.Move(column, sounds));

            // Heading into the column's left face at 300, the bullet bounces back; at speed 14
            // from the same spot, six moves leave it heading right at 7.
            bullet = NewBullet(285, 400, 7);
            bullet.Move(column, sounds);
            Assert.Equal(new Vector2(-7, 0), bullet.velocity);

            bullet = NewBullet(285, 400, 14);
            for (int i = 0; i < 6; i++)
                bullet.Move(column, sounds);
            Assert.Equal(new Vector2(7, 0), bullet.velocity);

            // With no walls, 150 moves return false and the 151st returns true; moves counts every
            // call, the last one included.
            bullet = NewBullet(100, 400, 10);
            int moves = 1;
            while (!bullet.Move(new List<Wall>(), sounds))
                moves++;
            Assert.Equal(151, moves);
        }

        [Fact]
        public void BulletsCancelEachOtherAndHitTanks()
        {
            // Zero-speed bullets are parked: the pair at y 300 belongs to opposite tanks, the pair
            // at y 500 and 505 both belong to the tank, and the neutrino bullet sits on the enemy;
            // three of the tank's four go, the enemy's one goes, and the enemy keeps 8 health.
            Tank tank = NewTank(300, 400), enemy = NewTank(900, 400);
            tank.bullets.Add(NewBullet(600, 300, 0));
            enemy.bullets.Add(NewBullet(605, 300, 0));
            tank.bullets.Add(NewBullet(600, 500, 0));
            tank.bullets.Add(NewBullet(600, 505, 0));
            tank.bullets.Add(NewBullet(900, 400, 0, true));
            tank.checkCollisions(enemy, new List<Wall>(), idle, idle, sounds);
            Assert.Single(tank.bullets);
            Assert.Empty(enemy.bullets);
            Assert.Equal(8, enemy.health);

            // A bullet parked on its own tank still hurts that tank: each tank loses a point to
            // its own bullet, and the enemy's bullet is removed.
            tank.bullets.Add(NewBullet(300, 400, 0));
            enemy.bullets.Add(NewBullet(900, 400, 0));
            tank.checkCollisions(enemy, new List<Wall>(), idle, idle, sounds);
            Assert.Equal(7, tank.health);
            Assert.Equal(7, enemy.health);
            Assert.Empty(enemy.bullets);
        }
    }
}
