/*
 * Drives the card's lighting controller over I2C from a WPF page. The constructor queries the
 * controller's current effect, brightness, speed, direction and colour (and, for mode 6, each
 * zone's colour) and mirrors them into the controls, then sets Isinitial so that later control
 * events start writing. Every change then goes through ledeffect_apply, which packs a seven-byte
 * frame from the current effect, the brightness slider, the speed or a zone index, the direction
 * and the _tempR/_tempG/_tempB strings, and sends it with the 0x02 code. The colour picker keeps
 * those strings, the RGB text boxes, the hex box and the preview rectangle in step by converting
 * through HSV. Profiles are INI sections keyed by catalog, project ID and slot 1–5, and hovering a
 * slot sets the shared targetprofile field that the load and delete handlers then read.
 */
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VelocityX.Class;
using VelocityX.Controls;
using XamlAnimatedGif;
using static VelocityX.Class.Dlls_Nvidia;

namespace VelocityX.Pages
{
    public partial class GPU_Lighting_4090 : UserControl
    {
        /// <summary>
        /// Gates every hardware write. It stays false while the constructor restores state, so
        /// slider and text events raised during that restore only update the UI. It becomes true on
        /// the constructor's last steps.
        /// </summary>
        private bool Isinitial = false;
        /// <summary>
        /// Return code of the most recent I2C call; every check in this class treats 0 as success.
        /// </summary>
        private int APIresult = 0;
        /// <summary>
        /// Device index passed to every I2C call. The constructor reads hardware state with the
        /// value it holds at that point, which is its initializer of 0.
        /// </summary>
        public int DeviceId_inTheSameType = 0;
        /// <summary>
        /// Speed argument passed unchanged to every I2C read and write.
        /// </summary>
        int NV_I2C_speed = 100;
        /// <summary>
        /// Hue in degrees derived from the spectrum slider. The brightness slider's dark half
        /// reuses it, so it must be set by a hue change before that half gives the right colour.
        /// </summary>
        double currH;
        /// <summary>
        /// Last colour computed by the picker sliders, which is copied into the R, G and B text
        /// boxes.
        /// </summary>
        RGB c = new RGB();
        /// <summary>
        /// Set when an R, G or B text box changes the colour; TextBox_RGB_LostFocus sends the
        /// colour only when this is set, then clears it.
        /// </summary>
        bool _IsTextchange = false;
        /// <summary>
        /// True while an effect switch rewrites the speed slider's range and value, so that
        /// slider_ledspeed_ValueChanged does not store those values into the effect's Speed_cur.
        /// </summary>
        bool isChangeEffect = false;
        /// <summary>
        /// Hue spectrum background, built once and reapplied whenever the picker is re-enabled.
        /// </summary>
        LinearGradientBrush _slider_spectrum_gradientBrush = new LinearGradientBrush();
        /// <summary>
        /// Black-to-hue-to-white background for the brightness slider. It is rebuilt on each hue
        /// change and reapplied by ColorPickerSliderEnable.
        /// </summary>
        LinearGradientBrush _slider_spectrum_brightness_GradientBrush = new LinearGradientBrush();
        /// <summary>
        /// Decimal strings from 0 to 255 holding the colour that ledeffect_apply sends. The zone
        /// loops overwrite them for each zone and then copy them back from the text boxes.
        /// </summary>
        string _tempR = "0", _tempG = "0", _tempB = "0";
        /// <summary>
        /// Zone swatch picked last through an add button. Apply_SelectedColor_ToMCU reads the zone
        /// index from the suffix of its name; until a swatch is picked it holds this unnamed
        /// placeholder.
        /// </summary>
        Border SelectedStaticBtn = new Border();

