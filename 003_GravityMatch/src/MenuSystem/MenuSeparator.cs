/*
 * A disabled, blank menu entry with an empty name, used as spacing between items.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GravityMatch.MenuSystem
{
    class MenuSeparator : MenuItem
    {
        public MenuSeparator()
            : base(" ", "")
        {
            this.Enabled = false;
        }
    }
}
