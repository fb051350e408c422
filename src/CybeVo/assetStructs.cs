/*
 * Three plain pairs that tie a loaded font, song or texture to the name string it is stored under,
 * one struct per asset kind.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace CybeVo
{
    struct FontAsset
    {
        public SpriteFont asset;
        public string assetName;
    }

    struct MusicAsset
    {
        public Song asset;
        public string assetName;
    }

    struct Texture2DAsset
    {
        public Texture2D asset;
        public string assetName;
    }
}
