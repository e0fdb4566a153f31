/*
 * Shows a live preview of a graphics card's LEDs and lets the user edit its lighting through a
 * view model, talking to the card over I2C. On load it takes one of three paths: it pushes the
 * working profile to the card, reads each zone's effect and colours back from the card, or applies
 * the selected saved profile. It then builds one DrawingVisual per LED. While the parent window is
 * active, a background loop reads every LED's colour under the view model's I2C lock and redraws
 * those visuals on the UI thread; deactivation or unload cancels it. Sliders, colour text boxes,
 * the screen colour picker and the direction toggle apply edits through HandleEffectChange, all
 * but the toggle then deselect the saved profile, and rubber-band selection is committed with
 * UpdateSharedSelection.
 */
using static VelocityX.Pages.Lighting_Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using VelocityX.Class;
using VelocityX.Controls;
using VelocityX.Pages.GPU_SWLightingEditor;
using TextBox = System.Windows.Controls.TextBox;

namespace VelocityX.Pages.GPU_HWLighting
{
    public partial class FWLighting : UserControl
    {
        /// <summary>
        /// Casts DataContext on every access, so every handler here needs a FWLighting_VM as
        /// DataContext; any other type makes the cast throw.
        /// </summary>
        private FWLighting_VM VM => (FWLighting_VM)DataContext;
        private Window _parentWindow;
        /// <summary>
        /// Cancels the running preview loop; null whenever no loop runs, which StopTimer relies on.
        /// </summary>
        private System.Threading.CancellationTokenSource _cts;
        /// <summary>
        /// One visual per preview LED, keyed by LED Id minus 1, the same index the preview loop
        /// uses into its colour array.
        /// </summary>
        private Dictionary<int, DrawingVisual> LedVisuals = new Dictionary<int, DrawingVisual>();
        /// <summary>
        /// Passed as the speed argument to every I2C read and write in this control.
        /// </summary>
        private int NV_I2C_speed = 200;
        /// <summary>
        /// Non-null only while a screen colour pick is in progress; btn_colorStraw_Click uses it to
        /// refuse a second overlay.
        /// </summary>
        private VelocityX.Pages.GPU_SWLightingEditor.ScreenColorStrawOverlay _overlayWindow;

        public FWLighting()
        {
            InitializeComponent();

            // Both banners span the two grid rows and align to the top, so this margin pushes them
            // below the 32-pixel tab row defined in the XAML.
            grid_ProfileLoadedHit.Margin = new Thickness(0, 32, 0, 0);
            grid_SaveSuccess.Margin = new Thickness(0, 32, 0, 0);
        }

        /// <summary>
        /// Activation starts the preview loop and deactivation stops it, so the card is polled only
        /// while the window is active.
        /// </summary>
        private void ParentWindow_Activated(object sender, EventArgs e)
        {
            StartTimer();
        }
        private void ParentWindow_Deactivated(object sender, EventArgs e)
        {
            StopTimer();
        }

        /// <summary>
        /// Stops any running loop first, so repeated Activated events or the call from Loaded never
        /// leave two loops polling at once. The task is discarded; its own catch blocks absorb
        /// cancellation and errors.
        /// </summary>
        public void StartTimer()
        {
            StopTimer();
            _cts = new System.Threading.CancellationTokenSource();
            _ = EffectLoopAsync(_cts.Token);
        }

        /// <summary>
        /// The loop checks the token between LEDs and between passes, so an I2C transfer already
        /// started finishes before the loop stops.
        /// </summary>
        public void StopTimer()
        {
            if (_cts != null)
            {
                _cts.Cancel();
                _cts.Dispose();
                _cts = null;
            }
        }

