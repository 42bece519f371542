/*
 * Keeps a tree of menu entries and routes input to whichever menu has focus. A menu either holds
 * focus itself (activeChild is this) or forwards Up, Down, Left, Right, Action, Back and Draw to
 * its activeChild. Calls made on the root therefore walk down the chain to the focused menu.
 * Choosing an entry whose exact type is Menu moves focus into it and returns "menuchange". Back on
 * the focused menu hands focus to the parent that AddItem recorded. Other entries handle Left,
 * Right and Action themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GravityMatch.MenuSystem
{
    class Menu : MenuItem
    {

        private SpriteFont font;
        private Color color;
        private Color selectedColor;
        private float selectedScale;
        private float selectedItemOffsetX;
        private float lineSpacing;
        private float itemOffsetX;
        /// <summary>
        /// Index of the highlighted entry in menuItems: within 0 to Count - 1 while the list is
        /// non-empty, and 0 when it is empty.
        /// </summary>
        private int selectedItem;

        /// <summary>
        /// The menu that receives input: this menu when it has focus, otherwise the child it
        /// opened, which may forward further.
        /// </summary>
        private Menu activeChild;

        /// <summary>
        /// Set by AddItem; null for a root, which Back then leaves as it is.
        /// </summary>
        private Menu parent;

        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        public Color SelectedColor
        {
            get { return selectedColor; }
            set { selectedColor = value; }
        }

        public float SelectedScale
        {
            get { return selectedScale; }
            set { selectedScale = value; }
        }

        public float LineSpacing
        {
            get { return lineSpacing; }
            set { lineSpacing = value; }
        }

        public float ItemStairOffset
        {
            get { return itemOffsetX; }
            set { itemOffsetX = value; }
        }

        public float SelectedHorizontalOffset
        {
            get { return selectedItemOffsetX; }
            set { selectedItemOffsetX = value; }
        }

        private List<MenuItem> menuItems = new List<MenuItem>();

        public Menu(string text, string name, SpriteFont font)
            : base(text, name)
        {
            color = Color.White;
            selectedScale = 1.0f;
            selectedColor = Color.Black;
            lineSpacing = 1.0f;
            itemOffsetX = 0.0f;

            this.font = font;
            // A new menu starts focused on itself.
            activeChild = this;
        }

        public void Up()
        {
            // Only the focused menu moves its selection; -1 moves up and wraps from the first
            // entry to the last.
            if (activeChild == this)
            {
                MoveSelection(-1);
            }
            else
            {
                this.activeChild.Up();
            }
        }

        public void Down()
        {
            if (activeChild == this)
            {
                MoveSelection(+1);
            }
            else
            {
                this.activeChild.Down();
            }
        }

        private void MoveSelection(int steps)
        {
            // Steps until it lands on an entry that is both enabled and visible. failSafe stops
            // after Count steps, so an empty list breaks before any indexing, and three entries
            // that are all disabled end on the starting entry after three steps.
            int failSafe = 0;
            do
            {
                if (failSafe++ == menuItems.Count)
                {
                    break;
                }
                selectedItem += steps;
                ClampMenuSelection();

            } while (menuItems[selectedItem].Enabled == false
                        || menuItems[selectedItem].Visible == false);
        }

        /// <summary>
        /// Wraps a single step past either end: -1 becomes the last index and Count becomes 0, e.g.
        /// moving down from entry 2 of 3 lands on 0. MoveSelection and RemoveItem only ever leave
        /// selectedItem one position past either end.
        /// </summary>
        private void ClampMenuSelection()
        {
            if (menuItems.Count == 0)
            {
                selectedItem = 0;
                return;
            }

            if (selectedItem < 0)
            {
                selectedItem = menuItems.Count - 1;
                return;
            }

            if (selectedItem == menuItems.Count)
            {
                selectedItem = 0;
                return;
            }
        }

        public override void Right()
        {
            // With focus, Left and Right reach the selected entry only if it is enabled; an empty
            // menu ignores them.
            if (this.activeChild == this &&
                menuItems.Count > 0)
            {
                if (menuItems[selectedItem].Enabled == true)
                {
                    menuItems[selectedItem].Right();
                }
            }
            else
            {
                activeChild.Right();
            }
        }

        public override void Left()
        {
            if (activeChild == this
                && menuItems.Count > 0)
            {
                if (menuItems[selectedItem].Enabled)
                {
                    menuItems[selectedItem].Left();
                }
            }
            else
            {
                activeChild.Left();
            }
        }

        public override string Action()
        {
            if (activeChild == this)
            {
                return PerformAction();
            }
            else
            {
                return activeChild.Action();
            }
        }

        /// <summary>
        /// The type test is exact, so only plain Menu entries open as submenus; any other entry
        /// performs its own Action. The text "null" means nothing happened.
        /// </summary>
        private string PerformAction()
        {
            if (menuItems.Count > 0 && menuItems[selectedItem].Enabled == true)
            {
                if (menuItems[selectedItem].GetType() == typeof(Menu))
                {
                    activeChild = (Menu)menuItems[selectedItem];
                    return "menuchange";
                }
                else
                {
                    return menuItems[selectedItem].Action();
                }
            }

            return "null";
        }

        /// <summary>
        /// The focused menu asks its parent to take focus back, which drops the chain below the
        /// parent.
        /// </summary>
        public void Back()
        {
            if (activeChild == this)
            {
                if (parent != null)
                {
                    parent.GetFocus();
                }
            }
            else
            {
                activeChild.Back();
            }
        }

        private void GetFocus()
        {
            activeChild = this;
        }

        /// <summary>
        /// Records this menu as the parent of an added submenu so Back can return here; the
        /// exact-type test matches PerformAction.
        /// </summary>
        public void AddItem(MenuItem item)
        {
            menuItems.Add(item);

            if (item.GetType() == typeof(Menu))
            {
                Menu subMenu = (Menu)item;
                subMenu.parent = this;
            }
        }

        public void RemoveItem(int index)
        {
            // Out-of-range indices are ignored, including the -1 that an unknown name produces.
            // Removing the selected last entry wraps the selection to 0.
            if (index > -1 && index < menuItems.Count)
            {
                menuItems.RemoveAt(index);
                ClampMenuSelection();
            }
        }

        public void RemoveItem(string name)
        {
            RemoveItem(NameToIndex(name));
        }

        public MenuItem GetItem(int index)
        {
            if (index > -1 && index < menuItems.Count)
            {
                return menuItems[index];
            }

            return null;
        }

        public MenuItem GetItem(string name)
        {
            return GetItem(NameToIndex(name));
        }

        /// <summary>
        /// Linear search by Name where the first match wins; -1 when absent, which GetItem turns
        /// into null.
        /// </summary>
        private int NameToIndex(string name)
        {

            for (int i = 0; i < menuItems.Count; i++)
            {
                if (menuItems[i].Name.Equals(name))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Only the focused menu draws, so a parent draws nothing while a submenu is open.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Vector2 position)
        {
            if (this.activeChild == this)
            {
                //Draw this menu.
                PerformDraw(spriteBatch, position);
            }
            else
            {
                //Draw submenu.
                activeChild.Draw(spriteBatch, position);
            }
        }

        /// <summary>
        /// Lays out the visible entries top to bottom. Each advance is twice lineSpacing plus the
        /// measured text height, scaled for the selected entry, and each visible entry shifts later
        /// entries right by itemOffsetX.
        /// </summary>
        private void PerformDraw(SpriteBatch spriteBatch, Vector2 position)
        {
            Vector2 drawPosition = position;

            foreach (MenuItem item in menuItems)
            {
                if (item.Visible == true)
                {
                    // The selected entry is nudged right only for its own draw; the offset is
                    // undone so later entries are unaffected.
                    if (menuItems[selectedItem] == item)
                    {
                        drawPosition.X += selectedItemOffsetX;

                        spriteBatch.DrawString(font, item.Text, drawPosition, selectedColor,
                                                0.0f, Vector2.Zero, selectedScale, SpriteEffects.None, 0);

                        drawPosition.X -= selectedItemOffsetX;

                        drawPosition.Y += 2.0f * lineSpacing + font.MeasureString(item.Text).Y * selectedScale;
                    }
                    else
                    {
                        // Unselected disabled entries draw gray.
                        spriteBatch.DrawString(font, item.Text, drawPosition, item.Enabled ? color : Color.Gray);

                        drawPosition.Y += 2.0f * lineSpacing + font.MeasureString(item.Text).Y;
                    }

                    drawPosition.X += itemOffsetX;
                }
            }
        }
    }
}
