using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CybeVo
{
    class NORDERIOGameState
    {
        protected NORDERIOGameStateHandler stateHandler;
        /// <summary>
        /// Only SetActive changes this. Handlers skip Update and Draw while it is false.
        /// </summary>
        bool active;
        protected bool initialized;
        protected int stateNumber;

        public bool isActive
        {
            get { return active; }
        }

        public int StateID
        {
            get { return stateNumber; }
        }

        /// <summary>
        /// NORDERIOGameState composes one 'screen' of the game itself.
        /// Inherit from NORDERIOGameState when making your game screens.
        /// StateHandler handles swapping state and loading of states.
        /// </summary>
        /// <param name="stateHandler">parent stateHandler responsible for state swapping.</param>
        /// <param name="stateNumber">unique state ID.</param>
        public NORDERIOGameState(NORDERIOGameStateHandler stateHandler, int stateNumber)
        {
            this.stateHandler = stateHandler;
            this.stateNumber = stateNumber;
        }

        /// <summary>
        /// Called by stateHandler on state transition to enable state.
        /// </summary>
        /// <param name="Active">True if becoming active, false otherwise.</param>
        public void SetActive(bool Active)
        {
            // Deactivating keeps loaded content and state, so reactivating resumes without
            // reloading.
            if (Active == false)
            {
                active = false;
            }
            else
            {
                // Initialize and LoadContent run only on the first activation. Later activations
                // just set active.
                if (!initialized)
                {
                    Initialize();
                    LoadContent();
                    initialized = true;
                }
                active = true;
            }
        }

        /// <summary>
        /// Call to initialize your state, curently user responsible calling this.
        /// </summary>
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Call to load all content for the NORDERIOGamestate. It is REQUIRED for you to override this.
        /// Consider initializing content in here instead of Initialize()
        /// </summary>
        public virtual void LoadContent()
        {
        }

        /// <summary>
        /// Call when a state should reset all variables. It is not recommended overriding this, instead call initialize again.
        /// </summary>
        public virtual void Reset()
        {
            // Only Initialize runs again here; content loaded in LoadContent is kept.
            Initialize();
        }

        /// <summary>
        /// Called by stateHandler for each instance of a derived state object. Works on game logic.
        /// </summary>
        /// <param name="gameTime">XNA game value.</param>
        public virtual void Update(GameTime gameTime)
        {
        }

        /// <summary>
        /// Called by stateHandler for each instance of a derived state object. Works on things to be drawn.
        /// </summary>
        /// <param name="spriteBatch">XNA SpriteBatch</param>
        public virtual void Draw(SpriteBatch spriteBatch)
        {
        }
    }
}
