/*
 * Edits firmware lighting profiles for one device and writes their effects to it over I2C. The
 * two-argument constructor takes the device's lighting model and builds the zone, LED,
 * profile-load, delete and default commands. It copies profile 0's LED layout into WYSIWYG, then
 * loads the checked or default firmware profile unless a software profile was used last. Loading
 * copies a stored profile into CurrentFWProfile and replays its selected effects through
 * HandleEffectChange, which encodes each one into seven-byte MCU_Write calls; Save then persists
 * the whole model. TheLighting_Model.IsSendToHardware is cleared while the effect list is rebuilt,
 * so the SelectedFWEffect setter does not write to the device mid-update.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using VelocityX.Class;
using VelocityX.Controls;
using VelocityX.Pages.GPU_SWLightingEditor;
using VelocityX.Model;
using static VelocityX.Pages.Lighting_Model;

namespace VelocityX.Pages.GPU_HWLighting
{
    public class FWLighting_VM : ObservableObject
    {
        private Lighting_Model _theLighting_Model;
        private FWProfile _currentFWProfile;
        /// <summary>
        /// Backs FilteredFWEffects, which holds only the effects whose G matches the selected zone.
        /// </summary>
        private ObservableCollection<FWeffect> _theFilterGroup_FWEffect;
        public bool isSkip_SelectedChanged_Once;
        private FWeffect _selectedFWEffect;
        private readonly DispatcherTimer _ledRefreshTimer = new DispatcherTimer();        
		private bool _isEnableClearColorBtn;
        private bool _isColorStrawing;
        /// <summary>
        /// Created in the two-argument constructor; per-LED selection and single-color effects both
        /// read and write colors through it.
        /// </summary>
        public ColorPicker_VM ColorPickerVm { get; }
        public Lighting_Model TheLighting_Model
        {
            get => _theLighting_Model;
            set => SetProperty(ref _theLighting_Model, value);
        }

        public FWProfile CurrentFWProfile
        {
            get => _currentFWProfile;
            set => SetProperty(ref _currentFWProfile, value);
        }
        public FWProfile CurrentFWProfile_BeforeEdit { get; set; }
        public ObservableCollection<FWeffect> FilteredFWEffects
        {
            get => _theFilterGroup_FWEffect;
            set => SetProperty(ref _theFilterGroup_FWEffect, value);
        }
        /// <summary>
        /// A non-null value becomes the only highlighted effect and sets up the zone's LEDs and the
        /// color picker for its mode. When IsSendToHardware is true, it also resends the effect
        /// through HandleEffectChange(false). Null only raises PropertyChanged.
        /// </summary>
        public FWeffect SelectedFWEffect
        {
            get => _selectedFWEffect;
            set
            {
                _selectedFWEffect = value;
                OnPropertyChanged(nameof(SelectedFWEffect));
                if (value != null)
                {
					IsEnableModeSwitch = true;
					#region Fix highlight issue
					// Every listed effect is unflagged first so only the new one shows as
					// highlighted; when FilteredFWEffects is null, the value's own flag is left as
					// it was.
					if (FilteredFWEffects != null)
					{
						foreach (var filteredFW in FilteredFWEffects)
						{
							if (filteredFW != null)
							{
								filteredFW.IsSelected = false;
							}
						}
						value.IsSelected = true;
					}
                    #endregion
					// Static and Logo color LEDs one by one, so the zone's LEDs are shown and
					// selected for painting; other modes use one color, loaded into the picker
					// through Hex, and the zone's LEDs are hidden.
					if (value.Mode == "Static" || value.Mode == "Logo")
					{						
						// CurrentFWProfile must be non-null whenever a non-null effect is
						// assigned.
						foreach (var frame in CurrentFWProfile.LedStates)
						{
							if (frame.ControlLed_Group == value.G)
							{
								frame.IsVisible = true;
								frame.IsSelected = true;
							}
						}
						ColorPickerVm.SetTargetLedCollection(CurrentFWProfile.LedStates);
						ColorPickerVm.RefreshDisplayBrush();
						IsEnableClearColorBtn = true;
					}
					else
					{
						foreach (var frame in CurrentFWProfile.LedStates)
						{
							if (frame.ControlLed_Group == value.G)
							{
								frame.IsVisible = false;
								frame.IsSelected = false;
							}
						}
						ColorPickerVm.SetTargetLedCollection(CurrentFWProfile.LedStates);
						ColorPickerVm.Hex = SelectedFWEffect.ColorString;
						IsEnableClearColorBtn = false;
					}
					//recover LED all color
					if (TheLighting_Model.IsSendToHardware)
                    {
                        HandleEffectChange(false);
                    }                                  
                }
            }
        }
        private bool _isEnableModeSwitch = true;
        public bool IsEnableModeSwitch
        {
            get => _isEnableModeSwitch;
            set => SetProperty(ref _isEnableModeSwitch, value);
        }
		public bool IsEnableClearColorBtn
		{
			get => _isEnableClearColorBtn;
			set => SetProperty(ref _isEnableClearColorBtn, value);
		}
		public bool IsColorStrawing
		{
			get => _isColorStrawing;
			set => SetProperty(ref _isColorStrawing, value);
		}
		public Grid_colroPicker_ledDirectionState GridMainState { get; } = new Grid_colroPicker_ledDirectionState();
        public ICommand SelectZoneCommand { get; }
        public ICommand ToggleSelectedCommand { get; }
        public ICommand ProfileCheckedCommand { get; }
        public ICommand ProfileDeleteCommand { get; }
        public ICommand ProfileLoadDefaultCommand { get; }
        public MainVM MainVM { get; }
        /// <summary>
        /// Separate LedState objects holding only profile 0's ids, groups, geometry and gradient
        /// ratio; colors and selection are not copied.
        /// </summary>
        public ObservableCollection<LedState> WYSIWYG { get; set; } = new ObservableCollection<LedState>();
        /// <summary>
        /// HandleEffectChange sets this false on entry and true at its end; when no effect is
        /// chosen, it returns early and the flag stays false.
        /// </summary>
        public bool IsLogicActive { get; set; } = true;
        /// <summary>Keeps the page's LED read-back and firmware-version reads from interleaving on the I2C bus.</summary>
        public object I2cLock { get; } = new object();
        /// <summary>
        /// Leaves TheLighting_Model, ColorPickerVm, MainVM and every command null; only the
        /// two-argument constructor wires them.
        /// </summary>
        public FWLighting_VM()
        { }
        public FWLighting_VM(DeviceViewModel _deviceVM,MainVM _mainVM)
        {   
            MainVM = _mainVM;
            ColorPickerVm = new ColorPicker_VM();
            TheLighting_Model = _deviceVM.LightingModel_Instance;
            // Marks only the layout whose G equals the zone and lists that zone's effects. It
            // hides and deselects every LED of the profile, then selects the effect already
            // flagged IsSelected, or null if none is.
            SelectZoneCommand = new RelayCommand<string>(selectedZone =>
            {
                TheLighting_Model.IsSendToHardware = false;
                foreach (var layout in TheLighting_Model.FWZoneControlLedLayouts)
                {
                    layout.IsSelected = layout.G == selectedZone;
                }
                // With no firmware profile loaded yet (a software profile was used last), the zone
                // is only marked; its effects are listed when a profile loads.
                if (CurrentFWProfile == null)
                {
                    TheLighting_Model.IsSendToHardware = true;
                    return;
                }
                var filteredFWEffects = CurrentFWProfile.FWeffects
                        .Where(effect => effect.G == selectedZone);
                FilteredFWEffects = new ObservableCollection<FWeffect>(filteredFWEffects);
                foreach (var led in CurrentFWProfile.LedStates)
                {
                    led.IsVisible = false;
                    led.IsSelected = false;
                }
                SelectedFWEffect = FilteredFWEffects.FirstOrDefault(d => d.IsSelected);
                IsEnableModeSwitch = true;
                TheLighting_Model.IsSendToHardware = true;
            });
            // Without Ctrl, a click makes this LED the only selected one; with Ctrl, it flips just
            // this LED, building a multi-selection. The picker is then re-pointed so its brush
            // follows the selection.
            ToggleSelectedCommand = new RelayCommand<LedState>((led) =>
            {
                if (led == null) return;

                if (!Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
                {
                    foreach (var item in CurrentFWProfile.LedStates)
                        item.IsSelected = false;
                    led.IsSelected = true;
                }
                else
                {
                    led.IsSelected = !led.IsSelected;
                }
                ColorPickerVm.SetTargetLedCollection(CurrentFWProfile.LedStates);
                ColorPickerVm.RefreshDisplayBrush();
            });
            // Clicking the loaded profile unchecks all firmware profiles and sets the working
            // copy's Id to -1, so a later click on it no longer matches and reloads it. For
            // example, with profile 3 loaded, a click on 3 unchecks it and a second click loads 3
            // again. A click on another profile clears software selection and loads it.
            ProfileCheckedCommand = new RelayCommand<object>((param) =>
            {
                if (param is FWProfile item)
                {
                    // 如果用戶點擊的是已經顯示的 Profile (變為隱藏)                    
                    if (item.Id == CurrentFWProfile?.Id)
                    {
                        foreach (var p in TheLighting_Model.FWProfiles)
                        {
                            p.IsSelected = false;
                        }
                        CurrentFWProfile.Id = -1;
                        Save(TheLighting_Model);
                    }
                    else
                    {
                        foreach (var p in TheLighting_Model.SWProfiles)
                        {
                            p.IsSelected = false;
                        }
                        InternalLoadProfile(item.Id);
                    }
                }
            });
            // Clears the slot through ExecuteDeleteProfile rather than shrinking the list.
            ProfileDeleteCommand = new RelayCommand<FWProfile>(
                        (profileToDelete) =>
                        {
                            ExecuteDeleteProfile(profileToDelete.Id);
                        });

            // Id 0 is the profile that ApplyCurrentFWProfileToHardware replays with IsOnlyLoad
            // true, so its stored colors are sent.
            ProfileLoadDefaultCommand = new RelayCommand(() =>
            {
                InternalLoadProfile(0);
            });

			// FWProfiles must hold at least one profile; the one at index 0 supplies the LED
			// layout.
			foreach (var item in TheLighting_Model.FWProfiles[0].LedStates)
			{
				WYSIWYG.Add(new LedState
				{
					Id = item.Id,
					ControlLed_Group = item.ControlLed_Group,
					ControlLed_FWId = item.ControlLed_FWId,
					PreviewLed_X = item.PreviewLed_X,
					PreviewLed_Y = item.PreviewLed_Y,
					PreviewLed_Width = item.PreviewLed_Width,
					PreviewLed_Height = item.PreviewLed_Height,
					PreviewLed_Group = item.PreviewLed_Group,
					GradientRatio = item.GradientRatio
				});
			}
			// 1. ✅ 在載入時檢查 IsSelected 邏輯
			if (!TheLighting_Model.IsSWProfile_LastUsed)
            {
                // Reached only when a firmware profile was used last; otherwise CurrentFWProfile
                // stays null, which SelectZoneCommand handles by just marking the zone.
                var selectedProfile = TheLighting_Model.FWProfiles.FirstOrDefault(p => p.IsSelected);                
                if (selectedProfile != null)
                {
                    // ✅ 找到被選中的 Profile，使用它來初始化 CurrentFWProfile                    
                    InternalLoadProfile(selectedProfile.Id);
                }
                else
                {
                    // 找不到選中的 Profile，退回使用預設 Profile (假設它在索引 0)                    
                    InternalLoadProfile(0);
                }
            }
		}

        private bool _isProfileLoadedHitVisible = false;
        private string _profileLoadedHitMessage = "applied";

        public bool IsProfileLoadedHitVisible
        {
            get => _isProfileLoadedHitVisible;
            set => SetProperty(ref _isProfileLoadedHitVisible, value);
        }

		private bool _isGrid_SaveSuccessShow = false;
		public bool IsGrid_SaveSuccessShow
		{
			get => _isGrid_SaveSuccessShow;
			set => SetProperty(ref _isGrid_SaveSuccessShow, value);
		}
		
		public string ProfileLoadedHitMessage
        {
            get => _profileLoadedHitMessage;
            set => SetProperty(ref _profileLoadedHitMessage, value);
        }

        /// <summary>
        /// async void, so an exception from Save is rethrown on the dispatcher rather than
        /// returned to the caller.
        /// </summary>
        private async void InternalLoadProfile(int targetId)
        {
            // 1. 設置選中狀態 UI
            foreach (var p in TheLighting_Model.FWProfiles)
            {
                // Only the profile with targetId ends up checked; an unknown Id unchecks every
                // profile and then returns below.
                p.IsSelected = (p.Id == targetId);
            }

            var targetProfile = TheLighting_Model.FWProfiles.FirstOrDefault(p => p.Id == targetId);
            if (targetProfile == null) return;

            // 2. ✅ 執行深度複製並應用數值
            CurrentFWProfile = MakeCopiedProfileFrom(targetProfile);
            // Replays the copy's selected effects to the device before the UI list is rebuilt.
            ApplyCurrentFWProfileToHardware();

            // 3. UI 同步 (僅針對當前選中的 Zone)
            TheLighting_Model.IsSendToHardware = false;
            // The effect list is rebuilt only when some zone layout is selected; otherwise
            // FilteredFWEffects keeps its previous content.
            var selectedLayout = TheLighting_Model.FWZoneControlLedLayouts.FirstOrDefault(l => l.IsSelected);
            if (selectedLayout != null)
            {
                string selectedZone = selectedLayout.G;
                var filteredFWEffects = CurrentFWProfile.FWeffects
                        .Where(effect => effect.G == selectedZone);

                FilteredFWEffects = new ObservableCollection<FWeffect>(filteredFWEffects);

                SelectedFWEffect = FilteredFWEffects.FirstOrDefault(d => d.IsSelected);
            }
            TheLighting_Model.IsSendToHardware = true;

            // 4. ✅ 顯示提示訊息並自動關閉 (解決程式無動靜的疑問)
            // FindResource throws if the "Applied" resource is missing.
            ProfileLoadedHitMessage = $"'{targetProfile.Id} - {targetProfile.Name}' {Application.Current.FindResource("Applied")}.";
            IsProfileLoadedHitVisible = true;

            // 5. Saved on this thread, so the profiles it enumerates are not changed meanwhile and
            // two loads never write the file at once.
            Save(TheLighting_Model);

            // 顯示 0.8 秒後自動消失
            await Task.Delay(800);
            // The await resumes on the calling dispatcher, so the hint is hidden on the UI thread.
            IsProfileLoadedHitVisible = false;
        }
        /// <summary>
        /// Runs the same two picker steps as the selection setter and the toggle command;
        /// CurrentFWProfile must be non-null.
        /// </summary>
        public void UpdateSharedSelection()
        {
            ColorPickerVm.SetTargetLedCollection(CurrentFWProfile.LedStates);
            ColorPickerVm.RefreshDisplayBrush();
        }
        /// <summary>
        /// Static and Logo send one write per LED in the effect's zone; every other mode sends a
        /// single write for the zone with speed, direction and one color. IsOnlyLoad takes the
        /// color from the effect's stored ColorString instead of the picker.
        /// </summary>
        public void HandleEffectChange(bool IsOnlyLoad = false, FWeffect newEffect = null)
        {
            IsLogicActive = false;
            // newEffect overrides SelectedFWEffect, letting ApplyCurrentFWProfileToHardware replay
            // effects that are not in the filtered list.
            var chosenEffect = newEffect ?? SelectedFWEffect;
            if (chosenEffect == null) return;
           
            if (chosenEffect.Mode == "Static" || chosenEffect.Mode == "Logo")
            {
				//paint color to targetZone   if the effect is "Static" or "Logo" mode
				if (IsOnlyLoad && !string.IsNullOrEmpty(chosenEffect.ColorString))
				{
					// ColorString is stored without the leading '#'; for example, "FF8000" is
					// painted as "#FF8000".
					string hexColor = "#" + chosenEffect.ColorString;
					foreach (var led in CurrentFWProfile.LedStates)
					{
						if (led.ControlLed_Group == chosenEffect.G)
						{
							led.LedColorString = hexColor;
						}
					}
				}

				foreach (var led in CurrentFWProfile.LedStates)
                {
                    if (led.ControlLed_Group == chosenEffect.G)
                    {
                        if (led.IsSelected)
                        {
                            // ✅ 確保 RGB 取值正確
                            byte r = led.LedColor.R;
                            byte g = led.LedColor.G;
                            byte b = led.LedColor.B;
							// In per-LED modes, the speed argument carries the LED's firmware id
							// and direction is 0.
							MCU_Write(chosenEffect.G_Bytecode, chosenEffect.Mode_Bytecode_value, chosenEffect.B_value,led.ControlLed_FWId,  0, r, g, b);
                        }                        
                        else if(led.IsActive)
						{
							byte r = led.LedColor.R;
							byte g = led.LedColor.G;
							byte b = led.LedColor.B;
							MCU_Write(chosenEffect.G_Bytecode, chosenEffect.Mode_Bytecode_value, chosenEffect.B_value, led.ControlLed_FWId, 0, r, g, b);
						}
						else
						{
							// Zone LEDs that are neither selected nor active are sent black.
							byte r = 0;									
							byte g = 0;
							byte b = 0;
							MCU_Write(chosenEffect.G_Bytecode, chosenEffect.Mode_Bytecode_value, chosenEffect.B_value, led.ControlLed_FWId, 0, r, g, b);
						}
					}
                }
            }
            else
            {
                // The speed byte is inverted: S_value 55 sends 200, and S_value 0 sends 255.
                byte s = (byte)(255 - chosenEffect.S_value);
                // D_value is a bool, so this yields 0 or 1 for modes the switch leaves alone.
                byte direct = Convert.ToByte(chosenEffect.D_value);
                switch (chosenEffect.Mode)
                {
                    // Breath always sends direction 3, whatever D_value holds.
                    case "Breath":
                        direct = 3;
                        break;
                    // Neon sets the picker's red to 88, which the non-load branch below then sends
                    // and writes into ColorString.
                    case "Neon": ColorPickerVm.R = 88;
                        break;
                    case "Burst":
                    case "Supernova":
                        // Burst and Supernova pack D_value into bit 7 and Q_value into the low
                        // bits: D true with Q 5 sends 133, and D false with Q 5 sends 5.
                        if (chosenEffect.D_value)
                        {
                            direct = (byte)(128 + chosenEffect.Q_value);
                        }
                        else
                        {
                            direct = (byte)chosenEffect.Q_value;
                        }
                        break;
                }
				// On load, the stored color is sent and the picker is left alone; otherwise the
				// picker's color is sent.
				if (IsOnlyLoad && !string.IsNullOrEmpty(chosenEffect.ColorString))
				{
					var DefaultColor = (Color)ColorConverter.ConvertFromString("#"+chosenEffect.ColorString);
					MCU_Write(chosenEffect.G_Bytecode, chosenEffect.Mode_Bytecode_value, chosenEffect.B_value, s, direct, DefaultColor.R, DefaultColor.G, DefaultColor.B);
				}
				else
				{
					MCU_Write(chosenEffect.G_Bytecode, chosenEffect.Mode_Bytecode_value, chosenEffect.B_value, s, direct, ColorPickerVm.R, ColorPickerVm.G, ColorPickerVm.B);
					// Written back as six hex digits with no '#'; for example, R 255, G 128, B 0
					// gives "FF8000".
					chosenEffect.ColorString = $"{ColorPickerVm.R:X2}{ColorPickerVm.G:X2}{ColorPickerVm.B:X2}";
				}
            }
            IsLogicActive = true;
        }

        /// <summary>
        /// Sends type, brightness, speed, direction, R, G and B as one block to the device at
        /// DeviceId_inTheSameType, passing 0x60 and the register parsed from hex (for example "1A"
        /// gives 0x1A). byte.Parse throws on non-hex text, and Convert.ToByte throws
        /// OverflowException for brightness or speed outside 0–255.
        /// </summary>
        private void MCU_Write(string registerAddr, byte type, int brightness, int speed, byte direct,
            byte r, byte g, byte b)
        {
            byte register = byte.Parse(registerAddr, NumberStyles.HexNumber);
            byte[] data = new byte[]
            {
                type,                   // Type
                Convert.ToByte(brightness),            // B (Brightness)
                Convert.ToByte(speed),            // S (Speed)
                direct,                 // Dir (Direction)
                r,                 // R
                g,                 // G
                b                  // B
            };
            int i2cSpeed = 400;
            Dlls_Nvidia.Nvpower_I2CWriteEx_many(TheLighting_Model.DeviceId_inTheSameType, i2cSpeed, 0x60, register, data, data.Length);
        }

        /// <summary>
        /// Reapplies the checked firmware profile without InternalLoadProfile's list rebuild, hint
        /// or save; it does nothing when no profile is checked.
        /// </summary>
        public void SelectedFWprofiles_SettingApply()
        {
            var selectedProfile = TheLighting_Model.FWProfiles.FirstOrDefault(d => d.IsSelected);
            if (selectedProfile != null)
            {
                CurrentFWProfile = MakeCopiedProfileFrom(selectedProfile);
                ApplyCurrentFWProfileToHardware();
            }
        }
		/// <summary>
		/// Clears the picker's LED selection, then replays every effect flagged IsSelected in the
		/// working copy, each after loading its ColorString into the picker through Hex. Profile Id
		/// 0 replays with IsOnlyLoad true; all others send the picker's or LEDs' current colors.
		/// </summary>
		public void ApplyCurrentFWProfileToHardware()
		{
			ColorPickerVm.SelectedLedStates.Clear();
			foreach (var effect in CurrentFWProfile.FWeffects)
			{
                if (effect.IsSelected)
				{
					ColorPickerVm.Hex = effect.ColorString;
					//UseConfig
					if (CurrentFWProfile.Id == 0)
                    {
						HandleEffectChange(true, effect);
					}
					else
					{
						HandleEffectChange(false, effect);
					}
				}
			}
		}
		/// <summary>
		/// The working profile is a new object filled by CopyFrom, separate from the stored slot.
		/// </summary>
		public FWProfile MakeCopiedProfileFrom(FWProfile source)
        {
            var copied = new FWProfile();
            copied.CopyFrom(source);
            return copied;
        }
        /// <summary>
        /// Stamps the working copy with the slot Id and name, marks it active and visible, and
        /// copies it into FWProfiles at index e.ProfileID, which assumes each Id equals its
        /// position. It then checks only that slot across both profile lists and writes the file.
        /// Any exception, including an out-of-range index or a failed file write, is returned as a
        /// failed SaveResult carrying its message.
        /// </summary>
        public SaveResult SaveAsNew(CustomEventArgs e)
        {
            try
            {
                // 更新當前編輯中的 Profile 資料                
                CurrentFWProfile.Id = e.ProfileID;
                CurrentFWProfile.Name = e.CustomizedProfileName;
                CurrentFWProfile.IsActive = true;
                CurrentFWProfile.IsVisible = true;

                //寫進槽位
                TheLighting_Model.FWProfiles[e.ProfileID].CopyFrom(CurrentFWProfile);

                //全部取消可見，最後再用isSelected = true 讓它自動顯示
                foreach (var p in TheLighting_Model.FWProfiles) p.IsSelected = false;
                foreach (var p in TheLighting_Model.SWProfiles) p.IsSelected = false;
                TheLighting_Model.FWProfiles[e.ProfileID].IsSelected = true;
                
				//執行儲存與清理
				Save(TheLighting_Model);

                return new SaveResult { IsSuccess = true, ProfileName = e.CustomizedProfileName, SlotId = e.ProfileID };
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
        /// Writes active firmware profiles with Id above 0, keeping only their selected effects and
        /// active LEDs, plus every software profile with its active LEDs per frame. LED colors are
        /// stored through LedColor.ToString.
        /// </summary>
        public void Save(Lighting_Model dataModel)
        {
            // Cleared before the DTO is built, so the flag is written as false; every call here
            // passes TheLighting_Model as dataModel.
            TheLighting_Model.IsSWProfile_LastUsed = false;
            var SaveData = new UCLA_SaveDto
            {
                MCUfwSKU = dataModel.MCUfwSKU,
                SSID = dataModel.SSID,
                IsSWProfile_LastUsed = dataModel.IsSWProfile_LastUsed,
                FWProfiles = dataModel.FWProfiles
                .Where(ls => ls.IsActive &&ls.Id > 0) // 過濾：只留活動的 Profile
                .Select(p => new FWProfile_SaveDto
                {
                    Id = p.Id,
                    Name = p.Name,
                    IsActive = p.IsActive,
                    IsSelected = p.IsSelected,
                    FWeffects = p.FWeffects
                    .Where(ls => ls.IsSelected) // 過濾：只留選中的效果
                    .Select(e => new FWEffect_SaveDto
                    {
                        IsSelected = e.IsSelected,
                        G = e.G,
                        G_Bytecode = e.G_Bytecode,
                        Mode = e.Mode,
                        Mode_Bytecode = e.Mode_Bytecode,
                        IsSpeedEnable = e.IsSpeedEnable,
                        S_min = e.S_min,
                        S_value = e.S_value,
                        S_max = e.S_max,
                        IsBrightnessEnable = e.IsBrightnessEnable,
                        B_min = e.B_min,
                        B_value = e.B_value,
                        B_max = e.B_max,
                        IsDirectionEnable = e.IsDirectionEnable,
                        D_value = e.D_value,
                        IsQuantityEnable = e.IsQuantityEnable,
                        Q_min = e.Q_min,
                        Q_value = e.Q_value,
                        Q_max = e.Q_max,
                        IsColorEnable = e.IsColorEnable,
                        ColorString = e.ColorString
                    }).ToList(),
                    LedStates = p.LedStates
                   .Where(ls => ls.IsActive) // 過濾：只留活動的 LedState
                   .Select(ls => new LedState_SaveDto
                   {
                       Id = ls.Id,
                       IsActive = ls.IsActive,
                       LedColorString = ls.LedColor.ToString() // 儲存 16 進位字串
                   }).ToList()
                }).ToList(),
                 SWProfiles = dataModel.SWProfiles
                .Select(p => new SWProfile_SaveDto
                {
                    Id = p.Id,
                    Name = p.Name,
                    IsActive = p.IsActive,
                    IsSelected = p.IsSelected,
                    Frames = p.Frames
                    .Select(f => new Frame_SaveDto
                    {
                        Id = f.Id,
                        Name = f.Name,
                        IsActive = f.IsActive,
                        DurationMs = f.DurationMs,
                        LedStates = f.LedStates
                        .Where(ls => ls.IsActive) // 過濾：只留活動的 LedState
                        .Select(ls => new LedState_SaveDto
                        {
                            Id = ls.Id,
                            IsActive = ls.IsActive,
                            LedColorString = ls.LedColor.ToString() // 儲存 16 進位字串
                        }).ToList()
                    }).ToList()
                }).ToList()
            };
            JsonSerializerOptions options = new JsonSerializerOptions
            {
                WriteIndented = true,
                //可寫中文進檔
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
            };
            // The file holds a JSON array containing this one save object.
            UCLA_SaveDto[] arr = new[] { SaveData };
            string json = JsonSerializer.Serialize(arr, options);
            // The whole file is replaced; an I/O error propagates to the caller.
            File.WriteAllText(dataModel.profileFilePath, json);
        }

        /// <summary>
        /// Swaps the profile for a new, empty, inactive FWProfile with the same Id at the same
        /// index, then saves; because Save skips inactive profiles, the slot drops out of the file.
        /// A null list or unknown Id does nothing.
        /// </summary>
        public void ExecuteDeleteProfile(int profileId)
        {
            if (TheLighting_Model.FWProfiles == null) return;
            var profileToClear = TheLighting_Model.FWProfiles.FirstOrDefault(p => p.Id == profileId);
            if (profileToClear != null)
            {
				// 紀錄原始索引位置，以便後續插入
				int originalIndex = TheLighting_Model.FWProfiles.IndexOf(profileToClear);

				// 移除舊物件
				if (TheLighting_Model.FWProfiles.Remove(profileToClear))
                {
                    // 建立全新的實例來取代它，這對 UI 綁定最安全
                    var newEmptyProfile = new FWProfile
                    {
                        Id = profileId,
                        IsSelected = false,
                        IsActive = false 
                    };

                    // 原位插入
                    // 使用原始索引確保插入位置正確，不破壞其他 Profile 的順序
                    if (originalIndex >= 0 && originalIndex <= TheLighting_Model.FWProfiles.Count)
                    {
                        // After Remove the list is one shorter, so the index found before removal
                        // is at most Count and the empty profile takes the old one's place.
                        TheLighting_Model.FWProfiles.Insert(originalIndex, newEmptyProfile);
                    }

                    // 同步到磁碟
                    Save(TheLighting_Model);
                }
            }
        }
        /// <summary>
        /// Returned by SaveAsNew; on failure only IsSuccess and ErrorMessage are set, leaving
        /// SlotId 0 and ProfileName empty.
        /// </summary>
        public class SaveResult
        {
            public bool IsSuccess { get; set; }
            public int SlotId { get;  set; }
            public string ProfileName { get; set; } = string.Empty;
            public string ErrorMessage { get; set; } = string.Empty;
        }
    }
}
