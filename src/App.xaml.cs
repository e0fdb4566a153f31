using System.Windows;

namespace VelocityX
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // The strings of the current culture, which the pages read by key.
            Resources.MergedDictionaries.Add(new MultiLangs().Setup());
            base.OnStartup(e);
        }
    }
}
