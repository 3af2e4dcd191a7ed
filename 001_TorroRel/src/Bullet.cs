/*
 * Models one projectile that travels in a straight line, bounces off the play-area edges and off
 * walls, and expires. The constructor stores a speed-scaled direction. Move is meant to be called
 * once per step with the current walls and a sound bank; it updates velocity and position. Shared
 * per-bullet state (bounces left, distance budget, the wall pass-through flag) carries across
 * calls, and Move returns true when the caller should remove the bullet.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
namespace TorroRel
{
    class Bullet
    {
        /// <summary>
        /// The bullet always starts alive, with a distance budget of 1500 and a cleared wall flag;
        /// the time argument is not read here.
        /// </summary>
        public Bullet(Texture2D tex, double time, float speed, int bounce, Boolean neut, int siz, Rectangle rect, Vector2 pos, Vector2 vel, Vector2 screen)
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
            // vel is a by-value struct parameter, so this normalizes only the local copy; velocity
            // then has length speed in vel's direction, e.g. vel (3,4) with speed 10 gives (6,8).
            vel.Normalize();
            velocity = speed*vel;
            shape = rect;
            screenSize = screen;
        }

        public Texture2D texture
        {
            get { return _texture; }
            set { _texture = value; }
        }
        public double timer
        {
            get { return _timer; }
            set { _timer = value; }
        }
        public Boolean alive
        {
            get { return _alive; }
            set { _alive = value; }
        }
        public int inwall
        {
            get { return _inwall; }
            set { _inwall = value; }
        }
        public Boolean wasinwall
        {
            get { return _wasinwall; }
            set { _wasinwall = value; }
        }
        public int bounces
        {
            get { return _bounces; }
            set { _bounces = value; }
        }
        public Boolean neutrino
        {
            get { return _neutrino; }
            set { _neutrino = value; }
        }
        public int size
        {
            get { return _size; }
            set { _size = value; }
        }
        public Vector2 position
        {
            get { return _position; }
            set { _position = value; }
        }
        public Vector2 velocity
        {
            get { return _velocity; }
            set { _velocity = value; }
        }
        public Rectangle shape
        {
            get { return _shape; }
            set { _shape = value; }
        }
        public Vector2 screenSize
        {
            get { return _screenSize; }
            set { _screenSize = value; }
        }

        private Texture2D _texture;
        private double _timer;
        private Boolean _alive;
        private int _inwall;
        private Boolean _wasinwall;
        private int _bounces;
        private Boolean _neutrino;
        private int _size;
        private Vector2 _position;
        private Vector2 _velocity;
        private Rectangle _shape;
        private Vector2 _screenSize;

        /// <summary>
        /// Each edge test also requires motion toward that edge, so a bullet that is still outside
        /// after reflecting is not flipped back in the next call. A corner hit can spend two
        /// bounces in one call.
        /// </summary>
        public Boolean Move(List<Wall> walls, SoundBank sounds) //returns true if bullet is destroyed
        {
            //check bounce on screen
            if (position.X + size > screenSize.X && velocity.X >= 0) //right bounce
            {
                velocity = Vector2.Reflect(velocity, new Vector2(-1, 0));
                bounces--;
                sounds.PlayCue("bounce");
            }
            // The top boundary is y = 100, not 0.
            if (position.Y < 100 && velocity.Y <= 0) //top bounce
            {
                velocity = Vector2.Reflect(velocity, new Vector2(0, 1));
                bounces--;
                sounds.PlayCue("bounce");
            }
            if (position.X < 0 && velocity.X <= 0) //left bounce
            {
                velocity = Vector2.Reflect(velocity, new Vector2(1, 0));
                bounces--;
                sounds.PlayCue("bounce");
            }
            if (position.Y + size > screenSize.Y && velocity.Y >= 0) //bottom bounce
            {
                velocity = Vector2.Reflect(velocity, new Vector2(0, -1));
                bounces--;
                sounds.PlayCue("bounce");
            }

            // Counts, for this call, how many walls the bullet's size-by-size box does not
            // overlap.
            inwall = 0; 
            foreach (Wall wall in walls) //intersect walls
            {
                // Neutrino bullets skip wall collision entirely and fly through walls without
                // bouncing or slowing.
                if (!neutrino) { //bullet either hits wall or is in wall
                    if (new Rectangle((int)position.X, (int)position.Y, size, size).Intersects(new Rectangle((int)wall.position.X, (int)wall.position.Y, wall.shape.Width, wall.shape.Height)))
                    {
                        // Below speed 13.5 the bullet reflects off an overlapped wall; at 13.5 or
                        // more it passes into the wall and wasinwall is set instead. Each side
                        // test fires only when the bullet lies strictly within the wall's span on
                        // the other axis and moves toward that side, so an overlap at a wall
                        // corner produces no bounce.
                        if (velocity.Length() < 13.5)
                        {
                            if (((position.X < wall.position.X) && (position.Y + size < wall.position.Y + wall.shape.Height) && (position.Y > wall.position.Y)) && (velocity.X > 0))
                            {
                                velocity = Vector2.Reflect(velocity, new Vector2(-1, 0));
                                bounces--;
                                sounds.PlayCue("bounce");
                            }
                            if (((position.X > wall.position.X) && (position.Y + size < wall.position.Y + wall.shape.Height) && (position.Y > wall.position.Y)) && (velocity.X < 0))
                            {
                                velocity = Vector2.Reflect(velocity, new Vector2(1, 0));
                                bounces--;
                                sounds.PlayCue("bounce");
                            }
                            if (((position.Y < wall.position.Y) && (position.X + size < wall.position.X + wall.shape.Width) && (position.X > wall.position.X)) && (velocity.Y > 0))
                            {
                                velocity = Vector2.Reflect(velocity, new Vector2(0, -1));
                                bounces--;
                                sounds.PlayCue("bounce");
                            }
                            if (((position.Y > wall.position.Y) && (position.X + size < wall.position.X + wall.shape.Width) && (position.X > wall.position.X)) && (velocity.Y < 0))
                            {
                                velocity = Vector2.Reflect(velocity, new Vector2(0, 1));
                                bounces--;
                                sounds.PlayCue("bounce");
                            }
                        }
                        else
                            wasinwall = true;
                    }
                }
                // The bullet's own rectangle uses size, not shape.
                if (inwall != -1 && !new Rectangle((int)position.X, (int)position.Y, size, size).Intersects(new Rectangle((int)wall.position.X, (int)wall.position.Y, wall.shape.Width, wall.shape.Height)))
                {
                    inwall++;
                }
            }
            // Only once the bullet overlaps no wall at all does a fast pass-through take effect:
            // speed is halved a single time. Example: speed 16 exits at 8, so the next wall it
            // meets reflects it. An empty wall list makes the count test true at once.
            if (inwall == walls.Count && wasinwall)
            {
                velocity /= 2;
                wasinwall = false;
            }

            position += velocity;

            // The budget is spent by distance moved, so at speed 10 a bullet lasts about 150
            // steps.
            timer = timer - velocity.Length();
            // With bounces set to 2, the third reflection takes it to -1 and the bullet is
            // destroyed.
            if (timer < 0 || bounces < 0)
                return true;
            else
                return false;
        }
    }
}
