/*
 * Plain data classes describing scene content, with public fields and no logic. Entities form a
 * class hierarchy whose virtual ClassName property returns a type-name string under
 * DorriRio.Scene. Each subclass overrides it, so the most derived class decides the string. Scene
 * groups entities in a list, while SceneMaster holds scene-wide values and refers to scenes by
 * name. Rigs are also referred to by string: RigInstance.Rig holds a name rather than an object,
 * and each RigVertex carries its Material as a string.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DorriRio.Import
{
	public class Entity
	{
		/// <summary>
		/// Returns a constant that the overrides below replace. The strings need not mirror the C#
		/// inheritance, as RayBlocker shows.
		/// </summary>
		public virtual string ClassName { get { return "DorriRio.Scene.Entity.Entity"; } }
	}
	public abstract class Actor : Entity
	{
		/// <summary>
		/// The position comes from a Marker, so any Marker subclass, such as a sphere or a cone,
		/// may stand here. The field is null until assigned.
		/// </summary>
		public Marker Location;
		public override string ClassName { get { return "DorriRio.Scene.Entity.Actor.Actor"; } }
	}

	public class RigInstance : Actor
	{
		/// <summary>
		/// A name string, not a reference to a Rig object.
		/// </summary>
		public string Rig;
		public override string ClassName { get { return "DorriRio.Scene.Entity.Actor.Rig.Rig"; } }
	}
	public class GlowingRigInstance : RigInstance
	{
		public override string ClassName { get { return "DorriRio.Scene.Entity.Actor.Rig.GlowingRig"; } }
	}

	public class Rig
	{
		public List<RigVertex> Vertices;
	}
	public class RigVertex
	{
		public string Material;
		public Vector3 Location;
	}
	public class RigCollider
	{
		public string Model;
		public string Material;
	}
	public class RigMaterial
	{
		public float SurfaceFriction;
		public float AirFriction;
		public float Restitution;
		public string Billboard;
	}

	public class Emitter : Entity
	{
		public TimeSpan Interval;
		public string Particle;
		public Marker Marker;
		public override string ClassName { get { return "DorriRio.Scene.Entity.Marker.Emitter"; } }
	}
	public class Component : Entity
	{
		public override string ClassName { get { return "DorriRio.Scene.Entity.Component"; } }
	}
	public class Scene
	{
		/// <summary>
		/// None of the list fields here are initialized, so each stays null until a caller assigns
		/// it.
		/// </summary>
		public List<Entity> Entities;
	}
	public class SceneMaster
	{
		public Color AmbientLight;
		public Vector3 Gravity;
		public string Navmesh;
		public string Backdrop;
		public List<string> Scenes;
	}
	public class Attractor : Entity
	{
		public float Strength;
		public Marker Falloff;
		public override string ClassName { get { return "DorriRio.Scene.Entity.Marker.Attractor"; } }
	}
	public abstract class ActorStatic : Actor
	{
		public override string ClassName { get { return "DorriRio.Scene.Entity.Actor.ActorStatic"; } }
	}
	public class RayBlocker : ActorStatic
	{
		public string Model;
		/// <summary>
		/// Reports a Marker-namespace name even though it derives from ActorStatic.
		/// </summary>
		public override string ClassName { get { return "DorriRio.Scene.Entity.Marker.RayBlocker"; } }
	}
	/// <summary>
	/// Inherits Model from RayBlocker and adds only the Lightmapped flag.
	/// </summary>
	public class ActorStaticModel : RayBlocker
	{
		public bool Lightmapped;
		public override string ClassName { get { return "DorriRio.Scene.Entity.Actor.ActorStaticModel"; } }
	}

	public abstract class ActorDynamic : Actor
	{
		public override string ClassName { get { return "DorriRio.Scene.Entity.Actor.ActorDynamic"; } }
	}
	public abstract class ActorPhysics : ActorDynamic
	{
		public Vector3 Velocity;
		public Vector3 RadiusP;
		public Vector3 RadiusN;

		public override string ClassName { get { return "DorriRio.Scene.Entity.Actor.ActorPhysics"; } }
	}

	public class ActorPhysicsModel : ActorPhysics
	{
		public string Model;
		public override string ClassName { get { return "DorriRio.Scene.Entity.Actor.ActorPhysicsModel"; } }
	}

	public class Light : Entity
	{
		public Color Color;
		public float Intensity;

		public byte Channel;

		public Marker Falloff;
		public override string ClassName { get { return "DorriRio.Scene.Entity.Marker.Light"; } }
	}
	public class Camera : Entity
	{
		public string Name;
		public Marker Marker;
		public float FOV;
		public float Near;
		public float Far;
		public override string ClassName { get { return "DorriRio.Scene.Entity.Marker.Camera"; } }
	}
}
