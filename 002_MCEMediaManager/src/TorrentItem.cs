/*
 * Models one torrent row, filled either from a running torrent (name, byte counts, progress) or
 * from a search result (link, title, description). Setting Name also stores a tidied form from
 * FixName, which rewrites episode file names as "Show - SxxEyy.ext". Download passes URL to the
 * parent's torrent session, reports the outcome in a dialog through Application.Current and, on
 * success, has the parent rebuild its lists.
 */
using System;
using System.Text;
using Microsoft.MediaCenter.UI;

namespace MCEMediaManager
{
    public class TorrentItem : ModelItem
    {
        private string _Name;
        private long _Downloaded;
        private Uri _URL;
        private string _Description;
        private string _FixedName;
        private long _Size;
        private int _progress;
        /// <summary>
        /// Set by Torrents for every item it builds; Download needs it to reach the session.
        /// </summary>
        public Torrents Parent;

        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                _Description = value;
            }
        }

        public Uri URL 
        {
            get { return _URL; } 
            set { _URL = value; } 
        }

        /// <summary>
        /// Setting this directly stores the value as given; only the Name setter runs FixName.
        /// </summary>
        public string FixedName 
        { 
            get { return _FixedName; } 
            set { _FixedName = value; } 
        } 

        public string Name
        {
            get { return _Name; }
            set 
            {
                // FixName runs only when the name actually changes.
                if (_Name != value)
                {
                    _Name = value;
                    _FixedName = FixName(_Name);
                    FirePropertyChanged("Name");
                }
            }
        }

        public long Downloaded
        {
            get { return _Downloaded; }
            set 
            {
                if (_Downloaded != value)
                {
                    _Downloaded = value;
                    FirePropertyChanged("Downloaded");
                }
            }
        }

        public long Size
        {
            get { return _Size; }
            set 
            {
                if (_Size != value)
                {
                    _Size = value;
                    FirePropertyChanged("Size");
                }
            }
        }

        /// <summary>
        /// For FixedName "Show - S01E02.avi" and Progress 45 this gives "Show - S01E02.avi 45%".
        /// </summary>
        public string DisplayName
        {
            get { return FixedName + " " + Progress + "%"; }
        }

        public int Progress
        {
            get 
            {
                return _progress; 
            }
            // Unlike Size and Downloaded, setting Progress raises no property change.
            set
            {
                _progress = value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns the input unchanged when building the new name throws, for example when the
        /// first token is the episode marker and the title length comes out as -1.
        /// </summary>
        public static string FixName(string sInput)
        {
            string sOrigInput = sInput;
            string sExt = "";
            string sSeason = "00";
            string sEp = "00";
            string newName = "";
            int iEpStart = 0;

            // Obtain the extension
            sExt = sInput.Substring(sInput.LastIndexOf(".") + 1).ToLower();
            // DVR-MS Files
            if (sExt == "dvr-ms")
            {
                // Needs at least five underscore fields, else the name is left as it is; fields 4,
                // 3 and 2 are joined in that order after the first.
                if (sInput.Split('_').Length < 5)
                    return sOrigInput;
                // For A_B_C_D_E_F.dvr-ms this yields EDC, giving "A - EDC.dvr-ms".
                string sM = sInput.Split('_')[4] + sInput.Split('_')[3] + sInput.Split('_')[2];
                sInput = sInput.Substring(0, sInput.IndexOf("_")) + " - " + sM + ".dvr-ms";
                return sInput;
            }
            //Normal Extensions (a.txt, a.avi, a.ext)
            if (sExt.Length > 6)
                sExt = "";//There is no valid extension

            // Upper case and dots as the only separator let one split find every token and let the
            // later IndexOf("E") or IndexOf("X") match the marker letters.
            sInput = sInput.ToUpper();
            sInput = sInput.Replace(" ", ".");
            sInput = sInput.Replace("-", ".");
            sInput = sInput.Replace("_", ".");
            //Locate the season and episode numbers
            foreach (string sItem in sInput.Split('.'))
            {
                // Index of the token's first occurrence in the whole string, minus one, which is
                // the dot before it; after a match the title is everything before that dot.
                iEpStart = sInput.IndexOf(sItem) - 1;
                // Masks each digit as # so the patterns below test shape, not value.
                string sTemp = sItem
                        .Replace("0", "#")
                        .Replace("1", "#")
                        .Replace("2", "#")
                        .Replace("3", "#")
                        .Replace("4", "#")
                        .Replace("5", "#")
                        .Replace("6", "#")
                        .Replace("7", "#")
                        .Replace("8", "#")
                        .Replace("9", "#");
                // S##E## style: "S03E12" gives season 03 and episode 12.
                if (sTemp.Length <= 6 && sTemp.StartsWith("S#") && sTemp.Contains("E#"))
                {
                    sSeason = sItem.Substring(1, sItem.IndexOf("E")-1);
                    sEp = sItem.Substring(sItem.IndexOf("E") + 1);
                    break;
                }
                // Checked before the digits-only case, so "3X07" gives season 3 and episode 07,
                // padded later to S03E07.
                if (sTemp.Length <= 5 && sTemp.Contains("#X#"))
                {
                    sSeason = sItem.Substring(0, sItem.IndexOf("X"));
                    sEp = sItem.Substring(sItem.IndexOf("X") + 1);
                    break;
                }
                // Digits-only tokens: "307" gives season 3, episode 07, and "1012" gives season
                // 10, episode 12.
                if (sTemp.Length >= 3 && sTemp.Length <= 4)
                {
                    if (sTemp.Replace("#", "").Length == 0)
                    {
                        if (sItem.Length == 3)
                        {
                            sSeason = sItem.Substring(0, 1);
                            sEp = sItem.Substring(1, 2);
                        }
                        if (sItem.Length == 4)
                        {
                            sSeason = sItem.Substring(0, 2);
                            sEp = sItem.Substring(2, 2);
                        }
                        break;
                    }
                }
            }
            //Contruct the new name
            try
            {
                
                // Trace for "the.show.s03e12.avi": the title is "THE.SHOW", proper-cased to "The
                // Show", and cutting "The " gives "Show, The - S03E12.avi". With no match,
                // iEpStart ends before the last token, so "movie.avi" becomes "Movie -
                // S00E00.avi".
                if (sInput.StartsWith("THE."))
                    //Put The at the end if it is the first word
                    newName = ProperCase(sInput.Substring(0, iEpStart).Replace(".", " ")).Substring(4) + ", The - S" + sSeason.PadLeft(2, '0') + "E" + sEp.PadLeft(2, '0') + "." + sExt;
                else
                    newName = ProperCase(sInput.Substring(0, iEpStart).Replace(".", " ")) + " - S" + sSeason.PadLeft(2, '0') + "E" + sEp.PadLeft(2, '0') + "." + sExt;
                return newName;
            }
            catch
            {
                return sOrigInput;
            }
        }

        public static string ProperCase(string stringInput)
        {
            StringBuilder sb = new StringBuilder();

            // Turns true when the current character follows a whitespace.
            // The first character in the string is always turned into upper case.
            bool UpperCaseNext = true;

            // Letters that follow a whitespace are turned into upper case,
            // all other characters into lower case.
            foreach (char c in stringInput)
            {
                char current = c;
                if (Char.IsWhiteSpace(current))
                    UpperCaseNext = true;
                else
                {
                    // A digit after whitespace also clears the flag, so "HELLO 3RD WORLD" becomes
                    // "Hello 3rd World".
                    if (Char.IsLetter(current) && UpperCaseNext)
                        current = char.ToUpper(current);
                    else
                        current = char.ToLower(current);

                    UpperCaseNext = false;
                }
                sb.Append(current);
            }
            return sb.ToString();
        }

        public bool Download()
        {
            bool bRetVal = false;
            // Without a parent the download counts as failed and the error dialog is still shown.
            if (Parent != null)
                bRetVal = Parent.CurrentTorrentSession.AddTorrentFromURL(URL);
            else
                bRetVal = false;

            if (bRetVal)
            {
                // Relies on Application.Current having been set by an Application constructor.
                Application.Current.MessageBox(FixedName + " downloading.", "Torrent Added", 10, true);
                // Rebuilds the parent's three lists so the new torrent appears in them.
                Parent.UpdateLists();
            }
            else
                Application.Current.MessageBox("There was an error downloading " + FixedName, "Torrent Error", 10, true);

            return bRetVal;
        }
    }
}
