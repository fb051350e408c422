using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CybeVo;
namespace Interplanetary
{
    /// <summary>
    /// Class used to show text in the corner of the screen that can change.
    /// Change the color in here to change all the texts.
    /// When declared, the position sets and text sets.
    /// If you need more positions, please add after Top_Right in TextPosition.
    /// Instantiate texts in the same order as spawned.
    /// </summary>
    class DebugText
    {
        /// <summary>
        /// The counters are static and never reset, so rows are assigned in construction order
        /// across all instances.
        /// </summary>
        static int rowsCounterTL = 1; // keep track of how many texts spawned on top left of the screen.
        static int rowsCounterTR = 1; // keep track of how many texts spawned on top right of the screen.
        Vector2 position;
        string text;
        string value;
        Color textColor = Color.LawnGreen;

        /// <summary>
        /// Constructor for DebugText, sets position and text.
        /// </summary>
        /// <param name="text">Text to be displayed</param>
        /// <param name="textPosition">Where to place the text on the screen.</param>
        public DebugText(string text, TextPosition textPosition)
        {
            if (textPosition == TextPosition.Top_Left)
            {
                // Each row is 25 px lower, starting at y = 25.
                position = new Vector2(20, 25 * rowsCounterTL);
                this.text = text;
                rowsCounterTL++;
            }
            // For any other position value, text stays null and position stays at (0,0).
            if (textPosition == TextPosition.Top_Right)
            {
                // Right-aligned: the text's measured width plus a 100 px margin is subtracted from
                // the screen width. The font loads through AssetHandler, which must already be
                // initialized.
                position = new Vector2(settings.screenWidth - (AssetHandler.getFontAsset("Graphics/myFont").MeasureString(text).X + 100), 25 * rowsCounterTR);
                this.text = text;
                rowsCounterTR++;
            }
        }

        /// <summary>
        /// Called in update to set the variable.
        /// </summary>
        /// <param name="value">value to be set</param>
        public void update(string value)
        {
            this.value = value;
        }

        /// <summary>
        /// Called in draw to draw the text.
        /// </summary>
        /// <param name="spriteBatch">refers to the spriteBatch that the game can access.</param>
        /// <param name="font">refers to a SpriteFont that has been initialized.</param>
        public void draw(SpriteBatch spriteBatch, SpriteFont font)
        {
            // The fixed label is followed by the latest value, which is null until update is first
            // called.
            spriteBatch.DrawString(font, text + value, position, textColor);
        }
    }
}
