/*
 * Declares an empty internal class whose only member is a parameterless constructor with no body.
 */
using System.Windows;
using System.Windows.Threading;
using System.Linq;       // Enumerable
using System.Reflection; // Assembly
using System.Runtime.CompilerServices;
using Microsoft.Win32; // Registry

namespace VelocityX
{
    internal class NVpowerillumRGB
    {


        public NVpowerillumRGB()
        {

        }
    }


}
