/*
 * Code-behind for a WPF lighting-effect editor. Its handlers forward user actions to the
 * LightEffectEditor_VM taken from DataContext, and a few drive purely visual behaviour directly.
 * On load it subscribes to the screen colour picker's events, links an external horizontal
 * scrollbar to the frame list's internal ScrollViewer, and makes sure the profile has at least one
 * frame; on unload it stops the picker and unsubscribes. LED selection on the canvas runs in two
 * phases: mouse moves write IsTempSelected on each LED, and button-up copies that into IsSelected
 * before asking the VM to recompute the shared selection. Other handlers cover frame durations,
 * inline frame renaming, Ctrl/Shift multi-select, a draggable LED toolbox, the save and reset
 * popups, and a Ctrl+right-click firmware version readout.
 */
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives; 
using System.Windows.Input;
using System.Windows.Media;
using VelocityX.Controls;
using VelocityX.Class;

namespace VelocityX.Pages.GPU_SWLightingEditor
{
    public partial class LightEffectEditor : UserControl
    {
        #region variable

        // --- 1. Identity and reference ---
        private LightEffectEditor_VM VM => (LightEffectEditor_VM)DataContext;
        /// <summary>
        /// The overlay window exists only while a screen colour pick is in progress.
        /// btn_colorStraw_Click uses a non-null value to refuse a second overlay, and OnColorPicked
        /// and UserControl_Unloaded close it and set it back to null.
        /// </summary>
        private ScreenColorStrawOverlay? _overlayWindow;
        /// <summary>
        /// Starts as a detached placeholder ScrollViewer that is not in the visual tree.
        /// UserControl_Loaded replaces it with the frame list's own ScrollViewer, which can be null
        /// if FindChild finds none, so the handlers still null-check it.
        /// </summary>
        private ScrollViewer _listboxScrollViewer = new ScrollViewer();


        // --- 2. State tracking (Drag/Rect selection) ---
        private Point _startPoint;
        /// <summary>
        /// Set by the toolbox's mouse-down and cleared by its mouse-up; the toolbox MouseMove
        /// handler moves the border only while this is true.
        /// </summary>
        private bool isDragging=false; // Is LED Toolbox in dragging state
        /// <summary>
        /// Offset of the pointer inside the toolbox border at mouse-down. MouseMove subtracts it so
        /// the border keeps the same grip point instead of jumping its top-left corner to the
        /// cursor.
        /// </summary>
        private Point clickPosition;
        #endregion





        #region initialize function
        public LightEffectEditor()
        {
            InitializeComponent();
            // These named overlay grids exist only after InitializeComponent, so their 32-unit top
            // margin has to be set after that call.
            grid_ProfileLoadedHit.Margin = new Thickness(0, 32, 0, 0);
            grid_NoAvailableFrameHit.Margin = new Thickness(0, 32, 0, 0);
            grid_SaveSuccess.Margin= new Thickness(0, 32, 0, 0);
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            VM.TheLighting_Model.IsSWcaller = true;

            // Removing the handler before adding it keeps exactly one subscription even if Loaded
            // fires again when the control is re-added to the tree; removing a handler that is not
            // attached does nothing.
            ScreenColorStraw.ColorPicked -= OnColorPicked;
            ScreenColorStraw.ColorPicked += OnColorPicked;
            ScreenColorStraw.ColorPreviewChanged -= OnColorPreviewChanged; 
            ScreenColorStraw.ColorPreviewChanged += OnColorPreviewChanged; 


            // Searches the ListBox's visual tree for its templated ScrollViewer. By Loaded the
            // template has been applied; if none is found, the external scrollbar stays unwired.
            _listboxScrollViewer = Functions.FindChild<ScrollViewer>(listbox_frames);
            if (_listboxScrollViewer != null)
            {
                ExternalScrollBar.ValueChanged -= ExternalScrollBar_ValueChanged;
                ExternalScrollBar.ValueChanged += ExternalScrollBar_ValueChanged;
                _listboxScrollViewer.ScrollChanged -= ListboxScrollViewer_ScrollChanged;
                _listboxScrollViewer.ScrollChanged += ListboxScrollViewer_ScrollChanged;
                // Brings the scrollbar's range, thumb size and value in line with the list once,
                // before any ScrollChanged arrives.
                UpdateExternalScrollBar();
            }

            // A profile with no frames gets one through the VM's "Add" command, so the editor
            // never opens on an empty frame list. The next line relies on that frame ending up at
            // index 0.
            if (VM.CurrentSWProfile.Frames.Count == 0)
            {
                VM.FrameControl("Add", null);
                VM.CurrentSWProfile.Frames[0].Name ="Frame";
            }

            // CurrentFrame is set to null and then back to the same frame. A setter that ignores
            // assignments of an equal value would otherwise skip the update, so both assignments
            // count as changes and everything bound to CurrentFrame is refreshed for the loaded
            // frame.
            Lighting_Model.Frame frame = VM.CurrentFrame;
            VM.CurrentFrame = null;
            VM.CurrentFrame = frame;
       }

