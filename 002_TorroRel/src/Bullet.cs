/*
 * Moves one bullet per call, bouncing it off the screen edges and off walls and reporting when it
 * is spent. Move reflects the velocity at each screen edge, then tests every wall. A slow bullet
 * reflects off the wall's side, while a fast one passes through and is halved in speed once it
 * clears every wall. Each reflection costs a bounce and plays the "bounce" cue. Position then
 * advances by the velocity, and the distance travelled is taken from timer.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace TorroRel
{
    class Bullet
    {
        public Texture2D texture { get; set; }
        public double timer { get; set; }
        public bool alive { get; set; }
        public int inwall { get; set; }
        public bool wasinwall { get; set; }
        public int bounces { get; set; }
        public bool neutrino { get; set; }
        public int size { get; set; }
        public Vector2 position { get; set; }
        public Vector2 velocity { get; set; }
        public Rectangle shape { get; set; }
        public Vector2 screenSize { get; set; }

        /// <summary>
        /// The direction is normalized and scaled by speed, so the velocity's length equals speed.
        /// timer starts at 1500 and is used as a distance budget by Move.
        /// </summary>
        public Bullet(Texture2D tex, double time, float speed, int bounce, bool neut, int siz, Rectangle rect, Vector2 pos, Vector2 vel, Vector2 screen)
        {
            texture = tex;
            timer = 1500;
            alive = true;
            inwall = -1;
            wasinwall = false;
            bounces = bounce;
            neutrino = neut;
            size = siz;
            position = pos;
            vel.Normalize();
            velocity = speed * vel;
            shape = rect;
            screenSize = screen;
        }

        public bool Move(List<Wall> walls, SoundBank sounds)
        {
            // Each edge test also checks that the velocity still points outward. A bullet that is
            // already reflected but still past the edge is then not flipped back or charged
            // another bounce on the next frame. The top boundary is Y = 100, not 0.
            if (position.X + size > screenSize.X && velocity.X >= 0)
            {
                velocity = Vector2.Reflect(velocity, new Vector2(-1, 0));
                bounces -= 1;
                sounds.PlayCue("bounce");
            }

            if (position.Y < 100 && velocity.Y <= 0)
            {
                velocity = Vector2.Reflect(velocity, new Vector2(0, 1));
                bounces -= 1;
                sounds.PlayCue("bounce");
            }

            if (position.X < 0 && velocity.X <= 0)
            {
                velocity = Vector2.Reflect(velocity, new Vector2(1, 0));
                bounces -= 1;
                sounds.PlayCue("bounce");
            }

            if (position.Y + size > screenSize.Y && velocity.Y >= 0)
            {
                velocity = Vector2.Reflect(velocity, new Vector2(0, -1));
                bounces -= 1;
                sounds.PlayCue("bounce");
            }

            // Counts how many walls the bullet does not overlap on this call.
            inwall = 0;

            //Walls Collision Detection
            foreach (Wall wall in walls)
            {
                if (!neutrino)
                { 
                    // The bullet's box is size by size at its position. The wall's box uses its
                    // position and the width and height of its shape.
                    if (new Rectangle((int)position.X, (int)position.Y, size, size).Intersects(new Rectangle((int)wall.position.X, (int)wall.position.Y, wall.shape.Width, wall.shape.Height)))
                    {
                        // Below 13.5 the bullet bounces. A side is chosen only when the bullet
                        // lies strictly within the wall's span on the other axis and is moving
                        // toward it. An overlap at a corner therefore passes without a reflection.
                        if (velocity.Length() < 15.0 * 0.9)
                        {
                            if (position.X < wall.position.X && position.Y + size < wall.position.Y + wall.shape.Height && position.Y > wall.position.Y && velocity.X > 0)
                            {
                                velocity = Vector2.Reflect(velocity, new Vector2(-1, 0));
                                bounces -= 1;
                                sounds.PlayCue("bounce");
                            }
                            if (position.X > wall.position.X && position.Y + size < wall.position.Y + wall.shape.Height && position.Y > wall.position.Y && velocity.X < 0)
                            {
                                velocity = Vector2.Reflect(velocity, new Vector2(1, 0));
                                bounces -= 1;
                                sounds.PlayCue("bounce");
                            }
                            if (position.Y < wall.position.Y && position.X + size < wall.position.X + wall.shape.Width && position.X > wall.position.X && velocity.Y > 0)
                            {
                                velocity = Vector2.Reflect(velocity, new Vector2(0, -1));
                                bounces -= 1;
                                sounds.PlayCue("bounce");
                            }
                            if (position.Y > wall.position.Y && position.X + size < wall.position.X + wall.shape.Width && position.X > wall.position.X && velocity.Y < 0)
                            {
                                velocity = Vector2.Reflect(velocity, new Vector2(0, 1));
                                bounces -= 1;
                                sounds.PlayCue("bounce");
                            }
                        }
                        else
                        {
                            // A fast bullet keeps moving through the wall and is only marked here.
                            wasinwall = true;
                        }
                    } 
                }

                if (inwall != -1)
                {
                    if (!new Rectangle((int)position.X, (int)position.Y, size, size).Intersects(new Rectangle((int)wall.position.X, (int)wall.position.Y, wall.shape.Width, wall.shape.Height)))
                    {
                        inwall += 1;
                    }
                }
            }

            // Fires only when no wall overlaps the bullet after it passed through one. The speed
            // is then halved, so 20 becomes 10. That is below 13.5, so the next wall it touches
            // reflects it.
            if (inwall == walls.Count && wasinwall)
            {
                velocity /= 2;
                wasinwall = false;
            }

            position += velocity;
            // Subtracting the step length makes timer a remaining-distance budget. At speed 10 the
            // bullet lasts about 150 moves.
            timer -= velocity.Length(); 
            
            // Returns true once the distance runs out or bounces goes below zero. With bounce = 0,
            // the first reflection ends the bullet.
            if (timer < 0 || bounces < 0)
            {
                return true;
            }

            return false;

        }

    }
}
