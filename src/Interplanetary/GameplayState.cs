/*
 * Runs one two-player match in which gravity bends shots between a sun, four planets of random
 * size and two player planets. LoadContent loads textures and builds the bodies. Each Update moves
 * the cursor in world space, steps the solar system and every projectile, and refreshes the HUD
 * texts. It then lets turnHAX fire all aimed shots once both ammo counters in settings are zero.
 * Projectiles sit in a static list filled through addProjectile. A match ends when a population
 * reaches zero with no shot left, and Enter rebuilds everything.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using CybeVo;

namespace Interplanetary
{
    class GameplayState : NORDERIOGameState
    {
        /// <summary>
        /// Static, so the bodies can be reached from outside this state; cB[0] must be the sun
        /// because the camera centres on it.
        /// </summary>
        public static SolarSystem solarSystem;

        Texture2D planetTexture;
        Texture2D sunTexture;

        private static Random rand = new Random();

        SpriteFont font;

        // looser save images.
        Texture2D p1Win;
        Texture2D draw;
        Texture2D p2Win;

        DebugText player1population;
        DebugText player1shotsLeft;
        DebugText player2population;
        DebugText player2shotsLeft;

        /// <summary>
        /// Remembers that Enter is still held, so one press restarts the match only once.
        /// </summary>
        bool solarSystemGenerated = false;

        bool gameOver = false;

        //for mouse
        Texture2D cursor;
        public static Vector2 cursorPosition;
        bool keyPressed = true;

        projectile testProjectile;

        /// <summary>
        /// Static and shared by every GameplayState; a projectile stays in the list until its
        /// remove flag is set.
        /// </summary>
        private static List<projectile> Projectiles = new List<projectile>();

        public GameplayState(NORDERIOGameStateHandler stateHandler, int stateNumber) : base(stateHandler, stateNumber)
        {

        }

        public override void Initialize()
        {
            player1population = new DebugText("Blue Planet Population approx.: ", TextPosition.Top_Left);
            player1shotsLeft = new DebugText("Blue Planet Ammo: ", TextPosition.Top_Left);
            player2population = new DebugText("Orange Planet Population approx.: ", TextPosition.Top_Right);
            player2shotsLeft = new DebugText("Orange Planet Ammo: ", TextPosition.Top_Right);
            base.Initialize();
        }

        public override void LoadContent()
        {
            planetTexture = stateHandler.content.Load<Texture2D>("Graphics/planet");
            sunTexture = stateHandler.content.Load<Texture2D>("Graphics/planet");

            solarSystem = new SolarSystem(2);
            solarSystem.LoadContent(stateHandler.content);

            font = stateHandler.content.Load<SpriteFont>("Graphics/myFont");

            testProjectile = new projectile(Vector2.Zero, .1f, Color.Red, planetTexture, planetTexture);

            buildCustomSolarSystem();

            cursor = AssetHandler.getTextureAsset("Graphics/planet");
            p1Win = AssetHandler.getTextureAsset("Graphics/p1win");
            p2Win = AssetHandler.getTextureAsset("Graphics/p2win");
            draw = AssetHandler.getTextureAsset("Graphics/draw");
            base.LoadContent();
        }

        /// <summary>
        /// Resolves a turn once both ammo counters are zero: the solar system starts moving, and
        /// every projectile that is still aiming and not yet alive is shot. Only one fire sound
        /// plays, however many shots leave together. Once the list has emptied, player 1 gets 3
        /// shots again and the solar system pauses; player 2's counter is not refilled here.
        /// </summary>
        private void turnHAX(GameTime gameTime)
        {
            if (settings.tempAmmoPlayer1 == 0 && settings.tempAmmoPlayer2 == 0 && Projectiles.Count > 0)
            {
                solarSystem.updateSolarSystem = true;
                bool soundPlayed = false;
                foreach (projectile p in Projectiles)
                {
                    if (p.isAlive == false && p.isTargeting == true)
                    {
                        p.Shoot();
                        soundPlayed = true;
                    }
                }
                if (soundPlayed == true)
                    InterplanetaryStateHandler.m_SoundManager.playSound(AudioEnum.RailGunFireing);
            }

            if (settings.tempAmmoPlayer1 == 0 && settings.tempAmmoPlayer2 == 0 && Projectiles.Count == 0)
            {
                settings.tempAmmoPlayer1 = 3;
                solarSystem.updateSolarSystem = false;
            }
        }

        private void updateProjectiles(GameTime gameTime)
        {
            // Walks backwards so RemoveAt does not shift an item that has not been visited yet. A
            // projectile that flags itself during update is dropped on the following frame.
            for (int i = Projectiles.Count - 1; i >= 0; i--)
            {
                if (Projectiles[i].remove)
                {
                    Projectiles.RemoveAt(i);
                }
                else
                {
                    Projectiles[i].update(solarSystem.cB, gameTime);
                }
            }
        }

        /// <summary>
        /// Expects cB to be empty, so the sun lands at index 0 and cB[i - 1] is the body added just
        /// before. Each planet's orbit is the previous orbit plus the previous radius, and its
        /// radius runs from 0.150 to 0.799. For example, the first planet orbits at 0 + 2.0 = 2.0,
        /// and if its radius is 0.4 the second orbits at 2.4. The player planets go last, at x =
        /// -2000 and 2000.
        /// </summary>
        public void buildCustomSolarSystem()
        {
            celestialBody sun = new celestialBody(0, 0, 2.0f, 0.0f, planetType.sun, sunTexture);
            solarSystem.cB.Add(sun);
            for (int i=1; i < 5; ++i)
            {
                float radius = rand.Next(150, 800) * 0.001f;
                float orbit = solarSystem.cB[i - 1].orbit + solarSystem.cB[i - 1].radius;
                celestialBody planet = new celestialBody(0, 0, radius, orbit, planetType.planet, planetTexture);
                solarSystem.cB.Add(planet);
            }
            celestialBody player1 = new celestialBody(new Vector2(-2000.0f, 0.0f), 1.0f, 0.004f, planetType.player1, planetTexture, 200, Color.Blue);
            solarSystem.cB.Add(player1);
            celestialBody player2 = new celestialBody(new Vector2(2000.0f, 0.0f), 1.0f, 0.004f, planetType.player2, planetTexture, 200, Color.Orange);
            solarSystem.cB.Add(player2);
        }

        public static void addProjectile(projectile p)
        {
            Projectiles.Add(p);
        }

        public override void Update(GameTime gameTime)
        {
            KeyboardState state = Keyboard.GetState();
            // Restarts the match: clears bodies and shots, rebuilds the system and restores ammo
            // and population from the settings defaults.
            if (state.IsKeyDown(Keys.Enter) && solarSystemGenerated == false)
            {
                solarSystemGenerated = true;
                solarSystem.cB.Clear();
                Projectiles.Clear();
                buildCustomSolarSystem();
                settings.tempAmmoPlayer1 = settings.defaultAmmo;
                settings.tempAmmoPlayer2 = settings.defaultAmmo;
                settings.tempPopulationPlayer1 = settings.defaultPopulation;
                settings.tempPopulationPlayer2 = settings.defaultPopulation;
                solarSystem.updateSolarSystem = true;
                gameOver = false;
            }
            if (state.IsKeyUp(Keys.Enter))
            {
                solarSystemGenerated = false;
            }

            // for mouse
            cursorPosition.X = (Mouse.GetState().X - settings.screenWidth / 2)*(1.0f/settings.cameraScale);
            // Like X above, converts the mouse from screen pixels to world units: it takes the
            // position relative to the screen centre and divides by cameraScale. With 1080 rows
            // and scale 2, mouse Y 640 gives (640 - 540) * 0.5 = 50.
            cursorPosition.Y = (Mouse.GetState().Y - settings.screenHeight / 2) * (1.0f / settings.cameraScale);

            //game over
            if (settings.tempPopulationPlayer1 <= 0 || settings.tempPopulationPlayer2 <= 0)
            {
                // The end waits until every projectile is gone, so shots already fired still land.
                // Returning early freezes the bodies, the HUD and the shots until Enter restarts.
                if (Projectiles.Count == 0)
                {
                    gameOver = true;
                    base.Update(gameTime);
                    return;
                }
            }
            
            solarSystem.Update(gameTime);
            testProjectile.update(solarSystem.cB, gameTime);

            player1population.update(settings.tempPopulationPlayer1.ToString() + " billion");
            player1shotsLeft.update(settings.tempAmmoPlayer1.ToString());
            player2population.update(settings.tempPopulationPlayer2.ToString() + " billion");
            player2shotsLeft.update(settings.tempAmmoPlayer2.ToString());
            
            updateProjectiles(gameTime);

            //camera
            camera = Matrix.CreateTranslation(new Vector3(-solarSystem.cB[0].position.X, -solarSystem.cB[0].position.Y, 0.0f))*Matrix.CreateScale(settings.cameraScale) * Matrix.CreateTranslation(new Vector3(settings.screenWidth / 2, settings.screenHeight / 2, 0));

            // Runs after the projectiles update, so it sees this frame's removals when deciding
            // whether the turn is over.
            turnHAX(gameTime);
            base.Update(gameTime);
        }

        /// <summary>
        /// Rebuilt in each Update: it moves cB[0] to the origin, scales by cameraScale, then shifts
        /// the origin to the screen centre, so the sun is drawn mid-screen.
        /// </summary>
        Matrix camera;

        public override void Draw(SpriteBatch spriteBatch)
        {
            // The first pass draws the world through the camera, including the cursor, whose
            // position is in world units.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, camera);
            solarSystem.Draw(spriteBatch);
            testProjectile.draw(spriteBatch);
            foreach (projectile p in Projectiles)
            {
                p.draw(spriteBatch);
            }
            spriteBatch.Draw(cursor, cursorPosition, null, Color.Red, 0.0f, new Vector2(cursor.Width / 2, cursor.Height / 2), 0.1f, SpriteEffects.None, 1.0f);

            spriteBatch.End();

            // The second pass has no transform, so the HUD and result image are placed in screen
            // pixels.
            spriteBatch.Begin();

            player1population.draw(spriteBatch, font);
            player1shotsLeft.draw(spriteBatch, font);
            player2population.draw(spriteBatch, font);
            player2shotsLeft.draw(spriteBatch, font);

            // Both populations at or below zero show the draw image, player 1 out alone shows
            // p2Win, and otherwise p1Win is shown. gameOver stays set until Enter restarts.
            if (gameOver == true)
            {
                if (settings.tempPopulationPlayer1 <= 0 && settings.tempPopulationPlayer2 <= 0)
                    spriteBatch.Draw(draw, new Vector2(settings.screenWidth / 2, settings.screenHeight / 2), null, Color.White, 0.0f, new Vector2(draw.Width / 2, draw.Height / 2), 1.0f, SpriteEffects.None, 1.0f);
                else if (settings.tempPopulationPlayer1 <= 0)
                    spriteBatch.Draw(p2Win, new Vector2(settings.screenWidth / 2, settings.screenHeight / 2), null, Color.White, 0.0f, new Vector2(p2Win.Width / 2, p2Win.Height / 2), 1.0f, SpriteEffects.None, 1.0f);
                else
                    spriteBatch.Draw(p1Win, new Vector2(settings.screenWidth / 2, settings.screenHeight / 2), null, Color.White, 0.0f, new Vector2(p1Win.Width / 2, p1Win.Height / 2), 1.0f, SpriteEffects.None, 1.0f);
            }

            spriteBatch.End();
            base.Draw(spriteBatch);
        }
    }
}
