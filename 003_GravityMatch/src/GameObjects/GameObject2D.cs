/*
 * Plain data holder for a position, a rotation vector and one uniform scale.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GravityMatch.GameObjects
{
    public class GameObject2D
    {
        public Vector3 position;
        public Vector3 rotation;
        public float scale;
    }
}
