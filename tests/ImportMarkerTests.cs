/*
 * Checks that import markers map a data point (x, y, z) to the world point (x, z, -y), scale by
 * their radius, and that directional markers rotate before they translate.
 */
using Microsoft.Xna.Framework;
using Xunit;
using DorriRio.Import;

namespace CombatPool.Tests
{
	public class ImportMarkerTests
	{
		static void Near(Vector3 expected, Vector3 actual)
		{
			Assert.True((expected - actual).Length() < 1e-4f, "expected " + expected + ", got " + actual);
		}

		[Fact]
		public void MarkersTurnDataAxesIntoWorldAxes()
		{
			Near(new Vector3(1, 3, -2), new Marker { Location = new Vector3(1, 2, 3) }.GetMatrix().Translation);

			Matrix sphere = new MarkerSphere { Location = new Vector3(1, 2, 3), Radius = 2 }.GetMatrix();
			// UnitX scaled by the radius of 2 is (2, 0, 0); moved by the swapped location (1, 3,
			// -2), that gives (3, 3, -2).
			Near(new Vector3(3, 3, -2), Vector3.Transform(Vector3.UnitX, sphere));

			// Only RadiusP scales, with its Y and Z swapped like the location.
			Matrix ellipsoid = new MarkerEllipsoid { RadiusP = new Vector3(2, 3, 4), RadiusN = new Vector3(9, 9, 9) }.GetMatrix();
			Near(new Vector3(2, 4, 3), Vector3.Transform(Vector3.One, ellipsoid));
		}

		[Fact]
		public void DirectionalMarkerRotatesBeforeItTranslates()
		{
			var marker = new MarkerDirectional { Location = new Vector3(1, 2, 3), Rotation = new Vector3(90, 0, 0) };
			// Down turned a quarter about X faces forward.
			Near(new Vector3(0, 0, -1), marker.GetNormal());
			// Down first turns to (0, 0, -1), then moves by (1, 3, -2), which gives (1, 3, -3).
			Near(new Vector3(1, 3, -3), Vector3.Transform(Vector3.Down, marker.GetMatrix()));
			Near(Vector3.Down, new MarkerDirectional().GetNormal());
		}
	}
}
