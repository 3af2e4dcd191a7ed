/*
 * Holds a wall's texture, top-left position and shape. Bullet.Move builds the wall's collision box
 * from the position and the shape's width and height.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace TorroRel
{
    class Wall
    {
        public Texture2D texture { get; set; }
        public Vector2 position { get; set; }
        public Rectangle shape { get; set; }
        public Vector2 screenSize { get; set; }

        public Wall(Texture2D tex, Vector2 pos, Rectangle rect, Vector2 screen)
        {
            texture = tex;
            position = pos;
            shape = rect;
            screenSize = screen;
        }
    }
}
