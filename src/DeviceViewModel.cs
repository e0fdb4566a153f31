using System;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Windows.Controls;
using System.Linq;
using System.Collections.Generic;
using VelocityX.Pages.ViewMixManager;
using static VelocityX.MainVM;
using VelocityX.Pages;
using VelocityX.Pages.GPU_SWLightingEditor;
using System.IO;
using VelocityX.Commands;
using VelocityX.Pages.HID_Processor;
using VelocityX.Pages.GPU_HWLighting;
using VelocityX.Pages.Services;
using System.Windows;
using static VelocityX.Functions.HelperClass;
namespace VelocityX
{
    public class DeviceViewModel : ObservableObject
    {
        public DeviceData TheDeviceData { get; }    /// 裝置屬性
        public UserControl GPU_Perf_View { get; set; }
        public GPU_VM GPU_Perf_VM { get; }
        public UserControl FWLighting_View { get; set; }
        public FWLighting_VM FWLighting_VM { get; }
        public UserControl LightEffectEditor_View { get; set; }
        public LightEffectEditor_VM LightEffectEditor_VM { get; }
        public Lighting_Model LightingModel_Instance { get => _lightingModel_Instance; set => SetProperty(ref _lightingModel_Instance, value); }
        private Lighting_Model _lightingModel_Instance = new();
        public bool IsHWLightingSupport { get; set; }
        public bool IsSWLightingEditorSupport { get; set; }
        public PageId HWLightingPageId { get; set; }

        public DeviceViewModel(DeviceData devicedata, MainVM mainVMInstance)
        {
            TheDeviceData = devicedata;
            if (devicedata.Type == "GPU")
            {
                if (devicedata.MCUFW == "4090")
                {
                    // SSIDs are compared as exact, case-sensitive strings. A card outside this
                    // list gets no project and keeps IsHWLightingSupport false.
                    if (devicedata.SSID == "13AD" || devicedata.SSID == "13AE" || devicedata.SSID == "13AF" || devicedata.SSID == "13B0" || devicedata.SSID == "13B1" || devicedata.SSID == "13B2"
                        || devicedata.SSID == "13BB" || devicedata.SSID == "13BC" || devicedata.SSID == "13D9" || devicedata.SSID == "13D8" || devicedata.SSID == "13D5" || devicedata.SSID == "13D4"
                        || devicedata.SSID == "1419" || devicedata.SSID == "1418" || devicedata.SSID == "141D" || devicedata.SSID == "141C")
                    {
                        var MatchedProject = Projects.projectArray.FirstOrDefault(e => e.Name == "4090");
                        if (MatchedProject != null)
                        {
                            // CurProject is a single shared slot, so with several matching cards
                            // the last one constructed decides which project and ID it holds.
                            Projects.CurProject = MatchedProject;
                            Projects.CurProject.ID = devicedata.SSID;
                            IsHWLightingSupport = true;
                            HWLightingPageId = PageId.GPU_Lighting_4090;
                        }
                    }
                }
                else if (devicedata.MCUFW == "4070")
                {
                    var MatchedProject = Projects.projectArray.FirstOrDefault(e => e.Name == "4070");
                    if (MatchedProject != null)
                    {
                        Projects.CurProject = MatchedProject;
                        Projects.CurProject.ID = devicedata.SSID;
                        IsHWLightingSupport = true;
                        HWLightingPageId = PageId.GPU_Lighting_4070;
                    }
                }
                else if (devicedata.MCUFW == "4060")
                {
                    var MatchedProject = Projects.projectArray.FirstOrDefault(e => e.Name == "4060");
                    if (MatchedProject != null)
                    {
                        Projects.CurProject = MatchedProject;
                        Projects.CurProject.ID = devicedata.SSID;
                        IsHWLightingSupport = true;
                        HWLightingPageId = PageId.GPU_Lighting_4060;
                    }
                }
                else if (devicedata.MCUFW == "5090")
                {
                    if (devicedata.SSID == "142F" || devicedata.SSID == "1446" || devicedata.SSID == "1434" || devicedata.SSID == "1435" || devicedata.SSID == "144B" || devicedata.SSID == "144A")
                    {
                        var MatchedProject = Projects.projectArray.FirstOrDefault(e => e.Name == "5090");
                        if (MatchedProject != null)
                        {
                            // Any exception from the layout load is not caught here and aborts the
                            // constructor. That covers a missing file and resource, empty JSON, or
                            // no entry for this MCUFW.
                            LightingModel_Instance = LoadLightingModelFromJson(devicedata); //要放此if內，不然會當URL except
                            IsHWLightingSupport = true;
                            IsSWLightingEditorSupport = true;
                        }
                        // These view models are built for any listed SSID, even when no "5090"
                        // project is found; in that case they see the default Lighting_Model and
                        // both support flags stay false. An unlisted SSID leaves FWLighting_VM and
                        // LightEffectEditor_VM null.
                        FWLighting_VM = new FWLighting_VM(this, mainVMInstance);
                        LightEffectEditor_VM = new LightEffectEditor_VM(this, mainVMInstance);
                        FWLighting_View = new FWLighting { DataContext = FWLighting_VM };
                        LightEffectEditor_View = new LightEffectEditor { DataContext = LightEffectEditor_VM };
                    }
                }
                else if (devicedata.MCUFW == "5070")
                {
                    var MatchedProject = Projects.projectArray.FirstOrDefault(e => e.Name == "5070");
                    if (MatchedProject != null)
                    {
                        LightingModel_Instance = LoadLightingModelFromJson(devicedata); //要放此if內，不然會當URL except
                        IsHWLightingSupport = true;
                        IsSWLightingEditorSupport = true;
                    }
                    // Unlike the 5090 branch there is no SSID filter, so the views are built for
                    // every 5070 card, whether a project matched or not.
                    FWLighting_VM = new FWLighting_VM(this, mainVMInstance);
                    LightEffectEditor_VM = new LightEffectEditor_VM(this, mainVMInstance);
                    FWLighting_View = new FWLighting { DataContext = FWLighting_VM };
                    LightEffectEditor_View = new LightEffectEditor { DataContext = LightEffectEditor_VM };
                }
                else if (devicedata.MCUFW == "5060")
                {
                    var MatchedProject = Projects.projectArray.FirstOrDefault(e => e.Name == "5060");
                    if (MatchedProject != null)
                    {
                        LightingModel_Instance = LoadLightingModelFromJson(devicedata); //這行要放此if內，如果放外面對IGP會當機，本系統IGP SKU Layout檔尚未完成建立。 
                        IsHWLightingSupport = true;
                        IsSWLightingEditorSupport = true;
                    }
                    FWLighting_VM = new FWLighting_VM(this, mainVMInstance);
                    LightEffectEditor_VM = new LightEffectEditor_VM(this, mainVMInstance);
                    FWLighting_View = new FWLighting { DataContext = FWLighting_VM };
                    LightEffectEditor_View = new LightEffectEditor { DataContext = LightEffectEditor_VM };
                }

                // Every GPU gets a performance page, whatever its MCUFW. Non-GPU devices leave
                // GPU_Perf_VM and GPU_Perf_View null.
                GPU_Perf_VM = new GPU_VM(this, mainVMInstance);
                GPU_Perf_View = new GPU_Perf { DataContext = GPU_Perf_VM };
            }

            // This runs for every device, not only GPUs. LightingModel_Instance is never null
            // here, because it starts as a new model and LoadLightingModelFromJson either returns
            // one or throws.
            LightingModel_Instance.DeviceId_inTheSameType = TheDeviceData.DeviceId_inTheSameType; //載入Array中的ID，用於各裝置獨立動態渲染。

        }

