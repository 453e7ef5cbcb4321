using System.Collections.Generic;

namespace DorriRio.Scene.Entity.Actor.Rig
{
	/// <summary>
	/// An actor made of the vertices of the Rig asset that its instance names, placed by its
	/// transform.
	/// </summary>
	public class Rig : Actor
	{
		protected readonly List<Vertex> Vertices = new List<Vertex>();

		public override void Setup(Scene parentScene, object data)
		{
			// The base sets Transform and ParentScene, which every vertex reads as it is made.
			base.Setup(parentScene, data);
			foreach (Import.RigVertex vertex in Shared.Content.Load<Import.Rig>((data as Import.RigInstance).Rig).Vertices)
				Vertices.Add(new Vertex(vertex, this));
		}

		/// <summary>
		/// The vertices leave the scene's updates with the rig.
		/// </summary>
		public override void Dispose()
		{
			foreach (Vertex vertex in Vertices)
				vertex.Dispose();
			base.Dispose();
		}
	}
}
