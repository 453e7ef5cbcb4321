/*
 * Runs the game loop on top of the engine's base game. The constructor hooks up the shared object
 * factory, the particle and shadow asset names and the theme. LoadContent applies the saved
 * graphics and audio settings and builds the root menu on the first run only. Each Update advances
 * every client, then the current game state if one is set, then the base game. GetObjectFromGame
 * turns a type name into a new entity or component, and Shared uses it as its factory.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;

using DorriRio.Presentation;
using DorriRio.Presentation.Theme;
using DorriRio.Presentation.Container;
using DorriRio.Presentation.Container.Divider;
using DorriRio.Presentation.Container.Wrapper;
using DorriRio.Presentation.Container.Constructs;

using DorriRio.Scene;
using DorriRio.Scene.GameBase;
using DorriRio.Scene.Entity.Marker;

namespace CombatPool
{
	using CombatPool.GameState;
	using CombatPool.GameState.Client;

	public class Game : DorriRio.Scene.GameBase.Game
	{
		public GameState.GameState GameState;
		
		public List<Client> Clients;
		
		protected string PreviousMusic;
		
		// Constructor
		public Game () : base ()
		{
			Clients = new List<Client> ();
			
			
			// Shared calls back into GetObjectFromGame, so that method must cope with any type
			// name passed to it.
			Shared.GetObjectFromGame = this.GetObjectFromGame;
			
			Shared.AtlasFilename	= "Shared/ParticleAtlas";
			Shared.ShadowFilename	= "Shared/Shadow";
			
			
			Theme = new CombatPool.Theme ();
		}
		
		protected override void Update (GameTime gameTime)
		{
			foreach (Client client in Clients)
			{
				client.Update (gameTime.ElapsedGameTime);
			}
			
			// GameState may be null; then only the clients and the base game advance this frame.
			if (GameState != null)
				GameState.Update ( gameTime.ElapsedGameTime );
			
			base.Update (gameTime);
		}
		
		public void SetMusic (string music)
		{
			if ( MediaPlayer.GameHasControl )
			{
				MediaPlayer.IsRepeating = true;
				
				MediaPlayer.Play ( Content.Load<Song> ( music ) );
				
				// The effective music volume is the master level times the music level; for
				// example, 0.8 master and 0.5 music play at 0.4.
				MediaPlayer.Volume = Settings.Settings.Current.Audio.Master * Settings.Settings.Current.Audio.Music;
			}
			
			// This is stored even when MediaPlayer.GameHasControl is false, so the name is kept
			// although nothing was played.
			PreviousMusic = music;
		}
		
		protected override void LoadContent ()
		{
			// LoadContent is called more than once on mobile devices, this avoids a significant slowdown (if not an error).
			if (this.FirstRun)
			{
				base.LoadContent();
				
				Settings.Settings.Current.Graphics.Apply (this);
				Settings.Settings.Current.Audio.Apply ();
				
				// This must be preconfigured, as other things depend on it.
				Root = new RootContainer ( new CombatPool.Menus.Home (this).Window );
			}
			else
				base.LoadContent();
		}
		
		public object GetObjectFromGame (string type)
		{
			// Type.GetType searches the calling assembly and mscorlib unless the name is
			// assembly-qualified, and it returns null for an unknown name.
			Type realise = Type.GetType (type);
			
			if ( realise == null )
				return null;
			
			else if ( typeof ( DorriRio.Scene.Entity.IEntity ).IsAssignableFrom ( realise ) || typeof ( DorriRio.Scene.Entity.IComponent ).IsAssignableFrom ( realise ) )
				return Activator.CreateInstance ( realise );
			
			// A type that is neither an entity nor a component also yields null instead of an
			// instance.
			return null;
		}
	}
}