        private Lighting_Model LoadLightingModelFromJson(DeviceData devicedata)
        {
            Lighting_Model result = new Lighting_Model { IsSendToHardware = false };

            // Only the layout is mandatory. If the profile load fails, allProfileData1 is still an
            // empty list, so profileData is null and every profile starts from defaults; errorMsg2
            // is not inspected.
            if (TryLoadAllAnimations(result.layoutFilePath, result.layoutResourcePath,
                                     out var allAnimData1, out string errorMsg1))
            {
                TryLoadAllAnimations(result.profileFilePath, result.profileResourcePath,
                                     out var allProfileData1, out string errorMsg2);

                var currentMCU = devicedata.MCUFW; // current Graphics card MCU version
                var currentSSID = devicedata.SSID;// current Graphics card ID

                // 2. Empirical data > Matching panel version
                var animationData = allAnimData1
                    .FirstOrDefault(x => x.MCUfwSKU == currentMCU);
                // The layout is matched on MCUfwSKU alone, while the saved profile must match both
                // MCUfwSKU and SSID. Cards that share an MCU therefore share a layout but keep
                // separate saved profiles.
                if (animationData == null)
                {
                    Functions.DebugLogger.Log($"No matching Layout data found：{currentMCU}");
                    throw new Exception($"No matching Layout data found: {currentMCU}");
                }

                var profileData = allProfileData1
                .FirstOrDefault(x => x.MCUfwSKU == currentMCU && x.SSID == currentSSID);

                // 3. Model Property Mapping
                result.Type = animationData.Type;
                result.MCUfwSKU = animationData.MCUfwSKU;
                result.MCU_Lighting_Mode_ReadAddress = animationData.MCU_Lighting_Mode_ReadAddress;
                result.MCU_Lighting_Mode_WriteAddress = animationData.MCU_Lighting_Mode_WriteAddress;
                result.MCU_Lighting_StaticLED_ReadAddress = animationData.MCU_Lighting_StaticLED_ReadAddress;
                result.SSID = currentSSID;
                result.PicB = animationData.PicB;
                result.PicF = animationData.PicF;
                result.Mask = animationData.Mask;
                result.PreviewLedLayouts = animationData.PreviewLedLayouts;
                result.FWZoneControlLedLayouts = animationData.FWZoneControlLedLayouts;
                result.ControlLedLayouts = animationData.ControlLedLayouts;
                result.FWeffects_template = animationData.FWeffects_template;
                // When no saved profile matches, these start empty and the blocks below fill in
                // every default.
                result.IsSWProfile_LastUsed = profileData?.IsSWProfile_LastUsed ?? false;
                result.FWProfiles = profileData?.FWProfiles ?? new();
                result.SWProfiles = profileData?.SWProfiles ?? new();


                // 4 SWProfile
                // 建立 layout 的 LED 結構快取（只做一次）
                var controlLayoutDict = result.ControlLedLayouts.ToDictionary(c => c.Id);

                // Every preview LED gets an entry, matched to a control LED by Id. A preview LED
                // with no control entry gets zero geometry, an empty group and a Byte0 of 0,
                // because Convert.ToByte returns 0 for a null string. A Byte0 that is not hex
                // throws FormatException, and duplicate control Ids make the ToDictionary above
                // throw.
                var ColorInitLedStates = new ObservableCollection<Lighting_Model.LedState>(
                        result.PreviewLedLayouts.Select(preview =>
                        {

                            // 查詢對應控制燈（若沒有就預設為空）
                            controlLayoutDict.TryGetValue(preview.Id, out var control);

                            return new Lighting_Model.LedState
                            {
                                ParentModel = result,
                                Id = preview.Id,
                                IsActive = false,
                                PreviewLed_X = preview.X,
                                PreviewLed_Y = preview.Y,
                                PreviewLed_Width = preview.W,
                                PreviewLed_Height = preview.H,
                                GradientRatio = preview.GSoffset,
                                ControlLed_X = control?.X ?? 0,
                                ControlLed_Y = control?.Y ?? 0,
                                ControlLed_Width = control?.W ?? 0,
                                ControlLed_Height = control?.H ?? 0,
                                ControlLed_Group = control?.G ?? string.Empty,
                                ControlLed_Byte0 = Convert.ToByte(control?.Byte0, 16),
                                ControlLed_FWId = (control?.FWId) ?? 0
                            };
                        })
                    );

                {
                    var newProfiles = new ObservableCollection<Lighting_Model.SWProfile>();
                    // Profile 1 is preselected only when nothing was saved; otherwise the
                    // selection comes only from the saved profiles.
                    bool isFirstTimeNoProfile = result.SWProfiles.Any() == false;  //應對最初進入porg沒有profile的狀況
                    // result.SWProfiles is cleared and refilled in place after the merge, so the
                    // merge reads from this copy rather than from the live collection.
                    var existingProfiles = result.SWProfiles.ToList(); // snapshot 原始 SWProfiles

                    // 先建立預設的 5 個 Profile（不管有沒有原資料）
                    for (int profileIndex = 1; profileIndex <= 5; profileIndex++)
                    {
                        var effects = new ObservableCollection<Lighting_Model.LedState>();
                        foreach (var led in ColorInitLedStates)
                        {
                            var copy = new Lighting_Model.LedState();
                            copy.CopyFrom(led);
                            effects.Add(copy);
                        }

                        // SW profiles always have Ids 1 to 5 and start with no frames. A saved
                        // profile with any other Id is dropped by the merge below.
                        newProfiles.Add(new Lighting_Model.SWProfile
                        {
                            Id = profileIndex,
                            IsSelected = profileIndex == 1 && isFirstTimeNoProfile,
                            Frames = new ObservableCollection<Lighting_Model.Frame>()
                        });
                    }

                    // 根據原有 Profile 對應還原內容
                    foreach (var existing in existingProfiles)
                    {
                        var matching = newProfiles.FirstOrDefault(p => p.Id == existing.Id);
                        if (matching is null)
                            continue;

                        matching.Name = existing.Name;
                        matching.IsActive = existing.IsActive;
                        matching.IsSelected = existing.IsSelected;

                        foreach (var existingFrame in existing.Frames)
                        {
                            var matchingFrame = matching.Frames.FirstOrDefault(f => f.Id == existingFrame.Id);
                            // Saved frames are rebuilt on fresh copies of the layout LEDs. LEDs
                            // missing from the current layout are dropped, and LEDs new to the
                            // layout keep their init values. Two saved frames with the same Id
                            // collapse into one.
                            if (matchingFrame is null)
                            {
                                // ✅ 缺的 frame 要補進去
                                var newLedStates = new ObservableCollection<Lighting_Model.LedState>();
                                foreach (var led in ColorInitLedStates)
                                {
                                    var copy = new Lighting_Model.LedState();
                                    copy.CopyFrom(led);
                                    newLedStates.Add(copy);
                                }

                                matchingFrame = new Lighting_Model.Frame
                                {
                                    Id = existingFrame.Id,
                                    Name = existingFrame.Name,
                                    LedStates = newLedStates
                                };

                                matching.Frames.Add(matchingFrame);
                            }

                            // ✅ 更新 frame 屬性
                            matchingFrame.DurationMs = existingFrame.DurationMs;
                            matchingFrame.IsActive = existingFrame.IsActive;

                            foreach (var existingLed in existingFrame.LedStates)
                            {
                                // Only IsActive and the colour are restored from the saved LED;
                                // position, size and group always come from the current layout.
                                var matchingLed = matchingFrame.LedStates.FirstOrDefault(l => l.Id == existingLed.Id);
                                if (matchingLed is not null)
                                {
                                    matchingLed.IsActive = existingLed.IsActive;
                                    matchingLed.LedColorString = existingLed.LedColorString;
                                }
                            }
                        }
                    }

                    // 最後把整理好的 newProfiles 寫回 result.SWProfiles
                    result.SWProfiles.Clear();
                    foreach (var profile in newProfiles)
                        result.SWProfiles.Add(profile);
                } //SW Profiles加載

                {

                    // 原始 FWProfiles
                    var newProfiles = new ObservableCollection<Lighting_Model.FWProfile>();
                    var existingProfiles = result.FWProfiles.ToList();  // 為避免在操作過程中出現變更
                    // Clearing here is only safe because existingProfiles was copied on the line
                    // above; the merge below reads from that copy, not from result.FWProfiles.
                    result.FWProfiles.Clear(); // 確保後續是重新填入乾淨的內容

                    var profileColorInitStates = new ObservableCollection<Lighting_Model.LedState>();
                    foreach (var led in ColorInitLedStates)
                    {
                        var copy = new Lighting_Model.LedState();
                        copy.CopyFrom(led);
                        profileColorInitStates.Add(copy);
                    }

                    var ProfileFWeffects = new ObservableCollection<Lighting_Model.FWeffect>();
                    foreach (var effect in result.FWeffects_template)
                    {
                        var copy = new Lighting_Model.FWeffect();
                        copy.CopyFrom(effect);
                        ProfileFWeffects.Add(copy);
                    }
                    // 建立預設 6 個 profile
                    for (int profileIndex = 0; profileIndex <= 5; profileIndex++)
                    {
                        // FW profiles always have Ids 0 to 5. Only profile 0 marks the template's
                        // IsDefault effects as selected; profiles 1 to 5 keep whatever selection
                        // the template copy carries.
                        var newProfile = new Lighting_Model.FWProfile
                        {
                            Id = profileIndex,
                            Name = $"New Profile {profileIndex}",
                            FWeffects = new(),
                            LedStates = new()
                        };

                        foreach (var effect in ProfileFWeffects)
                        {
                            var copy = new Lighting_Model.FWeffect();
                            copy.CopyFrom(effect);

                            if (profileIndex == 0)
                            {
                                if (copy.IsDefault)
                                    copy.IsSelected = true;
                            }

                            newProfile.FWeffects.Add(copy);
                        }

                        foreach (var led in profileColorInitStates)
                        {
                            var newLed = new Lighting_Model.LedState();
                            newLed.CopyFrom(led);

                            // 找到對應群組的選中效果
                            var selectedEffect = newProfile.FWeffects
                                .FirstOrDefault(e => e.G == newLed.ControlLed_Group && e.IsSelected);

                            if (selectedEffect != null)
                            {
                                // An LED is switched on when its group's selected effect is Static
                                // or Logo, compared by enum name, and switched off for any other
                                // mode. With no selected effect in its group, IsActive keeps the
                                // copied value.
                                if (selectedEffect.Mode == HWLightingMode.Static.ToString() || selectedEffect.Mode == HWLightingMode.Logo.ToString())
                                    newLed.IsActive = true;
                                else
                                    newLed.IsActive = false;
                            }

                            newProfile.LedStates.Add(newLed);
                        }

                        newProfiles.Add(newProfile);
                    }
                    // Profile 0 holds the default selection and is hidden.
                    newProfiles[0].IsVisible = false;


                    // 加入資料（包含已有的 profile + 預設的）
                    if (existingProfiles.Count != 0)
                    {
                        foreach (var existingProfile in existingProfiles)
                        {
                            var matchingProfile = newProfiles.FirstOrDefault(p => p.Id == existingProfile.Id);
                            if (matchingProfile != null)
                            {
                                // 更新 Profile 基本屬性
                                matchingProfile.Name = existingProfile.Name;
                                matchingProfile.IsActive = existingProfile.IsActive;
                                matchingProfile.IsSelected = existingProfile.IsSelected;

                                // 更新每個 FWeffect
                                foreach (var existingEffect in existingProfile.FWeffects)
                                {
                                    // Saved effects are matched on group and mode together. A
                                    // saved pair absent from the current template is dropped, and
                                    // a matched effect is overwritten as a whole by CopyFrom.
                                    var matchEffect = matchingProfile.FWeffects
                                        .FirstOrDefault(e => e.G == existingEffect.G && e.Mode == existingEffect.Mode);
                                    if (matchEffect != null)
                                    {
                                        matchEffect.CopyFrom(existingEffect);
                                    }
                                }

                                // ✅ 這裡要再額外補：讓 LedState.IsActive 與舊紀錄一致
                                foreach (var existingLedState in existingProfile.LedStates)
                                {
                                    var matchingLedState = matchingProfile.LedStates
                                        .FirstOrDefault(ls => ls.Id == existingLedState.Id);

                                    if (matchingLedState != null)
                                    {
                                        matchingLedState.IsActive = existingLedState.IsActive;
                                        matchingLedState.LedColorString = existingLedState.LedColorString;
                                    }
                                }
                            }
                        }
                    }

                    // 將更新過的內容寫回 result.FWProfiles

                    foreach (var profile in newProfiles)
                    {
                        result.FWProfiles.Add(profile);
                    }
                } //FW Profiles加載 
            }
            else
            {
                Functions.DebugLogger.Log("Error when loading Layout Json");
                throw new Exception("Error when loading Layout Json");
            }

            // This stays false while the model is assembled and is set true only when loading
            // finished without throwing.
            result.IsSendToHardware = true;

            return result;
        }

