/*
 * Paths shared by the whole program: its own folder and the INI file that keeps the settings and
 * profiles, with a reader and writer of that file.
 */
using System.Globalization;
using System.Text;
using VelocityX.Class;

namespace VelocityX
{
    internal static class GlobalData
    {
        /// <summary>The program's folder, ending with a separator.</summary>
        internal static string APPpath = AppDomain.CurrentDomain.BaseDirectory;
        internal static string INIpath = APPpath + "VelocityX.ini";
        internal static IniHelper iniHelper = new IniHelper(INIpath);
    }

    /// <summary>Reads and writes one INI file through GetPrivateProfileStringW / WritePrivateProfileStringW.</summary>
    internal class IniHelper
    {
        private readonly string _path;

        internal IniHelper(string path) => _path = path;

        internal string ReadString(string section, string key, string def)
        {
            var value = new StringBuilder(1024);
            Dll_Win.GetPrivateProfileStringW(section, key, def, value, value.Capacity, _path);
            return value.ToString();
        }

        internal int ReadInt(string section, string key, int def)
            => int.TryParse(ReadString(section, key, ""), out var value) ? value : def;

        internal double ReadDouble(string section, string key, double def)
            => double.TryParse(ReadString(section, key, ""), NumberStyles.Float, CultureInfo.CurrentCulture, out var value) ? value : def;

        /// <param name="quoted">Writes the value in quotes, so that reading it back keeps its outer spaces.</param>
        internal bool WriteString(string section, string key, string value, bool quoted = false)
            => Dll_Win.WritePrivateProfileStringW(section, key, quoted ? $"\"{value}\"" : value, _path);
    }

    /// <summary>Window handles of helper processes the program started.</summary>
    internal static class Handlers
    {
        internal static nint OSDprocess_handler;
    }
}
