/*
 * Holds a named list of colors, either supplied directly or built by Interpolate as a 256-step
 * blend between two end colors. It exposes that list as a horizontal gradient brush, which is
 * built from the list on first read, then frozen and cached.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace LorroZo.ViewModels
{
    public class Palette
    {
        private List<Color> _paletteColors;
        private string _identifier;
        protected LinearGradientBrush _gradient_brush;

        /// <summary>
        /// Builds 256 entries, from the first color to the second inclusive.
        /// </summary>
        public Palette(Color from, Color to, string identifier)
        { PaletteColors = Interpolate(from, to, 256); Identifier = identifier; }

        public Palette(List<Color> palette, string identifier)
        { PaletteColors = palette; Identifier = identifier; }

        public List<Color> PaletteColors
        { get { return _paletteColors; } private set { _paletteColors = value; } }

        public string Identifier
        { get { return _identifier; } private set { _identifier = value; } }

        public static List<Color> Interpolate(Color from, Color to, int steps)
        {
            // With 0 or 1 steps the divider is kept at 1 so nothing divides by zero. One step
            // yields only the from color, and zero steps yield an empty list.
            int divider = steps - 1;
            if (divider <= 0)
                divider = 1;
            List<Color> range = new List<Color>();
            for (int k = 0; k < steps; k++)
            {
                int left = divider - k; int right = k;
                // Each channel is a weighted average truncated toward zero, so it stays within
                // 0..255. For example, R from 0 to 255 over 256 steps gives (0*127+255*128)/255 =
                // 128 at k=128.
                int a = (from.A * left + to.A * right) / divider;
                int r = (from.R * left + to.R * right) / divider;
                int g = (from.G * left + to.G * right) / divider;
                int b = (from.B * left + to.B * right) / divider;
                range.Add(new Color() { A = (byte)a, R = (byte)r, G = (byte)g, B = (byte)b });
            }
            return range;
        }

        // wraps the palette into a gradient brush
        public Brush GradientBrush
        {
            get
            {
                // The brush is built only once, so later changes to the list's contents do not
                // show in it.
                if (_gradient_brush == null)
                {
                    _gradient_brush = new LinearGradientBrush();
                    _gradient_brush.StartPoint = new System.Windows.Point(0.0f, 0.5f);
                    _gradient_brush.EndPoint = new System.Windows.Point(1.0f, 0.5f);

                    int steps = PaletteColors.Count;
                    // Stops sit at k/count, so the last color lands short of 1 (255/256 for 256
                    // colors).
                    double step_size = 1.0 / steps;

                    for (int k = 0; k < PaletteColors.Count; k++)
                    {
                        Color now = PaletteColors[k];

                        _gradient_brush.GradientStops.Add(new GradientStop(now, step_size * k));

                        // The last color is repeated at offset 1 so the right edge is filled with
                        // it.
                        if (k >= steps - 1)
                            _gradient_brush.GradientStops.Add(new GradientStop(now, 1));
                    }

                    // Freezing makes the cached brush read-only and usable from other threads.
                    _gradient_brush.Freeze();
                }

                return _gradient_brush;
            }
        }
    }
}
