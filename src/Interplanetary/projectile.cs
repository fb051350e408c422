/*
 * Models one shot in two phases. While aiming, countTrajectory simulates up to 1000 gravity steps
 * to fill a preview path, which draw shows while the owning cannon is active. Shoot drops the
 * preview and makes the shot alive. From then on, update applies every body's pull each frame and
 * appends a trail waypoint. The flight ends on a hit or after 15 seconds, and a hit takes one
 * population from a player planet. The trail then dims and fades, and remove is set once the shot
 * is spent and its trail is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Interplanetary
{
    class projectile
    {
        public bool isAlive;
        /// <summary>
        /// Stays true until the first frame the shot is alive; GameplayState fires only shots that
        /// are still targeting.
        /// </summary>
        public bool isTargeting = true;
        /// <summary>
        /// Set only by Shoot, so an unfired shot is never marked for removal.
        /// </summary>
        private bool stopTargeting;
        public bool dimTrajectory = false;
        public bool remove;
        public Vector2 position;
        Vector2 velocity;
        Vector2 origin;

        private float angle;
        private float scale;
        private Color trajectoryColor;
        private Color color;

        private Texture2D texture;
        private Texture2D pixel;
        public KeyboardState keyb = new KeyboardState();

        //timer
        float lifeTime = 15;
        /// <summary>
        /// Frames of dimming left after a hit; it is put back to 30 whenever dimming is not
        /// running.
        /// </summary>
        public int dimAmount = 30;
        /// <summary>
        /// Step multiplier shared by countTrajectory and update, so preview and flight advance by
        /// the same step size.
        /// </summary>
        public float kerroin = 0.016777778f;
        float mass =1.0f;
        public List<waypoint> trajectory = new List<waypoint>();
        List<waypoint> targetingTrajectory = new List<waypoint>();
        building cannon;

        List<projectileParticle> particles = new List<projectileParticle>();

        static Random rand = new Random();

        public projectile(Vector2 pos, float scl, Color clr, Texture2D txt, Texture2D px)
        {
            position = pos;
            scale = scl;
            color = Color.Red;
            texture = txt;
            pixel = px;
            origin = new Vector2(texture.Width / 2, texture.Height / 2);
            trajectoryColor = settings.trajectoryColor;
        }

        public projectile(Vector2 pos, float scl, Color clr, Texture2D txt, Texture2D px, planetType type, building cannon)
        {
            this.cannon = cannon;
            position = pos;
            scale = scl;
            color = Color.Red;
            texture = txt;
            pixel = px;
            origin = new Vector2(texture.Width / 2, texture.Height / 2);
            // Any other type leaves trajectoryColor at default(Color), which is fully transparent.
            if (type == planetType.player1)
                trajectoryColor = settings.blue;
            if (type == planetType.player2)
                trajectoryColor = settings.orange;
        }

        public void reset(Vector2 pos, Vector2 dir, float pow, float ang)
        {
            position = pos;
            // dir is not normalised here, so the launch speed is its length times pow.
            velocity = dir * pow;
            angle = ang;
        }

        public void Shoot()
        {
            stopTargeting = true;
            targetingTrajectory.Clear();
            isAlive = true;
        }

        /// <summary>
        /// Inside this method position is the parameter, which hides the field. reset copies it
        /// into the field once, and the stepping then moves only the local copy. velocity, however,
        /// is the field and is left at the preview's last value.
        /// </summary>
        public void countTrajectory(List<celestialBody> cB, Vector2 position, float angle, float power, Vector2 direction)
        {
            //number of iterations while counting the trajectory.
            bool removeTrajectory = false;
            targetingTrajectory.Clear();

            reset(position, direction, power, angle);

            for (int i = 0; i < 1000; i++)
            {
                foreach (celestialBody c in cB)
                {
                    float gravitationalConstant = 0.001f;
                    float projectileForce = (float)(gravitationalConstant * (c.mass*mass / Math.Pow((position - c.position).Length(), 2)));
                    // The pull is the offset vector, not its unit direction, times G * m1 * m2 /
                    // d², so its size falls as 1 / d. A body of mass 100 at distance 10 gives
                    // 0.001 * 100 / 100 = 0.001, and a velocity change of 10 * 0.001 = 0.01.
                    velocity += (c.position - position) * projectileForce;
                }

                position += velocity * 2 * kerroin; //2 is an additional parameter to catch the attention of a gamer in early minutes. Without changing the velocity of a projectile.

                //moving target trajectory
                waypoint w = new waypoint();
                w.position = position;
                w.color = settings.targetingColor;
                targetingTrajectory.Add(w);
               
                //stop calculation trajectory when hit solarSystem.cB (planet).
                foreach (celestialBody c in cB)
                {
                    // The preview ends at the first point inside any body's radius, where a shot
                    // would hit; that inside point is still kept.
                    if (Vector2.Distance(position, c.position) < c.radius)
                    {
                        removeTrajectory = true;
                    }
                }
                if (removeTrajectory == true)
                {
                    break;
                }
            }
        }

        private void fadeTrajectory(GameTime gameTime)
        {
            for (int i = trajectory.Count - 1; i >= 0; i--)
            {
                // Each trail dot loses real seconds from its lifetime. Its alpha is lifetime over
                // maxAge scaled to 255, so 2.5 seconds left gives alpha 127, unless dimming has
                // already taken it lower.
                trajectory[i].lifeTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (trajectory[i].lifeTime <= 0)
                {
                    trajectory.RemoveAt(i);
                }
                else
                {
                    trajectory[i].color.A = (byte)Math.Min(trajectory[i].color.A, (trajectory[i].lifeTime / waypoint.maxAge) * 255);
                }
            }
        }

        /// <summary>
        /// Counts flight time only while the shot is alive. When the time runs out, the shot dies
        /// with the hit sound and three particles. dimTrajectory is not set, so its trail fades
        /// only through the waypoints' own lifetime.
        /// </summary>
        private void lifeTimeEnded(GameTime gameTime)
        {
            //lifeTime
            if (isAlive == true)
                lifeTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (lifeTime < 0 && isAlive == true)
            {
                InterplanetaryStateHandler.m_SoundManager.playSound(AudioEnum.ProjectileHit);
                for (int i=0; i<3; ++i)
                {
                    projectileParticle pp = new projectileParticle(position);
                    particles.Add(pp);
                }
                isAlive = false;
            }
        }

        //
        //Physics!
        //

        public bool activateDetection;

        public void update(List<celestialBody> cB, GameTime gameTime)
        {
            lifeTimeEnded(gameTime);
            if(stopTargeting == true && isAlive == false && trajectory.Count == 0)
            {
                remove = true;
            }

            // Reset every frame and cleared at the first hit inside the body loop, so each frame
            // registers at most one hit.
            activateDetection = true;

            fadeTrajectory(gameTime);

            for (int i = particles.Count -1 ; i >= 0; i--)
            {
                particles[i].update();
                if (particles[i].isAlive == false)
                    particles.RemoveAt(i);
            }

            if (isAlive == true)
            {
                isTargeting = false;

                foreach (celestialBody c in cB)
                {
                    float gravitationalConstant = 0.001f;
                    float projectileForce = (float)(gravitationalConstant * (c.mass * mass / Math.Pow((position - c.position).Length(), 2)));
                    velocity += (c.position - position) * projectileForce;

                    // After a hit, the loop still applies the remaining bodies' pull, and the
                    // position step and waypoint below still run this frame.
                    if (Vector2.Distance(position, c.position) < c.radius && activateDetection == true)
                    {
                        isAlive = false;
                        activateDetection = false; //ACTIVATE DATECTION = freeze -> no more loops
                        dimTrajectory = true;
                        for (int i = 0; i < 3; ++i)
                        {
                            projectileParticle pp = new projectileParticle(position);
                            particles.Add(pp);
                        }
                        InterplanetaryStateHandler.m_SoundManager.playSound(AudioEnum.ProjectileHit);
                        // A hit on a player planet costs that player one population unit; other
                        // bodies change no counter.
                        if(c.type == planetType.player2)
                            settings.tempPopulationPlayer2--;
                        else if (c.type == planetType.player1)
                            settings.tempPopulationPlayer1--;
                    }
                }

                position += velocity * 2 * kerroin;

                waypoint w = new waypoint();
                w.position = position;
                w.color = trajectoryColor;
                trajectory.Add(w);
            }

            //DIMMING TRAJECTORY AFTER ENDED
            if (isAlive == false && dimTrajectory == true && dimAmount > 0)
            {
                // Dims for 30 frames after a hit. Each frame it takes 2 from each waypoint's
                // alpha, or removes waypoints at alpha 2 or less, so a dot at 255 falls to 195
                // unless fadeTrajectory takes it lower. When dimAmount reaches 0, the else branch
                // clears dimTrajectory and restores 30, so dimming runs once per hit.
                for (int i = trajectory.Count; i >= 1; --i)
                {
                    int newColor = trajectory[i - 1].color.A;
                    if (newColor - 2 > 0)
                        trajectory[i-1].color.A-=2;
                    else
                        trajectory.RemoveAt(i-1);
                }
                dimAmount--;
            }
            else
            {
                dimTrajectory = false;
                dimAmount = 30;
            }
            keyb = Keyboard.GetState();
            // Remove "trajectory dots"
            if (keyb.IsKeyDown(Keys.C))
            {
                // Every projectile reads C, so holding it wipes all trails each frame; an emptied
                // trail also lets a spent shot be removed.
                clearTrajectory();
            }
        }

        public void draw(SpriteBatch spriteBatch)
        {
            // The preview is drawn only while the owning cannon is active; a projectile built
            // without a cannon never shows one.
            if (cannon != null && cannon.isActive == true)
            {
                for (int i = 0; i < targetingTrajectory.Count; i++)
                {
                    targetingTrajectory[i].color.A = 255;
                    // Alpha falls linearly from 255 at the first point towards 15 at the last;
                    // with 100 points, point 50 gets 255 - 0.5 * 240 = 135.
                    float newColor = 255 - ((float)i / targetingTrajectory.Count) * 240;
                    if (newColor < 0)
                        newColor = 0;
                    targetingTrajectory[i].color.A = (byte)newColor;
                    spriteBatch.Draw(pixel, targetingTrajectory[i].position, null, targetingTrajectory[i].color, 0f, new Vector2(pixel.Width / 2, pixel.Height / 2), 0.075f, SpriteEffects.None, 1f);

                    if (i == targetingTrajectory.Count - 1)
                    {
                        spriteBatch.Draw(texture, targetingTrajectory[i].position, null, color, angle, origin, scale, SpriteEffects.None, 1f);
                    }
                }
            }
                // The flight trail stays drawn after the shot dies, until dimming, fading or
                // clearTrajectory empties it.
                for (int i = 0; i < trajectory.Count; i++)
                {
                    spriteBatch.Draw(pixel, trajectory[i].position, null, trajectory[i].color, 0f, new Vector2(pixel.Width / 2, pixel.Height / 2), 0.075f, SpriteEffects.None, 1f);
                }
            
            if (isAlive == true)
            spriteBatch.Draw(texture, position, null, Color.White, angle, origin, scale, SpriteEffects.None, 1f);

            foreach (projectileParticle pp in particles)
            {
                pp.draw(spriteBatch);
            }
        }

        public void clearTrajectory()
        {
            trajectory.Clear();
        }
    }
}
