using System;
using System.Text;

namespace VelocityX
{
    internal class Variables
    {
        /// <summary>
        /// Shared scratch buffer with an initial capacity of 50 characters; it grows if more is
        /// appended.
        /// </summary>
        internal static StringBuilder tempStr = new StringBuilder(50);

        internal static nint nvmldevice;

        /// <summary>Polls of the OC scanner since it started.</summary>
        internal static int TempTime;
    }
}
