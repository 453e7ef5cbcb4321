using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;
using Xunit;

namespace CombatPool.Tests
{
	/// <summary>
	/// The game itself, started as Main starts it (its first frame loads the content, sets up the
	/// engine's Shared and shows the Home menu), with the null sound device of stubs/alsa. OpenGL
	/// answers only on the thread that made its context, so the game lives on a thread of its own
	/// and Run hands work to it. Needs an X display (Xvfb).
	/// </summary>
	public class GraphicsFixture : IDisposable
	{
		readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();
		readonly Thread Owner;
		Exception Failure;
		public CombatPool.Game Game;
		/// <summary>
		/// The window that the first frame put in Root: the Home menu of the start.
		/// </summary>
		public DorriRio.Presentation.Container.Container StartWindow;

		public GraphicsFixture()
		{
			Owner = new Thread(() =>
			{
				try
				{
					Game = new CombatPool.Game();
					Game.RunOneFrame();
					StartWindow = Game.Root.Child;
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

		/// <summary>
		/// Lets the game run its own frames for a while (on the game's thread, inside Run), so that
		/// transitions finish, cameras move and balls play.
		/// </summary>
		public void Frames(double seconds)
		{
			System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
			while (watch.Elapsed.TotalSeconds < seconds)
				Game.RunOneFrame();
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
