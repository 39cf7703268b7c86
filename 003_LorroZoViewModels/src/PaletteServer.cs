/*
 * Builds one fixed set of nine colour palettes and hands it out through a single shared instance,
 * which the private constructor creates on the first read of Instance. The constructor fills the
 * palette list, then picks defaults by list position: one for tracks, and one for each of six
 * sonar channels, kept in a channel-keyed dictionary. The Default...SonarPalette properties read
 * that dictionary, palette_for_sonar_channel routes a channel to one of them, and
 * palette_for_identifier searches the list before falling back to the dictionary. Because defaults
 * are chosen by index, the order of the list is part of the behaviour.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using LorroZo.Core;

namespace LorroZo.ViewModels
{
    //####################################################################################################################
    /// <summary>
    /// Container class for providing consistent colour palettes
    /// </summary>
    public class PaletteServer
    {
        //################################################################################################################
        private List<Palette> _palettes;
        /// <summary>
        /// Maps each sonar channel to its default palette. After construction it holds six keys,
        /// and an indexer lookup with any other channel throws KeyNotFoundException.
        /// </summary>
        Dictionary<eSonarChannel, Palette> _channel_dict;
        /// <summary>
        /// Default palette for tracks, chosen by its position in the palette list rather than by
        /// identifier.
        /// </summary>
        private Palette _default_track_pal;

        /// <summary>
        /// Constructor for this class
        /// </summary>
        private PaletteServer()
        {

            // Order matters here: index 0 becomes the primary and secondary default, index 4 the
            // track default, and index 6 the sidescan and downscan default. Inserting or
            // reordering entries silently changes those defaults.
            _palettes = new List<Palette>()
            {
                new Palette(
                    new List<Color>()
                    {
                        Color.FromRgb(248, 252, 248 ),
                        Color.FromRgb(248 ,252 ,248 ),
                        Color.FromRgb(248 ,252 ,248 ),
                        Color.FromRgb(0   ,252 ,248 ),
                        Color.FromRgb(0   ,200 ,248 ),
                        Color.FromRgb(0   ,156 ,144 ),
                        Color.FromRgb(0   ,188 ,96  ),
                        Color.FromRgb(0   ,212  ,48 ),
                        Color.FromRgb(144  ,232 ,0  ),
                        Color.FromRgb(240  ,252  ,0 ),
                        Color.FromRgb(248 ,224 ,0   ),
                        Color.FromRgb(248 ,160 ,0   ),
                        Color.FromRgb(240  ,84 ,0   ),
                        Color.FromRgb(168  ,0 ,0    )
                    },("Whiteboard")),

                new Palette( new List<Color>()
                {
                    Color.FromRgb(  0  ,  0 , 100),
                    Color.FromRgb(  0  ,  0 , 100),
                    Color.FromRgb(  0  ,  0 , 100),
                    Color.FromRgb(  0  ,106 , 247),
                    Color.FromRgb(  0  ,252 , 248),
                    Color.FromRgb(  0  ,200 , 248),
                    Color.FromRgb(  0  ,156 , 144),
                    Color.FromRgb(  0  ,188 ,  96),
                    Color.FromRgb(  0  ,212 ,  48),
                    Color.FromRgb(144  ,232 ,  0 ),
                    Color.FromRgb(240  ,252  , 0 ),
                    Color.FromRgb(248  ,224 ,  0 ),
                    Color.FromRgb(248  ,160 ,  0 ),
                    Color.FromRgb(240  , 84 ,  0 ),
                    Color.FromRgb(168  ,  0 ,  0 ),
                },("ALOHA")),
                new Palette(
                    new List<Color>()
                    {
                        Color.FromRgb(255, 255, 255),        //#FFFFFF
                        Color.FromRgb(255, 255, 255),        //#FFFFFF
                        Color.FromRgb(43, 0, 43),            //#2B002B
                        Color.FromRgb(100, 7, 95),           //#64075F
                        Color.FromRgb(123, 0, 0),            //#7B0000
                        Color.FromRgb(255, 7, 0),            //#FF0700
                        Color.FromRgb(254, 155, 0),          //#FE9B00
                        Color.FromRgb(254, 155, 0),          //#FE9B00
                        Color.FromRgb(227, 251, 0),          //#E3FB00
                        Color.FromRgb(227, 251, 0),          //#E3FB00
                        Color.FromRgb(79, 255, 0),           //#4FFF00
                    },("Inv MirrorColors")),
                new Palette(
                    new List<Color>()
                    {
                        Color.FromRgb(255, 255, 255),        //#FFFFFF
                        Color.FromRgb(255, 255, 255),        //#FFFFFF
                        Color.FromRgb(0, 0, 100),            //#000064
                        Color.FromRgb(35, 0, 150),           //#230096
                        Color.FromRgb(120, 0, 120),          //#780078
                        Color.FromRgb(175, 0, 25),           //#AF0019
                        Color.FromRgb(255, 25, 0),           //#FF1900
                        Color.FromRgb(255, 155, 0),          //#FF9B00
                        Color.FromRgb(255, 255, 0),          //#FFFF00
                    },("MirrorColors")),
                    
                //Jet style, traditional blue colour spectrum
                new Palette(
                    new List<Color>()
                    {   Color.FromRgb(41, 10, 216),
                        Color.FromRgb(38, 77, 255),
                        Color.FromRgb(63, 160, 255),
                        Color.FromRgb(114, 217, 255),
                        Color.FromRgb(170, 247, 255),
                        Color.FromRgb(224, 255, 255),
                        Color.FromRgb(255, 255, 191),
                        Color.FromRgb(255, 224, 153),
                        Color.FromRgb(255, 173, 114),
                        Color.FromRgb(247, 109, 94),
                        Color.FromRgb(216, 38, 50),
                        Color.FromRgb(165, 0, 33)}, 
                        "Jet"),

                    //Greyscale
                    new Palette(Colors.Black, Colors.White, "GreyScale"),

                    new Palette(new List<Color>()
                    {
                        Color.FromRgb(38, 38, 38 ),
                        Color.FromRgb(57 ,38 ,38 ),
                        Color.FromRgb(57 ,39 ,38 ),
                        Color.FromRgb(96 ,40 ,38 ),
                        Color.FromRgb(135,78 ,32 ),
                        Color.FromRgb(175,117,26 ),
                        Color.FromRgb(215,155,20 ),
                        Color.FromRgb(255,194,14 ),
                        Color.FromRgb(254,203,63 ),
                        Color.FromRgb(253,212,113),
                        Color.FromRgb(252,221,162),
                        Color.FromRgb(252,230,212)},
                        "WhiteBoard bright"),
                    new Palette(new List<Color>()
                    {

                        Color.FromArgb(255, 0  ,0  ,80  ),
                        Color.FromArgb(255, 0  ,0  ,180 ),
                        Color.FromArgb(255, 0  ,0  ,240 ),
                        Color.FromArgb(255, 0  ,40 ,255 ),
                        Color.FromArgb(255, 0  ,60 ,255 ),
                        Color.FromArgb(255, 0  ,100 ,255),
                        Color.FromArgb(255, 0  ,140 ,255),
                        Color.FromArgb(255, 0  ,180 ,255),
                        Color.FromArgb(255, 0  ,220 ,255),
                        Color.FromArgb(255, 140,255,255 ),
                        Color.FromArgb(255, 200,255,255 ),
                        Color.FromArgb(255, 240,255,255 )},
                        "Dark blue"),
                    new Palette(new List<Color>()
                    {  Color.FromRgb(0   ,0   ,0   ),
                        Color.FromRgb(0   ,50  ,20  ),
                        Color.FromRgb(0   ,110 ,40),
                        Color.FromRgb(40  ,150 ,60),
                        Color.FromRgb(83  ,221 ,88),
                        Color.FromRgb(130 ,255,130),
                        Color.FromRgb(200 ,255 , 200)},
                        "Green"),
                };

            //Set some default palettes
            _default_track_pal = _palettes[4];

            // The three sidescan channels and downscan share one palette object, and primary and
            // secondary share another. The dictionary values are references to list elements.
            _channel_dict = new Dictionary<eSonarChannel, Palette>();
            _channel_dict[eSonarChannel.DportSidescan] = _palettes[6];
            _channel_dict[eSonarChannel.DstbdSidescan] = _palettes[6];
            _channel_dict[eSonarChannel.SportSidescan] = _palettes[6];
            _channel_dict[eSonarChannel.Downscan] = _palettes[6];
            _channel_dict[eSonarChannel.Primary] = _palettes[0];
            _channel_dict[eSonarChannel.Secondary] = _palettes[0];

        }

         
 
        /// <summary>
        /// Returns the default palette for a sonar channel
        /// </summary>
        public Palette palette_for_sonar_channel(eSonarChannel channel)
        {
            // Secondary resolves through DefaultPrimarySonarPalette. DstbdSidescan and
            // SportSidescan resolve through DefaultSSSonarPalette, which reads the DportSidescan
            // entry. So changing only the Secondary, DstbdSidescan or SportSidescan dictionary
            // entries would not change what this method returns.
            switch (channel)
            {
                case eSonarChannel.Downscan:
                    return DefaultDSSonarPalette;
                case eSonarChannel.Primary:
                case eSonarChannel.Secondary:
                    return DefaultPrimarySonarPalette;
                case eSonarChannel.DportSidescan:
                case eSonarChannel.DstbdSidescan:
                case eSonarChannel.SportSidescan:
                    return DefaultSSSonarPalette;
            }

            // Any channel not named in the switch gets null here, whereas palette_for_identifier
            // would throw for such a channel when no identifier matches.
            return null;
        }

        /// <summary>
        /// After construction this is the fifth list entry (index 4), the palette built just before
        /// the two-colour greyscale one.
        /// </summary>
        public Palette DefaultTrackPalette
        {
            get { return _default_track_pal; }
            private set { _default_track_pal = value; }
        }

        public Palette DefaultPrimarySonarPalette
        {
            // Also what palette_for_sonar_channel returns for Secondary, since that case shares
            // this branch.
            get { return _channel_dict[eSonarChannel.Primary]; }
        }

        public Palette DefaultSecondarySonarPalette
        {
            // Reads the Secondary entry directly, so it can differ from what
            // palette_for_sonar_channel returns for Secondary if that entry is ever changed.
            get { return _channel_dict[eSonarChannel.Secondary]; }
        }

        public Palette DefaultSSSonarPalette
        {
            // Every sidescan default is read through the DportSidescan key, which the constructor
            // always sets.
            get { return _channel_dict[eSonarChannel.DportSidescan]; }
        }

        public Palette DefaultDSSonarPalette
        {
            get { return _channel_dict[eSonarChannel.Downscan]; }
        }

        /// <summary>
        /// The getter returns the internal list itself, so items a caller adds or removes become
        /// visible to palette_for_identifier and to every other user of the singleton.
        /// </summary>
        public List<Palette> Palettes
        {
            get { return _palettes; }
            private set { _palettes = value; }
        }

        //########################################################################
        //Singleton pattern implementation
        //########################################################################
        #region Singleton implementation
        static PaletteServer _instance;
        /// <summary>
        /// Lazily creates the one instance on the first read; later reads return that same object,
        /// so all callers share its palettes and defaults.
        /// </summary>
        public static PaletteServer Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Runs the constructor, which builds every palette and the channel map in one
                    // go, so the first read pays that cost.
                    _instance = new PaletteServer();
                }
                return _instance;
            }
        }
        #endregion


        public Palette palette_for_identifier(string identifier, eSonarChannel channel)
        {
            // Takes the first palette in list order whose Identifier equals the given one. If two
            // palettes share an identifier, the earlier entry always wins and the later can never
            // be found this way.
            Palette pal = Palettes.FirstOrDefault(p => p.Identifier == identifier);

            // When nothing matches, the channel's default from the dictionary is used. For
            // example, an unknown identifier with eSonarChannel.Downscan yields the index 6
            // palette. A channel without a dictionary entry makes this indexer throw
            // KeyNotFoundException rather than return null.
            if (pal == null)
                pal = _channel_dict[channel];

            // For the six mapped channels the result is never null, since each dictionary value is
            // an element of the palette list.
            return pal;
        }
    }
}
