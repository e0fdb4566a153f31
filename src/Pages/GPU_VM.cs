/*
 * Backs the GPU page with bindable state: lighting support flags and model taken from a
 * DeviceViewModel, fan mode and slider state, clock offsets with their ranges, and power, thermal
 * and framerate caps. Setting FanControlMode reruns TriggerFanControlModeSetter, which updates
 * enable flags and resource brushes and, for modes 1 and 2, calls the Nvidia wrapper at once.
 * Clock offsets reach the driver only when OC_apply runs. Each change of the selected profile is
 * written to the current project's ini section. Application.Current must already hold the fan and
 * dot brush resources, because the field initializers look them up when an instance is built.
 */
using System.Windows;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using VelocityX.Class;
using VelocityX.Model;
using static VelocityX.Functions;

namespace VelocityX.Pages;

/// <summary>
/// Holds the GPU page state; fan mode changes and OC_apply call the Nvidia wrapper for the device
/// at Statics.SelectedDeviceId_inTheSameType.
/// </summary>
public class GPU_VM : ObservableObject 
{
    #region 字段
    private bool _isHWLightingSupport = false;
    private bool _isSWLightingEditorSupport = false;
    private Lighting_Model _theLighting_Model = new Lighting_Model(); 
  
    public int FanControlMode_previously = 2;
    
    private int fanControlMode;
    private bool? fanAutoIsChecked = false;
    /// <summary>
    /// Plain field with no change notification. Modes 1 and 3 reset the slider to this value, and
    /// it stays 0 until something assigns it.
    /// </summary>
    public double ManualFanSliderValue_minimum;
    private bool manualFanSliderIsEnabled;
    private double manualFanSliderValue;
    /// <summary>
    /// FindResource throws if the key is missing, so constructing the view model fails without
    /// these resources.
    /// </summary>
    private Brush manualFanValueColor = (Brush)Application.Current.FindResource("fanValue-disable");
    private Brush rec_Dot_Color = (Brush)Application.Current.FindResource("recdot-disable");

    private bool ocScanIsChecked = false;
    private string _profileLastSelect = "";
  
    /// <summary>
    /// Offsets are kept in the units the page edits; OC_apply scales them by 1000 before sending
    /// them.
    /// </summary>
    private double coreManualOCvalue = 0;
    private double memManualOCvalue = 0;
    private double _coreOcMin = 0;
    private double _coreOcMax = 1000;
    private double _memOcMin = 0;
    private double _memOcMax = 2000;
 
    private double powerCapManualvalue = 100;
    private double thermalCapManualvalue = 100;
    private double framerateManualvalue = 0;
    
    #endregion 
    
    #region 加载亮灯页时获取相关属性初始值
    
    public bool IsHWLightingSupport
    {
        get => _isHWLightingSupport;
        set => SetProperty(ref _isHWLightingSupport, value);
    }
    public bool IsSWLightingEditorSupport
    {
        get => _isSWLightingEditorSupport;
        set => SetProperty(ref _isSWLightingEditorSupport, value); 
    }
    public Lighting_Model TheLighting_Model
    {
        get => _theLighting_Model;
        set =>SetProperty(ref _theLighting_Model, value);
    } 
    public MainVM MainVM { get; }
    
    /// <summary>
    /// 初始化亮灯页时，不需其它页面的instance
    /// 所以DP是新生成的
    /// </summary>
    /// <param name="_deviceVM"></param>
    ///  /// <param name="_mainVM"></param>
    public GPU_VM(DeviceViewModel _deviceVM,MainVM _mainVM)
    {
        MainVM = _mainVM;
        TheLighting_Model = _deviceVM.LightingModel_Instance;
        IsHWLightingSupport = _deviceVM.IsHWLightingSupport; 
        IsSWLightingEditorSupport = _deviceVM.IsSWLightingEditorSupport;
    }
  
    #endregion

    #region 加载并保存nvidia各项设置 
    /// <summary>
    /// fancontrolmode不仅只在xaml中radiobtn.ischecked的时候才触发，
    /// 运行nvapi_init()函数时也会触发     ***并且运行TriggerFanControlModeSetter()函数
    /// 这时候还没有初始化性能页的xaml。
    /// 如果逻辑还需要在此处触发的注意，另外进行设计
    /// </summary>
    /// <remarks>
    /// 需 在 初始化性能页的 xaml 之前触发
    /// </remarks>
    public GPU_VM(){}

    public bool IsUserControlLoaded { get; set; } = false;
    public bool IsProfileRadioBtnClicked {get; set;} = false;
     
    /// <summary>
    /// The setter has no equality check, so assigning the current mode again reruns the handler and
    /// reissues its driver call.
    /// </summary>
    public int FanControlMode
    {
        get => fanControlMode;
        set
        {
            fanControlMode = value;
            TriggerFanControlModeSetter();
            
            // A mode change the user makes after the page has loaded no longer matches a saved
            // profile, so the remembered profile is cleared. A change caused by a profile radio
            // button keeps it.
            if (IsUserControlLoaded && !IsProfileRadioBtnClicked)
            {
                ProfileLastSelect = "";
            }
        }
    }
    
