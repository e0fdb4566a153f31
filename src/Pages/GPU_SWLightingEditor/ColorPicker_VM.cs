using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Media;
using static VelocityX.Pages.Lighting_Model;

namespace VelocityX.Pages.GPU_SWLightingEditor
{
    /// <summary>
    /// The colour picker shared by the firmware lighting page and the effect editor. R, G, B, the
    /// hex text and hue, saturation and value stay in step; every change paints the LEDs that
    /// were selected in the target collection.
    /// </summary>
    public class ColorPicker_VM : ObservableObject
    {
        private byte _r, _g, _b;
        private double _hue, _saturation, _value;
        private SolidColorBrush _displayBrush = new SolidColorBrush(Colors.Black);
        private Color? _selectedSavedColor;
        private bool _isSyncing;

        public ObservableCollection<LedState> SelectedLedStates { get; } = new();
        public ObservableCollection<Color> SavedColors { get; } = new(HSV.GradientSpectrum().Take(6).Select(c => c.Color()));

        public byte R { get => _r; set { if (SetProperty(ref _r, value)) SyncAllFromColor(CurrentColor); } }
        public byte G { get => _g; set { if (SetProperty(ref _g, value)) SyncAllFromColor(CurrentColor); } }
        public byte B { get => _b; set { if (SetProperty(ref _b, value)) SyncAllFromColor(CurrentColor); } }
        public double Hue { get => _hue; set { if (SetProperty(ref _hue, value)) SyncFromHSV(); } }
        public double Saturation { get => _saturation; set { if (SetProperty(ref _saturation, value)) SyncFromHSV(); } }
        public double Value { get => _value; set { if (SetProperty(ref _value, value)) SyncFromHSV(); } }

        /// <summary>
        /// Six hex digits without '#', as effects store their ColorString; a leading '#' is
        /// accepted. Text that is not six hex digits is ignored.
        /// </summary>
        public string Hex
        {
            get => $"{R:X2}{G:X2}{B:X2}";
            set
            {
                var text = (value ?? string.Empty).TrimStart('#');
                if (text.Length == 6 && int.TryParse(text, NumberStyles.HexNumber, null, out int rgb))
                    SyncAllFromColor(Color.FromRgb((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb));
            }
        }

        public SolidColorBrush DisplayBrush { get => _displayBrush; set => SetProperty(ref _displayBrush, value); }

        /// <summary>
        /// Picking a saved colour applies it; assigning the same one again applies it again.
        /// </summary>
        public Color? SelectedSavedColor
        {
            get => _selectedSavedColor;
            set
            {
                _selectedSavedColor = value;
                OnPropertyChanged();
                if (value.HasValue) SyncAllFromColor(value.Value);
            }
        }

        private Color CurrentColor => Color.FromRgb(R, G, B);

        public void SetTargetLedCollection(ObservableCollection<LedState> leds)
        {
            SelectedLedStates.Clear();
            foreach (var led in leds)
            {
                if (led.IsSelected) SelectedLedStates.Add(led);
            }
        }

        /// <summary>
        /// Shows the first selected LED's colour without repainting the others.
        /// </summary>
        public void RefreshDisplayBrush()
        {
            var first = SelectedLedStates.FirstOrDefault();
            if (first == null) return;
            SetFields(first.LedColor);
        }

        public void SyncAllFromColor(Color color)
        {
            if (_isSyncing) return;
            SetFields(color);
            foreach (var led in SelectedLedStates)
            {
                led.LedColor = Color.FromRgb(color.R, color.G, color.B);
                led.IsActive = true;
            }
        }

        private void SyncFromHSV()
        {
            if (_isSyncing) return;
            SyncAllFromColor(HSV.RGBFromHSV(Hue, Saturation, Value).Color());
        }

        private void SetFields(Color color)
        {
            _isSyncing = true;
            R = color.R;
            G = color.G;
            B = color.B;
            HSV.BrushToHSV(new SolidColorBrush(color), out double h, out double s, out double v);
            Hue = h;
            Saturation = s;
            Value = v;
            // Frozen, as the playback timer's thread may set it while the UI thread binds it.
            var brush = new SolidColorBrush(Color.FromRgb(color.R, color.G, color.B));
            brush.Freeze();
            DisplayBrush = brush;
            OnPropertyChanged(nameof(Hex));
            _isSyncing = false;
        }
    }

    /// <summary>
    /// State of the firmware lighting page's colour picker and LED direction grid; the page
    /// keeps one but reads nothing from it yet.
    /// </summary>
    public class Grid_colroPicker_ledDirectionState : ObservableObject
    {
    }
}
