/*
 * Holds the station list and favourite URLs as shared static lists, and reads and writes them,
 * plus the volume, as text files under scripts\ relative to the working directory. LoadList reads
 * name~url lines, first writing a default file from an embedded resource when none exists.
 * LoadFavorites reads one URL per line. WriteFavorites and SaveVolume overwrite their files whole,
 * and LoadVolume reads the value back, falling back to 100.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.IO;

namespace InternetRadio {
    public static class RadioList {
        /// <summary>
        /// Each entry is (display name, stream URL); the menus use Item1 as text and Item2 both to
        /// play and to match favourites.
        /// </summary>
        public static List<Tuple<string, string>> List = new List<Tuple<string, string>>();
        /// <summary>
        /// Stream URLs in file order; LoadFavorites adds lines without checking for duplicates.
        /// </summary>
        public static List<string> Favorites = new List<string>();

        public static void LoadList() {
            if (File.Exists("scripts\\RadioStations.ini")) {
                var sr = new StreamReader("scripts\\RadioStations.ini");
                try {
                    // ReadLine then Peek: an empty file reads null once and stops, and otherwise
                    // the loop ends after the last line; entries are appended to List, not
                    // replacing earlier ones.
                    while (true) {
                        var text = sr.ReadLine();
                        // A line needs "name~url"; a blank line or one without '~' is skipped.
                        if (text != null && text.Contains("~")) {
                            // Split gives the name first and the URL second; any text after a
                            // second '~' is dropped, so "A~B~C" gives ("A", "B").
                            var radioSection = text.Split('~');
                            List.Add(new Tuple<string, string>(radioSection[0], radioSection[1]));
                        }
                        if (sr.Peek() == -1) {
                            break;
                        }
                    }
                }
                catch {
                    // ignored
                }
                finally {
                    sr.Close();
                }
            }
            else {
                // With no file yet, the embedded default list is copied out and LoadList runs
                // again to parse it; if the resource is missing, an empty file is written, which
                // the second pass finds and reads as no stations, so the recursion stops.
                var sw = new StreamWriter("scripts\\RadioStations.ini");
                var assembly = Assembly.GetExecutingAssembly();
                const string resourceName = "InternetRadio.RadioList.txt";
                using (var stream = assembly.GetManifestResourceStream(resourceName)) {
                    if (stream != null) {
                        using (var sr = new StreamReader(stream)) {
                            sw.Write(sr.ReadToEnd());
                        }
                    }
                }
                sw.Close();
                LoadList();
            }
        }

        public static void LoadFavorites() {
            if (File.Exists("scripts\\FavoriteRadioStations.ini")) {
                var sr = new StreamReader("scripts\\FavoriteRadioStations.ini");
                try {
                    while (true) {
                        var text = sr.ReadLine();
                        if (text != null) {
                            // Blank lines are kept as well; they match no station, so the
                            // favourites menu skips them.
                            Favorites.Add(text);
                        }
                        if (sr.Peek() == -1) {
                            break;
                        }
                    }
                }
                catch {
                    // ignored
                }
                finally {
                    sr.Close();
                }
            }
        }

        public static void WriteFavorites() {
            // The file is rewritten from scratch, one URL per line with a trailing newline, which
            // is the form LoadFavorites reads back.
            var sw = new StreamWriter("scripts\\FavoriteRadioStations.ini");
            foreach (var item in Favorites) {
                sw.Write(item + "\n");
            }
            sw.Close();
        }

        public static int LoadVolume() {
            if (File.Exists("scripts\\InternetRadio_Volume.ini")) {
                var sr = new StreamReader("scripts\\InternetRadio_Volume.ini");
                // The last line read wins, and an empty file keeps "100".
                var vol = "100";
                try {
                    while (true) {
                        var text = sr.ReadLine();
                        if (text != null) {
                            vol = text;
                        }
                        if (sr.Peek() == -1) {
                            break;
                        }
                    }
                }
                catch {
                    // ignored
                }
                finally {
                    sr.Close();
                }
                // Values come from SaveVolume, which writes 1 to 100; the caller turns this into
                // the menu index volume - 1.
                return Convert.ToInt32(vol);
            }
            return 100;
        }

        public static void SaveVolume(int volume) {
            // Overwrites the file with the bare number and no newline, once per volume change.
            var sw = new StreamWriter("scripts\\InternetRadio_Volume.ini");
            sw.Write(volume.ToString());
            sw.Close();
        }
    }
}
