/*
 * Turns an array of command-line arguments into a case-insensitive map from switch name to value.
 * One pattern splits each argument into one, two or three pieces: a bare value, a switch alone, or
 * a switch with an inline value. LastValue carries the latest switch name from one argument to the
 * next, so a following bare value can attach to it. The indexer reads the finished map and returns
 * null for any switch that was not given.
 */
using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;

namespace InstalledPrograms
{
    internal class IniParser
    {
        /// <summary>
        /// Filled only by the constructor. For a switch given more than once, the first stored
        /// value wins over later inline values.
        /// </summary>
        private StringDictionary Parameters;

        public IniParser(string[] CommandlineArgs)
        {
            try
            {
                Parameters = new StringDictionary();

                // Splitting below is limited to three pieces, so Pieces[1] is read as the switch
                // name and Pieces[2], when present, as its inline value.
                Regex Parts = new Regex(StringResources.GetString(2559),
                    RegexOptions.Compiled | RegexOptions.IgnoreCase);
                Regex Trim = new Regex(StringResources.GetString(2584),
                    RegexOptions.Compiled | RegexOptions.IgnoreCase);
                // Holds the name of the latest switch seen. It stays null until the first switch,
                // so bare values that come before any switch are dropped.
                string LastValue = null;
                foreach (var Chunk in CommandlineArgs)
                {
                    string[] Pieces = Parts.Split(Chunk, 3);
                    switch (Pieces.Length)
                    {
                        case 1:
                            // A bare value becomes the value of a previous switch given alone, or
                            // is appended when that switch already holds a value.
                            if (LastValue != null)
                            {
                                // Matches of the Trim pattern are replaced before the value is
                                // stored, the same treatment inline values get further down.
                                Pieces[0] = Trim.Replace(Pieces[0], StringResources.GetString(2619));
                                if (Parameters.ContainsKey(LastValue))
                                {
                                    Parameters[LastValue] += StringResources.GetString(2624) + Pieces[0];
                                }
                                else
                                {
                                    Parameters.Add(LastValue, Pieces[0]);
                                }
                            }

                            break;
                        case 2:
                            // A switch followed directly by another switch gets the default value
                            // here, so it still reads as present. For example, two switches in a
                            // row leave the first mapped to that default.
                            if (LastValue != null && !Parameters.ContainsKey(LastValue))
                            {
                                Parameters.Add(LastValue, StringResources.GetString(2627));
                            }

                            LastValue = Pieces[1];
                            break;
                        case 3:
                            if (LastValue != null)
                            {
                                if (!Parameters.ContainsKey(LastValue))
                                {
                                    Parameters.Add(LastValue, StringResources.GetString(2627));
                                }
                            }

                            LastValue = Pieces[1];
                            // A repeated switch with an inline value is skipped when its name is
                            // already stored, so the first occurrence keeps its value.
                            if (!Parameters.ContainsKey(LastValue))
                            {
                                Pieces[2] = Trim.Replace(Pieces[2], StringResources.GetString(2619));
                                Parameters.Add(LastValue, Pieces[2]);
                            }

                            break;
                        default:
                            continue;
                    }
                }

                // The last argument may be a switch with nothing after it. It gets the default
                // value so the indexer reports it as set.
                if (LastValue != null)
                {
                    if (!Parameters.ContainsKey(LastValue))
                    {
                        Parameters.Add(LastValue, StringResources.GetString(2627));
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns an empty string if the lookup throws. If the constructor failed partway, only
        /// the entries added before the failure are present.
        /// </summary>
        public string this[string Param]
        {
            get
            {
                try
                {
                    if (Parameters == null)
                    {
                        Parameters = new StringDictionary();
                    }

                    // StringDictionary returns null for a missing key, which IsDebugSwitchSet treats
                    // as absent; keys are matched case-insensitively.
                    return Parameters[Param];
                }
                catch (Exception)
                {
                    return "";
                }
            }
        }
    }
}
