using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;




namespace GravityMatch.MenuSystem
{
    public abstract class MenuItem
    {
        private string name;
        private string text; // The text that gets displayed to the screen
        private Boolean enabled;
        private Boolean visible;

        public MenuItem(string text, string name)
        {
            this.text = text;
            this.name = name;
            enabled = true;
            visible = true;
        }

        //Controls
        virtual public void Left() { }

        virtual public void Right() { }

        virtual public string Action() { return "null"; }

        // Get/Set
        public String Name
        {
            get { return name; }
        }

        virtual public String Text
        {
            get { return text; }
            set { text = value; }
        }

        public Boolean Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public Boolean Visible
        {
            get { return visible; }
            set { visible = value; }
        }
    }
}
