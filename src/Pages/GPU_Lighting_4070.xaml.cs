/*
 * Drives a graphics card's RGB lighting over I2C and keeps the page's controls in step with it.
 * The constructor reads the current effect, speed, direction, brightness and colour from the card,
 * and per-zone colours in static mode, then fills in the sliders, combobox and zone swatches. It
 * sets Isinitial only at the end, so handlers fired while it fills in the controls send nothing.
 * After that, user actions go through ledeffect_apply, which packs one 7-byte command from the
 * sliders and the shared _tempR/_tempG/_tempB strings. The profile handlers save and reload those
 * same values as INI sections named from the project's Catalog and ID plus a profile number from 1
 * to 5.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Runtime.InteropServices;
using XamlAnimatedGif;
using VelocityX.Controls;
using VelocityX.Class;
using VelocityX.Model;

namespace VelocityX.Pages
{
    public partial class GPU_Lighting_4070 : UserControl
    {
        private readonly MainWindow mainWindowInstance = (MainWindow)Application.Current.MainWindow;
        /// <summary>
        /// False until the end of the constructor; ledeffect_apply, the toggle handlers, the RGB
        /// TextChanged handlers and slider_ledspeed_ValueChanged check it, so the card is not
        /// written while the page is still being built.
        /// </summary>
        bool Isinitial;
        /// <summary>
        /// Passed as the speed argument of every Nvpower_I2C call in this class.
        /// </summary>
        int NV_I2C_speed = 100;
        /// <summary>
        /// Holds the result of the latest I2C call; the code treats 0 as success before it reads a
        /// buffer.
        /// </summary>
        int APIresult;
        /// <summary>
        /// Passed as the device argument of every I2C read and write made by this page.
        /// </summary>
        public int DeviceId_inTheSameType;
        /// <summary>
        /// Last colour computed by the spectrum sliders; their handlers copy it into the R, G and B
        /// text boxes.
        /// </summary>
        RGB c = new RGB();
        /// <summary>
        /// Hue in degrees taken from slider_spectrum; slider_spectrum_brightness_ValueChanged uses
        /// it so that changing brightness keeps the hue.
        /// </summary>
        double currH;
        /// <summary>
        /// _tempR, _tempG and _tempB are decimal strings that ledeffect_apply converts to the R, G
        /// and B bytes it sends. The static-zone handlers overwrite them with a zone's colour and
        /// then restore them from the text boxes.
        /// </summary>
        string _tempR = "0";
        string _tempG = "0";
        string _tempB = "0";
        /// <summary>
        /// Set by an edit in the R, G or B text box and cleared by TextBox_RGB_LostFocus, so the
        /// typed colour is sent once, when focus leaves the box.
        /// </summary>
        bool _IsTextchange = false;
        /// <summary>
        /// True while combobox_ledeffects_SelectionChanged changes the speed slider's range and
        /// value, so slider_ledspeed_ValueChanged does not store those values as the effect's
        /// chosen speed.
        /// </summary>
        bool isChangeEffect = false;
        /// <summary>
        /// Hue gradient shown behind slider_spectrum; ColorPickerSliderEnable puts it back when the
        /// picker is re-enabled.
        /// </summary>
        LinearGradientBrush _slider_spectrum_gradientBrush = new LinearGradientBrush();
        /// <summary>
        /// Dark-to-hue-to-white gradient last built by slider_spectrum_ValueChanged;
        /// ColorPickerSliderEnable restores it as the brightness slider's background.
        /// </summary>
        LinearGradientBrush _slider_spectrum_brightness_GradientBrush = new LinearGradientBrush();
        /// <summary>
        /// Zone swatch that picker colours go to in static mode. It starts as a Border that is not
        /// part of the layout and has an empty Name, so Apply_SelectedColor_ToMCU sends nothing
        /// until StaticAddbtn_MouseDown picks a swatch.
        /// </summary>
        Border SelectedStaticBtn = new Border();
        /// <summary>
        /// INI section of the profile the pointer last entered. radiobtn_profile_Click and the
        /// delete handler rely on MouseEnter having set it first.
        /// </summary>
        string targetprofile = string.Empty;

        /// <summary>
        /// Builds the page state in a fixed order: it lists the effects, sets up the picker
        /// gradients, reads the card's lighting state, mirrors it into the controls, and only then
        /// sets Isinitial so later user changes are sent.
        /// </summary>
        public GPU_Lighting_4070()
        {
            InitializeComponent();
            VelocityX.Model.Statics.Has_Gpu_LightingPage_EverBeenOpened = true;

            // The static zone swatches start hidden; only the static effect shows them.
            Hide_staticColorBtn();
            #region----------------Effects initialization

            // Each combobox entry's Content is a dynamic resource keyed by the effect's Name, so
            // it shows the localized text. Combobox_SelectItemByString later matches against that
            // same text.
            foreach (LightingEffectClass lightingEffect in Projects.CurProject.LightingEffects)
            {
                // Every effect's remembered speed starts at its default; the card read below may
                // then replace the speed of the active effect.
                lightingEffect.Speed_cur = lightingEffect.Speed_default;
                ComboBoxItem _combobox_IC = new ComboBoxItem();
                _combobox_IC.SetResourceReference(ContentProperty, lightingEffect.Name);
                combobox_ledeffects.Items.Add(_combobox_IC);
            }
            #endregion----------------Effects initialization

            #region----------------HUE/Saturation/Brightness slider initialization

            RGB[] input = HSV.GradientSpectrum();
            _slider_spectrum_gradientBrush.StartPoint = new Point(0, 0);
            _slider_spectrum_gradientBrush.EndPoint = new Point(1, 0);
            for (int i = 0; i < input.Length; i++)
            {
                // Stops are spaced 0.16 apart along the slider, so the fourth stop (i = 3) sits at
                // offset 0.48.
                GradientStop _gradientStop = new GradientStop(input[i].Color(), i * 0.16);
                _slider_spectrum_gradientBrush.GradientStops.Add(_gradientStop);
            }
            slider_spectrum.Background = _slider_spectrum_gradientBrush;
            // These two assignments raise the slider ValueChanged handlers, which fill the R, G
            // and B text boxes; TextChanged is ignored because Isinitial is still false. With
            // Maximum 300, brightness starts at 100, in the lower (darkening) half.
            slider_spectrum.Value = slider_spectrum.Maximum;
            slider_spectrum_brightness.Value = slider_spectrum_brightness.Maximum / 3;
            #endregion----------------HUE/Saturation/Brightness slider initialization

            // The starting colour strings come from what the slider handlers just wrote into the
            // text boxes; the card read below may replace them.
            _tempR = TextBox_R.Text;
            _tempG = TextBox_G.Text;
            _tempB = TextBox_B.Text;

            // Writes seven zero bytes to register 0x82 and then reads 8 bytes from it; the buffer
            // layout is taken from how the fields below are used.
            APIresult = Dlls_Nvidia.Nvpower_I2CWriteEx_many(DeviceId_inTheSameType, NV_I2C_speed, 0x60, 0x82, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }, 7);
            if (0 == APIresult) //讀取背光設定
            {
                byte[] nv_I2C_DataBuffer = new byte[8];
                APIresult = Dlls_Nvidia.Nvpower_I2CReadEx_many(DeviceId_inTheSameType, NV_I2C_speed, 0x60, 0x82, nv_I2C_DataBuffer, nv_I2C_DataBuffer.Length);
                // Byte 1 is matched against each effect's MCUeffectMode, bytes 2 to 4 go to
                // brightness, speed and direction, and bytes 5 to 7 are the colour. Byte 0 is not
                // used.
                byte _type = nv_I2C_DataBuffer[1];
                byte _brightness = nv_I2C_DataBuffer[2];
                byte _spd = nv_I2C_DataBuffer[3];
                byte _dir = nv_I2C_DataBuffer[4];
                byte _r = nv_I2C_DataBuffer[5];
                byte _g = nv_I2C_DataBuffer[6];
                byte _b = nv_I2C_DataBuffer[7];

                if (0 == APIresult)
                {
                    // Null when the card reports a mode that no effect in the project has; the
                    // speed is then left at its default.
                    LightingEffectClass _myeffect = Projects.CurProject.LightingEffects.FirstOrDefault(e => e.MCUeffectMode == _type);
                    #region----------------Update LightingEffect speed


                    if (_myeffect != null)
                    {
                        // The card's speed byte is stored inverted, so a raw 55 shows as 200 on
                        // the slider; ledeffect_apply inverts it again when sending.
                        _myeffect.Speed_cur = 255 - _spd;
                        slider_ledspeed.Value = _myeffect.Speed_cur;
                    }

                    #endregion----------------Update LightingEffect speed
                    #region----------------Update UI by effect mode

                    // Selecting a combobox item here raises combobox_ledeffects_SelectionChanged,
                    // which enables or disables controls and loads the animation. Its
                    // ledeffect_apply call sends nothing because Isinitial is still false. Only
                    // the modes that take a colour copy bytes 5 to 7 into the colour strings.
                    switch (_type)
                    {
                        // In off mode the combobox shows the project's default effect and the Off
                        // toggle is checked; the Checked handler is gated by Isinitial, so nothing
                        // is written.
                        case 0x00: // off
                            Combobox_SelectItemByString(combobox_ledeffects, MultiLangs.resStr[Projects.CurProject.LightingEffects.FirstOrDefault(e => e.MCUeffectMode == Projects.CurProject.DefaultEffect).Name]);
                            togglebutton_ledeffectoff.IsChecked = true;
                            break;
                        case 0x02: // breath
                            Combobox_SelectItemByString(combobox_ledeffects, MultiLangs.resStr[Projects.CurProject.LightingEffects.FirstOrDefault(e => e.MCUeffectMode == _type).Name]);
                            _tempR = _r.ToString();
                            _tempG = _g.ToString();
                            _tempB = _b.ToString();
                            break;
                        case 0x03: // cycle
                            Combobox_SelectItemByString(combobox_ledeffects, MultiLangs.resStr[Projects.CurProject.LightingEffects.FirstOrDefault(e => e.MCUeffectMode == _type).Name]);
                            slider_ledbrightness.Value = _brightness;
                            break;
                        case 0x04: // wave  
                            Combobox_SelectItemByString(combobox_ledeffects, MultiLangs.resStr[Projects.CurProject.LightingEffects.FirstOrDefault(e => e.MCUeffectMode == _type).Name]);
                            slider_ledbrightness.Value = _brightness;
                            slider_leddirection.Value = _dir;
                            break;
                        case 0x05: // flash
                            Combobox_SelectItemByString(combobox_ledeffects, MultiLangs.resStr[Projects.CurProject.LightingEffects.FirstOrDefault(e => e.MCUeffectMode == _type).Name]);
                            slider_ledbrightness.Value = _brightness;
                            // The flash effect stores direction inverted relative to the slider,
                            // matching the inversion in ledeffect_apply: a raw 1 shows as 0.
                            slider_leddirection.Value = _dir == 1 ? 0 : 1;
                            _tempR = _r.ToString();
                            _tempG = _g.ToString();
                            _tempB = _b.ToString();
                            break;
                        case 0x06: // static
                            Combobox_SelectItemByString(combobox_ledeffects, MultiLangs.resStr[Projects.CurProject.LightingEffects.FirstOrDefault(e => e.MCUeffectMode == _type).Name]);
                            ////2024/2/5 append grid tag,20240205
                            ((Grid)FindName("grid_" + Projects.CurProject.Name + "staticColorBtn")).Visibility = Visibility.Visible;
                            byte[] _nv_I2C_DataBuffer = new byte[8];
                            // Each zone is read separately: the zone index goes in the first byte
                            // of a write to register 0x83, and the colour comes back in bytes 2 to
                            // 4 of the read.
                            for (byte j = 0; j < Projects.CurProject.StaticLEDmount; j++)
                            {
                                APIresult = Dlls_Nvidia.Nvpower_I2CWriteEx_many(DeviceId_inTheSameType, NV_I2C_speed, 0x60, 0x83, new byte[] { j, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }, 7);
                                if (0 == APIresult) //讀取背光設定
                                {
                                    APIresult = Dlls_Nvidia.Nvpower_I2CReadEx_many(DeviceId_inTheSameType, NV_I2C_speed, 0x60, 0x83, _nv_I2C_DataBuffer, _nv_I2C_DataBuffer.Length);
                                    if (0 == APIresult)
                                    {
                                        byte __r = _nv_I2C_DataBuffer[2];
                                        byte __g = _nv_I2C_DataBuffer[3];
                                        byte __b = _nv_I2C_DataBuffer[4];
                                        ((Border)FindName("Staticbtn_" + Projects.CurProject.Name + "_" + j.ToString())).Background =
                                            new SolidColorBrush(Color.FromRgb(__r, __g, __b));
                                        // A zone read as pure black counts as unset, so its add
                                        // image is shown over the swatch. The static-mode code in
                                        // this class uses black to mean an unset zone.
                                        if (__r == 0 && __g == 0 && __b == 0)
                                        {
                                            ((Image)FindName("StaticAddbtn_" + Projects.CurProject.Name + "_" + j.ToString())).Visibility = Visibility.Visible;
                                        }
                                        else
                                        {
                                            ((Image)FindName("StaticAddbtn_" + Projects.CurProject.Name + "_" + j.ToString())).Visibility = Visibility.Hidden;
                                        }
                                    }
                                }
                            }
                            break;
                        case 0x07: // rainbow
                            Combobox_SelectItemByString(combobox_ledeffects, MultiLangs.resStr[Projects.CurProject.LightingEffects.FirstOrDefault(e => e.MCUeffectMode == _type).Name]);
                            slider_ledbrightness.Value = _brightness;
                            slider_leddirection.Value = _dir;
                            break;
                        case 0x08: // burst
                            Combobox_SelectItemByString(combobox_ledeffects, MultiLangs.resStr[Projects.CurProject.LightingEffects.FirstOrDefault(e => e.MCUeffectMode == _type).Name]);
                            slider_ledbrightness.Value = _brightness;
                            slider_leddirection.Value = _dir;
                            _tempR = _r.ToString();
                            _tempG = _g.ToString();
                            _tempB = _b.ToString();
                            break;
                        case 0x09: // neon
                            Combobox_SelectItemByString(combobox_ledeffects, MultiLangs.resStr[Projects.CurProject.LightingEffects.FirstOrDefault(e => e.MCUeffectMode == _type).Name]);
                            slider_ledbrightness.Value = _brightness;
                            break;
                        case 0x0A: // pulse
                            Combobox_SelectItemByString(combobox_ledeffects, MultiLangs.resStr[Projects.CurProject.LightingEffects.FirstOrDefault(e => e.MCUeffectMode == _type).Name]);
                            slider_ledbrightness.Value = _brightness;
                            slider_leddirection.Value = _dir;
                            _tempR = _r.ToString();
                            _tempG = _g.ToString();
                            _tempB = _b.ToString();
                            break;
                        default:
                            break;
                    }
                    #endregion----------------Update UI by effect mode
                    // Moves the picker sliders to the colour chosen above; for modes that copied
                    // no colour from the card, this is the colour the sliders started with.
                    ColorSyncToUI(_tempR, _tempG, _tempB);
                }
            }
            // From here on, handlers write to the card.
            Isinitial = true;

            // Falls back to the default effect when none of the cases above selected an item, for
            // example when the read failed or reported an unknown mode. The combo lists the
            // effects in LightingEffects order, so the default's position there is its item.
            if (combobox_ledeffects.SelectedItem == null)
            {
                combobox_ledeffects.SelectedIndex = Array.FindIndex(Projects.CurProject.LightingEffects, e => e.MCUeffectMode == Projects.CurProject.DefaultEffect);
            }


            // Color.ToString gives "#AARRGGBB"; removing three characters drops the '#' and the
            // alpha, so "#FF12AB34" shows as "12AB34".
            TextBox_RGB_HEX.Text = ((SolidColorBrush)rectangle_colorpreview.Fill).Color.ToString().Remove(0, 3);
        }

        /// <summary>
        /// Converts an RGB colour given as strings to HSV and places both picker sliders to match.
        /// The brightness slider's lower half scales value and its upper half blends towards white.
        /// </summary>
        private void ColorSyncToUI(string R, string G, string B)
        {
            double _H, _S, _B;
            HSV.BrushToHSV(new SolidColorBrush(Color.FromRgb(Convert.ToByte(R), Convert.ToByte(G), Convert.ToByte(B))), out _H, out _S, out _B);
            // Hue maps linearly onto the slider width: with width 300, a hue of 120 degrees gives
            // 100.
            slider_spectrum.Value = _H / 360 * slider_spectrum.Width;
            // At full value the colour sits in the upper half, measured from the right by
            // saturation: with Maximum 300, saturation 1 gives 150 (pure hue) and 0 gives 300
            // (white).
            if (_B == 1)
            {
                slider_spectrum_brightness.Value = slider_spectrum_brightness.Maximum - _S * (slider_spectrum_brightness.Maximum / 2);
            }
            else
            {
                // Below full value the colour sits in the lower half: value 0.5 gives 75 when
                // Maximum is 300.
                slider_spectrum_brightness.Value = _B * (slider_spectrum_brightness.Maximum / 2);
            }
        }
        /// <summary>
        /// Selects the first item whose Content string equals input. If nothing matches, the
        /// current selection is left as it is.
        /// </summary>
        private void Combobox_SelectItemByString(ComboBox myobject, object input)
        {
            foreach (ComboBoxItem Item in myobject.Items)
            {
                if ((string)input == (string)Item.Content)
                {
                    myobject.SelectedItem = Item;
                    break;
                }
            }
        }

        /// <summary>
        /// Pairs display text with a number; ToString returns Text, so a ComboBox holding these
        /// objects shows Text.
        /// </summary>
        private class ComboboxItem
        {
            public string Text { get; set; }
            public int Value { get; set; }

            public ComboboxItem(string text, byte value)
            {
                Value = value;
                Text = text;
            }

            public override string ToString()
            {
                return Text;
            }
        }
        /// <summary>
        /// Keeps the preview and hex box in step with the R box. It clamps values above 255 and
        /// marks the colour as edited, so it is sent when focus leaves.
        /// </summary>
        private void TextBox_R_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Ignored before the end of the constructor, when slider handlers fill the boxes
            // programmatically.
            if (Isinitial == true)
            {
                if (TextBox_R.Text.Length > 0)
                {
                    // Assigning "255" raises TextChanged again, and that inner call runs the rest
                    // of this handler with the clamped text. Empty text is skipped, so clearing
                    // the box leaves the colour unchanged.
                    if (Convert.ToUInt16(TextBox_R.Text) > 255)
                    {
                        TextBox_R.Text = "255";
                    }
                    _tempR = TextBox_R.Text;
                    rectangle_colorpreview.Fill = new SolidColorBrush(Color.FromRgb(Convert.ToByte(_tempR), Convert.ToByte(_tempG), Convert.ToByte(_tempB)));
                    TextBox_RGB_HEX.Text = ((SolidColorBrush)rectangle_colorpreview.Fill).Color.ToString().Remove(0, 3);
                    // The card is not written here; TextBox_RGB_LostFocus sends the colour once
                    // this flag is set.
                    _IsTextchange = true;
                }
            }
        }
        /// <summary>
        /// Same as TextBox_R_TextChanged, but for the green channel.
        /// </summary>
        private void TextBox_G_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Isinitial == true)
            {
                if (TextBox_G.Text.Length > 0)
                {
                    if (Convert.ToUInt16(TextBox_G.Text) > 255)
                    {
                        TextBox_G.Text = "255";
                    }
                    _tempG = TextBox_G.Text;
                    rectangle_colorpreview.Fill = new SolidColorBrush(Color.FromRgb(Convert.ToByte(_tempR), Convert.ToByte(_tempG), Convert.ToByte(_tempB)));
                    TextBox_RGB_HEX.Text = ((SolidColorBrush)rectangle_colorpreview.Fill).Color.ToString().Remove(0, 3);
                    _IsTextchange = true;
                }
            }
        }
        /// <summary>
        /// Same as TextBox_R_TextChanged, but for the blue channel.
        /// </summary>
        private void TextBox_B_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Isinitial == true)
            {
                if (TextBox_B.Text.Length > 0)
                {
                    if (Convert.ToUInt16(TextBox_B.Text) > 255)
                    {
                        TextBox_B.Text = "255";
                    }
                    _tempB = TextBox_B.Text;
                    rectangle_colorpreview.Fill = new SolidColorBrush(Color.FromRgb(Convert.ToByte(_tempR), Convert.ToByte(_tempG), Convert.ToByte(_tempB)));
                    TextBox_RGB_HEX.Text = ((SolidColorBrush)rectangle_colorpreview.Fill).Color.ToString().Remove(0, 3);
                    _IsTextchange = true;
                }
            }
        }

        /// <summary>
        /// Checking Off sends a command of all zero bytes to register 0x02, the register
        /// ledeffect_apply writes effect commands to.
        /// </summary>
        private void togglebutton_ledeffectoff_Checked(object sender, RoutedEventArgs e)
        {
            if (Isinitial)
            {
                APIresult = Dlls_Nvidia.Nvpower_I2CWriteEx_many(DeviceId_inTheSameType, NV_I2C_speed, 0x60, 0x02, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }, 7);
            }
        }

        /// <summary>
        /// Derives the hue from the spectrum slider, rebuilds the brightness slider's gradient for
        /// that hue, and recomputes the picked colour into the preview and R, G and B boxes.
        /// </summary>
        private void slider_spectrum_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Slider position 150 of width 300 gives a hue of 180 degrees.
            currH = 360 * (slider_spectrum.Value / slider_spectrum.Width);
            // StartPoint is at the right, so offset 0 (white) is drawn on the right and offset 1
            // (black) on the left, with the pure hue in the middle. This matches the
            // lower-half-dark, upper-half-white mapping.
            LinearGradientBrush _brush = new LinearGradientBrush();
            _brush.StartPoint = new Point(1, 0);
            _brush.EndPoint = new Point(0, 0);
            _brush.GradientStops.Add(new GradientStop(Colors.Black, 1));
            _brush.GradientStops.Add(new GradientStop(HSV.RGBFromHSV(currH, 1, 1).Color(), 0.5));
            _brush.GradientStops.Add(new GradientStop(Colors.White, 0.0));
            _slider_spectrum_brightness_GradientBrush = _brush;
            slider_spectrum_brightness.Background = _brush;
            // Lower half: value grows with position, so position 75 of width 300 gives value 0.5.
            if (slider_spectrum_brightness.Value < slider_spectrum_brightness.Width / 2)
            {
                c = HSV.RGBFromHSV(currH, 1, slider_spectrum_brightness.Value / (slider_spectrum_brightness.Width / 2));
            }
            else
            {
                double _S = slider_spectrum.Value / slider_spectrum.Maximum;
                double _B = (slider_spectrum_brightness.Maximum - slider_spectrum_brightness.Value) / slider_spectrum_brightness.Maximum;
                c = HSV.RGBFromHSV(_S * 360, _B * 2, 1);
            }
            // Writing the boxes raises their TextChanged handlers once Isinitial is set, which
            // update the _temp strings that ledeffect_apply sends.
            rectangle_colorpreview.Fill = new SolidColorBrush(Color.FromRgb(c.R, c.G, c.B));
            TextBox_R.Text = c.R.ToString();
            TextBox_G.Text = c.G.ToString();
            TextBox_B.Text = c.B.ToString();
        }

        /// <summary>
        /// Recomputes the colour for the current hue from the brightness position: below the
        /// midpoint it darkens, above it it fades to white.
        /// </summary>
        private void slider_spectrum_brightness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double value = e.NewValue;
            // With Maximum 300, position 75 gives value 0.5 at full saturation.
            if (value < slider_spectrum_brightness.Maximum / 2)
            {
                double _percentage = (value / (slider_spectrum_brightness.Maximum / 2));
                c = HSV.RGBFromHSV(currH, 1, _percentage);
            }
            else
            {
                // Position 225 gives saturation (300 - 225) / 150 = 0.5 at full value, and 300
                // gives white.
                double _whitepercentage = ((slider_spectrum_brightness.Maximum - slider_spectrum_brightness.Value) / (slider_spectrum_brightness.Maximum / 2));
                c = HSV.RGBFromHSV(currH, _whitepercentage, 1);

            }
            rectangle_colorpreview.Fill = new SolidColorBrush(Color.FromRgb(c.R, c.G, c.B));
            TextBox_R.Text = c.R.ToString();
            TextBox_G.Text = c.G.ToString();
            TextBox_B.Text = c.B.ToString();
        }

        /// <summary>
        /// Sends the current effect as one 7-byte command to register 0x02: mode, brightness, speed
        /// or zone, direction, then R, G, B from the _temp strings. A zone index of -1 means a
        /// non-static effect; 0 or more addresses that static zone.
        /// </summary>
        private void ledeffect_apply(int _staticZone)
        {
            if (Isinitial)
            {
                int speed = 0;
                // In static mode the third byte carries the zone index instead of a speed, and
                // brightness is forced to full.
                if (_staticZone > -1) // static 8zones
                {
                    speed = _staticZone;
                    slider_ledbrightness.Value = 255;
                }
                else //other cases
                {
                    // Speed is inverted for the card: slider 200 sends 55. Convert.ToByte rounds a
                    // fractional slider value.
                    speed = Convert.ToByte(255 - slider_ledspeed.Value);
                }
                double direction = 0;
                // Flash takes direction inverted, the reverse of the mapping in the constructor.
                if (Projects.CurProject.CurEffect.Name == "Flash")
                {
                    if (slider_leddirection.Value == 1) { direction = 0; }
                    else { direction = 1; }
                }
                else
                {
                    direction = slider_leddirection.Value;
                }
                // Breath always sends direction 1, whatever the slider shows.
                if (Projects.CurProject.CurEffect.Name == "Breath")
                {
                    direction = 1;
                }

                byte[] i2c_data = new byte[] { Convert.ToByte(Projects.CurProject.CurEffect.MCUeffectMode), Convert.ToByte(slider_ledbrightness.Value), Convert.ToByte(speed), Convert.ToByte(direction), Convert.ToByte(_tempR), Convert.ToByte(_tempG), Convert.ToByte(_tempB) };
                APIresult = Dlls_Nvidia.Nvpower_I2CWriteEx_many(DeviceId_inTheSameType, NV_I2C_speed, 0x60, 0x02, i2c_data, i2c_data.Length);

                // If Off was checked, unchecking it raises togglebutton_ledeffectoff_Unchecked,
                // which sends the effect once more.
                togglebutton_ledeffectoff.IsChecked = false;
            }
        }

        /// <summary>
        /// Releasing the mouse on the speed or brightness slider, or finishing a thumb drag, sends
        /// the current settings.
        /// </summary>
        private void slider_ledspeed_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ledeffect_apply(-1);
        }

        private void slider_ledbrightness_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ledeffect_apply(-1);
        }

        /// <summary>
        /// Makes the selected effect current, loads its speed range and remembered speed, sets
        /// which controls it uses, sends it to the card and shows its picture or animation.
        /// </summary>
        private void combobox_ledeffects_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.combobox_ledeffects.Items.Count > 0)
            {
                // Keeps the coerced slider values that follow from the Maximum, Minimum and Value
                // changes below from being stored as a speed.
                isChangeEffect = true;
                // Finds the effect whose localized name equals the selected item's text; if none
                // matches, CurEffect keeps its previous value.
                foreach (LightingEffectClass _effect in Projects.CurProject.LightingEffects)
                {
                    if (MultiLangs.resStr[_effect.Name] == (string)((ComboBoxItem)combobox_ledeffects.SelectedItem).Content)
                    {
                        Projects.CurProject.CurEffect = Projects.CurProject.LightingEffects.FirstOrDefault(g => g.MCUeffectMode == _effect.MCUeffectMode);
                        break;
                    }
                }
                LightingEffectClass _currentEffect = Projects.CurProject.CurEffect;
                if (_currentEffect != null)
                {
                    this.slider_ledspeed.Maximum = _currentEffect.Speed_max;
                    this.slider_ledspeed.Minimum = _currentEffect.Speed_min;
                    this.slider_ledspeed.Value = _currentEffect.Speed_cur;

                    // Refreshes the speed label bound to the slider, since the slider's range and
                    // value were just replaced.
                    this.textblock_sliderSpeedValueStatus.GetBindingExpression(TextBlock.TextProperty).UpdateTarget();
                    #region----------------Update Pic and GIF

                    // Animation files are resolved as pack URIs under Styles/Projects/LED, named
                    // from the project name and the effect.
                    string _refPath = "pack://application:,,,/VelocityX;component/Styles/Projects/LED/";

                    // Every effect first shows the project's lighting picture with the animation
                    // layer visible; static and 0x0B hide the animation afterwards.
                    BitmapImage _bitmapImage = new BitmapImage();
                    _bitmapImage.BeginInit();
                    _bitmapImage.UriSource = new Uri("/Styles/Projects/LED/" + Projects.CurProject.Name + "_lighting.png", UriKind.Relative);
                    _bitmapImage.EndInit();
                    image_GPUpic.Source = _bitmapImage;
                    image_GPUanimation.Visibility = Visibility.Visible;

                    #region----------------Update UI by effect mode

                    // Each case enables the sliders the effect uses, hides the zone swatches
                    // unless the effect is static, sends the effect and loads its GIF.
                    switch (_currentEffect.MCUeffectMode)
                    {
                        // Off disables every control and still sends the command, carrying mode 0.
                        case 0x00: // off
                            this.ColorPickerSliderEnable(false);
                            slider_ledspeed.IsEnabled = false;
                            slider_leddirection.IsEnabled = false;
                            slider_ledbrightness.IsEnabled = false;
                            Hide_staticColorBtn();
                            ledeffect_apply(-1);
                            break;
                        case 0x02: // breath
                            ColorPickerSliderEnable(true);
                            this.slider_ledbrightness.IsEnabled = false;
                            this.slider_ledbrightness.Value = 255;
                            slider_ledspeed.IsEnabled = true;
                            slider_leddirection.IsEnabled = false;
                            Hide_staticColorBtn();
                            ledeffect_apply(-1);
                            _refPath += Projects.CurProject.Name + "_animation_breath";
                            AnimationBehavior.SetSourceUri(image_GPUanimation, new Uri(_refPath + ".gif"));
                            break;
                        case 0x03: // cycle
                            ColorPickerSliderEnable(false);
                            this.slider_ledbrightness.IsEnabled = true;
                            slider_ledspeed.IsEnabled = true;
                            slider_leddirection.IsEnabled = false;
                            Hide_staticColorBtn();
                            ledeffect_apply(-1);
                            _refPath += Projects.CurProject.Name + "_animation_cycle";
                            AnimationBehavior.SetSourceUri(image_GPUanimation, new Uri(_refPath + ".gif"));
                            break;
                        case 0x04: // wave  
                            ColorPickerSliderEnable(false);
                            this.slider_ledbrightness.IsEnabled = true;
                            slider_ledspeed.IsEnabled = true;
                            slider_leddirection.IsEnabled = true;
                            Hide_staticColorBtn();
                            ledeffect_apply(-1);
                            _refPath += Projects.CurProject.Name + "_animation_wave";
                            AnimationBehavior.SetSourceUri(image_GPUanimation, new Uri(_refPath + ".gif"));

                            break;
                        case 0x05: // flash
                            ColorPickerSliderEnable(true);
                            slider_ledspeed.IsEnabled = true;
                            slider_leddirection.IsEnabled = true;
                            this.slider_ledbrightness.IsEnabled = true;
                            Hide_staticColorBtn();
                            ledeffect_apply(-1);
                            _refPath += Projects.CurProject.Name + "_animation_flash";
                            AnimationBehavior.SetSourceUri(image_GPUanimation, new Uri(_refPath + ".gif"));
                            break;
                        // Static shows the zone swatches and sends one command per zone instead of
                        // a single effect command.
                        case 0x06: // static  
                            ColorPickerSliderEnable(true);
                            slider_ledspeed.IsEnabled = false;
                            slider_leddirection.IsEnabled = false;
                            this.slider_ledbrightness.IsEnabled = false;
                            ////2024/2/5 append grid tag,20240205
                            ((Grid)FindName("grid_" + Projects.CurProject.Name + "staticColorBtn")).Visibility = Visibility.Visible;
                            // First pass sends each swatch's current colour to its zone.
                            for (int j = 0; j < Projects.CurProject.StaticLEDmount; j++)
                            {
                                System.Windows.Media.Color temp = ((SolidColorBrush)((Border)FindName("Staticbtn_" + Projects.CurProject.Name + "_" + j.ToString())).Background).Color;
                                _tempR = temp.R.ToString();
                                _tempG = temp.G.ToString();
                                _tempB = temp.B.ToString();
                                ledeffect_apply(j);
                            }
                            // Second pass sends black to zones whose add image is showing, so
                            // unset zones are sent as off even if their swatch has a colour.
                            for (int j = 0; j < Projects.CurProject.StaticLEDmount; j++)
                            {
                                if (((Image)FindName("StaticAddbtn_" + Projects.CurProject.Name + "_" + j.ToString())).Visibility == Visibility.Visible)
                                {
                                    _tempR = _tempG = _tempB = "0";
                                    ledeffect_apply(j);
                                }
                            }
                            // Puts the picker's colour back into the _temp strings after the zone
                            // loops overwrote them.
                            _tempR = TextBox_R.Text;
                            _tempG = TextBox_G.Text;
                            _tempB = TextBox_B.Text;
                            image_GPUanimation.Visibility = Visibility.Hidden;

                            BitmapImage _bitmapImage2 = new BitmapImage();
                            _bitmapImage2.BeginInit();
                            _bitmapImage2.UriSource = new Uri("/Styles/Projects/LED/" + Projects.CurProject.Name + "_lighting_static.png", UriKind.Relative);
                            _bitmapImage2.EndInit();
                            image_GPUpic.Source = _bitmapImage2;

                            break;
                        case 0x07: // rainbow
                            ColorPickerSliderEnable(false);
                            this.slider_ledbrightness.IsEnabled = true;
                            slider_ledspeed.IsEnabled = true;
                            slider_leddirection.IsEnabled = true;
                            Hide_staticColorBtn();
                            ledeffect_apply(-1);
                            // Rainbow, burst, neon and pulse use a fixed "4070" file prefix
                            // instead of the project name.
                            _refPath += "4070_animation_rainbow";
                            AnimationBehavior.SetSourceUri(image_GPUanimation, new Uri(_refPath + ".gif"));
                            break;
                        case 0x08: // burst   4070_animation_burst
                            ColorPickerSliderEnable(true);
                            this.slider_ledbrightness.IsEnabled = true;
                            slider_ledspeed.IsEnabled = true;
                            slider_leddirection.IsEnabled = true;
                            Hide_staticColorBtn();
                            ledeffect_apply(-1);
                            _refPath += "4070_animation_burst";
                            AnimationBehavior.SetSourceUri(image_GPUanimation, new Uri(_refPath + ".gif"));
                            break;
                        case 0x09: // neon
                            ColorPickerSliderEnable(false);
                            this.slider_ledbrightness.IsEnabled = true;
                            slider_ledspeed.IsEnabled = true;
                            slider_leddirection.IsEnabled = false;
                            Hide_staticColorBtn();
                            ledeffect_apply(-1);
                            _refPath += "4070_animation_neon";
                            AnimationBehavior.SetSourceUri(image_GPUanimation, new Uri(_refPath + ".gif"));
                            break;
                        case 0x0A: // pulse
                            ColorPickerSliderEnable(true);
                            this.slider_ledbrightness.IsEnabled = true;
                            slider_ledspeed.IsEnabled = true;
                            slider_leddirection.IsEnabled = true;
                            Hide_staticColorBtn();
                            ledeffect_apply(-1);
                            _refPath += "4070_animation_pulse";
                            AnimationBehavior.SetSourceUri(image_GPUanimation, new Uri(_refPath + ".gif"));
                            break;
                        // Mode 0x0B allows colour and brightness but not speed or direction, and
                        // shows the still picture with no animation.
                        case 0x0B: // if AURA turn off -> use off option
                            ColorPickerSliderEnable(true);
                            slider_ledspeed.IsEnabled = false;
                            slider_leddirection.IsEnabled = false;
                            this.slider_ledbrightness.IsEnabled = true;
                            Hide_staticColorBtn();
                            ledeffect_apply(-1);
                            image_GPUanimation.Visibility = Visibility.Hidden;
                            break;
                        default:
                            break;
                    }
                    #endregion----------------Update UI by effect mode
                    #endregion----------------Update Pic and GIF
                }
                // Cleared only after all slider changes above, so later user moves of the speed
                // slider are stored again.
                isChangeEffect = false;
            }
        }

        /// <summary>
        /// Turns the colour picker (both spectrum sliders and the R, G and B boxes) on or off
        /// together.
        /// </summary>
        private void ColorPickerSliderEnable(bool flag)
        {
            if (flag)
            {
                slider_spectrum.IsEnabled = true;
                slider_spectrum_brightness.IsEnabled = true;
                // Backgrounds are reassigned on enable, with the brightness gradient being the one
                // last built by slider_spectrum_ValueChanged.
                slider_spectrum.Background = _slider_spectrum_gradientBrush;
                slider_spectrum_brightness.Background = _slider_spectrum_brightness_GradientBrush;
                TextBox_R.IsEnabled = true;
                TextBox_G.IsEnabled = true;
                TextBox_B.IsEnabled = true;
            }
            else if (!flag)
            {
                slider_spectrum.IsEnabled = false;
                slider_spectrum_brightness.IsEnabled = false;
                TextBox_R.IsEnabled = false;
                TextBox_G.IsEnabled = false;
                TextBox_B.IsEnabled = false;
            }
        }
        /// <summary>
        /// Hides the grid that holds the static zone swatches; its name is built from the project
        /// name, as "grid_4070staticColorBtn" in the XAML.
        /// </summary>
        private void Hide_staticColorBtn()
        {
            ////2024/2/5 append grid tag,20240205
            ((Grid)FindName("grid_" + Projects.CurProject.Name + "staticColorBtn")).Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Releasing a spectrum slider sends the picked colour to the card, either to the selected
        /// zone or as the effect colour.
        /// </summary>
        private void slider_spectrum_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Apply_SelectedColor_ToMCU();
        }

        private void slider_spectrum_brightness_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Apply_SelectedColor_ToMCU();
        }

        /// <summary>
        /// While the left button is held, every mouse move over the brightness slider sends a
        /// command, so the card follows the drag live.
        /// </summary>
        private void slider_ledbrightness_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                ledeffect_apply(-1);
            }
        }

        private void slider_ledbrightness_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            ledeffect_apply(-1);
        }

        private void slider_leddirection_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            ledeffect_apply(-1);
        }

        private void slider_ledspeed_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            ledeffect_apply(-1);
        }

        private void slider_spectrum_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            Apply_SelectedColor_ToMCU();
        }

        private void slider_spectrum_brightness_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            Apply_SelectedColor_ToMCU();
        }

        /// <summary>
        /// Updates the direction label from a localized resource and sends the new direction; the
        /// send does nothing before the constructor finishes.
        /// </summary>
        private void slider_leddirection_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Direction 1 is labelled "Opposite" and 0 "Positive".
            if (slider_leddirection.Value == 1)
            {
                textblock_sliderDirectionValueStatus.SetResourceReference(TextBlock.TextProperty, "Opposite");
            }
            else
            {
                textblock_sliderDirectionValueStatus.SetResourceReference(TextBlock.TextProperty, "Positive");
            }
            ledeffect_apply(-1);
        }

        /// <summary>
        /// Turning Off back on restores the lighting: static mode resends every zone swatch (black
        /// for an empty zone), and other effects are resent with brightness raised from 0 to full.
        /// </summary>
        private void togglebutton_ledeffectoff_Unchecked(object sender, RoutedEventArgs e)
        {
            if (Isinitial)
            {
                // Index 4 is the static effect under the combobox-index = mode - 2 mapping that
                // radiobtn_profile_Click uses (mode 6).
                if (combobox_ledeffects.SelectedIndex == 4)
                {
                    for (int j = 0; j < Projects.CurProject.StaticLEDmount; j++)
                    {
                        System.Windows.Media.Color temp = ((SolidColorBrush)((Border)FindName("Staticbtn_" + Projects.CurProject.Name + "_" + j.ToString())).Background).Color;
                        // An empty zone shows the translucent white placeholder, so it is sent
                        // black, as on effect selection.
                        if (((Image)FindName("StaticAddbtn_" + Projects.CurProject.Name + "_" + j.ToString())).Visibility == Visibility.Visible)
                            temp = System.Windows.Media.Colors.Black;
                        _tempR = temp.R.ToString();
                        _tempG = temp.G.ToString();
                        _tempB = temp.B.ToString();
                        ledeffect_apply(j);
                    }
                }
                else
                {
                    if (slider_ledbrightness.Value == 0)
                    {
                        slider_ledbrightness.Value = 255;
                    }
                    ledeffect_apply(-1);
                }
            }
        }

        private void grid_Lighting_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// On Enter, focus moves away and comes back, so the box loses focus and
        /// TextBox_RGB_LostFocus sends any edited colour. The G and B handlers do the same.
        /// </summary>
        private void TextBox_R_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Keyboard.Focus(TextBox_G);
                Keyboard.Focus(TextBox_R);
            }
        }

        /// <summary>
        /// Sends the picker's colour: in static mode to the selected zone, updating its swatch;
        /// otherwise as the effect colour.
        /// </summary>
        private void Apply_SelectedColor_ToMCU()
        {
            if (Projects.CurProject.CurEffect.MCUeffectMode == 6)//static
            {
                try
                {
                    // The zone index is the text after the last '_' in the swatch name, so
                    // "Staticbtn_4070_12" gives 12.
                    int j = SelectedStaticBtn.Name.LastIndexOf('_');
                    int _index = Convert.ToInt16(SelectedStaticBtn.Name.Substring(j + 1, SelectedStaticBtn.Name.Length - j - 1));
                    ledeffect_apply(_index);
                    // The swatch is repainted only after the send, using the same _temp strings.
                    // If no swatch has been picked, parsing the empty name throws, and the catch
                    // skips both steps.
                    SelectedStaticBtn.Background = new SolidColorBrush(Color.FromRgb(Convert.ToByte(_tempR), Convert.ToByte(_tempG), Convert.ToByte(_tempB)));
                }
                catch { }
            }
            else
            {
                ledeffect_apply(-1);
            }
        }
        private void TextBox_G_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Keyboard.Focus(TextBox_R);
                Keyboard.Focus(TextBox_G);
            }
        }

        private void TextBox_B_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Keyboard.Focus(TextBox_G);
                Keyboard.Focus(TextBox_B);
            }
        }

        /// <summary>
        /// Sends the colour once after a typed edit, then clears the flag, so a later focus change
        /// without edits sends nothing.
        /// </summary>
        private void TextBox_RGB_LostFocus(object sender, RoutedEventArgs e)
        {
            if (_IsTextchange == true)
            {
                Apply_SelectedColor_ToMCU();
                _IsTextchange = false;
            }
        }

        /// <summary>
        /// Remembers the speed chosen for the current effect, so switching effects and coming back
        /// restores it through Speed_cur.
        /// </summary>
        private void slider_ledspeed_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (Isinitial)
            {
                // Skipped while an effect change is resetting the slider.
                if (!isChangeEffect)
                {
                    LightingEffectClass _myeffect = Projects.CurProject.LightingEffects.FirstOrDefault(d => d.MCUeffectMode == Projects.CurProject.CurEffect.MCUeffectMode);
                    if (_myeffect != null)
                    {
                        _myeffect.Speed_cur = (int)slider_ledspeed.Value;
                    }
                }
            }
        }

        /// <summary>
        /// A right double-click reads register 0x81 and shows bytes 4 to 7 as the lighting firmware
        /// version.
        /// </summary>
        private void textblock_ledmode_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed && e.ClickCount == 2)
            {
                byte[] nv_I2C_DataBuffer = new byte[8];
                // Like the other reads, this one writes seven zero bytes to the same register
                // first; nothing is shown if either call returns non-zero.
                if (0 == Dlls_Nvidia.Nvpower_I2CWriteEx_many(DeviceId_inTheSameType, NV_I2C_speed, 0x60, 0x81, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }, 7))
                {
                    if (0 == Dlls_Nvidia.Nvpower_I2CReadEx_many(DeviceId_inTheSameType, NV_I2C_speed, 0x60, 0x81, nv_I2C_DataBuffer, nv_I2C_DataBuffer.Length))
                    {
                        // Each byte becomes two lowercase hex digits, so 1, 2, 10, 255 shows as
                        // "01.02.0a.ff".
                        string _fwVersion = nv_I2C_DataBuffer[4].ToString("x2") + "." + nv_I2C_DataBuffer[5].ToString("x2") + "." + nv_I2C_DataBuffer[6].ToString("x2") + "." + nv_I2C_DataBuffer[7].ToString("x2");
                        MessageBox.Show("Lighting FW ver: " + _fwVersion);
                    }
                }
            }
        }

        /// <summary>
        /// Clicking a zone's add image gives that zone the picker colour, makes it the selected
        /// swatch and sends it.
        /// </summary>
        private void StaticAddbtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // The text boxes hold the colour the user sees, so they are copied into the _temp
                // strings sent below.
                _tempR = TextBox_R.Text;
                _tempG = TextBox_G.Text;
                _tempB = TextBox_B.Text;

                // Zone index from the image name, e.g. "StaticAddbtn_4070_3" gives 3.
                int j = ((Image)sender).Name.LastIndexOf('_');
                int num = Convert.ToInt16(((Image)sender).Name.Substring(j + 1, ((Image)sender).Name.Length - j - 1));
                ((Image)FindName("StaticAddbtn_" + Projects.CurProject.Name + "_" + num.ToString())).Visibility = Visibility.Hidden;
                SelectedStaticBtn = (Border)FindName("Staticbtn_" + Projects.CurProject.Name + "_" + num.ToString());
                // Only the chosen swatch keeps a 1-pixel border, marking it as the target of later
                // picker changes.
                for (int i = 0; i < Projects.CurProject.StaticLEDmount; i++)
                {
                    ((Border)FindName("Staticbtn_" + Projects.CurProject.Name + "_" + i.ToString())).BorderThickness = new Thickness(0);
                }
                SelectedStaticBtn.Background = new SolidColorBrush(Color.FromRgb(Convert.ToByte(_tempR), Convert.ToByte(_tempG), Convert.ToByte(_tempB)));
                SelectedStaticBtn.BorderThickness = new Thickness(1);
                ledeffect_apply(num);
            }
        }

        /// <summary>
        /// Clearing a zone sends black to it, shows its add image and paints its swatch black, so
        /// later code treats it as unset.
        /// </summary>
        private void StaticRemovebtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                _tempR = _tempG = _tempB = "0";
                int j = ((Image)sender).Name.LastIndexOf('_');
                int num = Convert.ToInt16(((Image)sender).Name.Substring(j + 1, ((Image)sender).Name.Length - j - 1));
                // Sent while the _temp strings still hold "0".
                ledeffect_apply(num);
                ((Image)FindName("StaticAddbtn_" + Projects.CurProject.Name + "_" + num.ToString())).Visibility = Visibility.Visible;
                ((Border)FindName("Staticbtn_" + Projects.CurProject.Name + "_" + num.ToString())).Background = new SolidColorBrush(Color.FromRgb(Convert.ToByte(_tempR), Convert.ToByte(_tempG), Convert.ToByte(_tempB)));

                // Restores the picker colour so later effect commands are not sent black.
                _tempR = TextBox_R.Text;
                _tempG = TextBox_G.Text;
                _tempB = TextBox_B.Text;
            }
        }
        /// <summary>
        /// Filters typed characters using the shared helper, so the R, G and B TextChanged handlers
        /// receive numeric text.
        /// </summary>
        private void CheckIsNumeric(object sender, TextCompositionEventArgs e)
        {
            Functions.CheckIsNumeric(sender, e);
        }

        #region----------------Toast

        /// <summary>
        /// Saves the current lighting into the chosen slot's INI section and enables and checks
        /// that slot's radio button. Write failures are caught and ignored.
        /// </summary>
        private void ProfileSaveSelector_Save_Click(object sender, CustomEventArgs e)
        {
            popup_saveSelector.IsOpen = false;
            ((RadioButton)FindName("radiobtn_profile_" + e.ProfileID.ToString())).IsEnabled = true;
            ((RadioButton)FindName("radiobtn_profile_" + e.ProfileID.ToString())).IsChecked = true;
            // Section name is Catalog + "Lighting" + ID + slot number, the same form
            // radiobtn_profile_MouseEnter and UserControl_Loaded build.
            string _profile = Projects.CurProject.Catalog + "Lighting" + Projects.CurProject.ID + e.ProfileID.ToString();
            try
            {
                // Keys: customizedProfileName, bri (brightness), s (speed slider), d (direction)
                // and ef (effect mode as a decimal number).
                Dll_Win.WritePrivateProfileStringW(_profile, "customizedProfileName", e.CustomizedProfileName, GlobalData.INIpath);
                Dll_Win.WritePrivateProfileStringW(_profile, "bri", slider_ledbrightness.Value.ToString(), GlobalData.INIpath);
                Dll_Win.WritePrivateProfileStringW(_profile, "s", slider_ledspeed.Value.ToString(), GlobalData.INIpath);
                Dll_Win.WritePrivateProfileStringW(_profile, "d", slider_leddirection.Value.ToString(), GlobalData.INIpath);
                Dll_Win.WritePrivateProfileStringW(_profile, "ef", Projects.CurProject.CurEffect.MCUeffectMode.ToString(), GlobalData.INIpath);
                // Non-static effects store one colour from the text boxes; static stores each
                // zone's swatch under keys such as "3r", "3g", "3b" for zone 3.
                if (Projects.CurProject.CurEffect.MCUeffectMode != 6)
                {
                    Dll_Win.WritePrivateProfileStringW(_profile, "r", TextBox_R.Text, GlobalData.INIpath);
                    Dll_Win.WritePrivateProfileStringW(_profile, "g", TextBox_G.Text, GlobalData.INIpath);
                    Dll_Win.WritePrivateProfileStringW(_profile, "b", TextBox_B.Text, GlobalData.INIpath);
                }
                else
                {
                    System.Windows.Media.Color color;
                    //2024/2/5 This code error appear,amend it to FindName->20240205
                    for (int j = 0; j < Projects.CurProject.StaticLEDmount; j++)
                    {
                        color = ((SolidColorBrush)((Border)FindName("Staticbtn_" + Projects.CurProject.Name + "_" + j.ToString())).Background).Color;
                        Dll_Win.WritePrivateProfileStringW(_profile, j.ToString() + "r", color.R.ToString(), GlobalData.INIpath);
                        Dll_Win.WritePrivateProfileStringW(_profile, j.ToString() + "g", color.G.ToString(), GlobalData.INIpath);
                        Dll_Win.WritePrivateProfileStringW(_profile, j.ToString() + "b", color.B.ToString(), GlobalData.INIpath);
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Closes the save popup without writing anything.
        /// </summary>
        private void ProfileSaveSelector_Cancel_Click(object sender, EventArgs e)
        {
            popup_saveSelector.IsOpen = false;
        }

        /// <summary>
        /// Points targetprofile at the hovered slot and, if the slot has a saved name, shows the
        /// name toast beside the button.
        /// </summary>
        private void radiobtn_profile_MouseEnter(object sender, MouseEventArgs e)
        {
            int j = ((RadioButton)sender).Name.LastIndexOf('_');
            int num = Convert.ToInt16(((RadioButton)sender).Name.Substring(j + 1, ((RadioButton)sender).Name.Length - j - 1));
            // Slot number from the button name, e.g. "radiobtn_profile_2" gives 2.
            targetprofile = Projects.CurProject.Catalog + "Lighting" + Projects.CurProject.ID + num.ToString();
            try
            {
                Dll_Win.GetPrivateProfileStringW(targetprofile, "customizedProfileName", "", Variables.tempStr, 255, GlobalData.INIpath);
                // An empty name means the slot has not been saved, so no toast is shown.
                if (Variables.tempStr.ToString() != "")
                {
                    popup_toast_Profile.tblock_customizedProfileName.Text = Variables.tempStr.ToString();
                    popup_toast_Profile.Show();
                    Point relativeLocation = ((RadioButton)sender).TransformToAncestor(this).Transform(new Point(0, 0));
                    popup_toast_Profile.HorizontalAlignment = HorizontalAlignment.Right;
                    popup_toast_Profile.VerticalAlignment = VerticalAlignment.Top;
                    // The right margin puts the toast's right edge 2 pixels left of the button:
                    // with ActualWidth 800 and button X 700 the margin is 102.
                    double _RightMargin = this.ActualWidth - relativeLocation.X + 2;
                    popup_toast_Profile.Margin = new Thickness(0, relativeLocation.Y, _RightMargin, 0);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Starts the toast's delayed close rather than hiding it at once.
        /// </summary>
        private void radiobtn_profile_MouseLeave(object sender, MouseEventArgs e)
        {
            popup_toast_Profile.BeginCloseCountdown();
        }

        /// <summary>
        /// Loads the slot in targetprofile into the sliders, the remembered speed and the colours
        /// or zone swatches, then reselects the saved effect so SelectionChanged applies it to the
        /// card. Any parse or lookup failure is caught and stops the load where it occurred.
        /// </summary>
        private void radiobtn_profile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Dll_Win.GetPrivateProfileStringW(targetprofile, "d", "", Variables.tempStr, 255, GlobalData.INIpath);
                slider_leddirection.Value = Convert.ToInt32(Variables.tempStr.ToString());
                Dll_Win.GetPrivateProfileStringW(targetprofile, "bri", "", Variables.tempStr, 255, GlobalData.INIpath);
                slider_ledbrightness.Value = Convert.ToInt32(Variables.tempStr.ToString());
                Dll_Win.GetPrivateProfileStringW(targetprofile, "ef", "", Variables.tempStr, 255, GlobalData.INIpath);
                string _seleffect = Variables.tempStr.ToString();
                Dll_Win.GetPrivateProfileStringW(targetprofile, "s", "", Variables.tempStr, 255, GlobalData.INIpath);
                // Speed goes into the saved effect's Speed_cur rather than the slider, since
                // SelectionChanged loads Speed_cur into the slider.
                Projects.CurProject.LightingEffects.FirstOrDefault(b => b.MCUeffectMode == Convert.ToByte(_seleffect)).Speed_cur = Convert.ToInt32(Variables.tempStr.ToString());
                // Static profiles repaint each zone swatch from its "jr", "jg" and "jb" keys and
                // mark black zones as unset; SelectionChanged then sends each zone.
                if (_seleffect == "6")
                {
                    for (int j = 0; j < Projects.CurProject.StaticLEDmount; j++)
                    {
                        Dll_Win.GetPrivateProfileStringW(targetprofile, j.ToString() + "r", "", Variables.tempStr, 255, GlobalData.INIpath);
                        _tempR = Variables.tempStr.ToString();
                        Dll_Win.GetPrivateProfileStringW(targetprofile, j.ToString() + "g", "", Variables.tempStr, 255, GlobalData.INIpath);
                        _tempG = Variables.tempStr.ToString();
                        Dll_Win.GetPrivateProfileStringW(targetprofile, j.ToString() + "b", "", Variables.tempStr, 255, GlobalData.INIpath);
                        _tempB = Variables.tempStr.ToString();
                        ((Border)FindName("Staticbtn_" + Projects.CurProject.Name + "_" + j.ToString())).Background = new SolidColorBrush(Color.FromRgb(Convert.ToByte(_tempR), Convert.ToByte(_tempG), Convert.ToByte(_tempB)));
                        if (_tempR == "0" && _tempG == "0" && _tempB == "0")
                        {
                            ((Image)FindName("StaticAddbtn_" + Projects.CurProject.Name + "_" + j.ToString())).Visibility = Visibility.Visible;
                        }
                        else
                        {
                            ((Image)FindName("StaticAddbtn_" + Projects.CurProject.Name + "_" + j.ToString())).Visibility = Visibility.Hidden;
                        }
                    }
                }
                else
                {
                    // Other effects load one colour into the _temp strings.
                    Dll_Win.GetPrivateProfileStringW(targetprofile, "r", "", Variables.tempStr, 255, GlobalData.INIpath);
                    _tempR = Variables.tempStr.ToString();
                    Dll_Win.GetPrivateProfileStringW(targetprofile, "g", "", Variables.tempStr, 255, GlobalData.INIpath);
                    _tempG = Variables.tempStr.ToString();
                    Dll_Win.GetPrivateProfileStringW(targetprofile, "b", "", Variables.tempStr, 255, GlobalData.INIpath);
                    _tempB = Variables.tempStr.ToString();
                }
                // Moves the picker to the loaded colour; for static it is the last zone's colour.
                // The saved index maps as mode - 2 (mode 6 gives index 4). If that index is
                // already selected, the lines below first select the next index (the first after
                // the last), so the final assignment changes the selection and raises
                // SelectionChanged.
                ColorSyncToUI(_tempR, _tempG, _tempB);

                //2024/2/5 Error appear when click radiobtn if index not altered.Avoid it here->20240205
                if (combobox_ledeffects.SelectedIndex == Convert.ToInt32(_seleffect) - 2)
                    combobox_ledeffects.SelectedIndex = (Convert.ToInt32(_seleffect) - 2 + 1) % combobox_ledeffects.Items.Count;
                combobox_ledeffects.SelectedIndex = Convert.ToInt32(_seleffect) - 2;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Opens the popup where a slot and name are chosen; saving happens in
        /// ProfileSaveSelector_Save_Click.
        /// </summary>
        private void btn_save_Click(object sender, RoutedEventArgs e)
        {
            popup_saveSelector.IsOpen = true;
        }
        /// <summary>
        /// Shows the "Save" toast just left of the button and disables the profile toast so the two
        /// don't overlap.
        /// </summary>
        private void btn_save_MouseEnter(object sender, MouseEventArgs e)
        {
            Point relativeLocation = ((Button)sender).TransformToAncestor(this).Transform(new Point(0, 0));
            popup_toast_SaveBtn.HorizontalAlignment = HorizontalAlignment.Right;
            popup_toast_SaveBtn.VerticalAlignment = VerticalAlignment.Top;
            // Same placement rule as the profile toast, 2 pixels higher.
            double _RightMargin = this.ActualWidth - relativeLocation.X + 2;
            popup_toast_SaveBtn.Margin = new Thickness(0, relativeLocation.Y - 2, _RightMargin, 0);
            // ToastBorderStyle hides the border while IsEnabled is false, so enabling it shows the
            // toast.
            popup_toast_SaveBtn.IsEnabled = true;
            popup_toast_Profile.IsEnabled = false;
        }

        private void btn_save_MouseLeave(object sender, MouseEventArgs e)
        {
            popup_toast_SaveBtn.IsEnabled = false;
        }

        /// <summary>
        /// Returns the page to the default effect at full brightness, direction 0 and default
        /// speed, sends it, marks every zone as unset and unchecks all profile slots.
        /// </summary>
        private void btn_resetAll_Click(object sender, RoutedEventArgs e)
        {
            slider_ledbrightness.Value = 255;
            slider_leddirection.Value = 0;
            // Selecting the default effect raises SelectionChanged only when it differs from the
            // current one; ledeffect_apply below sends either way.
            Combobox_SelectItemByString(combobox_ledeffects, MultiLangs.resStr[(string)Projects.CurProject.LightingEffects.FirstOrDefault(i => i.MCUeffectMode == Projects.CurProject.DefaultEffect).Name]);
            // Selected first, so the default speed below is stored as the default effect's
            // Speed_cur. The speed range is set before Value so the default speed is not clamped.
            slider_ledspeed.Maximum = Projects.CurProject.LightingEffects.FirstOrDefault(f => f.MCUeffectMode == Projects.CurProject.DefaultEffect).Speed_max;
            slider_ledspeed.Minimum = Projects.CurProject.LightingEffects.FirstOrDefault(g => g.MCUeffectMode == Projects.CurProject.DefaultEffect).Speed_min;
            slider_ledspeed.Value = Projects.CurProject.LightingEffects.FirstOrDefault(h => h.MCUeffectMode == Projects.CurProject.DefaultEffect).Speed_default;
            ledeffect_apply(-1);
            // Only the add images change; swatch colours and the card's zone colours are left as
            // they are.
            for (int j = 0; j < Projects.CurProject.StaticLEDmount; j++)
            {
                ((Image)FindName("StaticAddbtn_" + Projects.CurProject.Name + "_" + j.ToString())).Visibility = Visibility.Visible;
            }
            // Five slots, matching radiobtn_profile_1 to radiobtn_profile_5.
            for (int j = 1; j <= 5; j++)
            {
                ((RadioButton)FindName("radiobtn_profile_" + j.ToString())).IsChecked = false;
            }
        }
        /// <summary>
        /// Shows the "Reset all" toast beside the button, using the same placement as the save
        /// toast.
        /// </summary>
        private void btn_resetAll_MouseEnter(object sender, MouseEventArgs e)
        {
            Point relativeLocation = ((Button)sender).TransformToAncestor(this).Transform(new Point(0, 0));
            popup_toast_ResetAllBtn.HorizontalAlignment = HorizontalAlignment.Right;
            popup_toast_ResetAllBtn.VerticalAlignment = VerticalAlignment.Top;
            double _RightMargin = this.ActualWidth - relativeLocation.X + 2;
            popup_toast_ResetAllBtn.Margin = new Thickness(0, relativeLocation.Y - 2, _RightMargin, 0);
            popup_toast_ResetAllBtn.IsEnabled = true;
            popup_toast_Profile.IsEnabled = false;
        }

        /// <summary>
        /// Hides the "Reset all" toast, since ToastBorderStyle hides it while disabled.
        /// </summary>
        private void btn_resetAll_MouseLeave(object sender, MouseEventArgs e)
        {
            popup_toast_ResetAllBtn.IsEnabled = false;
        }

        /// <summary>
        /// Deletes the hovered slot's INI section and disables its radio button.
        /// </summary>
        private void popup_toast_Profile_DeleteProfile_Click(object sender, EventArgs e)
        {
            // With a null key, WritePrivateProfileString removes the whole section.
            Dll_Win.WritePrivateProfileStringW(targetprofile, null, null, GlobalData.INIpath);
            // The slot number is the last character of the section name, which holds for slots 1
            // to 5; that radio button is then unchecked and disabled.
            popup_toast_Profile.IsEnabled = false;
            // need to update radiobutton condition
            int j = Convert.ToInt16(targetprofile.Substring(targetprofile.Length - 1));
            ((RadioButton)FindName("radiobtn_profile_" + j.ToString())).IsChecked = false;
            ((RadioButton)FindName("radiobtn_profile_" + j.ToString())).IsEnabled = false;
        }

        /// <summary>
        /// Disables the radio button of every slot with no saved name, so empty slots can't be
        /// loaded.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            for (int j = 1; j <= 5; j++)
            {
                // Leaves targetprofile pointing at slot 5 until the pointer enters a slot button.
                targetprofile = Projects.CurProject.Catalog + "Lighting" + Projects.CurProject.ID + j.ToString();
                try
                {
                    Dll_Win.GetPrivateProfileStringW(targetprofile, "customizedProfileName", "", Variables.tempStr, 255, GlobalData.INIpath);
                    // An empty name means no saved profile; a failed read is caught and leaves the
                    // button enabled.
                    if (Variables.tempStr.Length == 0)
                    {
                        ((RadioButton)FindName("radiobtn_profile_" + j.ToString())).IsEnabled = false;
                    }
                }
                catch
                {

                }
            }
        }
        #endregion----------------Toast

    }
}
