/*
 * Drives a graphics card's LED controller from a WPF page: most lighting changes end in
 * ledeffect_apply, which packs mode, brightness, speed, direction and RGB into one seven-byte I2C
 * write, while the constructor and the firmware handler first write a command and then read eight
 * bytes back. The colour picker holds hue on one slider and a combined saturation/value position
 * on another, mirrors the result into the R, G and B boxes, and keeps it in the
 * _tempR/_tempG/_tempB strings that ledeffect_apply sends. Static mode reuses the speed byte as a
 * zone index and keeps each zone's colour in the Background of a Border found by a composed name.
 * Profiles are INI sections read and written through the Win32 private-profile calls, and
 * targetprofile, set on mouse-enter, tells the click and delete handlers which section to use.
 * Isinitial stays false until the constructor has loaded the device state, so UI events raised
 * during that load send nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Linq;
using XamlAnimatedGif;
using VelocityX.Controls;
using VelocityX.Model;

namespace VelocityX.Pages
{
    public partial class GPU_Lighting_4060 : UserControl
    {
        /// <summary>
        /// Stays false while the constructor fills the controls from the device, so the
        /// TextChanged, toggle and ledeffect_apply guards skip writes during that load; it is set
        /// true just before the default-effect fallback.
        /// </summary>
        private bool Isinitial = false;
        /// <summary>
        /// Status of the last I2C call; 0 is treated as success, and read data is only used after
        /// both the write and the read returned 0.
        /// </summary>
        private int APIresult;
        /// <summary>
        /// Passed unchanged as the speed argument of every I2C call on this page.
        /// </summary>
        private int NV_I2C_speed = 100;
        /// <summary>
        /// Passed as the device argument of every I2C call on this page.
        /// </summary>
        public int DeviceId_inTheSameType = 0;
        /// <summary>
        /// Hue rainbow built once in the constructor; ColorPickerSliderEnable puts it back on
        /// slider_spectrum when the picker is re-enabled.
        /// </summary>
        private LinearGradientBrush _slider_spectrum_gradientBrush = new LinearGradientBrush();
        /// <summary>
        /// Black–hue–white brush rebuilt on every hue change and kept so ColorPickerSliderEnable
        /// can restore the latest one.
        /// </summary>
        private LinearGradientBrush _slider_spectrum_brightness_GradientBrush = new LinearGradientBrush();
        /// <summary>
        /// Last colour computed from the picker sliders; only its R, G and B bytes are used.
        /// </summary>
        private RGB c = new RGB();
        /// <summary>
        /// Colour that ledeffect_apply sends, held as decimal strings that must each parse as a
        /// byte (0–255) or Convert.ToByte throws. The static-zone code loads a zone colour here
        /// temporarily and then restores the text-box values.
        /// </summary>
        private string _tempR = "0", _tempG = "0", _tempB = "0";
        /// <summary>
        /// Hue in degrees taken from slider_spectrum, shared with
        /// slider_spectrum_brightness_ValueChanged for the dark half of the brightness slider.
        /// </summary>
        private double currH;
        /// <summary>
        /// Set when an RGB box's text changes after init; TextBox_RGB_LostFocus sends the colour
        /// only when it is set and then clears it.
        /// </summary>
        private bool _IsTextchange = false;
        /// <summary>
        /// Zone Border last chosen through an add button. It starts as an unnamed Border, so
        /// Apply_SelectedColor_ToMCU cannot parse a zone index from it until a zone has been
        /// picked.
        /// </summary>
        private Border SelectedStaticBtn = new Border();
        /// <summary>
        /// INI section of the profile button the mouse last entered; radiobtn_profile_Click and
        /// popup_toast_Profile_DeleteProfile_Click act on this section.
        /// </summary>
        private string targetprofile = string.Empty;
        /// <summary>
        /// True while combobox_ledeffects_SelectionChanged reconfigures the speed slider, so
        /// slider_ledspeed_ValueChanged does not store those transient values as the new effect's
        /// Speed_cur.
        /// </summary>
        private bool isChangeEffect;
        /// <summary>
        /// Builds the effect list and colour picker, then reads the device state with command 0x82
        /// and mirrors it into the controls before enabling writes.
        /// </summary>
        public GPU_Lighting_4060()
        {
            InitializeComponent();
            Statics.Has_Gpu_LightingPage_EverBeenOpened = true;
            Hide_staticColorBtn();
            foreach (var e in Projects.CurProject.LightingEffects)
            {
                // Each effect's current speed restarts at its default; the readback below
                // overwrites it only for the effect the device reports.
                e.Speed_cur = e.Speed_default;
                ComboBoxItem i = new ComboBoxItem();
                // The item text comes from a resource reference keyed by the effect name, so
                // Content is the localized string that the selection code compares with
                // MultiLangs.resStr.
                i.SetResourceReference(ContentProperty, e.Name);
                combobox_ledeffects.Items.Add(i);
            }

            RGB[] myColors = HSV.GradientSpectrum();
            _slider_spectrum_gradientBrush.StartPoint = new System.Windows.Point(0, 0);
            _slider_spectrum_gradientBrush.EndPoint = new System.Windows.Point(1, 0);
            for (int i = 0; i < myColors.Length; i++)
            {
                // Stops are spaced 0.16 apart, so colour i sits at offset i × 0.16; for example
                // index 3 lands at 0.48.
                GradientStop stop = new GradientStop(myColors[i].Color(), i * 0.16);
                _slider_spectrum_gradientBrush.GradientStops.Add(stop);
            }
            slider_spectrum.Background = _slider_spectrum_gradientBrush;

            // Starts the hue at the right end of its slider. The brightness position Maximum / 3 =
            // 100 falls in the dark half, which gives value 100 / 150 ≈ 0.67 at full saturation.
            slider_spectrum.Value = slider_spectrum.Maximum;
            slider_spectrum_brightness.Value = slider_spectrum_brightness.Maximum / 3;

            // Seeds the colour to send from the boxes' initial text, so ColorSyncToUI below still
            // gets parseable values when the readback carries no colour.
            _tempR = TextBox_R.Text;
            _tempG = TextBox_G.Text;
            _tempB = TextBox_B.Text;

            // Writes seven zero bytes with command 0x82, then reads eight bytes back; the read is
            // attempted only when the write returned 0.
            APIresult = VelocityX.Class.Dlls_Nvidia.Nvpower_I2CWriteEx_many(DeviceId_inTheSameType, NV_I2C_speed, 0x60, 0x82, new byte[7], 7);
            if (APIresult == 0)
            {
                byte[] mydata = new byte[8];
                APIresult = VelocityX.Class.Dlls_Nvidia.Nvpower_I2CReadEx_many(DeviceId_inTheSameType, NV_I2C_speed, 0x60, 0x82, mydata, mydata.Length);
                // Byte 0 of the reply is not used; bytes 1 to 7 hold mode, brightness, speed,
                // direction and R, G, B in that order.
                byte _type = mydata[1], _brightness = mydata[2], _speed = mydata[3], _direction = mydata[4], _R = mydata[5], _G = mydata[6], _B = mydata[7];
                if (APIresult == 0)
                {
                    // Effects are matched on MCUeffectMode; a mode with no match leaves eff null
                    // and every stored speed untouched.
                    LightingEffectClass? eff = Projects.CurProject.LightingEffects.FirstOrDefault((e) => { return e.MCUeffectMode == _type; });
                    if (eff != null)
                    {
                        // The device stores speed inverted: a byte of 55 becomes slider value 200,
                        // the same 255 − x that ledeffect_apply applies when sending.
                        eff.Speed_cur = 255 - _speed;
                        slider_ledspeed.Value = eff.Speed_cur;
                    }
                    // Each case selects the matching combo item, which runs SelectionChanged while
                    // writes are still disabled, and restores only the fields that mode uses;
                    // modes that carry a colour copy it into the _temp fields for ColorSyncToUI.
                    switch (_type)
                    {
                        case 0x0:
                            // For mode 0 the combo shows the project's default effect and the off
                            // toggle is checked; because Isinitial is still false, the toggle's
                            // Checked handler sends nothing.
                            Combobox_SelectItemByString(combobox_ledeffects, MultiLangs.resStr[Projects.CurProject.LightingEffects.FirstOrDefault((e) => { return e.MCUeffectMode == Projects.CurProject.DefaultEffect; }).Name]!.ToString());
                            togglebutton_ledeffectoff.IsChecked = true;
                            break;
                        case 0x2:
                            Combobox_SelectItemByString(combobox_ledeffects, MultiLangs.resStr[Projects.CurProject.LightingEffects.FirstOrDefault((e) => { return e.MCUeffectMode == _type; }).Name]!.ToString());
                            _tempR = _R.ToString();
                            _tempG = _G.ToString();
                            _tempB = _B.ToString();
                            break;
                        case 0x3:
                            Combobox_SelectItemByString(combobox_ledeffects, MultiLangs.resStr[Projects.CurProject.LightingEffects.FirstOrDefault((e) => { return e.MCUeffectMode == _type; }).Name]!.ToString());
                            slider_ledbrightness.Value = _brightness;
                            break;
                        case 0x4:
                            Combobox_SelectItemByString(combobox_ledeffects, MultiLangs.resStr[Projects.CurProject.LightingEffects.FirstOrDefault((e) => { return e.MCUeffectMode == _type; }).Name]!.ToString());
                            slider_ledbrightness.Value = _brightness;
                            slider_leddirection.Value = _direction;
                            break;
                        case 0x5:
                            Combobox_SelectItemByString(combobox_ledeffects, MultiLangs.resStr[Projects.CurProject.LightingEffects.FirstOrDefault((e) => { return e.MCUeffectMode == _type; }).Name]!.ToString());
                            slider_ledbrightness.Value = _brightness;
                            // Direction is flipped here (1 shows as 0, anything else as 1),
                            // mirroring the 0/1 flip that ledeffect_apply makes for the effect
                            // named Flash.
                            slider_leddirection.Value = (_direction == 1) ? 0 : 1;
                            _tempR = _R.ToString();
                            _tempG = _G.ToString();
                            _tempB = _B.ToString();
                            break;
                        case 0x6:
                            Combobox_SelectItemByString(combobox_ledeffects, MultiLangs.resStr[Projects.CurProject.LightingEffects.FirstOrDefault((e) => { return e.MCUeffectMode == _type; }).Name]!.ToString());
                            ((Grid)FindName("grid_" + Projects.CurProject.Name + "staticColorBtn")).Visibility = Visibility.Visible;
                            // Each zone is queried with command 0x83 and its index in the first
                            // data byte; bytes 2 to 4 of the reply are that zone's colour.
                            byte[] mydata2 = new byte[8];
                            for (byte i = 0; i < Projects.CurProject.StaticLEDmount; i++)
                            {
                                APIresult = VelocityX.Class.Dlls_Nvidia.Nvpower_I2CWriteEx_many(DeviceId_inTheSameType, NV_I2C_speed, 0x60, 0x83, new byte[7] { i, 0, 0, 0, 0, 0, 0 }, 7);
                                if (APIresult == 0)
                                {
                                    APIresult = VelocityX.Class.Dlls_Nvidia.Nvpower_I2CReadEx_many(DeviceId_inTheSameType, NV_I2C_speed, 0x60, 0x83, mydata2, mydata2.Length);
                                    if (APIresult == 0)
                                    {
                                        byte _sR = mydata2[2], _sG = mydata2[3], _sB = mydata2[4];
                                        ((Border)FindName("Staticbtn_" + Projects.CurProject.Name + "_" + i.ToString())).Background = new SolidColorBrush(Color.FromRgb(_sR, _sG, _sB));
                                        // A black zone counts as empty and shows its add button;
                                        // any other colour hides it. Zone controls are found by
                                        // names built from the project name and index, which must
                                        // match the x:Name values in the XAML.
                                        if(_sR == 0 && _sG == 0 && _sB == 0)
                                        {
                                            ((Image)FindName("StaticAddbtn_" + Projects.CurProject.Name + "_" + i.ToString())).Visibility = Visibility.Visible;
                                        }
                                        else
                                        {
                                            ((Image)FindName("StaticAddbtn_" + Projects.CurProject.Name + "_" + i.ToString())).Visibility = Visibility.Hidden;
                                        }

                                       
                                    }
                                }
                                
                            }
                            break;
                        case 0x7:
                            Combobox_SelectItemByString(combobox_ledeffects, MultiLangs.resStr[Projects.CurProject.LightingEffects.FirstOrDefault((e) => { return e.MCUeffectMode == _type; }).Name]!.ToString());
                            slider_ledbrightness.Value = _brightness;
                            slider_leddirection.Value = _direction;
                            break;
                        case 0x08:
                            Combobox_SelectItemByString(combobox_ledeffects, MultiLangs.resStr[Projects.CurProject.LightingEffects.FirstOrDefault((e) => { return e.MCUeffectMode == _type; }).Name]!.ToString());
                            slider_ledbrightness.Value = _brightness;
                            slider_leddirection.Value = _direction;
                            _tempR = _R.ToString();
                            _tempG = _G.ToString();
                            _tempB = _B.ToString();
                            break;
                        case 0x09:
                            Combobox_SelectItemByString(combobox_ledeffects, MultiLangs.resStr[Projects.CurProject.LightingEffects.FirstOrDefault((e) => { return e.MCUeffectMode == _type; }).Name]!.ToString());
                            slider_ledbrightness.Value = _brightness;
                            break;
                        case 0x0a:
                            Combobox_SelectItemByString(combobox_ledeffects, MultiLangs.resStr[Projects.CurProject.LightingEffects.FirstOrDefault((e) => { return e.MCUeffectMode == _type; }).Name]!.ToString());
                            slider_ledbrightness.Value = _brightness;
                            slider_leddirection.Value = _direction;
                            _tempR = _R.ToString();
                            _tempG = _G.ToString();
                            _tempB = _B.ToString();
                            break;
                    }
                    // Moves the picker sliders to the loaded colour; their ValueChanged handlers
                    // then rewrite the RGB boxes from the HSV result.
                    ColorSyncToUI(_tempR, _tempG, _tempB);
                }
            }
            // From here on UI events may write to the device.
            Isinitial = true;
            // Fallback for when the readback failed or selected no item: the default effect's item,
            // at its position in LightingEffects.
            if (combobox_ledeffects.SelectedItem == null)
            {
                combobox_ledeffects.SelectedIndex = Array.FindIndex(Projects.CurProject.LightingEffects, (e) => { return e.MCUeffectMode == Projects.CurProject.DefaultEffect; });
            }
            // A SolidColorBrush prints as "#AARRGGBB"; removing the first three characters drops
            // "#" and the alpha pair, so "#FF00FF80" shows "00FF80".
            TextBox_RGB_HEX.Text = rectangle_colorpreview.Fill.ToString().Remove(0, 3);
        }
        /// <summary>
        /// Converts an RGB triple into slider positions. Hue maps linearly onto slider_spectrum's
        /// width, so hue 120 on width 300 gives 100. On the brightness slider (Maximum 300) the
        /// left half 0–150 is value at full saturation and the right half is saturation at full
        /// value; each of R, G and B must parse as a byte.
        /// </summary>
        private void ColorSyncToUI(string R, string G, string B)
        {
            var color = new SolidColorBrush(Color.FromRgb(Convert.ToByte(R), Convert.ToByte(G), Convert.ToByte(B)));
            HSV.BrushToHSV(color, out double tempH, out double tempS, out double tempV);
            slider_spectrum.Value = (tempH / 360) * slider_spectrum.Width;
            // Full value goes to the right half: S = 1 gives 300 − 150 = 150 (pure hue) and S = 0
            // gives 300 (white). Otherwise only V is placed, e.g. V = 0.5 gives 75, and the
            // saturation component is not used.
            if (tempV == 1)
            {
                slider_spectrum_brightness.Value = slider_spectrum_brightness.Maximum - (tempS * (slider_spectrum_brightness.Maximum / 2));
            }
            else
            {
                slider_spectrum_brightness.Value = tempV * (slider_spectrum_brightness.Maximum / 2);
            }
        }
        /// <summary>
        /// Selects the first item whose Content equals input and returns; when none matches, the
        /// selection stays as it was. Every item must be a ComboBoxItem for the loop's cast to
        /// succeed.
        /// </summary>
        private void Combobox_SelectItemByString(ComboBox myobject, string input)
        {
            foreach (ComboBoxItem item in myobject.Items)
            {
                if (input == (string)item.Content)
                {
                    myobject.SelectedItem = item;
                    return;
                }
            }
        }
        /// <summary>
        /// After init, applies a typed red value to the preview and hex box. Empty text is skipped,
        /// so _tempR keeps its last value; a number above 255 is rewritten to "255", which
        /// re-enters this handler with the clamped text before the outer call stores it.
        /// </summary>
        private void TextBox_R_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Isinitial)
            {
                if (TextBox_R.Text.Length > 0)
                {
                    if (Convert.ToUInt16(TextBox_R.Text) > 255)
                    {
                        TextBox_R.Text = "255";
                    }
                    _tempR = TextBox_R.Text;
                    rectangle_colorpreview.Fill = new SolidColorBrush(Color.FromRgb(Convert.ToByte(_tempR), Convert.ToByte(_tempG), Convert.ToByte(_tempB)));
                    TextBox_RGB_HEX.Text = rectangle_colorpreview.Fill.ToString().Remove(0, 3);
                    _IsTextchange = true;
                }
            }
        }

        /// <summary>
        /// Same as TextBox_R_TextChanged, for green.
        /// </summary>
        private void TextBox_G_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Isinitial)
            {
                if (TextBox_G.Text.Length > 0)
                {
                    if (Convert.ToUInt16(TextBox_G.Text) > 255)
                    {
                        TextBox_G.Text = "255";
                    }
                    _tempG = TextBox_G.Text;
                    rectangle_colorpreview.Fill = new SolidColorBrush(Color.FromRgb(Convert.ToByte(_tempR), Convert.ToByte(_tempG), Convert.ToByte(_tempB)));
                    TextBox_RGB_HEX.Text = rectangle_colorpreview.Fill.ToString().Remove(0, 3);
                    _IsTextchange = true;
                }
            }
        }

        /// <summary>
        /// Same as TextBox_R_TextChanged, for blue.
        /// </summary>
        private void TextBox_B_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Isinitial)
            {
                if (TextBox_B.Text.Length > 0)
                {
                    if (Convert.ToUInt16(TextBox_B.Text) > 255)
                    {
                        TextBox_B.Text = "255";
                    }
                    _tempB = TextBox_B.Text;
                    rectangle_colorpreview.Fill = new SolidColorBrush(Color.FromRgb(Convert.ToByte(_tempR), Convert.ToByte(_tempG), Convert.ToByte(_tempB)));
                    TextBox_RGB_HEX.Text = rectangle_colorpreview.Fill.ToString().Remove(0, 3);
                    _IsTextchange = true;
                }
            }
        }

        /// <summary>
        /// Turning the toggle on sends an all-zero packet with command 2: mode 0 with zero
        /// brightness, speed, direction and colour. Nothing is sent before init.
        /// </summary>
        private void togglebutton_ledeffectoff_Checked(object sender, RoutedEventArgs e)
        {
            if (Isinitial)
            {
                byte _type = 0;
                byte _brightness = 0;
                byte _speed = 0;
                byte _direction = 0;
                byte _R = 0;
                byte _G = 0;
                byte _B = 0;
                APIresult = VelocityX.Class.Dlls_Nvidia.Nvpower_I2CWriteEx_many(DeviceId_inTheSameType, NV_I2C_speed, 0x60, 2, new byte[7] { _type, _brightness, _speed, _direction, _R, _G, _B }, 7);
            }
        }

        /// <summary>
        /// Recomputes hue from the thumb position (value 150 on width 300 gives 180°), rebuilds the
        /// brightness slider's black–hue–white background for that hue, and pushes the resulting
        /// colour to the preview and the RGB boxes.
        /// </summary>
        private void slider_spectrum_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            currH = (slider_spectrum.Value / slider_spectrum.Width) * 360;

            LinearGradientBrush stop2Brush = new LinearGradientBrush();
            // Start (1,0) and end (0,0) run the offsets right to left: white at the right end, the
            // pure hue in the middle, black at the left.
            stop2Brush.StartPoint = new System.Windows.Point(1, 0);
            stop2Brush.EndPoint = new System.Windows.Point(0, 0);
            stop2Brush.GradientStops.Add(new GradientStop(System.Windows.Media.Colors.Black, 1));
            stop2Brush.GradientStops.Add(new GradientStop(HSV.RGBFromHSV(currH, 1, 1).Color(), 0.5));
            stop2Brush.GradientStops.Add(new GradientStop(System.Windows.Media.Colors.White, 0));
            _slider_spectrum_brightness_GradientBrush = stop2Brush;
            slider_spectrum_brightness.Background = stop2Brush;

            // Left half: full saturation with value = position / 150, so 75 gives V = 0.5. Right
            // half: full value with saturation = (300 − position) / 300 × 2, so 225 gives S = 0.5.
            if (slider_spectrum_brightness.Value < slider_spectrum_brightness.Width / 2)
            {
                c = HSV.RGBFromHSV(currH, 1, slider_spectrum_brightness.Value / (slider_spectrum_brightness.Width / 2));
            }
            else
            {
                double H = slider_spectrum.Value / slider_spectrum.Maximum;
                double S = (slider_spectrum_brightness.Maximum - slider_spectrum_brightness.Value) / slider_spectrum_brightness.Maximum;
                c = HSV.RGBFromHSV(H * 360, S * 2, 1);
            }
            rectangle_colorpreview.Fill = new SolidColorBrush(Color.FromRgb(c.R, c.G, c.B));
            // Writing the boxes raises their TextChanged handlers, which update the _temp fields
            // and set _IsTextchange once Isinitial is true; nothing reaches the device until a
            // MouseUp, DragCompleted or LostFocus handler sends it.
            TextBox_R.Text = c.R.ToString();
            TextBox_G.Text = c.G.ToString();
            TextBox_B.Text = c.B.ToString();

        }

        /// <summary>
        /// Same mapping as slider_spectrum_ValueChanged, but the dark half reads the new position
        /// from e.NewValue and reuses currH, without rebuilding the background.
        /// </summary>
        private void slider_spectrum_brightness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double spectrum_brightness = e.NewValue;
            if (spectrum_brightness < slider_spectrum_brightness.Width / 2)
            {
                c = HSV.RGBFromHSV(currH, 1, spectrum_brightness / (slider_spectrum_brightness.Width / 2));
            }
            else
            {
                double H = slider_spectrum.Value / slider_spectrum.Maximum;
                double S = (slider_spectrum_brightness.Maximum - slider_spectrum_brightness.Value) / slider_spectrum_brightness.Maximum;
                c = HSV.RGBFromHSV(H * 360, S * 2, 1);
            }
            rectangle_colorpreview.Fill = new SolidColorBrush(Color.FromRgb(c.R, c.G, c.B));
            TextBox_R.Text = c.R.ToString();
            TextBox_G.Text = c.G.ToString();
            TextBox_B.Text = c.B.ToString();
        }

        /// <summary>
        /// Sends mode, brightness, speed, direction and the _temp colour as one seven-byte write
        /// with command 2, then clears the off toggle. An argument of -1 sends the effect's speed;
        /// 0 or more is a static zone index carried in the speed byte, with brightness forced to
        /// 255.
        /// </summary>
        private void ledeffect_apply(int _staticZone)
        {
            if (Isinitial)
            {
                int _speed = 0;
                if (_staticZone > -1)
                {
                    _speed = _staticZone;
                    slider_ledbrightness.Value = 255;
                }
                else
                {
                    // Speed is inverted for the device: slider value 200 sends 55.
                    _speed = Convert.ToByte(255 - slider_ledspeed.Value);
                }
                double currLeddirection = 0;
                // The effect named Flash gets its direction flipped and the effect named Breath
                // always sends 1; every other effect sends the slider value.
                if (Projects.CurProject.CurEffect.Name == "Flash")
                {
                    if (slider_leddirection.Value == 1)
                    {
                        currLeddirection = 0;
                    }
                    else
                    {
                        currLeddirection = 1;
                    }
                }
                else
                {
                    currLeddirection = slider_leddirection.Value;
                }
                if (Projects.CurProject.CurEffect.Name == "Breath")
                {
                    currLeddirection = 1;
                }

                // Every field goes through Convert.ToByte, so each _temp string must parse as
                // 0–255 and the slider values must fit in a byte.
                byte[] custommode = new byte[7] { Convert.ToByte(Projects.CurProject.CurEffect.MCUeffectMode), Convert.ToByte(slider_ledbrightness.Value), Convert.ToByte(_speed), Convert.ToByte(currLeddirection), Convert.ToByte(_tempR), Convert.ToByte(_tempG), Convert.ToByte(_tempB) };
                APIresult = VelocityX.Class.Dlls_Nvidia.Nvpower_I2CWriteEx_many(DeviceId_inTheSameType, NV_I2C_speed, 0x60, 2, custommode, custommode.Length);
                // If the toggle was on, clearing it raises togglebutton_ledeffectoff_Unchecked,
                // which sends again.
                togglebutton_ledeffectoff.IsChecked = false;
            }
        }

        private void slider_ledspeed_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ledeffect_apply(-1);
        }

        private void slider_ledbrightness_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ledeffect_apply(-1);
        }

        /// <summary>
        /// Makes the chosen item the current effect by matching its localized text, loads that
        /// effect's speed range and stored speed, sets which controls are enabled and sends the new
        /// state; static mode resends every zone instead.
        /// </summary>
        private void combobox_ledeffects_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (combobox_ledeffects.Items.Count > 0)
            {
                // Keeps the slider limit changes below from being stored as Speed_cur.
                isChangeEffect = true;

                foreach (LightingEffectClass _effect in Projects.CurProject.LightingEffects)
                {
                    // The first effect whose resource string equals the selected text wins, and
                    // its mode picks CurEffect.
                    if ((String)MultiLangs.resStr[_effect.Name] == (String)((ComboBoxItem)combobox_ledeffects.SelectedItem).Content)
                    {
                        Projects.CurProject.CurEffect = Projects.CurProject.LightingEffects.FirstOrDefault((g) => { return g.MCUeffectMode == _effect.MCUeffectMode; });
                        break;
                    }
                }
                var c = Projects.CurProject.CurEffect;
                if (c != null)
                {
                    // Changing Maximum and Minimum can coerce the old value into the new range and
                    // raise ValueChanged; isChangeEffect keeps that value from being stored before
                    // Speed_cur is read back into the slider.
                    slider_ledspeed.Maximum = c.Speed_max;
                    slider_ledspeed.Minimum = c.Speed_min;
                    slider_ledspeed.Value = c.Speed_cur;
                    // Refreshes the speed label's binding so it shows the new value.
                    textblock_sliderSpeedValueStatus.GetBindingExpression(TextBlock.TextProperty).UpdateTarget();

                    string picUri2 = "pack://application:,,,/VelocityX;component/Styles/Projects/LED/";
                    BitmapImage bm = new BitmapImage();
                    bm.BeginInit();
                    // Still picture shared by all modes; the GIF overlay source is set only for
                    // the animated modes below.
                    bm.UriSource = new Uri("/Styles/Projects/LED/" + Projects.CurProject.Name + "_lighting_all.png", UriKind.Relative);
                    bm.EndInit();
                    image_GPUpic.Source = bm;
                    image_GPUanimation.Visibility = Visibility.Visible;
                    switch (c.MCUeffectMode)
                    {
                        // Mode 0 disables every control, hides the zone row and sends with the
                        // current settings.
                        case 0x00:
                            ColorPickerSliderEnable(false);
                            slider_ledspeed.IsEnabled = false;
                            slider_leddirection.IsEnabled = false;
                            slider_ledbrightness.IsEnabled = false;
                            Hide_staticColorBtn();
                            ledeffect_apply(-1);
                            break;
                        case 0x02:
                            ColorPickerSliderEnable(c.ColorPickerEnable);
                            slider_ledbrightness.IsEnabled = c.BrightnessEnable;
                            slider_ledspeed.IsEnabled = c.SpeedEnable;
                            slider_leddirection.IsEnabled = c.DirectionEnable;
                            Hide_staticColorBtn();
                            // Brightness is forced to full before sending.
                            slider_ledbrightness.Value = 255;
                            ledeffect_apply(-1);
                            picUri2 = picUri2 + Projects.CurProject.Name + "_animation_" + c.Name.ToLower() + "_all";
                            AnimationBehavior.SetSourceUri(image_GPUanimation, new Uri(picUri2 + ".gif"));
                            break;
                        // The first loop sends each zone's Border colour with its index, the
                        // second resends black to zones whose add button is showing, and
                        // afterwards the _temp fields go back to the text-box colour so later
                        // sends use the picker again.
                        case 0x06:
                            ColorPickerSliderEnable(true);
                            slider_ledspeed.IsEnabled = false;
                            slider_leddirection.IsEnabled = false;
                            slider_ledbrightness.IsEnabled = false;
                            ((Grid)FindName("grid_" + Projects.CurProject.Name + "staticColorBtn")).Visibility = Visibility.Visible;

                            for (int i = 0; i < Projects.CurProject.StaticLEDmount; i++)
                            {
                                Color _c = ((SolidColorBrush)((Border)FindName("Staticbtn_" + Projects.CurProject.Name + "_" + i.ToString())).Background).Color;
                                _tempR = _c.R.ToString();
                                _tempG = _c.G.ToString();
                                _tempB = _c.B.ToString();
                                ledeffect_apply(i);
                            }
                            
                            for (int i = 0; i < Projects.CurProject.StaticLEDmount; i++)
                            {
                                if (((Image)FindName("StaticAddbtn_" + Projects.CurProject.Name + "_" + i.ToString())).Visibility == Visibility.Visible)
                                {
                                    _tempR = _tempG = _tempB = "0";
                                    ledeffect_apply(i);
                                }
                            }
                            _tempR = TextBox_R.Text;
                            _tempG = TextBox_G.Text;
                            _tempB = TextBox_B.Text;
                            // Hides the animation so only the still picture shows above the zone
                            // buttons.
                            image_GPUanimation.Visibility = Visibility.Hidden;
                            BitmapImage bm2 = new BitmapImage();
                            bm2.BeginInit();
                            bm2.UriSource = new Uri("/Styles/Projects/LED/" + Projects.CurProject.Name + "_lighting_all.png", UriKind.Relative);
                            bm2.EndInit();
                            image_GPUpic.Source = bm2;
                            break;
                        // Other modes take their enabled controls from the effect's flags and load
                        // a GIF whose name is built from the project name and the lower-cased
                        // effect name.
                        default:
                            ColorPickerSliderEnable(c.ColorPickerEnable);
                            slider_ledbrightness.IsEnabled = c.BrightnessEnable;
                            slider_ledspeed.IsEnabled = c.SpeedEnable;
                            slider_leddirection.IsEnabled = c.DirectionEnable;
                            Hide_staticColorBtn();
                            ledeffect_apply(-1);
                            picUri2 = picUri2 + Projects.CurProject.Name + "_animation_" + c.Name.ToLower() + "_all";
                            AnimationBehavior.SetSourceUri(image_GPUanimation, new Uri(picUri2 + ".gif"));
                            break;

                    }
                }
                isChangeEffect = false;
            }
        }
        /// <summary>
        /// Enables or disables the hue and brightness sliders and the RGB boxes together; enabling
        /// also restores their gradient backgrounds.
        /// </summary>
        private void ColorPickerSliderEnable(bool flag)
        {
            if (flag)
            {
                slider_spectrum.IsEnabled = true;
                slider_spectrum_brightness.IsEnabled = true;
                slider_spectrum.Background = _slider_spectrum_gradientBrush;
                slider_spectrum_brightness.Background = _slider_spectrum_brightness_GradientBrush;
                TextBox_R.IsEnabled = true;
                TextBox_G.IsEnabled = true;
                TextBox_B.IsEnabled = true;
            }
            else if (flag == false)
            {
                slider_spectrum.IsEnabled = false;
                slider_spectrum_brightness.IsEnabled = false;
                TextBox_R.IsEnabled = false;
                TextBox_G.IsEnabled = false;
                TextBox_B.IsEnabled = false;
            }
        }
        /// <summary>
        /// Hides the zone button row, found by a name built from the project name.
        /// </summary>
        private void Hide_staticColorBtn()
        {
            ((Grid)FindName("grid_" + Projects.CurProject.Name + "staticColorBtn")).Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Releasing the mouse on either picker slider sends the colour, to the selected zone in
        /// static mode.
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
        /// Sends the current settings on each move while the left button is down.
        /// </summary>
        private void slider_ledbrightness_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                ledeffect_apply(-1);
            }
        }

        /// <summary>
        /// Each DragCompleted handler sends once the thumb is released.
        /// </summary>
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

        /// <summary>
        /// Picker drags end with Apply_SelectedColor_ToMCU so static mode updates only the selected
        /// zone.
        /// </summary>
        private void slider_spectrum_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            Apply_SelectedColor_ToMCU();
        }

        private void slider_spectrum_brightness_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            Apply_SelectedColor_ToMCU();
        }
        /// <summary>
        /// Shows the Opposite label for 1 and Positive otherwise, then sends at once, so a
        /// direction change is sent on every value change as well as on drag completion.
        /// </summary>
        private void slider_leddirection_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

            if (slider_leddirection.Value == 1)
            {
                
                textblock_sliderDirectionValueStatus.SetResourceReference(TextBlock.TextProperty,"Opposite");
            }
            else
            {
                textblock_sliderDirectionValueStatus.SetResourceReference(TextBlock.TextProperty, "Positive");
            }
            ledeffect_apply(-1);
        }

        /// <summary>
        /// Leaving "off": in static mode each zone's Border colour is resent; otherwise a
        /// brightness of 0 is raised to 255 before sending, so the LEDs do not come back dark.
        /// </summary>
        private void togglebutton_ledeffectoff_Unchecked(object sender, RoutedEventArgs e)
        {
            
            if (Isinitial)
            {
                // Static's position in the combo, which lists LightingEffects in order.
                if (combobox_ledeffects.SelectedIndex == Array.FindIndex(Projects.CurProject.LightingEffects, le => le.Name == "Static"))
                {
                    for (int i = 0; i < Projects.CurProject.StaticLEDmount; i++)
                    {
                        Color _c = ((SolidColorBrush)((Border)FindName("Staticbtn_" + Projects.CurProject.Name + "_" + i.ToString())).Background).Color;
                        // An empty zone shows the translucent white placeholder, so it is sent
                        // black, as on effect selection.
                        if (((Image)FindName("StaticAddbtn_" + Projects.CurProject.Name + "_" + i.ToString())).Visibility == Visibility.Visible)
                            _c = Colors.Black;
                        _tempR = _c.R.ToString();
                        _tempG = _c.G.ToString();
                        _tempB = _c.B.ToString();
                        ledeffect_apply(i);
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
        /// Enter moves focus to another box and back, which raises LostFocus on this box and so
        /// sends a changed colour.
        /// </summary>
        private void TextBox_R_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Keyboard.Focus(TextBox_G); Keyboard.Focus(TextBox_R);
            }

        }

        /// <summary>
        /// In static mode, sends the colour to the selected zone, taking its index from after the
        /// name's last underscore ("Staticbtn_4060_2" gives 2), and paints that Border; other modes
        /// send the whole effect. With no zone selected the name is empty, parsing throws and the
        /// catch sends nothing.
        /// </summary>
        private void Apply_SelectedColor_ToMCU()
        {
            int btnIndex;
            if (Projects.CurProject.CurEffect.MCUeffectMode == 0x06)
            {
                try
                {
                    btnIndex = SelectedStaticBtn.Name.LastIndexOf("_");
                    int _staticbtn = Convert.ToInt16(SelectedStaticBtn.Name.Substring(btnIndex + 1, SelectedStaticBtn.Name.Length - btnIndex - 1));
                    ledeffect_apply(_staticbtn);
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
                Keyboard.Focus(TextBox_R); Keyboard.Focus(TextBox_G);
            }
        }

        private void TextBox_B_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Keyboard.Focus(TextBox_G); Keyboard.Focus(TextBox_B);
            }
        }


        /// <summary>
        /// Sends once per edit: TextChanged sets the flag and this handler clears it.
        /// </summary>
        private void TextBox_RGB_LostFocus(object sender, RoutedEventArgs e)
        {
            if (_IsTextchange)
            {
                Apply_SelectedColor_ToMCU();
                _IsTextchange = false;
            }
        }

        /// <summary>
        /// After init, stores the slider value as the current effect's Speed_cur, except while an
        /// effect change is adjusting the slider.
        /// </summary>
        private void slider_ledspeed_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (Isinitial)
            {
                if (isChangeEffect == false)
                {
                    var c = Projects.CurProject.LightingEffects.FirstOrDefault((d) => { return d.MCUeffectMode == Projects.CurProject.CurEffect.MCUeffectMode; }) as LightingEffectClass;
                    if (c != null)
                    {
                        c.Speed_cur = (int)slider_ledspeed.Value;
                    }
                }
            }
        }

        /// <summary>
        /// A right double-click writes and reads command 0x81 and shows reply bytes 4–7 as
        /// two-digit hex joined by dots, so bytes 1, 2, 10, 0 give "01.02.0a.00". The HEX label
        /// uses the same handler.
        /// </summary>
        private void textblock_ledmode_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed && e.ClickCount == 2)
            {
                APIresult = VelocityX.Class.Dlls_Nvidia.Nvpower_I2CWriteEx_many(DeviceId_inTheSameType, NV_I2C_speed, 0x60, 0x81, new byte[7], 7);
                if (APIresult == 0)
                {
                    byte[] mydata = new byte[8];
                    APIresult = VelocityX.Class.Dlls_Nvidia.Nvpower_I2CReadEx_many(DeviceId_inTheSameType, NV_I2C_speed, 0x60, 0x81, mydata, mydata.Length);
                    if (APIresult == 0)
                    {
                        string version = mydata[4].ToString("x2") + "." + mydata[5].ToString("x2") + "." + mydata[6].ToString("x2") + "." + mydata[7].ToString("x2");
                        MessageBox.Show("Lighting FW ver: " + version);
                    }
                }
            }
        }

        /// <summary>
        /// Fills an empty zone with the picker colour: parses the zone index from the image name,
        /// hides its add image, moves the 1-pixel selection border to that zone, paints it and
        /// sends it with the zone index. The RGB box text must parse as bytes.
        /// </summary>
        private void StaticAddbtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                _tempR = TextBox_R.Text;
                _tempG = TextBox_G.Text;
                _tempB = TextBox_B.Text;
                int _nameindex = ((Image)sender).Name.LastIndexOf("_");
                int _staticbtn = Convert.ToInt16(((Image)sender).Name.Substring(_nameindex + 1, ((Image)sender).Name.Length - _nameindex - 1));
                ((Image)FindName("StaticAddbtn_" + Projects.CurProject.Name + "_" + _staticbtn.ToString())).Visibility = Visibility.Hidden;
                SelectedStaticBtn = ((Border)FindName("Staticbtn_" + Projects.CurProject.Name + "_" + _staticbtn.ToString()));
                for (int i = 0; i < Projects.CurProject.StaticLEDmount; i++)
                {
                    ((Border)FindName("Staticbtn_" + Projects.CurProject.Name + "_" + i.ToString())).BorderThickness = new Thickness(0);
                }
                SelectedStaticBtn.Background = new SolidColorBrush(Color.FromRgb(Convert.ToByte(_tempR), Convert.ToByte(_tempG), Convert.ToByte(_tempB)));
                SelectedStaticBtn.BorderThickness = new Thickness(1);
                ledeffect_apply(_staticbtn);
            }
        }

        /// <summary>
        /// Clears a zone by sending black for its index, showing its add button and painting its
        /// Border black, then restores the _temp fields from the RGB boxes.
        /// </summary>
        private void StaticRemovebtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                _tempR = _tempG = _tempB = "0";
                int _btnIndex = ((Image)sender).Name.LastIndexOf("_");
                int _staticbtn = Convert.ToInt16(((Image)sender).Name.Substring(_btnIndex + 1, ((Image)sender).Name.Length - _btnIndex - 1));
                ledeffect_apply(_staticbtn);
                ((Image)FindName("StaticAddbtn_" + Projects.CurProject.Name + "_" + _staticbtn.ToString())).Visibility = Visibility.Visible;
                ((Border)FindName("Staticbtn_" + Projects.CurProject.Name + "_" + _staticbtn.ToString())).Background = new SolidColorBrush(Color.FromRgb(Convert.ToByte(_tempR), Convert.ToByte(_tempG), Convert.ToByte(_tempB)));
                _tempR = TextBox_R.Text;
                _tempG = TextBox_G.Text;
                _tempB = TextBox_B.Text;
            }
        }
        /// <summary>
        /// Delegates input filtering for the RGB boxes to the shared helper.
        /// </summary>
        private void CheckIsNumeric(object sender, TextCompositionEventArgs e)
        {
            Functions.CheckIsNumeric(sender, e);
        }


        /// <summary>
        /// Pairs display text with a value; ToString returns Text so a control showing the object
        /// displays it.
        /// </summary>
        class ComboboxItem
        {
            public ComboboxItem(string text, byte value)
            {
                this.Value = value;
                this.Text = text;
            }
            public String Text { get; set; }
            public int Value { get; set; }
            public override string ToString()
            {
                return Text;
            }
        }

        /// <summary>
        /// Saves the current state to the section Catalog + "Lighting" + ID + profile number, then
        /// enables and checks that profile's button after closing the selector. Static mode stores
        /// each zone under keys such as "0r", "0g", "0b"; other modes store one r/g/b from the
        /// boxes. An exception stops the remaining writes without notice.
        /// </summary>
        private void ProfileSaveSelector_Save_Click(object sender, VelocityX.Controls.CustomEventArgs e)
        {
            popup_saveSelector.IsOpen = false;
            ((RadioButton)FindName("radiobtn_profile_" + e.ProfileID.ToString())).IsEnabled = true;
            ((RadioButton)FindName("radiobtn_profile_" + e.ProfileID.ToString())).IsChecked = true;
            // The profile number is the final character of the section name, which
            // popup_toast_Profile_DeleteProfile_Click reads back.
            string _targetprofile = Projects.CurProject.Catalog + "Lighting" + Projects.CurProject.ID + e.ProfileID.ToString();
            try
            {
                Class.Dll_Win.WritePrivateProfileStringW(_targetprofile, "customizedProfileName", e.CustomizedProfileName, GlobalData.INIpath);
                Class.Dll_Win.WritePrivateProfileStringW(_targetprofile, "bri", Convert.ToString(slider_ledbrightness.Value), GlobalData.INIpath);
                Class.Dll_Win.WritePrivateProfileStringW(_targetprofile, "s", Convert.ToString(slider_ledspeed.Value), GlobalData.INIpath);
                Class.Dll_Win.WritePrivateProfileStringW(_targetprofile, "d", Convert.ToString(slider_leddirection.Value), GlobalData.INIpath);
                Class.Dll_Win.WritePrivateProfileStringW(_targetprofile, "ef", Projects.CurProject.CurEffect.MCUeffectMode.ToString(), GlobalData.INIpath);
                if (Projects.CurProject.CurEffect.MCUeffectMode != 0x06)
                {
                    Class.Dll_Win.WritePrivateProfileStringW(_targetprofile, "r", TextBox_R.Text, GlobalData.INIpath);
                    Class.Dll_Win.WritePrivateProfileStringW(_targetprofile, "g", TextBox_G.Text, GlobalData.INIpath);
                    Class.Dll_Win.WritePrivateProfileStringW(_targetprofile, "b", TextBox_B.Text, GlobalData.INIpath);
                }
                else
                {
                    Color _c = new Color();
                    for (int i = 0; i < Projects.CurProject.StaticLEDmount; i++)
                    {
                        _c = ((SolidColorBrush)((Border)FindName("Staticbtn_" + Projects.CurProject.Name + "_" + i.ToString())).Background).Color;
                        Class.Dll_Win.WritePrivateProfileStringW(_targetprofile, i.ToString() + "r", _c.R.ToString(), GlobalData.INIpath);
                        Class.Dll_Win.WritePrivateProfileStringW(_targetprofile, i.ToString() + "g", _c.G.ToString(), GlobalData.INIpath);
                        Class.Dll_Win.WritePrivateProfileStringW(_targetprofile, i.ToString() + "b", _c.B.ToString(), GlobalData.INIpath);
                    }
                }
            }
            catch { }
        }
        private void ProfileSaveSelector_Cancel_Click(object sender, EventArgs e)
        {
            popup_saveSelector.IsOpen = false;
        }

        /// <summary>
        /// Sets targetprofile from the digit after the button name's last underscore and, when that
        /// section has a custom name, shows it in a toast. A right margin of ActualWidth − X + 2
        /// places the toast's right edge 2 pixels left of the button.
        /// </summary>
        private void radiobtn_profile_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            int btnIndex = ((RadioButton)sender).Name.LastIndexOf("_");
            int _selprofile = Convert.ToInt16(((RadioButton)sender).Name.Substring(btnIndex + 1, ((RadioButton)sender).Name.Length - btnIndex - 1));
            targetprofile = Projects.CurProject.Catalog + "Lighting" + Projects.CurProject.ID + _selprofile.ToString();
            try
            {
                Class.Dll_Win.GetPrivateProfileStringW(targetprofile, "customizedProfileName", "", Variables.tempStr, 255, GlobalData.INIpath);
                if (Variables.tempStr.ToString() != "")
                {
                    popup_toast_Profile.tblock_customizedProfileName.Text = Variables.tempStr.ToString();
                    popup_toast_Profile.Show();
                    var relativePoint = ((RadioButton)sender).TransformToAncestor(this).Transform(new Point(0, 0));
                    popup_toast_Profile.HorizontalAlignment = HorizontalAlignment.Right;
                    popup_toast_Profile.VerticalAlignment = VerticalAlignment.Top;
                    double _right = this.ActualWidth - relativePoint.X + 2;
                    popup_toast_Profile.Margin = new Thickness(0, relativePoint.Y, _right, 0);
                }
            }
            catch { }
        }

        /// <summary>
        /// Starts the toast's close countdown when the mouse leaves.
        /// </summary>
        private void radiobtn_profile_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            popup_toast_Profile.BeginCloseCountdown();
        }

        /// <summary>
        /// Loads the section in targetprofile, which the mouse-enter handler set. The effect's
        /// Speed_cur is updated before the combo selection so SelectionChanged loads it into the
        /// slider. An empty or missing key makes a conversion throw, and the catch stops the load
        /// at that point.
        /// </summary>
        private void radiobtn_profile_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                Class.Dll_Win.GetPrivateProfileStringW(targetprofile, "d", "", Variables.tempStr, 255, GlobalData.INIpath);
                slider_leddirection.Value = Convert.ToInt32(Variables.tempStr.ToString());
                Class.Dll_Win.GetPrivateProfileStringW(targetprofile, "bri", "", Variables.tempStr, 255, GlobalData.INIpath);
                slider_ledbrightness.Value = Convert.ToInt32(Variables.tempStr.ToString());
                Class.Dll_Win.GetPrivateProfileStringW(targetprofile, "ef", "", Variables.tempStr, 255, GlobalData.INIpath);
                string _seleffect = Variables.tempStr.ToString();
                Class.Dll_Win.GetPrivateProfileStringW(targetprofile, "s", "", Variables.tempStr, 255, GlobalData.INIpath);
                // The stored speed goes to the effect with the saved mode, which need not be the
                // current one.
                Projects.CurProject.LightingEffects.FirstOrDefault((d) => { return d.MCUeffectMode == Convert.ToByte(_seleffect); }).Speed_cur = Convert.ToInt32(Variables.tempStr.ToString());
                // Mode 6 restores each zone's Border and add-button state; 0,0,0 counts as empty.
                if (_seleffect == "6")
                {
                    for (int i = 0; i < Projects.CurProject.StaticLEDmount; i++)
                    {
                        Class.Dll_Win.GetPrivateProfileStringW(targetprofile, i.ToString() + "r", "", Variables.tempStr, 255, GlobalData.INIpath);
                        _tempR = Variables.tempStr.ToString();
                        Class.Dll_Win.GetPrivateProfileStringW(targetprofile, i.ToString() + "g", "", Variables.tempStr, 255, GlobalData.INIpath);
                        _tempG = Variables.tempStr.ToString();
                        Class.Dll_Win.GetPrivateProfileStringW(targetprofile, i.ToString() + "b", "", Variables.tempStr, 255, GlobalData.INIpath);
                        _tempB = Variables.tempStr.ToString();
                        ((Border)FindName("Staticbtn_" + Projects.CurProject.Name + "_" + i.ToString())).Background = new SolidColorBrush(Color.FromRgb(Convert.ToByte(_tempR), Convert.ToByte(_tempG), Convert.ToByte(_tempB)));
                        if (_tempR == "0" && _tempG == "0" && _tempB == "0")
                        {
                            ((Image)FindName("StaticAddbtn_" + Projects.CurProject.Name + "_" + i.ToString())).Visibility = Visibility.Visible;
                        }
                        else
                        {
                            ((Image)FindName("StaticAddbtn_" + Projects.CurProject.Name + "_" + i.ToString())).Visibility = Visibility.Hidden;
                        }

                    }
                }
                else
                {
                    Class.Dll_Win.GetPrivateProfileStringW(targetprofile, "r", "", Variables.tempStr, 255, GlobalData.INIpath);
                    _tempR = Variables.tempStr.ToString();
                    Class.Dll_Win.GetPrivateProfileStringW(targetprofile, "g", "", Variables.tempStr, 255, GlobalData.INIpath);
                    _tempG = Variables.tempStr.ToString();
                    Class.Dll_Win.GetPrivateProfileStringW(targetprofile, "b", "", Variables.tempStr, 255, GlobalData.INIpath);
                    _tempB = Variables.tempStr.ToString();
                }
                // Pushes the last loaded colour into the picker; in static mode that is the final
                // zone's colour.
                ColorSyncToUI(_tempR, _tempG, _tempB);
                // The combo lists the effects in their order in LightingEffects, so the index is
                // the position of the effect with this mode (mode 5, Flash, gives index 2). If that
                // item is already selected, the next index (the first after the last) is selected
                // first so that SelectionChanged still runs and sends the loaded profile.
                int _effectIndex = Array.FindIndex(Projects.CurProject.LightingEffects, le => le.MCUeffectMode == Convert.ToInt32(_seleffect));
                if (combobox_ledeffects.SelectedIndex == _effectIndex)
                {
                    combobox_ledeffects.SelectedIndex = (_effectIndex + 1) % combobox_ledeffects.Items.Count;
                }
                combobox_ledeffects.SelectedIndex = _effectIndex;
            }
            catch { }
        }

        /// <summary>
        /// Opens the save selector popup beside the button.
        /// </summary>
        private void btn_save_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            popup_saveSelector.IsOpen = true;
        }

        /// <summary>
        /// Places the save tooltip 2 pixels left of the button and 2 pixels higher, and shows it by
        /// enabling it, since its style hides it while disabled; the profile toast is disabled at
        /// the same time.
        /// </summary>
        private void btn_save_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var relativePoint = ((Button)sender).TransformToAncestor(this).Transform(new Point(0, 0));
            popup_toast_SaveBtn.HorizontalAlignment = HorizontalAlignment.Right;
            popup_toast_SaveBtn.VerticalAlignment = VerticalAlignment.Top;
            double _right = this.ActualWidth - relativePoint.X + 2;
            popup_toast_SaveBtn.Margin = new Thickness(0, relativePoint.Y - 2, _right, 0);
            popup_toast_SaveBtn.IsEnabled = true;
            popup_toast_Profile.IsEnabled = false;

        }

        private void btn_save_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            popup_toast_SaveBtn.IsEnabled = false;
        }

        /// <summary>
        /// Restores full brightness, direction 0, and the default effect's speed range and default
        /// speed, selects the default effect and sends. The explicit send also covers the case
        /// where the default effect was already selected and SelectionChanged does not fire. It
        /// then shows every zone's add button and unchecks all five profiles, leaving the zone
        /// Border colours as they were.
        /// </summary>
        private void btn_resetAll_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            slider_ledbrightness.Value = 255;
            slider_leddirection.Value = 0;
            // The default effect is selected first, so the default speed below is stored as its
            // Speed_cur.
            Combobox_SelectItemByString(combobox_ledeffects, MultiLangs.resStr[Projects.CurProject.LightingEffects.FirstOrDefault((i) => { return i.MCUeffectMode == Projects.CurProject.DefaultEffect; }).Name]!.ToString());
            slider_ledspeed.Maximum = Projects.CurProject.LightingEffects.FirstOrDefault((f) => { return f.MCUeffectMode == Projects.CurProject.DefaultEffect; }).Speed_max;
            slider_ledspeed.Minimum = Projects.CurProject.LightingEffects.FirstOrDefault((g) => { return g.MCUeffectMode == Projects.CurProject.DefaultEffect; }).Speed_min;
            slider_ledspeed.Value = Projects.CurProject.LightingEffects.FirstOrDefault((h) => { return h.MCUeffectMode == Projects.CurProject.DefaultEffect; }).Speed_default;

            ledeffect_apply(-1);

            for (int i = 0; i < Projects.CurProject.StaticLEDmount; i++)
            {
                ((Image)FindName("StaticAddbtn_" + Projects.CurProject.Name + "_" + i.ToString())).Visibility = Visibility.Visible;
            }
            for (int i = 1; i <= 5; i++)
            {
                ((RadioButton)FindName("radiobtn_profile_" + i.ToString())).IsChecked = false;
            }
        }

        /// <summary>
        /// Same placement and show logic as btn_save_MouseEnter, for the reset tooltip.
        /// </summary>
        private void btn_resetAll_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var relativePoint = ((Button)sender).TransformToAncestor(this).Transform(new Point(0, 0));
            popup_toast_ResetAllBtn.HorizontalAlignment = HorizontalAlignment.Right;
            popup_toast_ResetAllBtn.VerticalAlignment = VerticalAlignment.Top;
            double _right = this.ActualWidth - relativePoint.X + 2;
            popup_toast_ResetAllBtn.Margin = new Thickness(0, relativePoint.Y - 2, _right, 0);
            popup_toast_ResetAllBtn.IsEnabled = true;
            popup_toast_Profile.IsEnabled = false;

        }

        private void btn_resetAll_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            popup_toast_ResetAllBtn.IsEnabled = false;
        }

        /// <summary>
        /// A null key and value make WritePrivateProfileStringW delete the whole section. The
        /// profile number is read from the section name's last character, which fits single-digit
        /// profiles; that button is then unchecked and disabled.
        /// </summary>
        private void popup_toast_Profile_DeleteProfile_Click(object sender, System.EventArgs e)
        {
            Class.Dll_Win.WritePrivateProfileStringW(targetprofile, null, null, GlobalData.INIpath);
            popup_toast_Profile.IsEnabled = false;
            int _selprofile = Convert.ToInt16(targetprofile.Substring(targetprofile.Length - 1));
            ((RadioButton)FindName("radiobtn_profile_" + _selprofile.ToString())).IsChecked = false;
            ((RadioButton)FindName("radiobtn_profile_" + _selprofile.ToString())).IsEnabled = false;
        }


        /// <summary>
        /// Disables each of the five profile buttons whose section has no customizedProfileName.
        /// Afterwards targetprofile names profile 5 until the mouse enters another profile button.
        /// </summary>
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            for (int i = 1; i <= 5; i++)
            {
                targetprofile = Projects.CurProject.Catalog + "Lighting" + Projects.CurProject.ID + i.ToString();
                try
                {
                    Class.Dll_Win.GetPrivateProfileStringW(targetprofile, "customizedProfileName", "", Variables.tempStr, 255, GlobalData.INIpath);
                    if (Variables.tempStr.Length == 0)
                    {
                        ((RadioButton)FindName("radiobtn_profile_" + i.ToString())).IsEnabled = false;
                    }
                }
                catch { }
            }
        }
    }
}
