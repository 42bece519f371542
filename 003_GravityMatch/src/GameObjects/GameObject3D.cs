using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace GravityMatch.GameObjects
{
    /// <summary>
    /// A generic 3D object with position and rotation saved as Vector3,
    /// a scale (float) and a model (Model).
    /// Used by ship and asteroid for holding 3d data.
    /// </summary>
    public class GameObject3D
    {
        /// <summary>
        /// Fields start at their defaults: model null, scale and alpha zero, so callers must set
        /// them.
        /// </summary>
        public Model model;
        public Vector3 position;
        public Vector3 rotation;
        public float scale;
        public float alpha;
        public Vector3 specularColor;
        public float specularPower;
    }
}
