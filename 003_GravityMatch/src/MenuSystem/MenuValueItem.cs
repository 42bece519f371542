/*
 * Base for menu entries that hold a float kept between a minimum and a maximum, with every write
 * through Value clamped.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;


namespace GravityMatch.MenuSystem
{
    public abstract class MenuValueItem : MenuItem
    {
        private float value = 0;
        private float minValue;
        private float maxValue;

        /// <summary>
        /// Without bounds the range is the whole float range, so the value stays 0 until changed.
        /// </summary>
        public MenuValueItem(string text, string name)
            : base(text, name)
        {
            minValue = float.MinValue;
            maxValue = float.MaxValue;
        }

        public MenuValueItem(string text, string name, float minValue, float maxValue)
            :base (text, name)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;

            // Clamps the starting 0 into range, e.g. bounds 5 to 10 start the value at 5.
            ClampValue();
        }

        private void ClampValue()
        {
            if (Value < minValue) Value = minValue;
            else if (Value > maxValue) Value = maxValue;
        }

        public virtual float Value
        {
            get { return value; }
            // The value is stored and then clamped. ClampValue writes back through this setter,
            // and the nested call stops because the value is then in range.
            set { this.value = value; ClampValue(); }
        }

        public float MinValue
        {
            get { return minValue; }
        }

        public float MaxValue
        {
            get { return maxValue; }
        }
    }
}
