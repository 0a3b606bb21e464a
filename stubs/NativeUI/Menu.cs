// Plain stand-in for the NativeUI menu library: menus driven by the game's frontend controls and
// drawn as one console line each.
using System.Collections.Generic;
using System.Linq;
using GTA;

namespace NativeUI
{
    public class UIMenuItem
    {
        public UIMenuItem(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }

    public delegate void ItemSelectEvent(UIMenu sender, UIMenuItem selectedItem, int index);

    public class UIMenu
    {
        private readonly List<UIMenuItem> _items = new List<UIMenuItem>();
        private readonly string _title;
        private readonly string _subtitle;

        public UIMenu(string title, string subtitle)
        {
            _title = title;
            _subtitle = subtitle;
        }

        public event ItemSelectEvent OnItemSelect;

        public bool Visible { get; set; }

        /// <summary>
        /// The highlighted item.
        /// </summary>
        internal int Index { get; set; }

        public void AddItem(UIMenuItem item)
        {
            _items.Add(item);
        }

        /// <summary>
        /// Moves the highlight (wrapping round), selects the highlighted item, then draws the menu.
        /// </summary>
        internal void Process()
        {
            if (Game.IsControlJustPressed(0, Control.FrontendUp))
            {
                Index = (Index + _items.Count - 1) % _items.Count;
            }
            if (Game.IsControlJustPressed(0, Control.FrontendDown))
            {
                Index = (Index + 1) % _items.Count;
            }
            if (Game.IsControlJustPressed(0, Control.FrontendAccept))
            {
                OnItemSelect?.Invoke(this, _items[Index], Index);
            }
            System.Console.WriteLine($"Menu: {_title} - {_subtitle}: " + string.Join(" | ", _items.Select((item, i) => (i == Index ? "> " : "") + item.Text)));
        }
    }

    public class MenuPool
    {
        private readonly List<UIMenu> _menus = new List<UIMenu>();

        public void Add(UIMenu menu)
        {
            _menus.Add(menu);
        }

        /// <summary>
        /// Highlights each menu's first item.
        /// </summary>
        public void RefreshIndex()
        {
            _menus.ForEach(menu => menu.Index = 0);
        }

        public void ProcessMenus()
        {
            foreach (UIMenu menu in _menus.Where(m => m.Visible))
            {
                menu.Process();
            }
        }
    }
}