        /// <summary>
        /// Reads the card's LED colours until the token is cancelled. Device id, lock, LED list and
        /// zone-to-register map are captured once, so later layout changes are seen only when
        /// StartTimer runs it again. Each pass runs on the thread pool and then posts its colours
        /// to the UI thread; passes follow each other back to back, paced only by the I2C calls.
        /// </summary>
        private async System.Threading.Tasks.Task EffectLoopAsync(System.Threading.CancellationToken ct)
        {
            try
            {
                int deviceId = VM.TheLighting_Model.DeviceId_inTheSameType;
                object i2cLock = VM.I2cLock;
                var ledLayoutsToRead = VM.WYSIWYG.ToList();
                // Maps each zone key G to the register read for a single LED's colour below; LEDs
                // whose ControlLed_Group has no entry here are never read.
                var addressMap = VM.TheLighting_Model.MCU_Lighting_StaticLED_ReadAddress
                                .ToDictionary(x => x.G, x => x.Value_Bytecode_value);

                while (!ct.IsCancellationRequested)
                {
                    await System.Threading.Tasks.Task.Run(() =>
                    {
                        try
                        {
                            // Reused for every LED in the pass; only bytes 2 to 4 are read back
                            // out.
                            byte[] checkBytes = new byte[8];
                            // Be sure to enlarge the size of the array to match the number of LEDs
                            System.Windows.Media.Color[] colors = new System.Windows.Media.Color[ledLayoutsToRead.Count];

                            // An LED skipped by a missing register or a failed transfer keeps the
                            // default colour, whose alpha is 0, so DrawLedVisual leaves it empty
                            // for this pass.
                            foreach (var led in ledLayoutsToRead)
                            {
                                if (ct.IsCancellationRequested)
                                    break;

                                string zoneName = led.ControlLed_Group;
                                int ledFwId = led.ControlLed_FWId;
                                int ledLogicalIndex = led.Id - 1;

                                if (addressMap.TryGetValue(zoneName, out byte physicalMcuReg))
                                {
                                    // Write and read sit under one lock so other code taking the
                                    // same lock cannot run between selecting the LED and reading
                                    // it back. The write sends the LED's firmware id and six zero
                                    // bytes; a nonzero return from either call skips this LED.
                                    lock (i2cLock)
                                    {
                                        if (Dlls_Nvidia.Nvpower_I2CWriteEx_many(deviceId, NV_I2C_speed, 0x60,
                                            physicalMcuReg, new byte[] { (byte)ledFwId, 0, 0, 0, 0, 0, 0 }, 7) != 0)
                                            continue;

                                        if (Dlls_Nvidia.Nvpower_I2CReadEx_many(deviceId, NV_I2C_speed, 0x60,
                                            physicalMcuReg, checkBytes, checkBytes.Length) != 0)
                                            continue;
                                    }
                                    // Bytes 2, 3 and 4 become red, green and blue, e.g. FF, 40, 00
                                    // give #FF4000; FromRgb makes the colour opaque, so even black
                                    // from the card is drawn.
                                    Color newColor = Color.FromRgb(checkBytes[2], checkBytes[3], checkBytes[4]);

                                    // Assumes Ids run from 1 to the LED count, since Id minus 1
                                    // indexes an array sized to the list.
                                    colors[ledLogicalIndex] = newColor;
                                }
                            }

                            // BeginInvoke does not wait, so the next pass can start while this one
                            // is still queued. Position i in VM.WYSIWYG supplies the layout, which
                            // assumes list order matches Id minus 1 as used for the colours and
                            // the LedVisuals keys.
                            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
                            {
                                // A pass that finishes just after cancellation is dropped here
                                // instead of drawing over a stopped preview.
                                if (ct.IsCancellationRequested) return;

                                for (int i = 0; i < colors.Length; i++)
                                {
                                    if (LedVisuals.ContainsKey(i))
                                        DrawLedVisual(LedVisuals[i], VM.WYSIWYG[i], colors[i]);
                                }
                            }));
                        }
                        catch (Exception ex)
                        {
                        }
                    }, ct);
                }
            }
            catch (OperationCanceledException)
            {

            }
            catch (Exception ex)
            {

            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Sets IsSWcaller false, disables the mode-switch panel bound to IsEnableModeSwitch,
            // and clears every zone check box before choosing a start-up path.
            VM.TheLighting_Model.IsEverLoadHWLightingPage = true;
            VM.TheLighting_Model.IsSWcaller = false;
            VM.IsEnableModeSwitch = false;
            foreach(var zone in VM.TheLighting_Model.FWZoneControlLedLayouts)
            {
                zone.IsSelected = false;
            }

            // With a working profile, it is pushed to the card. With none and no saved profile
            // selected, the card's current state is read into a profile made from the first saved
            // one. Otherwise the selected saved profile is applied.
            if (VM.CurrentFWProfile != null)
            {
                // Hidden and deselected before ApplyCurrentFWProfileToHardware, so no LED shows a
                // selection ring on entry.
                foreach (var profile in VM.CurrentFWProfile.LedStates)
                {
                    profile.IsSelected = false;
                    profile.IsVisible = false;
                }
                VM.ApplyCurrentFWProfileToHardware();
            }
            else if (VM.TheLighting_Model.FWProfiles.FirstOrDefault(d => d.IsSelected == true) == null)
            {
                // FWProfiles must hold at least one profile. Every effect is deselected so that
                // only the ones matching the hardware readback below get marked.
                VM.CurrentFWProfile = VM.MakeCopiedProfileFrom(VM.TheLighting_Model.FWProfiles[0]);
                foreach (var effect in VM.CurrentFWProfile.FWeffects)
                {
                    effect.IsSelected = false;
                }
                // One readback per distinct zone key G found in ControlLedLayouts.
                foreach (var zone in VM.TheLighting_Model.ControlLedLayouts.Select(x => x.G).Distinct().ToList())
                {
                    byte MCU_modeAddress = VM.TheLighting_Model.MCU_Lighting_Mode_ReadAddress.FirstOrDefault(d => d.G == zone).Value_Bytecode_value;
                    int deviceId_inTheSameType = VM.TheLighting_Model.DeviceId_inTheSameType;
                    // Writes seven zero bytes to the zone's mode register, then reads eight back:
                    // byte 1 identifies the effect and bytes 2 to 7 hold its settings. The zone's
                    // transfers run under VM.I2cLock, so a preview pass still running cannot
                    // interleave with them.
                    lock (VM.I2cLock)
                    if (Dlls_Nvidia.Nvpower_I2CWriteEx_many(deviceId_inTheSameType, NV_I2C_speed, 0x60, MCU_modeAddress, new byte[7], 7) == 0)
                    {
                        byte[] readBuffer = new byte[8];
                        if (Dlls_Nvidia.Nvpower_I2CReadEx_many(deviceId_inTheSameType, NV_I2C_speed, 0x60, MCU_modeAddress, readBuffer, readBuffer.Length) == 0)
                        {
                            byte _effect = readBuffer[1];
                            // Matches both the effect byte and the zone, since each zone has its
                            // own effect entries; with no match the zone stays deselected.
                            var targetEffect = VM.CurrentFWProfile.FWeffects.FirstOrDefault(l => l.Mode_Bytecode_value == _effect && l.G == zone);
                            if (targetEffect != null)
                            {
                                targetEffect.IsSelected = true;
                                // Static and Logo carry per-LED colours instead of effect
                                // settings, so each LED of the zone is read in turn and continue
                                // skips the parameter decoding below.
                                if (targetEffect.Mode == "Static" || targetEffect.Mode == "Logo")
                                {
                                    // Switches to the zone's static colour register by parsing the
                                    // zone name case-insensitively into LED_Static_ReadAddress;
                                    // Enum.Parse throws if the name matches no member.
                                    MCU_modeAddress = Convert.ToByte(Enum.Parse(typeof(LED_Static_ReadAddress), zone, true));
                                    foreach (var chosen in VM.CurrentFWProfile.LedStates)
                                    {
                                        if (chosen.ControlLed_Group == zone)
                                        {
                                            // Each LED in the zone is hidden and active; one
                                            // reading back #000000 is then marked inactive. Bytes
                                            // 00, 80, FF give "#0080FF".
                                            chosen.IsVisible = false;
                                            chosen.IsActive = true;
                                            if (Dlls_Nvidia.Nvpower_I2CWriteEx_many(deviceId_inTheSameType, NV_I2C_speed, 0x60, MCU_modeAddress, new byte[] { Convert.ToByte(chosen.ControlLed_FWId), 0, 0, 0, 0, 0, 0 }, 7) == 0)
                                            {
                                                var buffer = new byte[8];
                                                if (Dlls_Nvidia.Nvpower_I2CReadEx_many(deviceId_inTheSameType, NV_I2C_speed, 0x60, MCU_modeAddress, buffer, readBuffer.Length) == 0)
                                                {
                                                    var hex_R2 = buffer[2];
                                                    var hex_R3 = buffer[3];
                                                    var hex_R4 = buffer[4];
                                                    chosen.LedColorString = $"#{hex_R2.ToString("X2")}{hex_R3.ToString("X2")}{hex_R4.ToString("X2")}";
                                                    if (chosen.LedColorString == "#000000")
                                                        chosen.IsActive = false;
                                                }
                                            }
                                        }
                                    }
                                    continue;
                                }
                                targetEffect.IsSelected = true;
                                // Byte 2 goes to B_value unchanged, while byte 3 is stored
                                // inverted: 55 gives S_value 200.
                                targetEffect.B_value = readBuffer[2];
                                targetEffect.S_value = 255 - readBuffer[3];
                                // Six hex digits with no leading '#', unlike LedColorString above:
                                // bytes FF, 00, 80 give "FF0080".
                                targetEffect.ColorString = $"{readBuffer[5].ToString("X2")}{readBuffer[6].ToString("X2")}{readBuffer[7].ToString("X2")}";
                                if (targetEffect.Mode == "Burst" || targetEffect.Mode == "Supernova")
                                {
                                    // For Burst and Supernova, byte 4 packs a flag with a count:
                                    // above 128 the flag is set and 128 is subtracted, so 133
                                    // gives Q_value 5 with D_value true, while 128 itself gives
                                    // Q_value 128 with D_value false. Other effects read byte 4
                                    // only as a flag, true for any nonzero value.
                                    if (readBuffer[4] > 128)
                                    {
                                        readBuffer[4] -= 128;
                                        targetEffect.Q_value = readBuffer[4];
                                        targetEffect.D_value = true;
                                    }
                                    else
                                    {
                                        targetEffect.Q_value = readBuffer[4];
                                        targetEffect.D_value = false;
                                    }
                                }
                                else
                                {
                                    targetEffect.D_value = Convert.ToBoolean(readBuffer[4]);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // A saved profile is already selected, so its settings are applied.
                VM.SelectedFWprofiles_SettingApply();
            }


            // Remove-then-add keeps exactly one subscription even when Loaded fires more than
            // once, as WPF does when a control re-enters the tree; the window events below use the
            // same pattern.
            ScreenColorStraw.ColorPicked -= OnColorPicked;
            ScreenColorStraw.ColorPicked += OnColorPicked;
            ScreenColorStraw.ColorPreviewChanged -= OnColorPreviewChanged;
            ScreenColorStraw.ColorPreviewChanged += OnColorPreviewChanged;

            // Visuals are built before the loop can start, since the loop's UI callback draws only
            // into indexes present in LedVisuals.
            InitializeLedVisuals();
            // GetWindow returns null when the control is not in a window; then no loop starts
            // here.
            _parentWindow = Window.GetWindow(this);
            if (_parentWindow != null)
            {
                _parentWindow.Activated -= ParentWindow_Activated;
                _parentWindow.Activated += ParentWindow_Activated;

                _parentWindow.Deactivated -= ParentWindow_Deactivated;
                _parentWindow.Deactivated += ParentWindow_Deactivated;

                // Activated does not fire for a window that is already active, so the loop is
                // started directly.
                if (_parentWindow.IsActive)
                {
                    StartTimer();
                }
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Id -1 on the working profile, the same value CancelProfileSelected sets.
            if (VM.CurrentFWProfile != null)
                VM.CurrentFWProfile.Id = -1;


            // The loop stops, the colour picker is stopped and its overlay closed, and every
            // handler hooked in Loaded is removed, so nothing keeps calling into this control
            // after unload.
            StopTimer();

            ScreenColorStraw.Stop();
            _overlayWindow?.Close();
            _overlayWindow = null;

            ScreenColorStraw.ColorPicked -= OnColorPicked;
            ScreenColorStraw.ColorPreviewChanged -= OnColorPreviewChanged; 
            if (_parentWindow != null)
            {
                _parentWindow.Activated -= ParentWindow_Activated;

                _parentWindow.Deactivated -= ParentWindow_Deactivated;

                _parentWindow = null;
            }
        }

        private void InitializeLedVisuals()
        {
            // Returns early if the named host does not exist yet. Clearing both the host and the
            // dictionary lets a repeated Loaded rebuild from scratch; for a repeated Id,
            // LedVisuals keeps only the last visual.
            if (VisualHostContainer == null) return;
            VisualHostContainer.Children.Clear();
            LedVisuals.Clear();

            foreach (var led in VM.WYSIWYG)
            {
                int index = led.Id - 1;
                var visual = new DrawingVisual();
                VisualHostContainer.Children.Add(visual);
                LedVisuals[index] = visual;
            }
        }

        /// <summary>
        /// RenderOpen replaces whatever the visual drew before, so each call redraws the LED; a
        /// colour with alpha 0 leaves it empty, which is how unread LEDs go dark. The glow is solid
        /// from the centre out to GradientRatio, then fades. PreviewLed at (100, 50), 20 by 10,
        /// gives centre (110, 55) with radii 10 and 5.
        /// </summary>
        private void DrawLedVisual(DrawingVisual visual,LedState ledData, System.Windows.Media.Color newColor)
        {
            using (var dc = visual.RenderOpen())
            {
                if(newColor.A != 0)
                {
                    // create radial gradient brush
                    var radialBrush = new System.Windows.Media.RadialGradientBrush();

                    // create a fully transparent version of the color, which is used for the gradient ending point
                    System.Windows.Media.Color transparentColor = System.Windows.Media.Color.FromArgb(0, newColor.R, newColor.G, newColor.B);

                    // add gradient stops
                    radialBrush.GradientStops.Add(new System.Windows.Media.GradientStop(newColor, 0.0));
                    radialBrush.GradientStops.Add(new System.Windows.Media.GradientStop(newColor, ledData.GradientRatio));
                    radialBrush.GradientStops.Add(new System.Windows.Media.GradientStop(transparentColor, 1.0));

                    // calculate ellipse parameters
                    System.Windows.Point center = new System.Windows.Point(
                        ledData.PreviewLed_X + (ledData.PreviewLed_Width / 2),
                        ledData.PreviewLed_Y + (ledData.PreviewLed_Height / 2)
                    );

                    // draw ellipse
                    dc.DrawEllipse(
                        radialBrush,
                        null,
                        center,
                        ledData.PreviewLed_Width / 2,
                        ledData.PreviewLed_Height / 2
                    );
                }
                dc.Close();
            }
        }

        /// <summary>
        /// Replaces the visual's content with a red disc of the given radius and a 2-pixel yellow
        /// outline, centred at (x, y).
        /// </summary>
        private void DrawSimpleRedCircle(DrawingVisual visual, double x, double y, double radius)
        {
            using (var dc = visual.RenderOpen())
            {
                dc.DrawEllipse(System.Windows.Media.Brushes.Red,new System.Windows.Media.Pen(System.Windows.Media.Brushes.Yellow,2),new System.Windows.Point(x, y),radius,radius);
                dc.Close();
            }
        }

        /// <summary>
        /// Capturing the mouse keeps move and release events coming when the drag leaves the
        /// canvas. The LED ring overlay above has hit testing off, so presses on LEDs reach this
        /// canvas too.
        /// </summary>
        private void SelectionCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _startPoint = e.GetPosition(SelectionCanvas);

            // click canvas to clear all temp selections, to overwrite the new one
            foreach (var item in VM.CurrentFWProfile.LedStates)
                item.IsTempSelected = false;

            // The rectangle starts as a point at the press position, and MouseMove grows it.
            Canvas.SetLeft(SelectionRectangle, _startPoint.X);
            Canvas.SetTop(SelectionRectangle, _startPoint.Y);
            SelectionRectangle.Width = 0;
            SelectionRectangle.Height = 0;
            SelectionRectangle.Visibility = Visibility.Visible;

            SelectionCanvas.CaptureMouse();
        }

        /// <summary>
        /// Runs only while the left button is held. Min and Abs normalise the rectangle so a drag
        /// in any direction works: start (50, 40) and current (20, 70) give x 20, y 40, w 30, h 30.
        /// </summary>
        private void SelectionCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            // Ctrl is read on every move, so pressing or releasing it mid-drag switches mode at
            // once.
            bool isCtrlPressed = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);

            Point currentPoint = e.GetPosition(SelectionCanvas);
            double x = Math.Min(currentPoint.X, _startPoint.X);
            double y = Math.Min(currentPoint.Y, _startPoint.Y);
            double w = Math.Abs(currentPoint.X - _startPoint.X);
            double h = Math.Abs(currentPoint.Y - _startPoint.Y);

            Canvas.SetLeft(SelectionRectangle, x);
            Canvas.SetTop(SelectionRectangle, y);
            SelectionRectangle.Width = w;
            SelectionRectangle.Height = h;

            // Hidden LEDs are never picked. With Ctrl, XOR toggles against the committed
            // selection: a selected LED inside the rectangle turns off, an unselected one turns
            // on, and LEDs outside keep their state. Without Ctrl, the rectangle alone decides.
            foreach (var item in VM.CurrentFWProfile.LedStates)
            {
                if (!item.IsVisible)
                {
                    item.IsTempSelected = false;
                    continue;
                }

                bool isIntersected = CircleIntersectsRect(x, y, w, h, item.ControlLed_X, item.ControlLed_Y, item.ControlLed_Width, item.ControlLed_Height);

                if (isCtrlPressed)
                {
                    item.IsTempSelected = item.IsSelected ^ isIntersected;
                }
                else
                {
                    item.IsTempSelected = isIntersected;
                }
            }
        }

        /// <summary>
        /// Every LED takes its temporary state, including those never touched. The press already
        /// cleared all temporary flags, so if no move arrives during a click, the whole selection
        /// is cleared, Ctrl or not. UpdateSharedSelection then publishes the result.
        /// </summary>
        private void SelectionCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SelectionRectangle.Visibility = Visibility.Collapsed;
            SelectionCanvas.ReleaseMouseCapture();

            foreach (var item in VM.CurrentFWProfile.LedStates)
            {
                item.IsSelected = item.IsTempSelected;
                item.IsTempSelected = false;
            }
            VM.UpdateSharedSelection();
        }

        /// <summary>
        /// Treats the LED as a circle with radius half its smaller side, centred in its box.
        /// Clamping the centre into the rectangle gives the rectangle's nearest point, and the test
        /// passes when that point lies within the radius. LED (0, 0, 20, 20) has centre (10, 10)
        /// and radius 10: a rectangle from (15, 15) is 50 away squared and hits, one from (18, 18)
        /// is 128 away and misses.
        /// </summary>
        private bool CircleIntersectsRect(double rectX, double rectY, double rectW, double rectH,double itemX, double itemY, double itemWidth, double itemHeight)
        {
            double radius = Math.Min(itemWidth, itemHeight) / 2.0;
            double circleCenterX = itemX + (itemWidth / 2.0);
            double circleCenterY = itemY + (itemHeight / 2.0);
            double leftEdge = rectX;
            double topEdge = rectY;
            double rightEdge = rectX + rectW;
            double bottomEdge = rectY + rectH;
            double closestX = Math.Max(leftEdge, Math.Min(circleCenterX, rightEdge));
            double closestY = Math.Max(topEdge, Math.Min(circleCenterY, bottomEdge));
            double deltaX = circleCenterX - closestX;
            double deltaY = circleCenterY - closestY;
            double distanceSquared = (deltaX * deltaX) + (deltaY * deltaY);
            return distanceSquared <= (radius * radius);
        }

        /// <summary>
        /// Ignores clicks while an overlay is open, so only one pick runs at a time. It sets
        /// IsColorStrawing, which the toggle shows through a one-way binding, then shows the
        /// overlay and starts sampling; OnColorPicked or Unloaded ends the pick.
        /// </summary>
        private void btn_colorStraw_Click(object sender, RoutedEventArgs e)
        {
            if (_overlayWindow != null)
            {
                return;
            }
            VM.IsColorStrawing = true;

            _overlayWindow = new ScreenColorStrawOverlay();
            _overlayWindow.Show();

            ScreenColorStraw.Start();
        }
        /// <summary>
        /// BeginInvoke runs the update on this control's dispatcher whatever thread raises the
        /// event. Previews update only the picker and the overlay, never HandleEffectChange, so
        /// nothing reaches the card until a colour is picked.
        /// </summary>
        private void OnColorPreviewChanged(System.Windows.Media.Color color)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                VM.ColorPickerVm.DisplayBrush = new SolidColorBrush(color);
                VM.ColorPickerVm.SyncAllFromColor(color);

                _overlayWindow?.UpdatePreviewColor(color);
            }));
        }

        /// <summary>
        /// Unlike a preview, a pick applies the colour through HandleEffectChange, closes the
        /// overlay, clears IsColorStrawing and deselects any saved profile.
        /// </summary>
        private void OnColorPicked(System.Windows.Media.Color color)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                VM.ColorPickerVm.DisplayBrush = new SolidColorBrush(color);
                VM.ColorPickerVm.SyncAllFromColor(color);
                VM.HandleEffectChange();
                if (_overlayWindow != null)
                {
                    _overlayWindow.Close();
                    _overlayWindow = null;
                }
                VM.IsColorStrawing = false;
                CancelProfileSelected();
            }));
        }

        /// <summary>
        /// Press point of the rubber-band selection, in SelectionCanvas coordinates.
        /// </summary>
        private System.Windows.Point _startPoint;
        /// <summary>
        /// isDragging and clickPosition serve the toolbox drag below, not the rubber band.
        /// </summary>
        private bool isDragging;
        private System.Windows.Point clickPosition;

        /// <summary>
        /// Stores where inside the border it was grabbed, so the border does not jump to the
        /// pointer, and captures the mouse.
        /// </summary>
        private void Lededit_toolbox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Border border)
            {
                isDragging = true;
                clickPosition = e.GetPosition(border);
                border.CaptureMouse();
            }
        }

        /// <summary>
        /// Moves the border through its top-left margin, clamped to the parent: in an 800-wide
        /// parent, a 200-wide border's left edge stays within 0 to 600. A border wider than its
        /// parent is pinned at 0 by Max.
        /// </summary>
        private void Lededit_toolbox_MouseMove(object sender, MouseEventArgs e)
        {
            if (sender is Border border && isDragging)
            {
                if (border.Parent is FrameworkElement parent)
                {
                    Point currentPos = e.GetPosition(parent);
                    double newLeft = currentPos.X - clickPosition.X;
                    double newTop = currentPos.Y - clickPosition.Y;
                    newLeft = Math.Max(0, Math.Min(newLeft, parent.ActualWidth - border.ActualWidth));
                    newTop = Math.Max(0, Math.Min(newTop, parent.ActualHeight - border.ActualHeight));
                    border.Margin = new Thickness(newLeft, newTop, 0, 0);
                }
            }
        }

        private void Lededit_toolbox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is Border border)
            {
                isDragging = false;
                border.ReleaseMouseCapture();
            }
        }





        /// <summary>
        /// The toast is searched in the radio button's parent, which the profile template makes a
        /// Grid holding both.
        /// </summary>
        private void radiobtn_profile_MouseEnter(object sender, MouseEventArgs e)
        {
            var rb = sender as RadioButton;
            if (rb != null)
            {
                var toast = Functions.FindChild<ProfileToast>(rb.Parent, null);
                toast?.Show();
            }
        }

        /// <summary>
        /// The close countdown starts only if the pointer has not moved onto the toast, so the user
        /// can hover into it.
        /// </summary>
        private void radiobtn_profile_MouseLeave(object sender, MouseEventArgs e)
        {
            var rb = sender as RadioButton;
            if (rb != null)
            {
                var toast = Functions.FindChild<ProfileToast>(rb.Parent, null);
                if (toast != null && !toast.IsMouseOver)
                {
                    toast.BeginCloseCountdown();
                }
            }
        }

        /// <summary>The toast sits in the profile's template, so its DataContext is that profile.</summary>
        private void ProfileToast_DeleteProfile_Click(object sender, EventArgs e)
            => VM.ProfileDeleteCommand.Execute(((FrameworkElement)sender).DataContext);

        private void btn_profileSave_Click(object sender, RoutedEventArgs e)
        {
            popup_saveSelector.IsOpen = true;
        }

        /// <summary>
        /// The popup closes whatever the outcome. Success shows the banner through
        /// IsGrid_SaveSuccessShow, which btn_Close_SaveSuccess_Click later hides; failure opens a
        /// modal error window owned by this window.
        /// </summary>
        private void ProfileSaveSelector_Save_Click(object sender, CustomEventArgs e)
        {
            var result = VM.SaveAsNew(e);
            popup_saveSelector.IsOpen = false;

            if (result.IsSuccess)
            {
                txtMessage.Text = $"“{result.ProfileName}” saved and applied to “{result.SlotId}”.";
                VM.IsGrid_SaveSuccessShow = true;
            }
            else
            {
                var errorWindow = new SaveErrorWindow
                {
                    Message = "Unable to save. Please try again.\nError: " + result.ErrorMessage,
                    Owner = Window.GetWindow(this)
                };
                errorWindow.ShowDialog();
            }
        }

        private void ProfileSaveSelector_Cancel_Click(object sender, EventArgs e)
        {
            popup_saveSelector.IsOpen = false;
        }

        // Numeric-only input validation for the RGB text boxes
        private void CheckIsNumeric(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Rejects the whole input if any character is outside 0-9; an empty string matches
            // nothing and passes.
            e.Handled = System.Text.RegularExpressions.Regex.IsMatch(e.Text, "[^0-9]+");
        }

        /// <summary>
        /// Accepts only 0-9, a-f and A-F. Once the box holds six characters, typing is blocked
        /// unless a selection is being replaced, so "FF8000" cannot grow to seven.
        /// </summary>
        private void CheckHexInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            string input = e.Text;

            foreach (char c in input)
            {
                if (!(char.IsDigit(c) || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F')))
                {
                    e.Handled = true;
                    return;
                }
            }

            if (sender is TextBox tb && tb.Text.Length >= 6 && tb.SelectionLength == 0)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// The text is pushed to the bound source before HandleEffectChange so the view model sees
        /// the new value. A sender that is not a TextBox arrives as null and does nothing.
        /// </summary>
        private void CommitColorChange(System.Windows.Controls.TextBox textBox)
        {
            if (textBox == null) return;
            textBox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty)?.UpdateSource();

            VM.HandleEffectChange();
            CancelProfileSelected();
        }

        /// <summary>
        /// Enter commits and drops keyboard focus. Escape reloads the text from the bound source
        /// with UpdateTarget, discarding the edit. Both mark the key handled.
        /// </summary>
        private void HandleCommonKeyLogic(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (!(sender is System.Windows.Controls.TextBox tb)) return;

            if (e.Key == System.Windows.Input.Key.Enter)
            {
                CommitColorChange(tb);
                Keyboard.ClearFocus();
                e.Handled = true;
            }
            else if (e.Key == System.Windows.Input.Key.Escape)
            {
                var binding = tb.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
                binding?.UpdateTarget();
                Keyboard.ClearFocus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The RGB and hex boxes share the same key handling.
        /// </summary>
        private void TextBox_RGB_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e) => HandleCommonKeyLogic(sender, e);
        private void TextBox_Hex_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e) => HandleCommonKeyLogic(sender, e);

        private void OnColorTextBoxLostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            CommitColorChange(sender as System.Windows.Controls.TextBox);
        }
        /// <summary>
        /// Deselects each selected saved profile and saves the model once per such profile; with
        /// none selected, nothing is written. CurrentFWProfile must be non-null whenever a profile
        /// is selected.
        /// </summary>
        private void CancelProfileSelected()
        {
            foreach (var profile in VM.TheLighting_Model.FWProfiles)
            {
                if (profile.IsSelected)
                {
                    profile.IsSelected = false;
                    VM.CurrentFWProfile.Id = -1;
                    VM.Save(VM.TheLighting_Model);
                }
            }
        }

        /// <summary>
        /// Same order as CommitColorChange: update the source, apply through HandleEffectChange,
        /// then deselect the saved profile.
        /// </summary>
        private void CommitSliderChange(Slider slider)
        {
            if (slider == null) return;
            slider.GetBindingExpression(RangeBase.ValueProperty)?.UpdateSource();
            VM.HandleEffectChange();
            CancelProfileSelected();
        }

        /// <summary>
        /// Hooked to PreviewMouseLeftButtonUp, so a slider drag commits once, when the button is
        /// released.
        /// </summary>
        private void OnSettingMouseInputCompleted(object sender, MouseButtonEventArgs e)
        {
            CommitSliderChange(sender as Slider);
        }

        /// <summary>
        /// Only arrow keys commit, and on KeyUp, after the slider has already moved.
        /// </summary>
        private void OnSettingKeyInputCompleted(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Left || e.Key == System.Windows.Input.Key.Right ||
                e.Key == System.Windows.Input.Key.Down || e.Key == System.Windows.Input.Key.Up)
            {
                CommitSliderChange(sender as Slider);
            }
        }

        /// <summary>
        /// Steps by SmallChange, or by 1 when SmallChange is 0; RangeBase clamps the result to
        /// Minimum and Maximum. Handled keeps the wheel from also reaching enclosing elements.
        /// </summary>
        private void OnSliderMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            if (sender is Slider slider)
            {
                double step = slider.SmallChange > 0 ? slider.SmallChange : 1;
                slider.Value += (e.Delta > 0 ? step : -step);
                CommitSliderChange(slider);
                e.Handled = true;
            }
        }
        /// <summary>
        /// The performance and lab tab buttons uncheck themselves as soon as they are checked, so
        /// only the lighting tab stays checked.
        /// </summary>
        private void radioBtn_ImmediatelyUncheck(object sender, RoutedEventArgs e)
        {
            ((RadioButton)sender).IsChecked = false;
        }

        /// <summary>
        /// Applies the toggled direction without deselecting the saved profile, unlike the slider
        /// and colour handlers.
        /// </summary>
        private void btn_direction_reverse_Click(object sender, RoutedEventArgs e)
        {
            VM.HandleEffectChange();

        }

        /// <summary>
        /// Modifiers must be exactly Ctrl or exactly Alt; any extra key skips both. Ctrl reads
        /// eight bytes from a fixed register under VM.I2cLock and shows bytes 4 to 7 as lowercase
        /// hex, so 01, 02, 0a, ff give "01.02.0a.ff"; nothing shows if a transfer fails. Alt
        /// toggles the PicF image and marks the click handled.
        /// </summary>
        private void DockPanel_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Control)
            {
                string fwversion = null;
                lock (VM.I2cLock)
                {

                    int resultCode = Dlls_Nvidia.Nvpower_I2CWriteEx_many(VM.TheLighting_Model.DeviceId_inTheSameType, NV_I2C_speed, 0x60, 0x81, new byte[7], 7);

                    if (resultCode == 0)
                    {
                        byte[] readBuffer = new byte[8];
                        if (Dlls_Nvidia.Nvpower_I2CReadEx_many(VM.TheLighting_Model.DeviceId_inTheSameType, NV_I2C_speed, 0x60, 0x81, readBuffer, readBuffer.Length) == 0)
                        {
                            var fw3 = readBuffer[4]; var fw2 = readBuffer[5]; var fw1 = readBuffer[6]; var fw0 = readBuffer[7];

                            fwversion = fw3.ToString("x2") + "." + fw2.ToString("x2") + "." + fw1.ToString("x2") + "." + fw0.ToString("x2");
                        }
                    }

                }
                if (fwversion != null)
                    MessageBox.Show("Lighting FW ver: " + fwversion);
            }
            if (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Alt)
            {
                if (PicF.Visibility == Visibility.Visible)
                {
                    PicF.Visibility = Visibility.Collapsed;
                }
                else
                {
                    PicF.Visibility = Visibility.Visible;
                }
                e.Handled = true;
            }

        }

        /// <summary>
        /// Combo index when the drop-down opened; -1 until it first opens.
        /// </summary>
        private int _lastSelectedIndex = -1;
        private void combobox_ledeffects_DropDownOpened(object sender, EventArgs e)
        {
            var combo = sender as ComboBox;
            _lastSelectedIndex = combo.SelectedIndex;
        }

        /// <summary>
        /// Deselects the saved profile only when a different, valid entry was picked; closing
        /// without a change does nothing.
        /// </summary>
        private void combobox_ledeffects_DropDownClosed(object sender, EventArgs e)
        {
            var combo = sender as ComboBox;
            if (combo.SelectedIndex != -1 && combo.SelectedIndex != _lastSelectedIndex)
            {
                CancelProfileSelected();
                _lastSelectedIndex = combo.SelectedIndex;
            }
        }

        private void btn_Close_SaveSuccess_Click(object sender, RoutedEventArgs e)
        {
            VM.IsGrid_SaveSuccessShow = false;
        }

        private void btn_CurrentProfileReset_close_Click(object sender, RoutedEventArgs e)
        {
            popup_CurrentProfile_ResetWarning.IsOpen = false;
        }

        /// <summary>
        /// Opens the reset warning; both of its buttons close it, and the confirm button also loads
        /// the default profile through ProfileLoadDefaultCommand.
        /// </summary>
        private void btn_sidebar_reset_Click(object sender, RoutedEventArgs e)
        {
            popup_CurrentProfile_ResetWarning.IsOpen = true;
        }
    }

}
