/*
 * Builds the game's two screens, starts the music and sets up two starfield backgrounds. Setup
 * runs in Initialize, which the base constructor calls, so it happens once per handler. Each
 * frame, sound is updated before the active states. The background is drawn beneath the active
 * states and the logo on top of them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CybeVo;


namespace Interplanetary
{
    class InterplanetaryStateHandler : NORDERIOGameStateHandler
    {
        /// <summary>
        /// Static, so every handler instance and any other class that uses it share one sound
        /// manager.
        /// </summary>
        public static SoundManager m_SoundManager = new SoundManager();
        
        Texture2D logo;
        Starfield m_starfield = new Starfield();
        Starfield m_starfield2 = new Starfield();

        /// <summary>
        /// Singleton NORDERIOGameStateHandler to manage what NORDERIOGameState objects should be updating and how to swap states.
        /// </summary>
        /// <param name="graphics">XNA GraphicsDevice</param>
        public InterplanetaryStateHandler(GraphicsDevice graphics, ContentManager content) : base(graphics, content)
        {
        }

        /// <summary>
        /// This runs from the base constructor, before this class's constructor body. Field
        /// initializers have already run by then, so both starfields exist. AssetHandler must
        /// already hold a ContentManager, or getTextureAsset has nothing to load from.
        /// </summary>
        protected override void Initialize()
        {
            logo = AssetHandler.getTextureAsset("Graphics/logo");
            
            //=== add new gameStates here:
            NORDERIOGameState solarSystemState = new SolarSystemState(this, 0);
            // The second argument is the ID that changeState matches: this state is 0 and gameplay
            // is 1. Neither is updated or drawn until changeState activates one.
            gameStates.Add(solarSystemState);

            NORDERIOGameState gameplayState = new GameplayState(this, 1);
            gameStates.Add(gameplayState);

            m_SoundManager.InitAudioManager(content);
            m_SoundManager.playMusic(MusicEnum.GameMusic, true);


            m_starfield.Initialize(1000, new Vector2(settings.screenWidth, settings.screenHeight), new Vector2(1,1), true, false);
            m_starfield2.Initialize(500, new Vector2(settings.screenWidth, settings.screenHeight), new Vector2(1,1), true, false);

        
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        { 
            m_SoundManager.MusicUpdate();
            m_SoundManager.SoundUpdate();
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            graphicsDevice.Clear(Color.Black);
            // The starfields get their own batch, which ends before base.Draw, because each active
            // state opens its own batch with its own camera.
            spriteBatch.Begin();
            m_starfield.Draw(spriteBatch);
            m_starfield2.Draw(spriteBatch);
            spriteBatch.End();
            base.Draw(spriteBatch);
            spriteBatch.Begin();
            // The logo is scaled by logoScale and anchored to the bottom-left corner: a
            // 200-pixel-high logo at scale 0.4 is 80 pixels tall and starts at y 640.
            spriteBatch.Draw(logo, new Rectangle(0, (int)(settings.screenHeight - logo.Height * settings.logoScale), (int)(logo.Width * settings.logoScale), (int)(logo.Height * settings.logoScale)), Color.White);
            spriteBatch.End();
        }
    }
}
