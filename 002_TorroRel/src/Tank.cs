/*
 * Holds one player's tank: its energy, health, bullets and rumble, plus a neutrino mode that lets
 * it pass through walls and an entanglement that links it to the other tank. move compares this
 * frame's gamepad with the previous frame's to regenerate and spend energy, steer, boost, fire and
 * switch modes, and it also counts down the rumble. checkCollisions is called on one tank with the
 * other as enemy and handles both at once: it pushes them out of walls, destroys both when they
 * touch, and resolves bullets against tanks and against each other. move sets neutrinosafety when
 * neutrino mode ends, and firing and regeneration stay blocked until checkCollisions finds the
 * tank clear of every wall.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace TorroRel
{
    class Tank
    {
        public Texture2D texture { get; set; }
        public Texture2D bulletTexture { get; set; }
        /// <summary>
        /// Kept between 0 and 1000 by the clamps in move. It starts full at 1000, which is the
        /// exact amount entanglement needs.
        /// </summary>
        public int energy { get; set; }
        /// <summary>
        /// Set by entanglement, this halves regeneration to 2 per call, since energyregen / 2 is 4
        /// / 2 in integer division. It is cleared once energy climbs above 750.
        /// </summary>
        public bool slowregen { get; set; }
        /// <summary>
        /// Milliseconds left before regeneration resumes. Boosting, firing and holding neutrino
        /// mode each set it to 250, so regeneration only starts after 250 ms without any of them.
        /// </summary>
        public double regentimer { get; set; }
        /// <summary>
        /// Regeneration adds energyregen on each move call. A normal shot costs bulletCost. A fast
        /// shot costs fastBulletCost in total: 150 for the shot plus 550 extra.
        /// </summary>
        public int energyregen = 4, bulletCost = 150, fastBulletCost = 700;
        public List<Bullet> bullets { get; set; }
        public double bulletTime { get; set; }
        public int bulletSpeed { get; set; }
        public int tankSpeed { get; set; }
        public float rotation { get; set; }
        /// <summary>
        /// This is the tank's centre. The collision rectangles below are built from position minus
        /// size / 2, and the screen clamps in move keep half the size away from each edge.
        /// </summary>
        public Vector2 position { get; set; }
        public Vector2 velocity { get; set; }
        /// <summary>
        /// Only Width and Height are read. The rectangle sits at the origin, and collision tests
        /// rebuild it around position.
        /// </summary>
        public Rectangle shape { get; set; }
        public Vector2 screenSize { get; set; }
        /// <summary>
        /// Each bullet hit takes 1, and touching the other tank sets it to 0. Whenever it is 0 or
        /// below, move does nothing but count down the rumble.
        /// </summary>
        public int health { get; set; }
        public int size { get; set; }
        /// <summary>
        /// Milliseconds of vibration left. updateRumble turns the motors off only once this drops
        /// below zero.
        /// </summary>
        public double rumbleTimer { get; set; }
        /// <summary>
        /// Every energy cost is multiplied by this value. With 1, costs apply in full. With 0,
        /// energy is never spent, but the energy checks that gate actions still apply.
        /// </summary>
        public int infiniteEnergy { get; set; }
        /// <summary>
        /// While true, checkCollisions skips this tank's wall pushes and all hits on it, and any
        /// bullet fired now carries the flag as well.
        /// </summary>
        public bool neutrino { get; set; }
        /// <summary>
        /// -1 means the tank is solid and settled. When neutrino mode ends it becomes -2, meaning
        /// no wall has been claimed yet. It is set to a wall's index while the tank still overlaps
        /// that wall, which lets the tank stay inside it. It returns to -1 once the tank overlaps
        /// no wall. Any value other than -1 blocks regeneration, firing and all hits on this tank.
        /// </summary>
        public int neutrinosafety { get; set; }
        /// <summary>
        /// Counts the walls the tank does not overlap during one checkCollisions pass. If it
        /// reaches walls.Count, the tank is clear of all walls.
        /// </summary>
        public int neutrinowalls { get; set; }
        public bool entangled { get; set; }
        /// <summary>
        /// Milliseconds of entanglement left. It starts at 2000 and stops regeneration until it
        /// reaches zero.
        /// </summary>
        public double entangletimer { get; set; }

        /// <summary>
        /// Starts at full energy, 8 health and no special mode. Each tank owns its own bullet list.
        /// </summary>
        public Tank(Texture2D tex, Texture2D bulletTex, int tSpeed, int bSpeed, int infin, int siz, float rot, Vector2 pos, Vector2 vel, Vector2 screen)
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
            shape = new Rectangle(0, 0, size, size);
            screenSize = screen;
            health = 8;
            rumbleTimer = 0;
            neutrino = false;
            neutrinosafety = -1;
            neutrinowalls = 0;
            entangled = false;
            entangletimer = 0;
            tankSpeed = tSpeed;
            bulletSpeed = bSpeed;
            infiniteEnergy = infin;
        }

        /// <summary>
        /// newsecs asks for that many seconds of vibration, and milliseconds is the frame time used
        /// for counting down. A new request only ever lengthens the remaining time: a 0.2 s hit
        /// during a 2.7 s rumble leaves 2700 ms. The motors switch on at the start of the next call
        /// after a request.
        /// </summary>
        public void updateRumble(double newsecs, double milliseconds, PlayerIndex player)
        {
            if (rumbleTimer > 0)
            {
                GamePad.SetVibration(player, 1.0f, 1.0f);
            }
            // Keeps the larger of the remaining time and the request. A negative leftover is
            // replaced by any positive request.
            if (newsecs * 1000 > rumbleTimer)
            {
                rumbleTimer = newsecs * 1000;
            }
            // Only a pure countdown call (newsecs 0) subtracts time, so a request is never
            // shortened in the same call that makes it.
            if (newsecs == 0 && milliseconds > 0)
            {
                rumbleTimer -= milliseconds;
            }
            if (rumbleTimer < 0)
            {
                GamePad.SetVibration(player, 0.0f, 0.0f);
            }
        }

        public void move(GamePadState gamepad, GamePadState pGamepad, double milliseconds, PlayerIndex player, SoundBank sounds)
        {
            // The countdown runs before the health check, so vibration from a fatal hit still
            // stops even though the tank no longer moves.
            updateRumble(0, milliseconds, player);
            if (health > 0)
            {
                if (regentimer > 0)
                {
                    regentimer -= milliseconds;
                }
                if (regentimer < 0)
                {
                    regentimer = 0;
                }
                // Regeneration needs the 250 ms pause to be over, no entanglement running and no
                // pending wall exit after neutrino mode.
                if (regentimer == 0 && entangletimer == 0 && neutrinosafety == -1)
                {
                    if (!slowregen)
                    {
                        energy += energyregen;
                    }
                    else
                    {
                        energy += energyregen / 2;
                    }
                }
                // Regeneration and costs are clamped only here, before this frame's spending. That
                // is why the neutrino hold below can push energy below zero and test for it.
                if (energy > 1000)
                {
                    energy = 1000;
                }
                if (energy > 750)
                {
                    slowregen = false;
                }
                if (energy < 0)
                {
                    energy = 0;
                }
                // Velocity is rebuilt from the stick every call, so there is no momentum.
                velocity = Vector2.Zero;

                velocity += new Vector2(tankSpeed * gamepad.ThumbSticks.Left.X, 0);

                // Stick Y is positive when pushed up, but screen Y grows downward, so it is
                // subtracted.
                velocity -= new Vector2(0, tankSpeed * gamepad.ThumbSticks.Left.Y);

                // Boosting drains 5 per call and multiplies speed by 2.5, or by only 1.5 once
                // energy is spent. For example, tankSpeed 4 with the stick fully right gives
                // velocity (4,0), which becomes (10,0) while boosting.
                if (gamepad.IsButtonDown(Buttons.RightShoulder))
                {
                    energy -= 5 * infiniteEnergy;
                    if (energy > 0)
                    {
                        velocity *= 2.5f;
                    }
                    else
                    {
                        velocity *= 1.5f;
                    }
                    regentimer = 250;
                }
                position += velocity;
                
                // Clamps the centre so the whole square stays on screen. The top 100 pixels are
                // kept out of as well.
                if (position.X + size / 2 > screenSize.X)
                {
                    position = new Vector2(screenSize.X - size / 2, position.Y);
                }

                if (position.Y < 100 + size / 2)
                {
                    position = new Vector2(position.X, 100 + size / 2);
                }

                if (position.X < size / 2)
                {
                    position = new Vector2(size / 2, position.Y);
                }

                if (position.Y + size / 2 > screenSize.Y)
                {
                    position = new Vector2(position.X, screenSize.Y - size / 2);
                }

                // Firing is allowed only when neutrinosafety is -1, so never while the tank is
                // still leaving a wall after neutrino mode.
                if (neutrinosafety == -1)
                {
                    // Fires on the frame the right trigger crosses 0.5, so holding it fires once.
                    // Energy must be strictly above bulletCost.
                    if (gamepad.Triggers.Right > 0.5f && pGamepad.Triggers.Right < 0.5f && energy > bulletCost)
                    {
                        int newBulletSpeed = bulletSpeed;
                        if (gamepad.Triggers.Left > 0)
                        {
                            // A partly pulled left trigger scales speed up to 4/3. For example,
                            // bulletSpeed 9 with the left trigger at 0.5 gives (int)6.0 = 6, and
                            // at 1.0 it gives 12.
                            newBulletSpeed = (int)(bulletSpeed * 4.0 / 3.0 * gamepad.Triggers.Left);
                        }
                        // A fully pulled left trigger with more than 700 energy fires at double
                        // speed and takes the 550 extra here. The 150 base cost is taken after the
                        // bullet is added. With 700 or less, the 4/3 speed from above stays.
                        if (gamepad.Triggers.Left == 1 && energy > fastBulletCost)
                        {
                            newBulletSpeed = (int)(bulletSpeed * 2.0f);
                            energy -= (fastBulletCost - bulletCost) * infiniteEnergy;
                            sounds.PlayCue("fastfire");
                        }
                        else
                        {
                            sounds.PlayCue("fire");
                        }
                        // The bullet spawns size/2 + 12 pixels out along the barrel, shifted by
                        // (-10,-10) for its 20-pixel size. Reflecting (cos, sin) across the normal
                        // (0,1) gives (cos, -sin), which converts the stick angle into screen
                        // direction. The rectangle's X is 0 or 20, chosen at random.
                        bullets.Add(new Bullet(bulletTexture, bulletTime, newBulletSpeed, 1, neutrino, 20, new Rectangle(new Random().Next(2) * 20, 0, 20, 20),
                            position + ((size / 2) + 12) * new Vector2((float)Math.Cos(rotation), -(float)Math.Sin(rotation)) + new Vector2(-10, -10), 
                            Vector2.Reflect(new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation)), new Vector2(0, 1)), screenSize));
                        energy -= bulletCost * infiniteEnergy;
                        regentimer = 250;
                    }
                }
                // Rotation changes only when both right-stick axes are nonzero. atan2 gives the
                // angle in standard orientation, and the Y flip happens when firing.
                if (gamepad.ThumbSticks.Right.X != 0 && gamepad.ThumbSticks.Right.Y != 0)
                {
                    rotation = (float)Math.Atan2(gamepad.ThumbSticks.Right.Y, gamepad.ThumbSticks.Right.X);
                }

                // Pressing the left shoulder with more than 500 energy pays 500 and enters
                // neutrino mode. The first frame of the press takes this branch.
                if (energy > 500 && gamepad.IsButtonDown(Buttons.LeftShoulder) && pGamepad.IsButtonUp(Buttons.LeftShoulder))
                {
                    energy -= 500 * infiniteEnergy;
                    neutrino = true;
                    sounds.PlayCue("neutrino");
                }
                else if (gamepad.IsButtonDown(Buttons.LeftShoulder) && neutrino)
                {
                    // Holding the left shoulder costs 5 per call and pauses regeneration. Running
                    // out of energy ends the mode just as releasing the button does.
                    energy -= 5 * infiniteEnergy;
                    regentimer = 250;
                    if (energy < 0)
                    {
                        neutrino = false;
                        neutrinosafety = -2;
                    }
                }
                else if (neutrino && gamepad.IsButtonUp(Buttons.LeftShoulder) && pGamepad.IsButtonDown(Buttons.LeftShoulder))
                {
                    // Leaving neutrino mode sets -2 so checkCollisions can claim whatever wall the
                    // tank is still inside, instead of throwing it out.
                    neutrino = false;
                    neutrinosafety = -2;
                }


                // Entanglement needs a fresh press of Back and full energy. It empties the energy
                // bar, forces slow regeneration and lasts 2000 ms.
                if (gamepad.IsButtonDown(Buttons.Back) && pGamepad.IsButtonUp(Buttons.Back) && energy >= 1000)
                {
                    entangled = true;
                    energy -= 1000 * infiniteEnergy;
                    slowregen = true;
                    entangletimer = 2000;
                    sounds.PlayCue("entangle");
                }
                else
                {
                    // Counts down on every call without a new activation and stops at zero, which
                    // lets regeneration resume.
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
        /// Treats this tank as player one and enemy as player two for stick input and rumble. Each
        /// wall is handled for both tanks in turn, then tank contact, then this tank's bullets,
        /// then the enemy's bullets.
        /// </summary>
        public void checkCollisions(Tank enemy, List<Wall> walls, GamePadState player1, GamePadState player2, SoundBank sounds)
        {
            // Both counters start from zero each call because they accumulate across the wall
            // loop.
            neutrinowalls = 0;
            enemy.neutrinowalls = 0;
            for (int i = 0; i < walls.Count; i++)
            {
                // Any value below -1 goes back to -2 before each wall. The -3 set further down for
                // a wall the tank misses does not carry over, so a later overlapped wall can still
                // be claimed.
                if (neutrinosafety < -1)
                {
                    neutrinosafety = -2;
                }
                if (!neutrino)
                {
                    if (new Rectangle((int)walls[i].position.X, (int)walls[i].position.Y, walls[i].shape.Width, walls[i].shape.Height).Intersects(new Rectangle((int)position.X - size / 2, (int)position.Y - size / 2, shape.Width, shape.Height)))
                    {
                        // The first wall found overlapping while no wall is claimed becomes the
                        // tank's claimed wall, and the tank may stay inside it.
                        if (neutrinosafety == -2)
                        {
                            neutrinosafety = i;
                        }
                        // Any other overlapped wall pushes the tank out. When the centre is left
                        // of the wall, it is normally pushed to the wall's left edge. Holding the
                        // stick left while above the wall's top puts it on top instead, and
                        // holding it right while below the wall puts it underneath.
                        if (neutrinosafety != i)
                        {
                            if (position.X < walls[i].position.X)
                            {
                                if (player1.IsButtonDown(Buttons.LeftThumbstickLeft) && position.Y < walls[i].position.Y)
                                {
                                    position = new Vector2(position.X, walls[i].position.Y - size / 2);
                                }
                                else if (player1.IsButtonDown(Buttons.LeftThumbstickRight) && position.Y > walls[i].position.Y + walls[i].shape.Height)
                                {
                                    position = new Vector2(position.X, walls[i].position.Y + walls[i].shape.Height + size / 2);
                                }
                                else
                                {
                                    position = new Vector2(walls[i].position.X - size / 2, position.Y);
                                }
                            }
                            else if (position.X > walls[i].position.X + walls[i].shape.Width)
                            {
                                // The same three choices apply when the centre is right of the
                                // wall, except that the default push goes to the wall's right
                                // edge.
                                if (player1.IsButtonDown(Buttons.LeftThumbstickLeft) && position.Y < walls[i].position.Y)
                                {
                                    position = new Vector2(position.X, walls[i].position.Y - size / 2);
                                }
                                else if (player1.IsButtonDown(Buttons.LeftThumbstickRight) && position.Y > walls[i].position.Y + walls[i].shape.Height)
                                {
                                    position = new Vector2(position.X, walls[i].position.Y + walls[i].shape.Height + size / 2);
                                }
                                else
                                {
                                    position = new Vector2(walls[i].position.X + walls[i].shape.Width + size / 2, position.Y);
                                }
                            }
                            else
                            {
                                // When the centre lies within the wall's horizontal span, the push
                                // is vertical, toward the nearer side the centre is already past.
                                // If the centre is inside both spans, nothing is moved.
                                if (position.Y < walls[i].position.Y)
                                {
                                    position = new Vector2(position.X, walls[i].position.Y - size / 2);
                                }
                                else if (position.Y > walls[i].position.Y + walls[i].shape.Height)
                                {
                                    position = new Vector2(position.X, walls[i].position.Y + walls[i].shape.Height + size / 2);
                                }
                            }
                        }
                    }
                }
                // The claim ends as soon as the tank no longer overlaps its claimed wall, and the
                // tank becomes solid again.
                if (i == neutrinosafety)
                {
                    if (!new Rectangle((int)walls[i].position.X, (int)walls[i].position.Y, walls[i].shape.Width,
                        walls[i].shape.Height).Intersects(new Rectangle((int)position.X - size / 2, (int)position.Y - size / 2, shape.Width, shape.Height)))
                    {
                        neutrinosafety = -1;
                    }
                }
                if (neutrinosafety < -1)
                {
                    if (!new Rectangle((int)walls[i].position.X, (int)walls[i].position.Y, walls[i].shape.Width,
                        walls[i].shape.Height).Intersects(new Rectangle((int)position.X - size / 2, (int)position.Y - size / 2, shape.Width, shape.Height)))
                    {
                            neutrinosafety -= 1;
                    }
                }
                


                // Counts walls this tank misses. Once every wall is missed, the tank is marked
                // solid, which also covers a tank that had -2 but overlapped nothing.
                if (!new Rectangle((int)walls[i].position.X, (int)walls[i].position.Y, walls[i].shape.Width,
                        walls[i].shape.Height).Intersects(new Rectangle((int)position.X - size / 2, (int)position.Y - size / 2, shape.Width, shape.Height)))
                {
                    neutrinowalls += 1;
                }
                if (neutrinowalls == walls.Count)
                {
                    neutrinosafety = -1;
                }


                // The same wall handling is repeated for the enemy, using player two's stick for
                // the top and bottom choices.
                if (enemy.neutrinosafety < -1)
                {
                    enemy.neutrinosafety = -2;
                }
                if (!enemy.neutrino)
                {
                    if (new Rectangle((int)walls[i].position.X, (int)walls[i].position.Y, walls[i].shape.Width, walls[i].shape.Height).Intersects(
                        new Rectangle((int)enemy.position.X - enemy.size / 2, (int)enemy.position.Y - enemy.size / 2, enemy.shape.Width, enemy.shape.Height)))
                    {
                        if (enemy.neutrinosafety == -2)
                        {
                            enemy.neutrinosafety = i;
                        }
                        if (enemy.neutrinosafety != i)
                        {
                            if (enemy.position.X < walls[i].position.X)
                            {
                                if (player2.IsButtonDown(Buttons.LeftThumbstickLeft) && enemy.position.Y < walls[i].position.Y)
                                {
                                    enemy.position = new Vector2(enemy.position.X, walls[i].position.Y - enemy.size / 2);
                                }
                                else if (player2.IsButtonDown(Buttons.LeftThumbstickRight) && enemy.position.Y > walls[i].position.Y + walls[i].shape.Height)
                                {
                                    enemy.position = new Vector2(enemy.position.X, walls[i].position.Y + walls[i].shape.Height + enemy.size / 2);
                                }
                                else
                                {
                                    enemy.position = new Vector2(walls[i].position.X - enemy.size / 2, enemy.position.Y);
                                }
                            }
                            else if (enemy.position.X > walls[i].position.X + walls[i].shape.Width)
                            {
                                if (player2.IsButtonDown(Buttons.LeftThumbstickLeft) && enemy.position.Y < walls[i].position.Y)
                                {
                                    enemy.position = new Vector2(enemy.position.X, walls[i].position.Y - enemy.size / 2);
                                }
                                else if (player2.IsButtonDown(Buttons.LeftThumbstickRight) && enemy.position.Y > walls[i].position.Y + walls[i].shape.Height)
                                {
                                    enemy.position = new Vector2(enemy.position.X, walls[i].position.Y + walls[i].shape.Height + enemy.size / 2);
                                }
                                else
                                {
                                    enemy.position = new Vector2(walls[i].position.X + walls[i].shape.Width + enemy.size / 2, enemy.position.Y);
                                }
                            }
                            else
                            {
                                if (enemy.position.Y < walls[i].position.Y)
                                {
                                    enemy.position = new Vector2(enemy.position.X, walls[i].position.Y - enemy.size / 2);
                                }
                                else if (enemy.position.Y > walls[i].position.Y + walls[i].shape.Height)
                                {
                                    enemy.position = new Vector2(enemy.position.X, walls[i].position.Y + walls[i].shape.Height + enemy.size / 2);
                                }
                            }
                        }
                    }
                }
                if (i == enemy.neutrinosafety)
                {
                    if (!new Rectangle((int)walls[i].position.X, (int)walls[i].position.Y, walls[i].shape.Width,
                        walls[i].shape.Height).Intersects(new Rectangle((int)enemy.position.X - enemy.size / 2, (int)enemy.position.Y - enemy.size / 2, enemy.shape.Width, enemy.shape.Height)))
                    {
                        enemy.neutrinosafety = -1;
                    }
                }
                if (enemy.neutrinosafety < -1)
                {
                    if (!new Rectangle((int)walls[i].position.X, (int)walls[i].position.Y, walls[i].shape.Width,
                        walls[i].shape.Height).Intersects(new Rectangle((int)enemy.position.X - enemy.size / 2, (int)enemy.position.Y - enemy.size / 2, enemy.shape.Width, enemy.shape.Height)))
                    {
                        enemy.neutrinosafety -= 1;
                    }
                }



                if (!new Rectangle((int)walls[i].position.X, (int)walls[i].position.Y, walls[i].shape.Width,
                        walls[i].shape.Height).Intersects(new Rectangle((int)enemy.position.X - enemy.size / 2, (int)enemy.position.Y - enemy.size / 2, enemy.shape.Width, enemy.shape.Height)))
                {
                    enemy.neutrinowalls += 1;
                }
                if (enemy.neutrinowalls == walls.Count)
                {
                    enemy.neutrinosafety = -1;
                }
            }

            // With no walls the loop never runs, so both tanks are marked solid here.
            if (walls.Count == 0)
            {
                neutrinosafety = -1;
                enemy.neutrinosafety = -1;
            }

            // Two solid, living tanks whose centres are closer than the sum of their half sizes
            // destroy each other. For example, two 40-pixel tanks touch at a distance below 40.
            if (!neutrino && !enemy.neutrino && neutrinosafety == -1 && enemy.neutrinosafety == -1 && health > 0 && enemy.health > 0 && (Math.Pow((position - enemy.position).Length(), 2) < Math.Pow(enemy.size / 2 + size / 2, 2)))
            {
                health = 0;
                enemy.health = 0;
                // Asks for 2.7 s of rumble for each player. Player two's motors are also switched
                // on at once.
                updateRumble(2.7, 0, PlayerIndex.One);
                GamePad.SetVibration(PlayerIndex.Two, 1.0f, 1.0f);
                enemy.updateRumble(2.7, 0, PlayerIndex.Two);
                sounds.PlayCue("pop");
            }


            // Walks backward so that RemoveAt does not shift the bullets still to be checked.
            for (int i = bullets.Count - 1; i >= 0; i--)
            {
                // Checks a hit by this bullet on the enemy. Both positions are shifted by minus a
                // quarter of their size, then the squared distance is compared with the squared
                // sum of half sizes. For example, a 40-pixel tank and a 20-pixel bullet hit when
                // closer than 30.
                if (!enemy.neutrino && enemy.neutrinosafety == -1 && !bullets[i].neutrino && enemy.health > 0)
                {
                    if (Math.Pow((enemy.position + new Vector2(-enemy.size / 4, -enemy.size / 4) - bullets[i].position - new Vector2(-bullets[i].size / 4, -bullets[i].size / 4)).Length(), 2) < Math.Pow(enemy.size / 2 + bullets[i].size / 2, 2))
                    {
                        bullets.RemoveAt(i);
                        enemy.health -= 1;
                        enemy.updateRumble(0.2, 0, PlayerIndex.Two);
                        sounds.PlayCue("hit");
                        // While either tank is entangled, every hit also costs the other tank one
                        // health.
                        if (entangled || enemy.entangled)
                        {
                            health -= 1;
                            updateRumble(0.2, 0, PlayerIndex.One);
                        }
                        // The bullet is gone, so the remaining tests for this index are skipped.
                        continue;
                    }
                }
                // A tank can also be hit by its own bullets, under the same solid and alive
                // conditions.
                if (!neutrino && neutrinosafety == -1 && !bullets[i].neutrino && health > 0)
                {
                    if (Math.Pow((position + new Vector2(-size / 4, -size / 4) - bullets[i].position - new Vector2(-bullets[i].size / 4, -bullets[i].size / 4)).Length(), 2) < Math.Pow(size / 2 + bullets[i].size / 2, 2))
                    {
                        bullets.RemoveAt(i);
                        health -= 1;
                        updateRumble(0.2, 0, PlayerIndex.One);
                        sounds.PlayCue("hit");
                        if (entangled || enemy.entangled)
                        {
                            enemy.health -= 1;
                            enemy.updateRumble(0.2, 0, PlayerIndex.Two);
                        }
                        continue;
                    }
                }

                // A bullet touching an enemy bullet removes both. After bullets[i] is removed,
                // later passes read whatever now sits at i. An index past the end throws
                // ArgumentOutOfRangeException, which is caught so the remaining pairs are still
                // tried.
                for (int j = enemy.bullets.Count - 1; j >= 0; j--)
                {
                    try
                    {
                        if (!bullets[i].neutrino && !enemy.bullets[j].neutrino)
                        {
                            if (Math.Pow(((bullets[i].position + new Vector2(-bullets[i].size / 4, -bullets[i].size / 4) - enemy.bullets[j].position - new Vector2(-enemy.bullets[j].size / 4, -enemy.bullets[j].size / 4)).Length()), 2)
                                < Math.Pow(bullets[i].size / 2 + enemy.bullets[j].size / 2, 2))
                            {
                                enemy.bullets.RemoveAt(j);
                                bullets.RemoveAt(i);
                            }
                        }
                    }
                    catch (ArgumentOutOfRangeException)
                    {

                    }
                }

                for (int j = bullets.Count - 1; j >= 0; j--)
                {
                    try
                    {
                        // Two of this player's own bullets that touch remove each other. The higher
                        // index is removed first, and i is decremented when j was below it.
                        if (i != j && !bullets[i].neutrino && !bullets[j].neutrino)
                        {
                            if (Math.Pow(((bullets[i].position + new Vector2(-bullets[i].size / 4, -bullets[i].size / 4) - bullets[j].position - new Vector2(-bullets[j].size / 4, -bullets[j].size / 4)).Length()), 2)
                                < Math.Pow(bullets[i].size / 2 + bullets[j].size / 2, 2))
                            {
                                bullets.RemoveAt(Math.Max(i, j));
                                bullets.RemoveAt(Math.Min(i, j));
                                if (j < i) { i--; }
                            }
                        }
                    }
                    catch (ArgumentOutOfRangeException)
                    {

                    }
                }
            }

            // The enemy's bullets hit this tank only while it is solid. The enemy's self-hits and
            // bullet pairs below are tested whatever this tank does.
            {
                // Uses the same backward walk and the same hit test as above, now for the enemy's
                // bullets.
                for (int i = enemy.bullets.Count - 1; i >= 0; i--)
                {
                    if (!neutrino && neutrinosafety == -1 && !enemy.bullets[i].neutrino && health > 0)
                    {
                        if (Math.Pow((position + new Vector2(-size / 4, -size / 4) - enemy.bullets[i].position - new Vector2(-enemy.bullets[i].size / 4, -enemy.bullets[i].size / 4)).Length(), 2) < Math.Pow(size / 2 + enemy.bullets[i].size / 2, 2))
                        {
                            enemy.bullets.RemoveAt(i);
                            health -= 1;
                            updateRumble(0.2, 0, PlayerIndex.One);
                            sounds.PlayCue("hit");
                            if (entangled || enemy.entangled)
                            {
                                enemy.health -= 1;
                                enemy.updateRumble(0.2, 0, PlayerIndex.Two);
                            }
                            continue;
                        }
                    }
                    // The enemy can be hit by its own bullets. While either tank is entangled,
                    // this tank is also damaged.
                    if (!enemy.neutrino && enemy.neutrinosafety == -1 && !enemy.bullets[i].neutrino && enemy.health > 0)
                    {
                        if (Math.Pow((enemy.position + new Vector2(-enemy.size / 4, -enemy.size / 4) - enemy.bullets[i].position - new Vector2(-enemy.bullets[i].size / 4, -enemy.bullets[i].size / 4)).Length(), 2) < Math.Pow(enemy.size / 2 + enemy.bullets[i].size / 2, 2))
                        {
                            enemy.bullets.RemoveAt(i);
                            enemy.health -= 1;
                            enemy.updateRumble(0.2, 0, PlayerIndex.Two);
                            sounds.PlayCue("hit");
                            if (entangled || enemy.entangled)
                            {
                                health -= 1;
                                updateRumble(0.2, 0, PlayerIndex.One);
                            }
                            continue;
                        }
                    }

                    // Two enemy bullets that touch remove each other, using the same
                    // higher-index-first removal and the same exception handling as this tank's
                    // pairs.
                    for (int j = enemy.bullets.Count - 1; j >= 0; j--)
                    {
                        try
                        {
                            if (i != j && !enemy.bullets[i].neutrino && !enemy.bullets[j].neutrino)
                            {
                                if (Math.Pow(((enemy.bullets[i].position + new Vector2(-enemy.bullets[i].size / 4, -enemy.bullets[i].size / 4) - enemy.bullets[j].position - new Vector2(-enemy.bullets[j].size / 4, -enemy.bullets[j].size / 4)).Length()), 2)
                                    < Math.Pow(enemy.bullets[i].size / 2 + enemy.bullets[j].size / 2, 2))
                                {
                                    enemy.bullets.RemoveAt(Math.Max(i, j));
                                    enemy.bullets.RemoveAt(Math.Min(i, j));
                                    if (j < i) { i--; }
                                }
                            }
                        }
                        catch (ArgumentOutOfRangeException)
                        {

                        }
                    }
                }
            }

            // An entangled tank imposes its aim on the other. When both are entangled, the enemy
            // copies this tank first and the copy back changes nothing.
            if (entangled)
            {
                enemy.rotation = rotation;
            }
            if (enemy.entangled)
            {
                rotation = enemy.rotation;
            }
        }
    }
}
