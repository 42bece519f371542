/*
 * Holds a key paired with a required hold duration in milliseconds, both set once at construction.
 */
using Microsoft.Xna.Framework.Input;

namespace GarviVo.Containers
{
    class HeldListItem
    {
        private Keys _key;
        private int _msToHold;
        private int _msHeld;

        public HeldListItem(Keys key, int msToHold)
        {
            _key = key;
            _msToHold = msToHold;
        }
    }
}