        private void btn_colorStraw_Click(object sender, RoutedEventArgs e)
        {
            // A second click while a pick is already running is ignored.
            if (_overlayWindow != null) return;

            // IsColorStrawing is raised before the overlay is shown, and OnColorPicked lowers it
            // once the final colour arrives.
            VM.IsColorStrawing = true;
            _overlayWindow = new ScreenColorStrawOverlay();
            _overlayWindow.Show();

            // Let the stray class listen to the mouse.
            ScreenColorStraw.Start();

        }
        /// <summary>
        /// Live preview while the pointer moves over the screen. Dispatcher.BeginInvoke runs the
        /// update on this control's UI thread whichever thread raises the event, and queues it
        /// instead of blocking the caller.
        /// </summary>
        private void OnColorPreviewChanged(System.Windows.Media.Color color) 
        {
            Dispatcher.BeginInvoke(() =>
            {
                VM.ColorPickerVm.DisplayBrush = new SolidColorBrush(color);
                VM.ColorPickerVm.SyncAllFromColor(color);
                // The null-conditional call covers previews queued before OnColorPicked closed the
                // overlay and cleared the field.
                _overlayWindow?.UpdatePreviewColor(color);
            });
        }

        /// <summary>
        /// Final pick: updates the picker the same way as a preview, then closes the overlay and
        /// clears IsColorStrawing so the straw button can start a new pick.
        /// </summary>
        private void OnColorPicked(System.Windows.Media.Color color)
        {
            Dispatcher.BeginInvoke(() =>
            {
                VM.ColorPickerVm.DisplayBrush = new SolidColorBrush(color);
                VM.ColorPickerVm.SyncAllFromColor(color);
                if (_overlayWindow != null)
                {
                    _overlayWindow.Close();
                    _overlayWindow = null;
                }
                VM.IsColorStrawing = false;
            });
        }
        #endregion

        #region close function
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            VM.CurrentSWProfile.Id = -1;

            // Stops the picker before closing the overlay, so no further colour events target a
            // closed window.
            ScreenColorStraw.Stop();
            _overlayWindow?.Close();
            _overlayWindow = null;
            // ScreenColorStraw is used through its type, so its events outlive this control;
            // unsubscribing keeps the picker from holding and calling an unloaded editor.
            ScreenColorStraw.ColorPicked -= OnColorPicked;
            ScreenColorStraw.ColorPreviewChanged -= OnColorPreviewChanged;

        }
        #endregion


        #region MouseWheel of listbox_frames and scrollbar of listbox_frames

