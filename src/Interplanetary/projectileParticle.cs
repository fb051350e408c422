/*
 * A short puff spawned near a hit point, offset by -40 to 39 on each axis. Each update grows it by
 * 0.015 scale and fades it until it marks itself dead for its owner to remove.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Interplanetary
{
    public class projectileParticle
    {
        public Texture2D texture;
        public Vector2 position;

        public bool isAlive = true;
        public float scale = 0.3f;
        public Color color = Color.White;

        public static Random rand = new Random();

        public projectileParticle(Vector2 position)
        {
            texture = CybeVo.AssetHandler.getTextureAsset("Graphics/planet");
            this.position = new Vector2(position.X + (rand.Next(0,80) - 40), position.Y + (rand.Next(0,80) - 40));
        }

        public void update()
        {
            scale += 0.015f;

            // Alpha drops by 10 per call while it is above 30, then goes to 0: from 255 it reaches
            // 25 after 23 calls and dies on the 24th.
            int newColor = color.A;
            if (newColor - 30 > 0)
                color.A-=10;
            else
                color.A = 0;
            if (scale < 0.0f || color.A == 0)
            {
                isAlive = false;
            }
        }

        public void draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(texture, position, null, color, 0f, new Vector2(texture.Width / 2, texture.Height / 2), scale, SpriteEffects.None, 1f);
        }
    }
}
