/*
 * Builds a menu entry that steps through a fixed list of named choices. Value indexes the list,
 * and each change rebuilds a label with arrows showing which directions are still available.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;



namespace GravityMatch.MenuSystem
{
    public class MenuTextOptions : MenuValueItem
    {
        private string[] options;
        private string textExtended;

        /// <summary>
        /// The base range is 0 to options.Length - 1, so Value is always used directly as an array
        /// index.
        /// </summary>
        public MenuTextOptions(string text, string name, string[] options)
            : base(text, name, 0, options.Length - 1)
        {
            // An empty array would give a range of 0 to -1 with nothing to show.
            if (options.Length < 1)
            {
                throw new ArgumentException();
            }

            this.options = options;

            BuildText();
        }

        public override void Left()
        {
            base.Left();
            Value--;
            BuildText();
        }

        public override void Right()
        {
            base.Right();
            Value++;
            BuildText();
        }

        /// <summary>
        /// For three options at Value 1 this gives "&lt; Text: opt &gt;". At the minimum only "
        /// &gt;" appears and at the maximum only "&lt; ". A single option matches the first branch
        /// because min equals max.
        /// </summary>
        private void BuildText()
        {
            if (Value == MinValue)
            {
                textExtended = base.Text + ": " + options[(int)Value] + " >";
            }
            else if (Value == MaxValue)
            {
                textExtended = "< " + base.Text + ": " + options[(int)Value];
            }
            else
            {
                textExtended = "< " + base.Text + ": " + options[(int)Value] + " >";
            }
        }

        /// <summary>
        /// Reads return the decorated label, while writes store the plain text in the base and
        /// rebuild the decoration.
        /// </summary>
        public override string Text
        {
            get { return textExtended; }
            set { base.Text = value; BuildText(); }
        }
    }
}
