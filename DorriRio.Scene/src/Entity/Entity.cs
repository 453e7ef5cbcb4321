namespace DorriRio.Scene.Entity
{
	public abstract class Entity : IEntity, System.IDisposable
	{
		public Scene ParentScene
		{
			get;
			protected set;
		}

		/// <summary>
		/// The finalizer calls Dispose, which removes the entity from ParentScene; an entity that was
		/// never set up has no scene to leave, and one that has left it is no longer finalized
		/// (Scene.RemoveEntity).
		/// </summary>
		~Entity()
		{
			if (ParentScene != null)
				Dispose();
		}

		public virtual void Reload() { }

		public virtual void Dispose()
		{
			ParentScene.RemoveEntity(this);
		}

		public virtual void Setup(Scene parentScene, object data)
		{
			ParentScene = parentScene;
		}

		public virtual void Started() { }

		/// <summary>
		/// The game factory is tried first; if it returns no component, the class name is resolved
		/// by reflection.
		/// </summary>
		public virtual IComponent SpawnComponent(Import.Component component)
		{
			IComponent outputComponent = Shared.GetObjectFromGame(component.ClassName) as IComponent;
			if (outputComponent == null)
			{
				outputComponent = System.Activator.CreateInstance(System.Type.GetType(component.ClassName)) as IComponent;
			}
			outputComponent.Setup(this, component);
			return outputComponent;
		}
	}
}
