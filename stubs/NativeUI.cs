// Small working replacement for the NativeUI menu library, with only what the script calls.
// Menus take their input from GTA.Game's controls and are drawn as text on the console.
using System;
using System.Collections.Generic;
using System.Linq;
using GTA;

namespace NativeUI {
    public class MenuPool {
        private readonly List<UIMenu> _menus = new List<UIMenu>();

        public void Add(UIMenu menu) {
            _menus.Add(menu);
        }

        /// <summary>
        /// Menus visible at the start of the tick take its input, so a menu shown during the tick
        /// takes input from the next one; then every visible menu is drawn.
        /// </summary>
        public void ProcessMenus() {
            foreach (var menu in _menus.Where(m => m.Visible).ToList()) {
                menu.ProcessControls();
            }
            foreach (var menu in _menus.Where(m => m.Visible)) {
                menu.Draw();
            }
        }

        public bool IsAnyMenuOpen() {
            return _menus.Any(m => m.Visible);
        }
    }

    public class UIMenu {
        private readonly string _title;
        private readonly string _subtitle;
        private readonly Dictionary<UIMenuItem, UIMenu> _children = new Dictionary<UIMenuItem, UIMenu>();
        private UIMenu _parent;

        public UIMenu(string title, string subtitle) {
            _title = title;
            _subtitle = subtitle;
            MenuItems = new List<UIMenuItem>();
            InstructionalButtons = new List<InstructionalButton>();
        }

        public List<UIMenuItem> MenuItems { get; private set; }
        public List<InstructionalButton> InstructionalButtons { get; private set; }
        public int CurrentSelection { get; private set; }
        public bool Visible { get; set; }

        public int Size {
            get { return MenuItems.Count; }
        }

        public event Action<UIMenu, UIMenuItem, int> OnItemSelect;
        public event Action<UIMenu, UIMenuListItem, int> OnListChange;
        public event Action<UIMenu> OnMenuClose;

        public void AddItem(UIMenuItem item) {
            MenuItems.Add(item);
        }

        public void Clear() {
            MenuItems.Clear();
            CurrentSelection = 0;
        }

        public void RefreshIndex() {
            CurrentSelection = 0;
        }

        public void AddInstructionalButton(InstructionalButton button) {
            InstructionalButtons.Add(button);
        }

        /// <summary>
        /// Accepting the item hides this menu and shows the child; cancelling in the child comes
        /// back.
        /// </summary>
        public void BindMenuToItem(UIMenu child, UIMenuItem item) {
            _children[item] = child;
            child._parent = this;
        }

        internal void ProcessControls() {
            if (Game.IsControlJustPressed(0, Control.FrontendCancel)) {
                Visible = false;
                if (_parent != null) {
                    _parent.Visible = true;
                }
                else {
                    OnMenuClose?.Invoke(this);
                }
                return;
            }
            if (Size == 0) {
                return;
            }
            var item = MenuItems[CurrentSelection];
            var list = item as UIMenuListItem;
            if (Game.IsControlJustPressed(0, Control.FrontendUp)) {
                CurrentSelection = (CurrentSelection + Size - 1) % Size;
            }
            else if (Game.IsControlJustPressed(0, Control.FrontendDown)) {
                CurrentSelection = (CurrentSelection + 1) % Size;
            }
            else if (list != null && Game.IsControlJustPressed(0, Control.FrontendLeft)) {
                list.Step(-1);
                OnListChange?.Invoke(this, list, list.Index);
            }
            else if (list != null && Game.IsControlJustPressed(0, Control.FrontendRight)) {
                list.Step(1);
                OnListChange?.Invoke(this, list, list.Index);
            }
            else if (Game.IsControlJustPressed(0, Control.FrontendAccept)) {
                UIMenu child;
                if (_children.TryGetValue(item, out child)) {
                    Visible = false;
                    child.Visible = true;
                }
                else {
                    OnItemSelect?.Invoke(this, item, CurrentSelection);
                }
            }
        }

        /// <summary>
        /// Prints the title and subtitle, then each item with "&gt; " before the selected one, then
        /// each instructional button's control and text, all to the console; NativeUI itself
        /// renders the menu on screen.
        /// </summary>
        internal void Draw() {
            Console.WriteLine("[" + _title + "] " + _subtitle);
            for (int i = 0; i < Size; i++) {
                Console.WriteLine((i == CurrentSelection ? "> " : "  ") + MenuItems[i].Describe());
            }
            foreach (var button in InstructionalButtons) {
                Console.WriteLine("(" + button.key + ") " + button.Text);
            }
        }
    }

    public class UIMenuItem {
        public enum BadgeStyle {
            None,
            Star,
            Tick
        }

        private BadgeStyle _leftBadge;
        private BadgeStyle _rightBadge;

        public UIMenuItem(string text) {
            Text = text;
        }

        public string Text { get; private set; }

        public void SetLeftBadge(BadgeStyle badge) {
            _leftBadge = badge;
        }

        public void SetRightBadge(BadgeStyle badge) {
            _rightBadge = badge;
        }

        /// <summary>
        /// The item as drawn: badges in brackets on their side of the text.
        /// </summary>
        internal virtual string Describe() {
            return (_leftBadge == BadgeStyle.None ? "" : "[" + _leftBadge + "] ") + Text
                + (_rightBadge == BadgeStyle.None ? "" : " [" + _rightBadge + "]");
        }
    }

    public class UIMenuListItem : UIMenuItem {
        private readonly List<object> _items;

        public UIMenuListItem(string text, List<object> items, int index) : base(text) {
            _items = items;
            Index = index;
        }

        public int Index { get; set; }

        internal void Step(int by) {
            Index = (Index + by + _items.Count) % _items.Count;
        }

        internal override string Describe() {
            return base.Describe() + " < " + _items[Index] + " >";
        }
    }

    /// <summary>
    /// Here a button only holds a control and text that Draw prints; NativeUI shows these buttons
    /// on screen.
    /// </summary>
    public class InstructionalButton {
        public readonly Control key;

        public InstructionalButton(Control control, string text) {
            key = control;
            Text = text;
        }

        internal string Text { get; private set; }
    }
}
