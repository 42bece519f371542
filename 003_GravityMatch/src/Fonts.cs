/*
 * Holds every SpriteFont the game uses as public fields, which stay null until LoadContent runs.
 * LoadContent fills each field with one Load call on an asset in the Fonts folder. Kootenay comes
 * in five bold and four regular sizes, and Ocra in four sizes. Callers read the fields directly,
 * so LoadContent must run first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace GravityMatch
{
    public class Fonts
    {
        public SpriteFont Kootenay14Bold;
        public SpriteFont Kootenay16Bold;
        public SpriteFont Kootenay18Bold;
        public SpriteFont Kootenay20Bold;
        public SpriteFont Kootenay46Bold;

        public SpriteFont Kootenay14;
        public SpriteFont Kootenay16;
        public SpriteFont Kootenay18;
        public SpriteFont Kootenay20;

        public SpriteFont Ocra16Bold;
        public SpriteFont Ocra22Bold;
        public SpriteFont Ocra34Bold;
        public SpriteFont Ocra128;

        /// <summary>
        /// Loads font assets.
        /// </summary>
        /// <param name="cm"></param>
        public void LoadContent(ContentManager cm)
        {
            // The asset string, not the field name, picks what loads. Renaming a field leaves its
            // asset unchanged, and a missing asset makes Load throw, which leaves later fields
            // unset.
            Kootenay14Bold = cm.Load<SpriteFont>("Fonts//Kootenay14Bold");
            Kootenay16Bold = cm.Load<SpriteFont>("Fonts//Kootenay16Bold");
            Kootenay18Bold = cm.Load<SpriteFont>("Fonts//Kootenay18Bold");
            Kootenay20Bold = cm.Load<SpriteFont>("Fonts//Kootenay20Bold");
            Kootenay46Bold = cm.Load<SpriteFont>("Fonts//Kootenay46Bold");

            Kootenay14 = cm.Load<SpriteFont>("Fonts//Kootenay14");
            Kootenay16 = cm.Load<SpriteFont>("Fonts//Kootenay16");
            Kootenay18 = cm.Load<SpriteFont>("Fonts//Kootenay18");
            Kootenay20 = cm.Load<SpriteFont>("Fonts//Kootenay20");

            Ocra16Bold = cm.Load<SpriteFont>("Fonts//Ocra16Bold");
            Ocra22Bold = cm.Load<SpriteFont>("Fonts//Ocra22Bold");
            Ocra34Bold = cm.Load<SpriteFont>("Fonts//Ocra34Bold");
            Ocra128 = cm.Load<SpriteFont>("Fonts//Ocra128");
        }
    }
}
