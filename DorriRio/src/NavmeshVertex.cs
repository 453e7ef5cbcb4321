/*
 * A navmesh corner point together with the triangles that share it.
 */
using Microsoft.Xna.Framework;

using System.Collections.Generic;

namespace DorriRio
{
    public class NavmeshVertex
    {

        public Vector3 Location;
        public List<NavmeshTriangle> Triangles = new List<NavmeshTriangle>();

        public NavmeshVertex(Vector3 location) { Location = location; }

    }
}
