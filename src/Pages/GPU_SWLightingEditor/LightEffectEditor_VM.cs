/*
 * View model for an editor of software lighting effects, where a profile is a list of frames and
 * each frame holds one LedState per LED. Frames can be added, copied, deleted, reordered by drag,
 * hidden and played back on a timer. CurrentSWProfile is the working copy being edited:
 * LoadProfileToCurrentProfile copies a stored profile in, SaveChanges copies it back into a slot
 * of TheLighting_Model, and Save writes the whole model to a JSON file. Setting CurrentFrame
 * carries the LED selection over by LED Id, rebuilds SelectedLed_Collection and points the color
 * picker at it. Editing steps call BreakProfileLink first, so an edited working copy is no longer
 * marked as a stored profile, and ReindexFrames keeps each frame Id equal to its list position
 * plus one.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using GongSolutions.Wpf.DragDrop;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization; // 必須引用
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.IO;
using System.Timers;
using System.Text.Json;
using CommunityToolkit.Mvvm.Input;
using VelocityX.Controls;
using static VelocityX.Pages.Lighting_Model;
using System.Text.Encodings.Web;

namespace VelocityX.Pages.GPU_SWLightingEditor
{
    /// <summary>
    /// Also serves as the drag-and-drop target of the frame list, so a drop reorders
    /// CurrentSWProfile.Frames and then renumbers them.
    /// </summary>
    public class LightEffectEditor_VM : ObservableObject, IDropTarget
    {
        // --- 核心數據與包含屬性 ---
        public ColorPicker_VM ColorPickerVm { get; }

        /// <summary>
        /// Shared lighting model holding the stored SW and FW profiles, both LED layouts and the
        /// profile file path; the device constructor replaces this default instance with the
        /// device's own.
        /// </summary>
        private Lighting_Model _theLighting_Model = new Lighting_Model();
        public Lighting_Model TheLighting_Model
        {
            get => _theLighting_Model;
            set
            {
                SetProperty(ref _theLighting_Model, value);
            }
        }

        /// <summary>
        /// Working copy shown in the editor, never one of the stored profiles itself;
        /// BreakProfileLink sets its Id to -1, which no stored profile matches, so a later load is
        /// never treated as a click on the same profile.
        /// </summary>
        private Lighting_Model.SWProfile _currentSWProfile = new Lighting_Model.SWProfile();
        public Lighting_Model.SWProfile CurrentSWProfile
        {
            get => _currentSWProfile;
            set
            {
                SetProperty(ref _currentSWProfile, value);
            }
        }

        private Lighting_Model.Frame _currentFrame = new Lighting_Model.Frame();
        public Lighting_Model.Frame CurrentFrame
        {
            get => _currentFrame;
            set
            {
                // SetProperty returns false when the same frame is assigned again, so re-selecting
                // the current frame skips the selection refresh below.
                if (SetProperty(ref _currentFrame, value))
                {
                    if (_currentFrame != null)
                    {
                        // Order matters: ApplySelectionToCurrentFrame reads the old frame's LEDs
                        // still held in SelectedLed_Collection, matching them by Id;
                        // UpdateSharedSelection then replaces that collection with the new frame's
                        // own LedState objects.
                        ApplySelectionToCurrentFrame();
                        UpdateSharedSelection();
                        // Assigns each LED its own color, so whatever the LedColor setter does
                        // runs again for the frame that has just become current.
                        foreach (var f in CurrentFrame.LedStates)
                        {
                            f.LedColor = f.LedColor;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Frames picked in the frame list; duration editing, Dup, Del, MoveDown and playback of a
        /// partial range all work on this set rather than on CurrentFrame alone.
        /// </summary>
        public ObservableCollection<Lighting_Model.Frame> CurrentSelectedFrames { get; set; } = new ObservableCollection<Lighting_Model.Frame>();

        /// <summary>
        /// Holds only LedState objects of CurrentFrame; UpdateSharedSelection rebuilds it from
        /// their IsSelected flags and hands it to the color picker as the LEDs to recolor.
        /// </summary>
        private ObservableCollection<Lighting_Model.LedState> _selectedLed_Collection = new ObservableCollection<Lighting_Model.LedState>();
        public ObservableCollection<Lighting_Model.LedState> SelectedLed_Collection
        {
            get => _selectedLed_Collection;
            set => SetProperty(ref _selectedLed_Collection, value);
        }

        public ICommand FrameControlCommand { get; }
        public ICommand SelectDurationCommand { get; }
        public ICommand OpenPopupCommand { get; }
        public ICommand ToggleSelectedCommand { get; }
        public ICommand LedCommand { get; }
        public ICommand ProfileDeleteCommand { get; }
        public ICommand ProfileCheckedCommand { get; }
        public ICommand ProfileResetCommand { get; }

        // --- UI 狀態與屬性 ---
        private bool _isChecked_Btn_TogglePlayPause;
        public bool IsChecked_Btn_TogglePlayPause { get => _isChecked_Btn_TogglePlayPause; set => SetProperty(ref _isChecked_Btn_TogglePlayPause, value); }

        private bool _isShowLededit_toolbox;
        public bool IsShowLededit_toolbox { get => _isShowLededit_toolbox; set => SetProperty(ref _isShowLededit_toolbox, value); }

        private bool _isFrameCanBeDeleted;
        public bool IsFrameCanBeDeleted { get => _isFrameCanBeDeleted; set => SetProperty(ref _isFrameCanBeDeleted, value); }

        private bool _isColorStrawing;
        public bool IsColorStrawing { get => _isColorStrawing; set => SetProperty(ref _isColorStrawing, value); }

        /// <summary>
        /// Durations in milliseconds offered by the duration popup; a pick goes through
        /// SelectDurationCommand to every selected frame.
        /// </summary>
        public ObservableCollection<int> PresetDurations { get; } = new ObservableCollection<int> { 1000, 500, 300, 200, 150, 100, 50 };

        /// <summary>
        /// While true, the getter returns the raw typed text and RefreshDurationInput leaves it
        /// alone unless forced.
        /// </summary>
        public bool _durationInputEditing = false;
        private string _durationInputText = string.Empty;
        public string DurationInputText
        {
            get
            {
                if (_durationInputEditing)
                {
                    return _durationInputText;
                }
                // The text mirrors the frame selection: none gives empty, one gives its duration,
                // several give the shared value or "--" when they differ, e.g. 100 and 100 show
                // "100" but 100 and 200 show "--".
                if (CurrentSelectedFrames.Count == 0)
                {
                    return string.Empty;
                }
                else if (CurrentSelectedFrames.Count == 1)
                {
                    return CurrentSelectedFrames[0].DurationMs.ToString();
                }
                else
                {
                    int first = CurrentSelectedFrames[0].DurationMs;
                    bool isSame = CurrentSelectedFrames.All(f => f.DurationMs == first);
                    return isSame ? first.ToString() : "--";
                }
            }
            set
            {
                if (_durationInputText != value)
                {
                    _durationInputText = value;
                    OnPropertyChanged(nameof(DurationInputText));

                    // Only text that parses as an integer reaches the frames; "--", an empty box
                    // or letters change the text but no duration, while "250" sets 250 ms on every
                    // selected frame.
                    if (int.TryParse(_durationInputText, out int parsedMs))
                    {
                        foreach (var frame in CurrentSelectedFrames)
                        {
                            frame.DurationMs = parsedMs;
                        }
                    }
                }
            }
        }

        private bool _isDurationPopupOpen;
        public bool IsDurationPopupOpen
        {
            get => _isDurationPopupOpen;
            set => SetProperty(ref _isDurationPopupOpen, value);
        }

        /// <summary>
        /// Playback clock; each tick advances one frame via NextFrameAuto, and the interval is
        /// reset to the duration of the frame just shown.
        /// </summary>
        private System.Timers.Timer _animationTimer = new System.Timers.Timer();

        private bool _playbackMode_Loop = true;
        public bool PlaybackMode_Loop { get=>_playbackMode_Loop; set=>SetProperty(ref _playbackMode_Loop, value); }

        private bool _isShowItems_previewLeds = true;
        public bool IsShowItems_previewLeds { get => _isShowItems_previewLeds; set => SetProperty(ref _isShowItems_previewLeds, value); }

        private bool _isShowItems_controlLeds = true;
        public bool IsShowItems_controlLeds { get => _isShowItems_controlLeds; set => SetProperty(ref _isShowItems_controlLeds, value); }

        private bool _isViewActive;
        public bool IsViewActive
        {
            get => _isViewActive;
            set => SetProperty(ref _isViewActive, value);
        }
        /// <summary>
        /// When false, timer ticks return at once, so playback pauses without the timer being
        /// stopped.
        /// </summary>
        public bool IsLogicActive { get; set; } = true;
        public MainVM MainVM { get; }

        public LightEffectEditor_VM()
        {
        }

        /// <summary>
        /// Builds commands and wiring, then restores the last used profile; the timer handler must
        /// be attached before that restore, since the restore starts playback.
        /// </summary>
        public LightEffectEditor_VM(DeviceViewModel _deviceVM, MainVM _mainVM) : this() // VM 建構式
        {
            this.MainVM = _mainVM;
            TheLighting_Model = _deviceVM.LightingModel_Instance;
            ColorPickerVm = new ColorPicker_VM();    

            // DurationInputText is computed from the selection, so any change to the selection
            // must announce it again for the binding to re-read.
            CurrentSelectedFrames.CollectionChanged += (s, e) =>
            {
                OnPropertyChanged(nameof(DurationInputText));
            };

            // One command covers both the toolbar buttons, which pass a mode string, and the
            // per-frame eye button, which passes the frame itself.
            FrameControlCommand = new RelayCommand<object>(param =>
            {
                if (param is string modeStr)
                {
                    FrameControl(modeStr);
                }
                else if (param is Lighting_Model.Frame frameToToggle)
                {
                    FrameControl("ToggleEye", frameToToggle);
                }
            });

            // Unlinks the stored profile first because the working copy is being changed, then
            // applies the preset to each selected frame and closes the popup.
            SelectDurationCommand = new RelayCommand<int>(duration =>
            {
                BreakProfileLink();

                foreach (var frame in CurrentSelectedFrames)
                {
                    frame.DurationMs = duration;
                }
                RefreshDurationInput();
                IsDurationPopupOpen = false;
            });

            OpenPopupCommand = new RelayCommand(() => { IsDurationPopupOpen = true; });

            ToggleSelectedCommand = new RelayCommand<Lighting_Model.LedState>(led =>
            {
                if (led == null) return;

                // ====================================================
                // 👑 情況 A：按住 Ctrl 鍵 (多選)
                // 不要清除其他人，直接反轉這一個的狀態
                // ====================================================
                if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
                {
                    // 1. 直接反轉 (True <-> False)
                    led.IsSelected = !led.IsSelected;

                    // 2. 同步集合 (包含則刪，不包含則加)
                    if (led.IsSelected)
                    {
                        if (!SelectedLed_Collection.Contains(led))
                            SelectedLed_Collection.Add(led);
                    }
                    else
                    {
                        SelectedLed_Collection.Remove(led);
                    }
                }
                // ====================================================
                // 👑 情況 B：沒按 Ctrl (單選)
                // ====================================================
                else
                {
                    // 1. 清空其他已選的狀態與集合，只留下點到的這顆
                    foreach (var item in SelectedLed_Collection)
                    {
                        item.IsSelected = false;
                    }

                    led.IsSelected = true;
                    SelectedLed_Collection.Clear();
                    SelectedLed_Collection.Add(led);
                }

                // Rebuilds the shared collection from the frame's IsSelected flags, so its final
                // order follows LED order in the frame rather than click order.
                UpdateSharedSelection();
            });

            LedCommand = new RelayCommand<object>(param =>
            {
                if(param is string modeStr)
                {
                    LedControl(modeStr);
                }
            });

            // Deleting only deactivates the given profile and resets the editor; see
            // ProfileDeleteControl.
            ProfileDeleteCommand = new RelayCommand<Lighting_Model.SWProfile>(ProfileDeleteControl);

            // Checking a profile in the list loads it as a manual click, so clicking the already
            // loaded profile unlinks it instead.
            ProfileCheckedCommand = new RelayCommand<Lighting_Model.SWProfile>(p =>
            {
                LoadProfileToCurrentProfile(p);
            });

            // Discards all frames of the working copy and starts over with one fresh frame.
            ProfileResetCommand = new RelayCommand(ResetCurrentProfile);

            _animationTimer = new System.Timers.Timer();
            // Ticks come on a thread-pool thread; each one runs on the UI thread, since the frame
            // it sets refills UI-bound collections.
            _animationTimer.Elapsed += (s, e) => Application.Current.Dispatcher.Invoke(NextFrameAuto);

            // ===========================================
            // Auto Load Last Used
            // ===========================================
            Lighting_Model.SWProfile lastUsedProfile = TheLighting_Model.SWProfiles
                                                .FirstOrDefault(p => p.IsSelected);
            // Only when the model says a software profile was last in use and one is flagged
            // selected: it is loaded as a non-manual load, so the same-Id toggle cannot fire, and
            // playback starts at once.
            if (TheLighting_Model.IsSWProfile_LastUsed && lastUsedProfile != null)
            {
                LoadProfileToCurrentProfile(lastUsedProfile, false);
                FrameControl("TogglePlayPause");
                TheLighting_Model.IsSWcaller = true;
            }
        }

        //
        //
        //  QuickSwitch_StateMachine
        //

        private bool _isNoAvailableFrameHit;
        public bool IsNoAvailableFrameHit
        {
            get => _isNoAvailableFrameHit;
            set => SetProperty(ref _isNoAvailableFrameHit, value);
        }

        private bool _isGrid_SaveSuccessShow;
        public bool IsGrid_SaveSuccessShow
        {
            get => _isGrid_SaveSuccessShow;
            set => SetProperty(ref _isGrid_SaveSuccessShow, value);
        }

        private bool _isProfileLoadedHitVisible = false;
        public bool IsProfileLoadedHitVisible
        {
            get => _isProfileLoadedHitVisible;
            set => SetProperty(ref _isProfileLoadedHitVisible, value);

        }

        // 使用純字符串，避免 XAML 綁定格式報錯
        private string _profileLoadedHitMessage = "applied";
        public string ProfileLoadedHitMessage
        {
            get => _profileLoadedHitMessage;
            set => SetProperty(ref _profileLoadedHitMessage, value);
        }

        /// <summary>
        /// Loads a stored profile into the working copy, selects its first frame, shows a hint for
        /// one second and saves; being async void, callers do not wait for the hint to close.
        /// </summary>
        public async void LoadProfileToCurrentProfile(Lighting_Model.SWProfile selectedSWprofile,bool isManualClick=true)
        {
            bool _isSameSWprofile = selectedSWprofile.Id == CurrentSWProfile.Id;

            // A manual click on the profile already loaded acts as an uncheck: it unlinks and
            // saves the cleared flags without touching the frames.
            if (isManualClick && _isSameSWprofile)
            {
                BreakProfileLink();
                // Save also sets IsSWProfile_LastUsed, so this write records that flag as true.
                Save(TheLighting_Model);
                return;
            }

            // Reset stops playback and clears frames and LED selection before the copy, and
            // BreakProfileLink clears every selected flag, so the selected flag has to be set
            // after it.
            ResetCurrentProfile();
            BreakProfileLink();

            selectedSWprofile.IsSelected = true;

            // 避免 SW profile 與 FW profile 選中交疊在一起
            foreach (var p in TheLighting_Model.FWProfiles) { p.IsSelected = false; }

            CurrentSWProfile.SWProfile_CopyFrom(selectedSWprofile);

            ReindexFrames();

            SelectTheFirstFrame();

            // The suffix comes from the application resource "Applied", so a profile with Id 3
            // named "Rain" shows as '3 - Rain' followed by that text and a full stop.
            var applied = Application.Current.FindResource("Applied").ToString();
            ProfileLoadedHitMessage = $"'{selectedSWprofile.Id} - {selectedSWprofile.Name}' {applied}.";
            IsProfileLoadedHitVisible = true;

            // Saved on this thread, so the frames and profiles it enumerates are not edited
            // meanwhile.
            Save(TheLighting_Model);
        
            // The hint stays up for one second after the save.
            await Task.Delay(1000);
            IsProfileLoadedHitVisible = false;
        }

        /// <summary>
        /// Clears the selected flag of every stored SW profile and marks the working copy as
        /// unlinked with Id -1.
        /// </summary>
        private void BreakProfileLink()
        {
            foreach (var p in TheLighting_Model.SWProfiles) { p.IsSelected = false; }

            CurrentSWProfile.Id=-1;
        }

        /// <summary>
        /// Clears the frame selection before changing CurrentFrame; with no frames, neither the
        /// selection nor the current frame changes.
        /// </summary>
        public void SelectTheFirstFrame()
        {
            if (CurrentSWProfile.Frames.Any())
            {
                CurrentSelectedFrames.Clear();
                CurrentFrame = CurrentSWProfile.Frames.First();
            }
        }

        private void ResetCurrentProfile()
        {
            // Playback has to stop first, since a tick would otherwise walk a playlist of frames
            // that are being removed.
            if(_animationTimer.Enabled) _animationTimer.Stop();

            _cachedPlayList = null;

            IsChecked_Btn_TogglePlayPause = false;

            CurrentSWProfile.Frames.Clear();
            SelectedLed_Collection.Clear();
            // Frames is empty here, which the guard in FrameControl lets through only for Add;
            // CurrentFrame still refers to an old frame not in the list, so IndexOf gives -1 and
            // the new frame goes in at position 0.
            FrameControl("Add");
            CurrentFrame = CurrentSWProfile.Frames.FirstOrDefault();
            // The collection was cleared above, so the color picker is left with no LEDs to
            // recolor.
            ColorPickerVm.SetTargetLedCollection(SelectedLed_Collection);
        }

        /// <summary>
        /// Frames played by the timer, fixed when playback starts; null whenever playback is
        /// stopped or reset.
        /// </summary>
        private List<Lighting_Model.Frame> _cachedPlayList = null;

        /// <summary>
        /// Runs on each timer tick on the UI thread: finds the current frame in the cached
        /// playlist, steps to the next active one, makes it current and sets the next interval from
        /// its duration.
        /// </summary>
        private void NextFrameAuto()
        {
            if (!this.IsLogicActive) return;

            // 1. 防呆：如果清單壞掉或為空，自動重建
            if (_cachedPlayList == null || _cachedPlayList.Count == 0)
                _cachedPlayList = CurrentSWProfile.Frames.ToList();

            var playlist = _cachedPlayList;

            // 2. 判斷起始位置
            int nowID = -1;
            if(CurrentFrame != null)
                nowID = playlist.IndexOf(CurrentFrame);

            int nextIndex = 0;

            // If the current frame is not in the playlist, IndexOf gives -1 and playback restarts
            // at index 0. Otherwise, with 3 frames and the current frame at index 2, the next
            // index is 3 % 3 = 0 with Loop on; with Loop off, 3 reaches the count and playback
            // stops.
            if (nowID != -1)
            {
                int calcIndex = nowID + 1;

                if (!PlaybackMode_Loop && calcIndex >= playlist.Count)
                {
                    FrameControl("TogglePlayPause");
                    return;
                }

                nextIndex = calcIndex % playlist.Count;
            }

            // 3. ⚡ 極速跳過：只看 IsActive (模式都一樣)
            int loopCount = 0;
            // Skips frames with IsActive false, checking at most Count of them. If none are
            // active, or without Loop none is left before the end, playback stops as at the end.
            while (!playlist[nextIndex].IsActive)
            {
                if (!PlaybackMode_Loop && nextIndex + 1 >= playlist.Count)
                {
                    FrameControl("TogglePlayPause");
                    return;
                }
                nextIndex = (nextIndex + 1) % playlist.Count;
                loopCount++;
                if (loopCount >= playlist.Count)
                {
                    FrameControl("TogglePlayPause");
                    return;
                }
            }

            // 4. 寫回裝置 (只送顏色)
            CurrentFrame = playlist[nextIndex];

            // 5. 設定時間 (播放後半段速度)
            // ✅ 安全寫法：加入防呆
            _animationTimer.Interval = CurrentFrame?.DurationMs > 0 ? CurrentFrame.DurationMs : 100;
        }

        //
        //
        //  Signals_StateMachine
        //

        public async Task FrameControl(string mode, Lighting_Model.Frame?selectedFrame=null)
        {
            // ✅ 防呆：如果沒有 Frame，直接開新增模式
            if (CurrentSWProfile?.Frames == null || !CurrentSWProfile.Frames.Any())
            {
                // With no frames, every mode except Add returns here, which lets
                // ResetCurrentProfile refill an emptied profile.
                if (mode != "Add") { return; }
            }

            // Each mode string is one toolbar action; unknown strings fall to default and do
            // nothing. Being async, only TogglePlayPause with no active frame waits, for the
            // warning delay.
            switch (mode)
            {
                case "TogglePlayPause":
                    // A running timer means playback is on, so this branch stops it and restores
                    // the editing view.
                    if (_animationTimer.Enabled)
                    {
                        _animationTimer.Stop();
                        IsChecked_Btn_TogglePlayPause = false;
                        this.isAutoScrollFrameControlBar = false;
                        this.IsShowItems_controlLeds = true;
                        _cachedPlayList = null;
                    }
                    else
                    {
                        _cachedPlayList = new List<Frame>();

                        // With more than one selected frame only those play, sorted back into
                        // their order in the profile; e.g. selecting frames 5 then 2 plays 2
                        // before 5. One or no selected frame plays the whole profile.
                        if (this.CurrentSelectedFrames != null && CurrentSelectedFrames.Count>1)
                        {
                            foreach (var item in CurrentSelectedFrames)
                            {
                                if (item is Frame f) { _cachedPlayList.Add(f); }
                            }
                            _cachedPlayList = _cachedPlayList
                                .OrderBy(x => CurrentSWProfile.Frames.IndexOf(x))
                                .ToList();
                        }
                        else
                        {
                            _cachedPlayList = CurrentSWProfile.Frames.ToList();
                        }

                        // With no active frame there is nothing to show; a warning is raised for
                        // 1.2 seconds and playback never starts.
                        if (!_cachedPlayList.Any(f => f.IsActive))
                        {
                            IsNoAvailableFrameHit = true;
                            await Task.Delay(1200);
                            _cachedPlayList = null;
                            IsChecked_Btn_TogglePlayPause = false;
                            IsNoAvailableFrameHit = false;
                            return;
                        }

                        // Playback changes frames on its own, so the LED selection is dropped and
                        // the color picker gets an empty target.
                        SelectedLed_Collection.Clear();
                        ColorPickerVm.SetTargetLedCollection(SelectedLed_Collection);

                        this.isAutoScrollFrameControlBar = true;

                        // Playback starts from the current frame when it is in the playlist,
                        // otherwise from the first active one.
                        if (CurrentFrame == null || !_cachedPlayList.Contains(CurrentFrame))
                        {
                            CurrentFrame = _cachedPlayList.FirstOrDefault(f => f.IsActive);
                        }

                        IsChecked_Btn_TogglePlayPause = true;

                        // 預載第一幀速度
                        _animationTimer.Interval = CurrentFrame?.DurationMs > 0 ? CurrentFrame.DurationMs : 100;
                        // The first tick comes after the current frame's own duration, or 100 ms
                        // when that duration is not positive.
                        _animationTimer.Start();
                    }
                    break;

                case "Add":

                    BreakProfileLink();

                    // Builds a new frame with one LED per pair of control and preview layouts,
                    // taken by position; Zip stops at the shorter list, so the count equals the
                    // smaller layout count.
                    var newFrame = new Frame
                    {
                        IsActive = true,
                        Name = "new",
                        DurationMs = 100,
                        LedStates = new ObservableCollection<Lighting_Model.LedState>(
                        TheLighting_Model.ControlLedLayouts
                                .Zip(TheLighting_Model.PreviewLedLayouts, (control, preview) => new Lighting_Model.LedState
                                {
                                    ParentModel = TheLighting_Model,
                                    Id = control.Id,
                                    IsActive = false,
                                    // 控制層座標 (來自 LedLayouts_Control) -> 原本的 ControlLed_* 屬性
                                    ControlLed_X = control.X,
                                    ControlLed_Y = control.Y,
                                    ControlLed_Width = control.W,
                                    ControlLed_Height = control.H,
                                    ControlLed_Group = control.G,
                                    ControlLed_Byte0 = Convert.ToByte(control.Byte0, 16),
                                    ControlLed_FWId = control.FWId,

                                    // 預覽層座標 (來自 LedLayouts_Preview) -> 使用公共屬性名稱
                                    // 由於 XAML 使用的是原本的屬性名稱，這裡為了避免大規模修改 XAML
                                    // 我們暫時繼承原本的屬性名稱，並填充來自 Preview Layout 的數據
                                    PreviewLed_X = preview.X,
                                    PreviewLed_Y = preview.Y,
                                    PreviewLed_Width = preview.W,
                                    PreviewLed_Height = preview.H,
                                    GradientRatio = preview.GSoffset
                                })
                    )};

                    // The new frame goes right after the current frame; if the current frame is
                    // not in the list, IndexOf gives -1 and it goes to position 0.
                    if (CurrentFrame != null)
                    {
                        int currentIdx = CurrentSWProfile.Frames.IndexOf(CurrentFrame);
                        CurrentSWProfile.Frames.Insert(currentIdx + 1, newFrame);
                    }
                    else { CurrentSWProfile.Frames.Add(newFrame); }

                    // Inserting shifts later frames, so the Ids are renumbered before the frame
                    // becomes current.
                    ReindexFrames();

                    this.isAutoScrollFrameControlBar = true;

                    CurrentFrame = newFrame;

                    // The new frame joins the existing selection rather than replacing it.
                    if (!CurrentSelectedFrames.Contains(newFrame))
                        CurrentSelectedFrames.Add(newFrame);

                    this.isAutoScrollFrameControlBar = false;
                    break;

                case "Dup":

                    BreakProfileLink();

                    // Copies are made in selection order, duplicates removed, and each LED is
                    // cloned into a new LedState so editing a copy leaves its source untouched.
                    var framesToClone = CurrentSelectedFrames.Distinct().ToList();
                    if (framesToClone.Count==0) return;

                    var newFrames = new List<Lighting_Model.Frame>();
                    foreach (var t in framesToClone)
                    {
                        var newFrame2 = new Frame
                        {
                            IsActive = t.IsActive,
                            Name = t.Name + "_copy",
                            DurationMs = t.DurationMs,
                            LedStates = new ObservableCollection<Lighting_Model.LedState>(
                                t.LedStates.Select(templateLed =>
                                {
                                    Lighting_Model.LedState cloneLed= new Lighting_Model.LedState();
                                    cloneLed.CopyFrom(templateLed);
                                    return cloneLed;
                                }))
                        };
                        newFrames.Add(newFrame2);
                    }

                    // Copies go after the last frame in selection order, not the last by position;
                    // with frames 1 to 5 and the selection made as 5 then 2, the copies follow
                    // frame 2.
                    var lastSourceFrame = framesToClone.Last();
                    int insertIndex = CurrentSWProfile.Frames.IndexOf(lastSourceFrame) + 1;

                    foreach (var f in newFrames)
                    {
                        CurrentSWProfile.Frames.Insert(insertIndex++, f);
                    }

                    ReindexFrames();

                    this.isAutoScrollFrameControlBar = true;

                    // The copies replace the selection, while CurrentFrame stays on the frame it
                    // was.
                    CurrentSelectedFrames.Clear();
                    foreach (var f in newFrames) CurrentSelectedFrames.Add(f);

                    this.isAutoScrollFrameControlBar = false;

                    break;

                case "Del":

                    BreakProfileLink();

                    // A profile never drops below one frame: deleting the only frame or every
                    // frame is refused with a message.
                    if (CurrentSWProfile.Frames.Count <= 1)
                    {
                        MessageBox.Show("哥/姊，這是最後一個了");
                        return;
                    }

                    if (CurrentSelectedFrames.Count > 0)
                    {
                        if (CurrentSelectedFrames.Count >= CurrentSWProfile.Frames.Count)
                        {
                            MessageBox.Show("哥/姊，不能把所有 Frame 都刪光！");
                            return;
                        }

                        // Recorded before removal: the frame just before the first selected one
                        // becomes current. With frames 1 to 5 and frame 3 selected first, index 2
                        // gives new index 1, the old frame 2; deleting from the first frame
                        // selects the new first frame.
                        int firstSelIndex = CurrentSWProfile.Frames.IndexOf(CurrentSelectedFrames.First());

                        foreach (var f in CurrentSelectedFrames.ToList())
                        {
                            CurrentSWProfile.Frames.Remove(f);
                        }

                        ReindexFrames();

                        CurrentSelectedFrames.Clear();

                        // Nothing is removed when the selection is empty; the Del button then only
                        // unlinks the profile.
                        if (CurrentSWProfile.Frames.Count > 0)
                        {
                            int newIndex = firstSelIndex - 1;
                            if (newIndex < 0) newIndex = 0;
                            CurrentFrame = CurrentSWProfile.Frames[newIndex];
                        }
                        else CurrentFrame = null;
                    }
                    break;

                case "MoveUp":

                    if (CurrentSWProfile.Frames.Count == 0) return;

                    // The flag is true only while CurrentFrame changes here and is lowered right
                    // after, so anything reading it during that change sees the move as a
                    // navigation step.
                    this.isAutoScrollFrameControlBar = true;

                    int upIndex = CurrentSWProfile.Frames.IndexOf(CurrentFrame);

                    // Moving up from the first frame, or from a frame not found in the list, wraps
                    // to the last frame.
                    if (upIndex <= 0 ) { CurrentFrame = CurrentSWProfile.Frames[CurrentSWProfile.Frames.Count - 1]; }//否則直接跳到最後
                    else { CurrentFrame = CurrentSWProfile.Frames[upIndex-1];}

                    this.isAutoScrollFrameControlBar = false;
                    break;

                case "MoveDown":

                    if (CurrentSWProfile.Frames.Count == 0) return;

                    this.isAutoScrollFrameControlBar = true;

                    int downIndex = -1;
                    // Moving down starts below the lowest selected frame, so a multi-selection is
                    // left as a block; with no selection it starts from CurrentFrame.
                    if (CurrentSelectedFrames != null && CurrentSelectedFrames.Count > 0)
                    {
                        downIndex = CurrentSelectedFrames.Max(f => CurrentSWProfile.Frames.IndexOf(f));
                    }
                    else
                    {
                        downIndex = CurrentSWProfile.Frames.IndexOf(CurrentFrame);
                    }

                    // From the last frame, or when no start is found, it wraps to the first frame.
                    if (downIndex == -1 || downIndex >= CurrentSWProfile.Frames.Count - 1)
                    {
                        CurrentFrame = CurrentSWProfile.Frames[0]; // 如果在最後一個，就回到第一個
                    }
                    else
                    {
                        CurrentFrame = CurrentSWProfile.Frames[downIndex + 1];
                    }

                    this.isAutoScrollFrameControlBar = false;

                    break;

                // Jumps straight to the first frame.
                case "MoveUpest":
                    if (CurrentSWProfile.Frames.Count == 0) return;
                    this.isAutoScrollFrameControlBar = true;

                    CurrentFrame = CurrentSWProfile.Frames[0];

                    this.isAutoScrollFrameControlBar = false;
                    break;

                // Jumps straight to the last frame.
                case "MoveDownest":
                    if (CurrentSWProfile.Frames.Count == 0) return;
                    this.isAutoScrollFrameControlBar = true;

                    CurrentFrame = CurrentSWProfile.Frames[CurrentSWProfile.Frames.Count - 1];

                    this.isAutoScrollFrameControlBar = false;
                    break;

                case "ToggleEye":

                    BreakProfileLink();

                    if (selectedFrame == null) { return; }

                    // Flipping IsActive hides or shows the frame for playback, which skips
                    // inactive frames; the frame is also made current.
                    selectedFrame.IsActive = !selectedFrame.IsActive;
                    CurrentFrame = selectedFrame; //last
                    break;

                default:
                    break;
            }
        }

        private void ReindexFrames()
        {
            // Ids are 1-based positions: frames A, B, C get 1, 2, 3, and deleting B renumbers C to
            // 2.
            for (int i = 0; i < CurrentSWProfile.Frames.Count; i++) CurrentSWProfile.Frames[i].Id = i + 1;
        }


        //
        // About Preview & Control LED Selections
        //
        private void ApplySelectionToCurrentFrame()
        {
            // A frame without LED states keeps no selection; nothing is carried over.
            if (CurrentFrame?.LedStates == null) { return; }

            foreach (var led in CurrentFrame.LedStates)
            {
                // Matched by Id because the shared collection holds LED objects of the previous
                // frame, so picking LEDs 2 and 5 on one frame selects LEDs 2 and 5 on the next.
                led.IsSelected = SelectedLed_Collection.Any(x => x.Id == led.Id);
            }
        }

        public void UpdateSharedSelection()
        {
            // Rebuilds the shared selection from the current frame's flags, then retargets the
            // color picker and refreshes its brush so it reflects the newly selected LEDs.
            SelectedLed_Collection.Clear();
            foreach (var led in CurrentFrame.LedStates)
                if (led.IsSelected) SelectedLed_Collection.Add(led);

            ColorPickerVm.SetTargetLedCollection(SelectedLed_Collection);
            ColorPickerVm.RefreshDisplayBrush();
        }

        public void LedControl(string para)
        {
            if (CurrentFrame.LedStates == null || CurrentFrame.LedStates.Count == 0) { return; }

            switch (para)
            {
                // Moves each run of selected LEDs one step forward, wrapping at the end, and puts
                // the unselected LED that the run pushes aside at its start. With LEDs a b c d e
                // and b, c selected the frame becomes a d b c e; with every LED selected it
                // rotates by one.
                case "selected_shift+1":
                    BreakProfileLink();
                    ObservableCollection<Lighting_Model.LedState> LedGroup_control = CurrentFrame.LedStates;
                    // All reads come from these clones, so a value moved forward is not read again
                    // as a source later in the loop.
                    List<Lighting_Model.LedState> LedGroup_control_Backup = LedGroup_control
                        .Select(x => x.Clone()).ToList();
                    int groupSize = LedGroup_control.Count;
                    List<int> processedSourceIndices = new List<int>();

                    for (int i = 0; i < groupSize; i++)
                    {
                        if (LedGroup_control_Backup[i].IsSelected)
                        {
                            int headIndex = (i + 1) % groupSize;
                            LedGroup_control[headIndex].CopyFrom_OnlyPartialData(LedGroup_control_Backup[i]);

                            // Only the first LED of a run looks ahead; the selected LEDs it passes
                            // are recorded so they do not repeat the search.
                            if (!processedSourceIndices.Contains(i))
                            {
                                for (int k = 1; k < groupSize; k++)
                                {
                                    int consumedIndex = (i + k) % groupSize;
                                    if (LedGroup_control_Backup[consumedIndex].IsSelected)
                                    {
                                        processedSourceIndices.Add(consumedIndex);
                                    }
                                    else
                                    {
                                        LedGroup_control[i].CopyFrom_OnlyPartialData(LedGroup_control_Backup[consumedIndex]);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    break;

                // Mirror of the forward shift: each run moves one step back and the unselected LED
                // before it wraps to its end. With a b c d e and b, c selected the frame becomes b
                // c a d e.
                case "selected_shift-1":
                    BreakProfileLink();
                    ObservableCollection<Lighting_Model.LedState> TheLeds = CurrentFrame.LedStates;
                    List<Lighting_Model.LedState> TheLeds_Backup = TheLeds.Select(x => x.Clone()).ToList();
                    int totalLeds = TheLeds.Count;
                    List<int> usedSources = new List<int>();

                    for (int j = 0; j < totalLeds; j++)
                    {
                        if (TheLeds_Backup[j].IsSelected)
                        {
                            int prevIdx = (j - 1 + totalLeds) % totalLeds;
                            TheLeds[prevIdx].CopyFrom_OnlyPartialData(TheLeds_Backup[j]);

                            if (!usedSources.Contains(j))
                            {
                                for (int offset = 1; offset < totalLeds; offset++)
                                {
                                    int neighborIdx = (j - offset + totalLeds) % totalLeds;
                                    if (TheLeds_Backup[neighborIdx].IsSelected)
                                    {
                                        usedSources.Add(neighborIdx);
                                    }
                                    else
                                    {
                                        TheLeds[j].CopyFrom_OnlyPartialData(TheLeds_Backup[neighborIdx]);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    break;

                case "selected_reverse":
                    BreakProfileLink();
                    // Inverts which LEDs are selected; the shared collection is rebuilt after the
                    // switch.
                    for (int i = 0; i < CurrentFrame.LedStates.Count; i++) { CurrentFrame.LedStates[i].IsSelected = !CurrentFrame.LedStates[i].IsSelected; }
                    break;

                case "select_all":
                    BreakProfileLink();
                    // Marks every LED of the current frame selected.
                    for (int i = 0; i < CurrentFrame.LedStates.Count; i++) { CurrentFrame.LedStates[i].IsSelected = true;}
                    break;
            }
            // Runs for every mode, including unknown ones, so the color picker always ends up
            // targeting the current selection.
            UpdateSharedSelection();
        }

        /// <summary>
        /// Deletion keeps the profile in its slot and only clears its active and selected flags;
        /// Save writes all SW profiles, so it is stored with IsActive false.
        /// </summary>
        public void ProfileDeleteControl(Lighting_Model.SWProfile selectedProfile=null)
        {
            if (selectedProfile == null) return;

            selectedProfile.IsActive = false;
            selectedProfile.IsSelected = false;

            try
            {
                
                // If the save throws, the reset below is skipped and the editor keeps its frames;
                // the flags set above stay changed.
                Save(TheLighting_Model);
                // Stops playback and drops the playlist and the frame selection with the frames.
                CurrentSelectedFrames.Clear();
                ResetCurrentProfile();

            }
            catch (Exception ex)
            {
                MessageBox.Show($"An error occurred while deleting the file:\n{ex.Message}", "Delete Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Outcome of SaveChanges; on failure only ErrorMessage is filled, SlotId stays 0 and
        /// ProfileName stays empty.
        /// </summary>
        public class SaveResult
        {
            public bool IsSuccess { get; set; }
            public int SlotId { get; set; }
            public string ProfileName { get; set; } = string.Empty;
            public string ErrorMessage { get; set; } = string.Empty;
        }

        //把目前 LED Effect 編輯器內容正式寫回 SWProfile 的特定 slot，並存檔到本機 JSON。
        public SaveResult SaveChanges(CustomEventArgs e)
        {
            // ProfileID is 1-based while SWProfiles is indexed from 0, so ID 3 writes to index 2;
            // the ID must lie between 1 and the number of slots.
            int slotId = e.ProfileID - 1; // 1~8 slot

            CurrentSWProfile.Id = e.ProfileID;
            CurrentSWProfile.Name = e.CustomizedProfileName;
            CurrentSWProfile.IsActive = true;

            // The copy runs with IsSendToHardware false; afterwards the flag is set to true
            // whatever it was before.
            TheLighting_Model.IsSendToHardware = false;
            TheLighting_Model.SWProfiles[slotId].SWProfile_CopyFrom(CurrentSWProfile);
            TheLighting_Model.IsSendToHardware = true;

            foreach (var fw in TheLighting_Model.FWProfiles)
                fw.IsSelected = false;

            // Exactly the saved slot ends up selected and every FW profile deselected, so one SW
            // profile is marked as in use when written.
            for (int j = 0; j < TheLighting_Model.SWProfiles.Count; j++)
                TheLighting_Model.SWProfiles[j].IsSelected = (j == slotId);

            try
            {
                Save(TheLighting_Model);
                return new SaveResult
                {
                    IsSuccess = true,
                    ProfileName = e.CustomizedProfileName,
                    SlotId = e.ProfileID
                };
            }
            catch (Exception ex)
            {
                return new SaveResult
                {
                    IsSuccess = false,
                    ErrorMessage = ex.Message
                };
            }
        }

        /// <summary>
        /// Writes the model to TheLighting_Model.profileFilePath as indented JSON, replacing the
        /// file; profile data comes from dataModel, which every call here passes as
        /// TheLighting_Model.
        /// </summary>
        public void Save(Lighting_Model dataModel)
        {
            // Set before the data is copied, so the saved file always records that a software
            // profile was last used.
            TheLighting_Model.IsSWProfile_LastUsed = true;

            // FW profiles are written only when active with a positive Id, with only their
            // selected effects; SW profiles and frames are written in full. In both, only LEDs
            // with IsActive true are kept, as Id and color text.
            UCLA_SaveDto modelToSave = new UCLA_SaveDto
            {
                MCUfwSKU = dataModel.MCUfwSKU,
                SSID = dataModel.SSID,
                IsSWProfile_LastUsed = dataModel.IsSWProfile_LastUsed,
                FWProfiles = dataModel.FWProfiles
                    .Where(ls => ls.IsActive && ls.Id > 0)
                    .Select(p => new FWProfile_SaveDto
                    {
                        Id = p.Id,
                        Name = p.Name,
                        IsActive = p.IsActive,
                        IsSelected = p.IsSelected,
                        FWeffects = p.FWeffects
                            .Where(ls => ls.IsSelected)
                            .Select(e => new FWEffect_SaveDto 
                            {
                                IsSelected = e.IsSelected,
                                G = e.G,
                                G_Bytecode = e.G_Bytecode ,
                                Mode = e.Mode ,
                                Mode_Bytecode = e.Mode_Bytecode,
                                IsSpeedEnable = e.IsSpeedEnable ,
                                S_min = e.S_min ,
                                S_value = e.S_value ,
                                S_max = e.S_max ,
                                IsBrightnessEnable = e.IsBrightnessEnable ,
                                B_min = e.B_min ,
                                B_value = e.B_value ,
                                B_max = e.B_max,
                                IsDirectionEnable = e.IsDirectionEnable,
                                D_value = e.D_value ,
                                IsQuantityEnable = e.IsQuantityEnable ,
                                Q_min = e.Q_min ,
                                Q_value = e.Q_value ,
                                Q_max = e.Q_max ,
                                IsColorEnable = e.IsColorEnable ,
                                ColorString = e.ColorString ,
                            }).ToList(),
                        LedStates = p.LedStates
                            .Where(ls => ls.IsActive)
                            .Select(ls => new LedState_SaveDto
                            {
                                Id = ls.Id,
                                IsActive = ls.IsActive,
                                LedColorString = ls.LedColor.ToString()
                            }).ToList()
                    }).ToList(),
                SWProfiles = dataModel.SWProfiles
                    .Select(p => new SWProfile_SaveDto
                    {
                        Id = p.Id,
                        Name = p.Name,
                        IsActive = p.IsActive,
                        IsSelected = p.IsSelected,
                        Frames = p.Frames.Select(f => new Frame_SaveDto
                        {
                            Id = f.Id,
                            Name = f.Name,
                            IsActive = f.IsActive,
                            DurationMs = f.DurationMs,
                            LedStates = f.LedStates
                                .Where(ls => ls.IsActive)
                                .Select(ls => new LedState_SaveDto
                                {
                                    Id = ls.Id,
                                    IsActive = ls.IsActive,
                                    LedColorString = ls.LedColor.ToString()
                                }).ToList()
                        }).ToList()
                    }).ToList()
            };

            // The relaxed encoder writes non-ASCII text such as Chinese profile names as is rather
            // than as escape codes.
            var options = new JsonSerializerOptions { WriteIndented = true ,Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            // The file holds an array with this one model in it.
            string json = JsonSerializer.Serialize(new[] { modelToSave }, options);
            File.WriteAllText(TheLighting_Model.profileFilePath, json);
        }

        /// <summary>
        /// Recomputes the duration text from the selection with the same rules as the getter and
        /// announces it; pass true to overwrite text the user is still typing.
        /// </summary>
        public void RefreshDurationInput(bool ignoreEditing = false)
        {
            // 如果使用者正在手打，除非我們強制更新，否則不要覆蓋它
            if (_durationInputEditing && !ignoreEditing)
            {
                return;
            }

            // 重新整理數值
            if (CurrentSelectedFrames.Count == 0)
            {
                _durationInputText = string.Empty;
            }
            else if (CurrentSelectedFrames.Count == 1)
            {
                _durationInputText = CurrentSelectedFrames[0].DurationMs.ToString();
            }
            else
            {
                int first = CurrentSelectedFrames[0].DurationMs;
                bool isSame = CurrentSelectedFrames.All(f => f.DurationMs == first);
                _durationInputText = isSame ? first.ToString() : "--";
            }

            OnPropertyChanged(nameof(DurationInputText));
        }

        /// <summary>
        /// Set true while playback runs and around CurrentFrame changes in FrameControl, and false
        /// after; as a plain field it raises no change notification.
        /// </summary>
        public bool isAutoScrollFrameControlBar = true;

        // 1. 拖曳經過時的視覺判斷
        public void DragOver(IDropInfo dropInfo)
        {
            // The library's default handler decides the drag effect and insertion marker.
            GongSolutions.Wpf.DragDrop.DragDrop.DefaultDropHandler.DragOver(dropInfo);
        }

        // 2. 放開滑鼠時的實際搬移邏輯
        public void Drop(IDropInfo dropInfo)
        {
            // The default handler moves the item inside the bound collection, so positions change
            // and the Ids must be renumbered next.
            GongSolutions.Wpf.DragDrop.DragDrop.DefaultDropHandler.Drop(dropInfo);
            ReindexFrames();

            // A dropped frame becomes current, which also carries the LED selection to it.
            if (dropInfo.Data is Lighting_Model.Frame frame)
            {
                this.CurrentFrame = frame;
            }
        }

    }
}
