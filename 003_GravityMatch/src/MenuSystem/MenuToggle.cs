/*
 * An on/off menu entry: Left switches it off, Right switches it on, and each change rebuilds the
 * displayed text from the label and the matching value string.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GravityMatch.MenuSystem
{
    public class MenuToggle : MenuItem
    {
        bool isActive;
        string onValue;
        string offValue;

        /// <summary>
        /// Cached display string. The Text getter returns this, while base.Text keeps the plain
        /// label.
        /// </summary>
        string textExtended;

        public MenuToggle(string text, string name, string onValue, string offValue)
            : base(text, name)
        {
            this.isActive = false;
            this.onValue = onValue;
            this.offValue = offValue;

            this.BuildText();
        }

        public override void Left()
        {
            base.Left();
            this.isActive = false;
            this.BuildText();
        }

        public override void Right()
        {
            base.Right();
            this.isActive = true;
            this.BuildText();
        }

        public override string Text
        {
            get
            {
                return this.textExtended;
            }
            set
            {
                // Only the label is stored in the base; BuildText then appends the current value.
                base.Text = value;
                this.BuildText();
            }
        }

        public bool On
        {
            get
            {
                return this.isActive;
            }
            set
            {
                this.isActive = value;
                this.BuildText();
            }
        }

        void BuildText()
        {
            // The arrow points toward the other state. For example, label Sound with values On/Off
            // gives "< Sound: On" or "Sound: Off >".
            if (this.isActive)
                this.textExtended = "< " + base.Text + ": " + this.onValue;
            else
                this.textExtended = base.Text + ": " + this.offValue + " >";
        }
    }
}
