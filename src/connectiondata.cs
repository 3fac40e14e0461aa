/*
 * Loads and saves per-model height adjustments and per-model variable set lists as text files in
 * the folder held by main.áäæàìæöâúôû, and supplies helpers for aircraft labels and for radio
 * frequency and station text. Height adjustments are read or written only while æèãèöôíäÿ is set,
 * and their file name includes the string from ðáøôäéæòãêøëüåþå. Variable sets load from
 * variables.txt into ëúéñõéîðçàùõõå, and saving leaves out any model whose list equals the default
 * built from its catalogue entry. The constructor attaches callbacks to an XPlane object and calls
 * timeBeginPeriod, which the finalizer balances with timeEndPeriod.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Threading;
using Microsoft.FlightSimulator.SimConnect;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace JoinFS
{
    public partial class ÿàë
    {
        /// <summary>
        /// Reads "name = number" lines. Spaces are trimmed from both sides, and a value that is not
        /// an integer is skipped without a message. A line that does not split into exactly two
        /// parts on '=' is logged. A later line for the same key overwrites an earlier one. For
        /// example, "C172 = -3" stores -3 under C172, or under the catalogue entry's ñùðàóãéû if
        /// C172 resolves to an entry.
        /// </summary>
        public void øóéóäêèæüõñùðáîÿáðëçì()
        {
            if (æèãèöôíäÿ)
            {
                try
                {
                    string path = main.áäæàìæöâúôû + "\\heights - " + ðáøôäéæòãêøëüåþå() + ".txt";
                    // When the file is missing, the dictionary is not cleared, so adjustments
                    // already in memory are kept.
                    if (File.Exists(path))
                    {
                        ÿìñðöåûéèëþäúòóöò.Clear();
                        StreamReader streamReader = File.OpenText(path);
                        string str;
                        while ((str = streamReader.ReadLine()) != null)
                        {
                            string[] parts = str.Split('=');
                            if (parts.Length == 2)
                            {
                                string index = parts[0].TrimStart(' ').TrimEnd(' ');
                                int result = 0;
                                if (int.TryParse(parts[1].TrimStart(' ').TrimEnd(' '), out result) && index.Length > 0)
                                {
                                    // If the name resolves to a catalogue entry, the value is
                                    // stored under the entry's ñùðàóãéû, so a name written in
                                    // another form ends up under the same key.
                                    ôîêáüñûèÿúàë.ðåóöâ model = main.åöüÿèêñåäûðû.îñíÿõêåÿ(index);
                                    if (model != null)
                                        ÿìñðöåûéèëþäúòóöò[model.ñùðàóãéû] = result;
                                    else
                                        ÿìñðöåûéèëþäúòóöò[index] = result;
                                }
                            }
                            else
                                main.ëûäíèàëåíðù(JoinFS.Resources.èùõåïþô.åéûæôáàãôññûõ + ": " + str);
                        }
                        streamReader.Close();
                        main.üçüëîìõáòíåë("Loaded " + ÿìñðöåûéèëþäúòóöò.Count.ToString() + " height adjustments");
                    }
                }
                catch (Exception ex)
                {
                    main.ëûäíèàëåíðù(ex.Message);
                }
            }
            else
                main.üçüëîìõáòíåë("Unable to load height adjustments because a simulator is not connected.");
            // The refresh runs whether or not a simulator is connected and whether or not the load
            // succeeded.
            if (main.ìíãõðùæúÿòîê != null)
                main.ìíãõðùæúÿòîê.êâîäûöåæó.ñÿöïïéüñ();
        }

        /// <summary>
        /// Overwrites the heights file with one "key=value" line per entry and no spaces, a format
        /// the loader's trimming reads back unchanged.
        /// </summary>
        public void àìôõüêüÿõìãöøøíüóíîøà()
        {
            if (æèãèöôíäÿ)
            {
                try
                {
                    StreamWriter streamWriter = new StreamWriter(main.áäæàìæöâúôû + "\\heights - " + ðáøôäéæòãêøëüåþå() + ".txt");
                    if (streamWriter != null)
                    {
                        foreach (KeyValuePair<string, int> keyValuePair in ÿìñðöåûéèëþäúòóöò)
                            streamWriter.WriteLine(keyValuePair.Key + "=" + keyValuePair.Value);
                        streamWriter.Close();
                    }
                    main.üçüëîìõáòíåë("Saved " + ÿìñðöåûéèëþäúòóöò.Count.ToString() + " height adjustments");
                }
                catch (Exception ex)
                {
                    main.ëûäíèàëåíðù(ex.Message);
                }
            }
            else
                main.üçüëîìõáòíåë("Unable to save height adjustments because a simulator is not connected.");
        }

        /// <summary>
        /// variables.txt sits in the same folder as the heights files.
        /// </summary>
        private string þþàôûéäæëûêûñëÿáöðïþíñúÿâô()
        {
            return main.áäæàìæöâúôû + "\\variables.txt";
        }

        /// <summary>
        /// Parses the '|' separated form: the first field is the model, and the rest are set file
        /// names in order. For example, "A|Plane.txt|X.txt" stores A with [Plane.txt, X.txt]. If
        /// the model is already present, the line is ignored, so the first line for a model wins.
        /// </summary>
        private void ùáùõþêåòúáïôúôöàèâêâüå(string line)
        {
            string[] strArray = line.Split('|');
            if (ëúéñõéîðçàùõõå.ContainsKey(strArray[0]))
                return;
            ëúéñõéîðçàùõõå[strArray[0]] = new List<string>();
            for (int index = 1; index < strArray.Length; ++index)
                ëúéñõéîðçàùõõå[strArray[0]].Add(strArray[index]);
        }

        /// <summary>
        /// Clearing first means a missing file leaves no stored sets. Each line is split on "[+]"
        /// first; a line with no "[+]" falls back to the '|' parser.
        /// </summary>
        private void øîöêâîíõîâíîïêîìïá()
        {
            ëúéñõéîðçàùõõå.Clear();
            try
            {
                string path = þþàôûéäæëûêûñëÿáöðïþíñúÿâô();
                if (File.Exists(path))
                {
                    foreach (string line in File.ReadAllLines(path))
                    {
                        string[] separator = new string[1] { "[+]" };
                        string[] parts = line.Split(separator, StringSplitOptions.None);
                        if (parts.Length > 1)
                        {
                            if (!ëúéñõéîðçàùõõå.ContainsKey(parts[0]))
                            {
                                ëúéñõéîðçàùõõå[parts[0]] = new List<string>();
                                for (int index = 1; index < parts.Length; ++index)
                                    ëúéñõéîðçàùõõå[parts[0]].Add(parts[index]);
                            }
                        }
                        else
                            ùáùõþêåòúáïôúôöàèâêâüå(line);
                    }
                }
                // The count is logged even when the file does not exist, in which case it is 0.
                main.üçüëîìõáòíåë("Loaded " + ëúéñõéîðçàùõõå.Count.ToString() + " variable set(s)");
            }
            catch (Exception ex)
            {
                main.ëûäíèàëåíðù(ex.Message);
            }
        }

        /// <summary>
        /// Writes every line in the "[+]" form, so lines loaded from the '|' form are saved back in
        /// the "[+]" form.
        /// </summary>
        public void üøüðùöîûûâëùüáäìú()
        {
            StreamWriter streamWriter = null;
            try
            {
                streamWriter = new StreamWriter(þþàôûéäæëûêûñëÿáöðïþíñúÿâô());
                foreach (KeyValuePair<string, List<string>> keyValuePair in ëúéñõéîðçàùõõå)
                {
                    // Entries that match the defaults are not written, so they follow the defaults
                    // again after the next load.
                    if (!ñúéûþäûûøöñôîíöäãòâûð(keyValuePair.Key))
                    {
                        streamWriter.Write(keyValuePair.Key);
                        foreach (string str in keyValuePair.Value)
                            streamWriter.Write("[+]" + str);
                        streamWriter.WriteLine();
                    }
                }
                streamWriter.Close();
                // The logged count includes the entries that were skipped.
                main.üçüëîìõáòíåë("Saved " + ëúéñõéîðçàùõõå.Count.ToString() + " variable set(s)");
            }
            catch (Exception ex)
            {
                main.ëûäíèàëåíðù(ex.Message);
                // The writer is closed here only if the constructor succeeded.
                if (streamWriter == null)
                    return;
                streamWriter.Close();
            }
        }

        /// <summary>
        /// Returns true when nothing needs saving, meaning the model has no stored list or its
        /// stored list equals the default list in count and order. For example, [Plane.txt,
        /// TwinProp.txt] stored for an entry whose ãþöáùöÿà is 2 returns true. Any difference in
        /// order or length returns false.
        /// </summary>
        private bool ñúéûþäûûøöñôîíöäãòâûð(string model)
        {
            if (ëúéñõéîðçàùõõå.ContainsKey(model))
            {
                List<string> stringList = ëúéñõéîðçàùõõå[model];
                List<string> varSetNames = áûúûñâúþíòüûâøèÿôñûáââàæ(model);
                if (stringList.Count == varSetNames.Count)
                {
                    for (int index = 0; index < stringList.Count; ++index)
                    {
                        if (stringList[index] != varSetNames[index])
                            return false;
                    }
                    return true;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the default set file list from the model's catalogue entry. An unknown model, or
        /// an ãþöáùöÿà value outside 1 to 8, gives an empty list.
        /// </summary>
        public List<string> áûúûñâúþíòüûâøèÿôñûáââàæ(string model)
        {
            List<string> varSetNames = new List<string>();
            ôîêáüñûèÿúàë.ðåóöâ entry = main.åöüÿèêñåäûðû.îñíÿõêåÿ(model);
            if (entry != null)
            {
                switch (entry.ãþöáùöÿà)
                {
                    case 1:
                        varSetNames.Add("Plane.txt");
                        varSetNames.Add("SingleProp.txt");
                        break;
                    case 2:
                        varSetNames.Add("Plane.txt");
                        varSetNames.Add("TwinProp.txt");
                        break;
                    // Values 3 and 7 give the same list.
                    case 3:
                        varSetNames.Add("Plane.txt");
                        varSetNames.Add("QuadTurbine.txt");
                        break;
                    case 4:
                        varSetNames.Add("Rotorcraft.txt");
                        break;
                    case 5:
                        varSetNames.Add("Plane.txt");
                        break;
                    case 6:
                        varSetNames.Add("Plane.txt");
                        varSetNames.Add("TwinTurbine.txt");
                        break;
                    case 7:
                        varSetNames.Add("Plane.txt");
                        varSetNames.Add("QuadTurbine.txt");
                        break;
                    case 8:
                        varSetNames.Add("Plane.txt");
                        varSetNames.Add("QuadProp.txt");
                        break;
                }
            }
            return varSetNames;
        }

        /// <summary>
        /// A stored list for the model takes priority; otherwise the default list is built.
        /// </summary>
        public List<string> ÿïâàíéêéçêôùòøìæã(string model)
        {
            if (ëúéñõéîðçàùõõå.ContainsKey(model))
                return ëúéñõéîðçàùõõå[model];
            return áûúûñâúþíòüûâøèÿôñûáââàæ(model);
        }

        /// <summary>
        /// Replaces the object's variable set with a new one built from its model's list.
        /// </summary>
        private void ûèùàþöáóïñàúðèâìéöïú(úçí simObject)
        {
            simObject.variableSet = new êîøóîþãäåûþ.õêø(main, simObject.þÿúùþ, simObject.ÿôñðåÿéó, ÿïâàíéêéçêôùòøìæã(simObject.öíùëõðëåüî));
        }

        public List<úçí> òéíâäîãþõæ = new List<úçí>();
        private List<úçí> ðúôøòùñóþã = new List<úçí>();
        public õàíãíúññüå userFlightPlan = new õàíãíúññüå();
        private uint[] çðèôïáõíòõúõèéëëþâ = new uint[4];
        private Timer õÿûæúåùþáäøîÿáïùâÿ = new Timer(0.1);
        private Timer åèãéìåàíóðìåéèïó = new Timer(2.0);
        private Timer òòïåëõÿóïûîéãûóìíñîú = new Timer(0.1);
        private Timer ôðñÿôïþòÿçàúîïóèÿ = new Timer(2.0);
        private Timer àâúòþðûêóûêâðïãþ = new Timer(4.0);
        private Timer îùéûôâþüðôþùøîçüñèÿ = new Timer(10.0);
        private Timer äúñîþïþóÿèèûèáôÿÿäø = new Timer(60.0);
        private Timer éêðèûíûñèíàøÿõéÿüùþìüà = new Timer(20.0);
        private Timer îçùíðíãææêúáó = new Timer(1.0);
        private Timer øáíöûáîëëïþëúâ = new Timer(1.0);
        private Timer òðéëòìüàíóõúüñüÿìøüê = new Timer(5.0);
        private List<ùõþåòüîïãæäá> òñþíöúèöûàþöñ = new List<ùõþåòüîïãæäá>();
        public string þíêúìðáïôãöàþ = "";
        private string íïòðíéÿêïùññãùõí = "0";
        /// <summary>
        /// Height adjustment values, keyed by model name or catalogue key; filled by the heights
        /// loader.
        /// </summary>
        private Dictionary<string, int> ÿìñðöåûéèëþäúòóöò = new Dictionary<string, int>();
        /// <summary>
        /// Set file names in order for each model; filled from variables.txt.
        /// </summary>
        public Dictionary<string, List<string>> ëúéñõéîðçàùõõå = new Dictionary<string, List<string>>();
        private Timer ïúãôâóàìõóôíöìóþùïòü = new Timer(20.0);

        public ÿàë(Main main)
        {
            this.main = main;
            // Each XPlane notification is routed to a handler on this instance.
            íëïêôá = new XPlane(main)
            {
                modelNotify = new XPlane.æàãæûóàåñçâ(øüãéëèöÿïþõòñûþìè),
                aircraftPositionNotify = new XPlane.öööçëøþäïàüõäðñìüëìêöñ(ÿòêéâôõäõûùþöâåîñéèèãêô),
                pistonEngineStateNotify = new XPlane.âìîáööëþâèäÿþùìüôâðúçáó(ûùùíàüöãçèèêõìíüïÿïìöìîú),
                turbineEngineStateNotify = new XPlane.æåðòåâðãõêöåçíúïóåãêìæîõ(ìíùÿçöïúùõüòéãòðóàúùùüäëñ),
                fuelNotify = new XPlane.ëæáçàêúëëþ(óøíòñùîñððù),
                connectedNotify = new XPlane.úúÿéüóøèååíæÿåø(ôæçëêõùÿéâïöêäë),
                removeNotify = new XPlane.êãÿèçûññùîüô(èùüóâòïçòöòä)
            };
            // Asks Windows for 1 ms timer resolution. The finalizer's timeEndPeriod(1U) undoes
            // this request.
            timeBeginPeriod(1U);
            // Only some of the timers get the Elapsed call with main.áïéïëòäéÿôð in this
            // constructor.
            åèãéìåàíóðìåéèïó.Elapsed(main.áïéïëòäéÿôð);
            òòïåëõÿóïûîéãûóìíñîú.Elapsed(main.áïéïëòäéÿôð);
            ôðñÿôïþòÿçàúîïóèÿ.Elapsed(main.áïéïëòäéÿôð);
            àâúòþðûêóûêâðïãþ.Elapsed(main.áïéïëòäéÿôð);
            îùéûôâþüðôþùøîçüñèÿ.Elapsed(main.áïéïëòäéÿôð);
            äúñîþïþóÿèèûèáôÿÿäø.Elapsed(main.áïéïëòäéÿôð);
            îçùíðíãææêúáó.Elapsed(main.áïéïëòäéÿôð);
            òðéëòìüàíóõúüñüÿìøüê.Elapsed(main.áïéïëòäéÿôð);
            // Set to 0 when main.ïóáàùòëÿéïüôãáðþúõáòâäê is true, and to 6 otherwise.
            àâÿûæóäôþäèäãîïççèìè = main.ïóáàùòëÿéïüôãáðþúõáòâäê ? 0 : 6;
        }

        ~ÿàë()
        {
            timeEndPeriod(1U);
        }

        /// <summary>
        /// Uses the nickname when ôçèæ is set, ShowNicknames is on and the nickname is not empty;
        /// otherwise it uses the flight plan's êáèûôôóò. The result is cut to 10 characters, so
        /// "ABCDEFGHIJKL" becomes "ABCDEFGHIJ".
        /// </summary>
        public string óòãàóõñîì(ãæüöïûüæ aircraft)
        {
            string str1 = aircraft.ôçèæ ? main.ûäåÿêáæ.ðîÿäâöìëöîõ(aircraft.üëöæñôêíá) : "";
            string str2 = !JoinFS.Properties.Settings.Default.ShowNicknames || str1.Length <= 0 ? aircraft.flightPlan.êáèûôôóò : str1;
            if (str2.Length <= 10)
                return str2;
            return str2.Substring(0, 10);
        }

        private void åâîçàðåæ(ãæüöïûüæ aircraft)
        {
            // Does nothing if there is no SimConnect object or the aircraft has not been created
            // in the simulator yet.
            if (âøëúëðäãòë == null || !aircraft.Created)
                return;
            üïêæóâöïãîðíõ atcData = new üïêæóâöïãîðíõ()
            {
                êáèûôôóò = óòãàóõñîì(aircraft),
                airline = "",
                number = ""
            };
            // Sends the label through SimConnect SetData for the aircraft's object id, with
            // airline and number left blank.
            âøëúëðäãòë.SetData((System.Enum) èíáìàéöäñùæ.öñáóøùøùôþãèìüþ, aircraft.þÿúùþ, (object) atcData);
        }

        public void åâîçàðåæ(áóñìáôâñî.îãòà objectId)
        {
            ãæüöïûüæ aircraft;
            // Only an object that is an ãæüöïûüæ with ôçèæ set is updated; otherwise the call
            // returns.
            if ((aircraft = òéíâäîãþõæ.Find(o => o.üëöæñôêíá == objectId && o is ãæüöïûüæ && (o as ãæüöïûüæ).ôçèæ) as ãæüöïûüæ) == null)
                return;
            åâîçàðåæ(aircraft);
        }

        /// <summary>
        /// Clamps the value to 0 to 60000, then puts "1" in front of the thousands and shows the
        /// remainder as three digits. For example, 18500 gives "118.500", and 0 gives "10.000".
        /// </summary>
        public static string ãöçðõöÿøâòõðíûíéðàìð(int frequency)
        {
            int clamped = Math.Min(60000, Math.Max(0, frequency));
            return "1" + (clamped / 1000).ToString() + "." + (clamped % 1000).ToString("D3");
        }

        /// <summary>
        /// Undoes the formatting above: the first character of the whole part is dropped, the rest
        /// is multiplied by 1000, and the fraction is padded to three digits. For example, "118.5"
        /// gives 18000 + 500 = 18500. A part that does not parse adds 0.
        /// </summary>
        public static int ïêüñåøóôæìðöóÿìüàøøí(string frequency)
        {
            int num = 0;
            string[] strArray = frequency.Split('.');
            int whole;
            if (strArray.Length != 0 && int.TryParse(strArray[0].Substring(1), out whole))
                num += whole * 1000;
            int fraction;
            if (strArray.Length > 1 && int.TryParse(strArray[1].PadRight(3, '0'), out fraction))
                num += fraction;
            return num;
        }

        /// <summary>
        /// Adds a suffix for facility values 0 to 4; "EGLL" with 2 gives "EGLL_TWR". An empty
        /// station, or any other facility value, is returned unchanged.
        /// </summary>
        public static string èíçöþþêóðþîöêêõ(string station, int facility)
        {
            string str = station;
            if (str.Length > 0)
            {
                switch (facility)
                {
                    case 0:
                        str += "_DEL";
                        break;
                    case 1:
                        str += "_GND";
                        break;
                    case 2:
                        str += "_TWR";
                        break;
                    case 3:
                        str += "_APP";
                        break;
                    case 4:
                        str += "_CTR";
                        break;
                }
            }
            return str;
        }
    }
}
