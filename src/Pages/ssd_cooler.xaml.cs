/*
 * Holds a dot fill brush and a dot stroke brush, each raising change notification through
 * SetProperty so bound views repaint when either is replaced. Both constructors leave the starting
 * colors as set, and the DeviceViewModel argument goes unused.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows.Media;

namespace VelocityX.Pages
{
    public class SSD_Cooler_VM : ObservableObject
    {
        Brush rec_Dot_Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#222"));
        public Brush Rec_Dot_Color
        {
            get => rec_Dot_Color;
            set => SetProperty(ref rec_Dot_Color, value);
        }

        Brush rec_Dot_Stroke_Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#636466"));
        public Brush Rec_Dot_Stroke_Color
        {
            get => rec_Dot_Stroke_Color;
            set => SetProperty(ref rec_Dot_Stroke_Color, value);
        }
        public SSD_Cooler_VM()
        {

        }

        public SSD_Cooler_VM(DeviceViewModel deviceViewModel) : this()
        {
            
        }
    }
}
