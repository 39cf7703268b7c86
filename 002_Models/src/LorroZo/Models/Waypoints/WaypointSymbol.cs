/*
 * Translates waypoint symbols between LorroZo's own symbol set and the names and numeric codes
 * used by outside sources (GPX, Garmin) and by LorroZo's own text form. A static constructor fills
 * four two-level lookup tables, each keyed first by origin type. Two of them read an external
 * string or number into a LorroZo symbol, and two write a LorroZo symbol back out. Each instance
 * stores the symbol chosen on read together with the origin, name and number it came from, so
 * writing back to that same origin can return the source value unchanged. Reading is static and
 * falls back to RoundPin; writing is per instance and falls back to the origin's RoundPin entry
 * and then to fixed defaults, while guess_origin picks an origin type from free text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorroZo.Models.Waypoints
{
    /// <summary>
    /// Instances are mutable through four properties and carry no validation: nothing checks that
    /// LorrozoSymbol agrees with OriginalName or OriginalNumber, so callers must set them
    /// consistently after a read.
    /// </summary>
    public class WaypointSymbol
    {
        /// <summary>
        /// These are the values stored in every table below. PushPin and FishHook appear in no GPX
        /// or Garmin table, so they are reached only by name through the LorroZo tables built at
        /// the end of the static constructor. The lowercased member names become the LorroZo text
        /// keys, so renaming a member changes the text accepted and written for LorroZo.
        /// </summary>
        public enum eWaypointSymbolId
        {
            RoundPin,
            PushPin,
            Flag,
            Fish,
            Bait,
            Anchor,
            Camera,
            Exclamation,
            X,
            Star,
            FishHook,
            Home,
            Duck,
            Airport,
            Camp,
            Danger,
            Fuel,
            Rocks,
            Weed,
            Wreck,
            Phone,
            Restaurant,
            Pier,
            Ramp,
            Diamond,
            Tree,
            Recording,
            Picnic,
            Info,
            Water,
            Mooring,
            Plus
            
        };
        /// <summary>
        /// Read table for names: origin, then lowercase external name, then symbol. Several names
        /// may map to one symbol, e.g. GPX "restaurant" and "dining" both give Restaurant. Keys
        /// must be lowercase because StringToLorroZoSymbol lowercases its input before looking it
        /// up.
        /// </summary>
        private static Dictionary<eGPSOriginType, Dictionary<string, eWaypointSymbolId>> s_lpo_string;
        /// <summary>
        /// Read table for numeric codes: origin, then code, then symbol, also many-to-one (GPX 3,
        /// 32, 49, 53, 56, 60 and 67 all give Fish). Only GPX and Garmin get entries, so numbers
        /// are understood for those two origins alone.
        /// </summary>
        private static Dictionary<eGPSOriginType, Dictionary<int, eWaypointSymbolId>> s_lpo_number;
        /// <summary>
        /// Write table for names: origin, then symbol, then the single name emitted. A symbol
        /// absent from an origin's inner table is written as that origin's RoundPin name.
        /// </summary>
        private static Dictionary<eGPSOriginType, Dictionary<eWaypointSymbolId, string>> s_lpo_lorrozo_to_string;
        /// <summary>
        /// Write table for numeric codes, one code per symbol where the read table may hold
        /// several. LorroZo has no entry here, so writing a number for LorroZo yields -1 unless the
        /// original is reused.
        /// </summary>
        private static Dictionary<eGPSOriginType, Dictionary<eWaypointSymbolId, int>> s_lpo_lorrozo_to_number;
        /// <summary>
        /// The writers compare this with the requested origin to decide whether to hand back the
        /// stored original instead of translating.
        /// </summary>
        private eGPSOriginType m_OriginalType;
        /// <summary>
        /// Source name, returned verbatim when writing to the same origin with use_original set,
        /// even if it is empty.
        /// </summary>
        private string m_OriginalName;
        /// <summary>
        /// Source code, -1 when none was given; returned verbatim under the same condition as the
        /// name.
        /// </summary>
        private int m_OriginalNumber;
        /// <summary>
        /// The writers translate this value through the tables whenever the original is not reused.
        /// </summary>
        private eWaypointSymbolId m_LorrozoSymbol;


        /// <summary>
        /// A default instance reports GPX as its origin, so LorroZoToOriginTypeString(GPX, true)
        /// returns the empty OriginalName and LorroZoToOriginTypeNumber(GPX, true) returns -1, not
        /// the table values "waypoint" and 0 that RoundPin would give.
        /// </summary>
        public WaypointSymbol()
        {
            OriginalType = eGPSOriginType.GPX;
            OriginalName = string.Empty;
            OriginalNumber = -1;
            LorrozoSymbol = WaypointSymbol.eWaypointSymbolId.RoundPin;
        }
        /// <summary>
        /// Runs once, before the class is first used, and builds every table. Each entry goes in
        /// through Dictionary.Add, which throws on a repeated key; a duplicate here makes the
        /// constructor fail, and the type then stays unusable for the rest of the process. Check
        /// that a key is not already present before adding a mapping.
        /// </summary>
        static WaypointSymbol()
        {
            // The outer dictionaries must exist first because each inner table is attached to its
            // origin key by indexer assignment below.
            s_lpo_string = new Dictionary<eGPSOriginType, Dictionary<string, eWaypointSymbolId>>();
            s_lpo_number = new Dictionary<eGPSOriginType, Dictionary<int, eWaypointSymbolId>>();
            s_lpo_lorrozo_to_string = new Dictionary<eGPSOriginType, Dictionary<eWaypointSymbolId, string>>();
            s_lpo_lorrozo_to_number = new Dictionary<eGPSOriginType, Dictionary<eWaypointSymbolId, int>>();

	        // GPX write names. The GPX read table is keyed separately, so editing a name here does
	        // not change what is accepted on read.
	        s_lpo_lorrozo_to_string[eGPSOriginType.GPX] = new Dictionary<eWaypointSymbolId, string>();
            s_lpo_lorrozo_to_string[eGPSOriginType.GPX].Add(eWaypointSymbolId.RoundPin, "waypoint");
            s_lpo_lorrozo_to_string[eGPSOriginType.GPX].Add(eWaypointSymbolId.Home, "residence");
            s_lpo_lorrozo_to_string[eGPSOriginType.GPX].Add(eWaypointSymbolId.Plus, "crossing");
            s_lpo_lorrozo_to_string[eGPSOriginType.GPX].Add(eWaypointSymbolId.Fish, "symbol");
            s_lpo_lorrozo_to_string[eGPSOriginType.GPX].Add(eWaypointSymbolId.Duck, "navaid,blue");
            s_lpo_lorrozo_to_string[eGPSOriginType.GPX].Add(eWaypointSymbolId.Anchor, "anchor");
            s_lpo_lorrozo_to_string[eGPSOriginType.GPX].Add(eWaypointSymbolId.Airport, "airport");
            s_lpo_lorrozo_to_string[eGPSOriginType.GPX].Add(eWaypointSymbolId.Camp, "campground");
            s_lpo_lorrozo_to_string[eGPSOriginType.GPX].Add(eWaypointSymbolId.Danger, "danger");
            s_lpo_lorrozo_to_string[eGPSOriginType.GPX].Add(eWaypointSymbolId.Fuel, "fuel");
            s_lpo_lorrozo_to_string[eGPSOriginType.GPX].Add(eWaypointSymbolId.Rocks, "rocks");
            s_lpo_lorrozo_to_string[eGPSOriginType.GPX].Add(eWaypointSymbolId.Weed, "weed");
            s_lpo_lorrozo_to_string[eGPSOriginType.GPX].Add(eWaypointSymbolId.Wreck, "wreck");
            s_lpo_lorrozo_to_string[eGPSOriginType.GPX].Add(eWaypointSymbolId.Phone, "phone");
            s_lpo_lorrozo_to_string[eGPSOriginType.GPX].Add(eWaypointSymbolId.Restaurant, "restaurant");
            // The Mooring name is fetched through ResourceStringLoader while the static
            // constructor runs, instead of being written inline; whatever it returns is the name
            // written for Mooring in GPX.
            s_lpo_lorrozo_to_string[eGPSOriginType.GPX].Add(eWaypointSymbolId.Mooring, ResourceStringLoader.GetString(-2009751329));
            s_lpo_lorrozo_to_string[eGPSOriginType.GPX].Add(eWaypointSymbolId.Pier, "dock");
            s_lpo_lorrozo_to_string[eGPSOriginType.GPX].Add(eWaypointSymbolId.Ramp, "skiing");
            s_lpo_lorrozo_to_string[eGPSOriginType.GPX].Add(eWaypointSymbolId.Diamond, "scuba");
            s_lpo_lorrozo_to_string[eGPSOriginType.GPX].Add(eWaypointSymbolId.Flag, "flag,blue");
            s_lpo_lorrozo_to_string[eGPSOriginType.GPX].Add(eWaypointSymbolId.Water, "drinking water");
            s_lpo_lorrozo_to_string[eGPSOriginType.GPX].Add(eWaypointSymbolId.Tree, "forest");
            s_lpo_lorrozo_to_string[eGPSOriginType.GPX].Add(eWaypointSymbolId.Recording, "radio beacon");
            s_lpo_lorrozo_to_string[eGPSOriginType.GPX].Add(eWaypointSymbolId.Camera, "scenic area");
            s_lpo_lorrozo_to_string[eGPSOriginType.GPX].Add(eWaypointSymbolId.Info, "information");
            s_lpo_lorrozo_to_string[eGPSOriginType.GPX].Add(eWaypointSymbolId.Picnic, "picnic area");
            s_lpo_lorrozo_to_string[eGPSOriginType.GPX].Add(eWaypointSymbolId.Exclamation, "medical");

	        // GPX read names, all lowercase. A GPX name missing here is still tried against the
	        // LorroZo names, so "Anchor" from a GPX source, which is not a key here ("heart" is),
	        // still resolves to Anchor through the LorroZo table.
	        s_lpo_string[eGPSOriginType.GPX] = new Dictionary<string, eWaypointSymbolId>();

	        // RoundPin is written as "waypoint", but "waypoint" is not a key here; read as GPX, it
	        // falls through to the LorroZo names, finds nothing and gets the RoundPin default, so
	        // the result is the same symbol.
	        s_lpo_string[eGPSOriginType.GPX].Add("marina", eWaypointSymbolId.RoundPin);
	        s_lpo_string[eGPSOriginType.GPX].Add("home", eWaypointSymbolId.Home);
	        s_lpo_string[eGPSOriginType.GPX].Add("intersection", eWaypointSymbolId.Plus);
	        s_lpo_string[eGPSOriginType.GPX].Add("large red triangle", eWaypointSymbolId.Fish);
	        s_lpo_string[eGPSOriginType.GPX].Add("large blue dot", eWaypointSymbolId.Duck);
	        s_lpo_string[eGPSOriginType.GPX].Add("heart", eWaypointSymbolId.Anchor);
	        s_lpo_string[eGPSOriginType.GPX].Add("small blue dot", eWaypointSymbolId.Airport);
	        s_lpo_string[eGPSOriginType.GPX].Add("large blue diamond", eWaypointSymbolId.Camp);
	        s_lpo_string[eGPSOriginType.GPX].Add("oil field", eWaypointSymbolId.Danger);
	        s_lpo_string[eGPSOriginType.GPX].Add("fuel", eWaypointSymbolId.Fuel);
	        s_lpo_string[eGPSOriginType.GPX].Add("soft green square", eWaypointSymbolId.Rocks);
	        s_lpo_string[eGPSOriginType.GPX].Add("soft green dot", eWaypointSymbolId.Weed);
	        s_lpo_string[eGPSOriginType.GPX].Add("green diamond", eWaypointSymbolId.Wreck);
	        s_lpo_string[eGPSOriginType.GPX].Add("spend minute", eWaypointSymbolId.Phone);
	        s_lpo_string[eGPSOriginType.GPX].Add("restaurant", eWaypointSymbolId.Restaurant);
	        // Second key for Restaurant; the write table emits only "restaurant" for that symbol.
	        s_lpo_string[eGPSOriginType.GPX].Add("dining", eWaypointSymbolId.Restaurant);
	        s_lpo_string[eGPSOriginType.GPX].Add("battery exchange", eWaypointSymbolId.Mooring);
	        s_lpo_string[eGPSOriginType.GPX].Add("dam", eWaypointSymbolId.Pier);
	        s_lpo_string[eGPSOriginType.GPX].Add("wrecker", eWaypointSymbolId.Ramp);
	        s_lpo_string[eGPSOriginType.GPX].Add("large red diamond", eWaypointSymbolId.Diamond);
	        s_lpo_string[eGPSOriginType.GPX].Add("small red diamond", eWaypointSymbolId.Flag);
	        s_lpo_string[eGPSOriginType.GPX].Add("large cyan dot", eWaypointSymbolId.Water);
	        s_lpo_string[eGPSOriginType.GPX].Add("tree", eWaypointSymbolId.Tree);
	        s_lpo_string[eGPSOriginType.GPX].Add("telephone", eWaypointSymbolId.Recording);
	        s_lpo_string[eGPSOriginType.GPX].Add("camera", eWaypointSymbolId.Camera);
	        s_lpo_string[eGPSOriginType.GPX].Add("fishing area", eWaypointSymbolId.Fish);
	        s_lpo_string[eGPSOriginType.GPX].Add("milestone", eWaypointSymbolId.Plus);
	        s_lpo_string[eGPSOriginType.GPX].Add("depth - foot rock", eWaypointSymbolId.Weed);
	        s_lpo_string[eGPSOriginType.GPX].Add("ball park", eWaypointSymbolId.Info);
	        s_lpo_string[eGPSOriginType.GPX].Add("nervous crab", eWaypointSymbolId.Fish);
	        s_lpo_string[eGPSOriginType.GPX].Add("dead crab", eWaypointSymbolId.Fish);
	        s_lpo_string[eGPSOriginType.GPX].Add("golf course", eWaypointSymbolId.Picnic);
	        s_lpo_string[eGPSOriginType.GPX].Add("starfish", eWaypointSymbolId.Fish);
	        s_lpo_string[eGPSOriginType.GPX].Add("depth - weird fish", eWaypointSymbolId.Exclamation);
	        s_lpo_string[eGPSOriginType.GPX].Add("half - moon", eWaypointSymbolId.Rocks);
	        s_lpo_string[eGPSOriginType.GPX].Add("active crab", eWaypointSymbolId.Fish);
	        s_lpo_string[eGPSOriginType.GPX].Add("bird", eWaypointSymbolId.Tree);
	        s_lpo_string[eGPSOriginType.GPX].Add("sunfish", eWaypointSymbolId.Fish);

	        // GPX read codes. Gaps such as 5, 19 or 21 have no entry, and NumberToLorroZoSymbol
	        // turns them into RoundPin.
	        s_lpo_number[eGPSOriginType.GPX] = new Dictionary<int, eWaypointSymbolId>();


	        // These codes are table data, not the enum's underlying values: Home's enum value is
	        // 11, but its GPX code is 1.
	        s_lpo_number[eGPSOriginType.GPX].Add(0, eWaypointSymbolId.RoundPin);
	        s_lpo_number[eGPSOriginType.GPX].Add(1, eWaypointSymbolId.Home);
	        s_lpo_number[eGPSOriginType.GPX].Add(2, eWaypointSymbolId.Plus);
	        s_lpo_number[eGPSOriginType.GPX].Add(3, eWaypointSymbolId.Fish);
	        s_lpo_number[eGPSOriginType.GPX].Add(4, eWaypointSymbolId.Duck);
	        s_lpo_number[eGPSOriginType.GPX].Add(6, eWaypointSymbolId.Anchor);
	        s_lpo_number[eGPSOriginType.GPX].Add(7, eWaypointSymbolId.Airport);
	        s_lpo_number[eGPSOriginType.GPX].Add(8, eWaypointSymbolId.Camp);
	        s_lpo_number[eGPSOriginType.GPX].Add(9, eWaypointSymbolId.Danger);
	        s_lpo_number[eGPSOriginType.GPX].Add(10, eWaypointSymbolId.Fuel);
	        s_lpo_number[eGPSOriginType.GPX].Add(11, eWaypointSymbolId.Rocks);
	        s_lpo_number[eGPSOriginType.GPX].Add(12, eWaypointSymbolId.Weed);
	        s_lpo_number[eGPSOriginType.GPX].Add(13, eWaypointSymbolId.Wreck);
	        s_lpo_number[eGPSOriginType.GPX].Add(14, eWaypointSymbolId.Phone);
	        s_lpo_number[eGPSOriginType.GPX].Add(15, eWaypointSymbolId.Restaurant);
	        // Both 15 and 16 read as Restaurant, but the GPX write table holds 15, so a symbol
	        // read from 16 is written as 15 unless the original number is reused.
	        s_lpo_number[eGPSOriginType.GPX].Add(16, eWaypointSymbolId.Restaurant);
	        s_lpo_number[eGPSOriginType.GPX].Add(17, eWaypointSymbolId.Mooring);
	        s_lpo_number[eGPSOriginType.GPX].Add(18, eWaypointSymbolId.Pier);
	        s_lpo_number[eGPSOriginType.GPX].Add(20, eWaypointSymbolId.Ramp);
	        s_lpo_number[eGPSOriginType.GPX].Add(22, eWaypointSymbolId.Diamond);
	        s_lpo_number[eGPSOriginType.GPX].Add(23, eWaypointSymbolId.Flag);
	        s_lpo_number[eGPSOriginType.GPX].Add(26, eWaypointSymbolId.Water);
	        s_lpo_number[eGPSOriginType.GPX].Add(27, eWaypointSymbolId.Tree);
	        s_lpo_number[eGPSOriginType.GPX].Add(28, eWaypointSymbolId.Recording);
	        s_lpo_number[eGPSOriginType.GPX].Add(29, eWaypointSymbolId.Camera);
	        s_lpo_number[eGPSOriginType.GPX].Add(32, eWaypointSymbolId.Fish);
	        s_lpo_number[eGPSOriginType.GPX].Add(40, eWaypointSymbolId.Plus);
	        s_lpo_number[eGPSOriginType.GPX].Add(43, eWaypointSymbolId.Weed);
	        s_lpo_number[eGPSOriginType.GPX].Add(47, eWaypointSymbolId.Info);
	        s_lpo_number[eGPSOriginType.GPX].Add(49, eWaypointSymbolId.Fish);
	        s_lpo_number[eGPSOriginType.GPX].Add(53, eWaypointSymbolId.Fish);
	        s_lpo_number[eGPSOriginType.GPX].Add(54, eWaypointSymbolId.Picnic);
	        s_lpo_number[eGPSOriginType.GPX].Add(56, eWaypointSymbolId.Fish);
	        s_lpo_number[eGPSOriginType.GPX].Add(58, eWaypointSymbolId.Exclamation);
	        s_lpo_number[eGPSOriginType.GPX].Add(59, eWaypointSymbolId.Rocks);
	        s_lpo_number[eGPSOriginType.GPX].Add(60, eWaypointSymbolId.Fish);
	        s_lpo_number[eGPSOriginType.GPX].Add(64, eWaypointSymbolId.Tree);
	        s_lpo_number[eGPSOriginType.GPX].Add(67, eWaypointSymbolId.Fish);

	        // GPX write codes, one per symbol. Every value here is also a key in the GPX read
	        // table for the same symbol, so a written code reads back as the symbol it came from.
	        s_lpo_lorrozo_to_number[eGPSOriginType.GPX] = new Dictionary<eWaypointSymbolId, int>();


	        s_lpo_lorrozo_to_number[eGPSOriginType.GPX].Add(eWaypointSymbolId.RoundPin,	0);
	        s_lpo_lorrozo_to_number[eGPSOriginType.GPX].Add(eWaypointSymbolId.Home,	1);
	        s_lpo_lorrozo_to_number[eGPSOriginType.GPX].Add(eWaypointSymbolId.Plus,	2);
	        s_lpo_lorrozo_to_number[eGPSOriginType.GPX].Add(eWaypointSymbolId.Fish,   3);
	        s_lpo_lorrozo_to_number[eGPSOriginType.GPX].Add(eWaypointSymbolId.Duck,	4);
	        s_lpo_lorrozo_to_number[eGPSOriginType.GPX].Add(eWaypointSymbolId.Anchor,	6);
	        s_lpo_lorrozo_to_number[eGPSOriginType.GPX].Add(eWaypointSymbolId.Airport,	7);
	        s_lpo_lorrozo_to_number[eGPSOriginType.GPX].Add(eWaypointSymbolId.Camp,   8);
	        s_lpo_lorrozo_to_number[eGPSOriginType.GPX].Add(eWaypointSymbolId.Danger,	9);
	        s_lpo_lorrozo_to_number[eGPSOriginType.GPX].Add(eWaypointSymbolId.Fuel,	10);
	        s_lpo_lorrozo_to_number[eGPSOriginType.GPX].Add(eWaypointSymbolId.Rocks,	11);
	        s_lpo_lorrozo_to_number[eGPSOriginType.GPX].Add(eWaypointSymbolId.Weed,	12);
	        s_lpo_lorrozo_to_number[eGPSOriginType.GPX].Add(eWaypointSymbolId.Wreck,	13);
	        s_lpo_lorrozo_to_number[eGPSOriginType.GPX].Add(eWaypointSymbolId.Phone,	14);
	        s_lpo_lorrozo_to_number[eGPSOriginType.GPX].Add(eWaypointSymbolId.Restaurant,	15);
	        s_lpo_lorrozo_to_number[eGPSOriginType.GPX].Add(eWaypointSymbolId.Mooring,	17);
	        s_lpo_lorrozo_to_number[eGPSOriginType.GPX].Add(eWaypointSymbolId.Pier,	18);
	        s_lpo_lorrozo_to_number[eGPSOriginType.GPX].Add(eWaypointSymbolId.Ramp,	20);
	        s_lpo_lorrozo_to_number[eGPSOriginType.GPX].Add(eWaypointSymbolId.Diamond,	22);
	        s_lpo_lorrozo_to_number[eGPSOriginType.GPX].Add(eWaypointSymbolId.Flag,	23);
	        s_lpo_lorrozo_to_number[eGPSOriginType.GPX].Add(eWaypointSymbolId.Water,	26);
	        s_lpo_lorrozo_to_number[eGPSOriginType.GPX].Add(eWaypointSymbolId.Tree,	27);
	        s_lpo_lorrozo_to_number[eGPSOriginType.GPX].Add(eWaypointSymbolId.Recording,	28);
	        s_lpo_lorrozo_to_number[eGPSOriginType.GPX].Add(eWaypointSymbolId.Camera,	29);
	        s_lpo_lorrozo_to_number[eGPSOriginType.GPX].Add(eWaypointSymbolId.Info,	47);
	        s_lpo_lorrozo_to_number[eGPSOriginType.GPX].Add(eWaypointSymbolId.Picnic,	54);
	        s_lpo_lorrozo_to_number[eGPSOriginType.GPX].Add(eWaypointSymbolId.Exclamation, 58);

	        // GPX and Garmin symbols missing here, such as Pier, are written as "diamond", the
	        // RoundPin entry, even though Pier has its own Garmin code. Each name here is also a
	        // key in the Garmin read table for the same symbol, so written names read back
	        // unchanged.
	        s_lpo_lorrozo_to_string[eGPSOriginType.Garmin] = new Dictionary<eWaypointSymbolId, string>();
	        s_lpo_lorrozo_to_string[eGPSOriginType.Garmin].Add(eWaypointSymbolId.RoundPin, "diamond");
	        s_lpo_lorrozo_to_string[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Diamond, "large diamond");
	        s_lpo_lorrozo_to_string[eGPSOriginType.Garmin].Add(eWaypointSymbolId.X, "x");
	        s_lpo_lorrozo_to_string[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Plus, "crossing");
	        s_lpo_lorrozo_to_string[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Fish, "dot");
	        s_lpo_lorrozo_to_string[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Bait, "green dot");
	        s_lpo_lorrozo_to_string[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Weed, "soft green dot");
	        s_lpo_lorrozo_to_string[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Rocks, "soft green square");
	        s_lpo_lorrozo_to_string[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Home, "house");
	        s_lpo_lorrozo_to_string[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Fuel, "fuel");
	        s_lpo_lorrozo_to_string[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Restaurant, "dining");
	        s_lpo_lorrozo_to_string[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Phone, "spend minute");
	        s_lpo_lorrozo_to_string[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Airport, "airport");
	        s_lpo_lorrozo_to_string[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Exclamation, "medical");
	        s_lpo_lorrozo_to_string[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Tree, "tree");
	        s_lpo_lorrozo_to_string[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Camp, "campground");
	        s_lpo_lorrozo_to_string[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Picnic, "picture area");
	        s_lpo_lorrozo_to_string[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Danger, "danger area");
	        s_lpo_lorrozo_to_string[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Wreck, "green diamond");
	        s_lpo_lorrozo_to_string[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Anchor, "heart");
	        s_lpo_lorrozo_to_string[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Ramp, "skiing");
	        s_lpo_lorrozo_to_string[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Flag, "small red diamond");
	        s_lpo_lorrozo_to_string[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Star, "small dotted square");

	        // Garmin read names, including aliases that fold into one symbol: "dot", "black dot",
	        // "small black square" and "large red triangle" all read as Fish.
	        s_lpo_string[eGPSOriginType.Garmin] = new Dictionary<string, eWaypointSymbolId>();


	        s_lpo_string[eGPSOriginType.Garmin].Add("diamond", eWaypointSymbolId.RoundPin);
	        s_lpo_string[eGPSOriginType.Garmin].Add("large diamond", eWaypointSymbolId.Diamond);
	        s_lpo_string[eGPSOriginType.Garmin].Add("x", eWaypointSymbolId.X);
	        s_lpo_string[eGPSOriginType.Garmin].Add("crossing", eWaypointSymbolId.Plus);
	        s_lpo_string[eGPSOriginType.Garmin].Add("dot", eWaypointSymbolId.Fish);
	        s_lpo_string[eGPSOriginType.Garmin].Add("black dot", eWaypointSymbolId.Fish);
	        s_lpo_string[eGPSOriginType.Garmin].Add("small black square", eWaypointSymbolId.Fish);
	        s_lpo_string[eGPSOriginType.Garmin].Add("green dot", eWaypointSymbolId.Bait);
	        s_lpo_string[eGPSOriginType.Garmin].Add("soft green dot", eWaypointSymbolId.Weed);
	        s_lpo_string[eGPSOriginType.Garmin].Add("soft blue dot", eWaypointSymbolId.Weed);
	        s_lpo_string[eGPSOriginType.Garmin].Add("soft green square", eWaypointSymbolId.Rocks);
	        s_lpo_string[eGPSOriginType.Garmin].Add("house", eWaypointSymbolId.Home);
	        s_lpo_string[eGPSOriginType.Garmin].Add("large blue square", eWaypointSymbolId.Home);
	        s_lpo_string[eGPSOriginType.Garmin].Add("fuel", eWaypointSymbolId.Fuel);
	        s_lpo_string[eGPSOriginType.Garmin].Add("dining", eWaypointSymbolId.Restaurant);
	        s_lpo_string[eGPSOriginType.Garmin].Add("spend minute", eWaypointSymbolId.Phone);
	        s_lpo_string[eGPSOriginType.Garmin].Add("airport", eWaypointSymbolId.Airport);
	        s_lpo_string[eGPSOriginType.Garmin].Add("medical", eWaypointSymbolId.Exclamation);
	        s_lpo_string[eGPSOriginType.Garmin].Add("tree", eWaypointSymbolId.Tree);
	        s_lpo_string[eGPSOriginType.Garmin].Add("campground", eWaypointSymbolId.Camp);
	        s_lpo_string[eGPSOriginType.Garmin].Add("picture area", eWaypointSymbolId.Picnic);
	        s_lpo_string[eGPSOriginType.Garmin].Add("danger area", eWaypointSymbolId.Danger);
	        s_lpo_string[eGPSOriginType.Garmin].Add("large red triangle", eWaypointSymbolId.Fish);
	        s_lpo_string[eGPSOriginType.Garmin].Add("bait", eWaypointSymbolId.Bait);
	        s_lpo_string[eGPSOriginType.Garmin].Add("green diamond", eWaypointSymbolId.Wreck);
	        s_lpo_string[eGPSOriginType.Garmin].Add("heart", eWaypointSymbolId.Anchor);
	        s_lpo_string[eGPSOriginType.Garmin].Add("skiing", eWaypointSymbolId.Ramp);
	        s_lpo_string[eGPSOriginType.Garmin].Add("small red diamond", eWaypointSymbolId.Flag);
	        s_lpo_string[eGPSOriginType.Garmin].Add("red diamond", eWaypointSymbolId.Flag);
	        s_lpo_string[eGPSOriginType.Garmin].Add("small dotted square", eWaypointSymbolId.Star);

	        s_lpo_number[eGPSOriginType.Garmin] = new Dictionary<int, eWaypointSymbolId>();


	        // Garmin read codes. Entry order does not matter for a dictionary, so codes need not
	        // be ascending; only uniqueness of each key counts.
	        s_lpo_number[eGPSOriginType.Garmin].Add(10000, eWaypointSymbolId.RoundPin);
	        s_lpo_number[eGPSOriginType.Garmin].Add(10003, eWaypointSymbolId.X);
	        s_lpo_number[eGPSOriginType.Garmin].Add(10083, eWaypointSymbolId.Weed);
	        s_lpo_number[eGPSOriginType.Garmin].Add(10084, eWaypointSymbolId.Rocks);
	        s_lpo_number[eGPSOriginType.Garmin].Add(10006, eWaypointSymbolId.Plus);
	        s_lpo_number[eGPSOriginType.Garmin].Add(10007, eWaypointSymbolId.Home);
	        s_lpo_number[eGPSOriginType.Garmin].Add(10010, eWaypointSymbolId.Fuel);
	        s_lpo_number[eGPSOriginType.Garmin].Add(10011, eWaypointSymbolId.Restaurant);
	        s_lpo_number[eGPSOriginType.Garmin].Add(10012, eWaypointSymbolId.Phone);
	        s_lpo_number[eGPSOriginType.Garmin].Add(10013, eWaypointSymbolId.Airport);
	        s_lpo_number[eGPSOriginType.Garmin].Add(10016, eWaypointSymbolId.Exclamation);
	        s_lpo_number[eGPSOriginType.Garmin].Add(10021, eWaypointSymbolId.Tree);
	        s_lpo_number[eGPSOriginType.Garmin].Add(10023, eWaypointSymbolId.Camp);
	        s_lpo_number[eGPSOriginType.Garmin].Add(10024, eWaypointSymbolId.Picnic);
	        s_lpo_number[eGPSOriginType.Garmin].Add(10030, eWaypointSymbolId.Danger);
	        s_lpo_number[eGPSOriginType.Garmin].Add(10031, eWaypointSymbolId.Fish);
	        s_lpo_number[eGPSOriginType.Garmin].Add(10032, eWaypointSymbolId.Bait);
	        s_lpo_number[eGPSOriginType.Garmin].Add(10034, eWaypointSymbolId.Wreck);
	        s_lpo_number[eGPSOriginType.Garmin].Add(10035, eWaypointSymbolId.Anchor);
	        s_lpo_number[eGPSOriginType.Garmin].Add(10037, eWaypointSymbolId.Ramp);
	        s_lpo_number[eGPSOriginType.Garmin].Add(10038, eWaypointSymbolId.Flag);
	        s_lpo_number[eGPSOriginType.Garmin].Add(10041, eWaypointSymbolId.Pier);
	        // Flag has three read codes (10038, 10063, 10081), and only 10038 is written back.
	        s_lpo_number[eGPSOriginType.Garmin].Add(10063, eWaypointSymbolId.Flag);
	        s_lpo_number[eGPSOriginType.Garmin].Add(10081, eWaypointSymbolId.Flag);
	        s_lpo_number[eGPSOriginType.Garmin].Add(10074, eWaypointSymbolId.Star);
	        

	        // Garmin write codes, one per symbol. Each reads back through the Garmin read table to
	        // the same symbol.
	        s_lpo_lorrozo_to_number[eGPSOriginType.Garmin] = new Dictionary<eWaypointSymbolId, int>();


	        s_lpo_lorrozo_to_number[eGPSOriginType.Garmin].Add(eWaypointSymbolId.RoundPin,	10000);
	        s_lpo_lorrozo_to_number[eGPSOriginType.Garmin].Add(eWaypointSymbolId.X,	10003);
	        s_lpo_lorrozo_to_number[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Weed,	10083);
	        s_lpo_lorrozo_to_number[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Rocks,	10084);
	        s_lpo_lorrozo_to_number[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Plus,	10006);
	        s_lpo_lorrozo_to_number[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Home,	10007);
	        s_lpo_lorrozo_to_number[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Fuel,	10010);
	        s_lpo_lorrozo_to_number[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Restaurant, 10011);
	        s_lpo_lorrozo_to_number[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Phone,	10012);
	        s_lpo_lorrozo_to_number[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Airport,	10013);
	        s_lpo_lorrozo_to_number[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Exclamation, 10016);
	        s_lpo_lorrozo_to_number[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Tree,	10021);
	        s_lpo_lorrozo_to_number[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Camp,	10023);
	        s_lpo_lorrozo_to_number[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Picnic, 10024);
	        s_lpo_lorrozo_to_number[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Danger,	10030);
	        s_lpo_lorrozo_to_number[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Fish,	10031);
	        s_lpo_lorrozo_to_number[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Bait,	10032);
	        s_lpo_lorrozo_to_number[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Wreck,	10034);
	        s_lpo_lorrozo_to_number[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Anchor,	10035);
	        s_lpo_lorrozo_to_number[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Ramp,	10037);
	        s_lpo_lorrozo_to_number[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Flag,	10038);
	        s_lpo_lorrozo_to_number[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Pier,	10041);
            s_lpo_lorrozo_to_number[eGPSOriginType.Garmin].Add(eWaypointSymbolId.Star, 10074);

	        // The LorroZo tables are derived from the enum instead of listed, so they cover every
	        // member exactly once and pick up new members automatically. No LorroZo number tables
	        // are built.
	        s_lpo_string[eGPSOriginType.LorroZo] = new Dictionary<string, eWaypointSymbolId>();
	        s_lpo_lorrozo_to_string[eGPSOriginType.LorroZo] = new Dictionary<eWaypointSymbolId, string>();
        	
	        // Enum.GetValues returns members in ascending value order. Order does not affect the
	        // dictionaries, but two members whose lowercased names matched would make Add throw.
	        eWaypointSymbolId[] lorrozo_symbol_ids = (eWaypointSymbolId[])Enum.GetValues(typeof(eWaypointSymbolId));
	        foreach (eWaypointSymbolId lorrozo_symbol_id in lorrozo_symbol_ids)
	        {
		        // Example: FishHook gives the key and written name "fishhook", which
		        // StringToLorroZoSymbol also uses as its fallback for any origin.
		        s_lpo_string[eGPSOriginType.LorroZo].Add(lorrozo_symbol_id.ToString().ToLower(), lorrozo_symbol_id);
		        s_lpo_lorrozo_to_string[eGPSOriginType.LorroZo].Add(lorrozo_symbol_id, lorrozo_symbol_id.ToString().ToLower());
	        }
        }
       


        /// <summary>
        /// Picks an origin by case-insensitive substring match against the enum names Lowrance,
        /// Humminbird and Garmin, in that order, and returns the first hit. Example: "GARMIN
        /// GPSMAP" lowercases to text containing "garmin" and yields Garmin; text containing both
        /// "lowrance" and "garmin" yields Lowrance. GPX and LorroZo are never returned. A null
        /// argument throws from ToLower.
        /// </summary>
        public static eGPSOriginType guess_origin(string origin_string)
        {
            List<eGPSOriginType> list_of_origins = new List<eGPSOriginType>()
            {
                eGPSOriginType.Lowrance,
                eGPSOriginType.Humminbird,
                eGPSOriginType.Garmin
            };

	        // Undefined stays the result when none of the listed names occurs, including for an
	        // empty string.
	        eGPSOriginType ret_val = eGPSOriginType.Undefined;
	        foreach (eGPSOriginType origin in list_of_origins)
	        {
		        // Matching uses the enum member names, so renaming a member changes which texts
		        // are recognized.
		        if (origin_string.ToLower().Contains(origin.ToString().ToLower()))
		        {
			        ret_val = origin;
			        break;
		        }
	        }
	        return ret_val;
        }
        /// <summary>
        /// OriginalType, OriginalName and OriginalNumber are plain storage; the writers consult
        /// them only when use_original is true.
        /// </summary>
        public eGPSOriginType OriginalType
        {
	        get { return m_OriginalType; }
	        set { m_OriginalType = value; }
        }

        public string OriginalName
        {
	        get { return m_OriginalName; }
	        set { m_OriginalName = value; }
        }

        public int OriginalNumber
        {
	        get { return m_OriginalNumber; }
	        set { m_OriginalNumber = value; }
        }

        /// <summary>
        /// Setting this does not update the stored original name or number. When use_original is
        /// set and the origin matches, the writers ignore this value entirely.
        /// </summary>
        public eWaypointSymbolId LorrozoSymbol
        {
	        get { return m_LorrozoSymbol; }
	        set { m_LorrozoSymbol = value; }
        }

        /// <summary>
        /// Produces the symbol name for an origin, trying four sources in order. First comes the
        /// stored original when use_original is set and the origin matches. Then the origin's name
        /// for LorrozoSymbol, then the origin's RoundPin name. Last is the literal "waypoint" for
        /// origins with no write table, such as Lowrance or Humminbird. Examples: Pier written for
        /// Garmin gives "diamond"; any symbol written for LorroZo gives its lowercased enum name,
        /// since that table is complete.
        /// </summary>
        public string LorroZoToOriginTypeString(eGPSOriginType origin, bool use_original)
        {
	        if (use_original && OriginalType == origin)
		        return OriginalName;
	        else if (s_lpo_lorrozo_to_string.ContainsKey(origin) && s_lpo_lorrozo_to_string[origin].ContainsKey(LorrozoSymbol))
		        return s_lpo_lorrozo_to_string[origin][LorrozoSymbol];
	        else if (s_lpo_lorrozo_to_string.ContainsKey(origin) && s_lpo_lorrozo_to_string[origin].ContainsKey(eWaypointSymbolId.RoundPin))
		        return s_lpo_lorrozo_to_string[origin][eWaypointSymbolId.RoundPin];
	        else
		        return "waypoint";
        }

        /// <summary>
        /// Follows the same four-step order as the string writer, with -1 as the final fallback.
        /// For LorroZo, Lowrance or Humminbird there is no number table, so the result is -1 unless
        /// the original is reused. For GPX, FishHook has no entry and falls back to RoundPin's 0.
        /// </summary>
        public int LorroZoToOriginTypeNumber(eGPSOriginType origin, bool use_original)
        {
	        if (use_original && OriginalType == origin)
		        return OriginalNumber;
	        else if (s_lpo_lorrozo_to_number.ContainsKey(origin) && s_lpo_lorrozo_to_number[origin].ContainsKey(LorrozoSymbol))
		        return s_lpo_lorrozo_to_number[origin][LorrozoSymbol];
	        else if (s_lpo_lorrozo_to_number.ContainsKey(origin) && s_lpo_lorrozo_to_number[origin].ContainsKey(eWaypointSymbolId.RoundPin))
		        return s_lpo_lorrozo_to_number[origin][eWaypointSymbolId.RoundPin];
	        else
		        return -1;
        }

        /// <summary>
        /// Reads a name case-insensitively: first in the origin's table, then in the LorroZo
        /// enum-name table, and otherwise returns RoundPin, so an unknown name never raises an
        /// error. Example with Garmin: "Red Diamond" becomes "red diamond" and reads as Flag, while
        /// "PushPin" is not a Garmin key but matches "pushpin" in the LorroZo table. A null
        /// symbol_string throws from ToLower.
        /// </summary>
        public static eWaypointSymbolId StringToLorroZoSymbol(eGPSOriginType origin, string symbol_string)
        {
	        eWaypointSymbolId ret_val = eWaypointSymbolId.RoundPin;
	        // An origin without a table, such as Undefined or Lowrance, goes straight to the
	        // LorroZo names. That table always exists because the static constructor builds it
	        // unconditionally.
	        if (s_lpo_string.ContainsKey(origin) && s_lpo_string[origin].ContainsKey(symbol_string.ToLower()))
		        ret_val = s_lpo_string[origin][symbol_string.ToLower()];
	        else if (s_lpo_string[eGPSOriginType.LorroZo].ContainsKey(symbol_string.ToLower()))
		        ret_val = s_lpo_string[eGPSOriginType.LorroZo][symbol_string.ToLower()];
	        return ret_val;
        }

        /// <summary>
        /// Reads a numeric code for GPX or Garmin; any other origin, and any code without an entry,
        /// gives RoundPin. There is no LorroZo fallback for numbers. Example: Garmin 10063 reads as
        /// Flag, GPX 5 reads as RoundPin.
        /// </summary>
        public static eWaypointSymbolId NumberToLorroZoSymbol(eGPSOriginType origin, int symbol_number)
        {
	        // Because RoundPin is also the default, a caller cannot tell an unknown code from a
	        // real RoundPin code (GPX 0, Garmin 10000) by the result alone.
	        eWaypointSymbolId ret_val = eWaypointSymbolId.RoundPin;
	        if (s_lpo_number.ContainsKey(origin) && s_lpo_number[origin].ContainsKey(symbol_number))
		        ret_val = s_lpo_number[origin][symbol_number];
	        return ret_val;
        }
    }
}
