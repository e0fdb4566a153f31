/*
 * The lighting of one DRAM module: pick an EneMode, its colours, speed and direction, apply them
 * through EneDram.SetEffect, and see the state EneDram.ReadState reads back.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VelocityX.Class.Dram;

namespace VelocityX.SMBus
{
    public partial class DramLightingPage : UserControl
    {
        /// <summary>
        /// The module this page drives for its whole life. Every read and write goes through it,
        /// and a page serves only one module.
        /// </summary>
        private readonly EneDram _dram;

        /// <summary>
        /// The mode list is filled with every EneMode value and set to Static. The module is then
        /// read once, so the state line is filled before any button is pressed.
        /// </summary>
        public DramLightingPage(EneDram dram)
        {
            InitializeComponent();
            _dram = dram;
            TextBlock_Name.Text = $"{dram.Name} (0x{dram.Address:X2}, {dram.LedCount} LEDs)";
            ComboBox_Mode.ItemsSource = Enum.GetValues<EneMode>();
            ComboBox_Mode.SelectedItem = EneMode.Static;
            ShowState();
        }

        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            List<(byte R, byte G, byte B)> colors;
            try
            {
                // Each space-separated token goes through WPF's ColorConverter, so a named colour
                // such as Red is accepted as well as #RRGGBB, and any alpha is dropped. An empty
                // box gives an empty list, which is passed on to SetEffect as it is.
                colors = TextBox_Colors.Text.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                    .Select(t => (Color)ColorConverter.ConvertFromString(t))
                    .Select(c => (c.R, c.G, c.B)).ToList();
            }
            catch (FormatException)
            {
                TextBlock_State.Text = "Colours must be written as #RRGGBB.";
                return;
            }

            // On a false result the message replaces the state line and the module is not read. On
            // success the state is read back, so the line shows what the module reports rather
            // than what was asked.
            if (!_dram.SetEffect((EneMode)ComboBox_Mode.SelectedItem, colors, (int)Slider_Speed.Value, CheckBox_Reverse.IsChecked == true))
            {
                TextBlock_State.Text = "The module did not take the effect.";
                return;
            }
            ShowState();
        }

        private void Read_Click(object sender, RoutedEventArgs e) => ShowState();

        private void ShowState()
        {
            var state = _dram.ReadState();
            // A null from ReadState gives the failure text. Otherwise each colour is printed as
            // #RRGGBB, in the order the module returns them.
            TextBlock_State.Text = state is not { } s
                ? "The module's state could not be read."
                : $"Mode {s.Mode}, speed {s.Speed}, {(s.Reverse ? "reverse" : "forward")}: "
                  + string.Join(" ", s.Colors.Select(c => $"#{c.R:X2}{c.G:X2}{c.B:X2}"));
        }
    }
}
