using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using CybeVo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Interplanetary.Tests
{
    /// <summary>
    /// One Game1 for the whole run, created and run as Program does, on a thread of its own.
    /// Tests hand work to it; a component runs that work inside the game's Update.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        readonly Thread thread;
        internal Game1 Game;
        int frames;

        public GameFixture()
        {
            var started = new ManualResetEventSlim();
            thread = new Thread(() =>
            {
                using (Game = new Game1())
                {
                    Game.Components.Add(new Pump(this, started));
                    Game.Run();
                }
            });
            thread.Start();
            if (!started.Wait(TimeSpan.FromSeconds(60)))
                throw new TimeoutException("the game did not start");
            Frames(30); // the music's fade takes 20 frames
        }

        class Pump : GameComponent
        {
            readonly GameFixture fixture;
            readonly ManualResetEventSlim started;
            public Pump(GameFixture fixture, ManualResetEventSlim started) : base(fixture.Game) { this.fixture = fixture; this.started = started; }
            public override void Update(GameTime gameTime)
            {
                fixture.frames++;
                started.Set();
                while (fixture.work.TryTake(out Action action))
                    action();
            }
        }

        /// <summary>Runs the action on the game's thread, inside a frame, and waits for it.</summary>
        public void Run(Action action)
        {
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                work.Add(() => { try { action(); } catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); } done.Set(); });
                if (!done.Wait(TimeSpan.FromSeconds(60)))
                    throw new TimeoutException("the game stopped answering");
            }
            error?.Throw();
        }

        public T Run<T>(Func<T> function)
        {
            T result = default(T);
            Run(() => { result = function(); });
            return result;
        }

        /// <summary>Waits until the game has run this many more frames.</summary>
        public void Frames(int count)
        {
            int target = Run(() => frames) + count;
            var clock = Stopwatch.StartNew();
            while (Run(() => frames) < target)
            {
                if (clock.Elapsed > TimeSpan.FromSeconds(60))
                    throw new TimeoutException("the game stopped running frames");
                Thread.Sleep(5);
            }
        }

        /// <summary>Input through the X server, as a player gives it: xdotool's words.</summary>
        public void Input(string words)
        {
            using (var process = Process.Start("xdotool", words))
                process.WaitForExit();
            Frames(3);
        }

        /// <summary>Holds a key down for a few frames, then lets it go.</summary>
        public void Hold(string key)
        {
            Input("keydown " + key);
            Input("keyup " + key);
        }

        public void Click(int x, int y)
        {
            Input("mousemove " + x + " " + y);
            Input("mousedown 1");
            Input("mouseup 1");
        }

        internal InterplanetaryStateHandler Handler => Field<InterplanetaryStateHandler>(Game, "gameStateHandler");
        internal List<NORDERIOGameState> States => Field<List<NORDERIOGameState>>(Handler, "gameStates");
        internal GameplayState Duel => (GameplayState)States[1];
        internal static List<projectile> DuelShots => Field<List<projectile>>(typeof(GameplayState), "Projectiles");

        /// <summary>A new round of the duel, as Enter starts one, with no shot left over.</summary>
        public void NewRound()
        {
            Run(() => Handler.changeState(1));
            Hold("Return");
        }

        /// <summary>What the drawing puts at these screen pixels, drawn into a target of the screen's size.</summary>
        internal Color[] Pixels(Action<SpriteBatch> draw, params Point[] points)
        {
            GraphicsDevice device = Game.GraphicsDevice;
            using (var target = new RenderTarget2D(device, settings.screenWidth, settings.screenHeight))
            using (var spriteBatch = new SpriteBatch(device))
            {
                device.SetRenderTarget(target);
                device.Clear(Color.Black);
                draw(spriteBatch);
                device.SetRenderTarget(null);
                var data = new Color[target.Width * target.Height];
                target.GetData(data);
                return Array.ConvertAll(points, p => data[p.Y * target.Width + p.X]);
            }
        }

        public static T Field<T>(object owner, string name)
        {
            Type type = owner as Type ?? owner.GetType();
            return (T)type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner is Type ? null : owner);
        }

        public void Dispose()
        {
            Run(() => Game.Exit());
            thread.Join(TimeSpan.FromSeconds(30));
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }
}
