/*
 * A selectable menu entry whose Action reports its Name, so callers tell buttons apart by name.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GravityMatch.MenuSystem
{
    public class MenuButton : MenuItem
    {
        public MenuButton(string text, string name)
            : base(text, name)
        {
        }

        public override string Action()
        {
            return this.Name;
        }
    }
}
