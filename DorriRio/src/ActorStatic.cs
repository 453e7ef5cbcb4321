/*
 * Abstract base for actors that neither move nor take part in physics.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DorriRio
{
    public abstract class ActorStatic : Actor
    {
        protected ActorStatic() { }
    }
}