        private static bool TryLoadAllAnimations(
           string filePath,
           string resourceRelativePath,
           out List<Lighting_Model> data,
           out string errorMessage)
        {
            // data is never null on return; it is empty on any failure, so callers can query it
            // without a null check.
            data = new List<Lighting_Model>();
            errorMessage = string.Empty;

            try
            {
                string? jsonString = null;

                // Out: if there exist in local file then use the files
                if (File.Exists(filePath))
                {
                    // A file at filePath takes precedence over the embedded resource, so a JSON
                    // file on disk overrides the built-in one.
                    jsonString = File.ReadAllText(filePath);
                }
                else
                {
                    string assemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
                    string fullResourcePath = $"pack://application:,,,/{assemblyName};component/{resourceRelativePath}";

                    try
                    {
                        var resourceInfo = Application.GetResourceStream(new Uri(fullResourcePath, UriKind.Absolute));
                        if (resourceInfo != null)
                        {
                            using var reader = new System.IO.StreamReader(resourceInfo.Stream);
                            jsonString = reader.ReadToEnd();
                        }
                        else
                        {
                            errorMessage = $"File not found in resource: {fullResourcePath}";
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        errorMessage = $"Resource load error: {ex.Message}";
                        return false;
                    }
                }

                // IN: after File Loading
                if (string.IsNullOrWhiteSpace(jsonString))
                {
                    errorMessage = "JSON is empty or whitespace";
                    return false;
                }

                var parsedData = System.Text.Json.JsonSerializer.Deserialize<List<Lighting_Model>>(jsonString);
                // A valid but empty JSON array also counts as failure, which for the layout makes
                // the caller throw.
                if (parsedData == null || !parsedData.Any())
                {
                    errorMessage = "JSON parse failed or empty list";
                    return false;
                }

                data = parsedData;
                return true;
            }
            catch (Exception ex)
            {
                // This catches read errors and JSON syntax or type errors from Deserialize, so the
                // method reports failure instead of throwing.
                errorMessage = $"Error loading animation data: {ex.Message}";
                return false;
            }
        }

    }
}
