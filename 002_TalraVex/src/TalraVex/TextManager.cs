/*
 * Keeps a list of text objects, advances each one by the elapsed milliseconds, drops those that
 * report dead after the update, and draws whatever remains.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Valvilix.SelveTro.TalraVex
{
    public class TextManager
    {
        private List<TextObject> list;

        public TextManager()
        {
            list = new List<TextObject>();
        }
        public void AddText(TextObject text)
        {
            list.Add(text);
            // A zero-length update runs the strategies once, so the new text starts in its first
            // animated state before it is drawn.
            list[list.Count - 1].Update(0);
        }
        public void Update(int milliseconds)
        {
            list.ForEach((to) => to.Update(milliseconds));
            list.RemoveAll((item) => item.Dead);
        }
        public void Draw(SpriteBatch sb)
        {
            list.ForEach((to) => to.Draw(sb));
        }
    }
}
