/*
 * Holds one device's lighting state: register address lists, image and mask resources, LED layouts
 * for card control and preview, and firmware and software profiles with their per-LED states. The
 * nested classes are observable objects for WPF binding. Each CopyFrom copies values into an
 * existing instance and rebuilds child collections from fresh per-item copies. LedState writes
 * colors to the card over I2C from its LedColor and IsActive setters, gated by flags on its
 * ParentModel, so the order in which its properties are set decides what reaches hardware. The
 * *_SaveDto classes are plain JSON shapes holding only a subset of the live fields.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO; // 需要引入 System.IO 命名空间
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Windows;
using System.Windows.Media;
using VelocityX.Class;
using VelocityX.Pages.GPU_SWLightingEditor;

namespace VelocityX.Pages
{
    /// <summary>
    /// Instances are shared with LedState through its ParentModel reference.
    /// DeviceId_inTheSameType, IsSWcaller and IsSendToHardware are read on every LED color or
    /// activity change, so changing them decides whether later edits are written to the card.
    /// </summary>
    public class Lighting_Model : ObservableObject
    {
        /// <summary>
        /// Passed as the first argument to Nvpower_I2CWriteEx_many whenever a LedState under this
        /// model writes a color.
        /// </summary>
        public int DeviceId_inTheSameType;
        /// <summary>
        /// These defaults use the 8-bit I2C address form: the write address has the low bit clear
        /// and the read address has it set. Shifted right by one, both give 0x60, the address
        /// LedState passes when it writes.
        /// </summary>
        public byte WriteAddress = 0xC0;
        public byte ReadAddress = 0xC1;

        public string Type { get; set; } = string.Empty;
        public string MCUfwSKU { get; set; } = string.Empty;

        // FW的预览灯效
        public string SSID { get; set; } = string.Empty;
        /// <summary>
        /// Each entry parses its hex text into a byte when assigned, so the byte form is ready as
        /// soon as the list is filled.
        /// </summary>
        public List<MCUvalues> MCU_Lighting_Mode_ReadAddress { get; set; } = new();
        public List<MCUvalues> MCU_Lighting_Mode_WriteAddress { get; set; } = new();
        public List<MCUvalues> MCU_Lighting_StaticLED_ReadAddress { get; set; } = new();
        public string PicB { get; set; } = string.Empty;
        public string PicF { get; set; } = string.Empty;
        /// <summary>
        /// Computed on every get by appending the file name to a fixed pack URI folder; with an
        /// empty PicB the result is just the folder URI.
        /// </summary>
        public string PicB_path { get => "pack://application:,,,/VelocityX;component/Styles/Projects/LED/" + PicB; }
        public string PicF_path { get => "pack://application:,,,/VelocityX;component/Styles/Projects/LED/" + PicF; }
        private string _mask = string.Empty;
        public string Mask_path { get => "pack://application:,,,/VelocityX;component/Styles/Projects/LED/" + Mask; }
        public string Mask
        {
            get => _mask;
            set
            {
                // Only a changed value triggers a reload, so assigning the same name again skips
                // both the SVG load and the log. Because _mask starts empty, setting Mask to an
                // empty string leaves MaskGeometry null.
                if (SetProperty(ref _mask, value))
                {
                    var maskPath = "pack://application:,,,/VelocityX;component/Styles/Projects/LED/" + _mask;
                    // 尝试加载SVG，失败则退回为矩形
                    if (SvgGeometryLoader.TryLoadSvgMask(maskPath, out var geom))
                        MaskGeometry = geom;
                    else
                    {
                        // On failure, MaskGeometry still gets a usable geometry: a fixed 898 by
                        // 377 rectangle at the origin that does not depend on the mask name.
                        MaskGeometry = new RectangleGeometry(new Rect(0, 0, 898, 377));
                        Functions.DebugLogger.Log($"Failed to load SVG mask for path: {maskPath}");
                    }
                }
            }
        }
        /// <summary>
        /// Stays null until Mask is first set to a non-empty name; bindings must cope with that.
        /// </summary>
        private System.Windows.Media.Geometry _maskGeometry;
        public System.Windows.Media.Geometry MaskGeometry
        {
            get => _maskGeometry;
            set => SetProperty(ref _maskGeometry, value);
        }
        public List<FWZoneControlLedLayout> FWZoneControlLedLayouts { get; set; } = new();
        /// <summary>
        /// Entries here carry the firmware id and first byte that LedState uses to address one LED
        /// on the card.
        /// </summary>
        public List<SWControlLedLayout> ControlLedLayouts { get; set; } = new(); // 控制的灯光布局，如何在SW透過i2c進行點燈
        public List<PreviewLedLayout> PreviewLedLayouts { get; set; } = new(); // 如何在SW預覽上點燈

        public ObservableCollection<SWProfile> SWProfiles { get; set; } = new(); // 软件自己的灯效
        public ObservableCollection<FWProfile> FWProfiles { get; set; } = new(); // 驱动的灯效
        /// <summary>
        /// Holds the available effects for the device; FWProfile holds its own FWeffect copies.
        /// </summary>
        public ObservableCollection<FWeffect> FWeffects_template { get; set; } = new();
        /// <summary>
        /// LedState.LedColor writes to the card only when both this and IsSendToHardware are true.
        /// </summary>
        public bool IsSWcaller { get => _isSWcaller; set => SetProperty(ref _isSWcaller, value); }
        private bool _isSWcaller;
        /// <summary>
        /// This is the main gate for card writes. Turning an LED inactive writes a zero color
        /// whenever this is set, even if IsSWcaller is false.
        /// </summary>
        public bool IsSendToHardware { get; set; }
        public bool IsSWProfile_LastUsed { get; set; }
        public bool IsEverLoadHWLightingPage { get; set; } = false;
        public bool IsViewActive { get; set; } = true; // 用在View的Loaded和Unloaded事件中即生即有，世終慎用

        public const string LayoutFileName = "led_layouts.json";
        public const string ProfileFileName = "led_profiles.json";
        /// <summary>
        /// Built once at construction from GlobalData.APPpath; a later change to APPpath does not
        /// update this path. The *ResourcePath fields are relative paths under Styles.
        /// </summary>
        public string layoutFilePath = Path.Combine(GlobalData.APPpath, LayoutFileName);
        public string layoutResourcePath = "Styles/" + LayoutFileName;
        public string profileFilePath = Path.Combine(GlobalData.APPpath, ProfileFileName);
        public string profileResourcePath = "Styles/" + ProfileFileName;

        // 內部類-------------------------------------------------------------------- 
        public class MCUvalues
        {
            /// <summary>
            /// The raw text is stored unchanged, and Value_Bytecode_value is recomputed on each
            /// set. For example, "0x1F" and "1f" both give 31, while "100" (over 255) or non-hex
            /// text gives 0. A null value throws at StartsWith.
            /// </summary>
            public string Value_Bytecode
            {
                get => _value_Bytecode;
                set
                {
                    _value_Bytecode = value;
                    // Parse hex string properly. Handle optional "0x" prefix.
                    string hexText = _value_Bytecode;
                    if (hexText.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                    {
                        hexText = hexText.Substring(2);
                    }
                    // The prefix must be stripped first because NumberStyles.HexNumber rejects a
                    // leading "0x".
                    byte ParsedVal;
                    if (byte.TryParse(hexText, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out ParsedVal))
                    {
                        Value_Bytecode_value = ParsedVal;
                    }
                    else
                    {
                        // default value if parsing fails
                        Value_Bytecode_value = 0;
                    }
                }
            }
            /// <summary>
            /// Can also be set directly, which leaves it out of step with Value_Bytecode.
            /// </summary>
            public byte Value_Bytecode_value { get; set; }
            public string G { get; set; } = string.Empty;
            private string _value_Bytecode = string.Empty;
        }
        /// <summary>
        /// One lighting effect with optional speed, color, brightness, direction and quantity
        /// settings. Each Is*Enable flag marks whether its group of values applies.
        /// </summary>
        public class FWeffect : ObservableObject
        {
            public bool IsSelected { get; set; } = false;
            public bool IsDefault { get; set; } = false;
            public string G { get; set; } = string.Empty;
            public string G_Bytecode { get; set; } = string.Empty;
            public string Mode { get; set; } = string.Empty;
            private string _modeBytecode = string.Empty;
            /// <summary>
            /// Unlike MCUvalues, no "0x" prefix is stripped here, so "0x05" fails and yields 0
            /// while "05" yields 5. Null parses as a failure and also gives 0.
            /// </summary>
            public string Mode_Bytecode
            {
                get => _modeBytecode;
                set
                {
                    _modeBytecode = value;
                    byte ParsedVal;
                    if (byte.TryParse(_modeBytecode, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out ParsedVal))
                    {
                        Mode_Bytecode_value = ParsedVal;
                    }
                    else
                    {
                        // default value if parsing fails
                        Mode_Bytecode_value = 0;
                    }
                }
            }

            public byte Mode_Bytecode_value { get; set; }
            public bool IsSpeedEnable { get; set; } = false;
            /// <summary>
            /// The min, value and max triples are not clamped against each other; S_value can lie
            /// outside S_min..S_max. The backing fields are public and bypass change notification
            /// when written directly.
            /// </summary>
            public int _s_min = 0;
            public int S_min { get => _s_min; set => SetProperty(ref _s_min, value); }
            public int _s_value = 0;
            public int S_value { get => _s_value; set => SetProperty(ref _s_value, value); }
            public int _S_max = 0;
            public int S_max { get => _S_max; set => SetProperty(ref _S_max, value); }
            public bool IsColorEnable { get; set; } = false;
            public bool IsBrightnessEnable { get; set; } = false;
            public int _b_min = 0;
            public int B_min { get => _b_min; set => SetProperty(ref _b_min, value); }
            public int _b_value = 0;
            public int B_value { get => _b_value; set => SetProperty(ref _b_value, value); }
            public int _b_max = 0;
            public int B_max { get => _b_max; set => SetProperty(ref _b_max, value); }
            public bool IsDirectionEnable { get; set; } = false;
            public bool _d_value = false;
            public bool D_value { get => _d_value; set => SetProperty(ref _d_value, value); }
            public bool IsQuantityEnable { get; set; } = false;
            public int _q_min = 0;
            public int Q_min { get => _q_min; set => SetProperty(ref _q_min, value); }
            public int _q_value = 0;
            public int Q_value { get => _q_value; set => SetProperty(ref _q_value, value); }
            public int _q_max = 0;
            public int Q_max { get => _q_max; set => SetProperty(ref _q_max, value); }
            /// <summary>
            /// Has no default, so it is null until assigned.
            /// </summary>
            public string ColorString { get; set; }

            /// <summary>
            /// A null source is ignored. Mode_Bytecode is copied first, which reparses the text,
            /// and Mode_Bytecode_value is then overwritten with the source's byte. The copy
            /// therefore matches the source even if the source's byte was set directly.
            /// </summary>
            public void CopyFrom(FWeffect source)
            {
                if (source == null) return;
                this.IsSelected = source.IsSelected;
                this.IsDefault = source.IsDefault;
                this.G = source.G;
                this.G_Bytecode = source.G_Bytecode;
                this.Mode = source.Mode;
                this.Mode_Bytecode = source.Mode_Bytecode;
                this.Mode_Bytecode_value = source.Mode_Bytecode_value;
                this.IsSpeedEnable = source.IsSpeedEnable;
                this.S_min = source.S_min;
                this.S_value = source.S_value;
                this.S_max = source.S_max;
                this.IsColorEnable = source.IsColorEnable;
                this.ColorString = source.ColorString;
                this.IsBrightnessEnable = source.IsBrightnessEnable;
                this.B_min = source.B_min;
                this.B_value = source.B_value;
                this.B_max = source.B_max;
                this.IsDirectionEnable = source.IsDirectionEnable;
                this.D_value = source.D_value;
                this.IsQuantityEnable = source.IsQuantityEnable;
                this.Q_min = source.Q_min;
                this.Q_value = source.Q_value;
                this.Q_max = source.Q_max;
            }
        }
        /// <summary>
        /// Pixel rectangle for drawing one LED in the preview. GSoffset defaults to 0.
        /// </summary>
        public class PreviewLedLayout
        {
            public int Id { get; set; }
            public int X { get; set; }
            public int Y { get; set; }
            public int W { get; set; }
            public int H { get; set; }
            public double GSoffset { get; set; } = 0;
        }
        public class FWZoneControlLedLayout : ObservableObject
        {
            public int Id { get; set; }
            public string G { get; set; } = string.Empty;
            public int Ball_X { get; set; }
            public int Ball_Y { get; set; }
            public int Ball_W { get; set; }
            public int Ball_H { get; set; }
            public int Line1_Begin_X { get; set; }
            public int Line1_Begin_Y { get; set; }
            public int Line1_End_X { get; set; }
            public int Line1_End_Y { get; set; }
            public int Line2_Begin_X { get; set; }
            public int Line2_Begin_Y { get; set; }
            public int Line2_End_X { get; set; }
            public int Line2_End_Y { get; set; }
            /// <summary>
            /// Adds the current theme as a suffix before the extension. For example, with
            /// SelectedMaskBaseName "Mask_1.png" and the dark theme, this gives
            /// ".../Mask_1_dark.png", and a name with no extension gets ".png". An empty base name
            /// gives an empty string.
            /// </summary>
            public string SelectedMask_Path
            {
                get
                {
                    if (string.IsNullOrEmpty(SelectedMaskBaseName)) return string.Empty;
                    var baseName = Path.GetFileNameWithoutExtension(SelectedMaskBaseName); // "Mask_1"
                    var ext = Path.GetExtension(SelectedMaskBaseName);                     // ".png"
                    if (string.IsNullOrEmpty(ext)) ext = ".png";

                    // 依目前主題補上後綴，例如 "Mask_1_light.png"
                    var fileName = $"{baseName}_{_currentTheme}{ext}";
                    return "pack://application:,,,/VelocityX;component/Styles/Projects/LED/" + fileName;
                }
            }
            /// <summary>
            /// A plain property, so changing it raises no change for SelectedMask_Path; only a
            /// theme message does.
            /// </summary>
            public string SelectedMaskBaseName { get; set; } = string.Empty;
            /// <summary>
            /// Read once at construction: "light" for AppTheme.Light and "dark" for anything else.
            /// After that, only theme messages update it.
            /// </summary>
            private string _currentTheme = (ThemeType.Mode == VelocityX.Class.AppTheme.Light) ? "light" : "dark";
            private bool _isSelected;
            public bool IsSelected // 2025/11/13新增：UI中添加，防止恆為被選中狀態時無法區分是否為真實選中
            {
                get => _isSelected;
                set
                {
                    if (SetProperty(ref _isSelected, value))
                        OnPropertyChanged(nameof(IsNotSelected));
                }
            }
            /// <summary>
            /// Computed from _isSelected, so its change is raised by the IsSelected setter.
            /// </summary>
            public bool IsNotSelected => !_isSelected;
            /// <summary>
            /// The messenger keeps a weak reference, so this registration does not keep the layout
            /// alive. The message's ThemeName is used verbatim as the file suffix, so it must match
            /// the mask file names.
            /// </summary>
            public FWZoneControlLedLayout()
            {
                WeakReferenceMessenger.Default.Register<VelocityX.Class.ThemeChangedMessage>(this, (r, m) =>
                {
                    _currentTheme = m.ThemeName;
                    OnPropertyChanged(nameof(SelectedMask_Path));
                });
            }
        }
        /// <summary>
        /// Byte0 is kept as text here, while LedState.ControlLed_Byte0 is a byte.
        /// </summary>
        public class SWControlLedLayout
        {
            public int Id { get; set; }
            public string G { get; set; } = string.Empty;
            public int X { get; set; }
            public int Y { get; set; }
            public int W { get; set; }
            public int H { get; set; }
            public int FWId { get; set; }
            public string Byte0 { get; set; } = string.Empty;
        }
        public class FWProfile : ObservableObject
        {
            public int _id = 0;
            public int Id { get => _id; set => SetProperty(ref _id, value); }
            public ObservableCollection<FWeffect> FWeffects { get; set; } = new();
            public ObservableCollection<LedState> LedStates { get; set; } = new();
            public string ProfileType = "FWProfile";
            public string _name = string.Empty;
            public string Name { get => _name; set => SetProperty(ref _name, value); }
            private bool _isActive;
            public bool IsActive { get => _isActive; set => SetProperty(ref _isActive, value); }
            private bool _isSelected;
            public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }
            private bool _isVisible = true;
            public bool IsVisible { get => _isVisible; set => SetProperty(ref _isVisible, value); }
            /// <summary>
            /// There is no null check, so a null source throws. The existing FWeffects and
            /// LedStates collections are cleared and refilled rather than replaced, so bindings to
            /// them stay attached. Each copied LedState takes the source's ParentModel and may
            /// write to the card as it is copied.
            /// </summary>
            public void CopyFrom(FWProfile source)
            {
                Id = source.Id;
                Name = source.Name;
                IsActive = source.IsActive;
                IsSelected = source.IsSelected;
                IsVisible = source.IsVisible;
                FWeffects.Clear();
                foreach (var effect in source.FWeffects)
                {
                    var effectCopy = new FWeffect();
                    effectCopy.CopyFrom(effect);
                    FWeffects.Add(effectCopy);
                }
                LedStates.Clear();
                foreach (var state in source.LedStates)
                {
                    var stateCopied = new LedState();
                    stateCopied.CopyFrom(state);
                    LedStates.Add(stateCopied);
                }
            }
        }
        public class SWProfile : ObservableObject
        {
            public int _id = 0;
            public int Id { get => _id; set => SetProperty(ref _id, value); }
            public ObservableCollection<Frame> Frames { get; set; } = new();
            public string ProfileType = "SWProfile";
            public string _name = string.Empty;
            public string Name { get => _name; set => SetProperty(ref _name, value); }
            private bool _isActive;
            public bool IsActive { get => _isActive; set => SetProperty(ref _isActive, value); }
            private bool _isSelected;
            public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }
            /// <summary>
            /// Works like FWProfile.CopyFrom but has no IsVisible to copy. Each frame is rebuilt
            /// through Frame.CopyFrom, so LED states are copied at full depth.
            /// </summary>
            public void SWProfile_CopyFrom(SWProfile source)
            {
                Id = source.Id;
                Name = source.Name;
                IsActive = source.IsActive;
                IsSelected = source.IsSelected;
                Frames.Clear();
                foreach (var frame in source.Frames)
                {
                    var frameCopy = new Frame();
                    frameCopy.CopyFrom(frame);
                    Frames.Add(frameCopy);
                }
            }
        }
        /// <summary>
        /// One step of a software animation: a duration and the LED states shown during it.
        /// </summary>
        public class Frame : ObservableObject
        {
            private Visibility _isEditing;
            public Visibility IsEditing { get => _isEditing; set => SetProperty(ref _isEditing, value); }
            public RelayCommand EditCommand { get; }

            public string _name = string.Empty;
            private int _id = 0;
            private bool _isActive;
            public ObservableCollection<LedState> LedStates { get; set; } = new();
            public Frame()
            {
                // The command only sets IsEditing to Visible.
                EditCommand = new RelayCommand(() =>
                {
                    IsEditing = Visibility.Visible;
                });
            }
            public int Id { get => _id; set => SetProperty(ref _id, value); }

            public string Name { get => _name; set => SetProperty(ref _name, value); }

            public bool IsActive { get => _isActive; set => SetProperty(ref _isActive, value); }
            private int _durationMs;
            public int DurationMs
            {
                get => _durationMs;
                // Negative durations are clamped, so -50 is stored as 0.
                set { var v = Math.Max(0, value); SetProperty(ref _durationMs, v); }
            }

            /// <summary>
            /// IsEditing and EditCommand are not copied; the copy keeps its own command, which acts
            /// on itself.
            /// </summary>
            public void CopyFrom(Frame source)
            {
                Id = source.Id;
                Name = source.Name;
                IsActive = source.IsActive;
                DurationMs = source.DurationMs;
                LedStates.Clear();
                foreach (var state in source.LedStates)
                {
                    var stateCopied = new LedState();
                    stateCopied.CopyFrom(state);
                    LedStates.Add(stateCopied);
                }
            }
        }
        public class LedState : ObservableObject
        {
            /// <summary>
            /// Decides whether the LedColor and IsActive setters write to the card. With no parent,
            /// changes stay in the UI only.
            /// </summary>
            public Lighting_Model ParentModel { get; set; }
            public int ControlLed_X { get; set; }
            public int ControlLed_Y { get; set; }
            public int ControlLed_Width { get; set; }
            public int ControlLed_Height { get; set; }
            public string ControlLed_Group { get; set; } = string.Empty;
            /// <summary>
            /// Passed right after address 0x60 in every write this LED makes.
            /// </summary>
            public byte ControlLed_Byte0 { get; set; }
            /// <summary>
            /// Converted with Convert.ToByte when writing, so a value outside 0..255 throws
            /// OverflowException at write time.
            /// </summary>
            public int ControlLed_FWId { get; set; }
            public int PreviewLed_X { get; set; }
            public int PreviewLed_Y { get; set; }
            public int PreviewLed_Width { get; set; }
            public int PreviewLed_Height { get; set; }
            public string PreviewLed_Group { get; set; } = string.Empty;
            public double GradientRatio { get; set; }

            private string _ledColorString = string.Empty;
            private Color _ledColor = Colors.Black;
            public int Id { get; set; }
            private bool _isVisible;
            public bool IsVisible
            {
                get => _isVisible;
                set
                {
                    SetProperty(ref _isVisible, value);
                }
            }
            private bool _isActive;
            public bool IsActive
            {
                get => _isActive;
                set
                {
                    // Acts only on a real change. Turning an LED on does not restore a color, and
                    // setting false again does nothing.
                    if (SetProperty(ref _isActive, value))
                    {
                        if (value == false)
                        {
                            // This may already write a zero packet through the LedColor setter
                            // when IsSWcaller and IsSendToHardware are both set. The block below
                            // then sends the same packet again, so the card receives it twice.
                            LedColor = Colors.Transparent;
                            if (ParentModel != null && ParentModel.IsSendToHardware)
                            {
                                var i2cSpeed = 400;
                                // The seven bytes are two fixed leading bytes, the LED's firmware
                                // id, a zero, and then R, G, B, all zero here.
                                byte[] Data = { 9, 0xff, Convert.ToByte(ControlLed_FWId), 0, 0, 0, 0 };
                                Class.Dlls_Nvidia.Nvpower_I2CWriteEx_many(ParentModel.DeviceId_inTheSameType, i2cSpeed, 0x60, ControlLed_Byte0, Data, Data.Length);
                            }
                        }
                    }
                }
            }
            private bool _isSelected;
            public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }
            private bool _isTempSelected;
            public bool IsTempSelected { get => _isTempSelected; set => SetProperty(ref _isTempSelected, value); }
            public string LedColorString
            {
                get { return _ledColorString; }
                set
                {
                    _ledColorString = value;
                    // Accepts names such as "Red" or hex such as "#FFFF0000". Unparsable text
                    // throws after the string has already been stored.
                    LedColor = (Color)ColorConverter.ConvertFromString(value);
                    // Raised explicitly because the LedColor setter only notifies on a change;
                    // this keeps bindings refreshed when the same color is assigned again. Setting
                    // LedColor directly does not update this string, so the two can differ.
                    OnPropertyChanged(nameof(LedColor));
                }
            }
            public Color LedColor
            {
                get { return _ledColor; }
                set
                {
                    // Notification only happens on a change, but the card write below runs on
                    // every set, even when the value is unchanged.
                    if (SetProperty(ref _ledColor, value))
                    {
                        OnPropertyChanged(nameof(LedColorTransparentLike));
                    }
                    if (ParentModel != null && ParentModel.IsSWcaller && ParentModel.IsSendToHardware)
                    {
                        var i2cSpeed = 400;
                        // The comparison covers all of ARGB. Colors.Transparent is #00FFFFFF, so
                        // without the branch below it would send white. Any other color, including
                        // other zero-alpha colors, sends its R, G, B, and alpha is never sent. For
                        // example, #FFFF0000 sends 255, 0, 0.
                        if (value != Colors.Transparent)
                        {
                            byte[] Data = { 9, 0xff, Convert.ToByte(ControlLed_FWId), 0, value.R, value.G, value.B };
                            Class.Dlls_Nvidia.Nvpower_I2CWriteEx_many(ParentModel.DeviceId_inTheSameType, i2cSpeed, 0x60, ControlLed_Byte0, Data, Data.Length);
                        }
                        if (value == Colors.Transparent)
                        {
                            byte[] Data = { 9, 0xff, Convert.ToByte(ControlLed_FWId), 0, 0, 0, 0 };
                            Class.Dlls_Nvidia.Nvpower_I2CWriteEx_many(ParentModel.DeviceId_inTheSameType, i2cSpeed, 0x60, ControlLed_Byte0, Data, Data.Length);
                        }
                    }
                }
            }
            public Color LedColorTransparentLike
            {
                get
                {
                    // Same RGB with zero alpha; for example, red gives #00FF0000. It is refreshed
                    // whenever LedColor changes.
                    return Color.FromArgb(0, LedColor.R, LedColor.G, LedColor.B);
                }
            }
            public void CopyFrom(LedState source)
            {
                // ParentModel is set first so the LedColor and IsActive setters below see the
                // source's model and may write to the card. ControlLed_Byte0 and ControlLed_FWId
                // are copied before them, so those writes reach the source's LED.
                this.ParentModel = source.ParentModel;
                this.ControlLed_Byte0 = source.ControlLed_Byte0;
                this.ControlLed_FWId = source.ControlLed_FWId;
                this.Id = source.Id;
                this.LedColor = source.LedColor;
                this.IsActive = source.IsActive;
                this.IsSelected = source.IsSelected;
                this.IsTempSelected = source.IsTempSelected;
                this.IsVisible = source.IsVisible;
                this.ControlLed_X = source.ControlLed_X;
                this.ControlLed_Y = source.ControlLed_Y;
                this.ControlLed_Width = source.ControlLed_Width;
                this.ControlLed_Height = source.ControlLed_Height;
                this.ControlLed_Group = source.ControlLed_Group;
                this.PreviewLed_X = source.PreviewLed_X;
                this.PreviewLed_Y = source.PreviewLed_Y;
                this.PreviewLed_Width = source.PreviewLed_Width;
                this.PreviewLed_Height = source.PreviewLed_Height;
                this.PreviewLed_Group = source.PreviewLed_Group;
                this.GradientRatio = source.GradientRatio;
            }
            /// <summary>
            /// The clone shares ParentModel. Because LedColor's setter writes on every set, cloning
            /// an LED whose parent has both flags set sends its color to the card.
            /// </summary>
            public LedState Clone()
            {
                var clone = new LedState();
                clone.CopyFrom(this);
                return clone;
            }
            /// <summary>
            /// Copies only the color and the two flags. This instance keeps its own ParentModel,
            /// FWId and Byte0, so any writes go to this LED, not the source's.
            /// </summary>
            public void CopyFrom_OnlyPartialData(LedState source) // 2025/11/03新增，特殊用法
            {
                this.LedColor = source.LedColor;
                this.IsActive = source.IsActive;
                this.IsSelected = source.IsSelected;
            }
        }
        // UCLA_Save
        public class UCLA_SaveDto
        {
            /// <summary>
            /// The top-level saved shape for one device. MCUfwSKU and SSID are stored alongside the
            /// profiles.
            /// </summary>
            public bool IsSWProfile_LastUsed { get; set; } = false;
            public string MCUfwSKU { get; set; } = string.Empty;
            public string SSID { get; set; } = string.Empty;
            /// <summary>
            /// Uses plain lists; profiles must be converted to and from the live observable types.
            /// </summary>
            public List<FWProfile_SaveDto> FWProfiles { get; set; } = new();
            public List<SWProfile_SaveDto> SWProfiles { get; set; } = new();
        }
        /// <summary>
        /// Unlike FWProfile, this has no IsVisible, so visibility is not saved.
        /// </summary>
        public class FWProfile_SaveDto
        {
            public int Id { get; set; }
            public string Name { get; set; } = string.Empty;
            public bool IsActive { get; set; } = false;
            public bool IsSelected { get; set; } = false;
            public List<FWEffect_SaveDto> FWeffects { get; set; } = new();
            public List<LedState_SaveDto> LedStates { get; set; } = new();
        }
        public class SWProfile_SaveDto
        {
            public int Id { get; set; }
            public string Name { get; set; } = string.Empty;
            public bool IsActive { get; set; } = false;
            public bool IsSelected { get; set; } = false;
            public List<Frame_SaveDto> Frames { get; set; } = new();
        }
        public class Frame_SaveDto
        {
            public int Id { get; set; }
            public string Name { get; set; } = string.Empty;
            public bool IsActive { get; set; } = false;
            /// <summary>
            /// Holds the frame's duration; negative values are clamped back to 0 once it is
            /// assigned to Frame.DurationMs.
            /// </summary>
            public int DurationMs { get; set; } = 0;
            public List<LedState_SaveDto> LedStates { get; set; } = new();
        }
        /// <summary>
        /// Only the id, color text and active flag are stored; positions, groups, firmware id,
        /// first byte and selection flags are not.
        /// </summary>
        public class LedState_SaveDto
        {
            public int Id { get; set; }
            public string LedColorString { get; set; } = string.Empty;
            public bool IsActive { get; set; } = false;
        }
        /// <summary>
        /// Mode_Bytecode_value and IsDefault are not stored; the byte is parsed again when
        /// Mode_Bytecode is assigned to an FWeffect.
        /// </summary>
        public class FWEffect_SaveDto
        {
            public string G { get; set; } = string.Empty;
            public string G_Bytecode { get; set; } = string.Empty;
            public string Mode { get; set; } = string.Empty;
            public string Mode_Bytecode { get; set; } = string.Empty;
            public bool IsSpeedEnable { get; set; } = false;
            public int S_min { get; set; } = 0;
            public int S_value { get; set; } = 0;
            public int S_max { get; set; } = 0;
            public bool IsColorEnable { get; set; } = false;
            public string ColorString { get; set; } = string.Empty;
            public bool IsBrightnessEnable { get; set; } = false;
            public int B_min { get; set; } = 0;
            public int B_value { get; set; } = 0;
            public int B_max { get; set; } = 0;
            public bool IsDirectionEnable { get; set; } = false;
            public bool D_value { get; set; } = false;
            public bool IsQuantityEnable { get; set; } = false;
            public int Q_min { get; set; } = 0;
            public int Q_value { get; set; } = 0;
            public int Q_max { get; set; } = 0;
            public bool IsSelected { get; set; } = false;
        }
    }
}
