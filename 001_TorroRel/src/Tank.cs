/*
 * Models one player's tank in a two-player gamepad duel: movement, an energy pool that pays for
 * boosting, shooting and two special states, and controller rumble. move reads this tank's current
 * and previous gamepad state and updates energy, position, firing, aim, the wall-passing neutrino
 * state and the entangle link. checkCollisions resolves both tanks against the walls, the tanks
 * against each other, and every bullet against tanks and other bullets. It reads player one's pad
 * for this tank and player two's for the enemy, and rumbles PlayerIndex.One and Two, so it expects
 * to run on player one's tank. Both methods share the neutrinosafety code: move sets it to -2 when
 * neutrino ends, and checkCollisions walks it back to -1 once the tank is clear of every wall.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace TorroRel
{
    /// <summary>
    /// One tank's state and per-frame logic. Position is the tank's centre; collision rectangles
    /// are built from it by subtracting half of size.
    /// </summary>
    class Tank
    {
        public Texture2D texture { get; set; }
        public Texture2D bulletTexture { get; set; }
        /// <summary>
        /// Energy pool, clamped by move to 0..1000 at the start of each call. Boost and neutrino
        /// drain are taken after that clamp, so energy can sit briefly below zero until the next
        /// call.
        /// </summary>
        public int energy { get; set; }
        /// <summary>
        /// Energy added per move call while regeneration is allowed; with slowregen it is 4 / 2 =
        /// 2.
        /// </summary>
        public int energyregen = 4;
        public int bulletCost = 150;
        /// <summary>
        /// Total cost of a fast shot: fastBulletCost - bulletCost is taken first, then bulletCost,
        /// so 550 + 150 = 700.
        /// </summary>
        public int fastBulletCost = 700;
        public int bulletSpeed = 7;
        public int tankSpeed = 2;
        public bool slowregen { get; set; }
        /// <summary>
        /// Milliseconds left before regeneration resumes; boosting, firing and holding neutrino
        /// reset it to 250.
        /// </summary>
        public Double regentimer { get; set; }
        public List<Bullet> bullets { get; set; }
        public Double bulletTime { get; set; }
        public float rotation { get; set; }
        public Vector2 position { get; set; }
        public Vector2 velocity { get; set; }
        public Rectangle shape { get; set; }
        public Vector2 screenSize { get; set; }
        public int health { get; set; }
        public int size { get; set; }
        /// <summary>
        /// Milliseconds of vibration left; a positive value keeps the pad vibrating and a negative
        /// value stops it.
        /// </summary>
        public Double rumbleTimer { get; set; }
        public bool neutrino { get; set; }
        /// <summary>
        /// -1 is the normal state; -2 means neutrino just ended and checkCollisions has not yet
        /// found an overlapping wall; a wall index means that wall is still overlapped and is not
        /// pushed against; below -2 is a step value left from the wall scan. Any value other than
        /// -1 blocks regeneration, firing and being hit.
        /// </summary>
        public int neutrinosafety { get; set; }
        /// <summary>
        /// Count of walls this tank did not overlap in the last checkCollisions pass; when it
        /// reaches walls.Count the tank is clear and neutrinosafety returns to -1.
        /// </summary>
        public int neutrinowalls { get; set; }
        public bool entangled { get; set; }
        /// <summary>
        /// Milliseconds left of the entangle link; while nonzero, regeneration is held.
        /// </summary>
        public Double entangletimer { get; set; }

        /// <summary>
        /// Starts a tank with full energy, 8 health, normal wall state and no entangle link; shape
        /// is a size-by-size square used only for its width and height.
        /// </summary>
        public Tank(Texture2D tex, Texture2D bulletTex, int siz, float rot, Vector2 pos, Vector2 vel, Vector2 screen)
        {
            texture = tex;
            bulletTexture = bulletTex;
            energy = 1000;
            slowregen = false;
            regentimer = 0;
            bulletTime = 2;
            size = siz;
            bullets = new List<Bullet>();
            rotation = rot;
            position = pos;
            velocity = vel;
            // Only Width and Height of this rectangle are read; its origin is rebuilt from
            // position wherever a collision test needs it.
            shape = new Rectangle(0, 0, size, size);
            screenSize = screen;
            health = 8;
            // A 5 ms start value, so the first move call sets the pad vibrating and later calls
            // count it down and stop it.
            rumbleTimer = 5.0;
            neutrino = false;
            neutrinosafety = -1;
            neutrinowalls = 0;
            entangled = false;
            entangletimer = 0;
        }

        /// <summary>
        /// Runs the rumble countdown. newsecs in seconds raises the timer to newsecs * 1000 ms if
        /// that is longer, so a new pulse never shortens a running one; with newsecs == 0,
        /// milliseconds is subtracted instead. Example: updateRumble(.2, 0, p) on a stopped pad
        /// sets the timer to 200, and vibration starts on the next call because the on-check runs
        /// before the raise.
        /// </summary>
        public void updateRumble(Double newsecs, Double milliseconds, PlayerIndex player)
        {
            if (rumbleTimer > 0)
                GamePad.SetVibration(player, 1, 1);
            if (newsecs * 1000 > rumbleTimer)
                rumbleTimer = newsecs * 1000;
            if (newsecs == 0 && milliseconds > 0)
                rumbleTimer -= milliseconds;
            if (rumbleTimer < 0)
                GamePad.SetVibration(player, 0, 0);
        }

        public void move(GamePadState gamepad, GamePadState pGamepad, Double milliseconds, PlayerIndex player, SoundBank sounds)
        {
            // The countdown runs every frame, even when the tank is dead, so a death rumble still
            // stops.
            updateRumble(0, milliseconds, player);
            if (health > 0)
            {
                if (regentimer > 0)
                    regentimer -= milliseconds;
                if (regentimer < 0)
                {
                    regentimer = 0;
                }
                // Regeneration waits for all three: no recent spending, normal wall state, and no
                // active entangle link.
                if (regentimer == 0 && neutrinosafety == -1 && entangletimer == 0)
                {
                    if (!slowregen)
                        energy += energyregen;
                    else
                        energy += energyregen / 2;
                }
                if (energy > 1000)
                {
                    energy = 1000;
                }
                // Slow regeneration, set by entangling, lasts until energy climbs above 750.
                if (energy > 750)
                    slowregen = false;
                if (energy < 0)
                    energy = 0;
                velocity = Vector2.Zero;
                velocity = velocity + new Vector2(tankSpeed * gamepad.ThumbSticks.Left.X, 0);
                // Thumbstick Y is positive upward while screen Y grows downward, so Y is
                // subtracted. Full stick gives 2 pixels per call on each axis.
                velocity = velocity - new Vector2(0, tankSpeed * gamepad.ThumbSticks.Left.Y);
                // Boost costs 5 energy per call held. It multiplies speed by 2.5 while energy
                // stays positive, or by 1.5 once it is spent.
                if (gamepad.IsButtonDown(Buttons.A))
                {
                    energy -= 5;
                    if (energy > 0)
                        velocity *= 2.5f;
                    else
                        velocity *= 1.5f;
                    regentimer = 250;
                }
                position += velocity;
                // Keeps the tank's square on screen; the top edge is 100 pixels down instead of 0.
                // Example with size 40 and screen width 800: X is held within 20..780.
                if (position.X + size / 2 > screenSize.X)
                    position = new Vector2(screenSize.X - size / 2, position.Y);
                if (position.Y < 100 + size / 2)
                    position = new Vector2(position.X, 100 + size / 2);
                if (position.X < size / 2)
                    position = new Vector2(size / 2, position.Y);
                if (position.Y + size / 2 > screenSize.Y)
                    position = new Vector2(position.X, screenSize.Y - size / 2);

                // Fires only on the frame the right trigger crosses 0.5, in normal wall state,
                // with more than bulletCost energy.
                if (neutrinosafety == -1 && gamepad.Triggers.Right > 0.5f && pGamepad.Triggers.Right < 0.5f && energy > bulletCost)
                {
                    int speed = bulletSpeed;
                    // The left trigger scales speed as bulletSpeed * 4/3 * trigger, truncated.
                    // Example: trigger 0.75 gives 7, 0.5 gives (int)4.67 = 4, and a full trigger
                    // without enough energy for a fast shot gives 9.
                    if (gamepad.Triggers.Left > 0)
                        speed = (int)(bulletSpeed * (4.0 / 3.0) * gamepad.Triggers.Left);
                    // A full left trigger with more than 700 energy fires at double speed, 14, for
                    // a total of 700 energy.
                    if (gamepad.Triggers.Left == 1 && energy > fastBulletCost)
                    {
                        speed = bulletSpeed * 2;
                        energy -= fastBulletCost - bulletCost;
                        sounds.PlayCue("fastfire");
                    }
                    else
                        sounds.PlayCue("fire");
                    // The bullet takes this tank's neutrino flag and one of two 20-pixel frames
                    // chosen at random. It spawns size/2 + 12 pixels out along the aim, shifted by
                    // -10,-10 to centre its 20-pixel square there. Reflecting (cos, sin) across
                    // the Y normal gives (cos, -sin), which turns the math-style angle into screen
                    // direction.
                    bullets.Add(new Bullet(bulletTexture, bulletTime, speed, 1, neutrino, 20, new Rectangle(new Random().Next(2) * 20, 0, 20, 20), position + (size / 2 + 12) * new Vector2((float)Math.Cos(rotation), -(float)Math.Sin(rotation)) + new Vector2(-10, -10), Vector2.Reflect(new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation)), new Vector2(0, 1)), screenSize));
                    energy -= bulletCost;
                    regentimer = 250;
                }
                // Aim changes only when both stick axes are nonzero, so a stick pushed exactly
                // along one axis keeps the old rotation.
                if (gamepad.ThumbSticks.Right.X != 0 && gamepad.ThumbSticks.Right.Y != 0)
                {
                    // Angle in radians with Y up, matching the (cos, -sin) screen conversion used
                    // when firing.
                    rotation = (float)Math.Atan2(gamepad.ThumbSticks.Right.Y, gamepad.ThumbSticks.Right.X);
                }
                // Neutrino starts on the press edge of the right shoulder for 600 energy. While it
                // stays held, each call drains 5 and blocks regen; it ends when energy reaches -1
                // or the button is released.
                if (energy > 600 && gamepad.IsButtonDown(Buttons.RightShoulder) && pGamepad.IsButtonUp(Buttons.RightShoulder))
                {
                    energy -= 600;
                    neutrino = true;
                    sounds.PlayCue("neutrino");
                }
                else if (gamepad.IsButtonDown(Buttons.RightShoulder) && neutrino)
                {
                    energy -= 5;
                    regentimer = 250;
                    if (energy <= -1)
                    {
                        neutrino = false;
                        // -2 tells checkCollisions to find the wall the tank may be inside and
                        // leave it unpushed until the tank is clear.
                        neutrinosafety = -2;
                    }
                }
                else if (neutrino && gamepad.IsButtonUp(Buttons.RightShoulder) && pGamepad.IsButtonDown(Buttons.RightShoulder))
                {
                    neutrino = false;
                    neutrinosafety = -2;
                }
                // Entangling needs a full 1000 energy, spends it all, and starts a 2000 ms link
                // with slow regeneration. While the button stays held and energy is below 1000,
                // the else branch counts the link down.
                if (gamepad.IsButtonDown(Buttons.LeftShoulder) && energy >= 1000)
                {
                    entangled = true;
                    energy -= 1000;
                    slowregen = true;
                    entangletimer = 2000;
                    sounds.PlayCue("entangle");
                }
                else
                {
                    entangletimer -= milliseconds;
                    if (entangletimer <= 0)
                    {
                        entangled = false;
                        entangletimer = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Resolves one frame of collisions for both tanks in a fixed order: walls for each tank,
        /// tank against tank, this tank's bullets, then the enemy's bullets, and finally rotation
        /// sharing. player1 steers this tank's slide along walls and player2 the enemy's.
        /// </summary>
        public void checkCollisions(Tank enemy, List<Wall> walls, GamePadState player1, GamePadState player2, SoundBank sounds)
        {
            // Both counters are rebuilt each call and compared to walls.Count during the scan.
            neutrinowalls = 0;
            enemy.neutrinowalls = 0;
            int index = 0;
            while (index < walls.Count)
            {
                // Any step value below -1 starts each wall check again at -2, so only the value
                // left after the last wall survives the call.
                if (neutrinosafety < -1)
                    neutrinosafety = -2;
                // A wall's rectangle starts at its position; the tank's starts at its centre minus
                // half its size. A tank in neutrino state skips this test and passes through
                // walls.
                if ((!neutrino) && new Rectangle((int)walls[index].position.X, (int)walls[index].position.Y, walls[index].shape.Width, walls[index].shape.Height).Intersects(new Rectangle((int)position.X - (size / 2), (int)position.Y - (size / 2), shape.Width, shape.Height)))
                {
                    // The first wall the tank overlaps after neutrino ends is recorded and exempt
                    // from pushing, so the tank can leave it.
                    if (neutrinosafety == -2)
                        neutrinosafety = index;
                    if (neutrinosafety != index)
                    {
                        // The push direction depends on which side of the wall the tank's centre
                        // lies. Left or right of the wall, holding the stick down or up while
                        // above or below it snaps the tank onto that face instead of the side. A
                        // centre inside the wall's box on both axes is not pushed.
                        if (position.X < walls[index].position.X)
                        {
                            if (player1.IsButtonDown(Buttons.LeftThumbstickDown) && position.Y < walls[index].position.Y)
                                position = new Vector2(position.X, walls[index].position.Y - (size / 2));
                            else if (player1.IsButtonDown(Buttons.LeftThumbstickUp) && position.Y > walls[index].position.Y + walls[index].shape.Height)
                                position = new Vector2(position.X, walls[index].position.Y + walls[index].shape.Height + (size / 2));
                            else
                                position = new Vector2(walls[index].position.X - (size / 2), position.Y);

                        }
                        else if (position.X > walls[index].position.X + walls[index].shape.Width)
                        {
                            if (player1.IsButtonDown(Buttons.LeftThumbstickDown) && position.Y < walls[index].position.Y)
                                position = new Vector2(position.X, walls[index].position.Y - (size / 2));
                            else if (player1.IsButtonDown(Buttons.LeftThumbstickUp) && position.Y > walls[index].position.Y + walls[index].shape.Height)
                                position = new Vector2(position.X, walls[index].position.Y + walls[index].shape.Height + (size / 2));
                            else
                                position = new Vector2(walls[index].position.X + walls[index].shape.Width + (size / 2), position.Y);

                        }
                        else
                        {
                            if (position.Y < walls[index].position.Y)
                                position = new Vector2(position.X, walls[index].position.Y - (size / 2));
                            else if (position.Y > walls[index].position.Y + walls[index].shape.Height)
                                position = new Vector2(position.X, walls[index].position.Y + walls[index].shape.Height + (size / 2));

                        }
                    }

                }
                else
                {
                    // Leaving the recorded wall returns the tank to normal state.
                    if (index == neutrinosafety && !new Rectangle((int)walls[index].position.X, (int)walls[index].position.Y, walls[index].shape.Width, walls[index].shape.Height).Intersects(new Rectangle((int)position.X - (size / 2), (int)position.Y - (size / 2), shape.Width, shape.Height)))
                    {
                        neutrinosafety = -1;
                    }
                    else if (neutrinosafety < -1 && !new Rectangle((int)walls[index].position.X, (int)walls[index].position.Y, walls[index].shape.Width, walls[index].shape.Height).Intersects(new Rectangle((int)position.X - (size / 2), (int)position.Y - (size / 2), shape.Width, shape.Height)))
                    {
                        neutrinosafety -= 1;
                    }
                }
                // Counts walls the tank does not overlap, whatever its state; once every wall is
                // counted, any pending safety value clears.
                if (!new Rectangle((int)walls[index].position.X, (int)walls[index].position.Y, walls[index].shape.Width, walls[index].shape.Height).Intersects(new Rectangle((int)position.X - (size / 2), (int)position.Y - (size / 2), shape.Width, shape.Height)))
                {
                    neutrinowalls += 1;
                }
                if (neutrinowalls == walls.Count)
                    neutrinosafety = -1;
                //enemy collision middle
                if (enemy.neutrinosafety < -1)
                    enemy.neutrinosafety = -2;
                // Mirror of the checks above for the enemy tank, using player two's pad.
                if ((!enemy.neutrino) && new Rectangle((int)walls[index].position.X, (int)walls[index].position.Y, walls[index].shape.Width, walls[index].shape.Height).Intersects(new Rectangle((int)enemy.position.X - (enemy.size / 2), (int)enemy.position.Y - (enemy.size / 2), enemy.shape.Width, enemy.shape.Height)))
                {
                    if (enemy.neutrinosafety == -2)
                        enemy.neutrinosafety = index;
                    if (enemy.neutrinosafety != index)
                    {
                        if (enemy.position.X < walls[index].position.X)
                        {
                            if (player2.IsButtonDown(Buttons.LeftThumbstickDown) && enemy.position.Y < walls[index].position.Y)
                                enemy.position = new Vector2(enemy.position.X, walls[index].position.Y - (enemy.size / 2));
                            else if (player2.IsButtonDown(Buttons.LeftThumbstickUp) && enemy.position.Y > walls[index].position.Y + walls[index].shape.Height)
                                enemy.position = new Vector2(enemy.position.X, walls[index].position.Y + walls[index].shape.Height + (enemy.size / 2));
                            else
                                enemy.position = new Vector2(walls[index].position.X - (enemy.size / 2), enemy.position.Y);

                        }
                        else if (enemy.position.X > walls[index].position.X + walls[index].shape.Width)
                        {
                            if (player2.IsButtonDown(Buttons.LeftThumbstickDown) && enemy.position.Y < walls[index].position.Y)
                                enemy.position = new Vector2(enemy.position.X, walls[index].position.Y - (enemy.size / 2));
                            else if (player2.IsButtonDown(Buttons.LeftThumbstickUp) && enemy.position.Y > walls[index].position.Y + walls[index].shape.Height)
                                enemy.position = new Vector2(enemy.position.X, walls[index].position.Y + walls[index].shape.Height + (enemy.size / 2));
                            else
                                enemy.position = new Vector2(walls[index].position.X + walls[index].shape.Width + (enemy.size / 2), enemy.position.Y);

                        }
                        else
                        {
                            if (enemy.position.Y < walls[index].position.Y)
                                enemy.position = new Vector2(enemy.position.X, walls[index].position.Y - (enemy.size / 2));
                            else if (enemy.position.Y > walls[index].position.Y + walls[index].shape.Height)
                                enemy.position = new Vector2(enemy.position.X, walls[index].position.Y + walls[index].shape.Height + (enemy.size / 2));

                        }
                    }
                }
                else
                {
                    if (index == enemy.neutrinosafety && !new Rectangle((int)walls[index].position.X, (int)walls[index].position.Y, walls[index].shape.Width, walls[index].shape.Height).Intersects(new Rectangle((int)enemy.position.X - (enemy.size / 2), (int)enemy.position.Y - (enemy.size / 2), enemy.shape.Width, enemy.shape.Height)))
                    {
                        enemy.neutrinosafety = -1;
                    }
                    else if (enemy.neutrinosafety < -1 && !new Rectangle((int)walls[index].position.X, (int)walls[index].position.Y, walls[index].shape.Width, walls[index].shape.Height).Intersects(new Rectangle((int)enemy.position.X - (enemy.size / 2), (int)enemy.position.Y - (enemy.size / 2), enemy.shape.Width, enemy.shape.Height)))
                    {
                        enemy.neutrinosafety -= 1;
                    }
                }
                if (!new Rectangle((int)walls[index].position.X, (int)walls[index].position.Y, walls[index].shape.Width, walls[index].shape.Height).Intersects(new Rectangle((int)enemy.position.X - (enemy.size / 2), (int)enemy.position.Y - (enemy.size / 2), enemy.shape.Width, enemy.shape.Height)))
                {
                    enemy.neutrinowalls += 1;
                }
                if (enemy.neutrinowalls == walls.Count)
                    enemy.neutrinosafety = -1;
                index++;
            }
            // With no walls the counters never equal a nonzero count, so the safety state is
            // cleared directly.
            if (walls.Count == 0)
            {
                neutrinosafety = -1;
                enemy.neutrinosafety = -1;
            }

            //tank vs enemy tank collision
            if (!neutrino && !enemy.neutrino && neutrinosafety == -1 && enemy.neutrinosafety == -1 && health > 0 && enemy.health > 0)
            {
                if (Math.Pow((position - enemy.position).Length(), 2) < Math.Pow(((enemy.size / 2) + (size / 2)), 2))
                {
                    health = 0;
                    enemy.health = 0;
                    // Each tank rumbles for 2.7 s through its own timer. Player 2 is also
                    // driven directly.
                    updateRumble(2.7, 0, PlayerIndex.One);
                    GamePad.SetVibration(PlayerIndex.Two, 1, 1);
                    enemy.updateRumble(2.7, 0, PlayerIndex.Two);
                    sounds.PlayCue("pop");
                }
            }
            //tank and bullet/tank and tank
            index = bullets.Count - 1;
            // Walks backwards so RemoveAt does not shift bullets that are still to be checked.
            while (index >= 0)
            {
                //when enemy tank not neutrino is hit
                if (!enemy.neutrino && enemy.neutrinosafety == -1 && !bullets[index].neutrino && enemy.health > 0
                    && Math.Pow((enemy.position + new Vector2(-enemy.size / 4, -enemy.size / 4) - bullets[index].position - new Vector2(-bullets[index].size / 4, -bullets[index].size / 4)).Length(), 2) < Math.Pow(((enemy.size / 2) + (bullets[index].size / 2)), 2))
                {
                    bullets.RemoveAt(index);
                    enemy.health -= 1;
                    enemy.updateRumble(.2, 0, PlayerIndex.Two);
                    sounds.PlayCue("hit");
                    // While either tank is entangled, damage to one is dealt to both.
                    if (entangled || enemy.entangled)
                    {
                        health -= 1;
                        updateRumble(.2, 0, PlayerIndex.One);
                    }
                }

                //when tank not neutrino is hit
                else if (!neutrino && neutrinosafety == -1 && !bullets[index].neutrino && health > 0
                    && Math.Pow((position + new Vector2(-size / 4, -size / 4) - bullets[index].position - new Vector2(-bullets[index].size / 4, -bullets[index].size / 4)).Length(), 2) < Math.Pow(((size / 2) + (bullets[index].size / 2)), 2))
                {
                    bullets.RemoveAt(index);
                    health -= 1;
                    updateRumble(.2, 0, PlayerIndex.One);
                    sounds.PlayCue("hit");
                    if (entangled || enemy.entangled)
                    {
                        enemy.health -= 1;
                        enemy.updateRumble(.2, 0, PlayerIndex.Two);
                    }
                }
                else
                {
                    // A bullet that hits no tank is tested against every enemy bullet, and both
                    // are removed on contact. After a removal, bullets[index] may be past the end
                    // of the list; that throws ArgumentOutOfRangeException, which is caught so the
                    // inner loop runs to its end.
                    int i = enemy.bullets.Count - 1;
                    while (i >= 0)
                    {
                        try
                        {
                            if (!bullets[index].neutrino && !enemy.bullets[i].neutrino)
                            {
                                if (Math.Pow((bullets[index].position + new Vector2(-bullets[index].size / 4, -bullets[index].size / 4) - enemy.bullets[i].position - new Vector2(-enemy.bullets[i].size / 4, -enemy.bullets[i].size / 4)).Length(), 2) < Math.Pow(((bullets[index].size / 2) + (enemy.bullets[i].size / 2)), 2))
                                {
                                    enemy.bullets.RemoveAt(i);
                                    bullets.RemoveAt(index);
                                }
                            }
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                        }
                        i--;
                    }
                    i = bullets.Count - 1;
                    while (i >= 0)
                    {
                        try
                        {
                            // Then against this tank's other bullets. The higher index is removed
                            // first so the lower one still points at the right bullet; index moves
                            // down when the lower bullet came before it.
                            if (index != i && !bullets[index].neutrino && !bullets[i].neutrino)
                            {
                                if (Math.Pow((bullets[index].position + new Vector2(-bullets[index].size / 4, -bullets[index].size / 4) - bullets[i].position - new Vector2(-bullets[i].size / 4, -bullets[i].size / 4)).Length(), 2) < Math.Pow(((bullets[index].size / 2) + (bullets[i].size / 2)), 2))
                                {
                                    bullets.RemoveAt(Math.Max(index, i));
                                    bullets.RemoveAt(Math.Min(index, i));
                                    if (i < index)
                                        index -= 1;
                                }
                            }
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                        }
                        i--;
                    }
                }
                index--;
            }
            // Rival bullets can only hit this tank while it is solid and in normal wall state. A
            // rival bullet can also hit the rival itself, whatever state this tank is in.
            {
                // Same backward scan over the enemy's bullets, with hits on this tank tested
                // before hits on the enemy.
                index = enemy.bullets.Count - 1;
                while (index >= 0)
                {
                    if (!neutrino && neutrinosafety == -1 && !enemy.bullets[index].neutrino && health > 0
                        && Math.Pow((position + new Vector2(-size / 4, -size / 4) - enemy.bullets[index].position - new Vector2(-enemy.bullets[index].size / 4, -enemy.bullets[index].size / 4)).Length(), 2) < Math.Pow(((size / 2) + (enemy.bullets[index].size / 2)), 2))
                    {
                        enemy.bullets.RemoveAt(index);
                        health -= 1;
                        updateRumble(.2, 0, PlayerIndex.One);
                        sounds.PlayCue("hit");
                        if (entangled || enemy.entangled)
                        {
                            enemy.health -= 1;
                            enemy.updateRumble(.2, 0, PlayerIndex.Two);
                        }
                    }
                    else if (!enemy.neutrino && enemy.neutrinosafety == -1 && !enemy.bullets[index].neutrino && enemy.health > 0
                        && Math.Pow((enemy.position + new Vector2(-enemy.size / 4, -enemy.size / 4) - enemy.bullets[index].position - new Vector2(-enemy.bullets[index].size / 4, -enemy.bullets[index].size / 4)).Length(), 2) < Math.Pow(((enemy.size / 2) + (enemy.bullets[index].size / 2)), 2))
                    {
                        enemy.bullets.RemoveAt(index);
                        enemy.health -= 1;
                        enemy.updateRumble(.2, 0, PlayerIndex.Two);
                        sounds.PlayCue("hit");
                        if (entangled || enemy.entangled)
                        {
                            health -= 1;
                            updateRumble(.2, 0, PlayerIndex.One);
                        }
                    }
                    else
                    {
                        // Enemy bullets that hit no tank cancel in pairs within the enemy's list,
                        // using the same removal order and index adjustment as above.
                        int i = enemy.bullets.Count - 1;
                        while (i >= 0)
                        {
                            try
                            {
                                if (index != i && !enemy.bullets[index].neutrino && !enemy.bullets[i].neutrino)
                                {
                                    if (Math.Pow((enemy.bullets[index].position + new Vector2(-enemy.bullets[index].size / 4, -enemy.bullets[index].size / 4) - enemy.bullets[i].position - new Vector2(-enemy.bullets[i].size / 4, -enemy.bullets[i].size / 4)).Length(), 2) < Math.Pow(((enemy.bullets[index].size / 2) + (enemy.bullets[i].size / 2)), 2))
                                    {
                                        enemy.bullets.RemoveAt(Math.Max(index, i));
                                        enemy.bullets.RemoveAt(Math.Min(index, i));
                                        if (i < index)
                                            index -= 1;
                                    }
                                }
                            }
                            catch (ArgumentOutOfRangeException)
                            {
                            }
                            i--;
                        }
                    }
                    index--;
                }
            }
            // An entangled tank forces the other to share its aim; if both are entangled, both end
            // with this tank's rotation.
            if (entangled)
                enemy.rotation = rotation;
            if (enemy.entangled)
                rotation = enemy.rotation;
        }
    }
}
