using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DorriRio.Import;

namespace DorriRio
{
    /// <summary>
    /// A type of Light Entity.  Exhibits the extra property of Falloff, defining the area
    /// in space that this light will illuminate.
    /// </summary>
    public class Light :
        Entity, INavmeshCachedFalloff
    {
        private Vector3 _Color;
        /// <summary>
        /// Color of the light (of each point lit),
        /// scaled by the light's intensity
        /// </summary>
        public Vector3 Color
        {
            get { return _Color; }
            protected set { _Color = value; }
        }

        private float _Luminosity;
        /// <summary>
        /// How "bright" this light is.
        /// This represents the XYZ relative luminance of
        /// the light.
        /// </summary>
        public float Luminosity
        {
            get { return _Luminosity; }
            protected set { _Luminosity = value; }
        }

        private IFalloff _Falloff;
        public IFalloff Falloff
        {
            get { return _Falloff; }
            protected set { _Falloff = value; }
        }

        private byte _Channel;
        public byte Channel
        {
            get { return _Channel; }
            protected set { _Channel = value; }
        }

        public IFalloff GetFalloff()
        {
            return Falloff;
        }

        public override void Setup(Scene parentScene, object data)
        {
            base.Setup(parentScene, data);
            // The data must be an import Light; anything else leaves lightData null and the next
            // line throws.
            DorriRio.Import.Light lightData = data as DorriRio.Import.Light;
            // Colour is premultiplied by intensity, so an intensity of 2 doubles every channel.
            Color = lightData.Color.ToVector3() * lightData.Intensity;
            // Weights colour with the Rec. 709 luminance coefficients, so pure green scaled to 1
            // gives 0.7152 and pure blue gives 0.0722.
            Luminosity = Color.X * 0.2126f + Color.Y * 0.7152f + Color.Z * 0.0722f;
            Channel = lightData.Channel;
            // The falloff is null when the spawned component does not implement IFalloff.
            Falloff = SpawnComponent(lightData.Falloff) as IFalloff;
        }
    }
}
