/*
 * Runs one cannon on a player planet. Each update pins the base to the planet's spinning surface
 * and aims the barrel at the cursor. While the cannon is active, a fresh left click fires the
 * projectile it holds. Activity follows the per-player ammo counts in settings, and the number
 * keys override it while they are held. Firing hands the projectile to GameplayState, makes a new
 * one to hold and spends one shot. setBuilding must run before update or draw, because it creates
 * the projectile and stores the textures.
 */
using System;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Interplanetary
{
    class building
    {
        public Vector2 position;
        Vector2 direction;
        Vector2 originBase;
        Vector2 originBarrel;
        public Vector2 directionBarrel;

        Texture2D textureBuilding;
        Texture2D textureBarrel;

        public float angleBase;
        public float angleBarrel;

        public bool isActive;
        public float power = 550;

        projectile ammo;
        Texture2D weaponTexture;
        public int shots = 5;
        /// <summary>
        /// Starts true, so a button already held when the cannon appears cannot fire. Each shot
        /// sets it, and it clears only once the mouse is up and no key is held, which gives one
        /// shot per click.
        /// </summary>
        bool isbuttonpressed = true;

        public void setBuilding(Texture2D txtBuild, Texture2D txtBarrel, celestialBody planet)
        {
            weaponTexture = CybeVo.AssetHandler.getTextureAsset("Graphics/planet");
            ammo = new projectile(position, 0.1f, Color.White, weaponTexture, weaponTexture, planet.type, this);
            textureBuilding = txtBuild;
            textureBarrel = txtBarrel;
            // Integer halves of each texture size, so both sprites rotate about their centre.
            originBase = new Vector2(txtBuild.Width / 2, txtBuild.Height / 2);
            originBarrel = new Vector2(txtBarrel.Width / 2, txtBarrel.Height / 2);
            position = planet.position + new Vector2(planet.radius - 3, 0);
        }

        public void update(celestialBody planet, GameTime gameTime)
        {

            angleBase = planet.angle;
            Vector2 defaultDir = new Vector2(0, -1);
            Matrix rotaMatrix = Matrix.CreateRotationZ(angleBase);
            // Rotating up (0,-1) by angle a gives (sin a, -cos a). At angle 0 the cannon sits
            // straight above the planet centre, radius + 10 away.
            direction = Vector2.Transform(defaultDir, rotaMatrix);
            position = planet.position + Vector2.Normalize(direction) * (planet.radius + 10);

            // The extra quarter turn matches the aim formula below. With the cursor straight to
            // the right, angleBase + angleBarrel is 0, so this turns (0,-1) by pi/2 into (1,0),
            // which points at the cursor.
            Matrix rotaMatrix2 = Matrix.CreateRotationZ(angleBase + angleBarrel + MathHelper.PiOver2);
            directionBarrel = Vector2.Transform(defaultDir, rotaMatrix2);
            ammo.position = position;

            // The ammo checks set isActive first each frame. The key checks after them change it
            // only for frames in which a key is down.
            if (planet.type == planetType.player1 && settings.tempAmmoPlayer1 > 0)
            {
               
                isActive = true;
            }
            else if (planet.type == planetType.player1 && settings.tempAmmoPlayer1 == 0) { isActive = false; }
            if (planet.type == planetType.player2 && settings.tempAmmoPlayer2 > 0) { 
                
                isActive = true; 
            }
            else if (planet.type == planetType.player2 && settings.tempAmmoPlayer2 == 0) { isActive = false; }

            KeyboardState keyboardState = Keyboard.GetState();
            if (keyboardState.IsKeyDown(Keys.D1))
            {
                if (planet.type == planetType.player1) { isActive = true; }
                if (planet.type == planetType.player2) { isActive = false; }
            }
            if (keyboardState.IsKeyDown(Keys.D2))
            {
                if(planet.type == planetType.player1) { isActive = false; }
                if (planet.type == planetType.player2) { isActive = true; }
            }
            if (keyboardState.IsKeyDown(Keys.D3) || keyboardState.IsKeyDown(Keys.Enter))
            {
                isActive = false;
            }

            if (isActive == true)
            {
                // These calls use directionBarrel built from the previous frame's angleBarrel and
                // the previous power, because both are updated only after these calls.
                ammo.countTrajectory(GameplayState.solarSystem.cB, position, 0, power, directionBarrel);
                ammo.reset(position, directionBarrel, power, 0);
                Vector2 directionAmmo = position - GameplayState.cursorPosition;
                // Example: a cursor 50 units right of the cannon gives directionAmmo (-50,0).
                // Atan2(-50,0) is -pi/2, and adding pi/2 gives 0, so angleBarrel becomes
                // -angleBase and the barrel's world angle is 0.
                float angle = (float)(Math.Atan2(directionAmmo.X, -directionAmmo.Y) + MathHelper.PiOver2) - angleBase;
                angleBarrel = angle;
                // Power grows with cursor distance. With cameraScale 1, a distance of 100 gives
                // 400, while 300 gives 1200, which is capped at 900.
                float distance = Vector2.Distance(position, GameplayState.cursorPosition) * settings.cameraScale * 4;
                if (distance > 900) { distance = 900; }
                power = distance;


                MouseState mouseStatus = Mouse.GetState();
                if (mouseStatus.LeftButton == ButtonState.Pressed && isbuttonpressed == false)
                {

                    GameplayState.addProjectile(ammo);
                    // The fired object now sits in GameplayState's list, so a new projectile is
                    // held for the next shot.
                    ammo = new projectile(position, 0.1f, Color.White, weaponTexture, weaponTexture, planet.type, this);

                    InterplanetaryStateHandler.m_SoundManager.playSound(AudioEnum.LockTarget);

                    if (planet.type == planetType.player1)
                    {
                        settings.tempAmmoPlayer1--;
                        // When player1 runs out, player2 is refilled to three; a player2 shot
                        // refills nothing here.
                        if (settings.tempAmmoPlayer1 == 0)
                        {
                            settings.tempAmmoPlayer2 = 3;
                        }
                    }
                    if (planet.type == planetType.player2) { settings.tempAmmoPlayer2--; }
                    isbuttonpressed = true;
                }

                if (Keyboard.GetState().GetPressedKeys().Length == 0)
                    if (Mouse.GetState().LeftButton == ButtonState.Released && isbuttonpressed == true) { isbuttonpressed = false; }

            }
            if (isActive == false) { shots = 3; }
        }


        public void draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(textureBuilding, position, null, Color.White, angleBase, originBase, 1, SpriteEffects.None, 1);
            spriteBatch.Draw(textureBarrel, position, null, Color.White, angleBarrel + angleBase, originBarrel, 1, SpriteEffects.None, 1);
            if (isActive == true)
            {
                ammo.draw(spriteBatch);
            }
        }
    }
}
