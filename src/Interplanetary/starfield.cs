/*
 * Keeps a field of small solid-colour star sprites that drift against a given direction and wrap
 * around the field edges. Initialize builds one texture per star, places it at a random spot and
 * gives it a random speed. Update moves and wraps the stars, and Draw paints them unrotated at
 * scale 1. Before Initialize the star count is 0, so Update and Draw do nothing.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using CybeVo;

namespace Interplanetary
{
    class Starfield
    {
        #region members

        private Random randomizer;
        private struct Star
        {
            public Vector2 Position;
            public Texture2D Sprite;
            public float Speed;
        }

        private Vector2 m_fieldSize;
        private Vector2 m_starSize;
        private Vector2 m_scale;
        private int m_starAmount;
        private bool m_colorfull;
        private bool m_noWhite;
        /// <summary>
        /// Each element's Sprite is filled in place through a ref to the array element.
        /// </summary>
        private Star[] m_starField;

        #endregion

        public void Initialize(int starAmount, Vector2 fieldSize ,Vector2 starSize, bool useColors, bool noWhite)
        {
            randomizer = new Random();
            m_starAmount = starAmount;
            m_fieldSize = fieldSize;
            m_starSize = starSize;
            m_colorfull = useColors;
            m_noWhite = noWhite;

            m_starField = new Star[ m_starAmount ];

            for (int i = 0; i < m_starAmount; i++ )
            {
                Color[] starData = new Color[(int)starSize.X * (int)starSize.Y];
                Color color = new Color();

                // There are three colour modes. Colours without noWhite give random colours to
                // even indices and white to odd ones. Colours with noWhite give every star a
                // random colour. Otherwise every star is white.
                if (m_colorfull)
                {

                    if(m_colorfull && !m_noWhite)
                    {
                        if (i % 2 == 0)
                        {
                            // Next(0, 255) yields 0 to 254 per channel, and random colours get
                            // alpha 0.
                            color.R = (byte)randomizer.Next(0, 255);
                            color.G = (byte)randomizer.Next(0, 255);
                            color.B = (byte)randomizer.Next(0, 255);
                            color.A = 0;
                        }
                        else
                        {
                            color = Color.White;
                        }
                    }
                    else
                    {
                        color.R = (byte)randomizer.Next(0, 255);
                        color.G = (byte)randomizer.Next(0, 255);
                        color.B = (byte)randomizer.Next(0, 255);
                        color.A = 0;
                    }
                }
                else
                {
                    color = Color.White;
                }

                for ( int m = 0; m < starSize.X; m++ )
                {
                    for (int n = 0; n < starSize.Y; n++)
                        starData[m + n * (int)starSize.X] = color;
                }

                m_starField[i].Position.X = randomizer.Next(0, (int)m_fieldSize.X);
                m_starField[i].Position.Y = randomizer.Next(0, (int)m_fieldSize.Y);

                TextureCreator.CreateTextureBox( ref m_starField[ i ].Sprite, (int)starSize.X, (int)starSize.Y, starData );               
                // Speed ranges from 100/5000 = 0.02 to 999/5000 = 0.1998.
                m_starField[i].Speed = randomizer.Next(100, 1000) / 5000.0f;
            }

        }

        public void Update(GameTime gameTime, Vector2 direction)
        {
            for (int i = 0; i < m_starAmount; i++)
            {
                // Example: speed 0.1, 1/60 s and direction (600, 0) move the star one unit left.
                m_starField[i].Position -= direction * (m_starField[i].Speed * (float)gameTime.ElapsedGameTime.TotalSeconds);
                // A star that crosses an edge reappears on the opposite edge at a random spot
                // along it. The checks are strict, so a star set exactly on an edge is not wrapped
                // again.
                if (m_starField[i].Position.Y > m_fieldSize.Y)
                {
                    m_starField[i].Position.Y = 0;
                    m_starField[i].Position.X = randomizer.Next(0, (int)m_fieldSize.X);
                }
                if (m_starField[i].Position.Y < 0)
                {
                    m_starField[i].Position.Y = m_fieldSize.Y;
                    m_starField[i].Position.X = randomizer.Next(0, (int)m_fieldSize.X);
                }

                // The X checks run after the Y checks, so a star leaving through a corner wraps on
                // both axes in the same update.
                if (m_starField[i].Position.X > m_fieldSize.X)
                {
                    m_starField[i].Position.X = 0;
                    m_starField[i].Position.Y = randomizer.Next(0, (int)m_fieldSize.Y);
                }
                if (m_starField[i].Position.X < 0)
                {
                    m_starField[i].Position.X = m_fieldSize.X;
                    m_starField[i].Position.Y = randomizer.Next(0, (int)m_fieldSize.Y);
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < m_starAmount; i++)
            {
                spriteBatch.Draw( m_starField[i].Sprite, m_starField[i].Position, null, Color.White, 0.0f, new Vector2(0, 0), 1, SpriteEffects.None, 1.0f);
            }
        }
    }
}
