using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Xunit;
using DorriRio.Scene;

namespace CombatPool.Tests
{
	/// <summary>
	/// One hidden MonoGame game whose GraphicsDevice and content (the built Content/ folder) the
	/// engine's Shared is set up with. OpenGL answers only on the thread that made its context, so
	/// the game lives on a thread of its own and Run hands work to it. Needs an X display (Xvfb).
	/// </summary>
	public class GraphicsFixture : IDisposable
	{
		readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();
		readonly Thread Owner;
		Exception Failure;
		public Game Game;

		public GraphicsFixture()
		{
			Owner = new Thread(() =>
			{
				try
				{
					Game = new Game();
					new GraphicsDeviceManager(Game);
					Game.Content.RootDirectory = "Content";
					Game.RunOneFrame();
					Shared.Content = Game.Content;
					Shared.AtlasFilename = "Shared/ParticleAtlas";
					Shared.ShadowFilename = "Shared/Shadow";
					Shared.Device = Game.GraphicsDevice;
				}
				catch (Exception e)
				{
					Failure = e;
				}
				foreach (Action action in Work.GetConsumingEnumerable())
					action();
			});
			Owner.IsBackground = true;
			Owner.Start();
		}

		/// <summary>
		/// Runs the action on the game's thread and rethrows what it throws.
		/// </summary>
		public void Run(Action action)
		{
			Exception thrown = null;
			using (ManualResetEventSlim done = new ManualResetEventSlim())
			{
				Work.Add(() =>
				{
					try
					{
						if (Failure != null)
							throw new InvalidOperationException("No GraphicsDevice (is DISPLAY set to a running Xvfb?)", Failure);
						action();
					}
					catch (Exception e)
					{
						thrown = e;
					}
					done.Set();
				});
				done.Wait();
			}
			if (thrown != null)
				ExceptionDispatchInfo.Capture(thrown).Throw();
		}

		public void Dispose()
		{
			Work.CompleteAdding();
			Owner.Join();
		}
	}

	[CollectionDefinition("Graphics")]
	public class GraphicsCollection : ICollectionFixture<GraphicsFixture>
	{
	}
}
