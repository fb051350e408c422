using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using Microsoft.Xna.Framework;
using System.Threading;

namespace CybeVo
{
    /// <summary>
    /// Load a PNG with premultiplied alpha channel.
    /// </summary>
    public abstract class TextureStreamer
    {
        /// <summary>
        /// Reference to XNA GraphicsDevice.
        /// </summary>
        public static GraphicsDevice m_graphics;

        /// <summary>
        /// Load instance of XNA GraphicsDevice that operations will be performed on.
        /// </summary>
        /// <param name="graphics">XNA GraphicsDevice</param>
        public static void init(GraphicsDevice graphics)
        {
            // Must run before loadPNG, which draws with this device.
            m_graphics = graphics;
        }

        /// <summary>
        /// Dertermines if the PNG file should be setup with premultiplied alpha or not.
        /// </summary>
        public static bool PreAlphaMultiply = false;
        /// <summary>
        /// Load the PNG file contents from the Content directory of the project and returns a Texture2D of that file.
        /// May or may not work.
        /// </summary>
        /// <param name="name">Full name and path of the PNG file to load. No file extensions.</param>
        /// <returns>Texture2D filled with the PNG file.</returns>
        public static Texture2D loadPNG(string name)
        {
            Texture2D tempTexture = null;
            RenderTarget2D result = null;


            // Blocks the calling thread for 10 ms on every load.
            System.Threading.Thread.Sleep(10);

            // Reads the raw file "Content\<name>.png" directly, bypassing the content pipeline, so
            // name must have no extension.
            using (Stream titleStream = TitleContainer.OpenStream("Content\\" + name + ".png"))
            {
                tempTexture = Texture2D.FromStream(m_graphics, titleStream);
            }

            // The returned texture is this render target, the same size as the source image.
            result = new RenderTarget2D(m_graphics, tempTexture.Width, tempTexture.Height);

            m_graphics.SetRenderTarget(result);
            // Starting from black matters because the first pass does not add to existing colour.
            m_graphics.Clear(Color.Black);

            BlendState desiredBlendState = new BlendState();

            // First pass writes only RGB and leaves the target's alpha channel untouched.
            desiredBlendState.ColorWriteChannels = ColorWriteChannels.Red | ColorWriteChannels.Green | ColorWriteChannels.Blue;

            // With both destination factors Zero, each colour channel becomes source colour times
            // source alpha, which premultiplies it. Otherwise the default blend factors of a new
            // BlendState apply.
            if (PreAlphaMultiply)
            {
                desiredBlendState.AlphaDestinationBlend = Blend.Zero;
                desiredBlendState.ColorDestinationBlend = Blend.Zero;
                desiredBlendState.AlphaSourceBlend = Blend.SourceAlpha;
                desiredBlendState.ColorSourceBlend = Blend.SourceAlpha;
            }

            SpriteBatch spriteBatch = new SpriteBatch(m_graphics);
            spriteBatch.Begin(SpriteSortMode.Immediate, desiredBlendState);
            spriteBatch.Draw(tempTexture, tempTexture.Bounds, Color.White);

            spriteBatch.End();

            // Second pass writes only the alpha channel, copying source alpha unchanged (One/Zero)
            // over the RGB from the first pass.
            BlendState resultState = new BlendState();
            resultState.ColorWriteChannels = ColorWriteChannels.Alpha;
            resultState.AlphaDestinationBlend = Blend.Zero;
            resultState.ColorDestinationBlend = Blend.Zero;
            resultState.AlphaSourceBlend = Blend.One;
            resultState.ColorSourceBlend = Blend.One;

            spriteBatch.Begin(SpriteSortMode.Immediate, resultState);
            spriteBatch.Draw(tempTexture, tempTexture.Bounds, Color.White);
            spriteBatch.End();
            spriteBatch.Dispose();
            tempTexture.Dispose();

            // Restores the back buffer before returning. Callers must not expect their own render
            // target to still be bound.
            m_graphics.SetRenderTarget(null);
            return result;
        }
    }
}
