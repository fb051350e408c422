using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
namespace CybeVo
{
    class NORDERIOGameStateHandler
    {
        /// <summary>
        /// XNA GraphicsDevice instance.
        /// </summary>
        public GraphicsDevice graphicsDevice;
        /// <summary>
        /// XNA ContentManager instance.
        /// </summary>
        public ContentManager content;

        /// <summary>
        /// List of NORDERIOGameState objects to manage.
        /// </summary>
        protected List<NORDERIOGameState> gameStates = new List<NORDERIOGameState>();

        /// <summary>
        /// Singleton NORDERIOGameStateHandler to manage what NORDERIOGameState objects should be updating and how to swap states.
        /// </summary>
        /// <param name="graphics">XNA GraphicsDevice</param>
        protected NORDERIOGameStateHandler(GraphicsDevice graphics, ContentManager content)
        {
            this.graphicsDevice = graphics;
            this.content = content;
            // This virtual call runs from the base constructor. Derived overrides run before the
            // derived constructor body, although derived field initializers have already run.
            Initialize();
        }

        protected virtual void Initialize()
        {

        }

        /// <summary>
        /// Call when NORDERIOGameStateHandler should manually intitialize all NORDERIOGameState objects.
        /// </summary>
        public void initializeAllStates()
        {
            // Calls Initialize even on states already initialized through SetActive, so that work
            // runs again.
            foreach (NORDERIOGameState state in gameStates)
            {
                 state.Initialize();
            }
        }


        /// <summary>
        /// Call when NORDERIOGameStateHandler should manually load all content for NORDERIOGameState objects.
        /// </summary>
        public void loadAllContent()
        {
            foreach (NORDERIOGameState state in gameStates)
            {
                state.LoadContent();
            }
        }

        /// <summary>
        /// Call when game ID state number needs to change.
        /// </summary>
        /// <param name="changeTo">ID to reference a NORDERIOGameState to change it's active status to.</param>
        public void changeState(int changeTo)
        {
            // Every state whose ID differs is deactivated. An unknown ID leaves no state active,
            // and every state sharing the ID is activated.
            for (int i = 0; i < gameStates.Count; i++)
            {
                if (gameStates[i].StateID != changeTo)
                {
                    gameStates[i].SetActive(false);
                }
                else
                {
                    gameStates[i].SetActive(true);
                }
            }
        }

        /// <summary>
        /// Play logic loop for all active NORDERIOGameStates.
        /// </summary>
        /// <param name="gameTime">XNA provided variable.</param>
        public virtual void Update(GameTime gameTime)
        {
            // States update and draw in list order, so later states draw on top.
            for (int i = 0; i < gameStates.Count; i++)
            {
                if (gameStates[i].isActive)
                {
                    gameStates[i].Update(gameTime);
                }
            }
        }

        /// <summary>
        /// Draw things loop for all active NORDERIOGameStates.
        /// </summary>
        /// <param name="spriteBatch">XNA SpriteBatch</param>
        public virtual void Draw(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < gameStates.Count; i++)
            {
                if (gameStates[i].isActive)
                {
                    gameStates[i].Draw(spriteBatch);
                }
            }
        }
    }
}
