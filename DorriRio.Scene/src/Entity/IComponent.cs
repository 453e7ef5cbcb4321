namespace DorriRio.Scene.Entity
{
	/// <summary>
	/// A part of an entity, such as a marker, spawned by the entity from its import data.
	/// </summary>
	public interface IComponent
	{
		void Setup(IEntity parentEntity, object data);

		void Started();
	}
}
