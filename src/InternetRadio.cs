/*
 * Runs an in-game radio player: a menu tree lets the player pick stations from RadioList, keep
 * favourites and set the volume, while a Windows Media Player instance streams the chosen URL. The
 * constructor loads stations, favourites and volume from RadioList before it builds the three
 * menus, because each menu is filled from those lists. Menu events start, pause or stop playback
 * and move the tick badge to the playing item. OnTick drives menu handling, buffering notices, the
 * favourite toggle, the open shortcut, and pausing the audio with the game pause key.
 * IsManuallyPaused and _pausedCalled are shared between the events and OnTick to decide when a
 * paused stream may resume on its own.
 */
using System;
using System.Collections.Generic;
using GTA;
using NativeUI;
using WMPLib;
using System.Linq;
using System.Windows.Forms;
namespace InternetRadio {
    public class InternetRadio : Script {
        private UIMenu _mainMenu;
        private UIMenu _radioList;
        private UIMenu _favoritesMenu;

        /// <summary>
        /// True after the Pause or Stop item, so OnTick will not resume a stream the player paused;
        /// it is cleared when a new URL starts or when the game pause key pauses playback.
        /// </summary>
        private bool IsManuallyPaused = false;

        /// <summary>
        /// Item that carries the tick badge, from either the station list or the favourites menu;
        /// its badge is cleared before another item gets it.
        /// </summary>
        private UIMenuItem _currentlyPlaying;
        /// <summary>
        /// Set when the game pause key pauses the audio; OnTick blocks the automatic resume until
        /// _currentTick passes 15, then clears both.
        /// </summary>
        private bool _pausedCalled;
        private int _currentTick;


        // Audio playing is handled with Windows Media Player. (.dll is required)
        WindowsMediaPlayer musicPlayer = new WindowsMediaPlayer();

        private MenuPool _menuPool = new MenuPool();

        public InternetRadio() {
            Tick += OnTick;
            KeyDown += OnKeyDown;

            // Stations and favourites must be loaded before the menus are built, since each menu
            // is filled from those lists here.
            RadioList.LoadList();
            RadioList.LoadFavorites();
            InitialiseMainMenu();
            InitialiseRadioList();
            InitialiseFavoritesMenu();
        }

        private void InitialiseMainMenu() {
            _mainMenu = new UIMenu("Internet Radio", "~b~CONTROLS");
            _menuPool.Add(_mainMenu);

            _mainMenu.AddItem(new UIMenuItem("Radio List"));
            _mainMenu.AddItem(new UIMenuItem("Favorites"));
            _mainMenu.AddItem(new UIMenuItem("Play"));
            _mainMenu.AddItem(new UIMenuItem("Pause"));
            _mainMenu.AddItem(new UIMenuItem("Stop"));
            // Entry i (zero-based) stands for volume i + 1, so the list covers 1 to 100 and the
            // default index 99 means 100.
            var vol = new List<dynamic>();
            for (int i = 1; i <= 100; i++) {
                vol.Add(" " + i);
            }
            _mainMenu.AddItem(new UIMenuListItem("Volume", vol, 99));

            _mainMenu.RefreshIndex();

            _mainMenu.OnListChange += OnListChangeEvent;
            _mainMenu.OnItemSelect += OnItemSelectEvent;
            // A saved volume of 40 gives index 39, which shows " 40"; MenuItems[5] is the Volume
            // entry, the sixth item added above.
            var savedVolume = RadioList.LoadVolume();
            musicPlayer.settings.volume = savedVolume;
            ((UIMenuListItem) _mainMenu.MenuItems[5]).Index = savedVolume - 1;
        }

        private void InitialiseRadioList() {
            _radioList = new UIMenu("Internet Radio", "~b~RADIO LIST");
            _menuPool.Add(_radioList);

            // Items are added in List order, so a selected index maps straight back to
            // RadioList.List in OnRadioSelectEvent; a star marks stations whose URL is a
            // favourite.
            foreach (var radio in RadioList.List) {
                UIMenuItem item = new UIMenuItem(radio.Item1);
                if (RadioList.Favorites.Contains(radio.Item2)) {
                    item.SetLeftBadge(UIMenuItem.BadgeStyle.Star);
                }
                _radioList.AddItem(item);
            }
            _radioList.RefreshIndex();

            // Selecting the first main-menu item opens this list through the binding, which is why
            // OnItemSelectEvent has no case 0.
            _mainMenu.BindMenuToItem(_radioList, _mainMenu.MenuItems[0]);

            // OnTick reads the key of this first instructional button to toggle favourites, so
            // this button must stay at index 0.
            _radioList.AddInstructionalButton(new InstructionalButton(GTA.Control.Jump, "Favorite"));
            _radioList.OnItemSelect += OnRadioSelectEvent;
        }

