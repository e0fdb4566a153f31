/*
 * Polls the selected NVIDIA GPU once per second and shows clocks, temperature, load, fan speed and
 * power in progress bars. When the performance-monitor window is open, it also passes those
 * readings on to that window. The page also switches fan modes, applies clock offsets, runs and
 * polls the driver's overclock scanner, starts and positions an overlay process, and saves or
 * restores numbered profiles in an INI file. UserControl_Loaded picks nv_device_ID, which every
 * driver call uses, reads limits and current settings, restores the last profile, runs
 * Check_OC_OCscan_status and only then starts gpuPerfTimer. UserControl_Unloaded stops the timers
 * through Timers_Cleanup and closes the helper windows. The static points and temperatures arrays
 * are shared with other code: the tick reads temperatures in fan mode 3, and profile loading
 * writes points.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using VelocityX.Class;
using XamlAnimatedGif;

namespace VelocityX.Pages
{
    public partial class GPU_Perf : UserControl
    {
        /// <summary>
        /// Fan-curve points shared across instances because the array is static. Only indexes 1 to
        /// 5 are ever written, saved or loaded here. UserControl_Loaded resets them to fixed
        /// coordinates, and loading a mode-3 profile overwrites them from the INI.
        /// </summary>
        internal static Point[] points = new Point[7];
        /// <summary>
        /// Last cooler level sent in fan mode 3. Starting at -1 makes the first mode-3 tick differ
        /// from any non-negative table entry, so that tick always sends a level.
        /// </summary>
        int previousTemperatureSpeed = -1;
        /// <summary>
        /// Level table indexed directly by the current temperature reading in the tick. Its 101
        /// entries cover readings 0 through 100, so a reading must fall in that range to index it.
        /// </summary>
        internal static int[] temperatures = new int[101];

        /// <summary>
        /// Reads DataContext afresh on every use, so the DataContext must already be a GPU_VM
        /// before any handler here touches the view model.
        /// </summary>
        private GPU_VM gpuVM => (GPU_VM)DataContext;
        public Page NextPage { get; set; }


        /// <summary>
        /// Runs GpuPerfTimerTick on the UI thread. Loaded starts it last; Timers_Cleanup stops it,
        /// or the monitor window's Closed handler does if the page has already unloaded.
        /// </summary>
        private DispatcherTimer gpuPerfTimer = new DispatcherTimer();
        /// <summary>
        /// Polls the scanner every 3 s while a scan runs. OCscan_startbtn_Click attaches its Tick
        /// handler and Timers_Cleanup detaches it.
        /// </summary>
        private DispatcherTimer timer_OCscan = new DispatcherTimer();

        /// <summary>
        /// Return code of the most recent driver call. Each caller overwrites it and checks it
        /// right away, if it checks it at all.
        /// </summary>
        private int result;
        /// <summary>
        /// Device index chosen in UserControl_Loaded. Every NVIDIA call on this page passes it, so
        /// nothing that calls the driver should run before Loaded.
        /// </summary>
        private int nv_device_ID;
        /// <summary>
        /// The open performance-monitor window, or null. Besides receiving data, its presence keeps
        /// gpuPerfTimer running through an unload.
        /// </summary>
        private window_ECG _myECGWindow;
        /// <summary>
        /// True only while the pointer is over the scanner button. Together with
        /// isAnimationComplete, it decides whether a tick restarts the GIF.
        /// </summary>
        private bool enableOCscanAnimation;
        /// <summary>
        /// INI section name of the profile last hovered or checked, or of the last slot probed in
        /// Loaded. The delete handler acts on whatever section this holds.
        /// </summary>
        private string targetprofile;
        /// <summary>
        /// Set by whichever button opened the revert popup. btn_oc_revert_yes_Click does the full
        /// reset only when it is true.
        /// </summary>
        private bool isResetAllbtnClick;
        /// <summary>
        /// Starts true so the first hover can start the animation before any AnimationStarted event
        /// has fired.
        /// </summary>
        private bool isAnimationComplete = true;

        public GPU_Perf()
        {
            // Wires the tick handler and a 1 s interval but does not start the timer;
            // UserControl_Loaded starts it once setup is done.
            InitializeComponent();
            gpuPerfTimer.Tick += GpuPerfTimerTick;
            gpuPerfTimer.Interval = TimeSpan.FromSeconds(1);
        }

        /// <summary>
        /// Each reading is applied only when its driver call returns 0; otherwise that bar keeps
        /// its previous value. Driver clock values are divided by 1000 as unsigned integers, so the
        /// result truncates: 1695999 becomes 1695.
        /// </summary>
        void GpuPerfTimerTick(object sender, EventArgs e)
        {
            if (Dlls_Nvidia.Nvpower_GPU_GetAllClockFrequencies(nv_device_ID, out uint coreClock, out uint memClock, (int)NVpower_GPU_CLOCK_FREQUENCIES_CLOCK_TYPE.NV_GPU_CLOCK_FREQUENCIES_CURRENT_FREQ) == 0)
            {
                ProgressBar_CoreStatus.Value = coreClock / 1000;
                ProgressBar_MemoryStatus.Value = memClock / 1000;
            }

            // The bar's range is reset from the driver's minimum and maximum on every tick, not
            // once at load.
            if (Dlls_Nvidia.Nvpower_GPU_GetThermalSettings(nv_device_ID, out int temperature, out int maxTemperature, out int minTemperature) == 0)
            {
                ProgressBar_TemperatureStatus.Minimum = minTemperature;
                ProgressBar_TemperatureStatus.Maximum = maxTemperature;
                ProgressBar_TemperatureStatus.Value = temperature;
            }
            if (Dlls_Nvidia.Nvpower_GPU_GetDynamicPstatesInfoEx(nv_device_ID, out uint gpuLoad, out uint memLoad) == 0)
            {
                ProgressBar_GPULoading.Value = gpuLoad;
                ProgressBar_MEMLoading.Value = memLoad;
            }
            // Reads cooler 0 first. If that cooler reports a speed of 0, the bar takes cooler 1's
            // speed instead, provided that second call succeeds.
            if (Dlls_Nvidia.Nvpower_GPU_ClientFanCoolersGetStatus(nv_device_ID, 0, out uint fanSpeed, out uint fanMin, out uint fanMax) == 0)
            {
                ProgressBar_FANspeedStatus.Value = fanSpeed;
                if (fanSpeed == 0)
                {
                    if (Dlls_Nvidia.Nvpower_GPU_ClientFanCoolersGetStatus(nv_device_ID, 1, out fanSpeed, out fanMax, out fanMin) == 0)
                    {
                        ProgressBar_FANspeedStatus.Value = fanSpeed;
                    }
                }
            }

            // 生成总功耗数据
            try
            {
                // NVML reports power in milliwatts, so this divides by 1000 to give whole watts,
                // truncated. Model.Statics.NVMLptr is the handle UserControl_Loaded obtained. The
                // empty catch keeps a failing library call from stopping the rest of the tick.
                if (Dlls_Nvidia.nvmlDeviceGetPowerUsage(Model.Statics.NVMLptr, out uint get_power) == 0)
                {
                    ProgressBar_GPUtotalPower.Value = get_power / 1000;
                }
            }
            catch { }

            #region ECG窗口数据
            // The window gets the bars' own values and maxima, so it sees the same truncated
            // numbers and ranges as this page.
            if (_myECGWindow != null)
            {
                _myECGWindow.CoreSpeedStatus_max = (int)ProgressBar_CoreStatus.Maximum;
                _myECGWindow.CoreSpeedStatus = (int)ProgressBar_CoreStatus.Value;
                _myECGWindow.MemSpeedStatus_max = (int)ProgressBar_MemoryStatus.Maximum;
                _myECGWindow.MemSpeedStatus = (int)ProgressBar_MemoryStatus.Value;
                _myECGWindow.CoreUsageStatus_max = (int)ProgressBar_GPULoading.Maximum;
                _myECGWindow.CoreUsageStatus = (int)ProgressBar_GPULoading.Value;
                _myECGWindow.CoreTemperatureStatus_max = (int)ProgressBar_TemperatureStatus.Maximum;
                _myECGWindow.CoreTemperatureStatus = (int)ProgressBar_TemperatureStatus.Value;
                _myECGWindow.FanSpeedStatus_max = (int)ProgressBar_FANspeedStatus.Maximum;
                _myECGWindow.FanSpeedStatus = (int)ProgressBar_FANspeedStatus.Value;
                _myECGWindow.PowerUsageStatus_max = (int)ProgressBar_GPUtotalPower.Maximum;
                _myECGWindow.PowerUsageStatus = (int)ProgressBar_GPUtotalPower.Value;
                _myECGWindow.MEMUsageStatus_max = (int)ProgressBar_MEMLoading.Maximum;
                _myECGWindow.MEMUsageStatus = (int)ProgressBar_MEMLoading.Value;

                // Voltage does not come from a bar. It is read directly from the driver and sent
                // with a fixed maximum.
                result = Dlls_Nvidia.Nvpower_GPU_ClientVoltRailsGetStatus(nv_device_ID, out uint value);
                _myECGWindow.CoreVoltageStatus_max = 1500000;
                _myECGWindow.CoreVoltageStatus = (int)value;
            }
            #endregion

            // In fan mode 3 the table entry for the current temperature becomes the cooler level.
            // A level is sent only when it differs from the last one sent, so a steady temperature
            // causes one driver call rather than one per second.
            if (gpuVM.FanControlMode == 3 && previousTemperatureSpeed != temperatures[temperature])
            {
                result = Dlls_Nvidia.Nvpower_GPU_SetCoolerLevels(nv_device_ID, Convert.ToUInt32(temperatures[temperature]));
                previousTemperatureSpeed = temperatures[temperature];
            }
            // Restarting by setting the source again replays the GIF from its first frame. The
            // check on isAnimationComplete stops a replay from cutting off one still playing, so
            // while the pointer hovers, the GIF replays at most once per tick after each finish.
            if (enableOCscanAnimation && isAnimationComplete)
            {
                // 重置然后从头开始播放
                AnimationBehavior.SetSourceUri(image_animation, new Uri(((System.Windows.Media.Imaging.BitmapImage)FindResource("OCscan_gif")).UriSource.ToString(), UriKind.Relative));
            }
        }

        #region 跳转窗口
        /// <summary>
        /// Any open info window is closed and a new one opened, so each click shows a freshly built
        /// window.
        /// </summary>
        private void image_btn_advinfo_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                window_info _existingWindow = System.Windows.Application.Current.Windows.OfType<window_info>().FirstOrDefault();
                if (_existingWindow != null)
                {
                    _existingWindow.Close();
                }
                new window_info().Show();
            }
        }

        /// <summary>
        /// Unlike the other buttons, this one brings an already loaded monitor window to the front
        /// instead of rebuilding it.
        /// </summary>
        private void image_btn_performanceMonitor_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (_myECGWindow != null && _myECGWindow.IsLoaded)
                {
                    _myECGWindow.Activate();
                    return;
                }

                _myECGWindow = new window_ECG();
                // If the page unloaded while this window was open, the tick timer is stopped here.
                // Timers_Cleanup leaves gpuPerfTimer running while the window exists so the window
                // keeps receiving data.
                _myECGWindow.Closed += (s, arg) =>
                {
                    if (!IsLoaded)
                    {
                        if (gpuPerfTimer != null)
                        {
                            gpuPerfTimer.Stop();
                        }
                    }
                    // Clearing the field lets the next click create a new window and lets a later
                    // Timers_Cleanup stop the poll timer.
                    _myECGWindow = null;
                };
                _myECGWindow.Show();
            }
        }
        /// <summary>
        /// Closes any open clock window and opens a new one on the same view model, so it starts
        /// from current values.
        /// </summary>
        private void image_btn_clockAdv_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                window_clockAdv existingWindow = System.Windows.Application.Current.Windows.OfType<window_clockAdv>().FirstOrDefault();
                if (existingWindow != null) existingWindow.Close();
                new window_clockAdv(gpuVM).Show();
            }
        }

        /// <summary>
        /// An open fan window is restored and focused instead of being replaced, so whatever it
        /// shows stays as it is.
        /// </summary>
        private void image_btn_fanSpeedAdv_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                window_fanAdv existingWindow = System.Windows.Application.Current.Windows.OfType<window_fanAdv>().FirstOrDefault();
                if (existingWindow != null)
                {
                    if (existingWindow.WindowState == WindowState.Minimized) existingWindow.WindowState = WindowState.Normal;
                    existingWindow.Activate();
                    existingWindow.Focus();
                    return;
                }
                new window_fanAdv(gpuVM).Show();
            }
        }
        #endregion

        #region 风扇手动调速后切换酷翼手动模式
        /// <summary>
        /// Dragging the manual slider switches the fan to mode 2, as does releasing the mouse or
        /// pressing an arrow key (handlers below), so that moving it by any means leaves the manual
        /// mode selected.
        /// </summary>
        private void Slider_FANManual_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            gpuVM.FanControlMode = 2;
        }

        private void Slider_FANManual_MouseUp(object sender, MouseButtonEventArgs e)
        {
            gpuVM.FanControlMode = 2;
        }

        private void Slider_FANManual_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only arrow keys move the slider, so other keys leave the fan mode as it is.
            if (e.Key == System.Windows.Input.Key.Up || e.Key == System.Windows.Input.Key.Right || e.Key == System.Windows.Input.Key.Down || e.Key == System.Windows.Input.Key.Left)
            {
                gpuVM.FanControlMode = 2;
            }
        }

        // 以下多种方式修改FanCoolerControl状态
        private void togglebutton_fanauto_Click(object sender, RoutedEventArgs e)
        {
            // Checking the toggle remembers the current mode and switches to mode 1. Unchecking it
            // goes back to the remembered mode, whatever that was.
            if (gpuVM.FanAutoIsChecked == true) // 体验上，点下自动，就自动
            {
                gpuVM.FanControlMode_previously = gpuVM.FanControlMode;
                gpuVM.FanControlMode = 1;
            }
            else
            {
                gpuVM.FanControlMode = gpuVM.FanControlMode_previously;
            }
        }
        #endregion

        #region 超频

        #region OC面板事件
        internal void btn_oc_apply_Click(object sender, RoutedEventArgs e)
        {
            // Clearing ProfileLastSelect means no profile counts as selected once offsets have
            // been applied by hand.
            gpuVM.ProfileLastSelect = "";
            OCapply();
        }

        /// <summary>
        /// Reads the sliders, not the view model, and sends each value times 1000, truncated to
        /// int: 150 sends 150000 and -12.5 sends -12500. Callers that set CoreManualOCvalue or
        /// MemManualOCvalue just before this depend on those values already having reached the
        /// sliders.
        /// </summary>
        public void OCapply()
        {
            Dlls_Nvidia.Nvpower_GPU_SetCoreClockDelta(nv_device_ID, (int)(Slider_CoreManualOC.Value * 1000));
            Dlls_Nvidia.Nvpower_GPU_SetMemoryClockDelta(nv_device_ID, (int)(Slider_MemoryManualOC.Value * 1000));
        }
        internal void btn_oc_restore_Click(object sender, RoutedEventArgs e)
        {
            OCreset();
        }
        /// <summary>
        /// Sets both view-model offsets to 0 and then sends what the sliders hold, so zero deltas
        /// go out once those zeros have reached the sliders.
        /// </summary>
        public void OCreset()
        {
            gpuVM.ProfileLastSelect = "";
            gpuVM.CoreManualOCvalue = 0;
            gpuVM.MemManualOCvalue = 0;
            Dlls_Nvidia.Nvpower_GPU_SetCoreClockDelta(nv_device_ID, (int)(Slider_CoreManualOC.Value * 1000));
            Dlls_Nvidia.Nvpower_GPU_SetMemoryClockDelta(nv_device_ID, (int)(Slider_MemoryManualOC.Value * 1000));
        }

        /// <summary>
        /// TempTime counts ticks. The start path calls this once immediately, giving 1, then once
        /// every 3 s, so a value of n means (n - 1) * 3 seconds of polling. For example, 41 gives
        /// 40 * 3 / 60 = 2 in the integer minute text.
        /// </summary>
        void _OCscanTimer_Tick(object sender, EventArgs e)
        {
            Variables.TempTime += 1;
            Dlls_Nvidia.Nvpower_GPU_OCscanStatusUpdate(out int editID, out byte percentage, out uint state, out uint memOC, out uint coreOC);
            // An editID of 1 means the scan has ended and 0 means it is still running. Any other
            // value changes no display, but the timeout check below still runs.
            if (editID == 1) // finish
            {
                grid_OCscan_ing.Visibility = Visibility.Hidden;
                switch (state)
                {
                    case 0: // 0:Completed
                    case 2: // 2:stability failure
                    case 4: // 4:Target fps not reached
                    case 6: // 6:Target temperature reached
                        grid_OCscan_completed.Visibility = Visibility.Visible;
                        textblock_OCscan_coreclock_finish.Text = coreOC.ToString();
                        textblock_OCscan_memclock_finish.Text = memOC.ToString();

                        break;
                    default:
                        //1 - 手动终止，3 - 驱动异常，
                        //5 - 用户自定义最低fps，
                        //7 - 应用程序崩溃，
                        //9 - 应用程序crash，
                        //34 - 请重启，
                        //35 - 黑屏错误
                        //crash也需要重启，否则无法运行超频扫描
                        grid_OCscan_error.Visibility = Visibility.Visible;
                        textblock_OCscan_errorCode.Text = state.ToString();
                        break;
                }
                // Built before OCscan_Stop, because that call sets TempTime back to 0.
                textblock_timerDescription_finished.Text = ((string)MultiLangs.resStr["Total scan time"]) + ": " + ((Variables.TempTime - 1) * 3 / 60).ToString() + " " + (string)MultiLangs.resStr["Mins"];
                OCscan_Stop();
            }
            else if (editID == 0)
            {
                // The byte percentage is placed directly as the button's content.
                OCscan_ing_btn.Content = percentage;
            }
            // The limit is 7200 ticks of 3 s. A finish earlier in this same tick has already
            // zeroed TempTime through OCscan_Stop, so this cannot fire twice for one scan.
            if (Variables.TempTime > 7200) // 6小时还未结束，显示超时
            {
                grid_OCscan_error.Visibility = Visibility.Visible;
                textblock_OCscan_errorCode.Text = (string)MultiLangs.resStr["time out"];
                textblock_timerDescription_finished.Text = ((string)MultiLangs.resStr["Total scan time"]) + ": " + ((Variables.TempTime - 1) * 3 / 60).ToString() + " " + (string)MultiLangs.resStr["Mins"];
                OCscan_Stop();
            }
        }
        #endregion

        private void border_nvidialink_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // UseShellExecute hands the address to the shell so the default browser opens it.
                // Without it, Process.Start would try to run the text as an executable.
                _ = Process.Start(new ProcessStartInfo
                {
                    FileName = "https://www.nvidia.com",
                    UseShellExecute = true
                });
            }
        }

        #region 超频扫描
        /// <summary>
        /// Shows the waiting panel while the driver starts the scanner, then waits 3 s without
        /// blocking the UI. Removing the Tick handler before adding it keeps exactly one
        /// subscription across repeated starts. The direct call that follows gets the first status
        /// and percentage without waiting for the first 3 s interval.
        /// </summary>
        private async void OCscan_startbtn_Click(object sender, RoutedEventArgs e)
        {
            Variables.TempTime = 0;
            grid_OCscan_waiting.Visibility = Visibility.Visible;
            result = Dlls_Nvidia.Nvpower_GPU_ClientStartOcScanner(nv_device_ID);
            await Task.Delay(3000);
            grid_OCscan_waiting.Visibility = Visibility.Hidden;
            timer_OCscan.Tick -= _OCscanTimer_Tick;
            timer_OCscan.Tick += _OCscanTimer_Tick;
            timer_OCscan.Interval = TimeSpan.FromSeconds(3);
            timer_OCscan.Start();
            _OCscanTimer_Tick(timer_OCscan, EventArgs.Empty);
            grid_OCscan_ing.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Shared by the finish, timeout and cancel paths. It stops the driver scan and the poll
        /// timer and clears the tick count.
        /// </summary>
        public void OCscan_Stop()
        {
            result = Dlls_Nvidia.Nvpower_GPU_ClientStopOcScanner(nv_device_ID);
            timer_OCscan.Stop();
            Variables.TempTime = 0;
        }
        /// <summary>
        /// Cancel: hides progress, stops the scan, and keeps the waiting panel up for 2 s before
        /// hiding it.
        /// </summary>
        private async void OCscan_ing_btn_Click(object sender, RoutedEventArgs e)
        {
            grid_OCscan_ing.Visibility = Visibility.Hidden;
            grid_OCscan_waiting.Visibility = Visibility.Visible;
            OCscan_Stop();
            await Task.Delay(2000);
            grid_OCscan_waiting.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Runs the status check again so the slider markers and values show the scan's result,
        /// then hides the completion panel.
        /// </summary>
        private void btn_OCscan_finished_OK_Click(object sender, RoutedEventArgs e)
        {
            //采用OCscan值
            Check_OC_OCscan_status();
            grid_OCscan_completed.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// If the full overclock configuration can be read, the view model takes the current
        /// offsets (integer-divided by 1000) and the last scanner result decides what is shown. If
        /// that read fails, only the two clock deltas are read, each on its own.
        /// UserControl_Loaded, the completion OK button and the revert path all call this.
        /// </summary>
        private void Check_OC_OCscan_status()
        {

            if (Dlls_Nvidia.Nvpower_GPU_GetAllOcConfig(nv_device_ID, out int coreOC, out int memOC, out int currentActiveProfile) == 0) // 首次读取名称时，先确定一下有ocscan时的显示状态
            {
                gpuVM.CoreManualOCvalue = coreOC / 1000;
                gpuVM.MemManualOCvalue = memOC / 1000;
                // Its return value is ignored. The status read that follows supplies editID, state
                // and the scanned offsets.
                Dlls_Nvidia.Nvpower_GPU_ClientGetLastOcScannerResults(nv_device_ID);
                Dlls_Nvidia.Nvpower_GPU_OCscanStatusUpdate(out int editID, out byte percentage, out uint state, out uint memOCscan, out uint coreOCscan);
                // A status of 0 (still running) goes back through the start path, which calls the
                // driver's start again and resumes polling with a fresh tick count.
                if (editID == 0)
                {
                    OCscan_startbtn_Click(OCscan_startbtn, new RoutedEventArgs());
                }
                else
                {
                    // The scan indicators are shown only when currentActiveProfile is 2; for any
                    // other value both are hidden.
                    if (currentActiveProfile == 2)
                    {
                        switch (state) // 0:Completed, 2: stability failure, 4: Target fps not reached, 6: Target temperature reached
                        {
                            // Of the completion states, only 6 shows the scanned values and places
                            // markers here. States 0, 2 and 4 fall to default and leave the
                            // display as it is.
                            case 6: // 完成 - 温度限制
                                image_OCscan_btn_enabled.Visibility = Visibility.Visible;
                                grid_showOCscan_coreValue.Visibility = Visibility.Visible;
                                textblock_OCscan_coreValue.Text = coreOCscan.ToString();
                                textblock_OCscan_memValue.Text = memOCscan.ToString();
                                Show_OCscan_status(coreOCscan, memOCscan);
                                image_OCscan_btn_enabled.Cursor = Cursors.Arrow;
                                break;
                            // For state 34 the button appears without values and becomes
                            // clickable, so one click can run the scanner briefly and fetch the
                            // stored result.
                            case 34:
                                image_OCscan_btn_enabled.Visibility = Visibility.Visible;
                                grid_showOCscan_coreValue.Visibility = Visibility.Hidden;
                                // Removed first, so a repeated check leaves one subscription.
                                image_OCscan_btn_enabled.MouseLeftButtonDown -= Image_OCscan_btn_enabled_MouseLeftButtonDown;
                                image_OCscan_btn_enabled.MouseLeftButtonDown += Image_OCscan_btn_enabled_MouseLeftButtonDown;
                                image_OCscan_btn_enabled.Cursor = Cursors.Hand;
                                break;
                            default:
                                break;
                        }

                    }
                    else
                    {
                        image_OCscan_btn_enabled.Visibility = Visibility.Hidden;
                        grid_showOCscan_coreValue.Visibility = Visibility.Hidden;
                    }
                }
            }
            else
            {
                // 无法读取超频配置时，取当前的频率偏移值
                result = Dlls_Nvidia.Nvpower_GPU_GetCoreClockDelta(nv_device_ID, out int cur, out int max, out int min);
                // Integer division by 1000, so 105500 becomes 105.
                if (result == 0)
                {
                    gpuVM.CoreManualOCvalue = cur / 1000;
                }

                result = Dlls_Nvidia.Nvpower_GPU_GetMemoryClockDelta(nv_device_ID, out cur, out max, out min);
                if (result == 0)
                {
                    gpuVM.MemManualOCvalue = cur / 1000;
                }
                return;
            }
        }

        /// <summary>
        /// Starts the scanner, stops it 3 s later, waits 2 s more, and then reads the last scanner
        /// result. The result is applied as manual offsets, using floating division here so 105500
        /// becomes 105.5. OCapply then sends those offsets and the markers are moved to them.
        /// Removing the handler at the end means each time state 34 arms the button, one click runs
        /// this once.
        /// </summary>
        private async void Image_OCscan_btn_enabled_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            grid_OCscan_callbacktheValue.Visibility = Visibility.Visible;
            result = Dlls_Nvidia.Nvpower_GPU_ClientStartOcScanner(nv_device_ID);
            await Task.Delay(3000);
            result = Dlls_Nvidia.Nvpower_GPU_ClientStopOcScanner(nv_device_ID);
            await Task.Delay(2000);
            Dlls_Nvidia.Nvpower_GPU_ClientGetLastOcScannerResults(nv_device_ID);
            Dlls_Nvidia.Nvpower_GPU_OCscanStatusUpdate(out int _, out byte _, out uint _, out uint memOCscan, out uint coreOCscan);
            textblock_OCscan_coreValue.Text = coreOCscan.ToString();
            textblock_OCscan_memValue.Text = memOCscan.ToString();
            gpuVM.CoreManualOCvalue = coreOCscan / 1000.0;
            gpuVM.MemManualOCvalue = memOCscan / 1000.0;
            OCapply();
            Show_OCscan_status(coreOCscan, memOCscan);
            grid_showOCscan_coreValue.Visibility = Visibility.Visible;

            image_OCscan_btn_enabled.MouseLeftButtonDown -= Image_OCscan_btn_enabled_MouseLeftButtonDown;
            grid_OCscan_callbacktheValue.Visibility = Visibility.Hidden;
            image_OCscan_btn_enabled.Cursor = Cursors.Arrow;
        }
        #endregion

        #region 恢复到超频扫描值
        private void btn_oc_revert_Click(object sender, RoutedEventArgs e)
        {
            // Opened from this button, the confirmation reverts overclocking only; the reset-all
            // button opens the same popup with the flag set.
            popup_revertWarning.IsOpen = true;
            isResetAllbtnClick = false;
        }
        #endregion

        // 超频OCscan值UI调整
        private void Show_OCscan_status(uint _gpuOC, uint _memOC)
        {
            // 超频sliderUI位置调整
            double sliderLeftMargin = Slider_CoreManualOC.Margin.Left;
            double sliderWidth = Slider_CoreManualOC.Width;
            // Maps a value onto the slider track. The driver values are in thousandths of the
            // slider unit, so they are divided by 1000 first. The track is treated as width - 11
            // px, starting 5.5 px in, which is half the thumb. For example, min -200, max 300 and
            // value 100 (100000 from the driver) give 0.6. With width 300, that is 0.6 * 289 + 5.5
            // = 178.9, and the left margin of 10 with the -10 offset gives 178.9. Maximum must
            // exceed Minimum, or the margin becomes NaN or infinite.
            double percentageLocation = (_gpuOC / 1000.0 - Slider_CoreManualOC.Minimum) / (Slider_CoreManualOC.Maximum - Slider_CoreManualOC.Minimum);
            double newPointerMargin_CoreManualOC = percentageLocation * (sliderWidth - 11) + 5.5;
            double newGridshowOCscan_CoreManualOC = sliderLeftMargin + newPointerMargin_CoreManualOC - 10; // 微调
            double gridshowOCscan_TopMargin = Slider_CoreManualOC.Margin.Top + 15.5;
            grid_showOCscan_coreValue.Margin = new Thickness(newGridshowOCscan_CoreManualOC, gridshowOCscan_TopMargin, 0, 0);

            // Memory marker, placed with the same mapping as the core marker and the same offset
            // below the slider's top margin.
            sliderLeftMargin = Slider_MemoryManualOC.Margin.Left;
            sliderWidth = Slider_MemoryManualOC.Width;
            percentageLocation = (_memOC / 1000.0 - Slider_MemoryManualOC.Minimum) / (Slider_MemoryManualOC.Maximum - Slider_MemoryManualOC.Minimum);
            double newPointerMargin_MemManualOC = percentageLocation * (sliderWidth - 11) + 5.5;
            double newGridshow = sliderLeftMargin + newPointerMargin_MemManualOC - 10;
            gridshowOCscan_TopMargin = Slider_MemoryManualOC.Margin.Top + 15.5;
            grid_showOCscan_memValue.Margin = new Thickness(newGridshow, gridshowOCscan_TopMargin, 0, 0);
        }

        /// <summary>
        /// Reset-all also sets fan mode 1, zeroes the offsets, returns the power cap to its
        /// reported minimum and sets a frame-rate limit of 0. Both paths then revert the driver
        /// overclock and wait 3 s, then re-read the status before clearing the profile selection.
        /// </summary>
        private async void btn_oc_revert_yes_Click(object sender, RoutedEventArgs e)
        {
            popup_revertWarning.IsOpen = false;
            grid_OCscan_waiting.Visibility = Visibility.Visible;

            if (isResetAllbtnClick)
            {
                gpuVM.FanControlMode = 1;
                btn_oc_restore_Click(sender, e);

                // The second out value is the minimum and the fourth the current cap. min / 1000
                // is unsigned integer division, so 125500 becomes 125 and 125000 is written. The
                // write happens only when the current cap differs from the raw minimum.
                if (Dlls_Nvidia.Nvpower_GPU_ClientPowerPoliciesGetInfoStatus(nv_device_ID, out _, out uint min, out _, out uint cur) == 0)
                {
                    gpuVM.PowerCapManualvalue = min / 1000;
                    if (cur != min)
                    {
                        _ = Dlls_Nvidia.Nvpower_GPU_SetPowerCap(nv_device_ID, ((uint)gpuVM.PowerCapManualvalue) * 1000);
                    }
                }
                // Sends 0 through the same call the profile path uses with the saved limit, and
                // sets the view model to 0 only if the call succeeds.
                if (Dlls_Nvidia.Nvpower_GPU_GetSetFRL(0, out _, out _, out _) == 0)
                {
                    gpuVM.FramerateManualvalue = 0;
                }
            }
            // Runs for both buttons, whatever the flag says.
            result = Dlls_Nvidia.Nvpower_GPU_ClientRevertOc(nv_device_ID);
            await Task.Delay(3000);
            Check_OC_OCscan_status();
            grid_OCscan_waiting.Visibility = Visibility.Hidden;
            gpuVM.ProfileLastSelect = "";
        }

        private void btn_oc_revert_no_Click(object sender, RoutedEventArgs e)
        {
            popup_revertWarning.IsOpen = false;
        }

        /// <summary>
        /// Spaces are stripped. Empty text sets the slider to 0. Text that parses under the current
        /// culture, such as "+150" or "-75", moves the slider only if the value differs. Unparsable
        /// text leaves the slider as it is.
        /// </summary>
        private void textbox_OC_core_value_TextChanged(object sender, TextChangedEventArgs e)
        {
            var tb = (TextBox)sender;
            string rawValue = tb.Text.Replace(" ", "");

            if (string.IsNullOrEmpty(rawValue))
            {
                Slider_CoreManualOC.Value = 0;
            }
            else
            {
                if (double.TryParse(rawValue, out double parsedValue))
                {
                    if (Slider_CoreManualOC.Value != parsedValue)
                        Slider_CoreManualOC.Value = parsedValue;
                }
            }
            // The Text is bound two-way to the slider through the AlwaysSignDoubleConverter
            // resource. SetBinding replaces any binding already on Text, so bindings never pile up
            // across changes.
            var binding = new Binding
            {
                Source = Slider_CoreManualOC,
                Path = new PropertyPath(nameof(Slider.Value)),
                Mode = BindingMode.TwoWay,
                Converter = Application.Current.FindResource("AlwaysSignDoubleConverter") as IValueConverter
            };
            ((TextBox)sender).SetBinding(TextBox.TextProperty, binding);
        }

        /// <summary>
        /// Whatever the shared numeric check decides, a typed "+" or "-" leaves with Handled set to
        /// false, so the box accepts it.
        /// </summary>
        private void CheckIsNumeric(object sender, TextCompositionEventArgs e)
        {
            Functions.CheckIsNumeric(sender, e);
            // The clock offsets take a sign as well.
            if (e.Text is "+" or "-") e.Handled = false;
        }

        private void textbox_OC_value_GotFocus(object sender, RoutedEventArgs e)
        {
            // Deferred through the dispatcher so the selection is made after the focusing input
            // event has finished, which would otherwise move the caret.
            Dispatcher.BeginInvoke(() =>
            {
                ((TextBox)sender).SelectAll();
            });
        }
        /// <summary>
        /// Same parsing and rebinding as the core box, against the memory slider.
        /// </summary>
        private void textbox_OC_mem_value_TextChanged(object sender, TextChangedEventArgs e)
        {
            var tb = (TextBox)sender;
            string rawValue = tb.Text.Replace(" ", "");

            if (string.IsNullOrEmpty(rawValue))
            {
                Slider_MemoryManualOC.Value = 0;
            }
            else
            {
                if (double.TryParse(rawValue, out double parsedValue))
                {
                    if (Slider_MemoryManualOC.Value != parsedValue)
                        Slider_MemoryManualOC.Value = parsedValue;
                }
            }
            var binding = new Binding
            {
                Source = Slider_MemoryManualOC,
                Path = new PropertyPath(nameof(Slider.Value)),
                Mode = BindingMode.TwoWay,
                Converter = Application.Current.FindResource("AlwaysSignDoubleConverter") as IValueConverter
            };
            ((TextBox)sender).SetBinding(TextBox.TextProperty, binding);
        }
        private void textbox_OC_value_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter drops keyboard focus, which ends editing in the box.
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                System.Windows.Input.Keyboard.ClearFocus();
            }
        }
        /// <summary>
        /// Leaves the error panel and also hides the progress panel, which the finish path does not
        /// hide on its own in every case.
        /// </summary>
        private void btn_OCscan_error_Back_Click(object sender, RoutedEventArgs e)
        {
            grid_OCscan_ing.Visibility = Visibility.Hidden;
            grid_OCscan_error.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Runs a full tick at once so the GIF restarts without waiting up to a second. That tick
        /// also performs every driver read and, in fan mode 3, may send a cooler level.
        /// </summary>
        private void image_OCscan_btn_enabled_MouseEnter(object sender, MouseEventArgs e)
        {
            enableOCscanAnimation = true;
            GpuPerfTimerTick(gpuPerfTimer, EventArgs.Empty);
        }

        private void image_OCscan_btn_enabled_MouseLeave(object sender, MouseEventArgs e)
        {
            // Later ticks stop restarting the GIF.
            enableOCscanAnimation = false;
        }

        private void image_animation_AnimationStarted(DependencyObject d, AnimationStartedEventArgs e)
        {
            // The GIF library's start and completed events keep this flag current for the tick's
            // restart check.
            isAnimationComplete = false;
        }

        private void image_animation_AnimationCompleted(DependencyObject d, AnimationCompletedEventArgs e)
        {
            isAnimationComplete = true;
        }
        #endregion

        #region OSD开关处理
        private void togglebtn_OSD_MouseEnter(object sender, MouseEventArgs e)
        {
            // The toast is positioned and made sticky only while the overlay toggle is on; leaving
            // clears canClose again.
            if (togglebtn_OSD.IsChecked == true)
            {
                popup_toast_OSD.Margin = new Thickness(358, 302, 500, 292);
                popup_toast_OSD.IsEnabled = true;
                popup_toast_OSD.canClose = false;
            }
        }
        private void togglebtn_OSD_MouseLeave(object sender, MouseEventArgs e)
        {
            popup_toast_OSD.canClose = true;
        }
        private async void togglebtn_OSD_Checked(object sender, RoutedEventArgs e)
        {
            // Looks for the overlay's window first. If none exists, the executable is launched
            // minimized from the app folder, and the handle is polled every 5 ms until the window
            // appears.
            Handlers.OSDprocess_handler = Dll_Win.FindWindow("FrameView", null);
            if (Handlers.OSDprocess_handler == IntPtr.Zero)
            {
                Functions.ExecCMD("cmd.exe", "/C start /min \"\" \"" + GlobalData.APPpath + "FrameView\\FrameView_x64.exe\"", (GlobalData.APPpath + "FrameView"));
                while (Handlers.OSDprocess_handler == IntPtr.Zero)
                {
                    await Task.Delay(5);
                    Handlers.OSDprocess_handler = Dll_Win.FindWindow("FrameView", null);
                }
                // SW_MINIMIZE and then SW_HIDE keep the overlay process running without a visible
                // window.
                _ = Dll_Win.ShowWindow(Handlers.OSDprocess_handler, Dll_Win.SW_MINIMIZE);
                _ = Dll_Win.ShowWindow(Handlers.OSDprocess_handler, Dll_Win.SW_HIDE);
            }
            await Task.Delay(2300);
        }
        private void togglebtn_OSD_Unchecked(object sender, RoutedEventArgs e)
        {
            // The stored handle is cleared only when the helper reports that the process closed.
            if (Functions.CloseHiddenProcess(Handlers.OSDprocess_handler))
                Handlers.OSDprocess_handler = IntPtr.Zero;
        }
        private void OSDPositionSelector_Rectangle_Click(object sender, string e)
        {
            // Finds the overlay's first child window, then walks four successive "Button" children
            // with empty text. Each search starts after the one found before it, giving the first
            // through fourth buttons. A name that matches none of the cases sends nothing and
            // writes nothing.
            IntPtr handle = Dll_Win.FindWindow("FrameView", null);
            IntPtr childWindow_p = Dll_Win.FindWindowEx(handle, IntPtr.Zero, null, null);
            IntPtr childWindow_p1 = Dll_Win.FindWindowEx(childWindow_p, IntPtr.Zero, "Button", "");
            IntPtr childWindow_p2 = Dll_Win.FindWindowEx(childWindow_p, childWindow_p1, "Button", "");
            IntPtr childWindow_p3 = Dll_Win.FindWindowEx(childWindow_p, childWindow_p2, "Button", "");
            IntPtr childWindow_p4 = Dll_Win.FindWindowEx(childWindow_p, childWindow_p3, "Button", "");
            // BM_CLICK presses one of the overlay's position buttons. The value stored in
            // OverlayPos is the zero-based index of the button clicked: top-left is the 1st (0),
            // bottom-left the 2nd (1), bottom-right the 3rd (2), and top-right the 4th (3).
            switch (e)
            {
                case "Rectangle_TopLeft":
                    _ = Dll_Win.SendMessage(childWindow_p1, Dll_Win.BM_CLICK, 0, 0);
                    _ = Dll_Win.WritePrivateProfileStringW("MISC", "OverlayPos", "0", GlobalData.INIpath);
                    break;
                case "Rectangle_BottomLeft":
                    _ = Dll_Win.SendMessage(childWindow_p2, Dll_Win.BM_CLICK, 0, 0);
                    _ = Dll_Win.WritePrivateProfileStringW("MISC", "OverlayPos", "1", GlobalData.INIpath);
                    break;
                case "Rectangle_TopRight":
                    _ = Dll_Win.SendMessage(childWindow_p4, Dll_Win.BM_CLICK, 0, 0);
                    _ = Dll_Win.WritePrivateProfileStringW("MISC", "OverlayPos", "3", GlobalData.INIpath);
                    break;
                case "Rectangle_BottomRight":
                    _ = Dll_Win.SendMessage(childWindow_p3, Dll_Win.BM_CLICK, 0, 0);
                    _ = Dll_Win.WritePrivateProfileStringW("MISC", "OverlayPos", "2", GlobalData.INIpath);
                    break;
            }
        }
        #endregion

        #region Profile
        private void ProfileSaveSelector_Save_Click(object sender, Controls.CustomEventArgs e)
        {
            // The section name joins the project's Catalog, its ID and the slot number. Every
            // value is written as ToString() text, and the empty catch lets a failed write skip
            // the remaining keys silently.
            string _profileText = Projects.CurProject.Catalog + Projects.CurProject.ID + e.ProfileID.ToString();
            try
            {
                _ = Dll_Win.WritePrivateProfileStringW(_profileText, "customizedProfileName", e.CustomizedProfileName, GlobalData.INIpath);
                _ = Dll_Win.WritePrivateProfileStringW(_profileText, "manfanspdtype", gpuVM.FanControlMode.ToString(), GlobalData.INIpath);
                _ = Dll_Win.WritePrivateProfileStringW(_profileText, "manfanspd", Slider_FANManual.Value.ToString(), GlobalData.INIpath);
                _ = Dll_Win.WritePrivateProfileStringW(_profileText, "point1X", points[1].X.ToString(), GlobalData.INIpath);
                _ = Dll_Win.WritePrivateProfileStringW(_profileText, "point1Y", points[1].Y.ToString(), GlobalData.INIpath);
                _ = Dll_Win.WritePrivateProfileStringW(_profileText, "point2X", points[2].X.ToString(), GlobalData.INIpath);
                _ = Dll_Win.WritePrivateProfileStringW(_profileText, "point2Y", points[2].Y.ToString(), GlobalData.INIpath);
                _ = Dll_Win.WritePrivateProfileStringW(_profileText, "point3X", points[3].X.ToString(), GlobalData.INIpath);
                _ = Dll_Win.WritePrivateProfileStringW(_profileText, "point3Y", points[3].Y.ToString(), GlobalData.INIpath);
                _ = Dll_Win.WritePrivateProfileStringW(_profileText, "point4X", points[4].X.ToString(), GlobalData.INIpath);
                _ = Dll_Win.WritePrivateProfileStringW(_profileText, "point4Y", points[4].Y.ToString(), GlobalData.INIpath);
                _ = Dll_Win.WritePrivateProfileStringW(_profileText, "point5X", points[5].X.ToString(), GlobalData.INIpath);
                _ = Dll_Win.WritePrivateProfileStringW(_profileText, "point5Y", points[5].Y.ToString(), GlobalData.INIpath);
                _ = Dll_Win.WritePrivateProfileStringW(_profileText, "mancoreoc", Slider_CoreManualOC.Value.ToString(), GlobalData.INIpath);
                _ = Dll_Win.WritePrivateProfileStringW(_profileText, "manmemoc", Slider_MemoryManualOC.Value.ToString(), GlobalData.INIpath);
                _ = Dll_Win.WritePrivateProfileStringW(_profileText, "manpwr", gpuVM.PowerCapManualvalue.ToString(), GlobalData.INIpath);
                _ = Dll_Win.WritePrivateProfileStringW(_profileText, "mantherm", gpuVM.ThermalCapManualvalue.ToString(), GlobalData.INIpath);
                _ = Dll_Win.WritePrivateProfileStringW(_profileText, "framerateL", gpuVM.FramerateManualvalue.ToString(), GlobalData.INIpath);
            }
            catch { }
            // Enabling and checking the slot raises its Checked handler when it was not already
            // checked, which applies the values just saved.
            popup_saveSelector.IsOpen = false;
            ((RadioButton)FindName("radiobtn_profile_" + e.ProfileID.ToString())).IsEnabled = true;
            ((RadioButton)FindName("radiobtn_profile_" + e.ProfileID.ToString())).IsChecked = true;
        }

        private void ProfileSaveSelector_Cancel_Click(object sender, EventArgs e)
        {
            popup_saveSelector.IsOpen = false;
        }
        private void radiobtn_profile_MouseEnter(object sender, MouseEventArgs e)
        {
            // The slot number is the text after the last underscore of the button's name, so
            // "radiobtn_profile_3" gives 3.
            int underscoreIndex = ((RadioButton)sender).Name.LastIndexOf("_");
            int id = Convert.ToInt16(((RadioButton)sender).Name.Substring(underscoreIndex + 1, ((RadioButton)sender).Name.Length - underscoreIndex - 1));
            targetprofile = Projects.CurProject.Catalog + Projects.CurProject.ID + id.ToString();
            try
            {
                // Variables.tempStr is a shared buffer; a slot with no saved name leaves it empty,
                // and then no toast appears.
                _ = Dll_Win.GetPrivateProfileStringW(targetprofile, "customizedProfileName", "", Variables.tempStr, 255, GlobalData.INIpath);
                if (Variables.tempStr.ToString() != "")
                {
                    popup_toast_Profile.tblock_customizedProfileName.Text = Variables.tempStr.ToString();
                    popup_toast_Profile.Show();

                    Point point = ((RadioButton)sender).TransformToAncestor(this).Transform(new Point(0, 0));
                    popup_toast_Profile.HorizontalAlignment = HorizontalAlignment.Right;
                    popup_toast_Profile.VerticalAlignment = VerticalAlignment.Top;
                    // Anchors the toast's right edge 2 px left of the button. With ActualWidth 900
                    // and a button at X 700, marginR is 202.
                    double marginR = ActualWidth - point.X + 2;
                    popup_toast_Profile.Margin = new Thickness(0, point.Y - 2, marginR, 0);
                }
            }
            catch { }
        }

        private void radiobtn_profile_MouseLeave(object sender, MouseEventArgs e)
        {
            // A countdown rather than an immediate close, presumably so the pointer can reach the
            // toast's delete action.
            popup_toast_Profile.BeginCloseCountdown();
        }

        private void radiobtn_profile_Checked(object sender, RoutedEventArgs e)
        {
            // IsProfileRadioBtnClicked stays true while the profile loads and is cleared at the
            // end. The main window's exitcode is set to "0", the value UserControl_Loaded checks
            // before restoring the last profile.
            gpuVM.IsProfileRadioBtnClicked = true;
            ((MainWindow)Application.Current.MainWindow).exitcode = "0";

            int underscoreIndex = ((RadioButton)sender).Name.LastIndexOf("_");
            string currentTag = ((RadioButton)sender).Name.Substring(underscoreIndex + 1, ((RadioButton)sender).Name.Length - underscoreIndex - 1);
            targetprofile = Projects.CurProject.Catalog + Projects.CurProject.ID + currentTag;
            try
            {
                string manfanspdtype = GlobalData.iniHelper.ReadString(targetprofile, "manfanspdtype", "");
                // "1" selects mode 1 and "2" restores the manual speed with mode 2. "3" loads
                // curve points 1 to 5 with mode 3. A missing key reads as "" and leaves the fan
                // mode as it is.
                switch (manfanspdtype)
                {
                    case "1":
                        gpuVM.FanControlMode = 1;
                        break;
                    case "2":
                        gpuVM.ManualFanSliderValue = GlobalData.iniHelper.ReadInt(targetprofile, "manfanspd", 0);
                        gpuVM.FanControlMode = 2;
                        break;
                    case "3":
                        for (int i = 1; i <= 5; i++)
                        {
                            points[i].X = GlobalData.iniHelper.ReadDouble(targetprofile, "point" + i + "X", 0);
                            points[i].Y = GlobalData.iniHelper.ReadDouble(targetprofile, "point" + i + "Y", 0);
                        }
                        // Deferred until this handler returns, so by the time an open fan window
                        // redraws from the new points, the mode is already 3.
                        Dispatcher.BeginInvoke(() =>
                        {
                            window_fanAdv existingWindow = System.Windows.Application.Current.Windows.OfType<window_fanAdv>().FirstOrDefault();
                            if (existingWindow != null)
                            {
                                existingWindow.ExportFromCenterPointToRecDot();
                                existingWindow.DrawTheLinebetweenRectDots(new System.Windows.Media.Pen(gpuVM.Rec_Dot_Color, 1.5));
                                existingWindow.ExportPolylineToArray();
                            }
                        });
                        gpuVM.FanControlMode = 3;
                        break;
                    default:
                        break;
                }
                // Each missing key reads as "", and Convert.ToInt32 throws on that or on any
                // non-integer text. The outer catch swallows it, so the remaining settings of the
                // profile are skipped, but ProfileLastSelect is still set.
                _ = Dll_Win.GetPrivateProfileStringW(targetprofile, "mancoreoc", "", Variables.tempStr, 255, GlobalData.INIpath);
                gpuVM.CoreManualOCvalue = Convert.ToInt32(Variables.tempStr.ToString());
                _ = Dll_Win.GetPrivateProfileStringW(targetprofile, "manmemoc", "", Variables.tempStr, 255, GlobalData.INIpath);
                gpuVM.MemManualOCvalue = Convert.ToInt32(Variables.tempStr.ToString());
                OCapply();
                gpuVM.OC_apply();
                _ = Dll_Win.GetPrivateProfileStringW(targetprofile, "manpwr", "", Variables.tempStr, 255, GlobalData.INIpath);
                gpuVM.PowerCapManualvalue = Convert.ToInt32(Variables.tempStr.ToString());
                _ = Dll_Win.GetPrivateProfileStringW(targetprofile, "mantherm", "", Variables.tempStr, 255, GlobalData.INIpath);
                gpuVM.ThermalCapManualvalue = Convert.ToInt32(Variables.tempStr.ToString());
                _ = Dll_Win.GetPrivateProfileStringW(targetprofile, "framerateL", "", Variables.tempStr, 255, GlobalData.INIpath);
                gpuVM.FramerateManualvalue = Convert.ToInt32(Variables.tempStr.ToString());

                // Power cap and frame-rate limit are sent later through the dispatcher. The cap is
                // sent times 1000 and rounded, so 125 sends 125000, and a failure is only written
                // to the console.
                Dispatcher.BeginInvoke(() =>
                {
                    try
                    {
                        _ = Dlls_Nvidia.Nvpower_GPU_SetPowerCap(nv_device_ID, (uint)Math.Round(gpuVM.PowerCapManualvalue * 1000));

                        _ = Dlls_Nvidia.Nvpower_GPU_GetSetFRL((int)gpuVM.FramerateManualvalue, out _, out _, out _);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("GPU set up failed：" + ex.Message);
                    }
                });
            }
            catch { }
            gpuVM.ProfileLastSelect = currentTag;
            gpuVM.IsProfileRadioBtnClicked = false;
        }
        #endregion

        #region Save按钮
        private void btn_save_Click(object sender, RoutedEventArgs e)
        {
            // Opens the slot chooser; its Save and Cancel events come back to the handlers above.
            popup_saveSelector.IsOpen = true;
        }

        private void btn_save_MouseEnter(object sender, MouseEventArgs e)
        {
            // Same right-anchored placement as the profile toast, 2 px left of and 2 px above the
            // button. It also disables the profile toast so the two do not overlap.
            Point point = ((Button)sender).TransformToAncestor(this).Transform(new Point(0, 0));
            popup_toast_SaveBtn.HorizontalAlignment = HorizontalAlignment.Right;
            popup_toast_SaveBtn.VerticalAlignment = VerticalAlignment.Top;
            double marginR = ActualWidth - point.X + 2;
            popup_toast_SaveBtn.Margin = new Thickness(0, point.Y - 2, marginR, 0);
            popup_toast_SaveBtn.IsEnabled = true;
            popup_toast_Profile.IsEnabled = false;
        }

        private void btn_save_MouseLeave(object sender, MouseEventArgs e)
        {
            popup_toast_SaveBtn.IsEnabled = false;
        }
        #endregion

        #region Reset All按钮
        private void btn_resetAll_Click(object sender, RoutedEventArgs e)
        {
            // Same confirmation popup as the revert button, but with the flag set, so confirming
            // does the full reset.
            popup_revertWarning.IsOpen = true;
            isResetAllbtnClick = true;
        }

        private void btn_resetAll_MouseEnter(object sender, MouseEventArgs e)
        {
            Point point = ((Button)sender).TransformToAncestor(this).Transform(new Point(0, 0));
            popup_toast_ResetAllBtn.HorizontalAlignment = HorizontalAlignment.Right;
            popup_toast_ResetAllBtn.VerticalAlignment = VerticalAlignment.Top;
            double marginR = ActualWidth - point.X + 2;
            popup_toast_ResetAllBtn.Margin = new Thickness(0, point.Y - 2, marginR, 0);
            popup_toast_ResetAllBtn.IsEnabled = true;
            popup_toast_Profile.IsEnabled = false;
        }

        private void btn_resetAll_MouseLeave(object sender, MouseEventArgs e)
        {
            popup_toast_ResetAllBtn.IsEnabled = false;
        }
        #endregion

        #region 删除特定Profile值
        private void popup_toast_Profile_DeleteProfile_Click(object sender, EventArgs e)
        {
            // With a null key, WritePrivateProfileStringW removes the whole section from the INI.
            _ = Dll_Win.WritePrivateProfileStringW(targetprofile, null, null, GlobalData.INIpath);
            popup_toast_Profile.IsEnabled = false;
            // The slot is taken from the section name's last character, which is one digit for
            // slots 1 to 5. The radio button is unchecked and disabled, as if never saved.
            RadioButton profileRadioButton = (RadioButton)FindName("radiobtn_profile_" + targetprofile.Substring(targetprofile.Length - 1));
            profileRadioButton.IsChecked = false;
            profileRadioButton.IsEnabled = false;
        }
        #endregion

        public void Timers_Cleanup()
        {
            // gpuPerfTimer keeps running while the performance-monitor window is open, because the
            // tick feeds that window.
            if (_myECGWindow == null && gpuPerfTimer != null)
                gpuPerfTimer.Stop();
            // Detaching the Tick handler is undone by OCscan_startbtn_Click, which subscribes it
            // again.
            if (timer_OCscan != null)
            {
                timer_OCscan.Stop();
                timer_OCscan.Tick -= _OCscanTimer_Tick;
            }
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Kept false for the whole setup and set true only after gpuPerfTimer starts, so setup
            // writes happen while the flag is false.
            gpuVM.IsUserControlLoaded = false;
            // The device must be selected in the NVIDIA wrapper before any other driver call here
            // uses nv_device_ID.
            nv_device_ID = Model.Statics.SelectedDeviceId_inTheSameType;
            _ = Dlls_Nvidia.SetupTheTarget(nv_device_ID);
            grid_OCscan_waiting.Margin = new Thickness(0, 32, 0, 0);
            grid_OCscan_waiting.Visibility = Visibility.Hidden;
            grid_OCscan_ing.Margin = new Thickness(0, 32, 0, 0);
            grid_OCscan_ing.Visibility = Visibility.Hidden;
            grid_OCscan_completed.Margin = new Thickness(0, 32, 0, 0);
            grid_OCscan_completed.Visibility = Visibility.Hidden;
            grid_OCscan_callbacktheValue.Margin = new Thickness(0, 32, 0, 0);
            grid_OCscan_callbacktheValue.Visibility = Visibility.Hidden;
            grid_OCscan_error.Margin = new Thickness(0, 32, 0, 0);
            grid_OCscan_error.Visibility = Visibility.Hidden;
            popup_toast_OSD.IsEnabled = false;
            popup_toast_Profile.IsEnabled = false;
            // Slots 1 to 5 with no saved name are disabled, so only saved profiles can be chosen.
            for (int i = 1; i <= 5; i++)
            {
                targetprofile = Projects.CurProject.Catalog + Projects.CurProject.ID + i.ToString();
                if (GlobalData.iniHelper.ReadString(targetprofile, "customizedProfileName", "").Length == 0)
                {
                    ((RadioButton)FindName("radiobtn_profile_" + i.ToString())).IsEnabled = false;
                }
            }
            // Checking the last-used slot raises its Checked handler, which applies that profile
            // during load.
            if (((MainWindow)Application.Current.MainWindow).exitcode == "0") // 初始化窗口时才执行
            {
                gpuVM.ProfileLastSelect = GlobalData.iniHelper.ReadString(Projects.CurProject.Catalog + Projects.CurProject.ID, "ProfileLastSelect", "");
                if (!gpuVM.ProfileNoSelectedBool)
                {
                    RadioButton? profileBtn = (RadioButton)FindName("radiobtn_profile_" + gpuVM.ProfileLastSelect);
                    if (profileBtn != null)
                    {
                        profileBtn.IsChecked = true;
                    }
                }
            }

            // 显示型号
            result = Dlls_Nvidia.Nvpower_GPU_GetFullName(nv_device_ID, Variables.tempStr, Variables.tempStr.Capacity);
            if (result == 0)
            {
                textblock_gpucardfullname.Text = Variables.tempStr.ToString();
            }
            result = Dlls_Nvidia.Nvpower_GPU_GetVbiosVersionString(nv_device_ID, Variables.tempStr, Variables.tempStr.Capacity);
            if (result == 0)
            {
                textblock_vbiosversion.Text = Variables.tempStr.ToString().ToUpper();
            }
            result = Dlls_Nvidia.Nvpower_SYS_GetDisplayDriverInfo(out int driverVersion, Variables.tempStr, Variables.tempStr.Capacity);
            if (result == 0)
            {
                // Inserts a dot after the third digit, so 12345 becomes "123.45".
                textblock_driverversion.Text = driverVersion.ToString().Insert(3, ".");
            }
            // OC最大/最小值
            result = Dlls_Nvidia.Nvpower_GPU_GetCoreClockDelta(nv_device_ID, out _, out int coreMax, out int coreMin);
            if (result == 0)
            {
                gpuVM.CoreOcMin = coreMin / 1000;
                gpuVM.CoreOcMax = coreMax / 1000;
            }
            result = Dlls_Nvidia.Nvpower_GPU_GetMemoryClockDelta(nv_device_ID, out _, out int memMax, out int memMin);
            if (result == 0)
            {
                gpuVM.MemOcMin = memMin / 1000;
                gpuVM.MemOcMax = memMax / 1000;
            }

            result = Dlls_Nvidia.Nvpower_GPU_GetAllClockFrequencies(nv_device_ID, out uint boostCore, out uint boostMem, (int)NVpower_GPU_CLOCK_FREQUENCIES_CLOCK_TYPE.NV_GPU_CLOCK_FREQUENCIES_BOOST_CLOCK);
            if (result == 0)
            {
                // The bar's top is the boost clock plus the largest allowed offset, both in driver
                // units: 1695000 + 1000000 gives 2695.
                ProgressBar_CoreStatus.Maximum = (boostCore + coreMax) / 1000;
                ProgressBar_MemoryStatus.Maximum = (boostMem + memMax) / 1000;
                textblock_coreboost.Text = (boostCore / 1000).ToString();
                textblock_memboost.Text = (boostMem / 1000 - 1).ToString();
            }
            result = Dlls_Nvidia.Nvpower_GPU_ClientFanCoolersGetInfo(nv_device_ID, out _, out uint fanMaxSpeed);
            if (result == 0)
            {
                ProgressBar_FANspeedStatus.Minimum = 0;
                ProgressBar_FANspeedStatus.Maximum = fanMaxSpeed;
            }
            // 风扇手动模式最大/最小值
            result = Dlls_Nvidia.Nvpower_GPU_ClientFanCoolersGetStatus(nv_device_ID, 0, out _, out uint fanMin, out uint fanMax);
            if (result == 0)
            {
                gpuVM.ManualFanSliderValue_minimum = fanMin;
                Slider_FANManual.Minimum = fanMin;
                Slider_FANManual.Maximum = fanMax;
            }

            // Fan policy 1 restores the manual level with mode 2; any other policy selects mode 1.
            result = Dlls_Nvidia.Nvpower_getFanCoolerControl(nv_device_ID, out uint fanLevel, out uint fanPolicy);
            if (result == 0)
            {
                if (fanPolicy == 1)
                {
                    gpuVM.ManualFanSliderValue = fanLevel;
                    gpuVM.FanControlMode = 2;
                }
                else
                {
                    gpuVM.FanControlMode = 1;
                }
            }

            // Fixed starting coordinates for curve points 1 to 5; indexes 0 and 6 are never set.
            points[1] = new Point(26, 15);
            points[2] = new Point(102, 89);
            points[3] = new Point(127, 89);
            points[4] = new Point(177, 164);
            points[5] = new Point(277, 264);
            try
            {
                // The power readings go through the card's handle in the GPU management library.
                Dlls_Nvidia.nvmlInit_v2();
                if (Dlls_Nvidia.nvmlDeviceGetHandleByIndex_v2((uint)nv_device_ID, out nint nvml) == 0) Model.Statics.NVMLptr = nvml;
                result = Dlls_Nvidia.nvmlDeviceGetPowerManagementDefaultLimit(Model.Statics.NVMLptr, out uint _defaultpower);
                result = Dlls_Nvidia.Nvpower_GPU_ClientPowerPoliciesGetInfoStatus(nv_device_ID, out _, out _, out uint powerMax, out uint _powerlimitL);
                // The default limit in milliwatts becomes watts and is scaled by powerMax / 1000
                // as a percentage, all with unsigned integer division. A default of 250000 and
                // powerMax of 110000 gives 250 * 110 / 100 = 275.
                ProgressBar_GPUtotalPower.Maximum = (_defaultpower / 1000) * (powerMax / 1000) / 100;
            }
            catch { }

            // With exactly one detected GPU the scanner panel stays. With none or several, the
            // no-scanner panel replaces it at the same margin.
            if (DeviceDataService.Instance.Detected_AllDevices.Count(d => d.Type == "GPU") == 1)
            {
                grid_overclocking_noOCscan.Visibility = Visibility.Hidden;
            }
            else
            {
                grid_overclocking.Visibility = Visibility.Hidden;
                grid_overclocking_noOCscan.Margin = grid_overclocking.Margin;
                grid_overclocking_noOCscan.Visibility = Visibility.Visible;
            }

            // Runs before the poll timer starts, so a scan that is still running is picked up and
            // polled.
            Check_OC_OCscan_status();
            if (Directory.Exists(GlobalData.APPpath + "FrameView"))
            {
                Handlers.OSDprocess_handler = Dll_Win.FindWindow("FrameView", null);
                // Checking the toggle raises its Checked handler. Because the window already
                // exists, that handler only waits and launches nothing.
                if (Handlers.OSDprocess_handler != IntPtr.Zero) // 延续OSD控件运行状态
                {
                    togglebtn_OSD.IsChecked = true;
                }
            }
            else
            {
                togglebtn_OSD.Visibility = Visibility.Hidden;
            }
            gpuPerfTimer.Start();
            gpuVM.IsUserControlLoaded = true;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // The monitor window is not closed here, so it and the poll timer keep running until
            // it closes.
            Timers_Cleanup();
            window_clockAdv existingWindow1 = System.Windows.Application.Current.Windows.OfType<window_clockAdv>().FirstOrDefault();
            if (existingWindow1 != null) existingWindow1.Close();
            window_fanAdv existingWindow = System.Windows.Application.Current.Windows.OfType<window_fanAdv>().FirstOrDefault();
            if (existingWindow != null)
                existingWindow.Close();
            window_info existingWindow3 = System.Windows.Application.Current.Windows.OfType<window_info>().FirstOrDefault();
            if (existingWindow3 != null) existingWindow3.Close();
        }

        private void radiobtn_profile_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var radioButton = (RadioButton)sender;
            // Clicking the slot that is already checked clears ProfileLastSelect and consumes the
            // click, so the profile is not applied again.
            if (radioButton.IsChecked == true)
            {
                gpuVM.ProfileLastSelect = "";
                e.Handled = true;
            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                // Software rendering is used while the page is visible and the default restored
                // when it hides. Only these two modes are switched, so any other mode set
                // elsewhere is left as it is.
                if (RenderOptions.ProcessRenderMode == System.Windows.Interop.RenderMode.Default)
                {
                    RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
                }
            }
            else
            {
                if (RenderOptions.ProcessRenderMode == System.Windows.Interop.RenderMode.SoftwareOnly)
                {
                    RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.Default;
                }
            }
        }

        private void radioBtn_ImmediatelyUncheck(object sender, RoutedEventArgs e)
        {
            ((RadioButton)sender).IsChecked = false;
        }

        private void Generic_Slider_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (sender is Slider slider)
            {
                // Each wheel notch moves one TickFrequency, or 1 if that is not positive. The
                // slider clamps the result to its range, and marking the event handled keeps an
                // enclosing scroller from also scrolling.
                double tickFrequency = slider.TickFrequency;
                if (tickFrequency <= 0) tickFrequency = 1.0;
                if (e.Delta > 0)
                    slider.Value += tickFrequency;
                else
                    slider.Value -= tickFrequency;
                e.Handled = true;
            }
        }
    }
}
