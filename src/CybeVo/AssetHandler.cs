using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;


namespace CybeVo
{
    /// <summary>
    ///A class containing methods that allow you to manage asset loading.
    /// </summary>
    public abstract class AssetHandler
    {
        /// <summary>
        /// Must be set through Initialize before any load or get call.
        /// </summary>
        static ContentManager m_content; // a ContentManager from your game project.
        static List<MusicAsset> m_musicAssets = new List<MusicAsset>(); //a list to store music assets.
        static List<Texture2DAsset> m_textureAssets = new List<Texture2DAsset>(); // a list to store texture assets.
        static List<FontAsset> m_fontAssets = new List<FontAsset>(); // a list to store font assets.
        /// <summary>
        /// When true, textures are read as raw PNG files through TextureStreamer instead of the
        /// content pipeline.
        /// </summary>
        static bool useTextureStreamer = false;

        /// <summary>
        /// Initializes the class so it works securely.
        /// </summary>
        /// <param name="content">A ContextManager from your game project.</param>
        public static void Initialize(ContentManager content)
        {
            m_content = content;
        }

        /// <summary>
        /// Setup the TextureStreamer asset type. False by default. 
        /// </summary>
        /// <param name="use">boolean for enabling/disabling use of TextureStreamer.</param>
        public static void setTextureStreamerState(bool use)
        {
            useTextureStreamer = use;
        }


        // AssetHandler functions **********************************************************************

        #region getAsset()
        /// <summary>
        /// Not finished, please read up on XNA's ContentManager.Load for how to properly load content.
        /// </summary>
        /// <param name="assetName"></param>
        public static void loadTextureAsset(string assetName)
        {
            Texture2DAsset texture;
            for (int i = 0; i < m_textureAssets.Count; i++)
            {
                // Lookups are linear and use an exact, case-sensitive name match, so names
                // differing only in case are cached separately.
                if (m_textureAssets[i].assetName.Equals(assetName)) 
                {
                    return; //it's already loaded
                }
            }


            texture = new Texture2DAsset();

            // The streamer path needs the GraphicsDevice set through TextureStreamer.init first.
            if (useTextureStreamer == true)
            {
                texture.asset = TextureStreamer.loadPNG(assetName);
            }
            else
            {
                texture.asset = m_content.Load<Texture2D>(assetName);
            }
            texture.assetName = assetName;

            m_textureAssets.Add(texture);
        }
        /// <summary>
        /// Not finished, please read up on XNA's ContentManager.Load for how to properly load content.
        /// </summary>
        /// <param name="assetName"></param>
        public static void loadFontAsset(string assetName)
        {
            FontAsset font;
            for (int i = 0; i < m_fontAssets.Count; i++)
            {
                if (m_fontAssets[i].assetName.Equals(assetName))
                {
                    return; //it's already loaded
                }
            }


            font = new FontAsset();
            font.asset = m_content.Load<SpriteFont>(assetName);
            font.assetName = assetName;

            m_fontAssets.Add(font);
        }
        /// <summary>
        /// Not finished, please read up on XNA's ContentManager.Load for how to properly load content.
        /// </summary>
        /// <param name="assetName"></param>
        public static void loadMusicAsset(string assetName)
        {
            getSongAsset(assetName); // loads and caches on a miss
        }
        /// <summary>
        /// Not finished, please read up on XNA's ContentManager.Load for how to properly load content.
        /// </summary>
        /// <param name="assetName"></param>
        /// <returns>Returns a Texture2D asset of the assetName parameter from your game project's Content Project.</returns>
        public static Texture2D getTextureAsset(string assetName)
        {
            Texture2DAsset texture;
            for (int i = 0; i < m_textureAssets.Count; i++)
            {
                if (m_textureAssets[i].assetName.Equals(assetName))
                {
                    // A cache hit returns the same Texture2D instance to every caller.
                    return m_textureAssets[i].asset; //it's already loaded
                }
            }


            texture = new Texture2DAsset();

            // The setting applies at first load only. Textures already cached keep whichever
            // loader created them.
            if (useTextureStreamer == true)
            {
                texture.asset = TextureStreamer.loadPNG(assetName);
            }
            else
            {
                texture.asset = m_content.Load<Texture2D>(assetName);
            }
            texture.assetName = assetName;

            m_textureAssets.Add(texture);
            return texture.asset;
        }
        /// <summary>
        /// Not finished, please read up on XNA's ContentManager.Load for how to properly load content.
        /// </summary>
        /// <param name="assetName"></param>
        /// <returns>Returns a SpriteFont asset of the assetName parameter from your game project's Content Project.</returns>
        public static SpriteFont getFontAsset(string assetName)
        {
            FontAsset font;
            for (int i = 0; i < m_fontAssets.Count; i++)
            {
                if (m_fontAssets[i].assetName.Equals(assetName))
                {
                    return m_fontAssets[i].asset; //it's already loaded
                }
            }


            font = new FontAsset();
            font.asset = m_content.Load<SpriteFont>(assetName);
            font.assetName = assetName;

            m_fontAssets.Add(font);
            return font.asset;
        }
        /// <summary>
        /// Not finished, please read up on XNA's ContentManager.Load for how to properly load content.
        /// </summary>
        /// <param name="assetName"></param>
        /// <returns>Returns a Song asset of the assetName parameter from your game project's Content Project.</returns>
        public static Song getSongAsset(string assetName)
        {
            MusicAsset song;
            for (int i = 0; i < m_musicAssets.Count; i++)
            {
                if (m_musicAssets[i].assetName.Equals(assetName))
                {
                    return m_musicAssets[i].asset; //it's already loaded
                }
            }

            song = new MusicAsset();
            // A load failure throws before anything is added, so the cache never holds a
            // half-filled entry.
            song.asset = m_content.Load<Song>(assetName);
            song.assetName = assetName;

            m_musicAssets.Add(song);
            return song.asset;
        }
        #endregion

        #region removeAsset()
        /// <summary>
        /// Call this when you need to remove a Texture2D texture from your project.
        /// Remember to remove any object references it has in your project.
        /// </summary>
        /// <param name="assetName">Name of the texture to remove</param>
        public static void removeTextureAsset(string assetName)
        {
            // This removes only the entry from this list. The asset is not disposed, and the
            // ContentManager's own cache is left unchanged.
            for (int i = 0; i < m_textureAssets.Count; i++)
            {
                if (m_textureAssets[i].assetName.Equals(assetName))
                {
                    // Names are unique in the list because the get and load methods add only on a
                    // miss, so stopping at the first match is enough.
                    m_textureAssets.RemoveAt(i);
                    return;
                }
            }
        }
        /// <summary>
        /// Call this when you need to remove a Song from your project.
        /// Remember to remove any object references it has in your project.
        /// </summary>
        /// <param name="assetName">Name of the song to remove</param>
        public static void removeSongAsset(string assetName)
        {
            for (int i = 0; i < m_musicAssets.Count; i++)
            {
                if (m_musicAssets[i].assetName.Equals(assetName))
                {
                    m_musicAssets.RemoveAt(i);
                    return;
                }
            }
        }
        #endregion
    }
}
