/*
 * Lists the screens the game can be in: the intro, the menu, gameplay, and the instructions,
 * credits and controls pages.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Valvilix.SelveTro.TelriDex;

namespace GravityMatch
{
    public enum GameState
    {
        Intro,
        Menu,
        Game,
        Instructions,
        Credits,
        Controls
    }
}
