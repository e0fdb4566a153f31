using System.Windows;

namespace VelocityX
{
    public partial class App : Application
    {
    }
}
