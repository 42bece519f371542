/*
 * Holds the game's 3D models as public fields, which stay null until LoadContent loads each one
 * from the models content folder. Callers read the fields directly, so loading must come first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace GravityMatch
{
    public class Models
    {

        public Model SHIP;
        public Model GRAVWELL;
        public Model POWERUP;
        public Model ASTEROID;

        /// <summary>
        /// Loads model assets.
        /// </summary>
        /// <param name="cm"></param>
        public void LoadContent(ContentManager cm)
        {
            SHIP = cm.Load<Model>("models//ship");
            GRAVWELL = cm.Load<Model>("models//gravwell");
            POWERUP = cm.Load<Model>("models//powerup");
            ASTEROID = cm.Load<Model>("models//asteroid");
        }

    }
}
