namespace DorriRio.Scene.Entity
{
	/// <summary>
	/// A game object of a scene, set up from its import data (or whatever the spawner hands it).
	/// </summary>
	public interface IEntity
	{
		Scene ParentScene { get; }

		void Setup(Scene parentScene, object data);

		/// <summary>
		/// Called once every entry of the scene files is set up, so entities can find each other;
		/// an entity added later is started right after its setup.
		/// </summary>
		void Started();

		/// <summary>
		/// Loads the entity's content again, after the device has been recreated.
		/// </summary>
		void Reload();
	}
}
