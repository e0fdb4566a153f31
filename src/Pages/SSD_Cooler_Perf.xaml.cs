/*
 * Drives a fan-control page for an SSD cooler over HID feature reports. The constructor reads the
 * firmware version (0x01), the fan mode (0x05) and, in manual mode, the seven-point curve (0x07),
 * and a one-second timer polls temperature and fan speed (0x04) into bars, ECG traces and min/max
 * labels. Every mode change assigns fanstatus and calls switch_FANstatus, which restyles the page
 * and writes the mode to the device. The manual curve is five draggable dots whose centres, kept
 * in points, are clamped between neighbours while dragging; on release ExportPolylineToArray
 * samples the polyline into fanDuty and tuningTemPoint, which are then sent. Five profile slots
 * persist the mode and curve in INI sections.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;

using VelocityX.Class;
using VelocityX.Controls;
using VelocityX.Model;

namespace VelocityX.Pages
{
    /// <summary>
    /// SSD_Cooler_Perf.xaml 的互動邏輯
    /// </summary>
    public partial class SSD_Cooler_Perf : UserControl
    {
        /// <summary>
        /// Current fan mode: 0 auto, 1 full speed, 2 manual curve. Each mode change assigns it and
        /// then calls switch_FANstatus, which styles the page and writes the mode to the device. It
        /// stays 0 when the constructor's HID reads fail.
        /// </summary>
        private int fanstatus;
        /// <summary>
        /// Hooked up and started in UserControl_Loaded, then detached by Timers_Cleanup, which sets
        /// it to null.
        /// </summary>
        public DispatcherTimer perfTimer = new ();

        /// <summary>
        /// Seven curve points in chart pixels measured from the bottom-left, matching Margin.Left
        /// and Margin.Bottom. Entries 1 to 5 follow Rec_dot1 to Rec_dot5, and entries 0 and 6 pin
        /// the curve to the chart's left and right edges. After AdjustUI_RecDot they hold dot
        /// margins; after DrawTheLinebetweenRectDots they hold dot centres, which the drag clamping
        /// and ExportPolylineToArray expect.
        /// </summary>
        private Point[] points = new Point[7];
        /// <summary>
        /// Corners of the plot area in those bottom-up pixels: X from 26 to 277 spans temperature 0
        /// to 100, and Y from 15 to 264 spans duty 0 to 100.
        /// </summary>
        private Point point_min = new(26, 15);
        private Point point_max = new(277, 264);
        /// <summary>
        /// Pixel-to-percent factors set in the constructor: 100/251 per horizontal pixel and
        /// 100/249 per vertical pixel.
        /// </summary>
        private double scaleX;
        private double scaleY;
        /// <summary>
        /// Fan duty for each whole temperature from 0 to 100. Temperatures from the device, the INI
        /// file or the curve are used directly as indexes, so they must stay within 0 to 100.
        /// </summary>
        private int[] fanDuty = new int[101];
        /// <summary>
        /// The seven temperatures of the (temperature, duty) pairs exchanged with the device.
        /// ExportPolylineToArray makes entries 0 and 6 copies of entries 1 and 5.
        /// </summary>
        private int[] tuningTemPoint = new int[7];

        private bool _fanSpdByRPM = false;
        /// <summary>
        /// In percent mode, the highest RPM seen so far is the 100 % reference. It is reset to 100
        /// when switching to percent.
        /// </summary>
        private int rpmMax = 100;
        private bool _temperatureByF = false;
        /// <summary>
        /// Running extremes shown under the gauges. Each minimum starts above any value its bar can
        /// show, so the first reading replaces it, and the unit toggles reset both.
        /// </summary>
        private int temMax = 0, temMin = 101;
        private int spdMax = 0, spdMin = 17001;

        private readonly MainWindow mainWindowInstance = (MainWindow)System.Windows.Application.Current.MainWindow;

        /// <summary>
        /// Static, so every instance of this page shares one view model. It is the DataContext and
        /// carries the dot fill and stroke brushes that mode switches and dragging change.
        /// </summary>
        public static SSD_Cooler_VM _SSD_Cooler_VM = new SSD_Cooler_VM();

        #region UI Resources
        /// <summary>
        /// Ceilings passed to the ECG visuals with each sample. Perf_TimerTick copies them from the
        /// bars' Maximum before feeding a value.
        /// </summary>
        private int TemperatureStatus_max;
        private int FanSpeedStatus_max;

        /// <summary>
        /// Margins captured at the end of the constructor. switch_FANstatus always offsets from
        /// these, so repeated mode switches move the active label and icon down by 1 only once
        /// instead of accumulating.
        /// </summary>
        private Thickness originalMargin_image_fullspeedICON;
        private Thickness originalMargin_textblock_autospeed;
        private Thickness originalMargin_image_autospeedICON;
        private Thickness originalMargin_textblock_fullspeed;
        #endregion

        /// <summary>
        /// INI section name of the profile last targeted by the toast or load handlers: catalog,
        /// project ID and slot digit concatenated. The delete handler takes the slot from its last
        /// character.
        /// </summary>
        private string targetprofile = "";

        /// <summary>
        /// Write-only: each assignment pushes one sample to the temperature trace, scaled by
        /// TemperatureStatus_max, so that field must be set first.
        /// </summary>
        private int TemperatureStatus
        {
            set => ecgDrawingVisual_CoreTemperature.FeedData(value, this.TemperatureStatus_max);
        }

        /// <summary>
        /// Same as TemperatureStatus for the fan trace, using FanSpeedStatus_max as the ceiling.
        /// </summary>
        private int FanSpeedStatus
        {
            set => ecgDrawingVisual_FanSpeed.FeedData(value, this.FanSpeedStatus_max);
        }

        public SSD_Cooler_Perf()
        {
            this.InitializeComponent();
            this.DataContext = _SSD_Cooler_VM;

            ///計算每dot移動對照到1~100的值
            this.scaleX = (100.0 / (this.point_max.X - this.point_min.X));
            // With the plot area 251 px wide and 249 px high, scaleX is about 0.398 and scaleY
            // about 0.402. A centre 100 px right of point_min.X maps to temperature 39.84, which
            // ExportPolylineToArray truncates to 39.
            this.scaleY = (100.0 / (this.point_max.Y - this.point_min.Y));

            byte[] buffer = new byte[0x08];
            #region get the state of cooler.
            // Bytes 1 to 7 of report 0x01 are printed as two-digit lowercase hex. Bytes 1 to 4
            // form FWVersion, and a dot separates them from bytes 5 to 7, so bytes 01 02 03 04 05
            // 06 07 display as 01020304.050607.
            buffer[0] = 0x01;//command ID
            if (HID.Get_FeatureReport(buffer))
            {
                string FWVersion = "";
                this.textblock_FWversion.Text = "";

                for (int i = 1; i < buffer.Length; i++)
                {
                    this.textblock_FWversion.Text += buffer[i].ToString("x2");
                    if (i == 4)
                    {
                        FWVersion = this.textblock_FWversion.Text;
                        this.textblock_FWversion.Text += ".";
                    }
                }

                //Compare the FWversion by HID to VelocityX.xml 
                //if FWversion == Projects.CurProject.Name 
                //Complete the Text field of the full name.
                //=> return mixed "string" of it.
                if (FWVersion == Projects.CurProject.Name)
                {
                    if (HID.Get_ProductName(out string fullname))
                    {
                        this.textblock_fullname.Text = fullname;
                    }
                }
            }

            // A byte 1 equal to 1 in report 0x05 means full speed. Anything else leads to report
            // 0x07 in a 16-byte buffer, whose byte 1 equal to 1 means manual and otherwise auto.
            // If any of these reads fails, fanstatus stays 0.
            buffer[0] = 0x05;//command ID
            if (HID.Get_FeatureReport(buffer))
            {
                if (buffer[1] == 0x01)//Full speed mode
                {
                    this.fanstatus = 1;
                }
                else
                {
                    buffer = new byte[0x10];
                    buffer[0] = 0x07;//command ID
                    if (HID.Get_FeatureReport(buffer))
                    {
                        if (buffer[1] == 0x01) // manual mode
                        {
                            this.fanstatus = 2;
                            // The 0x07 buffer is read a second time and parsed as seven pairs:
                            // bytes 2 and 3 hold temperature and duty of pair 0, bytes 4 and 5
                            // pair 1, up to bytes 14 and 15 for pair 6. Each duty is stored at
                            // fanDuty[temperature], so a temperature byte must be at most 100 to
                            // index fanDuty.
                            if (HID.Get_FeatureReport(buffer))
                            {
                                for (int i = 2; i < buffer.Length; i += 2)
                                {
                                    // i = 2 gives pair 0 and i = 14 gives pair 6.
                                    int idx = (i / 2) - 1;
                                    this.tuningTemPoint[idx] = buffer[i];
                                    this.fanDuty[this.tuningTemPoint[idx]] = buffer[i + 1];
                                }
                            }

                            /// 這邊的任務是 調整Rec_dot的座標值
                            this.AdjustUI_RecDot();
                        }
                        else
                        {
                            this.fanstatus = 0;
                        }
                    }
                }
            }

            #endregion

            this.originalMargin_image_fullspeedICON = this.image_fullspeedICON.Margin;
            this.originalMargin_textblock_fullspeed = this.textblock_fullspeed.Margin;

            this.originalMargin_image_autospeedICON = this.image_autospeedICON.Margin;
            this.originalMargin_textblock_autospeed = this.textblock_autospeed.Margin;
        }

        /// <summary>
        /// Places dots 1 to 5 from tuningTemPoint and fanDuty.
        /// </summary>
        private void AdjustUI_RecDot()
        {
            // Maps each pair to bottom-up chart pixels and subtracts half a dot, so the value is a
            // margin that centres the dot. Temperature 50 with duty 40 gives X = 125.5 + 26 − w/2
            // and Y = 99.6 + 15 − h/2, where Rec_dot1's Width and Height size every dot. All seven
            // entries are computed, but only 1 to 5 place dots.
            double horUnit = this.point_max.X - this.point_min.X;
            double verUnit = this.point_max.Y - this.point_min.Y;
            for (int i = 0; i < this.points.Length; i++)
            {
                this.points[i].X = (horUnit * this.tuningTemPoint[i] / 100) + this.point_min.X - (this.Rec_dot1.Width / 2);
                this.points[i].Y = (verUnit * this.fanDuty[this.tuningTemPoint[i]] / 100) + this.point_min.Y - (this.Rec_dot1.Height / 2);
            }

            this.Rec_dot1.Margin = new Thickness(this.points[1].X, 0, 0, this.points[1].Y);
            this.Rec_dot2.Margin = new Thickness(this.points[2].X, 0, 0, this.points[2].Y);
            this.Rec_dot3.Margin = new Thickness(this.points[3].X, 0, 0, this.points[3].Y);
            this.Rec_dot4.Margin = new Thickness(this.points[4].X, 0, 0, this.points[4].Y);
            this.Rec_dot5.Margin = new Thickness(this.points[5].X, 0, 0, this.points[5].Y);
        }

        /// <summary>
        /// Runs once a second on the UI thread. It reads report 0x04, updates both bars, then feeds
        /// the ECG traces and the min/max labels. When the read fails, the bars keep their last
        /// values and the second half repeats them.
        /// </summary>
        private void Perf_TimerTick(object sender, EventArgs e)
        {
            byte[] buffer = new byte[0x08];
            #region Get Temperature and FanSpeed
            buffer[0] = 0x04;//command ID
            if (HID.Get_FeatureReport(buffer))
            {
                // Byte 1 is the temperature in °C. The °F formula uses integer arithmetic, so 37
                // gives 333/5 = 66, plus 32 = 98.
                if (!_temperatureByF)
                    this.ProgressBar_TemperatureStatus.Value = buffer[1];
                else
                    this.ProgressBar_TemperatureStatus.Value = buffer[1] * 9 / 5 + 32;

                // Bytes 2 and 3 are a big-endian 16-bit speed. Bytes 0x04 and 0xD2 build the hex
                // string "04D2", which parses to 1234, the same as byte2 * 256 + byte3.
                int rpm = int.Parse(buffer[2].ToString("X2") + buffer[3].ToString("X2"), System.Globalization.NumberStyles.HexNumber);
                // In RPM mode the bar's Maximum grows with the RPM. In percent mode the bar stays
                // at 100 and the percentage is relative to the highest RPM seen since the last
                // toggle to percent (rpmMax). With rpmMax at 3000, 1234 RPM shows ceil(41.13) = 42.
                if (this._fanSpdByRPM && rpm > this.ProgressBar_FANspeedStatus.Maximum)
                {
                    this.ProgressBar_FANspeedStatus.Maximum = rpm;
                }
                if (rpm > this.rpmMax)
                    this.rpmMax = rpm;

                if (!_fanSpdByRPM)
                    this.ProgressBar_FANspeedStatus.Value = Math.Ceiling(rpm * 100.0 / this.rpmMax);
                else
                    this.ProgressBar_FANspeedStatus.Value = rpm;

            }
            #endregion
            #region Updating UI
            // Maximum is copied before the value is set, because the TemperatureStatus setter
            // reads TemperatureStatus_max when feeding the trace.
            this.TemperatureStatus_max = (int)this.ProgressBar_TemperatureStatus.Maximum;
            this.TemperatureStatus = (int)this.ProgressBar_TemperatureStatus.Value;
            if (this.temMax < this.ProgressBar_TemperatureStatus.Value)
                this.temMax = (int)this.ProgressBar_TemperatureStatus.Value;
            if (this.temMin > this.ProgressBar_TemperatureStatus.Value)
                this.temMin = (int)this.ProgressBar_TemperatureStatus.Value;
            this.textblock_tempMax.Text = this.temMax.ToString();
            this.textblock_tempMin.Text = this.temMin.ToString();

            // Same order for the fan trace. The ceiling is 100 in percent mode; in RPM mode it is
            // the bar's Maximum, which starts at 15000 and rises with faster readings.
            this.FanSpeedStatus_max = (int)this.ProgressBar_FANspeedStatus.Maximum;
            this.FanSpeedStatus = (int)this.ProgressBar_FANspeedStatus.Value;
            if (this.spdMax < this.ProgressBar_FANspeedStatus.Value)
                this.spdMax = (int)this.ProgressBar_FANspeedStatus.Value;
            if (this.spdMin > this.ProgressBar_FANspeedStatus.Value)
                this.spdMin = (int)this.ProgressBar_FANspeedStatus.Value;
            this.textblock_fanMax.Text = this.spdMax.ToString();
            this.textblock_fanMin.Text = this.spdMin.ToString();
            #endregion
        }

        /// <summary>
        /// Stops the timer and detaches the handler so ticks no longer reach this page after
        /// unload. perfTimer is null afterwards.
        /// </summary>
        public void Timers_Cleanup()
        {
            // The null check turns a second call, such as one from Unloaded after an explicit
            // cleanup, into a no-op.
            if (this.perfTimer != null)
            {
                this.perfTimer.Stop();
                this.perfTimer.Tick -= Perf_TimerTick;
                this.perfTimer = null;
            }
        }

        #region Switch Auto/Manual/FullSpeed
        private void path_autospeedArea_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover only highlights the auto button while its selection image is hidden at opacity
            // 0, which switch_FANstatus arranges in the full-speed and manual modes.
            if (this.image_autospeed.Opacity == 0)
            {
                this.image_autospeedICON.Style = (Style)this.FindResource("icon_fan_auto_speed_hover");
                this.textblock_autospeed.Foreground = (Brush)this.FindResource("content-btn-hover");//"#15B97A"
            }
        }

        private void path_autospeedArea_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving restores the off look unless auto is the active mode, which keeps the on
            // style set by switch_FANstatus.
            if (this.fanstatus != 0)
            {
                this.image_autospeedICON.Style = (Style)this.FindResource("icon_fan_auto_speed_off");
                this.textblock_autospeed.Foreground = (Brush)this.FindResource("content-image-disabled");//"#595959"
            }
        }

        private void path_fullspeedArea_MouseEnter(object sender, MouseEventArgs e)
        {
            // Same rule as the auto area, applied to the full-speed button and image_fullspeed.
            if (this.image_fullspeed.Opacity == 0)
            {
                this.image_fullspeedICON.Style = (Style)this.FindResource("icon_fan_full_speed_hover");
                this.textblock_fullspeed.Foreground = (Brush)this.FindResource("content-btn-hover");//"#15B97A"
            }
        }

        private void path_fullspeedArea_MouseLeave(object sender, MouseEventArgs e)
        {
            if (this.fanstatus != 1)
            {
                this.image_fullspeedICON.Style = (Style)this.FindResource("icon_fan_full_speed_off");
                this.textblock_fullspeed.Foreground = (Brush)this.FindResource("content-image-disabled");//"#595959"
            }
        }

        /// <summary>
        /// Applies fanstatus to both the page and the device. It fades in the active selection
        /// image, sets icon styles and label colours, sets the dot brushes, redraws the curve
        /// (greyed unless manual) and sends a feature report. Each call also refreshes points to
        /// dot centres through DrawTheLinebetweenRectDots. Callers assign fanstatus first; values
        /// outside 0 to 2 do nothing.
        /// </summary>
        public void switch_FANstatus()
        {
            // These 0.1 s animations fade the auto and full-speed images, while image_manualspeed
            // is set directly without animation.
            DoubleAnimation fadeInAnimation = new DoubleAnimation { To = 1, Duration = TimeSpan.FromSeconds(0.1) };//可视
            DoubleAnimation fadeOutAnimation = new DoubleAnimation { To = 0, Duration = TimeSpan.FromSeconds(0.1) };//不可视
            Thickness margin;
            byte[] buffer = new byte[0x08];
            switch (this.fanstatus)
            {
                case 0:// auto speed
                    this.image_autospeed.BeginAnimation(UIElement.OpacityProperty, fadeInAnimation);
                    this.image_fullspeedICON.Style = (Style)this.FindResource("icon_fan_full_speed_off");
                    this.image_autospeedICON.Style = (Style)this.FindResource("icon_fan_auto_speed_on");
                    this.textblock_autospeed.Foreground = (Brush)this.FindResource("content-image-enabled");//"#EFEFEF"
                    this.textblock_fullspeed.Foreground = (Brush)this.FindResource("content-image-disabled");//"#595959"

                    this.image_fullspeed.BeginAnimation(UIElement.OpacityProperty, fadeOutAnimation);
                    this.image_manualspeed.Opacity = 0;
                    _SSD_Cooler_VM.Rec_Dot_Color = (Brush)this.FindResource("recdot-disable");
                    _SSD_Cooler_VM.Rec_Dot_Stroke_Color = (Brush)this.FindResource("recdot-disable");
                    this.DrawTheLinebetweenRectDots(new Pen((Brush)this.FindResource("recdot-disable-connectingline"), 1.5));

                    // The active label and icon are placed 1 below their captured originals, and
                    // the other pair is restored to its originals.
                    margin = this.originalMargin_image_autospeedICON;
                    margin.Top += 1;
                    this.image_autospeedICON.Margin = margin;
                    margin = this.originalMargin_textblock_autospeed;
                    margin.Top += 1;
                    this.textblock_autospeed.Margin = margin;

                    this.image_fullspeedICON.Margin = this.originalMargin_image_fullspeedICON;
                    this.textblock_fullspeed.Margin = this.originalMargin_textblock_fullspeed;

                    // Auto writes report 0x05 with byte 1 = 0 and the remaining bytes zero.
                    buffer[0] = 0x05;
                    buffer[1] = 0x00;
                    HID.Set_FeatureReport(buffer);
                    break;
                case 1:// full speed
                    this.image_fullspeed.BeginAnimation(UIElement.OpacityProperty, fadeInAnimation);
                    this.image_fullspeedICON.Style = (Style)this.FindResource("icon_fan_full_speed_on");
                    this.image_autospeedICON.Style = (Style)this.FindResource("icon_fan_auto_speed_off");
                    this.textblock_autospeed.Foreground = (Brush)this.FindResource("content-image-disabled");//"#595959"
                    this.textblock_fullspeed.Foreground = (Brush)this.FindResource("content-image-enabled");//"#EFEFEF"

                    this.image_autospeed.BeginAnimation(UIElement.OpacityProperty, fadeOutAnimation);
                    this.image_manualspeed.Opacity = 0;
                    _SSD_Cooler_VM.Rec_Dot_Color = (Brush)this.FindResource("recdot-disable");
                    _SSD_Cooler_VM.Rec_Dot_Stroke_Color = (Brush)this.FindResource("recdot-disable");
                    this.DrawTheLinebetweenRectDots(new Pen((Brush)this.FindResource("recdot-disable-connectingline"), 1.5));

                    margin = this.originalMargin_image_fullspeedICON;
                    margin.Top += 1;
                    this.image_fullspeedICON.Margin = margin;
                    margin = this.originalMargin_textblock_fullspeed;
                    margin.Top += 1;
                    this.textblock_fullspeed.Margin = margin;

                    this.image_autospeedICON.Margin = this.originalMargin_image_autospeedICON;
                    this.textblock_autospeed.Margin = this.originalMargin_textblock_autospeed;

                    // Full speed writes report 0x05 with byte 1 = 1 and bytes 2 and 3 both 100.
                    buffer[0] = 0x05;
                    buffer[1] = 0x01;
                    buffer[2] = 100;
                    buffer[3] = 100;
                    HID.Set_FeatureReport(buffer);
                    break;
                case 2:// manual
                    this.image_fullspeedICON.Style = (Style)this.FindResource("icon_fan_full_speed_off");
                    this.image_autospeedICON.Style = (Style)this.FindResource("icon_fan_auto_speed_off");
                    this.textblock_autospeed.Foreground = this.textblock_fullspeed.Foreground = (Brush)this.FindResource("content-image-disabled");//"#595959"

                    this.image_autospeed.BeginAnimation(UIElement.OpacityProperty, fadeOutAnimation);
                    this.image_fullspeed.BeginAnimation(UIElement.OpacityProperty, fadeOutAnimation);
                    this.image_manualspeed.Opacity = 1;
                    _SSD_Cooler_VM.Rec_Dot_Color = (Brush)this.FindResource("recdot-enable");
                    _SSD_Cooler_VM.Rec_Dot_Stroke_Color = (Brush)this.FindResource("recdot-enable");
                    this.DrawTheLinebetweenRectDots(new Pen((Brush)this.FindResource("recdot-enable-connectingline"), 1.5));

                    //write the rec dot point to HW
                    byte[] tmp = new byte[0x10];
                    // The manual report mirrors the layout read in the constructor: 0x07, then 1,
                    // then seven pairs in bytes 2 to 15, each a tuningTemPoint entry and the
                    // fanDuty at that temperature. Convert.ToByte throws OverflowException for
                    // values outside 0 to 255, and nothing here catches it.
                    tmp[0] = 0x07;
                    tmp[1] = 0x01;
                    for (int i = 2; i < 0x10; i += 2)
                    {
                        int idx = (i / 2) - 1;
                        tmp[i] = Convert.ToByte(this.tuningTemPoint[idx]);
                        tmp[i + 1] = Convert.ToByte(this.fanDuty[this.tuningTemPoint[idx]]);
                    }
                    HID.Set_FeatureReport(tmp);
                    break;
            }
        }

        private void path_fullspeedArea_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the already active mode does nothing, so no repeated report is sent.
            // Otherwise the handler switches modes and sets the Statics flag.
            if (this.fanstatus != 1)
            {
                this.fanstatus = 1;
                this.switch_FANstatus();
                Model.Statics.Has_SSDcooler_LightingPage_EverBeenOpened = true;
            }
        }

        private void path_autospeedArea_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.fanstatus != 0)
            {
                this.fanstatus = 0;
                this.switch_FANstatus();
                Model.Statics.Has_SSDcooler_LightingPage_EverBeenOpened = true;
            }
        }
        #endregion

        #region Mouse Actions and Animations of Dot and curve.
        private void Rec_dot_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The dot index is the last character of the sender's name, so this works only for
            // single-digit names Rec_dot1 to Rec_dot5. Capturing the mouse keeps MouseMove and
            // MouseUp arriving at the dot when the cursor leaves its small rectangle.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                int idx = Convert.ToInt16(((Rectangle)sender).Name[^1..]);
                Rectangle temp = (Rectangle)this.FindName("Rec_dot" + idx.ToString());
                temp.CaptureMouse();
            }
        }

        private void Rec_dot_MouseMove(object sender, MouseEventArgs e)
        {
            // The cursor is taken relative to grid_chart and flipped to a bottom-up Y using the
            // chart background's height, matching Margin.Bottom. The redraw after moving refreshes
            // points, so the next move clamps against current neighbours.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                int idx = Convert.ToInt16(((Rectangle)sender).Name[^1..]);
                Point pos = e.GetPosition(this.grid_chart);
                pos.Y = this.border_chartBackground.Height - pos.Y;
                this.Set_RecDotToNewCoordinate(idx, pos);
                this.DrawTheLinebetweenRectDots(new Pen((Brush)Application.Current.FindResource("recdot-enable-connectingline"), 1.5));
            }
        }

        private void Rec_dot_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Every button-up on a dot releases capture and commits. The curve is converted into
            // the tables and manual mode is applied, which sends the curve to the device once per
            // release rather than on every move.
            int idx = Convert.ToInt16(((Rectangle)sender).Name[^1..]);
            Rectangle temp = (Rectangle)this.FindName("Rec_dot" + idx.ToString());

            if (temp.IsMouseCaptured)
                temp.ReleaseMouseCapture();

            this.rec_dot_commonMethod();
            Model.Statics.Has_SSDcooler_LightingPage_EverBeenOpened = true;
        }

        /// <summary>
        /// Moves one dot so its centre follows the cursor but stays within limits set by its
        /// neighbours' centres in points. Horizontally the centre stays at least one dot width from
        /// each neighbour. Vertically it stays between the neighbours' heights, so duty never falls
        /// as temperature rises. Dots take the enabled colour first.
        /// </summary>
        private void Set_RecDotToNewCoordinate(int _idx, Point pos)
        {
            _SSD_Cooler_VM.Rec_Dot_Color = (Brush)this.FindResource("recdot-enable");
            _SSD_Cooler_VM.Rec_Dot_Stroke_Color = (Brush)this.FindResource("recdot-enable");

            double left_pos = pos.X;
            double down_pos = pos.Y;
            Point dot_temp = default;
            // The shared rule applies to dots 1 to 4. Dot 1 then recomputes with the chart's
            // lower-left corner as its left and lower limit. Dot 5 skips this block and uses the
            // upper-right corner as its right and upper limit.
            if (_idx < this.points.Length - 2 && _idx > 0)
            {
                // Take a left neighbour centre at 100, a right neighbour centre at 160 and dot
                // width w. A cursor at 95 sets the margin to 100 + 0.5w, putting the centre at 100
                // + w. A cursor at 158 puts the centre at 160 − w, and a cursor in between centres
                // the dot on the cursor.
                if (left_pos < this.points[_idx - 1].X + this.Rec_dot1.Width)
                {
                    dot_temp = new Point(this.points[_idx - 1].X + (this.Rec_dot1.Width * 0.5), this.points[_idx].Y);
                }
                else if (this.points[_idx + 1].X - this.Rec_dot1.Width < left_pos)
                {
                    dot_temp = new Point(this.points[_idx + 1].X - (this.Rec_dot1.Width * 1.5), this.points[_idx].Y);
                }
                else
                {
                    dot_temp = new Point(left_pos - (this.Rec_dot1.Width / 2), this.points[_idx].Y);
                }

                // The vertical limits are the neighbours' centre heights themselves, with no
                // dot-size offset, so a dot may sit level with a neighbour.
                if (down_pos < this.points[_idx - 1].Y)
                {
                    dot_temp = new Point(dot_temp.X, this.points[_idx - 1].Y - (this.Rec_dot1.Height * 0.5));
                }
                else if (this.points[_idx + 1].Y < down_pos)
                {
                    dot_temp = new Point(dot_temp.X, this.points[_idx + 1].Y - (this.Rec_dot1.Height * 0.5));
                }
                else
                {
                    dot_temp = new Point(dot_temp.X, down_pos - (this.Rec_dot1.Height / 2));
                }
            }
            switch (_idx)
            {
                case 1:
                    {
                        // Dot 1 can reach the plot corner point_min itself, which is temperature 0
                        // and duty 0.
                        if (left_pos < this.point_min.X)
                        {
                            dot_temp = new Point(this.point_min.X - (this.Rec_dot1.Width * 0.5), this.points[_idx].Y);
                        }
                        else if (this.points[_idx + 1].X - this.Rec_dot1.Width < left_pos)
                        {
                            dot_temp = new Point(this.points[_idx + 1].X - (this.Rec_dot1.Width * 1.5), this.points[_idx].Y);
                        }
                        else
                        {
                            dot_temp = new Point(left_pos - (this.Rec_dot1.Width / 2), this.points[_idx].Y);
                        }

                        if (down_pos < this.point_min.Y)
                        {
                            dot_temp = new Point(dot_temp.X, this.point_min.Y - (this.Rec_dot1.Height * 0.5));
                        }
                        else if (this.points[_idx + 1].Y < down_pos)
                        {
                            dot_temp = new Point(dot_temp.X, this.points[_idx + 1].Y - (this.Rec_dot1.Height * 0.5));
                        }
                        else
                        {
                            dot_temp = new Point(dot_temp.X, down_pos - (this.Rec_dot1.Height / 2));
                        }

                        this.Rec_dot1.Margin = new Thickness(dot_temp.X, 0, 0, dot_temp.Y);
                        break;
                    }
                case 2:
                    this.Rec_dot2.Margin = new Thickness(dot_temp.X, 0, 0, dot_temp.Y);
                    break;
                case 3:
                    this.Rec_dot3.Margin = new Thickness(dot_temp.X, 0, 0, dot_temp.Y);
                    break;
                case 4:
                    this.Rec_dot4.Margin = new Thickness(dot_temp.X, 0, 0, dot_temp.Y);
                    break;
                case 5:
                    {
                        // Dot 5 can reach point_max on the right and top, which is temperature 100
                        // and duty 100.
                        if (left_pos < this.points[_idx - 1].X + this.Rec_dot1.Width)
                        {
                            dot_temp = new Point(this.points[_idx - 1].X + (this.Rec_dot1.Width * 0.5), this.points[_idx].Y);
                        }
                        else if (this.point_max.X < left_pos)
                        {
                            dot_temp = new Point(this.point_max.X - (this.Rec_dot1.Width / 2), this.points[_idx].Y);
                        }
                        else
                        {
                            dot_temp = new Point(left_pos - (this.Rec_dot1.Width / 2), this.points[_idx].Y);
                        }

                        if (down_pos < this.points[_idx - 1].Y)
                        {
                            dot_temp = new Point(dot_temp.X, this.points[_idx - 1].Y - (this.Rec_dot1.Height * 0.5));
                        }
                        else if (this.point_max.Y < down_pos)
                        {
                            dot_temp = new Point(dot_temp.X, this.point_max.Y - (this.Rec_dot1.Height * 0.5));
                        }
                        else
                        {
                            dot_temp = new Point(dot_temp.X, down_pos - (this.Rec_dot1.Height / 2));
                        }

                        this.Rec_dot5.Margin = new Thickness(dot_temp.X, 0, 0, dot_temp.Y);
                        break;
                    }
            }
        }

        public void DrawTheLinebetweenRectDots(Pen _pen)
        {
            // x , y
            this.points[0].X = this.point_min.X;
            // Rebuilds points as dot centres from the current margins and adds flat end segments:
            // one at dot 1's height from the left edge, one at dot 5's height to the right edge.
            // The polyline draw is queued on the dispatcher and passes the points array as it
            // stands when the queued action runs.
            this.points[0].Y = this.Rec_dot1.Margin.Bottom + (this.Rec_dot1.Height / 2);
            this.points[1].X = this.Rec_dot1.Margin.Left + (this.Rec_dot1.Width / 2);
            this.points[1].Y = this.Rec_dot1.Margin.Bottom + (this.Rec_dot1.Height / 2);
            this.points[2].X = this.Rec_dot2.Margin.Left + (this.Rec_dot1.Width / 2);
            this.points[2].Y = this.Rec_dot2.Margin.Bottom + (this.Rec_dot1.Height / 2);
            this.points[3].X = this.Rec_dot3.Margin.Left + (this.Rec_dot1.Width / 2);
            this.points[3].Y = this.Rec_dot3.Margin.Bottom + (this.Rec_dot1.Height / 2);
            this.points[4].X = this.Rec_dot4.Margin.Left + (this.Rec_dot1.Width / 2);
            this.points[4].Y = this.Rec_dot4.Margin.Bottom + (this.Rec_dot1.Height / 2);
            this.points[5].X = this.Rec_dot5.Margin.Left + (this.Rec_dot1.Width / 2);
            this.points[5].Y = this.Rec_dot5.Margin.Bottom + (this.Rec_dot1.Height / 2);
            this.points[6].X = this.point_max.X;
            this.points[6].Y = this.Rec_dot5.Margin.Bottom + (this.Rec_dot1.Height / 2);

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.DrawingPolyLine.DrawLine(this.points, (int)this.border_chartBackground.Height, _pen);
            }));
        }

        private void rec_dot_commonMethod()
        {
            // Calling switch_FANstatus with fanstatus 2 sends the exported curve, even when manual
            // mode was already active.
            this.ExportPolylineToArray();

            this.fanstatus = 2;
            this.switch_FANstatus();
        }

        private void ExportPolylineToArray()
        {
            // Samples the polyline at every whole temperature. For each of the six segments, the
            // start and end temperatures are the truncated percent X values. The two ends take
            // their own rounded duty, and the temperatures in between are linear from the start
            // using delta, the slope in chart pixels. A temperature shared by two segments is
            // written twice with the same value.
            for (int i = 0; i < this.points.Length - 1; i++)
            {
                // When dot 1 sits on the left edge or dot 5 on the right edge, that end segment
                // has zero width and delta is NaN or infinite. The loop then runs for a single x
                // that takes the first branch, so delta is not used.
                double delta = (this.points[i + 1].Y - this.points[i].Y) / (this.points[i + 1].X - this.points[i].X);
                this.tuningTemPoint[i] = (int)((this.points[i].X - this.point_min.X) * this.scaleX);
                for (int x = (int)((this.points[i].X - this.point_min.X) * this.scaleX); x <= (int)((this.points[i + 1].X - this.point_min.X) * this.scaleX); x++)
                {
                    if (x == (int)((this.points[i].X - this.point_min.X) * this.scaleX))
                    {
                        // Example with centres (126, 115) and (176, 165): delta is 1 and the range
                        // runs from 39 (from 39.84) to 59 (from 59.76). fanDuty[39] = round(40.16)
                        // = 40, fanDuty[59] = round(60.24) = 60, and fanDuty[50] = round((50 −
                        // 39.84) · 1 + 40.16) = 50.
                        this.fanDuty[x] = (int)Math.Round((this.points[i].Y - this.point_min.Y) * this.scaleY);
                    }
                    else if (x == (int)((this.points[i + 1].X - this.point_min.X) * this.scaleX))
                    {
                        this.fanDuty[x] = (int)Math.Round((this.points[i + 1].Y - this.point_min.Y) * this.scaleY);
                    }
                    else if (delta == 0)
                    {
                        // On a flat segment every inner temperature takes the end duty, which
                        // equals the start duty.
                        this.fanDuty[x] = (int)Math.Round((this.points[i + 1].Y - this.point_min.Y) * this.scaleY);
                    }
                    else
                    {
                        this.fanDuty[x] = (int)Math.Round(((x - (this.points[i].X - this.point_min.X) * this.scaleX) * delta) + ((this.points[i].Y - this.point_min.Y) * this.scaleY));
                    }
                }
            }

            // The loop leaves entry 0 at temperature 0 (the left edge) and never sets entry 6.
            // Copying dot 1's and dot 5's temperatures there makes pair 0 equal pair 1 and pair 6
            // equal pair 5.
            this.tuningTemPoint[0] = this.tuningTemPoint[1];
            this.tuningTemPoint[6] = this.tuningTemPoint[5];
        }
        #endregion

        private void textblock_fanspeedstatus_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A right-click on the speed readout toggles between RPM and percent.
            if (e.RightButton == MouseButtonState.Pressed)
            {
                this.rpm2percentORpercent2rpm();
            }
        }

        private void rpm2percentORpercent2rpm()
        {
            // Flipping units resets the shown extremes, so the min/max labels never mix units.
            // Switching to percent fixes the bar at 100 and restarts rpmMax at 100; switching to
            // RPM sets Maximum to 15000 and keeps rpmMax. UserControl_Loaded calls this once while
            // _fanSpdByRPM is false, so the page starts in RPM.
            if (this._fanSpdByRPM)
            {
                this._fanSpdByRPM = false;
                this.ProgressBar_FANspeedStatus.Maximum = 100;
                this.rpmMax = 100;
                this.spdMax = 0;
                this.spdMin = 101;
                this.textblock_fanspeedunit.Text = "%";
            }
            else
            {
                this._fanSpdByRPM = true;
                this.ProgressBar_FANspeedStatus.Maximum = 15000;
                this.spdMax = 0;
                this.spdMin = 17001;
                this.textblock_fanspeedunit.Text = "RPM";
            }
        }

        private void textblock_temperaturestatus_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A right-click toggles between °C and °F. The bar's Maximum becomes 100 or 212, and
            // the extremes restart with a minimum one above that maximum.
            if (e.RightButton == MouseButtonState.Pressed)
            {
                if (this._temperatureByF)
                {
                    this._temperatureByF = false;
                    this.ProgressBar_TemperatureStatus.Maximum = 100;
                    this.temMax = 0;
                    this.temMin = 101;
                    this.textblock_temperatureunit.Text = "°C";
                }
                else
                {
                    this._temperatureByF = true;
                    this.ProgressBar_TemperatureStatus.Maximum = 212;
                    this.temMax = 0;
                    this.temMin = 213;
                    this.textblock_temperatureunit.Text = "°F";

                }
            }
        }

        private void ProfileSaveSelector_Save_Click(object sender, CustomEventArgs e)
        {
            // Saves the current mode under slot e.ProfileID. The slot's radio button is enabled
            // and checked, and its INI section gets the name and Fanstatus, plus fullspeed=true
            // for mode 1 or the curve for mode 2; auto saves only these two keys. Any exception,
            // such as a null result from FindName, ends the save silently.
            this.popup_saveSelector.IsOpen = false;

            try
            {
                ((RadioButton)this.FindName("radiobtn_profile_" + e.ProfileID)).IsEnabled = true;
                ((RadioButton)this.FindName("radiobtn_profile_" + e.ProfileID)).IsChecked = true;

                string profile = Projects.CurProject.Catalog + Projects.CurProject.ID + e.ProfileID;
                Dll_Win.WritePrivateProfileStringW(profile, "customizedProfileName", e.CustomizedProfileName, GlobalData.INIpath);
                Dll_Win.WritePrivateProfileStringW(profile, "Fanstatus", this.fanstatus.ToString(), GlobalData.INIpath);
                switch (this.fanstatus)
                {
                    case 1:
                        {
                            Dll_Win.WritePrivateProfileStringW(profile, "fullspeed", "true", GlobalData.INIpath);
                            break;
                        }
                    case 2:
                        {
                            // The curve is stored as keys tuningTemPoint0 to tuningTemPoint6, plus
                            // one fanDuty key per temperature, such as fanDuty39=40. Pairs 0 and
                            // 1, and pairs 5 and 6, share a temperature, so their fanDuty key is
                            // written twice with the same value.
                            for (int i = 0; i < this.tuningTemPoint.Length; i++)
                            {
                                Dll_Win.WritePrivateProfileStringW(profile, "tuningTemPoint" + i.ToString(), this.tuningTemPoint[i].ToString(), GlobalData.INIpath);
                                Dll_Win.WritePrivateProfileStringW(profile, "fanDuty" + this.tuningTemPoint[i].ToString(), this.fanDuty[this.tuningTemPoint[i]].ToString(), GlobalData.INIpath);
                            }
                            break;
                        }
                }
            }
            catch
            {
                ;
            }
        }

        /// <summary>
        /// 提供保存Setting 按鈕，用來關閉 popup_saveSelector
        /// </summary>
        private void ProfileSaveSelector_Cancel_Click(object sender, EventArgs e)
        {
            this.popup_saveSelector.IsOpen = false;
        }

        #region Click Tabs
        // Show the profile toast with its Delete button when the mouse enters
        private void radiobtn_profile_MouseEnter(object sender, MouseEventArgs e)
        {
            // The slot number is the text after the last underscore in the button name, so
            // radiobtn_profile_3 gives 3.
            int lastLoc = ((RadioButton)sender).Name.LastIndexOf("_");
            int idx = Convert.ToInt16(((RadioButton)sender).Name[(lastLoc + 1)..]);
            // targetprofile is set here and read by the delete handler, so it acts on the last
            // profile the mouse entered; radiobtn_profile_Click sets it from its sender.
            this.targetprofile = Projects.CurProject.Catalog + Projects.CurProject.ID + idx.ToString();
            try
            {
                // GetPrivateProfileStringW fills the shared Variables.tempStr buffer, up to 255
                // characters, with an empty default. An empty result means the slot has no saved
                // name, and no toast is shown.
                Dll_Win.GetPrivateProfileStringW(this.targetprofile, "customizedProfileName", "", Variables.tempStr, 255, GlobalData.INIpath);
                if (Variables.tempStr.ToString() != "")
                {
                    this.popup_toast_Profile.tblock_customizedProfileName.Text = Variables.tempStr.ToString();
                    this.popup_toast_Profile.Show();

                    // The toast is right-aligned with a right margin of ActualWidth − X + 2. Its
                    // right edge therefore sits 2 units left of the button's left edge, level with
                    // the button's top.
                    Point relativePoint = ((RadioButton)sender).TransformToAncestor(this).Transform(new Point(0, 0));
                    this.popup_toast_Profile.HorizontalAlignment = HorizontalAlignment.Right;
                    this.popup_toast_Profile.VerticalAlignment = VerticalAlignment.Top;

                    double ActualWidthRight = this.ActualWidth - relativePoint.X + 2;
                    this.popup_toast_Profile.Margin = new Thickness(0, relativePoint.Y, ActualWidthRight, 0);
                }
            }
            catch
            {
                ;
            }
        }
        private void radiobtn_profile_MouseLeave(object sender, MouseEventArgs e)
        {
            this.popup_toast_Profile.BeginCloseCountdown();
        }

        // Load profile
        private void radiobtn_profile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Loads the clicked button's profile, also when the mouse never entered it.
                int lastLoc = ((RadioButton)sender).Name.LastIndexOf("_");
                this.targetprofile = Projects.CurProject.Catalog + Projects.CurProject.ID + ((RadioButton)sender).Name[(lastLoc + 1)..];
                // Fanstatus "0" or "1" applies that mode to the page and device, and "2" reloads
                // the curve. Any other value, including an empty result for a missing section,
                // leaves the page unchanged.
                Dll_Win.GetPrivateProfileStringW(this.targetprofile, "Fanstatus", "", Variables.tempStr, 255, GlobalData.INIpath);
                if (Variables.tempStr.ToString() == "0") // Auto Speed
                {
                    this.fanstatus = 0;
                    this.switch_FANstatus();
                }
                else if (Variables.tempStr.ToString() == "1") // Full Speed
                {
                    this.fanstatus = 1;
                    this.switch_FANstatus();
                }
                else if (Variables.tempStr.ToString() == "2") // Manual Speed
                {
                    try
                    {
                        // Each pair's duty key is named after the temperature just read, mirroring
                        // the save. A missing or non-numeric value makes Convert.ToInt16 throw,
                        // and the inner catch ends the loop. Pairs read so far are kept, the rest
                        // keep their old values, and the curve is still drawn and sent.
                        for (int i = 0; i < this.tuningTemPoint.Length; i++)
                        {
                            Dll_Win.GetPrivateProfileStringW(this.targetprofile, "tuningTemPoint" + i.ToString(), "", Variables.tempStr, 255, GlobalData.INIpath);
                            this.tuningTemPoint[i] = Convert.ToInt16(Variables.tempStr.ToString());
                            Dll_Win.GetPrivateProfileStringW(this.targetprofile, "fanDuty" + this.tuningTemPoint[i].ToString(), "", Variables.tempStr, 255, GlobalData.INIpath);
                            this.fanDuty[this.tuningTemPoint[i]] = Convert.ToInt16(Variables.tempStr.ToString());
                        }
                    }
                    catch
                    {
                        ;
                    }

                    // AdjustUI_RecDot places the dots from the loaded pairs. switch_FANstatus then
                    // redraws, turning points into centres, and writes those pairs to the device.
                    this.AdjustUI_RecDot();
                    this.fanstatus = 2;
                    this.switch_FANstatus();
                }
                else
                {
                    ;
                }
            }
            catch
            {
                ;
            }
        }
        #endregion

        #region Set Profile and ResetAll

        private void btn_save_Click(object sender, RoutedEventArgs e)
        {
            this.popup_saveSelector.IsOpen = true;
        }
        private void btn_save_MouseEnter(object sender, MouseEventArgs e)
        {
            // Places the save toast right-aligned to end 2 units left of the button and 2 above
            // its top. It then enables the save toast and disables the profile toast.
            Point relativePoint = ((Button)sender).TransformToAncestor(this).Transform(new Point(0, 0));
            this.popup_toast_SaveBtn.HorizontalAlignment = HorizontalAlignment.Right;
            this.popup_toast_SaveBtn.VerticalAlignment = VerticalAlignment.Top;

            double ActualWidthRight = this.ActualWidth - relativePoint.X + 2;
            this.popup_toast_SaveBtn.Margin = new Thickness(0, relativePoint.Y - 2, ActualWidthRight, 0);

            this.popup_toast_SaveBtn.IsEnabled = true;
            this.popup_toast_Profile.IsEnabled = false;
        }
        private void btn_save_MouseLeave(object sender, MouseEventArgs e)
        {
            this.popup_toast_SaveBtn.IsEnabled = false;
        }

        private void btn_resetAll_Click(object sender, RoutedEventArgs e)
        {
            // Reset switches to auto, which sends auto to the device, and unchecks all five
            // profile buttons. The INI file and the curve tables are left as they are.
            this.fanstatus = 0;
            this.switch_FANstatus();

            for (int i = 1; i <= 5; i++)
            {
                ((RadioButton)this.FindName("radiobtn_profile_" + i.ToString())).IsChecked = false;
            }
        }
        private void btn_resetAll_MouseEnter(object sender, MouseEventArgs e)
        {
            // Same placement and enabling as the save toast, applied to the reset toast.
            Point relativePoint = ((Button)sender).TransformToAncestor(this).Transform(new Point(0, 0));
            this.popup_toast_ResetAllBtn.HorizontalAlignment = HorizontalAlignment.Right;
            this.popup_toast_ResetAllBtn.VerticalAlignment = VerticalAlignment.Top;

            double ActualWidthRight = this.ActualWidth - relativePoint.X + 2;
            this.popup_toast_ResetAllBtn.Margin = new Thickness(0, relativePoint.Y - 2, ActualWidthRight, 0);

            this.popup_toast_ResetAllBtn.IsEnabled = true;
            this.popup_toast_Profile.IsEnabled = false;
        }
        private void btn_resetAll_MouseLeave(object sender, MouseEventArgs e)
        {
            this.popup_toast_ResetAllBtn.IsEnabled = false;
        }

        private void popup_toast_Profile_DeleteProfile_Click(object sender, EventArgs e)
        {
            Dll_Win.WritePrivateProfileStringW(this.targetprofile, null, null, GlobalData.INIpath);    //Delete the whole profile section in the ini file.
            this.popup_toast_Profile.IsEnabled = false;

            // The slot digit is the last character of targetprofile. After its section is removed,
            // that slot's button is unchecked and disabled, like an empty slot at load.
            int idx = Convert.ToInt16(this.targetprofile[^1..]);
            ((RadioButton)this.FindName("radiobtn_profile_" + idx.ToString())).IsChecked = false;
            ((RadioButton)this.FindName("radiobtn_profile_" + idx.ToString())).IsEnabled = false;

        }
        #endregion

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Applies the mode read in the constructor to the page and writes it back to the
            // device. Running it first also fills points with dot centres before any drag can
            // clamp against them.
            this.switch_FANstatus();

            //Get Profiles' name of customized
            for (int i = 1; i <= 5; i++)
            {
                // Leaves targetprofile at profile 5 until a profile button is entered or clicked.
                this.targetprofile = Projects.CurProject.Catalog + Projects.CurProject.ID + i.ToString();
                try
                {
                    Dll_Win.GetPrivateProfileStringW(this.targetprofile, "customizedProfileName", "", Variables.tempStr, 255, GlobalData.INIpath);
                    // Length 0 means the slot's section has no customizedProfileName. The button
                    // stays disabled until a save enables it.
                    if (Variables.tempStr.Length == 0)
                    {
                        ((RadioButton)this.FindName("radiobtn_profile_" + i.ToString())).IsEnabled = false;
                    }
                }
                catch
                {
                    ;
                }
            }

            // perfTimer is created with the field, so the handler is added here once per load and
            // removed again in Timers_Cleanup.
            this.perfTimer.Tick += Perf_TimerTick;
            this.perfTimer.Interval = TimeSpan.FromSeconds(1);
            this.perfTimer.Start();

            this.rpm2percentORpercent2rpm();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unloading stops the one-second poll through Timers_Cleanup.
            this.Timers_Cleanup();
        }
    }
}
