using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CybeVo
{
    /// <summary>
    /// A class containing methods that allow you to create a texture2D from code.
    /// </summary>
    public abstract class TextureCreator
    {
        /// <summary>
        /// Stays null until Initialize is called. Every Create method builds its Texture2D on this
        /// device.
        /// </summary>
        static GraphicsDevice m_graphicsDevice;

        /// <summary>
        /// Call this when functions need to have a reference to the XNA GraphicsDevice class.
        /// </summary>
        /// <param name="graphicsDevice">XNA GraphicsDevice class. Should be in the game loop.</param>
        public static void Initialize(GraphicsDevice graphicsDevice)
        {
            m_graphicsDevice = graphicsDevice;
        }
        /// <summary>
        /// Creates a square of a provided size and color.
        /// </summary>
        /// <param name="texture">The texture to fill with generated texture.</param>
        /// <param name="width">The width of the square.</param>
        /// <param name="height">The height of the square.</param>
        /// <param name="color">The color of the square.</param>
        public static void CreateTextureBox(ref Texture2D texture, int width, int height, Color color)
        {
            //initialize the color array.
            Color[] initColorData = new Color[width * height];

            //fill the color array with the square data.
            for (int i = 0; i < initColorData.Length; i++)
            {
                // Every pixel gets the same colour, so the texture is a solid block of width *
                // height pixels.
                initColorData[i] = color;
            }

            //finish intitialization of the texture.
            texture = new Texture2D(m_graphicsDevice, width, height);
            texture.SetData<Color>(initColorData);
        }

        /// <summary>
        /// Creates a square of a provided size and color.
        /// This version takes a colorData array to use for filling color information.
        /// supply eg (width * height) length array of Colors.
        /// </summary>
        /// <param name="texture">The texture to fill with generated texture.</param>
        /// <param name="width">The width of the square.</param>
        /// <param name="height">The height of the square.</param>
        /// <param name="color">The color[] of the square.</param>
        public static void CreateTextureBox(ref Texture2D texture, int width, int height, Color[] color)
        {
            texture = new Texture2D(m_graphicsDevice, width, height);
            // color must hold exactly width * height entries in row-major order for SetData to
            // fill the texture.
            texture.SetData<Color>(color);
        }

        /// <summary>
        /// Creates a square of a provided size and color with a border of x pixels with the borderColor.
        /// </summary>
        /// <param name="texture">The texture to fill with generated texture.</param>
        /// <param name="width">The width of the square.</param>
        /// <param name="height">The height of the square.</param>
        /// <param name="borderWidth">Width of the border.</param>
        /// <param name="color">The main color of the square.</param>
        /// <param name="borderColor">The border color of the square.</param>
        public static void CreateTextureBox(ref Texture2D texture, int width, int height, int borderWidth, Color color, Color borderColor)
        {
            //initialize the colorData array.
            Color[] initColorData = new Color[width * height];

            //fill the colorData array with the color and border if needed.
            for (int i = 0; i < initColorData.Length; i++)
            {
                // Pixels are row-major, so i % width is the column. With width 10 and borderWidth
                // 2, indices 0..19 form the top two rows.
                if (i < borderWidth * width || // top border left; basically length of a row.
                    initColorData.Length - i < borderWidth * width // bottom border left; see above.
                    || i % width < borderWidth || // left border
                    width - (i % width) - 1 < borderWidth) // right border
                {
                    //border here
                    initColorData[i] = borderColor;
                }
                else
                {
                    initColorData[i] = color;
                }
            }

            //finish initialization of the texture.
            texture = new Texture2D(m_graphicsDevice, width, height);
            texture.SetData<Color>(initColorData);
        }

        /// <summary>
        /// Creates a circle from a provided radius and color.
        /// </summary>
        /// <param name="texture">The texture to fill with generated texture.</param>
        /// <param name="radius">The radius of the circle.</param>
        /// <param name="color">The color of the circle.</param>
        public static void CreateTextureCircle(ref Texture2D texture, int radius, Color color)
        {
            //to save from recalculating all the time.
            int circleDiameter = radius * 2;

            //center point data
            Vector2 circleCenter = new Vector2(radius, radius);
            // The disc has only a flat colour, so this is just the point tested against the
            // centre.
            Vector2 drawPoint;

            //initialize the color array.
            Color[] initColorData = new Color[circleDiameter * circleDiameter];

            //fill the color array with the circle data.
            for (int xValue = 0; xValue < circleDiameter; xValue++)
            {
                for (int yValue = 0; yValue < circleDiameter; yValue++)
                {

                    drawPoint = new Vector2(xValue, yValue);
                    // The test is strict, so pixels exactly at the radius stay transparent. Radius
                    // 4 gives an 8x8 texture.
                    if (Vector2.Distance(drawPoint, circleCenter) < radius)
                    {
                        // Indexing by x * diameter + y swaps rows and columns compared with
                        // SetData's order; a circle is symmetric, so the result looks the same.
                        initColorData[circleDiameter * xValue + yValue] = color;
                    }
                    else
                    {
                        initColorData[circleDiameter * xValue + yValue] = Color.Transparent;
                    }
                }
            }

            //finish intitialization of the texture.
            texture = new Texture2D(m_graphicsDevice, radius * 2, radius * 2);
            texture.SetData<Color>(initColorData);
        }
        /// <summary>
        /// Creates a circle of a provided size and color with a border around the main circle of x width with the borderColor.
        /// </summary>
        /// <param name="texture">The texture to fill with generated texture.</param>
        /// <param name="radius">The radius of the square.</param>
        /// <param name="borderWidth">Width of the border.</param>
        /// <param name="color">The main color of the square.</param>
        /// <param name="borderColor">The border color of the square.</param>
        public static void CreateTextureCircle(ref Texture2D texture, int radius, int borderWidth, Color color, Color borderColor)
        {
            //to save from recalculating all the time.
            int circleDiameter = radius * 2;

            //center point data
            Vector2 circleCenter = new Vector2(radius, radius);
            Vector2 drawPoint;

            //initialize the colorData array.
            Color[] initColorData = new Color[circleDiameter * circleDiameter];

            //fill the colorData array with the color and border if needed.
            for (int xValue = 0; xValue < circleDiameter; xValue++)
            {
                for (int yValue = 0; yValue < circleDiameter; yValue++)
                {
                    drawPoint = new Vector2(xValue, yValue);

                    if (Vector2.Distance(drawPoint, circleCenter) < radius)
                    {
                        // Pixels outside the radius are never written and keep default(Color),
                        // which is fully transparent.
                        initColorData[circleDiameter * xValue + yValue] = borderColor;
                    }
                    // Runs after the border test, so the inner disc overwrites the border colour,
                    // leaving a ring of borderWidth pixels.
                    if (Vector2.Distance(drawPoint, circleCenter) < radius - borderWidth)
                    {
                        initColorData[circleDiameter * xValue + yValue] = color;
                    }
                }
            }

            //finish initialization of the texture.
            texture = new Texture2D(m_graphicsDevice, radius * 2, radius * 2);
            texture.SetData<Color>(initColorData);
        }
        /// <summary>
        /// Creates a crosshair centered in a square.
        /// </summary>
        /// <param name="texture">The texture to fill with generated texture.</param>
        /// <param name="size">The size of the square to create. Specify radius*radius.</param>
        /// <param name="width">The width of the crosshair</param>
        /// <param name="color">Color of crosshair.</param>
        public static void CreateTextureCrosshair(ref Texture2D texture, int size, int width, Color color)
        {
            //center point data
            Vector2 circleCenter = new Vector2(size / 2, size / 2);

            //initialize the colorData array.
            Color[] initColorData = new Color[size * size];

            //fill the colorData array with the color and border if needed.
            for (int xValue = 0; xValue < size; xValue++)
            {
                for (int yValue = 0; yValue < size; yValue++)
                {
                    // width / 2 is integer division: with width 4, each bar spans centre ±2, which
                    // is 5 pixels.
                    if (((xValue >= circleCenter.X - (width / 2)) && (xValue <= circleCenter.X + (width / 2))) ||
                        ((yValue >= circleCenter.Y - (width / 2)) && (yValue <= circleCenter.Y + (width / 2))))
                    {
                        // A pixel is coloured if it lies in either the vertical or the horizontal
                        // bar, which produces the cross.
                        initColorData[size * xValue + yValue] = color;
                    }
                    else
                    {
                        initColorData[size * xValue + yValue] = Color.Transparent;
                    }
                }
            }

            //finish initialization of the texture.
            texture = new Texture2D(m_graphicsDevice, size, size);
            texture.SetData<Color>(initColorData);
        }
    }
}
