/*
 * The SSD cooler lighting page that MainVM and PageMap open. No code in the program speaks of
 * the cooler's lighting yet, so the page holds only its title.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelocityX.Pages
{
    public class SSD_Cooler_Lighting : UserControl
    {
        public SSD_Cooler_Lighting()
        {
            Content = new TextBlock { Text = "SSD cooler lighting", Margin = new Thickness(10) };
        }
    }
}
