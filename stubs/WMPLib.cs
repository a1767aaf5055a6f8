// Stand-in for Windows Media Player's COM interop (WMPLib): no audio. It keeps the URL, play
// state and volume as a player would and writes each change to the console.
using System;

namespace WMPLib {
    public enum WMPPlayState {
        wmppsUndefined,
        wmppsStopped,
        wmppsPaused,
        wmppsPlaying,
        wmppsBuffering,
        wmppsTransitioning
    }

    public class WindowsMediaPlayer {
        private string _url = "";

        public WindowsMediaPlayer() {
            controls = new Controls(this);
            settings = new Settings();
        }

        public Controls controls { get; private set; }
        public Settings settings { get; private set; }
        public WMPPlayState playState { get; private set; }

        /// <summary>
        /// Setting the URL starts playing it, as the player's autoStart does.
        /// </summary>
        public string URL {
            get { return _url; }
            set {
                _url = value;
                SetState(WMPPlayState.wmppsPlaying);
            }
        }

        internal void SetState(WMPPlayState state) {
            playState = state;
            Console.WriteLine("Player: " + state + " " + _url);
        }
    }

    public class Controls {
        private readonly WindowsMediaPlayer _player;

        internal Controls(WindowsMediaPlayer player) {
            _player = player;
        }

        public void play() {
            if (_player.URL != "") {
                _player.SetState(WMPPlayState.wmppsPlaying);
            }
        }

        public void pause() {
            if (_player.playState == WMPPlayState.wmppsPlaying) {
                _player.SetState(WMPPlayState.wmppsPaused);
            }
        }

        public void stop() {
            if (_player.URL != "") {
                _player.SetState(WMPPlayState.wmppsStopped);
            }
        }
    }

    public class Settings {
        private int _volume = 50;

        public int volume {
            get { return _volume; }
            set {
                _volume = value;
                Console.WriteLine("Player: volume " + value);
            }
        }
    }
}
