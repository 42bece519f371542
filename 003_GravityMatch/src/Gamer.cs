using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GravityMatch
{
    /// <summary>
    /// This structure contains a gamerpic texture and the associated gamertag with that player.
    /// </summary>
    public struct Gamer
    {
        public Texture2D Gamerpic;
        public string Gamertag;

        /// <summary>
        /// Constructor for gamerpic structure
        /// </summary>
        /// <param name="index">index for indicating player number</param>
        public Gamer(int index)
        {
            // Indices 0 to 3 get a fixed label. Any other index gets the literal text "null", not
            // a null reference.
            switch(index)
            {
                case 0:
                    Gamertag = "Player One";
                    break;
                case 1:
                    Gamertag = "Player Two";
                    break;
                case 2:
                    Gamertag = "Player Three";
                    break;
                case 3:
                    Gamertag = "Player Four";
                    break;
                default:
                    Gamertag = "null";
                    break;
            }

            // No texture is loaded here. Gamerpic stays null until something assigns it.
            Gamerpic = null;
        }
    }
}