        #region ListBox frame control function
        /// <summary>
        /// ExternalScrollBar change
        /// </summary>
        private void ExternalScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_listboxScrollViewer != null)
            {
                // The scrollbar value is passed straight through as the horizontal offset, in
                // whatever units the ScrollViewer reports. listbox_frames_SelectionChanged and the
                // wheel handler treat one unit as one frame card.
                _listboxScrollViewer.ScrollToHorizontalOffset(e.NewValue);
            }
        }
        /// <summary>
        /// listboxscrollViewer change
        /// </summary>
        private void ListboxScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Update as long as there are changes in the range, offset, or viewport.
            if (e.ExtentWidthChange != 0 ||
                e.ViewportWidthChange != 0 ||
                e.HorizontalChange != 0)
            {
                // UpdateExternalScrollBar sets Value to the current offset, so the ValueChanged it
                // raises scrolls to where the list already is.
                UpdateExternalScrollBar();
            }
        }

        /// <summary>
        /// Core method: Update ExternalScrollBar parameters based on ScrollViewer's status
        /// </summary>
        private void UpdateExternalScrollBar()
        {
            if (_listboxScrollViewer == null) return;

            // Maximum is the scrollable width, meaning extent minus viewport, and ViewportSize
            // sizes the thumb. For example, an extent of 20 with a viewport of 8 gives a range of
            // 0 to 12 and a thumb covering 8 of 20.
            ExternalScrollBar.Maximum = _listboxScrollViewer.ScrollableWidth;
            ExternalScrollBar.ViewportSize = _listboxScrollViewer.ViewportWidth;
            ExternalScrollBar.Value = _listboxScrollViewer.HorizontalOffset;
        }

        #endregion
        #endregion


        #region led prviewer function

        // ==========================================
        // 1. Mouse press: Start box selection
        // ==========================================
        private void SelectionCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Does nothing when no frame or LED list is loaded.
            if (VM?.CurrentFrame?.LedStates == null) return;

            // Record starting point
            _startPoint = e.GetPosition(SelectionCanvas);

            // [core logic]: Clean up all LEDs that “temporarily reserved selection” at the beginning of box selection.
            // This will automatically and immediately cancel the yellow highlight of other lamps outside the newly selected box.
            foreach (var led in VM.CurrentFrame.LedStates)
            {
                // Only IsTempSelected is cleared here; IsSelected is kept, because Ctrl mode in
                // MouseMove XORs against it.
                led.IsTempSelected = false;
            }

            // Immediately move the position of the rectangle to the click point and make it visible.
            Canvas.SetLeft(SelectionRectangle, _startPoint.X);
            Canvas.SetTop(SelectionRectangle, _startPoint.Y);
            // A zero size keeps the previous drag's rectangle from flashing at the new point
            // before the first move.
            SelectionRectangle.Width = 0;
            SelectionRectangle.Height = 0;
            SelectionRectangle.Visibility = Visibility.Visible;

            // Capturing the mouse ensures that the selection box can track movements and even release normally when the mouse moves outside the canvas.
            SelectionCanvas.CaptureMouse();
        }


        // ==========================================
        // 2. Mouse movement: Update frame and temporary status
        // ==========================================
        private void SelectionCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            // Acts only while the left button is held for a drag that began on the canvas (which
            // then holds the capture). Ctrl is re-read on every move, so pressing or releasing it
            // mid-drag switches modes immediately.
            if (e.LeftButton != MouseButtonState.Pressed || !SelectionCanvas.IsMouseCaptured) return;

            // Check if Ctrl is pressed
            bool isCtrlPressed = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);

            Point currentPoint = e.GetPosition(SelectionCanvas);

            // 1. Calculate position and size of the dynamic rectangular box (update UI)
            double boxX = Math.Min(currentPoint.X, _startPoint.X);
            double boxY = Math.Min(currentPoint.Y, _startPoint.Y);
            // The box is normalised so it works in any drag direction. For example, a start of
            // (100,50) and a current point of (40,80) give x=40, y=50, width 60, height 30.
            double boxWidth = Math.Abs(currentPoint.X - _startPoint.X);
            double boxHeight = Math.Abs(currentPoint.Y - _startPoint.Y);

            Canvas.SetLeft(SelectionRectangle, boxX);
            Canvas.SetTop(SelectionRectangle, boxY);
            SelectionRectangle.Width = boxWidth;
            SelectionRectangle.Height = boxHeight;

            // 2. Evaluate each LED: stay “Temporarily Selected” during mouse movement
            foreach (var led in VM.CurrentFrame.LedStates)
            {
              
                // Obtain the logic size of the LED.
                double itemW = led.ControlLed_Width;
                // Each LED is hit-tested as a circle against the box. In Ctrl mode the result is
                // XORed with IsSelected: a selected LED inside the box turns off, an unselected
                // one inside turns on, and LEDs outside keep their state. Without Ctrl, LEDs
                // outside the box end up unselected.
                double itemH = led.ControlLed_Height;

                // Calculate whether this LED intersects with the current dynamic rectangle
                bool isCircleInside = CircleIntersectsRect(boxX, boxY, boxWidth, boxHeight, led.ControlLed_X, led.ControlLed_Y, itemW, itemH);

                // Core logic separation: Ctrl (toggle by selection state during mouse movement) vs Standard (hard set during mouse movement)
                if (isCtrlPressed)
                {
                    // In Ctrl mode: IsSelected remains unchanged while dragging.
                    // Only LEDs that touch the rectangle are toggled (Selected ^ Inside)
                    led.IsTempSelected = led.IsSelected ^ isCircleInside;
                }
                else
                {
                    // General mode: temporarily selected only while touching the rectangle
                    led.IsTempSelected = isCircleInside;
                }
            }
        }

        // ==========================================
        // 3. Mouse up: Bake the temporary status into the truth state
        // ==========================================
        private void SelectionCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A press that began off the canvas, or with no frame loaded, started no drag.
            if (!SelectionCanvas.IsMouseCaptured) return;

            // Hiding the rectangle and releasing capture come first, so the canvas returns to
            // normal input even though the commit below replaces every LED's state.
            SelectionRectangle.Visibility = Visibility.Collapsed;
            SelectionCanvas.ReleaseMouseCapture();

            // IsSelected is replaced for every LED. If the button is released without any
            // MouseMove, every IsTempSelected is still false from mouse-down, so the commit clears
            // the whole selection.
            foreach (var led in VM.CurrentFrame.LedStates)
            {
                led.IsSelected = led.IsTempSelected;
                // Resetting the temporary flag removes the drag highlight once the state is
                // committed.
                led.IsTempSelected = false;
            }

            // 2. Call the center of the ViewModel to refresh the overall colors and selection counts.
            VM.UpdateSharedSelection();

        }

      
        #endregion


        #region led prviewer function

        /// <summary>
        /// check led circle hit the rectangle or not
        /// </summary>
        /// <param name="rectX"></param>
        /// <param name="rectY"></param>
        /// <param name="rectW"></param>
        /// <param name="rectH"></param>
        /// <param name="itemX"></param>
        /// <param name="itemY"></param>
        /// <param name="itemWidth"></param>
        /// <param name="itemHeight"></param>
        /// <returns></returns>
        private bool CircleIntersectsRect(double rectX, double rectY, double rectW, double rectH, double itemX, double itemY, double itemWidth, double itemHeight)
        {
            // 1. Calculate the radius based on the item's width and height. This ensures that the boundary will always surround the visual element.
            double radius = Math.Min(itemWidth, itemHeight) / 2;

            // 2. Calculate the center point of the LED (ControlLed_X and Y are in the upper left corner)
            double cX = itemX + (itemWidth / 2);
            // The radius is half the shorter side, so on a non-square item the circle fits inside
            // the item.
            double cY = itemY + (itemHeight / 2);

            // Calculate the boundaries of the selection frame
            double rLeft = rectX;
            double rTop = rectY;
            double rRight = rectX + rectW;
            // A zero-size rectangle, as on a click without movement, makes this a point-in-circle
            // test.
            double rBottom = rectY + rectH;

            // Find the closest points (clamped) between the center of the circle and the rectangle.
            double closestX = Math.Max(rLeft, Math.Min(cX, rRight));
            // Clamping finds the rectangle point nearest the centre; if the centre lies inside the
            // rectangle, that point is the centre itself and the distance is 0. For example, an
            // LED at (10,10) of 20x20 has centre (20,20) and radius 10. With a box at (25,15) of
            // 10x10 the nearest point is (25,20), so dx=-5, dy=0, and 25<=100 means a hit.
            double closestY = Math.Max(rTop, Math.Min(cY, rBottom));

            // Calculate the distance between the circle's center and that closest point.
            double dX = cX - closestX;
            double dY = cY - closestY;

            // Pythagorean Theorem: Compare with the squared radius (avoiding the Math.Sqrt operation will increase performance)
            return (dX * dX + dY * dY) <= (radius * radius);
        }
        #endregion

        #region tab

        private void radioBtn_performanceTab_Click(object sender, RoutedEventArgs e)
        {
            // Page navigation is done by broadcasting a PageNavigationMessage on the default
            // WeakReferenceMessenger; this control does not switch pages itself.
            WeakReferenceMessenger.Default.Send(new PageNavigationMessage(PageId.GPU_Perf));
        }
        #endregion

        #region dynamic label function

        #region input box function

        #region Duration Time Popup

        private void OnlyAllowNumbers(object sender, TextCompositionEventArgs e)
        {
            // Rejects any text input that contains a non-digit, such as a sign or decimal point.
            // char.IsDigit also accepts Unicode decimal digits from other scripts, and empty input
            // passes.
            e.Handled = !e.Text.All(char.IsDigit);
        }

        private void DurationPopup_Opened(object sender, EventArgs e)
        {
            CustomDurationInputBox.Focus(); // 自動聚焦
            // Moves the caret to the end so typed digits are appended to the shown value.
            CustomDurationInputBox.CaretIndex = CustomDurationInputBox.Text.Length;
        }
        #endregion

        /// <summary>
        /// Every wheel notch changes each selected frame by 10 ms, whatever the Delta size, so a
        /// frame at 100 ms goes to 110 on an upward notch. The VM then rewrites the input text from
        /// the frames.
        /// </summary>
        private void CustomDurationInputBox_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // scroll up = +10ms, scroll down = -10ms
            int changeAmount = e.Delta > 0 ? 10 : -10;

            foreach (var frame in VM.CurrentSelectedFrames)
            {
                frame.DurationMs += changeAmount;
            }

            // RefreshDurationInput(true) is called after every step change here, while LostFocus
            // calls it with no argument.
            VM.RefreshDurationInput(true);

            // check Handled to prevent the event from bubbling.
            e.Handled = true;
        }

        /// <summary>
        /// A preview handler is used so Up and Down are taken before the TextBox moves its caret.
        /// They change the selected frames' durations by 10 ms just as the wheel does, and Enter
        /// closes the popup through the VM flag.
        /// </summary>
        private void CustomDurationInputBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                foreach (var frame in VM.CurrentSelectedFrames)
                {
                    frame.DurationMs += 10;
                }
                VM.RefreshDurationInput(true);
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                foreach (var frame in VM.CurrentSelectedFrames)
                {
                    frame.DurationMs -= 10;
                }
                VM.RefreshDurationInput(true);
                e.Handled = true;
            }
            else if (e.Key == Key.Enter)
            {
                VM.IsDurationPopupOpen = false;
                e.Handled = true;
            }
        }

      

        private void CustomDurationInputBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // The flag stays true while the box has focus and is cleared in
            // CustomDurationInputBox_LostFocus.
            VM._durationInputEditing = true;

            if (sender is System.Windows.Controls.TextBox tb)
            {
                // If the initial value is “--”, the content should be cleared first for ease of user input of new numbers.
                if (tb.Text == "--")
                {
                    tb.Clear();
                }
            }
        }

        private void CustomDurationInputBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // The editing flag is cleared before RefreshDurationInput runs, so the refresh sees
            // the box as no longer being edited.
            VM._durationInputEditing = false;
  
            //lost focus of textbox.
            // There may be “unsubmitted leftover text.” At this time, we need to restore the value to the most recent effective data (or clear it).
            VM.RefreshDurationInput();
        }
        #endregion
        #endregion








        #region dealing with profile save
        #region profile save

        /// <summary>
        /// profile readio button onmouse event, show the profile information when the mouse enter the radio button, and hide it when the mouse leave the radio button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radiobtn_profile_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is RadioButton rb)
            {
                // Loop upward to find the first (and only) ProfileToast inside the closest Panel
                // "Page" variables can be used directly in XAML for findancestory, but there is also a Popup in this Page. Popup's Child may not be in VisualTree, so it is not recommended to xaml findancestory.
                var toast = Functions.FindChild<ProfileToast>(rb.Parent);
                if (toast != null)
                {
                    toast.Show();
                }
            }
        }

        private void radiobtn_profile_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is RadioButton rb)
            {
                ProfileToast? toast = Functions.FindChild<ProfileToast>(rb.Parent);
                if (toast != null)
                {
                    // Starting to calculate “idle time” changes this feature from “custom UI” to “standard system behavior”.
                    if (!toast.IsMouseOver)
                    { // Only close when the mouse leaves both the tags and the pop-ups bound
                        // If the pointer has moved onto the toast itself, no countdown starts here
                        // and the toast stays open.
                        toast.BeginCloseCountdown();
                    }
                }
            }
        }

        #endregion

        #region scroll bar of listbox_frames

        private void listbox_frames_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Del, Dup and the duration act on the frames selected in the list.
            VM.CurrentSelectedFrames.Clear();
            foreach (Lighting_Model.Frame frame in listbox_frames.SelectedItems) VM.CurrentSelectedFrames.Add(frame);

            // With nothing selected, every flag set further down is left as it was.
            if (listbox_frames.SelectedIndex == -1)
            {

                return;
            }
            else if (ExternalScrollBar == null || _listboxScrollViewer == null)
            {
                // This early return also skips the delete check and the visibility update below
                // whenever the scrollbar or the list's ScrollViewer is missing.
                return;
            }

            // The index is captured now because the queued callback runs later, after layout, when
            // the selection may differ.
            int frameIndex = listbox_frames.SelectedIndex;

            if(VM.isAutoScrollFrameControlBar) //Check if it is necessary
            {
                // Delayed Magic:
                // DispatcherPriority.Background means: “Wait until the layout is refreshed (measure/arrange) before running this line”.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (listbox_frames.SelectedIndex == -1) return;

                    double currentVal = ExternalScrollBar.Value;
                    // Scrolls only when the selected card is outside an 8-card window starting at
                    // the scrollbar value. For example, with a value of 3, index 12 gives 12 - 8 +
                    // 1 = 5, so cards 5 to 12 show with 12 at the right edge; index 1 moves the
                    // value back to 1.
                    int pageSize = 8; // Assume 8 cards are displayed in a row

                    if (frameIndex < currentVal)
                    {
                        ExternalScrollBar.Value = frameIndex;
                    }
                    else if (frameIndex >= (currentVal + pageSize))
                    {
                        // Alignment: Move the right edge to the element instead of the left edge.
                        ExternalScrollBar.Value = frameIndex - pageSize + 1;
                    }

                }), System.Windows.Threading.DispatcherPriority.Background);

            }

            //Determine whether the current frame can be deleted
            if (VM.CurrentSWProfile != null && VM.CurrentSWProfile.Frames != null)
            {
                // With one frame left, deletion is disabled, which matches UserControl_Loaded
                // keeping at least one frame.
                if (VM.CurrentSWProfile.Frames.Count<= 1)
                {
                  VM.IsFrameCanBeDeleted = false;
                }
                else
                {
                  VM.IsFrameCanBeDeleted = true;
                }
            }

            



            //Check page visibility at this time
            if (VM.IsChecked_Btn_TogglePlayPause)
            {
                // During playback only the preview LEDs show, whatever the selection.
                VM.IsShowItems_controlLeds = false;
                VM.IsShowItems_previewLeds = true;
                VM.IsShowLededit_toolbox = false;
            }
            else
            {
                if (listbox_frames.SelectedItems.Count == 1)
                {
                    VM.IsShowItems_controlLeds = true;
                    VM.IsShowItems_previewLeds = true;
                    // With exactly one frame selected and not playing, the toolbox is shown only
                    // if an LED selection exists; otherwise IsShowLededit_toolbox keeps its
                    // previous value.
                    if (VM.SelectedLed_Collection != null)
                    {
                        VM.IsShowLededit_toolbox = true;
                    }
                }
                else
                {
                    // Selecting several frames hides the LED editing views, since they show a
                    // single frame.
                    VM.IsShowItems_controlLeds = false;
                    VM.IsShowItems_previewLeds = false;
                    VM.IsShowLededit_toolbox = false;
                }
            }


        }
        #endregion

        #region name editor textbox & name editor hit box of frame selector
        private void HandleSelectionLogic(ListBoxItem item, ListBox listBox)
        {
            ModifierKeys keys = Keyboard.Modifiers;
            int clickedIndex = listBox.ItemContainerGenerator.IndexFromContainer(item);
            // SelectedItem is the first item of the current selection, and it serves as the Shift
            // anchor. With nothing selected, the clicked item is its own anchor, so Shift then
            // selects just that one.
            int anchorIndex = listBox.Items.IndexOf(listBox.SelectedItem);
            if (anchorIndex == -1) anchorIndex = clickedIndex;

            if (keys.HasFlag(ModifierKeys.Control))
            {
                // Ctrl toggles only the clicked item and leaves the rest of the selection as it
                // is.
                item.IsSelected = !item.IsSelected;
            }
            else if (keys.HasFlag(ModifierKeys.Shift))
            {
                int start = Math.Min(anchorIndex, clickedIndex);
                int end = Math.Max(anchorIndex, clickedIndex);
                listBox.SelectedItems.Clear();
                // For example, an anchor of 2 and a click on 5 select items 2 to 5 after clearing.
                // ContainerFromIndex returns null for items whose containers are not generated,
                // and those items are skipped.
                for (int i = start; i <= end; i++)
                {
                    if (listBox.ItemContainerGenerator.ContainerFromIndex(i) is ListBoxItem targetItem)
                        targetItem.IsSelected = true;
                }
            }
            else
            {
                // Standard Left Click Logic:
                // If we click an item that is not selected, or while several items are selected,
                // reset the selection to this item only.
                if (!item.IsSelected || listBox.SelectedItems.Count > 1)
                {
                    // A plain click on the only selected item changes nothing; in every other case
                    // the selection collapses to the clicked item.
                    listBox.SelectedItems.Clear();
                    item.IsSelected = true;
                }
            }
            // Visual focus only
            item.Focus();
        }

        /// <summary>
        /// A double click turns the frame's read-only name box into an editor; a single click runs
        /// the shared selection logic. Tunnelling PreviewMouseDown reaches
        /// listbox_frames_PreviewMouseDown first, and that handler repeats these steps for the same
        /// hit box. A plain click that reaches both changes nothing the second time, because the
        /// item is then the only one selected.
        /// </summary>
        private void NameEditorHitBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left) return;
            Border hitBox = sender as Border;
            ListBoxItem item = Functions.FindAncestor<ListBoxItem>(hitBox);
            ListBox listBox = Functions.FindAncestor<ListBox>(item);
            if (item == null || listBox == null) return;
            if (e.ClickCount >= 2)
            {
                e.Handled = true;
                // Hiding the hit box lets further clicks reach the TextBox while it is being
                // edited; NameEditor_LostFocus shows it again.
                hitBox.Visibility = Visibility.Collapsed;
                // The hit box and the NameEditor TextBox are siblings in one Grid, so the editor
                // is found through their shared parent by name.
                Grid parent = VisualTreeHelper.GetParent(hitBox) as Grid;
                var editor = Functions.FindChild<TextBox>(parent, "NameEditor");
                if (editor != null)
                {
                    editor.IsReadOnly = false;
                    editor.Focus();
                    editor.SelectAll();
                }
            }
            else if (e.ClickCount == 1)
            {
                // Delegate to Centralized Logic
                if (Keyboard.Modifiers != ModifierKeys.None)
                {
                    HandleSelectionLogic(item, listBox);
                    // With a modifier held, the event is marked handled so the ListBox's own
                    // Ctrl/Shift selection does not run on top of HandleSelectionLogic. A plain
                    // click is left unhandled so the ListBox also processes it.
                    e.Handled = true;
                }

                else
                {
                    HandleSelectionLogic(item, listBox);
                }
            }
        }

        private void NameEditor_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox txtBox)
            {
                // Returns the name box to read-only and brings back the hit box that covers it, so
                // the next single click selects the frame instead of placing a caret.
                txtBox.IsReadOnly = true;
                Grid parent = VisualTreeHelper.GetParent(txtBox) as Grid;
                Border hitBox = Functions.FindChild<Border>(parent, "NameEditorHitBox");
                if (hitBox != null) hitBox.Visibility = Visibility.Visible;
            }
        }

        private void NameEditor_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape and Enter do the same thing: dropping keyboard focus triggers LostFocus,
            // which ends editing.
            if (e.Key == Key.Escape)
            {
                Keyboard.ClearFocus();
                e.Handled = true;
            }
            else if (e.Key == Key.Enter)
            {
                Keyboard.ClearFocus();
                e.Handled = true;
            }
        }
        #endregion
        #endregion











        #region led edit tool box

        #region drag led edit tool box


        private void Lededit_toolbox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Border border)
            {
                isDragging = true;
                clickPosition = e.GetPosition(border); // record the click position relative to the border
                border.CaptureMouse(); // capture the mouse to continue receiving events even if it moves outside the control
            }
        }
        private void Lededit_toolbox_MouseMove(object sender, MouseEventArgs e)
        {
            if (sender is Border border && isDragging)
            {
                // get parent size
                var parent = border.Parent as FrameworkElement;
                if (parent == null) return;

                Point currentPosition = e.GetPosition(parent);
                // The new top-left corner is the pointer position in the parent minus the grip
                // offset recorded at mouse-down.
                double left = currentPosition.X - clickPosition.X;
                double top = currentPosition.Y - clickPosition.Y;

                // limit the position of the border within the parent control
                left = Math.Max(0, Math.Min(left, parent.ActualWidth - border.ActualWidth));
                // The clamp keeps the border inside the parent. For example, a parent 800 wide, a
                // border 200 wide, a pointer at x=750 and a grip at 20 give 730, clamped to 600. A
                // border larger than its parent is pinned at 0.
                top = Math.Max(0, Math.Min(top, parent.ActualHeight - border.ActualHeight));

                // set border's margin,  it can be changed to other properties depending on the needs.
                border.Margin = new Thickness(left, top, 0, 0);
            }
        }
        private void Lededit_toolbox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is Border border)
            {
                isDragging = false;
                // Capture is released and dragging stops on every button-up, even if the drag
                // never moved.
                border.ReleaseMouseCapture();
            }
        }

        #endregion
        #endregion

        #region Tab(radiobtn) hide check background
        /// <summary>
        /// Unchecks the radio button right after its click, so it works as a momentary button and
        /// is never shown as checked. The cast assumes the sender is a RadioButton.
        /// </summary>
        private void radioBtn_ImmediatelyUncheck(object sender, RoutedEventArgs e)
        {
            ((RadioButton)sender).IsChecked = false;
        }
        #endregion

        #region animation between frame items
        #region mouse event of listbox_frames

        /// <summary>
        /// PreviewMouseDown of listbox_frames
        /// </summary>
        private void listbox_frames_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (VM.IsChecked_Btn_TogglePlayPause == true)
            {
                // This runs before the button check, so a press with any mouse button on the frame
                // list pauses playback.
                VM.FrameControl("TogglePlayPause");
            }

            //=========================================
            //** Only the left mouse button is allowed to any operation on the list box (select/rename)
            //** Any operation will not be allowed if the right mouse button is pressed on the profile
            //=========================================
            if (e.ChangedButton != MouseButton.Left) return;

            // Handle clicks on the name editor hit box of a frame item
            Border hitBox = e.OriginalSource as Border;
            // Only presses whose original source is the NameEditorHitBox border are handled here;
            // all other presses fall through to the ListBox's normal selection.
            if (hitBox != null && hitBox.Name == "NameEditorHitBox")
            {
                ListBoxItem item = Functions.FindAncestor<ListBoxItem>(hitBox);
                ListBox listBox = listbox_frames;
                if (item == null || listBox == null) return;
                if (e.ClickCount >= 2)
                {
                    // Marking the double click handled stops the ListBox from treating it as a
                    // selection click while the name editor opens.
                    e.Handled = true;
                    hitBox.Visibility = Visibility.Collapsed;
                    Grid parent = VisualTreeHelper.GetParent(hitBox) as Grid;
                    var editor = Functions.FindChild<TextBox>(parent, "NameEditor");
                    if (editor != null)
                    {
                        editor.IsReadOnly = false;
                        editor.Focus();
                        editor.SelectAll();
                    }

                }
                else if (e.ClickCount == 1)
                {
                    // Delegate to Centralized Logic
                    if (Keyboard.Modifiers != ModifierKeys.None)
                    {
                        HandleSelectionLogic(item, listBox);
                        e.Handled = true;
                    }

                    else
                    {
                        HandleSelectionLogic(item, listBox);
                    }
                }
            }
        }
        /// <summary>
        /// PreviewMouseWheel of listbox_frames
        /// </summary>
        private void listbox_frames_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (ExternalScrollBar == null) return;

            // Each wheel event moves one scrollbar unit (one frame card) whatever the Delta size,
            // clamped to the scrollbar's range. Setting Value raises ValueChanged, which scrolls
            // the list.
            double scrollAmount = 1;

            if (e.Delta > 0)
            {
                ExternalScrollBar.Value = Math.Max(ExternalScrollBar.Minimum, ExternalScrollBar.Value - scrollAmount);

            }
            else
            {
                ExternalScrollBar.Value = Math.Min(ExternalScrollBar.Maximum, ExternalScrollBar.Value + scrollAmount);
            }

            // Marking the event handled stops the inner ScrollViewer from also scrolling on the
            // wheel.
            e.Handled = true;

        }

        #endregion

    

        private void btn_frameleftArrow_Click(object sender, RoutedEventArgs e)
        {
           //Arrow button click event, focus on the listbox so that the arrow key has immediate effect
            Dispatcher.BeginInvoke(FocusAndScrollSelectedAction, System.Windows.Threading.DispatcherPriority.Input);
        }

        private void FocusAndScrollSelectedAction()
        {
            if (listbox_frames == null) return;

            listbox_frames.Focus();
            object selectedItem = listbox_frames.SelectedItem;
            if (selectedItem != null)
            {
                (listbox_frames.ItemContainerGenerator.ContainerFromItem(selectedItem) as ListBoxItem)?.Focus();
                listbox_frames.ScrollIntoView(selectedItem);
            }
        }
        #endregion


        #region listbox_frames tool (renaming by double click,enter key,etc)

        private void listbox_frames_LostFocus(object sender, RoutedEventArgs e)
        {
            // LostFocus bubbles, so this single ListBox handler catches the NameEditor of any
            // frame item by its name and restores read-only mode and the hit box.
            if (e.OriginalSource is TextBox txtBox && txtBox.Name == "NameEditor")
            {
                {
                    txtBox.IsReadOnly = true;
                    Grid parent = VisualTreeHelper.GetParent(txtBox) as Grid;
                    Border hitBox = Functions.FindChild<Border>(parent, "NameEditorHitBox");
                    if (hitBox != null) hitBox.Visibility = Visibility.Visible;
                }
            }


        }

        private void listbox_frames_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.OriginalSource is TextBox txtBox && txtBox.Name == "NameEditor")
            {
                // Escape and Enter in a frame's name box both end editing by clearing keyboard
                // focus.
                if (e.Key == Key.Escape || e.Key == Key.Enter)
                {
                    Keyboard.ClearFocus();
                    e.Handled = true;
                }
            }
        }
        #endregion

        #region secret function to bebug
        /// <summary>
        /// show firmware ver / show pic f
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DockPanel_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Exactly Ctrl, with no other modifier, sends a fixed I2C write of seven zero bytes
            // and then an eight-byte read. Only if both calls return 0 are bytes 4 to 7 shown as
            // two-digit lowercase hex joined by dots; for bytes 01, 02, 1A, 00 that gives
            // "01.02.1a.00". A non-zero return shows nothing.
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                int i2cSpeed = 400;

                if (Dlls_Nvidia.Nvpower_I2CWriteEx_many(VM.TheLighting_Model.DeviceId_inTheSameType, i2cSpeed, 0x60, 0x81, new byte[7], 7) == 0)
                {
                    byte[] buffer = new byte[8];

                    if (Dlls_Nvidia.Nvpower_I2CReadEx_many(VM.TheLighting_Model.DeviceId_inTheSameType, i2cSpeed, 0x60, 0x81, buffer, buffer.Length) == 0)
                    {
                        string version = $"{buffer[4]:x2}.{buffer[5]:x2}.{buffer[6]:x2}.{buffer[7]:x2}";
                        MessageBox.Show("Lighting FW ver: " + version);
                    }
                }
            }

            // Exactly Shift toggles the PicF element. Only this branch marks the event handled,
            // and Ctrl+Shift matches neither branch.
            if (Keyboard.Modifiers == ModifierKeys.Shift)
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
        #endregion

        #region save success control
        private void btn_Close_SaveSuccess_Click(object sender, RoutedEventArgs e)
        {
            // Hides the save-success notice through the VM flag it is bound to.
            VM.IsGrid_SaveSuccessShow = false;
        }

        private void btn_CurrentProfileReset_close_Click(object sender, RoutedEventArgs e)
        {
            popup_CurrentProfile_ResetWarning.IsOpen = false;
        }

        private void ProfileSaveSelector_Save_Click(object sender, CustomEventArgs e)
        {
            // The save popup is closed whichever way the save turns out, before the success notice
            // or the error dialog appears.
            LightEffectEditor_VM.SaveResult result = VM.SaveChanges(e);

            popup_saveSelector.IsOpen = false;

            if (result.IsSuccess)
            {
                // On success, the profile name and slot from the result are written into the
                // notice before it is made visible.
                txtMessage.Text = $"“{result.ProfileName}” saved and applied to “{result.SlotId}”.";

                VM.IsGrid_SaveSuccessShow = true;
            }
            else
            {
                // On failure, a modal error window owned by this control's window shows the
                // result's error message, and ShowDialog blocks until it is closed.
                var errorWindow = new SaveErrorWindow
                {
                    Message = "Unable to save. Please try again.\n" + "Error: " + result.ErrorMessage,
                    Owner = Window.GetWindow(this),
                };
                errorWindow.ShowDialog();
            }

        }

        /// <summary>The toast sits in the profile's template, so its DataContext is that profile.</summary>
        private void ProfileToast_DeleteProfile_Click(object sender, EventArgs e)
            => VM.ProfileDeleteCommand.Execute(((FrameworkElement)sender).DataContext);

        private void ProfileSaveSelector_Cancel_Click(object sender, EventArgs e)
        {
            popup_saveSelector.IsOpen = false;
        }
        #endregion

        /// <summary>
        /// Profile save selector popup open
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_profileSave_Click(object sender, RoutedEventArgs e)
        {
            popup_saveSelector.IsOpen = true;
        }

        private void btn_sidebar_reset_Click(object sender, RoutedEventArgs e)
        {
            // Only opens the reset warning popup.
            popup_CurrentProfile_ResetWarning.IsOpen = true;
        }


        /// <summary>
        /// Click again to hide the selected Color chosen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            VM.ColorPickerVm.SelectedSavedColor = VM.ColorPickerVm.SelectedSavedColor;
            return;
        }
    }
}
