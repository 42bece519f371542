/*
 * Checks the menu system by building a base menu whose first item is a Play submenu, then driving
 * it with Up, Down, Left, Right, Action and Back. The Play submenu holds a ticker, a separator, a
 * toggle and a start button. Once Action enters a submenu, the base menu passes later input to it
 * until Back. That is why several tests call the base menu but check the submenu's items. The last
 * three tests drive the value items on their own, checking starting values, clamping at the bounds
 * and the arrows in their texts.
 */
using GravityMatch.MenuSystem;
using Xunit;

namespace GravityMatch.Tests
{
    /// <summary>
    /// The rules the menus rest on (J3): moving, submenus, finding items, and the value items' bounds and texts.
    /// </summary>
    public class MenuTests
    {
        /// <summary>
        /// Returns the base menu and hands back the Play submenu through the out parameter, so
        /// tests can act on either level; play is item 0 of the base menu, then controls and
        /// credits.
        /// </summary>
        private static Menu BuildMenu(out Menu play)
        {
            play = new Menu("Play!", "playMenu", null);
            play.AddItem(new MenuTicker("Map size", "sizeTicker", 300, 800, 100));
            play.AddItem(new MenuSeparator());
            play.AddItem(new MenuToggle("Powerups", "powerupsToggle", "Yes", "No"));
            play.AddItem(new MenuButton("Start!", "start"));

            Menu menu = new Menu("Base", "baseMenu", null);
            menu.AddItem(play);
            menu.AddItem(new MenuButton("Controls", "controls"));
            menu.AddItem(new MenuButton("Credits", "credits"));
            return menu;
        }

        [Fact]
        public void UpAndDownSkipDisabledAndInvisibleItemsAndWrapAround()
        {
            Menu play;
            Menu menu = BuildMenu(out play);
            // With controls hidden, Down from play jumps straight to credits, and a second Down
            // wraps past the end back to play, whose Action returns menuchange and enters the
            // submenu.
            menu.GetItem("controls").Visible = false;

            menu.Down();
            Assert.Equal("credits", menu.Action());
            menu.Down();
            Assert.Equal("menuchange", menu.Action());

            // in the submenu the separator is skipped both ways
            play.Down();
            // play.Down moved from the ticker over the separator to the toggle, and Right sent to
            // the base menu reaches it because the submenu is now active.
            menu.Right();
            Assert.True(((MenuToggle)play.GetItem("powerupsToggle")).On);
            // The first Up goes from the toggle to the ticker; the second wraps from the first
            // item to start.
            play.Up();
            play.Up();
            Assert.Equal("start", menu.Action());
        }

        [Fact]
        public void MoveSelectionStopsWhenNoItemCanBeSelected()
        {
            Menu menu = new Menu("Base", "baseMenu", null);
            menu.AddItem(new MenuSeparator());
            menu.AddItem(new MenuSeparator());

            // With nothing selectable, Down and Up return instead of looping forever, and Action
            // falls back to the string null.
            menu.Down();
            menu.Up();

            Assert.Equal("null", menu.Action());
        }

        [Fact]
        public void ActionEntersTheSubmenuWhichTakesTheInputUntilBack()
        {
            Menu play;
            Menu menu = BuildMenu(out play);

            Assert.Equal("menuchange", menu.Action());
            // The submenu is active, so Right steps its ticker from 300 to 400, and Up wraps from
            // the ticker to start.
            menu.Right();
            Assert.Equal(400, ((MenuValueItem)play.GetItem("sizeTicker")).Value);
            menu.Up();
            Assert.Equal("start", menu.Action());

            menu.Back();
            menu.Down();
            Assert.Equal("controls", menu.Action());

            // Back on the top menu has nowhere to go
            menu.Back();
            Assert.Equal("controls", menu.Action());
        }

        [Fact]
        public void LeftAndRightDoNothingOnADisabledItem()
        {
            Menu play;
            BuildMenu(out play);
            play.GetItem("sizeTicker").Enabled = false;

            play.Right();

            Assert.Equal(300, ((MenuValueItem)play.GetItem("sizeTicker")).Value);
        }

        [Fact]
        public void GetItemFindsByNameOrIndexAndReturnsNullOtherwise()
        {
            Menu play;
            Menu menu = BuildMenu(out play);

            // Lookup covers only the menu's own items: start lives inside the submenu and is not
            // found, and index 3 is past the three items 0 to 2.
            Assert.Same(play, menu.GetItem("playMenu"));
            Assert.Same(play, menu.GetItem(0));
            Assert.Null(menu.GetItem("start"));
            Assert.Null(menu.GetItem(3));
        }

        [Fact]
        public void RemovingTheSelectedLastItemSelectsTheFirst()
        {
            Menu play;
            Menu menu = BuildMenu(out play);
            // Up from the first item wraps to credits, the last; after it is removed, the
            // selection falls to play at index 0, seen through its menuchange action.
            menu.Up();

            menu.RemoveItem("credits");

            Assert.Equal("menuchange", menu.Action());
        }

        [Fact]
        public void TickerStartsAtItsMinimumAndStepsWithinItsBounds()
        {
            // Arguments are label, name, minimum 5, maximum 100 and step 5; the text shows a left
            // arrow only when Left can lower the value and a right arrow only when Right can raise
            // it.
            MenuTicker ticker = new MenuTicker("Score limit", "scoreTicker", 5, 100, 5);
            Assert.Equal(5, ticker.Value);
            Assert.Equal("Score limit: 5 >", ticker.Text);

            ticker.Left();
            Assert.Equal(5, ticker.Value);

            ticker.Right();
            Assert.Equal("< Score limit: 10 >", ticker.Text);

            // Thirty steps from 10 would reach 160, so the value is held at 100 and the right
            // arrow disappears.
            for (int i = 0; i < 30; i++)
            {
                ticker.Right();
            }
            Assert.Equal(100, ticker.Value);
            Assert.Equal("< Score limit: 100", ticker.Text);
        }

        [Fact]
        public void TextOptionsStepThroughTheirOptionsWithinBounds()
        {
            MenuTextOptions options = new MenuTextOptions("Game mode", "gamemodeOption", new string[] { "Deathmatch", "Last-man-standing", "Survival" });
            Assert.Equal(0, options.Value);
            Assert.Equal("Game mode: Deathmatch >", options.Text);

            options.Left();
            Assert.Equal(0, options.Value);

            options.Right();
            Assert.Equal("< Game mode: Last-man-standing >", options.Text);
            options.Right();
            options.Right();
            Assert.Equal(2, options.Value);
            Assert.Equal("< Game mode: Survival", options.Text);
        }

        [Fact]
        public void ToggleIsOnToTheRightAndOffToTheLeft()
        {
            // The toggle starts off and shows its off text; the single arrow points to the side
            // that would change it.
            MenuToggle toggle = new MenuToggle("Asteroid belt", "stroidBeltToggle", "Yes", "No");
            Assert.Equal("Asteroid belt: No >", toggle.Text);

            toggle.Right();
            Assert.True(toggle.On);
            Assert.Equal("< Asteroid belt: Yes", toggle.Text);

            toggle.Left();
            Assert.False(toggle.On);
            Assert.Equal("Asteroid belt: No >", toggle.Text);
        }
    }
}
