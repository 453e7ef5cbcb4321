extern alias OldEngine;

using Microsoft.Xna.Framework;
using Xunit;
using NavmeshTriangle = OldEngine::DorriRio.NavmeshTriangle;
using NavmeshVertex = OldEngine::DorriRio.NavmeshVertex;

namespace CombatPool.Tests
{
	/// <summary>
	/// The old engine's walkable triangle: a = origin, b = 4 along -Z, c = 4 along X, so its normal is up
	/// and edge 0 (a to b) lies on x = 0.
	/// </summary>
	public class OldNavmeshTests
	{
		static NavmeshTriangle Triangle()
		{
			return new NavmeshTriangle(new NavmeshVertex(Vector3.Zero), new NavmeshVertex(new Vector3(0, 0, -4)), new NavmeshVertex(new Vector3(4, 0, 0)));
		}

		static void Near(Vector3 expected, Vector3 actual)
		{
			Assert.True((expected - actual).Length() < 1e-4f, "expected " + expected + ", got " + actual);
		}

		[Fact]
		public void ProjectOntoDropsThePointToThePlane()
		{
			NavmeshTriangle triangle = Triangle();
			Near(Vector3.Up, triangle.Normal);
			Near(new Vector3(1, 0, -1), triangle.ProjectOnto(new Vector3(1, 5, -1)));
		}

		[Fact]
		public void ConstrainKeepsInsidePointsAndClampsOthersToEdgeOrCorner()
		{
			NavmeshTriangle triangle = Triangle();
			Near(new Vector3(1, 0, -1), triangle.Constrain(new Vector3(1, 0, -1)));
			// Outside edge 0 only: onto the edge.
			Near(new Vector3(0, 0, -1), triangle.Constrain(new Vector3(-2, 0, -1)));
			// Past the far end of edge 0 and outside edge 1: the corner they share.
			Near(new Vector3(0, 0, -4), triangle.Constrain(new Vector3(-1, 0, -6)));
		}

		[Fact]
		public void EscapedNamesTheEdgeCrossedAndWhereTheStepMetIt()
		{
			NavmeshTriangle triangle = Triangle();
			Vector3 sliding, sticky;
			Assert.Equal(-1, triangle.Escaped(new Vector3(1, 0, -1), new Vector3(2, 0, -1), out sliding, out sticky));
			Assert.Equal(0, triangle.Escaped(new Vector3(-1, 0, -2), new Vector3(1, 0, -1), out sliding, out sticky));
			Near(new Vector3(0, 0, -1.5f), sticky);
			Near(new Vector3(0, 0, -2), sliding);
		}
	}
}
