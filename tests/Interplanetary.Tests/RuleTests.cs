/*
 * Checks the smaller rules, branches and error paths behind the game's jobs. Some tests drive the
 * fixture's running duel and reset it with NewRound. Others build celestial bodies, projectiles or
 * a starfield directly and step them with hand-made GameTime values, so timings such as 14.9
 * seconds or 2.5 seconds are exact. Every change to shared settings, volumes or music is undone,
 * mostly in finally blocks. The last test uses a logging Recorder state and a bare handler
 * subclass to check the base state handler's call order without the game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CybeVo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Xunit;
using static Interplanetary.Tests.GameFixture;
using static Interplanetary.Tests.JobTests;

namespace Interplanetary.Tests
{
    /// <summary>The rules, branches and error paths that the jobs rest on.</summary>
    [Collection("Game")]
    public class RuleTests
    {
        readonly GameFixture fx;
        public RuleTests(GameFixture fx) { this.fx = fx; }

        /// <summary>
        /// Builds a GameTime with zero total time and the given elapsed time, which is the step
        /// passed to the updates under test.
        /// </summary>
        static GameTime Seconds(double seconds) => new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds));

        [Fact]
        public void TheBackdropHoldsBothStarfields()
        {
            fx.Run(() =>
            {
                // The game's handler keeps two starfields, of 1000 and 500 stars.
                Assert.Equal(1000, Field<int>(Field<Starfield>(fx.Handler, "m_starfield"), "m_starAmount"));
                Assert.Equal(500, Field<int>(Field<Starfield>(fx.Handler, "m_starfield2"), "m_starAmount"));
                var field = new Starfield();
                // A one-star field in a 100 by 100 area; half a second of update with a direction
                // must move that star.
                field.Initialize(1, new Vector2(100, 100), Vector2.One, false, false);
                Func<Vector2> star = () => Field<Vector2>(Field<Array>(field, "m_starField").GetValue(0), "Position");
                Vector2 before = star();
                field.Update(Seconds(0.5), new Vector2(1, 0));
                Assert.NotEqual(before, star());
            });
        }

        [Fact]
        public void LockedShotsFireWhenBothAreOutAndTheNextTurnWaitsForTheLastShot()
        {
            fx.NewRound();
            fx.Run(() =>
            {
                building blue = Cannon(planetType.player1);
                for (int i = 0; i < 2; i++)
                {
                    // Two shots locked on blue's cannon, pointing up with power 300.
                    var locked = new projectile(blue.position, .1f, Color.White, Planet, Planet, planetType.player1, blue);
                    locked.reset(blue.position, new Vector2(0, -1), 300, 0);
                    GameplayState.addProjectile(locked);
                }
                // Blue is out of ammo but orange still has a shot, so nothing may fire yet: both
                // stay targeting and not alive, and the orbits stay frozen.
                settings.tempAmmoPlayer1 = 0;
                settings.tempAmmoPlayer2 = 1;
            });
            fx.Frames(2);
            fx.Run(() =>
            {
                Assert.All(DuelShots, p => Assert.True(p.isTargeting && !p.isAlive));
                Assert.False(GameplayState.solarSystem.updateSolarSystem);
                // Orange's last shot gone means both players are out, and the locked shots fire
                // together.
                settings.tempAmmoPlayer2 = 0;
            });
            fx.Frames(2);
            fx.Run(() =>
            {
                Assert.Equal(2, DuelShots.Count);
                Assert.All(DuelShots, p => Assert.True(Field<bool>(p, "stopTargeting")));
                Assert.True(GameplayState.solarSystem.updateSolarSystem);
                Assert.Equal(0, settings.tempAmmoPlayer1);
                // Ends one shot. Blue's ammo must stay 0 while the other is still in flight.
                DuelShots[0].isAlive = false;
                DuelShots[0].trajectory.Clear();
            });
            fx.Frames(3);
            fx.Run(() =>
            {
                Assert.Single(DuelShots);
                Assert.Equal(0, settings.tempAmmoPlayer1);
                // Only after the last shot is removed does blue get 3 shots again and the orbits
                // freeze for the next turn.
                DuelShots[0].isAlive = false;
                DuelShots[0].trajectory.Clear();
            });
            fx.Frames(3);
            fx.Run(() =>
            {
                Assert.Empty(DuelShots);
                Assert.Equal(3, settings.tempAmmoPlayer1);
                Assert.False(GameplayState.solarSystem.updateSolarSystem);
            });
        }

        [Fact]
        public void Keys1To3PickTheActiveCannonAndCClearsTrails()
        {
            fx.NewRound();
            // Each tuple is a key and the expected active state of the blue and orange cannons: 2
            // picks orange, 3 neither, 1 blue. The check runs while the key is held.
            foreach (var (key, blue, orange) in new[] { ("2", false, true), ("3", false, false), ("1", true, false) })
            {
                fx.Input("keydown " + key);
                fx.Run(() => Assert.Equal((blue, orange), (Cannon(planetType.player1).isActive, Cannon(planetType.player2).isActive)));
                fx.Input("keyup " + key);
            }
            projectile trailed = fx.Run(() =>
            {
                projectile shot = Shot(new Vector2(0, -5000));
                // A shot with one hand-added waypoint. It must still have exactly one after two
                // frames, so that only c removes it.
                shot.trajectory.Add(new waypoint());
                GameplayState.addProjectile(shot);
                return shot;
            });
            fx.Frames(2);
            fx.Run(() => Assert.Single(trailed.trajectory));
            fx.Input("keydown c");
            fx.Input("keyup c");
            fx.Run(() => Assert.Empty(trailed.trajectory));
        }

        [Fact]
        public void AHitOnAPlayerPlanetCostsThatPlayerOneAndEndsTheShot()
        {
            fx.Run(() =>
            {
                // Player planets at x = -2000 and 2000 and a plain planet at the origin. The
                // player bodies must take the default density.
                var blue = new celestialBody(new Vector2(-2000, 0), 1, 0.004f, planetType.player1, Planet, 200, Color.Blue);
                var orange = new celestialBody(new Vector2(2000, 0), 1, 0.004f, planetType.player2, Planet, 200, Color.Orange);
                var rock = new celestialBody(0, 0, 1, 0, planetType.planet, Planet);
                var bodies = new List<celestialBody> { blue, orange, rock };
                Assert.Equal(settings.defaultDensity, blue.density);
                // Places a shot at a point, shoots it, and runs one frame of a sixtieth of a
                // second.
                Func<Vector2, projectile> fire = at => { projectile p = Shot(at); p.Shoot(); p.update(bodies, Seconds(1 / 60.0)); return p; };
                try
                {
                    settings.tempPopulationPlayer1 = settings.tempPopulationPlayer2 = 10;
                    projectile hit = fire(orange.position);
                    // A hit on orange costs orange one, kills the shot, dims its trail and starts
                    // three particles.
                    Assert.Equal((10, 9), (settings.tempPopulationPlayer1, settings.tempPopulationPlayer2));
                    Assert.False(hit.isAlive);
                    Assert.True(hit.dimTrajectory);
                    Assert.Equal(3, Field<List<projectileParticle>>(hit, "particles").Count);
                    // Another update of the spent shot must not charge orange again.
                    hit.update(bodies, Seconds(1 / 60.0));
                    fire(blue.position);
                    fire(rock.position);
                    // A hit on blue costs blue one, and a hit on the plain planet costs nobody.
                    Assert.Equal((9, 9), (settings.tempPopulationPlayer1, settings.tempPopulationPlayer2));
                    orange.position = blue.position;
                    fire(blue.position);
                    // With orange moved onto blue, one hit costs only blue, the first of the two
                    // in the list.
                    Assert.Equal((8, 9), (settings.tempPopulationPlayer1, settings.tempPopulationPlayer2));
                }
                finally
                {
                    // Both populations go back to 10 even if an assertion fails.
                    settings.tempPopulationPlayer1 = settings.tempPopulationPlayer2 = 10;
                }
            });
        }

        [Fact]
        public void AShotInFlightBurstsAfterFifteenSecondsAndALockedOneNever()
        {
            fx.Run(() =>
            {
                var nothing = new List<celestialBody>();
                projectile flying = Shot(Vector2.Zero), locked = Shot(Vector2.Zero);
                flying.Shoot();
                flying.update(nothing, Seconds(14.9));
                Assert.True(flying.isAlive);
                // 14.9 seconds of flight still leaves the shot alive; 0.2 more, making 15.1,
                // bursts it into three particles.
                flying.update(nothing, Seconds(0.2));
                Assert.False(flying.isAlive);
                Assert.Equal(3, Field<List<projectileParticle>>(flying, "particles").Count);
                // A shot that was never fired makes no particles even after 20 seconds.
                locked.update(nothing, Seconds(20));
                Assert.Empty(Field<List<projectileParticle>>(locked, "particles"));
            });
        }

        [Fact]
        public void ThePredictedPathFollowsTheFlightAndStopsInTheFirstBodyItEnters()
        {
            fx.Run(() =>
            {
                var rock = new celestialBody(0, 0, 1, 0, planetType.planet, Planet);
                var bodies = new List<celestialBody> { rock };
                projectile preview = Shot(Vector2.Zero), flight = Shot(Vector2.Zero);
                var start = new Vector2(-1000, 0);
                // Predicts a path from (-1000, 0) moving in +x at 500 toward a planet at the
                // origin.
                preview.countTrajectory(bodies, start, 0, 500, new Vector2(1, 0));
                List<waypoint> path = Field<List<waypoint>>(preview, "targetingTrajectory");
                Assert.InRange(path.Count, 2, 999);
                // The prediction ends at its first point inside the planet; every earlier point
                // lies outside it.
                Assert.True(Vector2.Distance(path[path.Count - 1].position, rock.position) < rock.radius);
                Assert.All(path.Take(path.Count - 1), w => Assert.True(Vector2.Distance(w.position, rock.position) >= rock.radius));

                flight.reset(start, new Vector2(1, 0), 500, 0);
                flight.Shoot();
                for (int i = 0; i < 5; i++)
                {
                    flight.update(bodies, Seconds(1 / 60.0));
                    // A real flight from the same start matches the first five predicted points
                    // exactly at sixtieth-of-a-second steps.
                    Assert.Equal(path[i].position, flight.position);
                }

                preview.countTrajectory(new List<celestialBody>(), start, 0, 500, new Vector2(1, 0));
                // With nothing to hit, the prediction runs to 1000 points and refills the same
                // list.
                Assert.Equal(1000, path.Count);
            });
        }

        [Fact]
        public void TrailsFadeWithAgeDimAfterAHitAndASpentShotIsRemoved()
        {
            fx.Run(() =>
            {
                var nothing = new List<celestialBody>();
                projectile shot = Shot(Vector2.Zero);
                shot.Shoot();
                shot.update(nothing, Seconds(0));
                shot.update(nothing, Seconds(2.5));
                // The waypoint from the first update is 2.5 seconds old and shows alpha 127; the
                // new one shows 255.
                Assert.Equal(new byte[] { 127, 255 }, shot.trajectory.Select(w => w.color.A));
                shot.update(new List<celestialBody> { new celestialBody(0, 0, 1, 0, planetType.planet, Planet) }, Seconds(0));
                // A hit adds a third waypoint and lowers the alphas by 2 steps: 127 to 125 and 255
                // to 253.
                Assert.Equal(new byte[] { 125, 253, 253 }, shot.trajectory.Select(w => w.color.A));
                shot.update(nothing, Seconds(3));
                // Three more seconds make the ages 5.5, 3 and 3, and one waypoint is dropped.
                Assert.Equal(2, shot.trajectory.Count);
                Assert.False(shot.remove);
                shot.update(nothing, Seconds(5));
                Assert.Empty(shot.trajectory);
                // Five more seconds empty the trail, but the shot is only marked for removal on
                // the update after that.
                Assert.False(shot.remove);
                shot.update(nothing, Seconds(0));
                Assert.True(shot.remove);
            });
        }

        [Fact]
        public void TheRoundEndsOnlyWithNoShotLeftAndShowsBlueOrangeOrADraw()
        {
            fx.NewRound();
            // Blue's population is empty, but a shot is still in flight, so the round must not end
            // yet.
            fx.Run(() => { settings.tempPopulationPlayer1 = 0; GameplayState.addProjectile(Shot(new Vector2(0, -5000))); });
            fx.Frames(2);
            fx.Run(() => { Assert.False(Field<bool>(fx.Duel, "gameOver")); DuelShots.Clear(); });
            // Each tuple pairs blue and orange populations with the centre colour shown: orange
            // wins, blue wins, then a draw.
            foreach (var (blue, orange, shown) in new[] { (0, 5, P2Win), (5, 0, P1Win), (0, 0, Draw) })
            {
                fx.Run(() => { settings.tempPopulationPlayer1 = blue; settings.tempPopulationPlayer2 = orange; });
                fx.Frames(2);
                fx.Run(() => Assert.Equal(shown, fx.Pixels(fx.Duel.Draw, new Point(settings.screenWidth / 2, settings.screenHeight / 2))[0]));
            }
            // Enter starts a new round and restores the populations for later tests.
            fx.Hold("Return");
        }

        [Fact]
        public void EffectVolumeIsClampedAndNoEffectPlaysAtZero()
        {
            SoundManager sound = InterplanetaryStateHandler.m_SoundManager;
            fx.Run(() =>
            {
                SoundEffectInstance hit = Sounds()[(int)AudioEnum.ProjectileHit];
                try
                {
                    // A sound volume of 3 is clamped to 1. Stopping the instance first makes its
                    // state reflect only this call.
                    settings.soundVolume = 3;
                    sound.SoundUpdate();
                    hit.Stop();
                    sound.playSound(AudioEnum.ProjectileHit);
                    Assert.Equal((SoundState.Playing, 1f), (hit.State, hit.Volume));
                    settings.soundVolume = 0;
                    sound.SoundUpdate();
                    hit.Stop();
                    // At zero volume the effect does not start.
                    sound.playSound(AudioEnum.ProjectileHit);
                    Assert.Equal(SoundState.Stopped, hit.State);
                }
                finally
                {
                    settings.soundVolume = 1;
                }
            });
        }

        [Fact]
        public void MusicFadesOnATrackChangeStartsOnceAfterItAndOnlyMediaPlayerRepeatsIt()
        {
            SoundManager sound = InterplanetaryStateHandler.m_SoundManager;
            try
            {
                // Switching to no music fades the track. After two frames it still plays below
                // full volume; about 25 frames later it has stopped.
                fx.Run(() => sound.playMusic(MusicEnum.NoMusic, false));
                fx.Frames(2);
                fx.Run(() => Assert.True(MediaPlayer.State == MediaState.Playing && MediaPlayer.Volume < 1));
                fx.Frames(25);
                // Starting the game music with repeat set brings it to playing, repeating, at full
                // volume.
                fx.Run(() => { Assert.Equal(MediaState.Stopped, MediaPlayer.State); sound.playMusic(MusicEnum.GameMusic, true); });
                fx.Frames(25);
                fx.Run(() =>
                {
                    Assert.Equal((MediaState.Playing, true, 1f), (MediaPlayer.State, MediaPlayer.IsRepeating, MediaPlayer.Volume));
                    sound.stopMusic();
                });
                fx.Frames(3);
                fx.Run(() => Assert.Equal(MediaState.Stopped, MediaPlayer.State));
            }
            finally
            {
                // Puts the game music back on for later tests.
                fx.Run(() => MediaPlayer.Play(fx.Game.Content.Load<Song>("Sound/GameMusic")));
            }
        }

        [Fact]
        public void MusicVolumeIsClampedAndNoMusicPlaysAtZero()
        {
            SoundManager sound = InterplanetaryStateHandler.m_SoundManager;
            fx.Run(() =>
            {
                // The music volume is clamped between 0 and 1.
                sound.GetSetMusicVolume = 5;
                Assert.Equal(1f, sound.GetSetMusicVolume);
                sound.GetSetMusicVolume = -1;
                Assert.Equal(0f, sound.GetSetMusicVolume);
                sound.GetSetMusicVolume = 1;
                // A music volume of 0 must stop the player within a couple of frames; the finally
                // block restores it and restarts the music.
                settings.musicVolume = 0;
            });
            try
            {
                fx.Frames(2);
                fx.Run(() => Assert.Equal(MediaState.Stopped, MediaPlayer.State));
            }
            finally
            {
                fx.Run(() => { settings.musicVolume = 1; MediaPlayer.Play(fx.Game.Content.Load<Song>("Sound/GameMusic")); });
            }
        }

        /// <summary>
        /// A state that records each lifecycle call as its name plus the call, so the handler's
        /// call order can be checked.
        /// </summary>
        class Recorder : NORDERIOGameState
        {
            readonly string name;
            readonly List<string> log;
            public Recorder(NORDERIOGameStateHandler handler, int id, string name, List<string> log) : base(handler, id) { this.name = name; this.log = log; }
            public override void Initialize() => log.Add(name + " Initialize");
            public override void LoadContent() => log.Add(name + " LoadContent");
            public override void Update(GameTime gameTime) => log.Add(name + " Update");
            public override void Draw(SpriteBatch spriteBatch) => log.Add(name + " Draw");
        }

        /// <summary>
        /// A handler built with null arguments, so no game is needed. Add reaches the protected
        /// state list directly.
        /// </summary>
        class Handler : NORDERIOGameStateHandler
        {
            public Handler() : base(null, null) { }
            public void Add(params NORDERIOGameState[] states) => gameStates.AddRange(states);
        }

        [Fact]
        public void ChangeStateActivatesEveryStateOfThatIdAndLoadsEachOnceInOrder()
        {
            var log = new List<string>();
            var handler = new Handler();
            NORDERIOGameState a = new Recorder(handler, 5, "a", log), b = new Recorder(handler, 7, "b", log), c = new Recorder(handler, 5, "c", log);
            handler.Add(a, b, c);

            // Id 5 matches a and c, which are initialized and loaded in list order and both
            // activated, while b is not.
            handler.changeState(5);
            Assert.Equal(new[] { "a Initialize", "a LoadContent", "c Initialize", "c LoadContent" }, log);
            Assert.Equal((true, false, true), (a.isActive, b.isActive, c.isActive));
            log.Clear();
            handler.Update(new GameTime());
            handler.Draw(null);
            // Update and Draw go only to active states, all updates before all draws.
            Assert.Equal(new[] { "a Update", "c Update", "a Draw", "c Draw" }, log);

            log.Clear();
            handler.changeState(7);
            handler.changeState(5);
            // Going to 7 loads b for the first time. Going back to 5 loads nothing again, so each
            // state loads once.
            Assert.Equal(new[] { "b Initialize", "b LoadContent" }, log);
            // An id no state has leaves every state inactive.
            handler.changeState(9);
            Assert.Equal((false, false, false), (a.isActive, b.isActive, c.isActive));

            log.Clear();
            handler.initializeAllStates();
            handler.loadAllContent();
            a.Reset();
            // The all-state calls go through every state in list order, whatever was loaded
            // before. Reset runs Initialize again.
            Assert.Equal(new[] { "a Initialize", "b Initialize", "c Initialize", "a LoadContent", "b LoadContent", "c LoadContent", "a Initialize" }, log);
        }
    }
}
