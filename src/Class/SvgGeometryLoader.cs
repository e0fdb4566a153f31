/*
 * Turns the path data of an SVG resource into one WPF geometry, for the LED masks.
 */
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;

namespace VelocityX.Class
{
    public static class SvgGeometryLoader
    {
        /// <summary>
        /// Reads every d="..." of the SVG at the pack URI into a GeometryGroup; false when the
        /// resource is missing or holds no path that parses.
        /// </summary>
        public static bool TryLoadSvgMask(string uri, out Geometry geometry)
        {
            geometry = null;
            try
            {
                var info = Application.GetResourceStream(new Uri(uri));
                if (info == null) return false;
                using var reader = new StreamReader(info.Stream);
                var group = new GeometryGroup();
                foreach (Match m in Regex.Matches(reader.ReadToEnd(), "\\sd=\"([^\"]+)\""))
                {
                    group.Children.Add(Geometry.Parse(m.Groups[1].Value));
                }
                if (group.Children.Count == 0) return false;
                geometry = group;
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is FormatException || ex is InvalidOperationException)
            {
                return false;
            }
        }
    }
}