    /// <summary>
    /// Public so callers can reapply the current mode without assigning FanControlMode, which would
    /// also clear the profile.
    /// </summary>
    public void TriggerFanControlModeSetter()
    {
        switch (fanControlMode)
        {
            // Modes other than 1–3 leave the UI state and the driver untouched.
            default:
                break;
            case 1:
                ManualFanSliderIsEnabled = false;
                ManualFanValueColor = (Brush)Application.Current.FindResource("fanValue-disable");
                Rec_Dot_Color = (Brush)Application.Current.FindResource("recdot-disable");

                FanAutoIsChecked = true;
                ManualFanSliderValue = ManualFanSliderValue_minimum;
                // Mode 1 hands the fan back to the driver's own settings for the selected device
                // and shows the slider at its minimum.
                Dlls_Nvidia.Nvpower_restoreCoolerSettings(Statics.SelectedDeviceId_inTheSameType);
                break;
            case 2:
                ManualFanSliderIsEnabled = true;
                ManualFanValueColor = (Brush)Application.Current.FindResource("fanValue-enable");
                Rec_Dot_Color = (Brush)Application.Current.FindResource("recdot-disable");

                FanAutoIsChecked = false;
                // The level is sent only at the moment mode 2 is entered; later slider moves make
                // no driver call in this class. Convert.ToUInt32 rounds half to even (44.5 → 44,
                // 45.5 → 46) and throws OverflowException for negative values.
                Dlls_Nvidia.Nvpower_GPU_SetCoolerLevels(Statics.SelectedDeviceId_inTheSameType,
                    Convert.ToUInt32(ManualFanSliderValue));
                break;
            case 3:
                ManualFanSliderIsEnabled = false;
                ManualFanValueColor = (Brush)Application.Current.FindResource("fanValue-disable");
                Rec_Dot_Color = (Brush)Application.Current.FindResource("recdot-enable");
                FanAutoIsChecked = false;
                // Mode 3 only switches the indicator brushes and resets the slider; it makes no
                // driver call here.
                ManualFanSliderValue = ManualFanSliderValue_minimum;
                break;
        } 
    }
    
    public bool? FanAutoIsChecked
    {
        get => fanAutoIsChecked;
        set => SetProperty(ref fanAutoIsChecked, value);
    }

    public bool ManualFanSliderIsEnabled
    {
        get => manualFanSliderIsEnabled;
        set => SetProperty(ref manualFanSliderIsEnabled, value);
    } 
    
    public double ManualFanSliderValue
    {
        get => manualFanSliderValue;
        set => SetProperty(ref manualFanSliderValue, value);
    }

    public Brush ManualFanValueColor
    {
        get => manualFanValueColor;
        set => SetProperty(ref manualFanValueColor, value);
    }

    public Brush Rec_Dot_Color
    {
        get => rec_Dot_Color;
        set => SetProperty(ref rec_Dot_Color, value);
    }

    public bool OcScanIsChecked
    {
        get => ocScanIsChecked;
        set => SetProperty(ref ocScanIsChecked, value);
    }

    public bool ProfileNoSelectedBool { get; set; }
    /// <summary>
    /// The equality check keeps repeated assignments from rewriting the ini file.
    /// </summary>
    public string ProfileLastSelect
    {
        get => _profileLastSelect;
        set
        {
            if (_profileLastSelect != value)
            {
                _profileLastSelect = value;
                // Any text that is not an integer counts as no profile selected: "3" gives false,
                // "Custom" gives true.
                ProfileNoSelectedBool = !int.TryParse(_profileLastSelect, out _);
                // ProfileNoSelectedBool is an auto-property, so its change must be raised by hand
                // here.
                OnPropertyChanged("ProfileNoSelectedBool");
                GlobalData.iniHelper.WriteString(Projects.CurProject.Catalog + Projects.CurProject.ID,
                    "ProfileLastSelect", _profileLastSelect, false);
            }
        }
    }
    
    public double CoreManualOCvalue
    {
        get => coreManualOCvalue;
        set => SetProperty(ref coreManualOCvalue, value);
    }

    public double MemManualOCvalue
    {
        get => memManualOCvalue;
        set => SetProperty(ref memManualOCvalue, value);
    }

    public double CoreOcMin
    {
        get => _coreOcMin;
        set => SetProperty(ref _coreOcMin, value);
    }

    public double CoreOcMax
    {
        get => _coreOcMax;
        set => SetProperty(ref _coreOcMax, value);
    }

    public double MemOcMin
    {
        get => _memOcMin;
        set => SetProperty(ref _memOcMin, value);
    }

    public double MemOcMax
    {
        get => _memOcMax;
        set => SetProperty(ref _memOcMax, value);
    }

    /// <summary>
    /// BeginInvoke queues the work on the UI thread and returns at once. The lambda reads the
    /// backing fields when it runs, so edits made before that are the ones applied. Example: a core
    /// value of 0.25 sends 250; the int cast truncates, so 0.0015 sends 1.
    /// </summary>
    public void OC_apply()
    { 
        Application.Current.Dispatcher.BeginInvoke(() =>
        { 
            try
            { 
                Dlls_Nvidia.Nvpower_GPU_SetCoreClockDelta(
                    Statics.SelectedDeviceId_inTheSameType,
                    (int)(coreManualOCvalue * 1000));
                
                // Runs only if the core call did not throw; an AccessViolationException there
                // skips the memory offset. Other exceptions are not caught here.
                Dlls_Nvidia.Nvpower_GPU_SetMemoryClockDelta(
                    Statics.SelectedDeviceId_inTheSameType,
                    (int)(memManualOCvalue * 1000));
            }
            catch (AccessViolationException ex)
            {
                DebugLogger.Log($"OCapply failed: {ex}");
            }
        });
    }

    public double PowerCapManualvalue
    {
        get => powerCapManualvalue;
        set => SetProperty(ref powerCapManualvalue, value);
    }

    public double ThermalCapManualvalue
    {
        get => thermalCapManualvalue;
        set => SetProperty(ref thermalCapManualvalue, value);
    }

    public double FramerateManualvalue
    {
        get => framerateManualvalue;
        set => SetProperty(ref framerateManualvalue, value);
    }
    #endregion   
}
