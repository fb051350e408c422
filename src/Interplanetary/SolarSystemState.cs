/*
 * Runs the solar-system screen. Enter pauses or resumes the simulation, G rebuilds the system, and
 * the mouse aims a projectile that the left button fires. The aiming projectile is updated against
 * the celestial bodies each frame and its trajectory recomputed from the cursor. Fired projectiles
 * move into a list and keep updating until they are dead and their trajectory is empty. Draw uses
 * the camera matrix built at the end of Update, so Update must run once before the first Draw.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CybeVo;
using Microsoft.Xna.Framework.Content;

namespace Interplanetary
{
    class SolarSystemState : NORDERIOGameState
    {
        static Random rand = new Random();
        SolarSystem solarSystem;
        Texture2D planetTexture;
        /// <summary>
        /// Both flags start true, so a mouse button or key already held when the screen first
        /// updates does not fire or toggle anything.
        /// </summary>
        bool isButtonPressed = true;
        bool keyPressed = true; // used to toggle updating.
        bool solarSystemGenerated = false;
        SpriteFont font;
        Matrix camera;

 
        List<projectile> Projectiles = new List<projectile>(); // Store prjectiles
        projectile testProjectile;


        public SolarSystemState(NORDERIOGameStateHandler stateHandler, int stateNumber)
            : base(stateHandler, stateNumber)
        {
            
        }

        /// <summary>
        /// SetActive calls Initialize and then LoadContent on first activation, but Reset calls
        /// only Initialize, so a reset does not rebuild the solar system.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }

        public override void LoadContent()
        {
            // This is loaded straight from the handler's ContentManager, not through
            // AssetHandler's cache. It serves as both textures of every projectile.
            planetTexture = stateHandler.content.Load<Texture2D>("Graphics/planet");
            solarSystem = new SolarSystem(settings.planetAmount);
            solarSystem.LoadContent(stateHandler.content);
            
            font = stateHandler.content.Load<SpriteFont>("Graphics/myFont");

            testProjectile = new projectile(new Vector2(0, 0), .1f, Color.Red, planetTexture, planetTexture);

            solarSystem.buildSolarSystem();
            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            #region Game Keys.

            KeyboardState keyboard = Keyboard.GetState();

            // Enter toggles once per press. keyPressed clears only when no key at all is down, so
            // holding any other key keeps Enter blocked.
            if (keyboard.IsKeyDown(Keys.Enter) && !keyPressed) // start or stop updating.
            {
                if (solarSystem.updateSolarSystem == true)
                {
                    solarSystem.updateSolarSystem = false;
                }
                else if (solarSystem.updateSolarSystem == false)
                {
                    solarSystem.updateSolarSystem = true;
                }
                keyPressed = true;
            }
            if (keyboard.GetPressedKeys().Length == 0)
            {
                keyPressed = false;
            }

            // Create solarsystem on G
            if (keyboard.IsKeyDown(Keys.G) && solarSystemGenerated == false)
            {
                // G is latched by its own key state instead, so other held keys do not block a
                // rebuild.
                solarSystemGenerated = true;
                solarSystem.cB.Clear();
                solarSystem.buildSolarSystem();
            }
            if (keyboard.IsKeyUp(Keys.G))
            {
                solarSystemGenerated = false;
            }


            #endregion
            
            solarSystem.Update(gameTime);

            #region Create Projectiles and shoot

            testProjectile.update(solarSystem.cB, gameTime);

            // Move testProjectile with mouse, can't move it when it's in flight.
            if (testProjectile.isAlive == false)
            {
                // Converts the mouse to world space around the sun, which the camera keeps at the
                // screen centre: mouse X 740 on a 1280 screen is (740 - 640) * 6.06, about 606, right of it.
                testProjectile.position.X = (Mouse.GetState().X - settings.screenWidth / 2) * (1 / settings.cameraScale) + solarSystem.cB[0].position.X;
                // Y works the same way: mouse Y 460 on a 720 screen gives (460 - 360) * 6.06,
                // about 606 below the sun.
                testProjectile.position.Y = (Mouse.GetState().Y - settings.screenHeight / 2) * (1 / settings.cameraScale) + solarSystem.cB[0].position.Y;
            }
            // Count and draw trahjectories.
            testProjectile.countTrajectory(solarSystem.cB, testProjectile.position, 0, 0, new Vector2(0, 0));


            #region Shooting projectiles

            MouseState mouseState = Mouse.GetState();

            // When left mouse is pressed
            if (mouseState.LeftButton == ButtonState.Pressed && !isButtonPressed)
            {
                // Reset and shoots testProjectile
                testProjectile.reset(testProjectile.position, new Vector2(0, 0), 0, 0);

                // The fired projectile moves into the list and a fresh one takes over aiming, so
                // the list alone keeps updating the fired one.
                testProjectile.Shoot();

                // Add testProjectile to List of projectiles
                Projectiles.Add(testProjectile);

                // Create new testProjectile
                testProjectile = new projectile(new Vector2(0, 0), .1f, Color.Red, planetTexture, planetTexture);

                // Update isButtonPressed.
                isButtonPressed = true;
            }

            if (mouseState.LeftButton == ButtonState.Released)
            {
                isButtonPressed = false;
            }


            #endregion
            #region Updating projectiles.

            // Loop over List of projectiles
            for (int i = Projectiles.Count - 1; i >= 0; --i)
            {
                // Removes projectile if it's dead and trajectory needn't to be drawn anymore. Updates projectiles & trajectories 
                if (Projectiles[i].isAlive == false && Projectiles[i].trajectory.Count == 0)
                {
                    // Walking the list backwards means RemoveAt only shifts entries that have
                    // already been visited.
                    Projectiles.RemoveAt(i);
                }
                else
                {
                    Projectiles[i].update(solarSystem.cB, gameTime);
                }
            }
            #endregion
            #endregion
            // Rebuilt every frame from the first body's current position, and passed to
            // SpriteBatch.Begin in Draw.
            camera = Matrix.CreateTranslation(new Vector3(-settings.screenWidth / 2, -settings.screenHeight / 2, 0)) *
                     Matrix.CreateScale(settings.cameraScale) *
                     Matrix.CreateTranslation(new Vector3(solarSystem.cB[0].position.X, solarSystem.cB[0].position.Y, 0));


            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // One camera-transformed batch with non-premultiplied blending draws the system, then
            // the aiming projectile, then the fired ones on top.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, camera);
            solarSystem.Draw(spriteBatch);
            testProjectile.draw(spriteBatch);
            foreach (projectile projectile in Projectiles)
            {
                projectile.draw(spriteBatch);
            }
            spriteBatch.End();
            base.Draw(spriteBatch);
        }
    }
}
