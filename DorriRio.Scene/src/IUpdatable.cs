using System;

namespace DorriRio.Scene
{
	/// <summary>
	/// An entity that the scene updates once per frame, before the collision pass.
	/// </summary>
	public interface IUpdatable
	{
		void Update(TimeSpan time);
	}
}
