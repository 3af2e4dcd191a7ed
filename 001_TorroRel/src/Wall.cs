/*
 * Holds a static obstacle's texture, top-left position and rectangle. Bullet.Move builds its
 * collision box from position plus the rectangle's width and height, ignoring the rectangle's X
 * and Y.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace TorroRel
{
    class Wall
    {
        public Wall(Texture2D tex, Vector2 pos, Rectangle rect, Vector2 screen)
        {
            texture = tex;
            position = pos;
            shape = rect;
            // The screen size is stored, but no code here reads it.
            screenSize = screen;
        }

        public Texture2D texture
        {
            get { return _texture; }
            set { _texture = value; }
        }
        public Vector2 position
        {
            get { return _position; }
            set { _position = value; }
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
        private Vector2 _position;
        private Rectangle _shape;
        private Vector2 _screenSize;
    }
}
