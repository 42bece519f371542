/*
 * A menu entry whose Left and Right step a clamped number down or up by a fixed increment and show
 * it beside the label.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GravityMatch.MenuSystem
{
    public class MenuTicker : MenuValueItem
    {
        private float increment;
        private string textExtended;

        public MenuTicker(string text, string name)
            : base(text, name)
        {
            increment = 1;
            // The base constructor sets the raw text without the Text override, so the displayed
            // text must be built here or Text would return null.
            BuildText();
        }

        public MenuTicker(string text, string name, float minValue, float maxValue, float increment)
            : base(text, name, minValue, maxValue)
        {
            this.increment = increment;
            BuildText();
        }

        public override void Left()
        {
            base.Left();
            // The Value setter clamps, so stepping past an end leaves the value at that end.
            Value -= increment;
            BuildText();
            return;
        }

        public override void Right()
        {
            base.Right();
            Value += increment;
            BuildText();
            return;
        }

        /// <summary>
        /// Arrows show which way the value can still move. With label "Speed", range 0 to 10: value
        /// 0 gives "Speed: 0 &gt;", value 10 gives "&lt; Speed: 10", and values between get both
        /// arrows. If the min equals the max, only the right arrow shows.
        /// </summary>
        private void BuildText()
        {
            if (Value == MinValue)
            {
                textExtended = base.Text + ": " + Value.ToString() + " >";
                return;
            }

            if (Value == MaxValue)
            {
                textExtended = "< " + base.Text + ": " + Value.ToString();
                return;
            }

            textExtended = "< " + base.Text + ": " + Value.ToString() + " >";
        }

        /// <summary>
        /// Reading Text gives the decorated string; setting it replaces the raw label and rebuilds.
        /// </summary>
        public override string Text
        {
            get
            {
                return textExtended;
            }
            set
            {
                base.Text = value;
                BuildText();
                return;
            }
        }
    }
}
