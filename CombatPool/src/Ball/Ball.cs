/*
 * Drives a player or AI ball through a physics scene. Each Update reads the controller, applies
 * sideways grip, acceleration and speed-dependent steering, then measures the actual forward and
 * sideways speed. Those speeds drive the engine and skid sounds, the body tilt and wheel spin in
 * Draw, and the particle effects. UpdateShoot aims both side guns with FindAimTarget and runs a
 * ready, firing and cooldown cycle in Burst; each shot reports the targeted ball to its client
 * through Shot. A strong Pocket influence reports death, after which the ball sinks for one second
 * before Client.Destroyed; Setup must run first because it loads the model, sounds, particles and
 * collision ellipsoid the rest uses.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

using DorriRio.Scene;
using DorriRio.Scene.Audio;
using DorriRio.Scene.Entity;
using DorriRio.Scene.Entity.Actor;
using DorriRio.Scene.Entity.Marker;

using DorriRio.Import;
using Scene = DorriRio.Scene.Scene;
using Attractor = DorriRio.Scene.Entity.Marker.Attractor;

using CombatPool.Import;
using CombatPool.GameState.Client;

namespace CombatPool.Ball
{
	public class Ball : DorriRio.Scene.Entity.Actor.ActorPhysicsModel, IUpdatable, IViewpoint, IShadowCaster
	{
		// === Random stuffs ===

		protected const float LowPass = 0.06f, Grip = 0.4f, Power = 0.8f;
		
		/// <summary>
		/// Aim result for the gun that is not next to fire, copied in UpdateShoot for
		/// player-controlled balls only, so DrawSprites can show a second reticle.
		/// </summary>
		protected bool AltAimHit;
		protected Vector3 AltAimStart, AltAimNormal, AltAimPoint;
		
		/// <summary>
		/// World position of the muzzle used by the most recent FindAimTarget call.
		/// </summary>
		protected Vector3 AimStart;
		Ball aimTarget;
		public Ball AimTarget { get { return aimTarget; } protected set { aimTarget = value; } }
		bool aimHit;
		public bool AimHit { get { return aimHit; } protected set { aimHit = value; } }
		Vector3 aimPoint;
		public Vector3 AimPoint { get { return aimPoint; } protected set { aimPoint = value; } }
		Vector3 aimNormal;
		public Vector3 AimNormal { get { return aimNormal; } protected set { aimNormal = value; } }

		/// <summary>
		/// Counts down from eight seconds by each Update's elapsed time and is not clamped, so it
		/// keeps falling below zero.
		/// </summary>
		protected TimeSpan Invincibility = TimeSpan.FromSeconds(8.0);
		
		protected void UpdateInvincibility(TimeSpan time)
		{
			Invincibility -= time;
		}

		// === Audio ===

		public Handle Handle;
		/// <summary>
		/// Update moves this marker to the ball's position every frame, so the sounds played
		/// through Handle follow the ball.
		/// </summary>
		protected DynamicMarkerSphere HandleMarker;
		
		protected SoundEffect[] RicochetSounds = new SoundEffect[3];

		protected Handle.InstanceLooping Engine, Idle, Skid;
		protected SoundEffect ShotSound, DeathSound;

		protected void SetupAudio()
		{
			HandleMarker = new DynamicMarkerSphere(20);
			Handle = new Handle(ParentScene, HandleMarker);
			// With no audio hardware the exception is swallowed and the sounds not yet loaded stay
			// null; UpdateAudio treats a null Engine as no audio.
			try
			{
				Engine = new Handle.InstanceLooping(Handle, Shared.Content.Load<SoundEffect>("Ball/SpeedLoop"), 0.1f, 0.5f);
				Idle = new Handle.InstanceLooping(Handle, Shared.Content.Load<SoundEffect>("Ball/IdleLoop"), 0.1f, 0.5f);
				Skid = new Handle.InstanceLooping(Handle, Shared.Content.Load<SoundEffect>("Ball/SkidLoop"), 0.1f, 0.5f);
				DeathSound = Shared.Content.Load<SoundEffect>("Ball/Death");
				ShotSound = Shared.Content.Load<SoundEffect>("Ball/Shot");
				for (int i = 0; i < RicochetSounds.Length; ++i) RicochetSounds[i] = Shared.Content.Load<SoundEffect>("Ball/Ricochet" + i);
			} catch (NoAudioHardwareException) { }
		}

		protected void UpdateAudio(TimeSpan time)
		{
			if (Engine == null) return;
			// c = LowPass^dt keeps each Lerp(target, current, c) independent of frame rate:
			// fraction c of the gap survives, so after one second only 6% remains; at 1/60 s, c is
			// about 0.954.
			float c = (float)Math.Pow(LowPass, time.TotalSeconds);
			// Full scale at speed 24; e.g. Speed 6 gives v = 0.25, an engine volume target of 0.8
			// * sqrt(0.25) = 0.4, while Idle fades as v rises.
			float v = MathHelper.Clamp(Math.Abs(Speed) / 24.0f, 0.0f, 1.0f);
			Engine.Pitch = MathHelper.Lerp(v, Engine.Pitch, c);
			Engine.Volume = MathHelper.Lerp(Power * (float)Math.Pow(v, 0.5), Engine.Volume, c);

			Idle.Pitch = Engine.Pitch;
			Idle.Volume = MathHelper.Lerp(Power * (float)Math.Pow(1.0f - v, 0.1f), Idle.Volume, c);

			// Silent below a sideways speed of 5, full volume at 21.
			Skid.Volume = MathHelper.Lerp(MathHelper.Clamp((Math.Abs(SideSpeed) - 5) / 16.0f, 0.0f, 1.0f), Skid.Volume, c);
		}

		// === Aiming ===

		protected void FindAimTarget(Vector3 offset)
		{
			AimTarget = null;
			AimHit = false;
			// Only balls owned by a LocalClient aim; for any other client AimTarget stays null and
			// AimHit false, so their shots hit nothing.
			if (!(Client is LocalClient)) return;
			LocalClient client = Client as LocalClient;
			AimStart = Vector3.Transform(offset, Transform);
			float nearest = 0;
			foreach (Ball ball in client.Game.Balls)
			{
				if (ball == this) continue;
				Vector3 relative = ball.Transform.Translation - AimStart;
				float forwardDot = Vector3.Dot(relative, Transform.Forward);
				if (forwardDot < 0) continue;
				// A ball farther along Forward than the current target is skipped, so the nearest
				// unblocked ball in front wins.
				if (AimTarget != null && nearest <= forwardDot) continue;
				// Removing the Right component of relative projects the ball centre onto the gun's
				// vertical plane, so height differences don't matter and only the sideways miss
				// aToT is tested against the ball's radius.
				Vector3 aimLocation = Transform.Forward * Vector3.Dot(Transform.Forward, relative);
				aimLocation += Transform.Up * Vector3.Dot(Transform.Up, relative - aimLocation);
				Vector3 aToT = aimLocation - relative;
				Vector3 aimDirection = Vector3.Normalize(aToT);
				float sphereSize = ball.Collision.GetRadiusFromNormal(-aimDirection);
				if (aToT.LengthSquared() > sphereSize * sphereSize) continue;
				AimHit = false;
				Vector3 relAim = Vector3.Normalize(aimLocation);
				// Steps back from the projected centre by radius * cos(miss / radius * pi/2): a
				// miss of 0 steps back the full radius, half the radius about 0.71 of it, a
				// grazing miss nothing.
				Vector3 aimHit = aimLocation + AimStart - relAim * (float)Math.Cos((aToT.Length() / sphereSize) * MathHelper.PiOver2)
					* ball.Collision.GetRadiusFromNormal(-relAim);
				float length = aimLocation.Length();
				float lowest = 1.0f;
				// Balls are skipped here, so only world surfaces can block the line; lowest starts
				// at 1.0 and a result is taken only if its Along is below the best so far.
				foreach (var item in ParentScene.Raycastables)
				{
					if (item is Ball) continue;
					var result = item.Raycast(aimHit, AimStart, relAim, aimLocation, length);
					if (result == null || result.Along >= lowest) continue;
					lowest = result.Along;
					// A world surface blocks this ball; the nearest surface is recorded as the aim
					// point only if no ball target was found yet.
					if (AimTarget == null)
					{
						AimNormal = result.Normal;
						nearest = result.Along * length;
						AimPoint = result.HitPoint;
					}
					AimHit = true;
				}
				// Nothing blocked the line, so this ball becomes the target, and AimNormal points
				// outward from its centre through the hit point.
				if (!AimHit)
				{
					AimTarget = ball;
					nearest = forwardDot;
					AimPoint = aimHit;
					AimHit = true;
					AimNormal = Vector3.Normalize(aimHit - ball.Transform.Translation);
				}
			}
			// With no ball or blocking surface, a straight ray 1024 units ahead puts the reticle
			// on the nearest world surface.
			if (!AimHit)
			{
				float lowest = 1.0f;
				Vector3 aimHit = AimStart + Transform.Forward * 1024.0f;
				foreach (var item in ParentScene.Raycastables)
				{
					if (item is Ball) continue;
					var result = item.Raycast(aimHit, AimStart, Transform.Forward, Transform.Forward * 1024.0f, 1024.0f);
					if (result == null || result.Along >= lowest) continue;
					lowest = result.Along;
					AimPoint = result.HitPoint;
					AimNormal = result.Normal;
					AimHit = true;
				}
			}
		}

		// === Other actions ===

		public Client Client;
		/// <summary>
		/// Must be set before Update runs on a living ball; it is updated each frame before its
		/// accelerator, steering and shooting are read.
		/// </summary>
		public IBallController Controller;

		public BallTeam Team { get; protected set; }

		public override void ApplyCollision()
		{
			// Targeted is cleared at the start of every collision pass, before the base class
			// runs.
			Targeted = false;
			base.ApplyCollision();
		}

		public override void Setup(Scene parentScene, object data)
		{
			// data must be an Import.Ball; anything else makes input null and reading Team throws.
			Import.Ball input = data as Import.Ball;
			DorriRio.Import.ActorPhysicsModel settings = new DorriRio.Import.ActorPhysicsModel();
			switch (input.Team)
			{
			case BallTeam.Black: settings.Model = "Ball/Black"; break;
			case BallTeam.Red: settings.Model = "Ball/Red"; break;
			case BallTeam.Yellow: settings.Model = "Ball/Yellow"; break;
			default: throw new InvalidOperationException("Invalid team identifier used to spawn a Ball.");
			} Team = input.Team;
			settings.Velocity = new Vector3(0.0f);
			// Separate negative and positive radii give an ellipsoid longer at one end along Z
			// (1.448 versus 1.26); the Collision ellipsoid below uses the same six extents.
			settings.RadiusN = new Vector3(1.9f, 1.08f, 1.448f);
			settings.RadiusP = new Vector3(1.9f, 1.08f, 1.26f);
			settings.Location = input.Location;
			base.Setup(parentScene, settings);
			// The bind matrices are static and captured only from the first Ball set up; Draw
			// rebuilds both bones from them every frame for every Ball.
			if (GetMatrices)
			{
				OriginalWheel = Model.Bones[1].Transform;
				OriginalRoot = Model.Root.Transform;
				GetMatrices = false;
			}
			SetupAudio();
			SetupEffects();
			Collision = new DynamicMarkerEllipsoid(1.9f, 1.9f, 1.08f, 1.08f, 1.448f, 1.26f);
		}
		
		public override void DrawShadows()
		{
			if (!Client.Dead) base.DrawShadows();
		}
		
		public override void Reload()
		{
			base.Reload();
			// The foreach casts each effect to BasicEffect, so a mesh with any other effect type
			// throws here.
			foreach (ModelMesh mesh in Model.Meshes)
				foreach (BasicEffect effect in mesh.Effects)
				{
					effect.PreferPerPixelLighting = true;
					effect.LightingEnabled = true;
					effect.VertexColorEnabled = false;
					effect.FogEnabled = false;
				}
		}

		// === Drawing ===

		public override void Draw()
		{
			// Tilts 0.05 rad per unit of sideways speed, capped at ±pi/4 (near 15.7); e.g.
			// SideSpeed 10 gives 0.5 rad. Rebuilding from the originals keeps rotations from
			// accumulating.
			Model.Root.Transform = Matrix.CreateRotationZ(Math.Max(Math.Min(SideSpeed * 0.05f, MathHelper.PiOver4), -MathHelper.PiOver4)) * OriginalRoot;
			Model.Bones[1].Transform = Matrix.CreateRotationZ(Spin) * OriginalWheel;
			base.Draw();
		}

		protected static bool GetMatrices = true;
		protected static Matrix OriginalWheel, OriginalRoot;

		// === Physics ===

		protected float Speed, SideSpeed, Spin;

		protected float Accelerator = 0.0f, Steering = 0.0f;

		protected override Vector3 ConsiderInfluence(Attractor influence)
		{
			// Death is reported only while the client is alive and the Pocket's falloff at the
			// ball exceeds 0.6; the influence still goes to the base class either way.
			if (influence is Pocket && !Client.Dead && influence.GetFalloff().GetFalloff(Transform.Translation) > 0.6f)
				Client.Died();
			return base.ConsiderInfluence(influence);
		}

		public override void Update(TimeSpan time)
		{
			HandleMarker.Location = Transform.Translation;
			UpdateAudio(time);
			if (!Client.Dead)
			{
				Controller.Update(time);
				Accelerator = MathHelper.Clamp(Controller.GetAccelerator(), -1.0f, 1.0f);
				Steering = MathHelper.Clamp(Controller.GetSteering(), -1.0f, 1.0f);
				Shooting = Controller.GetShooting();
			} else
			{
				Accelerator = 0.0f;
				Steering = 0.0f;
				Shooting = false;
				// The dead ball ignores input and sinks: GroundClearance = 1 - 12t, e.g. -5 at
				// half a second; after one second Client.Destroyed is called.
				TimeSinceDeath += time;
				GroundClearance = 1.0f - 12.0f * (float)TimeSinceDeath.TotalSeconds;
				if (TimeSinceDeath >= TimeSpan.FromSeconds(1.0)) Client.Destroyed();
			}
			// Keeps 0.4^dt of the sideways velocity each step, so a second of steady updates
			// leaves 40% of a slide and forward motion untouched.
			Velocity = Vector3.Lerp(Velocity - Vector3.Dot(Velocity, Transform.Right) * Transform.Right, Velocity, (float)Math.Pow(Grip, time.TotalSeconds));
			// Amount 0.4^dt / 0.8^dt = 0.5^dt, so this adds Forward * Accelerator * 60 * (1 -
			// 0.5^dt): about 0.69 per frame at 1/60 s and full throttle, roughly 41.6 units/s².
			Velocity = Vector3.Lerp(Velocity + Transform.Forward * Accelerator * 60.0f, Velocity, (float)Math.Pow(Grip, time.TotalSeconds) / (float)Math.Pow(0.8, time.TotalSeconds));
			// Turn rate Steering * (Speed + 45) * 0.12 rad/s, 5.4 at full lock from standstill,
			// zero at reverse speed 45; pre-multiplying turns about the ball's own up axis.
			Transform = Matrix.CreateRotationY(Steering * (Speed + 45.0f) * 0.12f * (float)time.TotalSeconds) * Transform;
			base.PreCollision(time);
			// Measured from the displacement since PreviousTransform, not from Velocity.
			Speed = Vector3.Dot(Transform.Forward, Transform.Translation - PreviousTransform.Translation) / (float)time.TotalSeconds;
			SideSpeed = Vector3.Dot(Transform.Right, Transform.Translation - PreviousTransform.Translation) / (float)time.TotalSeconds;
			// Wheel angle advances by distance travelled divided by 1.065, negative when moving
			// forward.
			Spin += Speed * (float)time.TotalSeconds / -1.065f;
			base.Update(time);
			base.PostCollision(time);
			// ShootDelay keeps counting down outside bursts too, so a new burst usually fires at
			// once.
			ShootDelay -= time;
			(Collision as DynamicMarkerEllipsoid).SetTransform = Transform;
			UpdateShoot(time);
			UpdateEffects(time);
			UpdateInvincibility(time);
		}

		// === Pausing ===

		protected float PauseDrop = 7.0f, PauseTime = 0.0f;

		/// <summary>
		/// The camera sits 5 units from the ball and looks at a point 10 units out the opposite
		/// way, both turned by PauseTime: behind at 0, to the right at pi/2; its height rises as
		/// GroundClearance falls.
		/// </summary>
		public virtual CameraViewpoint GetCamera(Viewport viewport, TimeSpan time)
		{
			if (ParentScene.Paused)
			{
				PauseTime += (float)time.TotalSeconds;
				PauseDrop = MathHelper.Lerp(4.5f, PauseDrop, (float)Math.Pow(0.05, time.TotalSeconds));
			} else
			{
				// Wrapping to -pi..pi before the 0.1^dt decay unwinds the orbit the short way back
				// to behind the ball.
				PauseTime = MathHelper.WrapAngle(PauseTime) * (float)Math.Pow(0.1f, time.TotalSeconds);
				PauseDrop = MathHelper.Lerp(7.0f, PauseDrop, (float)Math.Pow(0.05, time.TotalSeconds));
			} return new CameraViewpoint(70.0f, viewport, 0.1f, 1024.0f,
				Transform.Translation +
				(Transform.Backward * (float)Math.Cos(PauseTime) + Transform.Right * (float)Math.Sin(PauseTime)) * 5.0f +
				Transform.Up * (PauseDrop - GroundClearance),
				Transform.Translation +
				(Transform.Forward * (float)Math.Cos(PauseTime) + Transform.Left * (float)Math.Sin(PauseTime)) * 10.0f,
				(Transform.Up));
		}

		// === Sprites ===

		protected static Particle ExhaustParticle;
		protected Particle MuzzleFlashParticle, MuzzleSmokeParticle, RicochetSparksParticle, DirtParticle, PrimaryLaserParticle, SecondaryLaserParticle, DeathParticle;

		protected void SetupEffects()
		{
			// ExhaustParticle is static, so each Setup reloads the one instance shared by all
			// balls.
			ExhaustParticle = Shared.Content.Load<Particle>("Ball/ExhaustParticle");
			MuzzleFlashParticle = Shared.Content.Load<Particle>("Ball/MuzzleFlash");
			MuzzleSmokeParticle = Shared.Content.Load<Particle>("Ball/MuzzleSmoke");
			RicochetSparksParticle = Shared.Content.Load<Particle>("Ball/RicochetSparks");
			DirtParticle = Shared.Content.Load<Particle>("Ball/DirtParticle");
			PrimaryLaserParticle = Shared.Content.Load<Particle>("Ball/LaserPrimary");
			SecondaryLaserParticle = Shared.Content.Load<Particle>("Ball/LaserSecondary");
			DeathParticle = Shared.Content.Load<Particle>("Ball/DeathParticle");
		}
		
		// The Graphics menu's setting: Gameplay shows the indicating effects (muzzle, ricochet,
		// death), On adds the atmospheric ones (exhaust, dirt).
		protected static CombatPool.Settings.Graphics.ParticlesSetting Particles { get { return CombatPool.Settings.Settings.Current.Graphics.Particles; } }

		public void DeathEffects()
		{
			new Handle.InstanceOneShot(Handle, DeathSound);
			if (Particles != CombatPool.Settings.Graphics.ParticlesSetting.Off) Shared.BillboardSpriteBatch.SpawnParticle(DeathParticle, Transform.Translation);
		}

		protected void UpdateEffects(TimeSpan time)
		{
			// Only with particles On and a living client: every 0.12 s an exhaust puff alternates
			// between x = +1.336 and -1.336, plus dirt under the ball.
			if (Client.Dead || Particles != CombatPool.Settings.Graphics.ParticlesSetting.On) return;
			EffectDelay -= time;
			if (EffectDelay <= TimeSpan.Zero)
			{
				EffectAlternator = !EffectAlternator;
				try
				{
					if (EffectAlternator) Shared.BillboardSpriteBatch.SpawnParticle(ExhaustParticle, Vector3.Transform(new Vector3(1.336f, 1.665f - GroundClearance, 0.71f), Transform));
					else Shared.BillboardSpriteBatch.SpawnParticle(ExhaustParticle, Vector3.Transform(new Vector3(-1.336f, 1.665f - GroundClearance, 0.71f), Transform));
					Shared.BillboardSpriteBatch.SpawnParticle(DirtParticle, Vector3.Transform(new Vector3(0.0f, -GroundClearance, 0.0f), Transform));
				} catch (BillboardSpriteBatch.ParticlePoolFullException) { }
				// Reset even when the pool was full, so a full pool just drops that round.
				EffectDelay = EffectInterval;
			}
		}

		protected bool Shooting;

		protected TimeSpan ShootInterval = TimeSpan.FromSeconds(0.13), ShootDelay = TimeSpan.Zero;
		protected bool ShootAlternator = false;

		protected TimeSpan TimeSinceDeath = TimeSpan.Zero;

		protected TimeSpan EffectDelay = TimeSpan.Zero, EffectInterval = TimeSpan.FromSeconds(0.12);
		protected bool EffectAlternator = false;

		protected TimeSpan BurstInterval = TimeSpan.FromSeconds(0.7), BurstDuration = TimeSpan.FromSeconds(0.3);
		/// <summary>
		/// Sign of Burst is the phase: zero ready, negative counts up through the 0.3 s firing
		/// window, positive counts down the 0.7 s cooldown.
		/// </summary>
		protected TimeSpan Burst = TimeSpan.Zero;

		public virtual void DrawSprites()
		{
			// Colours show the Burst phase: orange and deep sky blue ready, yellow and light blue
			// firing, red and blue cooling down.
			if (Controller is BallControllerPlayer)
			{
				Color targeting, other;
				if (Burst > TimeSpan.Zero)
				{
					targeting = Color.Red;
					other = Color.Blue;
				}
				else if (Burst < TimeSpan.Zero)
				{
					targeting = Color.Yellow;
					other = Color.LightBlue;
				}
				else
				{
					targeting = Color.Orange;
					other = Color.DeepSkyBlue;
				}

				// Lifted 0.1 along the normal so the billboard sits in front of the surface it
				// marks.
				if (AimHit) Shared.BillboardSpriteBatch.DrawBillboard(ParentScene.Viewpoint, Shared.Atlas, AimPoint + AimNormal * 0.1f,
					targeting, 0.01f, 0.0f, new Rectangle(128, 0, 512, 512));
				if (AltAimHit) Shared.BillboardSpriteBatch.DrawBillboard(ParentScene.Viewpoint, Shared.Atlas, AltAimPoint + AltAimNormal * 0.1f,
					other, 0.01f, 0.0f, new Rectangle(128, 0, 512, 512));

			}
		}

		protected void UpdateShoot(TimeSpan time)
		{
			if (Controller is BallControllerPlayer)
			{
				// This call aims the gun not next to fire and is saved as AltAim*; the call below
				// aims the gun Shoot will use, so its results are what Shoot acts on.
				if (!ShootAlternator) FindAimTarget(new Vector3(1.542f, 1.065f - GroundClearance, -1.282f));
				else FindAimTarget(new Vector3(-1.542f, 1.065f - GroundClearance, -1.282f));
				if (AimHit)
				{
					AltAimHit = true;
					AltAimPoint = AimPoint;
					AltAimStart = AimStart;
					AltAimNormal = AimNormal;
				} else AltAimHit = false;
			}
			if (ShootAlternator) FindAimTarget(new Vector3(1.542f, 1.065f - GroundClearance, -1.282f));
			else FindAimTarget(new Vector3(-1.542f, 1.065f - GroundClearance, -1.282f));

			if (Burst == TimeSpan.Zero)
			{
				// A trigger press only starts a burst; the first shot comes on the next update.
				if (Shooting) Burst = -BurstDuration;
			} else if (Burst < TimeSpan.Zero)
			{
				// A shot fires whenever ShootDelay has run out, swapping guns each time; at 60
				// frames per second a 0.3 s window with 0.13 s spacing gives about three shots.
				if (ShootDelay <= TimeSpan.Zero)
				{
					if (ShootAlternator) Shoot(new Vector3(1.542f, 1.065f - GroundClearance, -1.282f));
					else Shoot(new Vector3(-1.542f, 1.065f - GroundClearance, -1.282f));
					ShootAlternator = !ShootAlternator;
					ShootDelay = ShootInterval;
				} Burst += time;
				if (Burst > TimeSpan.Zero) Burst = BurstInterval;
			} else
			{
				Burst -= time;
				// Clamping to zero returns to ready, so a held trigger starts the next burst.
				if (Burst < TimeSpan.Zero) Burst = TimeSpan.Zero;
			}
		}

		public void ShotFrom(Vector3 normal)
		{
			new Handle.InstanceOneShot(Handle, RicochetSounds[new Random().Next(RicochetSounds.Length)]);
			// normal is the shooter's AimNormal, pointing outward from this ball at the hit, so
			// the 64 unit push is inward, away from the shooter's side.
			Velocity -= normal * 64.0f;
		}

		protected void Shoot(Vector3 offset)
		{
			Vector3 muzzle = Vector3.Transform(offset, Transform);
			// Sparks appear at AimPoint whenever anything was hit, ball or surface.
			if (Particles != CombatPool.Settings.Graphics.ParticlesSetting.Off) try
			{
				Shared.BillboardSpriteBatch.SpawnParticle(MuzzleFlashParticle, muzzle);
				Shared.BillboardSpriteBatch.SpawnParticle(MuzzleSmokeParticle, muzzle);
				if (AimHit) Shared.BillboardSpriteBatch.SpawnParticle(RicochetSparksParticle, AimPoint);
			} catch (BillboardSpriteBatch.ParticlePoolFullException) { }
			new Handle.InstanceOneShot(Handle, ShotSound);
			// Only a ball target is reported; a surface hit just shows sparks.
			if (AimTarget != null) AimTarget.Client.Shot(this, AimNormal);
		}

		public bool Targeted;
	}
}