        public GPU_Lighting_4090()
        {
            // Named elements must exist before FindName lookups and the slider assignments below.
            InitializeComponent();

            VelocityX.Model.Statics.Has_Gpu_LightingPage_EverBeenOpened = true;

            // The zone colour grid starts hidden; only a mode-6 readback below, or selecting mode
            // 6, shows it.
            Hide_staticColorBtn();

            // Adds one combo item per effect, in LightingEffects order, with its text taken from
            // the resource keyed by the effect's Name. Item indices therefore follow list order,
            // which the profile loader depends on when it turns a mode into an index.
            foreach (var _effect in Projects.CurProject.LightingEffects)
            {
                // Resets each effect's current speed to its default; the readback below then
                // overrides the speed of the effect that is running on the hardware.
                _effect.Speed_cur = _effect.Speed_default;//Redundant

                ComboBoxItem item = new ComboBoxItem();
                item.SetResourceReference(ContentControl.ContentProperty, _effect.Name);
                combobox_ledeffects.Items.Add(item);
            }

            // Each colour becomes a stop at offset i * 0.16. For example, seven colours give stops
            // at 0, 0.16 and so on up to 0.96.
            RGB[] rGB = HSV.GradientSpectrum(); //Gets the spectrum color order

            _slider_spectrum_gradientBrush.StartPoint = new Point(0, 0); //Create a linear spectrum
            _slider_spectrum_gradientBrush.EndPoint = new Point(1, 0);

            for (int i = 0; i < rGB.Length; i++)// Add all the spectrum color here
            {
                GradientStop gs = new GradientStop(rGB[i].Color(), i * 0.16);
                _slider_spectrum_gradientBrush.GradientStops.Add(gs);
            }

            slider_spectrum.Background = _slider_spectrum_gradientBrush;//Put the spectrum color on slider_spectrum

            // Isinitial is still false, so these ValueChanged runs only recompute the picker
            // colour and fill the text boxes; their TextChanged handlers skip. The brightness
            // value of 85 sits in the dark half and gives V = 85 / 127.5 ≈ 0.67.
            slider_spectrum.Value = slider_spectrum.Maximum;//Set default value of color
            slider_spectrum_brightness.Value = slider_spectrum_brightness.Maximum / 3;

            // Seeds the outgoing colour from the picker defaults just written into the text boxes;
            // readback of modes 2 and 5 replaces them.
            _tempR = TextBox_R.Text;
            _tempG = TextBox_G.Text;
            _tempB = TextBox_B.Text;


            // Queries the current lighting state: seven zero bytes are written with the 0x82 code
            // and eight bytes are read back. The read is attempted only when the write returned 0.
            APIresult = Nvpower_I2CWriteEx_many(DeviceId_inTheSameType, NV_I2C_speed, 0x60, 0x82, new byte[7], 7);
            if (APIresult == 0)
            {
                byte[] byteread = new byte[8];//Perform data readout
                APIresult = Nvpower_I2CReadEx_many(DeviceId_inTheSameType, NV_I2C_speed, 0x60, 0x82, byteread, byteread.Length);

                // Reply layout: byte 1 is the effect mode, 2 the brightness, 3 the speed, 4 the
                // direction and 5 to 7 the R, G and B; byte 0 is not used.
                byte _type = byteread[1];
                byte _br = byteread[2];
                byte _s1 = byteread[3];
                byte _d = byteread[4];
                byte _r = byteread[5];
                byte _g = byteread[6];
                byte _b = byteread[7];

                if (APIresult == 0)
                {
                    var target1 = Projects.CurProject.LightingEffects.FirstOrDefault(e => e.MCUeffectMode == _type);
                    if (target1 != null)
                    {
                        // The hardware stores speed inverted, the reverse of the 255 - slider in
                        // ledeffect_apply. For example, a stored 55 shows as slider 200.
                        target1.Speed_cur = 255 - _s1;
                        slider_ledspeed.Value = target1.Speed_cur;
                    }

                    // Selects the combo item whose localized text matches the effect for this mode
                    // and restores only the fields that mode uses. Setting the selection runs
                    // combobox_ledeffects_SelectionChanged, but its writes are suppressed because
                    // Isinitial is still false.
                    switch (_type)
                    {
                        // Mode 0 shows the default effect in the combo and marks the off toggle,
                        // whose Checked handler does not write during construction.
                        case 0: Combobox_SelectItemByString(combobox_ledeffects, (String)MultiLangs.resStr[Projects.CurProject.LightingEffects.FirstOrDefault(e => e.MCUeffectMode == Projects.CurProject.DefaultEffect).Name]);//Change combobox in LED_Page to the current selection
                            togglebutton_ledeffectoff.IsChecked = true;//Change the toggle button state
                            break;
                        case 2: Combobox_SelectItemByString(combobox_ledeffects, (String)MultiLangs.resStr[Projects.CurProject.LightingEffects.FirstOrDefault(e => e.MCUeffectMode == _type).Name]);//Change combobox in LED_Page to the current selection

                            // Modes 2 and 5 carry a colour, which replaces the picker default that
                            // is synced to the UI below.
                            _tempR = _r.ToString();
                            _tempG = _g.ToString();
                            _tempB = _b.ToString();
                            break;
                        case 3: Combobox_SelectItemByString(combobox_ledeffects, (String)MultiLangs.resStr[Projects.CurProject.LightingEffects.FirstOrDefault(e => e.MCUeffectMode == _type).Name]);//Change combobox in LED_Page to the current selection

                            slider_ledbrightness.Value = _br;

                            break;
                        case 4: Combobox_SelectItemByString(combobox_ledeffects, (String)MultiLangs.resStr[Projects.CurProject.LightingEffects.FirstOrDefault(e => e.MCUeffectMode == _type).Name]);//Change combobox in LED_Page to the current selection

                            slider_ledbrightness.Value = _br;
                            slider_leddirection.Value = _d;

                            break;
                        case 5: Combobox_SelectItemByString(combobox_ledeffects, (String)MultiLangs.resStr[Projects.CurProject.LightingEffects.FirstOrDefault(e => e.MCUeffectMode == _type).Name]);//Change combobox in LED_Page to the current selection

                            slider_ledbrightness.Value = _br;
                            // Direction is stored inverted for this mode: a stored 1 gives slider
                            // 0 and any other value gives 1, mirroring the inversion
                            // ledeffect_apply applies for Flash.
                            slider_leddirection.Value = _d == 1 ? 0 : 1;
                            _tempR = _r.ToString();
                            _tempG = _g.ToString();
                            _tempB = _b.ToString();
                            break;
                        case 6: Combobox_SelectItemByString(combobox_ledeffects, (String)MultiLangs.resStr[Projects.CurProject.LightingEffects.FirstOrDefault(e => e.MCUeffectMode == _type).Name]);//Change combobox in LED_Page to the current selection

                            // The zone grid's name is built from the project name, so the XAML
                            // names must follow the grid_<Name>staticColorBtn pattern.
                            Grid Staticbtn = ((Grid)this.FindName("grid_" + Projects.CurProject.Name + "staticColorBtn"));//grid_4090staticColorBtn
                            Staticbtn.Visibility = Visibility.Visible;

                            byte[] staticC = new byte[8];
                            // For each zone, writes the zone index with the 0x83 code and reads
                            // eight bytes back, whose bytes 2 to 4 are that zone's colour. A
                            // failed write or read leaves that swatch at its XAML placeholder.
                            for (byte i = 0; i < Projects.CurProject.StaticLEDmount; i++)
                            {
                                APIresult = Nvpower_I2CWriteEx_many(DeviceId_inTheSameType, NV_I2C_speed, 0x60, 0x83, new byte[7] { i, 0x00, 0, 0, 0, 0, 0 }, 7);
                                if (APIresult == 0)
                                {
                                    APIresult = Nvpower_I2CReadEx_many(DeviceId_inTheSameType, NV_I2C_speed, 0x60, 0x83, staticC, staticC.Length);
                                    if (APIresult == 0)
                                    {
                                        byte _sr = staticC[2];
                                        byte _sg = staticC[3];
                                        byte _sb = staticC[4];

                                        ((Border)this.FindName("Staticbtn_" + Projects.CurProject.Name + "_" + i.ToString())).Background = new SolidColorBrush(Color.FromRgb(_sr, _sg, _sb));

                                        // A black zone counts as empty, so its add button is
                                        // shown. The FindName call throws if the project has more
                                        // zones than the XAML declares add buttons for.
                                        if (_sr == 0 && _sg == 0 && _sb == 0)
                                            ((Image)this.FindName("StaticAddbtn_" + Projects.CurProject.Name + "_" + i.ToString())).Visibility = Visibility.Visible;
                                        else
                                            ((Image)this.FindName("StaticAddbtn_" + Projects.CurProject.Name + "_" + i.ToString())).Visibility = Visibility.Hidden;

                                    }
                                }
                            }

                            break;
                    }

                    // Moves the picker sliders to the colour that is about to be sent; for modes
                    // other than 2 and 5 this is the constructor's default picker colour.
                    ColorSyncToUI(_tempR, _tempG, _tempB);
                }
            }

            // From here on, control events write to the hardware.
            Isinitial = true;

            // Fallback used when no readback selected an effect: the default effect's item, found
            // by its position in LightingEffects, the order the combo lists them in.
            if (combobox_ledeffects.SelectedItem == null)
            {
                combobox_ledeffects.SelectedIndex = Array.FindIndex(Projects.CurProject.LightingEffects, e => e.MCUeffectMode == Projects.CurProject.DefaultEffect);
            }

            // Color.ToString gives "#AARRGGBB"; removing the first three characters drops the hash
            // and the alpha, so "#FFFF8000" becomes "FF8000".
            TextBox_RGB_HEX.Text = ((SolidColorBrush)rectangle_colorpreview.Fill).Color.ToString().Remove(0, 3);
        }

