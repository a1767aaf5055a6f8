using System;
using System.IO;
using System.Reflection;
using GTA;
using InternetRadio;
using WMPLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace InternetRadio.Tests {
    /// <summary>
    /// Each test starts the script in a new working directory, as the host does in a game folder,
    /// and drives it one tick at a time through the host.
    /// </summary>
    public class RadioTests : IDisposable {
        private const string Stations = "scripts\\RadioStations.ini";
        private const string Favorites = "scripts\\FavoriteRadioStations.ini";
        /// <summary>
        /// Captured before the constructor changes them, so Dispose can put the process back for
        /// the next test.
        /// </summary>
        private readonly string _oldDirectory = Environment.CurrentDirectory;
        private readonly TextWriter _oldOut = Console.Out;
        private InternetRadio _script;

        public RadioTests() {
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            Environment.CurrentDirectory = dir;
            // Game.IsPaused is static and the host toggles it, so a test that ends paused would
            // otherwise start the next one paused.
            Game.IsPaused = false;
        }

        public void Dispose() {
            Console.SetOut(_oldOut);
            Environment.CurrentDirectory = _oldDirectory;
        }

        /// <summary>
        /// A null stations text leaves the file unwritten, so the script must write its own list.
        /// Each line is name~url; the default gives stations A, B and C with URLs ua, ub and uc.
        /// </summary>
        private void Start(string stations = "A~ua\nB~ub\nC~uc") {
            if (stations != null) {
                File.WriteAllText(Stations, stations);
            }
            // RadioList keeps these lists in static fields; without clearing them, a second Start
            // in one test, or a later test, would see earlier entries.
            RadioList.List.Clear();
            RadioList.Favorites.Clear();
            // Whatever the constructor writes to the console goes to a writer that is thrown away.
            Console.SetOut(new StringWriter());
            _script = new InternetRadio();
        }

        /// <summary>
        /// One tick with the controls on the line pressed; returns what the console showed.
        /// </summary>
        private string Tick(string line = "") {
            var output = new StringWriter();
            Console.SetOut(output);
            ScriptHost.Step(new Script[] { _script }, line);
            // Console.WriteLine ends lines with the platform newline, so carriage returns are
            // removed and the assertions can use \n alone.
            return output.ToString().Replace("\r", "");
        }

        /// <summary>
        /// One tick per line with the output dropped; an empty line is a tick with nothing pressed.
        /// </summary>
        private void Keys(params string[] lines) {
            foreach (var line in lines) {
                Tick(line);
            }
        }

        /// <summary>
        /// The script keeps its player in a private field, so it is read by reflection; renaming
        /// that field breaks every test that uses this.
        /// </summary>
        private WindowsMediaPlayer Player {
            get {
                return (WindowsMediaPlayer) typeof(InternetRadio)
                    .GetField("musicPlayer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_script);
            }
        }

        [Fact]
        public void StartWritesOutAndLoadsTheBuiltInList() {
            // With no station file present, the script writes its built-in list and loads one
            // entry per written line.
            Start(null);
            Assert.True(File.Exists(Stations));
            Assert.NotEmpty(RadioList.List);
            Assert.Equal(File.ReadAllLines(Stations).Length, RadioList.List.Count);
            Assert.All(RadioList.List, radio => Assert.StartsWith("http", radio.Item2));
        }

        [Fact]
        public void StartSkipsBlankLinesAndLinesWithoutTilde() {
            Start("A~ua\n\nB~ub\nno tilde\nC~uc");
            Assert.Equal(new[] { "ua", "ub", "uc" }, RadioList.List.ConvertAll(k => k.Item2));
        }

        [Fact]
        public void MainMenuOpensWithItsItems() {
            Start();
            // VehicleDuck alone does not open the menu; it opens only when pressed together with
            // SelectWeapon.
            Tick("VehicleDuck");
            Assert.DoesNotContain("Radio List", Tick());
            // The two ticks are joined because a menu shown during a tick may be drawn on that
            // tick or on the next.
            var shown = Tick("SelectWeapon VehicleDuck") + Tick();
            Assert.Contains("> Radio List\n  Favorites\n  Play\n  Pause\n  Stop\n  Volume <  100 >\n", shown);
        }

        [Fact]
        public void ChosenStationPlaysAndTakesTheTick() {
            Start();
            // Opens the menu, enters the radio list, plays A, then moves to B; choosing B moves
            // the right Tick badge from A to B.
            Keys("SelectWeapon VehicleDuck", "FrontendAccept", "FrontendAccept", "FrontendDown");
            var shown = Tick("FrontendAccept");
            Assert.Equal("ub", Player.URL);
            Assert.Equal(WMPPlayState.wmppsPlaying, Player.playState);
            Assert.Contains("  A\n> B [Tick]\n  C\n", shown);
        }

        [Fact]
        public void JumpTogglesTheFavorite() {
            Start();
            // Jump on the selected B writes its URL to the favorites file and gives B a left Star
            // badge; a second Jump takes both away.
            Keys("SelectWeapon VehicleDuck", "FrontendAccept", "FrontendDown", "Jump");
            Assert.Equal("ub\n", File.ReadAllText(Favorites));
            Assert.Contains("> [Star] B\n", Tick());
            Tick("Jump");
            Assert.Equal("", File.ReadAllText(Favorites));
            Assert.Contains("> B\n", Tick());
        }

        [Fact]
        public void FavoritesMenuListsAndPlaysFavorites() {
            Start();
            Keys("SelectWeapon VehicleDuck", "FrontendDown");
            Assert.Contains("Notification: You have no favorites.", Tick("FrontendAccept"));
            // The main menu stays on Favorites after the notification; these keys go up to Radio
            // List, star C, go back and down to Favorites again.
            Keys("FrontendUp", "FrontendAccept", "FrontendDown", "FrontendDown", "Jump", "FrontendCancel", "FrontendDown");
            var shown = Tick("FrontendAccept") + Tick();
            Assert.Contains("~y~FAVORITES\n> C\n", shown);
            Tick("FrontendAccept");
            Assert.Equal("uc", Player.URL);
            Assert.Contains("~b~CONTROLS\n", Tick("FrontendCancel") + Tick());
        }

        [Fact]
        public void FavoritePlaysTheStationItShows() {
            // The favorites file names a URL that no station has; only B is shown, and choosing
            // the first shown item must play ub, not the missing entry.
            File.WriteAllText(Favorites, "gone\nub\n");
            Start();
            Keys("SelectWeapon VehicleDuck", "FrontendDown", "FrontendAccept");
            Assert.Contains("~y~FAVORITES\n> B\n", Tick());
            Tick("FrontendAccept");
            Assert.Equal("ub", Player.URL);
        }

        [Fact]
        public void PlayPauseAndStopActOnThePlayer() {
            Start();
            // After A plays and the list is left, three Downs reach Pause, index 3 of the main
            // menu.
            Keys("SelectWeapon VehicleDuck", "FrontendAccept", "FrontendAccept", "FrontendCancel",
                "FrontendDown", "FrontendDown", "FrontendDown", "FrontendAccept", "");
            // A pause chosen from the menu is not resumed on the next tick.
            Assert.Equal(WMPPlayState.wmppsPaused, Player.playState);
            Keys("FrontendDown", "FrontendAccept");
            Assert.Equal(WMPPlayState.wmppsStopped, Player.playState);
            // Two Ups from Stop reach Play.
            Keys("FrontendUp", "FrontendUp", "FrontendAccept");
            Assert.Equal(WMPPlayState.wmppsPlaying, Player.playState);
        }

        [Fact]
        public void VolumeIsSetSavedAndRestored() {
            Start();
            // Up wraps from Radio List to the last item, Volume; each Left lowers it by one, 100
            // to 98, and the value is saved at once.
            Keys("SelectWeapon VehicleDuck", "FrontendUp", "FrontendLeft", "FrontendLeft");
            Assert.Equal(98, Player.settings.volume);
            Assert.Equal("98", File.ReadAllText("scripts\\InternetRadio_Volume.ini"));
            // A second Start builds a new script in the same directory, which reads the saved
            // volume back.
            Start();
            Assert.Equal(98, Player.settings.volume);
            Tick("SelectWeapon VehicleDuck");
            Assert.Contains("Volume <  98 >", Tick());
        }

        [Fact]
        public void GamePauseResumesOnlyAfterTheDelay() {
            Start();
            // Plays A, then two Cancels close the radio list and then the main menu.
            Keys("SelectWeapon VehicleDuck", "FrontendAccept", "FrontendAccept", "FrontendCancel", "FrontendCancel");
            Assert.Equal(WMPPlayState.wmppsPlaying, Player.playState);
            // The host flips Game.IsPaused on FrontendPause, and the script pauses the player
            // within that same tick.
            Tick("FrontendPause");
            Assert.True(Game.IsPaused);
            Assert.Equal(WMPPlayState.wmppsPaused, Player.playState);
            Tick("FrontendPause");
            Assert.False(Game.IsPaused);
            // After the tick that unpauses the game, 14 empty ticks leave the player paused and
            // the 15th resumes it.
            for (int i = 0; i < 14; i++) {
                Tick();
            }
            Assert.Equal(WMPPlayState.wmppsPaused, Player.playState);
            Tick();
            Assert.Equal(WMPPlayState.wmppsPlaying, Player.playState);
        }
    }
}
