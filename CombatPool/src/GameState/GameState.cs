/*
 * Runs a match. The base class gives each local client a split-screen viewport that switches
 * between a waiting view and its ball's view. LocalGameState deals clients alternately into two
 * teams, spawns balls from each team's reserves, retries spawns that found no free spawn point,
 * and counts down an elimination clock. A destroyed ball reaches Died, which marks its team; the
 * next Update calls Team.Changed, which calls Spawn. Balls yields the black client's ball first,
 * then each playing client's ball.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using DorriRio.Scene;
using DorriRio.Scene.Entity;
using DorriRio.Presentation.Theme;
using DorriRio.Presentation.Container;
using DorriRio.Presentation.Container.Text;
using DorriRio.Presentation.Container.Divider;

using CombatPool.Import;
using CombatPool.GameState.Client;
using CombatPool.Menus;
using CombatPool.Ball;

namespace CombatPool.GameState
{
	public abstract class GameState
	{
		/// <summary>
		/// One scene Container shown either in TextStack with the waiting text or in Stack with the
		/// HUD, plus an audio viewpoint that follows that container. GridItem starts null and is
		/// assigned by the GameState constructor; both switch methods dereference it.
		/// </summary>
		public class ClientViewport
		{
			public readonly LocalClient Client;
			public readonly DorriRio.Scene.Container Container;
			public readonly SingleTextContainer Text;
			public readonly HUD HUD;
			public readonly StackContainer Stack;
			public readonly StackContainer TextStack;
			
			public DynamicGridContainer.GridItem GridItem;
			
			protected readonly DorriRio.Scene.Audio.Viewpoint Audio;
			
			public void WaitingToSpawnMessage()
			{
				// While the client has no ball, the view comes from the shared spectator camera,
				// and the grid slot's current child is replaced by TextStack.
				Container.Viewpoint = Client.Game.Spectator;
				Container.ParentContainer = TextStack;
				GridItem.ParentGrid.ChildChanged(GridItem.Child,TextStack);
			}
			
			public void Gameplay()
			{
				// Needs Client.Ball already set; Spawn calls this only after client.Spawned.
				Container.Viewpoint = Client.Ball;
				Container.ParentContainer = Stack;
				GridItem.ParentGrid.ChildChanged(GridItem.Child,Stack);
			}
			
			public void Update(TimeSpan time)
			{
				// Runs each frame so sound is heard from whichever camera the container currently
				// shows.
				Audio.From = Container.CameraViewpoint;
			}
			
			public ClientViewport(LocalClient client,GameState gameState)
			{
				this.Client = client;
				
				this.Container = new DorriRio.Scene.Container(gameState.Scene,null);
				
				this.Text = new SingleTextContainer("Waiting to spawn...",Color.White,TextContainer.HorizontalAlign.Center,TextContainer.VerticalAlign.Center);
				
				this.HUD = new HUD(gameState,client);
				
				// The same Container sits in both stacks; only one stack is in the grid at a time,
				// and the switch methods re-parent the container to match.
				this.TextStack = new StackContainer(Container,Text);
				this.Stack = new StackContainer(Container,HUD);
				
				this.GridItem = null;
				
				Audio = new DorriRio.Scene.Audio.Viewpoint(gameState.Scene);
			}
		}
		
		protected List<ClientViewport> ClientViewports = new List<ClientViewport>();
		
		public readonly Scene Scene;
		public readonly DynamicGridContainer Window;
		public readonly SpectatorCamera Spectator;
		
		public GameState(Scene scene,List<Client.Client> clients)
		{
			this.Scene = scene;
			
			this.Spectator = Scene.AddEntity(new SpectatorCamera(),null) as SpectatorCamera;
			
			DynamicGridContainer grid = new DynamicGridContainer();
			
			foreach (Client.Client client in clients)
			{
				if (!(client is LocalClient))
					continue;
				
				ClientViewport viewport = new ClientViewport(client as LocalClient,this);
				
				ClientViewports.Add(viewport);
				
				// The slot first holds only the text; the scene container enters the grid on the
				// first Gameplay or WaitingToSpawnMessage call.
				viewport.GridItem = new DynamicGridContainer.GridItem(grid,viewport.Text);
			}
			
			// With no local client the grid would be empty, so it gets a single spectator view.
			if (grid.Items.Count == 0)
				new DynamicGridContainer.GridItem(grid,new DorriRio.Scene.Container(this.Scene,this.Spectator));
			
			this.Window = grid;
		}
		
		public abstract void GetTeamStatistics(BallTeam team,out byte alive,out byte dead,out byte reserve,out bool contains,Client.Client find);
		
		public virtual void Update(System.TimeSpan time)
		{
			foreach (ClientViewport viewport in ClientViewports)
			{
				viewport.Update(time);
			}
		}
		
		protected ClientViewport FindClientViewport(CombatPool.GameState.Client.Client client)
		{
			foreach (ClientViewport viewport in ClientViewports)
			{
				if (viewport.Client == client)
					return viewport;
			}
			
			return null;
		}
	}
	
	public class LocalGameState : GameState
	{
		public readonly Ruleset Ruleset;
		
		/// <summary>
		/// Minutes and seconds left on the elimination clock, counted down by Update; Eliminated is
		/// set once it runs out.
		/// </summary>
		public byte EliminationSeconds
		{
			get;protected set;
		}
		
		public byte EliminationMinutes
		{
			get;protected set;
		}
		
		public bool Eliminated
		{
			get;protected set;
		}
		
		protected TimeSpan EliminationCounter;
		
		protected CombatPool.GameState.Client.Client Black = null;
		
		public LocalGameState(string filename,Ruleset ruleset,List<CombatPool.GameState.Client.Client> clients) : base(new DorriRio.Scene.Scene(filename),clients)
		{
			 this.Ruleset = ruleset;
			
			this.EliminationSeconds = this.Ruleset.EliminationSeconds;
			this.EliminationMinutes = this.Ruleset.EliminationMinutes;
			
			// A 0:00 ruleset starts the match already eliminated, so the clock never runs.
			if (this.EliminationMinutes == 0 && this.EliminationSeconds == 0)
				this.Eliminated = true;
			else
				this.Eliminated = false;
			this.EliminationCounter = TimeSpan.FromSeconds(1);
			
			Teams[0] = new Team(this);
			Teams[1] = new Team(this);
			
			// Clients are dealt alternately: with three, the first and third join Teams[0] (Red)
			// and the second joins Teams[1] (Blue).
			int team = 0;
			foreach (CombatPool.GameState.Client.Client client in clients)
			{
				Teams[team].AddClient(client);
				team = 1-team;
			}
			
			Teams[0].Changed();
			Teams[1].Changed();
			
			Balls = new BallList(this);
		}
		
		/// <summary>
		/// Clients is everyone on the side, Waiting the humans queued to spawn in arrival order,
		/// and Playing those with a ball, a queued spawn, or a death not yet followed by
		/// destruction. Each spawn spends one of Reserves, and spawning stops at zero.
		/// </summary>
		public class Team
		{
			public readonly LocalGameState GameState;
			public bool PendingChange
			{
				get;protected set;
			}
			public byte Reserves
			{
				get;protected set;
			}
			
			protected List<CombatPool.GameState.Client.Client> Playing = new List<CombatPool.GameState.Client.Client>();
			
			protected List<CombatPool.GameState.Client.Client> Waiting = new List<CombatPool.GameState.Client.Client>();
			
			protected List<CombatPool.GameState.Client.Client> Clients = new List<CombatPool.GameState.Client.Client>();
			
			public Team(LocalGameState gameState)
			{
				this.GameState = gameState;
				this.Reserves = gameState.Ruleset.BallsPerTeam;
				this.PendingChange = false;
			}
			
			public void AddClient(CombatPool.GameState.Client.Client client)
			{
				// Local clients need Game so Destroyed can report back; every member starts in
				// Waiting.
				if (client is CombatPool.GameState.Client.LocalClient)
					(client as CombatPool.GameState.Client.LocalClient).Game = this.GameState;
				
				Clients.Add(client);
				Waiting.Add(client);
			}
			
			public void Died(CombatPool.GameState.Client.Client client)
			{
				// An AI leaves the team for good, while a human rejoins the back of Waiting;
				// PendingChange makes the next LocalGameState.Update call Changed.
				Playing.Remove(client);
				
				if (client is CombatPool.GameState.Client.AIClient)
					Clients.Remove(client);
				else
					Waiting.Add(client);
				
				PendingChange = true;
			}
			
			public bool ContainsClient(CombatPool.GameState.Client.Client client)
			{
				return Clients.Contains(client);
			}
			
			/// <summary>
			/// Only Playing is counted, and find is left out of both counts. Example: Playing =
			/// [find, A dead, B alive] gives alive 1, dead 1, contains true.
			/// </summary>
			public void GetTeamStatistics(out byte alive,out byte dead,out bool contains,CombatPool.GameState.Client.Client find)
			{
				dead = 0;
				alive = 0;
				contains = false;
				
				foreach (CombatPool.GameState.Client.Client client in Playing)
				{
					if (client == find)
						contains = true;
					else if (client.Dead)
						dead++;
					else
						alive++;
				}
			}
			
			public void Changed()
			{
				// Waiting humans go first, in queue order, each with a keyboard controller.
				while (Reserves > 0 && Playing.Count < GameState.Ruleset.BallsInPlay && Waiting.Count > 0)
				{
					Reserves--;
					
					// Added to Playing before Spawn, so a client whose spawn gets queued keeps its
					// place.
					Playing.Add(Waiting[0]);
					CombatPool.GameState.Client.Client spawn = Waiting[0];
					Waiting.RemoveAt(0);
					
					GameState.Spawn(spawn,new BallControllerPlayer());
				}
				
				// AI then fills up to AIPerTeam playing in total, humans included. Example:
				// BallsInPlay 4, AIPerTeam 3, Reserves 10 and one waiting human spawn the human
				// and two AIs, leaving Reserves 7.
				while (Reserves > 0 && Playing.Count < GameState.Ruleset.BallsInPlay && Playing.Count < GameState.Ruleset.AIPerTeam)
				{
					Reserves--;
					
					AIClient newAI = new AIClient();
					// AddClient puts the AI in Clients so Spawn's GetTeam finds it; the Waiting
					// entry it also adds is removed at once.
					this.AddClient(newAI);
					Playing.Add(newAI);
					Waiting.Remove(newAI);
					
					GameState.Spawn(newAI,null);
				}
				
				PendingChange = false;
			}
			
			/// <summary>
			/// Each read gives a new enumerator over the live Playing list, and List enumerators
			/// throw on MoveNext if the list changed since they were made.
			/// </summary>
			public IEnumerator<CombatPool.GameState.Client.Client> PlayingEnumerator
			{
				get
				{
					return Playing.GetEnumerator();
				}
			}
		}
		
		/// <summary>
		/// A null Controller means an AI controller is built when the spawn succeeds.
		/// </summary>
		public class QueuedSpawn
		{
			public readonly CombatPool.GameState.Client.Client Client;
			public readonly IBallController Controller;
			
			public QueuedSpawn(CombatPool.GameState.Client.Client client,IBallController controller)
			{
				Client = client;
				Controller = controller;
			}
		}
		
		protected List<QueuedSpawn> SpawnQueue = new List<QueuedSpawn>();
		
		protected Team[] Teams = new Team[2];
		
		/// <summary>
		/// Each enumeration builds a fresh BallEnumerator over the teams' Playing lists; the typed
		/// GetEnumerator lets foreach use it directly.
		/// </summary>
		public class BallList : System.Collections.IEnumerable
		{
			public class BallEnumerator : System.Collections.IEnumerator
			{
				protected LocalGameState Game;
				
				public object Current
				{
					get;protected set;
				}
				
				/// <summary>
				/// Team -1 means not started, so the black ball is tried once before Teams[0] and
				/// Teams[1]. Example: no black ball, Red playing A and B with B's spawn queued,
				/// Blue playing C, yields A then C.
				/// </summary>
				public bool MoveNext()
				{
					if (Team == -1)
					{
						Team = 0;
						
						if (Game.Black != null)
						{
							if (Game.Black.Ball != null)
							{
								Current = Game.Black.Ball;
								return true;
							}
						}
					}
					
					while (Team < 2)
					{
						if (TeamIterators[Team].MoveNext())
						{
							Current = TeamIterators[Team].Current.Ball;
							
							// Clients whose ball is null, such as one whose spawn is queued, are
							// skipped, and the team's next client is tried.
							if (Current != null)
								return true;
						}
						else
							Team++;
					}
					
					Current = null;
					return false;
				}
				
				public void Reset()
				{
					Team = -1;
					Current = null;
					
					foreach (IEnumerator<CombatPool.GameState.Client.Client> iterator in TeamIterators)
						iterator.Reset();
				}
				
				protected int Team = -1;
				
				protected IEnumerator<CombatPool.GameState.Client.Client>[] TeamIterators = new IEnumerator<CombatPool.GameState.Client.Client>[2];
				
				public BallEnumerator(LocalGameState game)
				{
					Game = game;
					
					for (int i = 0; i < game.Teams.Length; i++)
						TeamIterators[i] = game.Teams[i].PlayingEnumerator;
				}
			}
			
			protected LocalGameState Game;
			
			public BallList(LocalGameState game)
			{
				this.Game = game;
			}
			
			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return new BallEnumerator(Game);
			}
			
			public BallEnumerator GetEnumerator()
			{
				return new BallEnumerator(Game);
			}
		}
		public BallList Balls;
		
		/// <summary>
		/// Red maps to Teams[0] and Blue to Teams[1]; any other team, such as Black, throws.
		/// </summary>
		public override void GetTeamStatistics(BallTeam team,out byte alive,out byte dead,out byte reserve,out bool contains,Client.Client find)
		{
			Team teamhold;
			
			switch (team)
			{
				case BallTeam.Red:
					teamhold = Teams[0];
					break;
				
				case BallTeam.Blue:
					teamhold = Teams[1];
					break;
				
				default:
					throw new InvalidOperationException("Could not retrieve statistics for team " + team.ToString() + ".");
			}
			
			reserve = teamhold.Reserves;
			
			teamhold.GetTeamStatistics(out alive,out dead,out contains,find);
		}
		
		// Updating.
		
		public override void Update(System.TimeSpan time)
		{
			// Spawns that found no free spawn point are tried again; one that fails again queues
			// itself anew.
			List<QueuedSpawn> queued = SpawnQueue;
			// Swapping in a new list lets Spawn queue a failure again without altering the list
			// being iterated.
			SpawnQueue = new List<QueuedSpawn>();
			foreach (QueuedSpawn spawn in queued)
				Spawn(spawn.Client,spawn.Controller);
			
			foreach (Team team in Teams)
			{
				if (team.PendingChange)
					team.Changed();
			}
			
			if (!Eliminated)
			{
				// At most one tick per call: the counter resets to a full second rather than
				// carrying over, so a 2.5-second frame counts down only one second.
				EliminationCounter -= time;
				
				if (EliminationCounter <= TimeSpan.Zero)
				{
					EliminationCounter = TimeSpan.FromSeconds(1);
					
					// Counts like a clock, so 1:00 becomes 0:59; a tick at 0:00 eliminates. A 0:05
					// ruleset eliminates on the sixth tick, about six seconds in.
					if (EliminationSeconds == 0)
					{
						if (EliminationMinutes == 0)
							Eliminate();
						else
						{
							EliminationMinutes--;
							EliminationSeconds = 59;
						}
					}
					else
						EliminationSeconds--;
				}
			}
			
			base.Update(time);
		}
		
		// Teams.
		
		protected Team GetTeam(CombatPool.GameState.Client.Client client)
		{
			// The black client belongs to no team, so null makes Spawn use BallTeam.Black and Died
			// skip team bookkeeping; a client in no team and not black throws.
			if (client == Black)
				return null;
			
			foreach (Team team in Teams)
			{
				if (team.ContainsClient(client))
					return team;
			}
			
			throw new InvalidOperationException("Cannot find the specified Client in any Team.");
		}
		
		protected void Eliminate()
		{
			Eliminated = true;
		}
		
		// Spawning.
		
		public void Spawn(CombatPool.GameState.Client.Client client,IBallController controller)
		{
			Team team = GetTeam(client);
			
			BallTeam spawnteam;
			
			if (team == null)
				spawnteam = BallTeam.Black;
			else
			{
				if (team == Teams[0])
					spawnteam = BallTeam.Red;
				else
					spawnteam = BallTeam.Blue;
			}
			
			// Only a missing spawn point is caught; that exception is caught before the client is
			// linked to a ball, so the whole attempt is queued for the next Update.
			try
			{
				// try to spawn the ball right now
				// first find a spawn point
				
				SpawnPoint spawnpoint = SpawnPoint.Pick(Scene,spawnteam);
				
				// then spawn the ball entity
				var entity = Scene.SpawnEntity(new Import.Ball(spawnpoint.Marker,spawnteam)) as CombatPool.Ball.Ball;
				
				// setup the other stuff
				client.Spawned(entity);
				
				// The AI controller needs the new ball, so it is built here; a queued null
				// controller stays null and gets a fresh one on retry.
				if (controller == null)
					controller = new BallControllerAI(client.Ball,this);
				
				client.Ball.Controller = controller;
				
				// show the gameplay to the client if it's a local client
				
				ClientViewport viewport = FindClientViewport(client);
				
				if (viewport != null)
					viewport.Gameplay();
			}
			catch (SpawnPoint.NoValidSpawnPointsException)
			{
				// no valid spawn point currently
				// queue up the spawn
				
				SpawnQueue.Add(new QueuedSpawn(client,controller));
			}
		}
		
		/// <summary>
		/// Reached from LocalClient.Destroyed before the ball is disposed: the viewport returns to
		/// the waiting view and the team marks a refill.
		/// </summary>
		public void Died(CombatPool.GameState.Client.Client dead)
		{
			Team team = GetTeam(dead);
			
			ClientViewport viewport = FindClientViewport(dead);
			
			if (viewport != null)
				viewport.WaitingToSpawnMessage();
			
			if (team != null)
				team.Died(dead);
		}
	}
}
