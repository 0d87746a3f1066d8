/*
 * Holds one snapshot of the user's action and the current map, with defaults meaning no data. It
 * is built from the backslash-separated text of the message buffer, copied from another instance,
 * or filled with fixed sample values. It is then turned into a display name or a
 * NameValueCollection, and isEqual compares snapshots field by field.
 */
using System;
using System.Collections.Specialized;
namespace osu_Post
{
    class PlayingData
    {
        public bool isOnline = false;
        public string userAction = "NoAction";
        public int mapSetID = -1;
        public int mapID = -1;
        public string mapArtist = "";
        public string mapTitle = "";
        public string mapDiff = "";

        public string getFullMapName()
        {
            // If all three text fields are empty, as after a failed parse, the result is "NoMap".
            // With artist A, title T and difficulty D, "Listening" gives "A - T" and any other
            // action gives "A - T [Playing on D]".
            if (mapArtist == "" && mapTitle == "" && mapDiff == "")
                return "NoMap";
            if (userAction == "Listening")
                return mapArtist + " - " + mapTitle;
            return mapArtist + " - " + mapTitle + " [Playing on " + mapDiff + "]";
        }

        public PlayingData()
        {
        }

        /// <summary>
        /// When ids is false, both IDs keep -1.
        /// </summary>
        public PlayingData(bool ids)
        {
            isOnline = true;
            userAction = "Playing";
            if (ids)
            {
                mapSetID = 208765;
                mapID = 507910;
            }
            mapArtist = "yuikonnu";
            mapTitle = "Chikyuu Saigo no Kokuhaku o";
            mapDiff = "Sample Mapper's Kokuhaku";
        }
        public PlayingData(PlayingData pd)
        {
            isOnline = pd.isOnline;
            userAction = pd.userAction;
            mapSetID = pd.mapSetID;
            mapID = pd.mapID;
            mapArtist = pd.mapArtist;
            mapTitle = pd.mapTitle;
            mapDiff = pd.mapDiff;
        }

        public PlayingData(char[] chars)
        {
            // Any exception, including one from a null array, ends parsing and is swallowed:
            // fields set before it keep their parsed values, and the rest keep defaults; seven
            // parts, for example, set everything except mapDiff.
            try
            {
                string temp = "";

                // Dropping every '\0' removes the unused tail of the 1024-char buffer before
                // splitting.
                foreach (char c in chars)
                {
                    if (!c.Equals('\0'))
                        temp += c;
                }
                // Parts are read by position, each without its first char: "a\b\c1\dListening
                // x\eT\fA\g\hD" gives isOnline true, userAction "Listening", title "T", artist
                // "A", diff "D"; both IDs stay -1.
                string[] split = temp.Split('\\');
                isOnline = (int.Parse(split[2].Substring(1)) > 0);
                userAction = split[3].Substring(1).Split(' ')[0];
                mapArtist = split[5].Substring(1);
                mapTitle = split[4].Substring(1);
                mapDiff = split[7].Substring(1);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// This does the same positional parse as the char[] constructor, but without removing '\0'
        /// characters.
        /// </summary>
        public PlayingData(string str)
        {
            try
            {
                string[] split = str.Split('\\');
                isOnline = (int.Parse(split[2].Substring(1)) > 0);
                userAction = split[3].Substring(1).Split(' ')[0];
                mapArtist = split[5].Substring(1);
                mapTitle = split[4].Substring(1);
                mapDiff = split[7].Substring(1);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// All seven fields are compared, strings by ordinal equality; a null argument throws.
        /// </summary>
        public bool isEqual(PlayingData data)
        {
            if (isOnline == data.isOnline &&
                userAction == data.userAction &&
                mapSetID == data.mapSetID &&
                mapID == data.mapID &&
                mapArtist == data.mapArtist &&
                mapTitle == data.mapTitle &&
                mapDiff == data.mapDiff)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// mapName comes from getFullMapName, so an empty snapshot gives "NoMap"; the IDs are
        /// written as decimal text, or -1 when unset.
        /// </summary>
        public NameValueCollection toNameValueCollection()
        {
            NameValueCollection map = new NameValueCollection();
            map["isOnline"]  = isOnline ? "1" : "0";
            map["userAction"] = userAction;
            map["mapSetID"]  = "" + mapSetID;
            map["mapID"]     = "" + mapID;
            map["mapName"]   = getFullMapName();
            map["mapArtist"] = mapArtist;
            map["mapTitle"]  = mapTitle;
            map["mapDiff"]   = mapDiff;
            return map;
        }
    }
}
