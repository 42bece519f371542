/*
 * Base node of the menu tree, holding display text, a lookup name and visible and enabled flags
 * that both start true. Menu skips hidden or disabled entries when moving its selection. The hooks
 * do nothing by default, and Action returns "null", which Menu also uses for no effect.
 */
using System;

namespace GravityMatch.MenuSystem
{
    abstract public class MenuItem //Node in the menu tree system. Describes an isolated node.
    {
        private bool visible;
        private bool enabled;
        private string name;
        private string text;

        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Virtual so an entry can show decorated text; the constructor writes the field directly,
        /// so an override is not called during construction.
        /// </summary>
        virtual public string Text
        {
            get { return text; }
            set { text = value; }
        }

        public MenuItem(string text, string name)
        {
            Visible = true;
            Enabled = true;

            this.text = text;
            this.name = name;
        }

        public virtual void Right()
        {
            //Nothing
        }

        public virtual void Left()
        {
            //Nothing
        }

        public virtual string Action()
        {
            return "null";
        }
    }
}