        private void InitialiseFavoritesMenu() {
            _favoritesMenu = new UIMenu("Internet Radio", "~y~FAVORITES");
            _menuPool.Add(_favoritesMenu);

            foreach (var url in RadioList.Favorites) {
                Tuple<string, string> radio = RadioList.List.FirstOrDefault(k => k.Item2 == url);
                if (radio != null) {
                    _favoritesMenu.AddItem(new UIMenuItem(radio.Item1));
                }
            }
            _favoritesMenu.RefreshIndex();

            _favoritesMenu.OnItemSelect += OnFavoriteSelectEvent;
            _favoritesMenu.OnMenuClose += OnFavClose;
        }

        #region Events

        /// <summary>
        /// The favourites menu is opened by hiding the main menu rather than through a binding, so
        /// closing it has to show the main menu again.
        /// </summary>
        void OnFavClose(UIMenu sender) {
            _mainMenu.Visible = true;
        }

        /// <summary>
        /// Rebuilds the favourites menu from scratch after a toggle; a newly added favourite is
        /// appended and so appears last.
        /// </summary>
        void UpdateFavoritesMenu() {
            _favoritesMenu.Clear();
            foreach (var url in RadioList.Favorites) {
                Tuple<string, string> radio = RadioList.List.FirstOrDefault(k => k.Item2 == url);
                if (radio != null) {
                    _favoritesMenu.AddItem(new UIMenuItem(radio.Item1));
                }
            }
            _favoritesMenu.RefreshIndex();
        }

        public void OnFavoriteSelectEvent(UIMenu sender, UIMenuItem item, int index) {
            musicPlayer.controls.stop();
            // The favourites menu is built from Favorites in order, skipping URLs not in List, so
            // index counts only the favourites that are known stations.
            PlaySongFromUrl(RadioList.Favorites.Where(url => RadioList.List.Any(k => k.Item2 == url)).ElementAt(index));

            // The tick badge moves from the previous item to the selected one, even when the two
            // items are in different menus.
            if (_currentlyPlaying != null) {
                _currentlyPlaying.SetRightBadge(UIMenuItem.BadgeStyle.None);
            }
            item.SetRightBadge(UIMenuItem.BadgeStyle.Tick);
            _currentlyPlaying = item;
        }

        public void OnRadioSelectEvent(UIMenu sender, UIMenuItem item, int index) {
            musicPlayer.controls.stop();
            // index is the position in the station list menu, which follows RadioList.List order.
            PlaySongFromUrl(RadioList.List[index].Item2);

            if (_currentlyPlaying != null) {
                _currentlyPlaying.SetRightBadge(UIMenuItem.BadgeStyle.None);
            }
            item.SetRightBadge(UIMenuItem.BadgeStyle.Tick);
            _currentlyPlaying = item;
        }

        public void OnItemSelectEvent(UIMenu sender, UIMenuItem item, int index) {
            switch (index)
            {
                case 1:
                    // Size 0 means no favourite URL matched a known station, so the menu is not
                    // opened.
                    if (_favoritesMenu.Size > 0) {
                        _mainMenu.Visible = false;
                        _favoritesMenu.Visible = true;
                    }
                    else {
                        UI.Notify("You have no favorites.");
                    }
                    break;
                case 2:
                    // Play does not clear IsManuallyPaused; it resumes whatever URL is already
                    // loaded.
                    musicPlayer.controls.play();
                    break;
                case 3:
                    musicPlayer.controls.pause();
                    IsManuallyPaused = true;
                    break;
                case 4:
                    // Stop leaves the player stopped rather than paused, so the resume check in
                    // OnTick does not restart it.
                    musicPlayer.controls.stop();
                    IsManuallyPaused = true;
                    break;
            }
        }

