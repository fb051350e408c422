/*
 * Sets up a fullscreen window at the display's resolution and initialises the shared asset and
 * texture helpers. It then hands every update and draw to one state handler, which starts in state
 * 1. On each frame it checks the exit inputs, lets Q and W switch the handler to state 1 or 0, and
 * forwards the update to the handler.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using CybeVo;

namespace Interplanetary
{
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        private static Random rand = new Random();

        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        NORDERIOGameStateHandler gameStateHandler;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        protected override void Initialize()
        {
            settings.screenHeight = GraphicsDevice.DisplayMode.Height;
            settings.screenWidth = GraphicsDevice.DisplayMode.Width;

            // Rescales cameraScale in proportion to the screen height over 720, so a scale of 0.5
            // at 720 rows becomes 0.75 at 1080 rows.
            settings.cameraScale = (settings.cameraScale / 720) * settings.screenHeight;


            graphics.PreferredBackBufferWidth = settings.screenWidth;
            graphics.PreferredBackBufferHeight = settings.screenHeight;
            // The back buffer size is set before the fullscreen toggle and ApplyChanges, so the
            // switch happens at the display's resolution.
            graphics.ToggleFullScreen();
            graphics.ApplyChanges();
            

            AssetHandler.Initialize(Content);
            TextureCreator.Initialize(GraphicsDevice);

            // Built after AssetHandler and TextureCreator are initialised, so both helpers are
            // ready for anything the states load.
            gameStateHandler = new InterplanetaryStateHandler(GraphicsDevice, Content);

            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            // State 1 is selected only once the SpriteBatch exists, because Draw passes
            // spriteBatch straight to the handler.
            gameStateHandler.changeState(1);
        }

        protected override void UnloadContent()
        {
            // Unload any non ContentManager content here
        }
        
        protected override void Update(GameTime gameTime)
        {
            // Allows the game to exit
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Escape))
                this.Exit();

            // These checks run on every frame a key is held, so changeState is called again each
            // frame while Q or W stays down.
            KeyboardState state = Keyboard.GetState();
            if (state.IsKeyDown(Keys.Q))
            {
                gameStateHandler.changeState(1);
            }
            if (state.IsKeyDown(Keys.W))
            {
                gameStateHandler.changeState(0);
            }

            gameStateHandler.Update(gameTime);

            base.Update(gameTime);
        }

       
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);
            
            gameStateHandler.Draw(spriteBatch);

            base.Draw(gameTime);
        }
    }
}