        /// <summary>
        /// Positions the hue and brightness sliders for an RGB colour. Moving them raises their
        /// ValueChanged handlers, which recompute c and rewrite the text boxes. Convert.ToByte
        /// throws on text outside 0 to 255, and the profile loader calls this inside a try.
        /// </summary>
        void ColorSyncToUI(string R, string G, string B)//Synchronize the RGB value to the spectrum slider
        {
            double H; double S; double V;
            var brush = new SolidColorBrush(Color.FromRgb(Convert.ToByte(R), Convert.ToByte(G), Convert.ToByte(B)));
            HSV.BrushToHSV(brush, out H, out S, out V);

            // The slider is 255 wide and its maximum is 255, so the hue maps straight onto the
            // value range; for example, H = 180 gives 127.5.
            slider_spectrum.Value = H / 360 * slider_spectrum.Width;

            // The brightness slider is split in two: the lower half is value at full saturation
            // and the upper half fades towards white. With V = 1, S = 1 gives 127.5 and S = 0
            // gives 255; otherwise V = 0.5 gives 63.75.
            if (V == 1) //if V=1, which is the color range B: H:100% S:0%
            {
                slider_spectrum_brightness.Value = slider_spectrum_brightness.Maximum - S * (slider_spectrum_brightness.Maximum / 2);
            }
            else  //otherwise turn S back to 100%
            {
                slider_spectrum_brightness.Value = V * (slider_spectrum_brightness.Maximum / 2);
            }
        }
        /// <summary>
        /// Selects the first item whose content text equals input exactly; when nothing matches,
        /// the selection is left unchanged and no SelectionChanged is raised.
        /// </summary>
        void Combobox_SelectItemByString(ComboBox myobject, String input)
        {
            foreach (var item in myobject.Items)
            {
                if (input == (string)((ContentControl)item).Content)
                {
                    myobject.SelectedItem = item;
                    break;
                }
            }
        }
        /// <summary>
        /// Skipped during construction and when the box is empty, so _tempR keeps its last value.
        /// Writing "255" for larger numbers raises this handler again with the clamped text. Sets
        /// _IsTextchange so that losing focus sends the colour. Picker slider moves also reach this
        /// path, because they write the text boxes.
        /// </summary>
        private void TextBox_R_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Isinitial && TextBox_R.Text.Length > 0)
            {
                if (Convert.ToUInt16(TextBox_R.Text) > 255) { TextBox_R.Text = 255.ToString(); }
                _tempR = TextBox_R.Text;
                rectangle_colorpreview.Fill = new SolidColorBrush(Color.FromRgb(Convert.ToByte(_tempR), Convert.ToByte(_tempG), Convert.ToByte(_tempB)));
                TextBox_RGB_HEX.Text = ((SolidColorBrush)rectangle_colorpreview.Fill).Color.ToString().Remove(0, 3);
                _IsTextchange = true;
            }
        }
        /// <summary>
        /// Same as the R handler, for green.
        /// </summary>
        private void TextBox_G_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Isinitial && TextBox_G.Text.Length > 0)
            {
                if (Convert.ToUInt16(TextBox_G.Text) > 255) { TextBox_G.Text = 255.ToString(); }
                _tempG = TextBox_G.Text;
                rectangle_colorpreview.Fill = new SolidColorBrush(Color.FromRgb(Convert.ToByte(_tempR), Convert.ToByte(_tempG), Convert.ToByte(_tempB)));
                TextBox_RGB_HEX.Text = ((SolidColorBrush)rectangle_colorpreview.Fill).Color.ToString().Remove(0, 3);
                _IsTextchange = true;
            }
        }
        /// <summary>
        /// Same as the R handler, for blue.
        /// </summary>
        private void TextBox_B_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Isinitial && TextBox_B.Text.Length > 0)
            {
                if (Convert.ToUInt16(TextBox_B.Text) > 255) { TextBox_B.Text = 255.ToString(); }
                _tempB = TextBox_B.Text;
                rectangle_colorpreview.Fill = new SolidColorBrush(Color.FromRgb(Convert.ToByte(_tempR), Convert.ToByte(_tempG), Convert.ToByte(_tempB)));
                TextBox_RGB_HEX.Text = ((SolidColorBrush)rectangle_colorpreview.Fill).Color.ToString().Remove(0, 3);
                _IsTextchange = true;
            }
        }
        /// <summary>
        /// Turns the lighting off by sending an all-zero frame, which is mode 0, with the 0x02
        /// code. Nothing is sent during construction.
        /// </summary>
        private void togglebutton_ledeffectoff_Checked(object sender, RoutedEventArgs e) //Turn on the profile
        {
            if (Isinitial)
                APIresult = Nvpower_I2CWriteEx_many(DeviceId_inTheSameType, NV_I2C_speed, 0x60, 0x02, new byte[7] { 0, 0, 0, 0, 0, 0, 0 }, 7);
        }
        /// <summary>
        /// The hue runs from 0 to 360 degrees over the slider width; for example, value 127.5 gives
        /// 180.
        /// </summary>
        private void slider_spectrum_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            currH = 360 * (slider_spectrum.Value / slider_spectrum.Width);

            // Gradient drawn right to left: offset 0 (white) sits at the right edge, 0.5 is the
            // pure hue and 1 (black) sits at the left edge, matching the value and whitening
            // halves of the brightness slider.
            var gbrush = new LinearGradientBrush();
            gbrush.StartPoint = new Point(1, 0);
            gbrush.EndPoint = new Point(0, 0);
            gbrush.GradientStops.Add(new GradientStop(Colors.Black, 1.0));
            gbrush.GradientStops.Add(new GradientStop(HSV.RGBFromHSV(currH, 1, 1).Color(), 0.5));
            gbrush.GradientStops.Add(new GradientStop(Colors.White, 0));

            _slider_spectrum_brightness_GradientBrush = gbrush;
            slider_spectrum_brightness.Background = gbrush;

            ////Here calculate H S V,convert H S V to R G B
            if (slider_spectrum_brightness.Value < slider_spectrum_brightness.Width / 2)
            {
                c = HSV.RGBFromHSV(currH, 1, slider_spectrum_brightness.Value / (slider_spectrum_brightness.Width / 2));
            }
            else
            {
                var H = slider_spectrum.Value / slider_spectrum.Maximum;
                var S = (slider_spectrum_brightness.Maximum - slider_spectrum_brightness.Value) / slider_spectrum_brightness.Maximum;
                c = HSV.RGBFromHSV(H * 360, S * 2, 1);
            }

            rectangle_colorpreview.Fill = new SolidColorBrush(Color.FromRgb(c.R, c.G, c.B));
            // Writing the text boxes runs their TextChanged handlers, which update the _temp
            // strings, the preview and the hex text once Isinitial is set.
            TextBox_R.Text = c.R.ToString();
            TextBox_G.Text = c.G.ToString();
            TextBox_B.Text = c.B.ToString();
        }
        /// <summary>
        /// Same split as slider_spectrum_ValueChanged, but the dark half uses the event's new value
        /// and the hue stored in currH.
        /// </summary>
        private void slider_spectrum_brightness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var newT = e.NewValue;
            if (newT < slider_spectrum_brightness.Width / 2)
            {
                c = HSV.RGBFromHSV(currH, 1, newT / (slider_spectrum_brightness.Width / 2));
            }
            else
            {
                var H = slider_spectrum.Value / slider_spectrum.Maximum;
                var S = (slider_spectrum_brightness.Maximum - slider_spectrum_brightness.Value) / slider_spectrum_brightness.Maximum;
                c = HSV.RGBFromHSV(H * 360, S * 2, 1);
            }

            rectangle_colorpreview.Fill = new SolidColorBrush(Color.FromRgb(c.R, c.G, c.B));
            TextBox_R.Text = c.R.ToString();
            TextBox_G.Text = c.G.ToString();
            TextBox_B.Text = c.B.ToString();
        }
        /// <summary>
        /// Sends one frame for the current effect. A _staticZone of -1 means a normal update. An
        /// index of 0 or more is sent in the speed byte to address that zone, and brightness is
        /// forced to 255 first. Skipped until construction finishes.
        /// </summary>
        private void ledeffect_apply(int _staticZone)
        {

            if (Isinitial)
            {
                int speed = 0;

                if (_staticZone > -1)
                {
                    speed = _staticZone;
                    // Setting the brightness slider here does not send by itself, because no
                    // ValueChanged handler is wired to that slider.
                    slider_ledbrightness.Value = 255;
                }
                else
                    speed = Convert.ToByte(255 - slider_ledspeed.Value);

                double d = 0;
                // Flash inverts the slider's direction and Breath always sends 1; other effects
                // send the slider value of 0 or 1.
                if (Projects.CurProject.CurEffect.Name == "Flash")
                {
                    if (slider_leddirection.Value == 1)
                        d = 0;
                    else
                        d = 1;
                }
                else
                    d = slider_leddirection.Value;

                if (Projects.CurProject.CurEffect.Name == "Breath")
                    d = 1;


                // Frame layout: mode, brightness, speed or zone index, direction, then R, G and B.
                // The colour always comes from the _temp strings, not straight from the text
                // boxes.
                byte[] data = new byte[] { Convert.ToByte(Projects.CurProject.CurEffect.MCUeffectMode), Convert.ToByte(slider_ledbrightness.Value), Convert.ToByte(speed), Convert.ToByte(d), Convert.ToByte(_tempR), Convert.ToByte(_tempG), Convert.ToByte(_tempB) };
                APIresult = Nvpower_I2CWriteEx_many(DeviceId_inTheSameType, NV_I2C_speed, 0x60, 0x02, data, data.Length);
                // Marks the lighting as on. If the toggle was checked, this raises its Unchecked
                // handler, which sends a frame again.
                togglebutton_ledeffectoff.IsChecked = false;
            }
        }
        /// <summary>
        /// Sends the new speed when the mouse is released over the slider.
        /// </summary>
        private void slider_ledspeed_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ledeffect_apply(-1);
        }
        /// <summary>
        /// Also sends when the mouse is released over the slider.
        /// </summary>
        private void slider_ledbrightness_MouseUp(object sender, MouseButtonEventArgs e)
        {
            //Update after mouse button is released
            ledeffect_apply(-1);
        }
        /// <summary>
        /// Finds the effect whose localized name matches the selected item's text and makes it
        /// current. If none matches, CurEffect keeps its previous value. Each mode case enables
        /// only the controls it uses, hides or shows the zone grid, sends a frame and loads its
        /// preview animation.
        /// </summary>
        private void combobox_ledeffects_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (combobox_ledeffects.Items.Count > 0)
            {
                // Keeps the speed range and value rewrites below from being stored into Speed_cur.
                isChangeEffect = true;

                foreach (var _effect in Projects.CurProject.LightingEffects)
                {
                    if ((string)MultiLangs.resStr[_effect.Name] == (string)((ComboBoxItem)combobox_ledeffects.SelectedItem).Content)
                    {
                        Projects.CurProject.CurEffect = Projects.CurProject.LightingEffects.FirstOrDefault(g => g.MCUeffectMode == _effect.MCUeffectMode);
                        break;
                    }
                }

                LightingEffectClass _curEffect = Projects.CurProject.CurEffect;
                if (_curEffect != null)
                {
                    // Changing the maximum and minimum can coerce the old value before the
                    // effect's own speed is applied.
                    slider_ledspeed.Maximum = _curEffect.Speed_max;
                    slider_ledspeed.Minimum = _curEffect.Speed_min;
                    slider_ledspeed.Value = _curEffect.Speed_cur;

                    // Refreshes the speed readout, which is bound to the slider's value.
                    textblock_sliderSpeedValueStatus.GetBindingExpression(TextBlock.TextProperty).UpdateTarget();

                    // Pack URI prefix for the preview GIFs; each animated case appends a file name
                    // and ".gif". The static image is set here and replaced again for mode 6.
                    string url_GPU_animation = "pack://application:,,,/VelocityX;component/Styles/Projects/LED/";
                    image_GPUpic.Source = new BitmapImage(new Uri("/Styles/Projects/LED/" + Projects.CurProject.Name + "_lighting.png", UriKind.Relative));
                    image_GPUanimation.Visibility = Visibility.Visible;

                    switch (_curEffect.MCUeffectMode)
                    {
                        case 0x00:
                            ColorPickerSliderEnable(false);
                            slider_ledspeed.IsEnabled = false;
                            slider_leddirection.IsEnabled = false;
                            slider_ledbrightness.IsEnabled = false;
                            Hide_staticColorBtn();
                            ledeffect_apply(-1);
                            break;
                        // Brightness is locked at 255 for this mode, and the value is set before
                        // the frame is sent.
                        case 0x02:
                            ColorPickerSliderEnable(true);
                            slider_ledbrightness.IsEnabled = false;
                            slider_ledbrightness.Value = 255;//Force it to max brightness
                            slider_ledspeed.IsEnabled = true;
                            slider_leddirection.IsEnabled = false;
                            Hide_staticColorBtn();
                            ledeffect_apply(-1);
                            url_GPU_animation += Projects.CurProject.Name + "_animation_breath";
                            AnimationBehavior.SetSourceUri(image_GPUanimation, new Uri(url_GPU_animation + ".gif"));
                            break;
                        case 0x03:
                            ColorPickerSliderEnable(false);
                            slider_ledbrightness.IsEnabled = true;
                            slider_ledspeed.IsEnabled = true;
                            slider_leddirection.IsEnabled = false;
                            Hide_staticColorBtn();
                            ledeffect_apply(-1);
                            url_GPU_animation += Projects.CurProject.Name + "_animation_cycle";
                            AnimationBehavior.SetSourceUri(image_GPUanimation, new Uri(url_GPU_animation + ".gif"));
                            break;
                        case 0x04:
                            ColorPickerSliderEnable(false);
                            slider_ledbrightness.IsEnabled = true;
                            slider_ledspeed.IsEnabled = true;
                            slider_leddirection.IsEnabled = true;
                            Hide_staticColorBtn();
                            ledeffect_apply(-1);
                            url_GPU_animation += Projects.CurProject.Name + "_animation_wave";
                            AnimationBehavior.SetSourceUri(image_GPUanimation, new Uri(url_GPU_animation + ".gif"));
                            break;
                        case 0x05:
                            ColorPickerSliderEnable(true);
                            slider_ledspeed.IsEnabled = true;
                            slider_leddirection.IsEnabled = true;
                            slider_ledbrightness.IsEnabled = true;
                            Hide_staticColorBtn();
                            ledeffect_apply(-1);
                            url_GPU_animation += Projects.CurProject.Name + "_animation_flash";
                            AnimationBehavior.SetSourceUri(image_GPUanimation, new Uri(url_GPU_animation + ".gif"));
                            break;
                        // Shows the zone grid and pushes every zone to the hardware. The first
                        // loop sends each swatch's colour. The second loop resends black for zones
                        // whose add button is visible, because an empty swatch shows the
                        // translucent white placeholder, which would otherwise go out as 255, 255,
                        // 255. The picker colour is then restored into the _temp strings.
                        case 0x06:
                            ColorPickerSliderEnable(true);
                            slider_ledspeed.IsEnabled = false;
                            slider_leddirection.IsEnabled = false;
                            slider_ledbrightness.IsEnabled = false;
                            ((Grid)this.FindName("grid_" + Projects.CurProject.Name + "staticColorBtn")).Visibility = Visibility.Visible;

                            for (int i = 0; i < Projects.CurProject.StaticLEDmount; i++)
                            {
                                var querySC = ((Border)this.FindName("Staticbtn_" + Projects.CurProject.Name + "_" + i.ToString())).Background as SolidColorBrush;
                                var color = querySC.Color;
                                _tempR = color.R.ToString();
                                _tempG = color.G.ToString();
                                _tempB = color.B.ToString();
                                ledeffect_apply(i);
                            }
                            for (int i = 0; i < Projects.CurProject.StaticLEDmount; i++)
                            {
                                if (((Image)this.FindName("StaticAddbtn_" + Projects.CurProject.Name + "_" + i.ToString())).Visibility == Visibility.Visible)
                                {
                                    _tempR = "0";
                                    _tempG = "0";
                                    _tempB = "0";
                                    ledeffect_apply(i);
                                }
                            }
                            _tempR = TextBox_R.Text;
                            _tempG = TextBox_G.Text;
                            _tempB = TextBox_B.Text;

                            image_GPUanimation.Visibility = Visibility.Hidden;
                            image_GPUpic.Source = new BitmapImage(new Uri("/Styles/Projects/LED/" + Projects.CurProject.Name + "_lighting_static.png", UriKind.Relative));
                            break;
                        // Modes 7 to 0x0A load preview GIFs with the fixed "4070_" prefix rather
                        // than the project name.
                        case 0x07:
                            ColorPickerSliderEnable(false);
                            slider_ledbrightness.IsEnabled = true;
                            slider_ledspeed.IsEnabled = true;
                            slider_leddirection.IsEnabled = true;
                            Hide_staticColorBtn();
                            ledeffect_apply(-1);
                            url_GPU_animation += "4070_animation_rainbow";
                            AnimationBehavior.SetSourceUri(image_GPUanimation, new Uri(url_GPU_animation + ".gif"));
                            break;
                        case 0x08:
                            ColorPickerSliderEnable(true);
                            slider_ledbrightness.IsEnabled = true;
                            slider_ledspeed.IsEnabled = true;
                            slider_leddirection.IsEnabled = true;
                            Hide_staticColorBtn();
                            ledeffect_apply(-1);
                            url_GPU_animation += "4070_animation_burst";
                            AnimationBehavior.SetSourceUri(image_GPUanimation, new Uri(url_GPU_animation + ".gif"));
                            break;
                        case 0x09:
                            ColorPickerSliderEnable(false);
                            slider_ledbrightness.IsEnabled = true;
                            slider_ledspeed.IsEnabled = true;
                            slider_leddirection.IsEnabled = false;
                            Hide_staticColorBtn();
                            ledeffect_apply(-1);
                            url_GPU_animation += "4070_animation_neon";
                            AnimationBehavior.SetSourceUri(image_GPUanimation, new Uri(url_GPU_animation + ".gif"));
                            break;
                        case 0x0A:
                            ColorPickerSliderEnable(true);
                            slider_ledbrightness.IsEnabled = true;
                            slider_ledspeed.IsEnabled = true;
                            slider_leddirection.IsEnabled = true;
                            Hide_staticColorBtn();
                            ledeffect_apply(-1);
                            url_GPU_animation += "4070_animation_pulse";
                            AnimationBehavior.SetSourceUri(image_GPUanimation, new Uri(url_GPU_animation + ".gif"));
                            break;
                        // This mode has no preview animation, so the animation image is hidden and
                        // only the still picture shows.
                        case 0x0B:
                            ColorPickerSliderEnable(true);
                            slider_ledspeed.IsEnabled = false;
                            slider_leddirection.IsEnabled = false;
                            slider_ledbrightness.IsEnabled = true;

                            Hide_staticColorBtn();
                            ledeffect_apply(-1);
                            image_GPUanimation.Visibility = Visibility.Hidden;
                            break;
                    }
                }

                // Speed slider changes are stored in the effect again from here on.
                isChangeEffect = false;
            }
        }
        /// <summary>
        /// Enabling restores both gradient backgrounds, which may have been replaced while the
        /// picker was disabled. Disabling only turns the sliders and text boxes off and leaves the
        /// backgrounds as they are.
        /// </summary>
        void ColorPickerSliderEnable(bool flag)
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
        /// The zone grid is looked up by project name, so the page must declare a grid named
        /// grid_&lt;Name&gt;staticColorBtn.
        /// </summary>
        void Hide_staticColorBtn()
        {
            ((Grid)this.FindName("grid_" + Projects.CurProject.Name + "staticColorBtn")).Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Sends the colour when the mouse is released over the hue slider.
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
        /// Sends a frame on every move while the left button is held.
        /// </summary>
        private void slider_ledbrightness_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                ledeffect_apply(-1);
            }
        }
        /// <summary>
        /// Sends once when a thumb drag on the brightness slider ends.
        /// </summary>
        private void slider_ledbrightness_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            ledeffect_apply(-1);
        }
        private void slider_leddirection_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            ledeffect_apply(-1);
        }
        private void slider_ledspeed_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            ledeffect_apply(-1);
        }
        /// <summary>
        /// Sends the picked colour when a hue drag ends.
        /// </summary>
        private void slider_spectrum_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            Apply_SelectedColor_ToMCU();
        }
        private void slider_spectrum_brightness_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            Apply_SelectedColor_ToMCU();
        }
        /// <summary>
        /// Updates the direction label from the "Opposite" or "Positive" resource and sends at
        /// once. DragCompleted sends again when a drag ends.
        /// </summary>
        private void slider_leddirection_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (slider_leddirection.Value == 1)
                textblock_sliderDirectionValueStatus.SetResourceReference(TextBlock.TextProperty, "Opposite");
            else
                textblock_sliderDirectionValueStatus.SetResourceReference(TextBlock.TextProperty, "Positive");
            ledeffect_apply(-1);
        }
        /// <summary>
        /// Turns the lighting back on. At combo index 4, each zone swatch's colour (black for an
        /// empty zone) is resent to its zone; otherwise a zero brightness is raised to 255, so the
        /// effect is not sent invisible, before the frame is sent.
        /// </summary>
        private void togglebutton_ledeffectoff_Unchecked(object sender, RoutedEventArgs e)
        {
            if (Isinitial)
            {
                if (combobox_ledeffects.SelectedIndex == 4)
                {
                    for (int i = 0; i < Projects.CurProject.StaticLEDmount; i++)
                    {
                        var querySC = ((Border)this.FindName("Staticbtn_" + Projects.CurProject.Name + "_" + i.ToString())).Background as SolidColorBrush;
                        var color = querySC.Color;
                        // An empty zone shows the translucent white placeholder, so it is sent
                        // black, as on effect selection.
                        if (((Image)this.FindName("StaticAddbtn_" + Projects.CurProject.Name + "_" + i.ToString())).Visibility == Visibility.Visible)
                            color = Colors.Black;
                        _tempR = color.R.ToString();
                        _tempG = color.G.ToString();
                        _tempB = color.B.ToString();
                        ledeffect_apply(i);
                    }
                }
                else
                {
                    if (slider_ledbrightness.Value == 0)
                        slider_ledbrightness.Value = 255;

                    ledeffect_apply(-1);
                }
            }
        }
        private void grid_Lighting_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// Enter moves focus to another box and straight back. This raises LostFocus on this box,
        /// so the typed colour is sent while editing stays here.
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
        /// Routes a picked colour: for any mode but 6, the whole frame is resent. In mode 6 the
        /// colour goes only to the selected zone, whose index is the number after the last
        /// underscore of the swatch name (for example, "Staticbtn_4090_2" gives 2), and the swatch
        /// is repainted. Exceptions from the parse or the conversions are swallowed.
        /// </summary>
        void Apply_SelectedColor_ToMCU()
        {
            if (Projects.CurProject.CurEffect.MCUeffectMode != 0x06)
                ledeffect_apply(-1);
            else
            {
                try
                {
                    int lastChar = SelectedStaticBtn.Name.LastIndexOf("_");
                    int result = Convert.ToInt16(SelectedStaticBtn.Name.Substring(lastChar + 1, SelectedStaticBtn.Name.Length - lastChar - 1));

                    ledeffect_apply(result);
                    SelectedStaticBtn.Background = new SolidColorBrush(Color.FromRgb(Convert.ToByte(_tempR), Convert.ToByte(_tempG), Convert.ToByte(_tempB)));
                }
                catch { }
            }
        }
        /// <summary>
        /// Same focus round trip as the R box, so G's LostFocus fires.
        /// </summary>
        private void TextBox_G_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Keyboard.Focus(TextBox_R);
                Keyboard.Focus(TextBox_G);
            }
        }
        /// <summary>
        /// Same focus round trip as the R box, so B's LostFocus fires.
        /// </summary>
        private void TextBox_B_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Keyboard.Focus(TextBox_G);
                Keyboard.Focus(TextBox_B);
            }

        }
        /// <summary>
        /// Shared by all three boxes; sends only when a TextChanged marked an edit, then clears the
        /// mark so a focus change alone sends nothing.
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
        /// Stores the slider in the current effect's Speed_cur, so switching away from the effect
        /// and back restores that speed. Skipped during construction and while an effect switch
        /// sets the slider.
        /// </summary>
        private void slider_ledspeed_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (Isinitial && !isChangeEffect)
            {
                LightingEffectClass target = Projects.CurProject.LightingEffects.FirstOrDefault(e => e.MCUeffectMode == Projects.CurProject.CurEffect.MCUeffectMode);
                if (target != null)
                    target.Speed_cur = (int)slider_ledspeed.Value;//change the effect speed value in configuration
            }
        }

        /// <summary>
        /// A right double-click queries with the 0x81 code and shows reply bytes 4 to 7 as
        /// two-digit hex joined by dots; for example, 1, 2, 10, 255 shows "01.02.0a.ff". Nothing is
        /// shown when the write or the read fails.
        /// </summary>
        private void textblock_ledmode_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed && e.ClickCount == 2)
            {
                if (Nvpower_I2CWriteEx_many(DeviceId_inTheSameType, NV_I2C_speed, 0x60, 0x81, new byte[7] { 0, 0, 0, 0, 0, 0, 0 }, 7) == 0)
                {
                    byte[] byteread = new byte[8];//Perform data readout
                    if (Nvpower_I2CReadEx_many(DeviceId_inTheSameType, NV_I2C_speed, 0x60, 0x81, byteread, byteread.Length) == 0)
                    {
                        string _revision = byteread[4].ToString("x2") + '.' + byteread[5].ToString("x2") + '.' + byteread[6].ToString("x2") + '.' + byteread[7].ToString("x2");
                        MessageBox.Show("Lighting FW ver: " + _revision);
                    }
                }
            }
        }
        /// <summary>
        /// Fills a column with the picker colour. The column index comes from the button name's
        /// suffix. The swatches at index + 3, + 6, + 9 and + 12 are bound to the head swatch's
        /// background and border, so for button 1 swatches 4, 7, 10 and 13 follow swatch 1. The
        /// head becomes the selected swatch with the only visible border, and its zone is sent.
        /// </summary>
        private void StaticAddbtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                _tempR = TextBox_R.Text;
                _tempG = TextBox_G.Text;
                _tempB = TextBox_B.Text;

                int lastChar = (sender as Image).Name.LastIndexOf("_");
                int result = Convert.ToInt16((sender as Image).Name.Substring(lastChar + 1, (sender as Image).Name.Length - lastChar - 1));
                Binding bindStaticbtnBackground = new Binding("Background");
                bindStaticbtnBackground.Source = ((Border)this.FindName("Staticbtn_" + Projects.CurProject.Name + "_" + result.ToString()));

                // The loop runs with i = 3, 6, 9 and 12; the bound swatches must exist in the XAML
                // for every column index.
                for (int i = 3; i <= 14; i += 3)
                {
                    int target = result + i;
                    ((Border)this.FindName("Staticbtn_" + Projects.CurProject.Name + "_" + target.ToString())).SetBinding(Border.BackgroundProperty, bindStaticbtnBackground);

                    ((Border)this.FindName("Staticbtn_" + Projects.CurProject.Name + "_" + target.ToString())).SetBinding(Border.BorderThicknessProperty, new Binding("BorderThickness") { Source = ((Border)this.FindName("Staticbtn_" + Projects.CurProject.Name + "_" + result.ToString())) });
                }
                ((Image)this.FindName("StaticAddbtn_" + Projects.CurProject.Name + "_" + result.ToString())).Visibility = Visibility.Hidden;
                SelectedStaticBtn = ((Border)this.FindName("Staticbtn_" + Projects.CurProject.Name + "_" + result.ToString()));

                // Clears the border of every zone swatch so that only the new selection, and the
                // swatches bound to it, show one.
                for (int j = 0; j < Projects.CurProject.StaticLEDmount; j++)
                {
                    ((Border)this.FindName("Staticbtn_" + Projects.CurProject.Name + "_" + j.ToString())).BorderThickness = new Thickness(0d);
                }
                SelectedStaticBtn.Background = new SolidColorBrush(Color.FromRgb(Convert.ToByte(_tempR), Convert.ToByte(_tempG), Convert.ToByte(_tempB)));
                SelectedStaticBtn.BorderThickness = new Thickness(1d);

                ledeffect_apply(result);
            }
        }
        /// <summary>
        /// Empties a column: black is sent to its zone, the add button comes back, the head swatch
        /// turns black and the bound swatches get the translucent placeholder and no border.
        /// Setting their values locally replaces the bindings made by the add button. The _temp
        /// strings are then restored from the picker text boxes.
        /// </summary>
        private void StaticRemovebtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                _tempR = _tempG = _tempB = "0";

                int lastChar = (sender as Image).Name.LastIndexOf("_");
                int result = Convert.ToInt16((sender as Image).Name.Substring(lastChar + 1, (sender as Image).Name.Length - lastChar - 1));

                ledeffect_apply(result);

                ((Image)this.FindName("StaticAddbtn_" + Projects.CurProject.Name + "_" + result.ToString())).Visibility = Visibility.Visible;
                ((Border)this.FindName("Staticbtn_" + Projects.CurProject.Name + "_" + result.ToString())).Background = new SolidColorBrush(Color.FromRgb(Convert.ToByte(_tempR), Convert.ToByte(_tempG), Convert.ToByte(_tempB)));

                for (int i = 3; i <= 14; i += 3)
                {
                    int target = result + i;
                    ((Border)this.FindName("Staticbtn_" + Projects.CurProject.Name + "_" + target.ToString())).Background = new BrushConverter().ConvertFrom("#4CFFFFFF") as SolidColorBrush;
                    ((Border)this.FindName("Staticbtn_" + Projects.CurProject.Name + "_" + target.ToString())).BorderThickness = new Thickness(0d);
                }

                _tempR = TextBox_R.Text;
                _tempG = TextBox_G.Text;
                _tempB = TextBox_B.Text;
            }
        }
        /// <summary>
        /// Filters typed characters in the R, G and B boxes through the shared numeric check.
        /// </summary>
        private void CheckIsNumeric(object sender, TextCompositionEventArgs e)
        {
            Functions.CheckIsNumeric(sender, e);
        }
        /// <summary>
        /// Saves the current settings into the chosen slot and enables and checks its radio button.
        /// The section name is catalog + "Lighting" + project ID + slot, so slot 3 ends in "3".
        /// Mode 6 saves per-zone keys such as "0r", "0g" and "0b"; other modes save the text box
        /// colour. Exceptions are swallowed.
        /// </summary>
        private void ProfileSaveSelector_Save_Click(object sender, CustomEventArgs e)
        {
            popup_saveSelector.IsOpen = false;
            ((RadioButton)this.FindName("radiobtn_profile_" + e.ProfileID)).IsEnabled = true;
            ((RadioButton)this.FindName("radiobtn_profile_" + e.ProfileID)).IsChecked = true;

            string targetprofile = Projects.CurProject.Catalog + "Lighting" + Projects.CurProject.ID + e.ProfileID;
            try
            {
                Dll_Win.WritePrivateProfileStringW(targetprofile, "customizedProfileName", e.CustomizedProfileName, GlobalData.INIpath);
                // The sliders snap to whole ticks, so these values are written as whole numbers
                // that the loader's Convert.ToInt32 can read.
                Dll_Win.WritePrivateProfileStringW(targetprofile, "bri", slider_ledbrightness.Value.ToString(), GlobalData.INIpath);
                Dll_Win.WritePrivateProfileStringW(targetprofile, "s", slider_ledspeed.Value.ToString(), GlobalData.INIpath);
                Dll_Win.WritePrivateProfileStringW(targetprofile, "d", slider_leddirection.Value.ToString(), GlobalData.INIpath);
                Dll_Win.WritePrivateProfileStringW(targetprofile, "ef", Projects.CurProject.CurEffect.MCUeffectMode.ToString(), GlobalData.INIpath);
                if (Projects.CurProject.CurEffect.MCUeffectMode != 0x06)
                {
                    Dll_Win.WritePrivateProfileStringW(targetprofile, "r", TextBox_R.Text, GlobalData.INIpath);
                    Dll_Win.WritePrivateProfileStringW(targetprofile, "g", TextBox_G.Text, GlobalData.INIpath);
                    Dll_Win.WritePrivateProfileStringW(targetprofile, "b", TextBox_B.Text, GlobalData.INIpath);
                }
                else
                {
                    var color = new Color();
                    for (int i = 0; i < Projects.CurProject.StaticLEDmount; i++)
                    {
                        var querySC = ((Border)this.FindName("Staticbtn_" + Projects.CurProject.Name + "_" + i.ToString())).Background as SolidColorBrush;
                        color = querySC.Color;
                        Dll_Win.WritePrivateProfileStringW(targetprofile, i.ToString() + "r", color.R.ToString(), GlobalData.INIpath);
                        Dll_Win.WritePrivateProfileStringW(targetprofile, i.ToString() + "g", color.G.ToString(), GlobalData.INIpath);
                        Dll_Win.WritePrivateProfileStringW(targetprofile, i.ToString() + "b", color.B.ToString(), GlobalData.INIpath);
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Closes the save popup without writing anything.
        /// </summary>
        private void ProfileSaveSelector_Cancel_Click(object sender, EventArgs e)
        {
            popup_saveSelector.IsOpen = false;
        }
        /// <summary>
        /// INI section of the slot last hovered. The load and delete handlers act on whatever this
        /// holds, and UserControl_Loaded leaves it at slot 5.
        /// </summary>
        string targetprofile = string.Empty;
        /// <summary>
        /// Builds the slot's section from the number after the radio button name's last underscore.
        /// If a profile name is stored there, the toast shows it. The toast is placed so its right
        /// edge sits 2 pixels left of the button and level with its top.
        /// </summary>
        private void radiobtn_profile_MouseEnter(object sender, MouseEventArgs e)
        {
            int lastChar = ((RadioButton)sender).Name.LastIndexOf("_");
            int result = Convert.ToInt16(((RadioButton)sender).Name.Substring(lastChar + 1, ((RadioButton)sender).Name.Length - lastChar - 1));
            targetprofile = Projects.CurProject.Catalog + "Lighting" + Projects.CurProject.ID + result;
            try
            {
                // Variables.tempStr is a shared buffer of up to 255 characters, and each read
                // overwrites it.
                Dll_Win.GetPrivateProfileStringW(targetprofile, "customizedProfileName", "", Variables.tempStr, 255, GlobalData.INIpath);
                if (Variables.tempStr.ToString() != "")
                {
                    popup_toast_Profile.tblock_customizedProfileName.Text = Variables.tempStr.ToString();//display the custom profile name to text block

                    popup_toast_Profile.Show();

                    Point p = ((RadioButton)sender).TransformToAncestor(this).Transform(new Point(0, 0));
                    popup_toast_Profile.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                    popup_toast_Profile.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    var right = ActualWidth - p.X + 2d;
                    popup_toast_Profile.Margin = new Thickness(0, p.Y, right, 0);
                }
            }
            catch { }
        }

        /// <summary>
        /// Lets the toast close after its countdown rather than at once.
        /// </summary>
        private void radiobtn_profile_MouseLeave(object sender, MouseEventArgs e)
        {
            popup_toast_Profile.BeginCloseCountdown();
        }

        /// <summary>
        /// Loads the hovered slot. Direction and brightness are set first, and the direction change
        /// sends a frame with the old effect. The saved speed is stored into the saved effect's
        /// Speed_cur so that the effect switch below applies it. The colour or zone colours are
        /// then restored. A missing key makes a conversion throw, and the rest of the load is
        /// skipped.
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
                Projects.CurProject.LightingEffects.FirstOrDefault(e => e.MCUeffectMode == Convert.ToByte(_seleffect)).Speed_cur = Convert.ToInt32(Variables.tempStr.ToString());


                if (_seleffect == "6")
                {
                    for (int i = 0; i < Projects.CurProject.StaticLEDmount; i++)
                    {
                        Dll_Win.GetPrivateProfileStringW(targetprofile, i.ToString() + "r", "", Variables.tempStr, 255, GlobalData.INIpath);
                        _tempR = Variables.tempStr.ToString();
                        Dll_Win.GetPrivateProfileStringW(targetprofile, i.ToString() + "g", "", Variables.tempStr, 255, GlobalData.INIpath);
                        _tempG = Variables.tempStr.ToString();
                        Dll_Win.GetPrivateProfileStringW(targetprofile, i.ToString() + "b", "", Variables.tempStr, 255, GlobalData.INIpath);
                        _tempB = Variables.tempStr.ToString();
                        ((Border)this.FindName("Staticbtn_" + Projects.CurProject.Name + "_" + i.ToString())).Background = new SolidColorBrush(Color.FromRgb(Convert.ToByte(_tempR), Convert.ToByte(_tempG), Convert.ToByte(_tempB)));
                        // Zones saved as black show their add button, the same rule the hardware
                        // readback uses.
                        if (_tempR == "0" && _tempG == "0" && _tempB == "0")
                            ((Image)this.FindName("StaticAddbtn_" + Projects.CurProject.Name + "_" + i.ToString())).Visibility = Visibility.Visible;
                        else
                            ((Image)this.FindName("StaticAddbtn_" + Projects.CurProject.Name + "_" + i.ToString())).Visibility = Visibility.Hidden;
                    }
                }
                else
                {
                    Dll_Win.GetPrivateProfileStringW(targetprofile, "r", "", Variables.tempStr, 255, GlobalData.INIpath);
                    _tempR = Variables.tempStr.ToString();
                    Dll_Win.GetPrivateProfileStringW(targetprofile, "g", "", Variables.tempStr, 255, GlobalData.INIpath);
                    _tempG = Variables.tempStr.ToString();
                    Dll_Win.GetPrivateProfileStringW(targetprofile, "b", "", Variables.tempStr, 255, GlobalData.INIpath);
                    _tempB = Variables.tempStr.ToString();
                }

                ColorSyncToUI(_tempR, _tempG, _tempB);

                // The combo index is the mode minus 2, so mode 4 gives index 2. If that index is
                // already selected, the next one (the first after the last) is selected first, so
                // the final assignment really changes the selection and raises SelectionChanged,
                // which sends the profile.
                if (combobox_ledeffects.SelectedIndex == Convert.ToInt32(_seleffect) - 2)
                { combobox_ledeffects.SelectedIndex = (Convert.ToInt32(_seleffect) - 2 + 1) % combobox_ledeffects.Items.Count; }
                combobox_ledeffects.SelectedIndex = Convert.ToInt32(_seleffect) - 2;
            }
            catch { }
        }

        /// <summary>
        /// Opens the slot picker; saving happens in ProfileSaveSelector_Save_Click.
        /// </summary>
        private void btn_save_Click(object sender, RoutedEventArgs e)
        {
            popup_saveSelector.IsOpen = true;
        }
        /// <summary>
        /// Places the save hint 2 pixels left of the button and 2 pixels above its top, and
        /// disables the profile toast so the two do not show together.
        /// </summary>
        private void btn_save_MouseEnter(object sender, MouseEventArgs e)
        {
            Point p = ((Button)sender).TransformToAncestor(this).Transform(new Point(0, 0));
            popup_toast_SaveBtn.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            popup_toast_SaveBtn.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            var right = ActualWidth - p.X + 2d;
            popup_toast_SaveBtn.Margin = new Thickness(0, p.Y - 2d, right, 0);
            popup_toast_SaveBtn.IsEnabled = true;
            popup_toast_Profile.IsEnabled = false;
        }
        private void btn_save_MouseLeave(object sender, MouseEventArgs e)
        {
            popup_toast_SaveBtn.IsEnabled = false;
        }
        /// <summary>
        /// Restores full brightness, direction 0 and the default effect's speed range and default
        /// speed. Selecting the default effect raises SelectionChanged only if it was not already
        /// selected, so a frame is also sent explicitly afterwards. Every zone's add button is
        /// shown again and no profile slot stays checked.
        /// </summary>
        private void btn_resetAll_Click(object sender, RoutedEventArgs e)
        {
            slider_ledbrightness.Value = 255;
            slider_leddirection.Value = 0;
            // The default effect is selected first, so the default speed below is stored as its
            // Speed_cur.
            Combobox_SelectItemByString(combobox_ledeffects, (String)MultiLangs.resStr[Projects.CurProject.LightingEffects.FirstOrDefault(e => e.MCUeffectMode == Projects.CurProject.DefaultEffect).Name]);//Change combobox in LED_Page to the current selection
            slider_ledspeed.Maximum = Projects.CurProject.LightingEffects.FirstOrDefault(e => e.MCUeffectMode == Projects.CurProject.DefaultEffect).Speed_max;
            slider_ledspeed.Minimum = Projects.CurProject.LightingEffects.FirstOrDefault(e => e.MCUeffectMode == Projects.CurProject.DefaultEffect).Speed_min;
            slider_ledspeed.Value = Projects.CurProject.LightingEffects.FirstOrDefault(e => e.MCUeffectMode == Projects.CurProject.DefaultEffect).Speed_default;

            ledeffect_apply(-1);

            for (int j = 0; j < Projects.CurProject.StaticLEDmount; j++)
            {
                ((Image)this.FindName("StaticAddbtn_" + Projects.CurProject.Name + "_" + j.ToString())).Visibility = Visibility.Visible;
            }

            for (int i = 1; i <= 5; i++)
            {
                ((RadioButton)this.FindName("radiobtn_profile_" + i)).IsChecked = false;
            }
        }

        /// <summary>
        /// Places the reset hint the same way as the save hint.
        /// </summary>
        private void btn_resetAll_MouseEnter(object sender, MouseEventArgs e)
        {
            Point p = ((Button)sender).TransformToAncestor(this).Transform(new Point(0, 0));
            popup_toast_ResetAllBtn.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            popup_toast_ResetAllBtn.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            var right = ActualWidth - p.X + 2d;
            popup_toast_ResetAllBtn.Margin = new Thickness(0, p.Y - 2d, right, 0);
            popup_toast_ResetAllBtn.IsEnabled = true;
            popup_toast_Profile.IsEnabled = false;
        }
        private void btn_resetAll_MouseLeave(object sender, MouseEventArgs e)
        {
            popup_toast_ResetAllBtn.IsEnabled = false;
        }

        /// <summary>
        /// Passing a null key to WritePrivateProfileStringW deletes the whole section. The slot
        /// number is the section name's last character, so "…3" unchecks and disables radio button
        /// 3.
        /// </summary>
        private void popup_toast_Profile_DeleteProfile_Click(object sender, EventArgs e)
        {
            Dll_Win.WritePrivateProfileStringW(targetprofile, null, null, GlobalData.INIpath);//Erase all data

            popup_toast_Profile.IsEnabled = false;

            int lastChar = Convert.ToInt16(targetprofile.Substring(targetprofile.Length - 1));
            ((RadioButton)this.FindName("radiobtn_profile_" + lastChar)).IsChecked = false;
            ((RadioButton)this.FindName("radiobtn_profile_" + lastChar)).IsEnabled = false;
        }

        /// <summary>
        /// Disables every slot whose section has no saved profile name, so only saved slots can be
        /// loaded.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            for (int i = 1; i <= 5; i++)
            {
                targetprofile = Projects.CurProject.Catalog + "Lighting" + Projects.CurProject.ID + i;
                try
                {
                    Dll_Win.GetPrivateProfileStringW(targetprofile, "customizedProfileName", "", Variables.tempStr, 255, GlobalData.INIpath);
                    if (Variables.tempStr.Length == 0)
                    {
                        ((RadioButton)this.FindName("radiobtn_profile_" + i)).IsEnabled = false;
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Pairs display text with a numeric value; ToString returns the text, which list controls
        /// show as the item's label.
        /// </summary>
        private class ComboboxItem
        {
            public ComboboxItem(string text, byte value)
            {
                Value = value;
                Text = text;
            }
            public string Text { get; set; }
            public int Value { get; set; }
            public override string ToString()
            {
                return Text;
            }
        }
    }
}