        public void OnListChangeEvent(UIMenu sender, UIMenuListItem list, int index) {
            // Index 0 gives volume 1, so the menu never sets zero; the same value is written to
            // disk on every change.
            musicPlayer.settings.volume = index +  1;
            RadioList.SaveVolume(index+1);
        }

        #endregion
        #region Methods

        public void PlaySongFromUrl(string url) {
            musicPlayer.URL = url;
            IsManuallyPaused = false;
        }

        #endregion

        public void OnTick(object sender, EventArgs e) {
            _menuPool.ProcessMenus();

            #region On-Screen Notification
            if (musicPlayer.playState == WMPPlayState.wmppsBuffering) {
                // The 10 ms subtitle is shown again on every tick while the state lasts, so it
                // disappears soon after buffering ends.
                UI.ShowSubtitle("[ ~b~Radio buffering~w~ ]", 10);
            }
            if (musicPlayer.playState == WMPPlayState.wmppsTransitioning) {
                UI.ShowSubtitle("[ ~y~Radio transitioning~w~ ]", 10);
            }
            #endregion
            #region Tick Management

            // Adds a delay of 15 ticks between the game detecting the user pausing, and possibly (incorrectly) calling the unpause again
            if (_pausedCalled) {
                // The window lasts 16 ticks, because the count resets once it reaches 16.
                _currentTick++;
                if (_currentTick > 15) {
                    _currentTick = 0;
                    _pausedCalled = false;
                }
            }

            #endregion
            #region Pause and Resume Logic

            // Only a playing stream with no menu open is paused; IsManuallyPaused is cleared so
            // that the stream resumes once the game is unpaused.
            if ((Game.IsControlJustPressed(0, GTA.Control.FrontendPause) || Game.IsControlJustPressed(0, GTA.Control.FrontendPauseAlternate)) && musicPlayer.playState == WMPPlayState.wmppsPlaying && !_menuPool.IsAnyMenuOpen()) {
                musicPlayer.controls.pause();
                IsManuallyPaused = false;
                _pausedCalled = true;
            }

            // A paused stream resumes while the game is running, unless the player paused it or
            // the window after the pause key is still open.
            if (!Game.IsPaused) {
                if (musicPlayer.playState == WMPPlayState.wmppsPaused) {
                    if (!IsManuallyPaused && !_pausedCalled) {
                        musicPlayer.controls.play();
                    }
                }
            }

            #endregion
            #region Favorite Toggle KeyDown

            // The station is found by its display name, so if two stations share a name, the URL
            // of the first one is toggled.
            if (Game.IsControlJustPressed(0, _radioList.InstructionalButtons[0].key) && _radioList.Visible) {
                var currentRadioName = _radioList.MenuItems[_radioList.CurrentSelection].Text;
                Tuple<string, string> radio = RadioList.List.FirstOrDefault(k => k.Item1 == currentRadioName);
                if (radio != null) {
                    string url = radio.Item2;
                    if (RadioList.Favorites.Contains(url)) {
                        // Remove drops the first matching URL; the favourites menu, the star badge
                        // and the file are all updated so they stay in step with Favorites.
                        RadioList.Favorites.Remove(url);
                        UpdateFavoritesMenu();
                        _radioList.MenuItems[_radioList.CurrentSelection].SetLeftBadge(UIMenuItem.BadgeStyle.None);
                        RadioList.WriteFavorites();
                    }
                    else {
                        RadioList.Favorites.Add(url);
                        UpdateFavoritesMenu();
                        _radioList.MenuItems[_radioList.CurrentSelection].SetLeftBadge(UIMenuItem.BadgeStyle.Star);
                        RadioList.WriteFavorites();
                    }
                }
            }
            #endregion
            #region KeyDown to Open Menu

            // Opens with the duck control while weapon select is held; since no menu may be open,
            // this toggle only ever shows the main menu.
            if (Game.IsControlJustPressed(0, GTA.Control.VehicleDuck) && Game.IsControlPressed(0, GTA.Control.SelectWeapon) && !_menuPool.IsAnyMenuOpen()) {
                _mainMenu.Visible = !_mainMenu.Visible;
            }
            #endregion
        }

        /// <summary>
        /// Does nothing, since all input is polled in OnTick.
        /// </summary>
        public void OnKeyDown(object sender, KeyEventArgs e) {

        }
    }
}
