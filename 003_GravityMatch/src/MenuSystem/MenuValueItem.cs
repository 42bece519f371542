namespace GravityMatch.MenuSystem
{
    abstract public class MenuValueItem : MenuItem //Encapsulates nodes with value behavior properties
    {
        private float value;
        private float minValue;
        private float maxValue;

        public float Value
        {
            get { return value; }
            set
            {
                if (value <= MaxValue && value >= minValue)
                {
                    this.value = value;
                }
            }
        }

        public float MinValue { get { return minValue; } }

        public float MaxValue { get { return maxValue; } }

        public MenuValueItem(string text, string name) : base(text, name)
        {
            minValue = 0.0f;
            maxValue = 10.0f;
            Value = 1.0f;
        }

        public MenuValueItem(string text, string name, float minValue, float maxValue) : base(text, name)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;

            Value = (minValue + maxValue) / 2.0f;
        }
    }
}
