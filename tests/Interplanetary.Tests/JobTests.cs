/*
 * Drives the running game end to end through the shared fixture. Each test first puts the duel or
 * the sandbox into a known state. It then either sends real X input with xdotool or calls game
 * members directly on the game thread. Finally it reads private fields by reflection and samples
 * rendered pixels to check the result. All tests share one Game1 and the static settings, so a
 * test that changes ammo, population, volumes, music or cached assets sets them back, often in a
 * finally block, and the next test in the collection starts from the normal duel. The helpers at
 * the end read texture data, compare colours with a tolerance and write small PNGs into the
 * content folder for the streaming tests.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using CybeVo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Xunit;
using static Interplanetary.Tests.GameFixture;

namespace Interplanetary.Tests
{
    /// <summary>One test a job of JOBS.md, through the game as Program starts it.</summary>
    [Collection("Game")]
    public class JobTests
    {
        /// <summary>
        /// Colours the tests expect to sample. Logo is checked at the bottom-left corner of the
        /// handler's drawing. The other three are the centre-screen colour at the end of a round: a
        /// blue win, an orange win or a draw.
        /// </summary>
        internal static readonly Color Logo = new Color(80, 80, 160), P1Win = new Color(0, 197, 254), P2Win = new Color(254, 191, 0), Draw = new Color(160, 160, 160);
        readonly GameFixture fx;
        public JobTests(GameFixture fx) { this.fx = fx; }

        /// <summary>
        /// Picks the one celestial body of the given player type and returns the first entry of its
        /// private buildings list. Single throws if the solar system holds no body of that type or
        /// more than one.
        /// </summary>
        internal static building Cannon(planetType player) =>
            Field<List<building>>(GameplayState.solarSystem.cB.Single(c => c.type == player), "buildings")[0];

        internal static Texture2D Planet => AssetHandler.getTextureAsset("Graphics/planet");
        /// <summary>
        /// A throwaway shot built with the five-argument constructor, using the planet texture for
        /// both textures. The locked shots in the rule tests use the longer form, which also names
        /// a player and a cannon.
        /// </summary>
        internal static projectile Shot(Vector2 at) => new projectile(at, .1f, Color.White, Planet, Planet);

        /// <summary>
        /// The sound manager's private list of effect instances, which the tests index by an
        /// AudioEnum value cast to int.
        /// </summary>
        internal static List<SoundEffectInstance> Sounds() =>
            Field<List<SoundEffectInstance>>(InterplanetaryStateHandler.m_SoundManager, "soundInstanceList");

        static string Xdotool(string words)
        {
            // Wraps xdotool in timeout so a hung call ends after 60 seconds.
            using (var process = Process.Start(new ProcessStartInfo("timeout", "60 xdotool " + words) { RedirectStandardOutput = true }))
            {
                // Reads all of standard output before waiting for exit, so the child cannot block
                // on a full pipe. The trimmed text is, for example, the window id that search
                // prints.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output.Trim();
            }
        }

        [Fact]
        public void Job1_StartsFullScreenOnTheDuelWithMusicAndEscQuits()
        {
            fx.Run(() =>
            {
                // The game should take the desktop's current display mode as its screen size and
                // go full screen at exactly that back-buffer size.
                DisplayMode desktop = fx.Game.GraphicsDevice.Adapter.CurrentDisplayMode;
                Assert.Equal((desktop.Width, desktop.Height), (settings.screenWidth, settings.screenHeight));
                PresentationParameters screen = fx.Game.GraphicsDevice.PresentationParameters;
                Assert.True(screen.IsFullScreen);
                Assert.Equal((desktop.Width, desktop.Height), (screen.BackBufferWidth, screen.BackBufferHeight));
                // Camera scale grows with screen height. At 720 pixels high it is .165; at 1080 it
                // is .165 / 720 * 1080 = .2475.
                Assert.Equal(.165f / 720 * desktop.Height, settings.cameraScale);
                // State 1 is the duel and state 0 the sandbox, so a fresh start must show only the
                // duel.
                Assert.True(fx.States[1].isActive);
                Assert.False(fx.States[0].isActive);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                Assert.True(MediaPlayer.IsRepeating);

                int bottom = settings.screenHeight - 1;
                // Builds a 10 by 10 block of points in the top-right corner. For example, i = 23
                // gives x = width - 4 and y = 2.
                var corner = Enumerable.Range(0, 100).Select(i => new Point(settings.screenWidth - 1 - i % 10, i / 10)).ToList();
                // Adds three bottom-left points after the block. The first two, (0, bottom) and
                // (159, bottom - 159), are opposite corners of a 160-pixel square. The third, (0,
                // bottom - 160), is the row just above that square.
                Color[] pixels = fx.Pixels(fx.Handler.Draw, corner.Concat(new[] { new Point(0, bottom), new Point(159, bottom - 159), new Point(0, bottom - 160) }).ToArray());
                // The corner block must be nearly black, which leaves room for up to nine pixels
                // of another colour.
                Assert.True(pixels.Take(100).Count(c => c == Color.Black) > 90);
                Assert.Equal(new[] { Logo, Logo }, pixels.Skip(100).Take(2));
                // The pixel one row above the square must not be logo colour, which pins the
                // logo's height to 160 pixels.
                Assert.NotEqual(Logo, pixels[102]);
            });

            // Starts a second copy of the game as its own process from the test output folder, to
            // check the window a player gets and that Escape quits it.
            var start = new ProcessStartInfo("dotnet", "Interplanetary.dll") { WorkingDirectory = AppContext.BaseDirectory };
            using (Process game = Process.Start(start))
            {
                try
                {
                    // search --sync waits until that process has a visible window and prints its
                    // id.
                    string window = Xdotool("search --sync --onlyvisible --pid " + game.Id);
                    Assert.NotEqual("", window);
                    string size = "";
                    // Polls the window geometry up to 100 times, 100 ms apart. It keeps only the
                    // WIDTH and HEIGHT lines and stops early once they read 1280 by 720.
                    for (int i = 0; i < 100 && size != "WIDTH=1280 HEIGHT=720"; i++, System.Threading.Thread.Sleep(100))
                        size = string.Join(" ", Xdotool("getwindowgeometry --shell " + window).Split('\n').Where(l => l.StartsWith("WIDTH") || l.StartsWith("HEIGHT")));
                    // The size found is then compared with this process's screen size from
                    // settings.
                    Assert.Equal("WIDTH=" + settings.screenWidth + " HEIGHT=" + settings.screenHeight, size);
                    System.Threading.Thread.Sleep(1000);
                    // Activates the new window first so it receives the key. Escape is held for
                    // 0.3 seconds so it stays down across several frames.
                    Xdotool("windowactivate --sync " + window + " keydown Escape sleep 0.3 keyup Escape");
                    // The game must end by itself within 30 seconds with exit code 0.
                    Assert.True(game.WaitForExit(30000));
                    Assert.Equal(0, game.ExitCode);
                }
                finally
                {
                    // Kills the copy if it is still running, so it cannot outlive the test.
                    if (!game.HasExited)
                        game.Kill();
                    // Gives focus back to this test run's own game window, so later xdotool input
                    // reaches the fixture's game.
                    Xdotool("search --onlyvisible --pid " + Environment.ProcessId + " windowactivate --sync");
                }
            }
        }

        [Fact]
        public void Job2_BlueThenOrangeLockThreeShotsEachAndAllFireTogether()
        {
            fx.NewRound();
            // Moving the mouse alone makes the active blue cannon aim at the cursor.
            fx.Input("mousemove 900 200");
            fx.Run(() =>
            {
                // A new round starts with blue holding 3 shots, orange none, and the orbits
                // frozen.
                Assert.Equal((3, 0), (settings.tempAmmoPlayer1, settings.tempAmmoPlayer2));
                Assert.False(GameplayState.solarSystem.updateSolarSystem);
                building blue = Cannon(planetType.player1);
                Assert.True(blue.isActive);
                Assert.False(Cannon(planetType.player2).isActive);
                Vector2 toCursor = GameplayState.cursorPosition - blue.position;
                // Expected power is the cursor's world distance times cameraScale times 4, capped
                // at 900. A distance of 500 at scale .2475 gives 495. The match is to two decimal
                // places.
                Assert.Equal(Math.Min(900, toCursor.Length() * settings.cameraScale * 4), blue.power, 2);
                // The barrel must point to within 0.01 of the unit vector toward the cursor.
                Assert.True(Vector2.Distance(Vector2.Normalize(toCursor), blue.directionBarrel) < 0.01f);
                // The cannon's ammo must already hold a predicted path while aiming.
                Assert.NotEmpty(Field<List<waypoint>>(Field<projectile>(blue, "ammo"), "targetingTrajectory"));
            });

            // The first click locks one shot: blue's ammo drops to 2, the duel's shot list gains
            // one entry, and the lock sound plays.
            fx.Click(900, 200);
            fx.Run(() =>
            {
                Assert.Equal(2, settings.tempAmmoPlayer1);
                Assert.Single(DuelShots);
                Assert.Equal(SoundState.Playing, Sounds()[(int)AudioEnum.LockTarget].State);
            });
            // Two more clicks spend blue's last shots. Orange then gets 3 shots and its cannon
            // becomes active, while all locked shots stay not alive and wait.
            fx.Click(900, 200);
            fx.Click(900, 200);
            fx.Run(() =>
            {
                Assert.Equal((0, 3), (settings.tempAmmoPlayer1, settings.tempAmmoPlayer2));
                Assert.True(Cannon(planetType.player2).isActive);
                Assert.All(DuelShots, p => Assert.False(p.isAlive));
            });
            // Once orange has also used its three, all six shots stop targeting together, the
            // orbits start moving and the firing sound plays.
            for (int i = 0; i < 3; i++)
                fx.Click(900, 200);
            fx.Run(() =>
            {
                Assert.Equal((0, 0), (settings.tempAmmoPlayer1, settings.tempAmmoPlayer2));
                Assert.Equal(6, DuelShots.Count);
                Assert.All(DuelShots, p => Assert.True(Field<bool>(p, "stopTargeting")));
                Assert.True(GameplayState.solarSystem.updateSolarSystem);
                Assert.Equal(SoundState.Playing, Sounds()[(int)AudioEnum.RailGunFireing].State);
            });
        }

        [Fact]
        public void Job3_RoundEndsWhenAPopulationIsGoneAndEnterStartsANewOne()
        {
            fx.NewRound();
            // Emptying orange's population should end the round. The current sun is kept to check
            // later that Enter builds new bodies.
            celestialBody sun = fx.Run(() => { settings.tempPopulationPlayer2 = 0; return GameplayState.solarSystem.cB[0]; });
            fx.Frames(3);
            fx.Run(() =>
            {
                Assert.True(Field<bool>(fx.Duel, "gameOver"));
                // Changing blue's ammo once the round is over must not reach the HUD, which still
                // reads 3 after more frames.
                settings.tempAmmoPlayer1 = 1;
            });
            fx.Frames(3);
            fx.Run(() =>
            {
                Assert.Equal("3", Field<string>(Field<DebugText>(fx.Duel, "player1shotsLeft"), "value"));
                // With orange at zero population, the centre of the duel's drawing shows the
                // blue-win colour.
                Assert.Equal(P1Win, fx.Pixels(fx.Duel.Draw, new Point(settings.screenWidth / 2, settings.screenHeight / 2))[0]);
                // A leftover shot that the next round must clear.
                GameplayState.addProjectile(Shot(Vector2.Zero));
            });

            // Enter must reset everything: no game over, no shots, populations of 10 each, ammo 3
            // and 0, seven bodies, and a new sun object.
            fx.Hold("Return");
            fx.Run(() =>
            {
                Assert.False(Field<bool>(fx.Duel, "gameOver"));
                Assert.Empty(DuelShots);
                Assert.Equal((10, 10), (settings.tempPopulationPlayer1, settings.tempPopulationPlayer2));
                Assert.Equal((3, 0), (settings.tempAmmoPlayer1, settings.tempAmmoPlayer2));
                Assert.Equal(7, GameplayState.solarSystem.cB.Count);
                Assert.NotSame(sun, GameplayState.solarSystem.cB[0]);
            });
        }

        [Fact]
        public void Job4_HudShowsEachPlayersRowsInItsTopCorner()
        {
            fx.NewRound();
            // Orange's population is set to 9 so its row differs from blue's.
            fx.Run(() => settings.tempPopulationPlayer2 = 9);
            fx.Frames(2);
            fx.Run(() =>
            {
                SpriteFont font = AssetHandler.getFontAsset("Graphics/myFont");
                // Each tuple holds the HUD field, its shown value, its y position, and whether it
                // sits on the right side.
                var rows = new[] { ("player1population", "10 billion", 25, false), ("player1shotsLeft", "3", 50, false),
                                   ("player2population", "9 billion", 25, true), ("player2shotsLeft", "0", 50, true) };
                foreach (var (name, value, y, right) in rows)
                {
                    DebugText row = Field<DebugText>(fx.Duel, name);
                    Assert.Equal(value, Field<string>(row, "value"));
                    // Left rows start at x = 20. Right rows end 100 pixels from the right edge.
                    // For example, on a 1920-wide screen a label measuring 300 gives x = 1920 -
                    // 400 = 1520.
                    float x = right ? settings.screenWidth - (font.MeasureString(Field<string>(row, "text")).X + 100) : 20;
                    Assert.Equal(new Vector2(x, y), Field<Vector2>(row, "position"));
                }
                // Restores orange's population for later tests.
                settings.tempPopulationPlayer2 = 10;
            });
        }

        [Fact]
        public void Job5_SandboxTogglesOrbitsRebuildsAndDropsShotsAtTheMouse()
        {
            // w switches to the sandbox. The finally block presses q to return, and the last line
            // checks that the duel is active again.
            fx.Hold("w");
            try
            {
                var sandbox = (SolarSystemState)fx.States[0];
                SolarSystem system = fx.Run(() => Field<SolarSystem>(sandbox, "solarSystem"));
                fx.Run(() =>
                {
                    Assert.True(sandbox.isActive);
                    Assert.False(fx.States[1].isActive);
                    // The sandbox holds nine bodies with the sun first, and its orbits are
                    // running.
                    Assert.Equal(9, system.cB.Count);
                    Assert.Equal(planetType.sun, system.cB[0].type);
                    Assert.True(system.updateSolarSystem);
                });
                fx.Hold("Return");
                // Return freezes the orbits. The first planet must then stay put over three
                // frames, and a second Return resumes them.
                Vector2 stopped = fx.Run(() => { Assert.False(system.updateSolarSystem); return system.cB[1].position; });
                fx.Frames(3);
                fx.Run(() => Assert.Equal(stopped, system.cB[1].position));
                fx.Hold("Return");
                celestialBody planet = fx.Run(() => { Assert.True(system.updateSolarSystem); return system.cB[1]; });
                // g rebuilds the system: still nine bodies, but new objects.
                fx.Hold("g");
                fx.Run(() => { Assert.Equal(9, system.cB.Count); Assert.NotSame(planet, system.cB[1]); });

                var shots = Field<List<projectile>>(sandbox, "Projectiles");
                // Empties the sandbox's shots so the click below adds the only one.
                fx.Run(() => shots.Clear());
                fx.Click(900, 500);
                fx.Run(() =>
                {
                    projectile shot = Assert.Single(shots);
                    // Maps the shot's first trail point from world to screen with the sandbox
                    // camera matrix. It must land within 3 pixels of the click.
                    Vector2 dropped = Vector2.Transform(shot.trajectory[0].position, Field<Matrix>(sandbox, "camera"));
                    Assert.True(Vector2.Distance(new Vector2(900, 500), dropped) < 3, "dropped at " + dropped);
                    // Masks off the alpha byte of the packed value and compares only red, green
                    // and blue.
                    Assert.Equal(Color.Red.PackedValue & 0xFFFFFF, shot.trajectory[0].color.PackedValue & 0xFFFFFF);
                    // Ends the shot and clears its trail; two frames later the sandbox must have
                    // dropped it from the list.
                    shot.isAlive = false;
                    shot.trajectory.Clear();
                });
                fx.Frames(2);
                fx.Run(() => Assert.Empty(shots));
            }
            finally
            {
                fx.Hold("q");
            }
            fx.Run(() => Assert.True(fx.States[1].isActive));
        }

        [Fact]
        public void Job6_EffectsPlayAtTheSoundVolumeAndTheMusicIsControlled()
        {
            SoundManager sound = InterplanetaryStateHandler.m_SoundManager;
            fx.Run(() =>
            {
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                // The song now playing must be the same object the content manager returns for the
                // game music.
                Assert.Same(fx.Game.Content.Load<Song>("Sound/GameMusic"), MediaPlayer.Queue.ActiveSong);
                settings.soundVolume = 0.5f;
                // SoundUpdate applies the new effect volume before each effect is played, so every
                // instance should play at 0.5.
                sound.SoundUpdate();
                foreach (AudioEnum effect in Enum.GetValues(typeof(AudioEnum)))
                {
                    sound.playSound(effect);
                    Assert.Equal(SoundState.Playing, Sounds()[(int)effect].State);
                    Assert.Equal(0.5f, Sounds()[(int)effect].Volume);
                }
                // Restores the effect volume for later tests.
                settings.soundVolume = 1;

                sound.ToggleMusicPause();
                Assert.Equal(MediaState.Paused, MediaPlayer.State);
                sound.ToggleMusicPause();
                Assert.Equal("Playing", sound.GetMusicDebugInfo(MusicPlayerDebugInfo.PlayStatus));
                sound.ToggleLooping();
                Assert.Equal("False", sound.GetMusicDebugInfo(MusicPlayerDebugInfo.LoopStatus));
                sound.ToggleLooping();
                Assert.True(MediaPlayer.IsRepeating);
                sound.GetSetMusicVolume = 0.25f;
                // The debug info reports the new music volume at once.
                Assert.Equal(0.25f.ToString(), sound.GetMusicDebugInfo(MusicPlayerDebugInfo.Volume));
            });
            fx.Frames(2);
            fx.Run(() =>
            {
                // MediaPlayer itself only takes the 0.25 volume after a couple of frames, during
                // the game's update.
                Assert.Equal(0.25f, MediaPlayer.Volume);
                sound.GetSetMusicVolume = 1;
                sound.stopMusic();
                Assert.Equal(MediaState.Stopped, MediaPlayer.State);
                // Restarts the game music so later tests find it playing.
                MediaPlayer.Play(fx.Game.Content.Load<Song>("Sound/GameMusic"));
            });
        }

        [Fact]
        public void Job7_AssetsAreCachedByExactNameRemovedAndStreamedOnRequest()
        {
            // A content manager rooted at a folder named Nowhere. After Initialize swaps it in,
            // any load that misses the cache fails.
            var nowhere = new ContentManager(fx.Game.Services, "Nowhere");
            fx.Run(() =>
            {
                try
                {
                    // Loads the logo into the cache before the swap.
                    Texture2D logo = AssetHandler.getTextureAsset("Graphics/logo");
                    Assert.Throws<ContentLoadException>(() => AssetHandler.loadMusicAsset("Sound/Missing"));
                    AssetHandler.loadMusicAsset("Sound/GameMusic");
                    AssetHandler.loadFontAsset("Graphics/myFont");
                    AssetHandler.Initialize(nowhere);
                    // Assets cached before the swap are still returned after it.
                    Assert.Same(logo, AssetHandler.getTextureAsset("Graphics/logo"));
                    Assert.NotNull(AssetHandler.getSongAsset("Sound/GameMusic"));
                    Assert.NotNull(AssetHandler.getFontAsset("Graphics/myFont"));
                    // A name differing only in case misses the cache and fails to load, so names
                    // are matched exactly.
                    Assert.Throws<ContentLoadException>(() => AssetHandler.getTextureAsset("Graphics/Logo"));
                    // Once removed, the logo and the song must be loaded again, and through
                    // Nowhere that fails.
                    AssetHandler.removeTextureAsset("Graphics/logo");
                    AssetHandler.removeSongAsset("Sound/GameMusic");
                    Assert.Throws<ContentLoadException>(() => AssetHandler.getTextureAsset("Graphics/logo"));
                    Assert.Throws<ContentLoadException>(() => AssetHandler.getSongAsset("Sound/GameMusic"));

                    // Writes a one-pixel white PNG under Content/streamed. With the streamer on,
                    // getTextureAsset should return a RenderTarget2D for it.
                    WritePng(fx.Game.GraphicsDevice, "streamed/dot", new[] { Color.White });
                    TextureStreamer.init(fx.Game.GraphicsDevice);
                    AssetHandler.setTextureStreamerState(true);
                    Assert.IsType<RenderTarget2D>(AssetHandler.getTextureAsset("streamed/dot"));
                }
                finally
                {
                    // Turns streaming off, restores the game's content manager, and puts the
                    // removed logo back in the cache.
                    AssetHandler.setTextureStreamerState(false);
                    AssetHandler.Initialize(fx.Game.Content);
                    AssetHandler.loadTextureAsset("Graphics/logo");
                }
            });
        }

        [Fact]
        public void Job8_TextureCreatorFillsEachShapeToItsEdges()
        {
            fx.Run(() =>
            {
                Texture2D t = null;
                Color c = Color.Red, b = Color.Blue, none = Color.Transparent;
                // A plain 3 by 2 box is the given colour throughout.
                TextureCreator.CreateTextureBox(ref t, 3, 2, c);
                Assert.All(Data(t), p => Assert.Equal(c, p));
                var given = new[] { c, b, b, c };
                // A box from a colour array keeps the pixels in the given row-major order.
                TextureCreator.CreateTextureBox(ref t, 2, 2, given);
                Assert.Equal(given, Data(t));
                // A 6 by 5 box with a 1-pixel border has its corners and edge midpoints in the
                // border colour and its inside in the fill colour.
                TextureCreator.CreateTextureBox(ref t, 6, 5, 1, c, b);
                AssertPixels(t, b, (0, 0), (5, 4), (0, 2), (5, 2), (2, 0), (2, 4));
                AssertPixels(t, c, (1, 1), (4, 3));
                // A radius-4 circle needs an 8 by 8 texture. Pixels 3 from the centre (4, 4) are
                // filled; pixels 4 away on row or column 0 are left transparent.
                TextureCreator.CreateTextureCircle(ref t, 4, c);
                Assert.Equal((8, 8), (t.Width, t.Height));
                AssertPixels(t, c, (4, 4), (1, 4), (7, 4), (4, 1));
                AssertPixels(t, none, (0, 0), (0, 4), (4, 0));
                // A radius-5 circle with a 2-pixel border: (5, 5) and (5, 3), at distances 0 and
                // 2, are fill. (5, 2), (5, 1) and (9, 5), at distances 3 to 4, are border.
                // Distance 5 and the corner are transparent.
                TextureCreator.CreateTextureCircle(ref t, 5, 2, c, b);
                AssertPixels(t, c, (5, 5), (5, 3));
                AssertPixels(t, b, (5, 2), (5, 1), (9, 5));
                AssertPixels(t, none, (5, 0), (0, 0));
                // A 9-pixel crosshair 2 pixels thick: its arms cover columns 3 to 4 and rows 4 to
                // 5. So (4, 0) and (8, 5) are on the arms, while (2, 8) and (8, 6) fall just
                // outside them.
                TextureCreator.CreateTextureCrosshair(ref t, 9, 2, c);
                AssertPixels(t, c, (4, 0), (0, 4), (3, 8), (8, 5));
                AssertPixels(t, none, (0, 0), (2, 8), (8, 6), (6, 2));
            });
        }

        [Fact]
        public void Job9_TextureStreamerLoadsRawPngsWithOrWithoutPremultipliedAlpha()
        {
            fx.Run(() =>
            {
                // Two pixels: one half transparent with alpha 128, one opaque.
                WritePng(fx.Game.GraphicsDevice, "streamed/half", new[] { new Color(200, 100, 50, 128), new Color(10, 20, 30) });
                TextureStreamer.init(fx.Game.GraphicsDevice);
                try
                {
                    // Lists the live textures and sprite batches held in the graphics device's
                    // private weak-reference list. Comparing the list before and after a load
                    // shows that only the loaded texture is left behind.
                    Func<object[]> kept = () => Field<List<WeakReference>>(fx.Game.GraphicsDevice, "_resources").Select(r => r.Target).Where(r => r is Texture2D || r is SpriteBatch).ToArray();
                    object[] before = kept();
                    Texture2D loaded = TextureStreamer.loadPNG("streamed/half");
                    Assert.Equal(new object[] { loaded }, kept().Except(before));
                    Color[] straight = Data(loaded);
                    TextureStreamer.PreAlphaMultiply = true;
                    Color[] premultiplied = Data(TextureStreamer.loadPNG("streamed/half"));
                    // Straight alpha keeps the file's colours.
                    AssertClose(new Color(200, 100, 50, 128), straight[0]);
                    // Premultiplying scales each channel by 128/255: 200 becomes 100.4, so 100;
                    // 100 becomes 50; 50 becomes 25. The 1-step tolerance covers rounding.
                    AssertClose(new Color(100, 50, 25, 128), premultiplied[0]);
                    // The opaque pixel is the same either way.
                    Assert.Equal(new Color(10, 20, 30), straight[1]);
                    Assert.Equal(new Color(10, 20, 30), premultiplied[1]);
                }
                finally
                {
                    // Resets premultiplying for later tests.
                    TextureStreamer.PreAlphaMultiply = false;
                }
            });
        }

        [Fact]
        public void Job10_ChangeStateDecidesWhichStatesTheGameUpdates()
        {
            fx.NewRound();
            // Reads orange's shot count as the duel's HUD shows it.
            Func<string> orangeAmmoShown = () => Field<string>(Field<DebugText>(fx.Duel, "player2shotsLeft"), "value");
            // Switches to the sandbox and then changes orange's ammo. Since the duel is not
            // updated, its HUD must keep showing 0.
            fx.Run(() => { fx.Handler.changeState(0); settings.tempAmmoPlayer2 = 2; });
            fx.Frames(3);
            try
            {
                fx.Run(() =>
                {
                    Assert.True(fx.States[0].isActive);
                    Assert.False(fx.States[1].isActive);
                    Assert.Equal("0", orangeAmmoShown());
                });
            }
            finally
            {
                // Switching back in the finally block leaves the game on the duel even if the
                // check fails.
                fx.Run(() => fx.Handler.changeState(1));
            }
            fx.Frames(2);
            // Once the duel updates again, its HUD picks up the 2. Orange's ammo is then put back
            // to 0.
            fx.Run(() => { Assert.Equal("2", orangeAmmoShown()); settings.tempAmmoPlayer2 = 0; });
        }

        static Color[] Data(Texture2D texture)
        {
            // Pixels come back row by row, width times height of them.
            var data = new Color[texture.Width * texture.Height];
            texture.GetData(data);
            return data;
        }

        static void AssertPixels(Texture2D texture, Color expected, params (int x, int y)[] points)
        {
            Color[] data = Data(texture);
            foreach (var (x, y) in points)
                Assert.True(expected == data[y * texture.Width + x], $"({x},{y}) is {data[y * texture.Width + x]}, not {expected}");
        }

        static void AssertClose(Color expected, Color actual) =>
            Assert.True(Math.Abs(expected.R - actual.R) <= 1 && Math.Abs(expected.G - actual.G) <= 1 && Math.Abs(expected.B - actual.B) <= 1 && expected.A == actual.A, $"{actual} is not {expected}");

        static void WritePng(GraphicsDevice device, string name, Color[] pixels)
        {
            // Files go under Content in the test output folder. File.Create overwrites an earlier
            // file of the same name, and the image is one pixel high.
            string path = Path.Combine(AppContext.BaseDirectory, "Content", name + ".png");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var texture = new Texture2D(device, pixels.Length, 1))
            using (Stream file = File.Create(path))
            {
                texture.SetData(pixels);
                texture.SaveAsPng(file, pixels.Length, 1);
            }
        }
    }
}
