/*
 * Models one body of the solar system: the sun, an orbiting planet, or a player planet that
 * carries a cannon. The int constructor rolls a random orbit distance, orbital speed, start angle,
 * spin direction, density and colour. The Vector2 constructor keeps the given position, derives
 * orbit and angle from it, and adds a cannon for player types. Each frame, updateSolar spins the
 * body and sets it on its circle around the given sun. updateCannons then moves the cannons and
 * advances the corona pulse, and draw paints the corona, body, density overlay and cannons in that
 * order.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CybeVo;

namespace Interplanetary

{
    public class celestialBody
    {

        bool orbitset = false;
        bool rotateClockwise = true;
        bool stopsolarsystem = false;
        public planetType type;
        public Vector2 position, origin, direction;
        public float radius, orbit;
        float orbitalRandom, orbitalAngle;

        /// <summary>
        /// Base value that each constructor multiplies once by the whole-number radius and the
        /// density.
        /// </summary>
        public int mass = 4000;
        public int density = 10;
        public Color color;
        public Color densityColor;

        public float angle;
        float rotationSpeed, orbitalSpeed, scale; //how fast we rotate about our angle
        public Texture2D texture;

        static Random rand = new Random();
        int ammo = settings.defaultAmmo;
        int population = settings.defaultPopulation;
        public Texture2D sunCoronaTop, sunCoronaBtm;
        float suneffectTimer1, suneffectTimer2;
        public float sunCoronaBtmRotation = 1, sunCoronaTopRotation;
        public Vector2 sunCoronaOrigin;
        Color sunCorona1Color = Color.White;
        Color sunCorona2Color = Color.White;


        List<building> buildings = new List<building>();


        public celestialBody(int X, int Y, float scl, float orb, planetType type, Texture2D txt)
        {
            scale = scl;
            initializeThings(X, Y, scale, orb, type, txt);
        }

        public celestialBody(Vector2 position, float scale, float orbitalSpeed, planetType type, Texture2D texture, int density, Color color)
        {
         
            this.type = type;
            angle = 0;
            // Next(300, 600) yields 300 to 599, so the speed lies between 0.09 and 0.1797.
            rotationSpeed = rand.Next(300, 600) * 0.0003f;//need to make sure we dont get negative speed            

            this.scale = scale;
            this.texture = texture;
            this.position = position;
            this.orbitalSpeed = orbitalSpeed;

            // The texture width is halved as an integer before scaling: a 65-pixel texture at
            // scale 0.5 gives 32 * 0.5 = 16.
            radius = (this.texture.Width / 2) * scale; //radius calculated from scaled texture
            origin = new Vector2(texture.Width / 2, texture.Height / 2);
            orbit = position.Length();
            // Atan2(X, -Y) undoes updateSolar's rotation of (0,-1), which gives (sin a, -cos a).
            // With the sun at the origin, the body therefore starts exactly where it was placed.
            orbitalAngle = (float)Math.Atan2(position.X, -position.Y);
                      
            // Only player types get a cannon. Density is chosen here: the default for players and
            // a random 1 to 9 for everything else.
            if(type == planetType.player1 || type == planetType.player2)
            {
                density = settings.defaultDensity; //player planets dense.

                building b = new building();
                Texture2D txtBuild = CybeVo.AssetHandler.getTextureAsset("Graphics/cannonBase");
                Texture2D txtBarel = CybeVo.AssetHandler.getTextureAsset("Graphics/cannonBarrel");
                
                 b.setBuilding(txtBuild, txtBarel, this);
                 buildings.Add(b);
                            }
            else { density = rand.Next(1, 10); }
            this.density = density;

            // Example: radius 16 and density 5 give 4000 * 16 * 5 = 320000.
            mass = mass * (int)radius * density; //mass based on radisu and density

            this.color = color;

            

        }


        void initializeThings(int X, int Y, float scale, float orb, planetType type, Texture2D texture)
        {
            this.type = type;
            angle = 0;
            rotationSpeed = rand.Next(300, 600) * 0.0003f;//need to make sure we dont get negative speed

            this.texture = texture;
            position = new Vector2(X, Y);
            radius = (this.texture.Width / 2) * scale; //radius calculated from scaled texture
            origin = new Vector2(texture.Width / 2, texture.Height / 2);
            orbitalSpeed = rand.Next(1, 5) * 0.001f;//depends on range this not real
            orbitalAngle = (float)rand.NextDouble() * MathHelper.Pi * 2f;
            orbitalRandom = rand.Next(settings.screenWidth / 6);//distance based on width. not real
            // The orbit clears the inner distance orb, plus this body's radius, plus a random gap
            // below a sixth of the screen width.
            orbit = orb + radius + orbitalRandom;

            if (type == planetType.player1 || type == planetType.player2)
            {
                density = settings.defaultDensity; //player planets dense.
            }
            else { density = rand.Next(1, 10); }
            mass = mass * (int)radius * density; //mass based on radisu and density

            if (rand.Next(1000) < 500) { color = settings.blue; } else { color = settings.orange; }


            // Overlay alpha rises 20 per density step, so density 9 paints at alpha 180.
            densityColor = new Color(255, 255, 255, (int)((byte)((density) * 20)));

            // Bodies built with the Vector2 constructor never reach this, so they keep spinning
            // clockwise.
            if (rand.NextDouble() < 0.5) { rotateClockwise = false; }

            if (this.type == planetType.sun)
            {
                sunCoronaTop = CybeVo.AssetHandler.getTextureAsset("Graphics/sunEffectTop");
                sunCoronaBtm = CybeVo.AssetHandler.getTextureAsset("Graphics/sunEffectBtm");
                sunCoronaOrigin = new Vector2(sunCoronaTop.Width / 2, sunCoronaTop.Height / 2);
                color = Color.White;
            }

        }

        public void update(GameTime gameTime)
        {
            if (rotateClockwise == true)
            {
                // Clockwise spin is 20 times faster than the other way. Speed 0.15 at 1/60 s turns
                // 0.025 rad per frame here and 0.00125 rad in the other branch.
                angle += rotationSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds * 10;//speed
            }
            else
            {
                angle -= rotationSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds * 0.5f;//speed
            }
        }
        public void updateCannons(GameTime gameTime)
        {
            foreach (building cann in buildings)
            {
                cann.update(this, gameTime);
            }

            // This runs for every body, but only the sun's draw uses the corona colours.
            updateSun(gameTime);
        }
        void updateSun(GameTime gameTime)
        {
            suneffectTimer1 += (float)gameTime.ElapsedGameTime.TotalSeconds * 2f;
            suneffectTimer2 += (float)gameTime.ElapsedGameTime.TotalSeconds * 2f;

            // Alpha swings between 45 and 135 and is 90 when the sine is 0. Both timers start at 0
            // and advance equally, so the two coronas pulse together.
            sunCorona1Color.A = (byte)(((1 + Math.Sin(suneffectTimer1)) / 2) * 90 + 45);
            sunCorona2Color.A = (byte)(((1 + Math.Sin(suneffectTimer2)) / 2) * 90 + 45);
        }

        public void updateSolar(GameTime gameTime, celestialBody sun, celestialBody planet)
        {
            // The sun stays put; every other body spins and is placed on its circle around
            // sun.position.
            if (type != planetType.sun)
            {
                update(gameTime);
                Vector2 defaultDir = new Vector2(0, -1);
                Matrix rotaMatrix = Matrix.CreateRotationZ(orbitalAngle);
                direction = Vector2.Transform(defaultDir, rotaMatrix);

                direction.Normalize();
                position = sun.position + (direction * orbit);
                // The orbital step is applied per call, not scaled by elapsed time: speed 0.004
                // moves 0.002 rad per update.
                orbitalAngle += orbitalSpeed * 0.5f;
            }
 
        }

        public void draw(SpriteBatch spriteBatch)
        {
            if (type == planetType.sun)
            {
                // The corona angles change by a fixed amount each draw call, turning in opposite
                // directions.
                sunCoronaBtmRotation += 0.005f;
                sunCoronaTopRotation -= 0.005f;
                
                spriteBatch.Draw(sunCoronaBtm, position, null, sunCorona1Color, sunCoronaBtmRotation, sunCoronaOrigin, scale * 0.9f, SpriteEffects.None, 1);
                spriteBatch.Draw(sunCoronaTop, position, null, sunCorona2Color, sunCoronaTopRotation, sunCoronaOrigin, scale * 0.9f, SpriteEffects.None, 1);
            }
            spriteBatch.Draw(texture, position, null, color, angle, origin, scale, SpriteEffects.None, 1);
            // The overlay uses the same transform as the body, so it tints the body with
            // density-based alpha.
            spriteBatch.Draw(texture, position, null, densityColor, angle, origin, scale, SpriteEffects.None, 1); //density layer

            foreach (building cann in buildings)
            {
                cann.draw(spriteBatch);
            }
        }
   
    }
}
