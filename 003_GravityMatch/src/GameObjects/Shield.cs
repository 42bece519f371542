/*
 * Builds a 3D object that reuses the ship model at 0.9 scale with white specular highlights and
 * adds no behaviour of its own.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Valvilix.SelveTro.TelriDex;

namespace GravityMatch.GameObjects
{
    class Shield:GameObject3D
    {
        public Shield()
        {
            this.model = Game1.models.SHIP;
            this.specularColor = new Vector3(1, 1, 1);
            this.scale = 0.9f;
        }
    }
}
