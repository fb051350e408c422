/*
 * Builds and drives a set of bodies circling a central sun. LoadContent must run before
 * buildSolarSystem, because the body constructors read texture widths. The sun is first in cB, and
 * each planet's inner distance starts at the previous body's orbit plus its radius, so the rings
 * grow outward. Update moves bodies along their orbits before updating cannons, so the cannons
 * follow the new positions.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;


namespace Interplanetary
{
    class SolarSystem
    {

        Texture2D sunTexture;
        Texture2D planetTexture;
        int planetAmount;
        public List<celestialBody> cB = new List<celestialBody>();

        public bool updateSolarSystem = true;
        bool keyPressed = true;
        static Random rand = new Random();
        public SolarSystem(int planetAmount)
        {
            this.planetAmount = planetAmount;
        }
        public void LoadContent(ContentManager content)
        {
            planetTexture = content.Load<Texture2D>("Graphics/planet");
            sunTexture = content.Load<Texture2D>("Graphics/planet");
        }
        public void buildSolarSystem()
        {
            celestialBody sun = new celestialBody(settings.screenWidth / 2, settings.screenHeight / 2, 2 , 0, planetType.sun, sunTexture);
            cB.Add(sun);
            for (int i = 1; i < planetAmount + 1; i++)
            {

                // Planet scale ranges from 0.15 to 0.799.
                float scl = rand.Next(150, 800) * 0.001f;
                float orb = cB[i - 1].orbit + cB[i-1].radius;
                celestialBody plan = new celestialBody(0, 0, scl, orb, planetType.planet, planetTexture);
                cB.Add(plan);
            }
        }

        public void Update(GameTime gameTime)
        {

            if (updateSolarSystem == true)
            {
                int i = 0;
                foreach (celestialBody plan in cB)
                {
                    // cB[0] is the sun when the list comes from buildSolarSystem, so every planet
                    // circles it.
                    plan.updateSolar(gameTime, cB[0], cB[i]);
                    i++;
                }
            }

            foreach (celestialBody plan in cB)
            {
                plan.updateCannons(gameTime);
            }

        }

        public void Draw(SpriteBatch spriteBatch)
        {
            foreach (celestialBody plan in cB)
            {
                plan.draw(spriteBatch);
            }
        }
    }
}
