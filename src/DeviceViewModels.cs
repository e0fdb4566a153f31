/*
 * Turns a detected device's record into the objects its tabs bind to. For a GPU, the constructor
 * checks the firmware name and subsystem ID, then looks up the shared project list. It sets the
 * lighting support flags and page ID. For the 5000-series branches it also builds a lighting model
 * and the firmware-lighting and lighting-editor view models, which receive this instance. The
 * lighting model is read from a layout JSON and an optional saved-profile JSON, each taken from
 * disk or else from an embedded resource, and merged onto generated default software and firmware
 * profiles. The performance view model and page are created for every GPU.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using static VelocityX.Functions;
using static VelocityX.Pages.Lighting_Model;

namespace VelocityX
{
    public partial class DeviceViewModel : ObservableObject
    {

        /// <summary>
        /// Backing fields for the lazily created lighting views; each is filled on the first read
        /// of its property and reused afterwards.
        /// </summary>
        private UserControl? _fwLighting_View;
        private UserControl? _lightEffectEditor_View;
        public DeviceData TheDeviceData { get; }
        public UserControl GPU_Perf_View { get; set; }                                         //GPU_Perf_View給TAB中的設備頁面
        public Pages.GPU_VM GPU_Perf_VM { get; }                                             //GPU_Perf_VM 可允許DeviceViewModel 操作GPU_VM屬性與方法
        public Pages.GPU_HWLighting.FWLighting_VM FWLighting_VM { get; }                     //FWLighting_VM 可允許DeviceViewModel 操作FWLighting_VM屬性與方法
        public Pages.GPU_SWLightingEditor.LightEffectEditor_VM LightEffectEditor_VM { get; } //LightEffectEditor_VM 可允許DeviceViewModel 操作LightEffectEditor_VM屬性與方法
        /// <summary>
        /// The view is created on first access with its view model as DataContext; when the view
        /// model was never assigned (any device that did not reach the 5090, 5070 or 5060
        /// branches), this returns null.
        /// </summary>
        public UserControl? FWLighting_View => _fwLighting_View ??= FWLighting_VM is not null ? new Pages.GPU_HWLighting.FWLighting { DataContext = FWLighting_VM } : null;
        public UserControl? LightEffectEditor_View => _lightEffectEditor_View ??= LightEffectEditor_VM is not null ? new Pages.GPU_SWLightingEditor.LightEffectEditor { DataContext = LightEffectEditor_VM } : null;


        /// <summary>
        /// Starts as an empty model, so the last line of the constructor has an object to write to
        /// even when no lighting JSON is loaded.
        /// </summary>
        private Pages.Lighting_Model _lightingModel_Instance = new Pages.Lighting_Model();
        public Pages.Lighting_Model LightingModel_Instance
        {
            get => _lightingModel_Instance;
            // SetProperty replaces the value and raises PropertyChanged only when the new model
            // differs from the current one.
            set => SetProperty(ref _lightingModel_Instance, value);
        }



        /// <summary>
        /// Both flags stay false unless the matching project is found in the constructor; the
        /// 5000-series branches set both, the 4000-series ones only the hardware flag.
        /// </summary>
        public bool IsHWLightingSupport { get; set; } = false;
        public bool IsSWLightingEditorSupport { get; set; } = false;
        /// <summary>
        /// Set only by the 4090, 4070 and 4060 branches; the 5000-series branches leave it at None.
        /// </summary>
        public Pages.PageId HWLightingPageId { get; set; } = Pages.PageId.None;


        /// <summary>
        /// Any exception from LoadLightingModelFromJson, such as a missing layout entry, propagates
        /// out of here, so no view model is created. Non-GPU devices skip every branch and only get
        /// the device ID copied onto the default lighting model; their view-model and page
        /// properties stay null.
        /// </summary>
        public DeviceViewModel(DeviceData devicedata, MainVM mainVMInstance)
        {

            TheDeviceData = devicedata;
            if (devicedata.Type == "GPU")
            {
                if (devicedata.MCUFW == "4090")
                {
                    // Only these subsystem IDs enable 4090 lighting; any other 4090 board keeps
                    // the flags false and the page ID None but still gets the performance page
                    // below.
                    if (devicedata.SSID == "13AD" || devicedata.SSID == "13AE" || devicedata.SSID == "13AF" || devicedata.SSID == "13B0" ||
                         devicedata.SSID == "13B1" || devicedata.SSID == "13B2" || devicedata.SSID == "13BB" || devicedata.SSID == "13BC" ||
                         devicedata.SSID == "13D9" || devicedata.SSID == "13D8" || devicedata.SSID == "13D5" || devicedata.SSID == "13D4" ||
                         devicedata.SSID == "1419" || devicedata.SSID == "1418" || devicedata.SSID == "141D" || devicedata.SSID == "141C")
                    {
                        // FirstOrDefault takes the first project with this Name; if none exists,
                        // no lighting setting changes.
                        var matchedProject = Projects.projectArray.FirstOrDefault(e => e.Name == "4090");
                        if (matchedProject != null)
                        {
                            // CurProject is shared state on Projects, and the matched project
                            // entry itself receives this device's SSID, so a later device matching
                            // the same entry overwrites it.
                            Projects.CurProject = matchedProject;
                            Projects.CurProject.ID = devicedata.SSID;
                            IsHWLightingSupport = true;
                            HWLightingPageId = Pages.PageId.GPU_Lighting_4090;
                        }
                    }
                }
                else if (devicedata.MCUFW == "4070")
                {
                    var matchedProject = Projects.projectArray.FirstOrDefault(e => e.Name == "4070");
                    if (matchedProject != null)
                    {
                        Projects.CurProject = matchedProject;
                        Projects.CurProject.ID = devicedata.SSID;
                        IsHWLightingSupport = true;
                        HWLightingPageId = Pages.PageId.GPU_Lighting_4070;
                    }
                }
                else if (devicedata.MCUFW == "4060")
                {
                    var matchedProject = Projects.projectArray.FirstOrDefault(e => e.Name == "4060");
                    if (matchedProject != null)
                    {
                        Projects.CurProject = matchedProject;
                        Projects.CurProject.ID = devicedata.SSID;
                        IsHWLightingSupport = true;
                        HWLightingPageId = Pages.PageId.GPU_Lighting_4060;
                    }
                }
                else if (devicedata.MCUFW == "5090")
                {
                    // As with 4090, only the listed subsystem IDs get lighting; unlike the 5070
                    // and 5060 branches, other 5090 SSIDs get no lighting view models at all.
                    if (devicedata.SSID == "142F" || devicedata.SSID == "1446" || devicedata.SSID == "1434" || devicedata.SSID == "1435" || devicedata.SSID == "144B" || devicedata.SSID == "144A")
                    {
                        var matchedProject = Projects.projectArray.FirstOrDefault(e => e.Name == "5090");
                        if (matchedProject != null)
                        {
                            // The lighting JSON is loaded only when a project named after the
                            // firmware exists; CurProject is not changed on this path.
                            LightingModel_Instance = LoadLightingModelFromJson(devicedata);
                            IsHWLightingSupport = true;
                            IsSWLightingEditorSupport = true;
                        }
                        // These are built even when no project matched; they then receive this
                        // instance with the empty default model and both flags false. They are
                        // created after the model is assigned, so the instance passed in already
                        // carries any loaded data.
                        FWLighting_VM = new Pages.GPU_HWLighting.FWLighting_VM(this, mainVMInstance);
                        LightEffectEditor_VM = new Pages.GPU_SWLightingEditor.LightEffectEditor_VM(this, mainVMInstance);
                    }
                }
                else if (devicedata.MCUFW == "5070")
                {
                    var matchedProject = Projects.projectArray.FirstOrDefault(e => e.Name == "5070");
                    if (matchedProject != null)
                    {
                        LightingModel_Instance = LoadLightingModelFromJson(devicedata);
                        IsHWLightingSupport = true;
                        IsSWLightingEditorSupport = true;
                    }
                    FWLighting_VM = new Pages.GPU_HWLighting.FWLighting_VM(this, mainVMInstance);
                    LightEffectEditor_VM = new Pages.GPU_SWLightingEditor.LightEffectEditor_VM(this, mainVMInstance);
                }
                else if (devicedata.MCUFW == "5060")
                {
                    var matchedProject = Projects.projectArray.FirstOrDefault(e => e.Name == "5060");
                    if (matchedProject != null)
                    {
                        LightingModel_Instance = LoadLightingModelFromJson(devicedata);
                        IsHWLightingSupport = true;
                        IsSWLightingEditorSupport = true;
                    }
                    FWLighting_VM = new Pages.GPU_HWLighting.FWLighting_VM(this, mainVMInstance);
                    LightEffectEditor_VM = new Pages.GPU_SWLightingEditor.LightEffectEditor_VM(this, mainVMInstance);
                }
                // Created for every GPU whatever firmware branch ran, and after the lighting view
                // models.
                GPU_Perf_VM = new Pages.GPU_VM(this, mainVMInstance);
                GPU_Perf_View = new Pages.GPU_Perf() { DataContext = GPU_Perf_VM };
            }
            // Runs for every device type, on whichever model is current: the loaded one or the
            // field's default.
            LightingModel_Instance.DeviceId_inTheSameType = TheDeviceData.DeviceId_inTheSameType;
        }


        //Load Lighting Model
        private Pages.Lighting_Model LoadLightingModelFromJson(DeviceData devicedata)
        {
            // IsSendToHardware stays false while the profiles are built and becomes true only just
            // before the model is returned.
            var lighting_Model = new Pages.Lighting_Model { IsSendToHardware = false };

            // The layout source must parse to a non-empty list or the method throws; both the
            // layout and profile paths come from the new model's own properties, not from the
            // device.
            if (TryLoadAllAnimations(lighting_Model.layoutFilePath, lighting_Model.layoutResourcePath, out var layoutStructData, out var errorMsg0))
            {
                // The result is not checked: on failure the out list is empty, so no saved entry
                // matches and every profile below is a generated default.
                TryLoadAllAnimations(lighting_Model.profileFilePath, lighting_Model.profileResourcePath, out var profileDataList, out var errorMsg1);

                string currentMCU = devicedata.MCUFW;
                string currentSSID = devicedata.SSID;
                // The layout is chosen by firmware SKU alone, first match wins, while saved
                // profiles are matched by SKU and subsystem ID, so boards sharing firmware share
                // one layout but keep separate settings.
                var selected = layoutStructData.FirstOrDefault(x => x.MCUfwSKU == currentMCU);
                if (selected == null)
                {
                    Functions.DebugLogger.Log("No matching Layout data found：" + currentMCU);
                    throw new Exception("No matching Layout data found: " + currentMCU);
                }
                Pages.Lighting_Model? matched = profileDataList.FirstOrDefault(x => x.MCUfwSKU == currentMCU && x.SSID == currentSSID);
                lighting_Model.Type = selected.Type;
                lighting_Model.MCUfwSKU = selected.MCUfwSKU;
                lighting_Model.MCU_Lighting_Mode_ReadAddress = selected.MCU_Lighting_Mode_ReadAddress;
                lighting_Model.MCU_Lighting_Mode_WriteAddress = selected.MCU_Lighting_Mode_WriteAddress;
                lighting_Model.MCU_Lighting_StaticLED_ReadAddress = selected.MCU_Lighting_StaticLED_ReadAddress;
                // The SSID comes from the device, not the layout entry, which keys the saved model
                // to this board.
                lighting_Model.SSID = currentSSID;
                lighting_Model.PicB = selected.PicB;
                lighting_Model.PicF = selected.PicF;
                lighting_Model.Mask = selected.Mask;
                lighting_Model.PreviewLedLayouts = selected.PreviewLedLayouts;
                lighting_Model.FWZoneControlLedLayouts = selected.FWZoneControlLedLayouts;
                lighting_Model.ControlLedLayouts = selected.ControlLedLayouts;
                lighting_Model.FWeffects_template = selected.FWeffects_template;
                // Without a matching saved entry these start empty, and the profiles below come
                // only from defaults.
                lighting_Model.IsSWProfile_LastUsed = matched?.IsSWProfile_LastUsed ?? false;
                lighting_Model.FWProfiles = matched?.FWProfiles ?? new ObservableCollection<FWProfile>();
                lighting_Model.SWProfiles = matched?.SWProfiles ?? new ObservableCollection<SWProfile>();

                //生成預設SWProfile資料
                var controlLayoutDict = lighting_Model.ControlLedLayouts.ToDictionary(c => c.Id);
                // One default LedState per preview LED, joined through the dictionary to the
                // control LED with the same Id; ToDictionary throws if two control entries share
                // an Id. A preview LED without a control entry gets zero sizes and position, an
                // empty group, FW Id 0 and Byte0 0, since Convert.ToByte returns 0 for a null
                // string. Byte0 is parsed as hex, so "1F" gives 31 and a non-hex string throws.
                var defaultledstate = new ObservableCollection<LedState>(
                        lighting_Model.PreviewLedLayouts.Select(preview =>
                        {
                            //取得PreviewLedLayouts的 ID對應ControlLedLayouts的ID
                            controlLayoutDict.TryGetValue(preview.Id, out var controlItem);
                            return new LedState
                            {
                                ParentModel = lighting_Model,
                                //PreviewLedLayouts這邊參數
                                Id = preview.Id,
                                IsActive = false,
                                PreviewLed_X = preview.X,
                                PreviewLed_Y = preview.Y,
                                PreviewLed_Width = preview.W,
                                PreviewLed_Height = preview.H,
                                GradientRatio = preview.GSoffset,

                                //ControlLedLayouts這邊參數 後續寫入固件使用
                                ControlLed_X = controlItem?.X ?? 0,
                                ControlLed_Y = controlItem?.Y ?? 0,
                                ControlLed_Width = controlItem?.W ?? 0,
                                ControlLed_Height = controlItem?.H ?? 0,
                                ControlLed_Group = controlItem?.G ?? string.Empty,
                                ControlLed_Byte0 = Convert.ToByte(controlItem?.Byte0, 16),
                                ControlLed_FWId = controlItem?.FWId ?? 0
                            };
                        })
                    );
                var defaultSWProfiles = new ObservableCollection<SWProfile>();
                // Profile 1 is preselected only when no saved software profiles exist; otherwise
                // selection comes from the saved data.
                bool isDefaultSWProfileAdded = !lighting_Model.SWProfiles.Any();
                // Snapshot taken before SWProfiles is cleared below, because SWProfiles may be the
                // saved entry's own collection.
                var templateProfiles = lighting_Model.SWProfiles.ToList();

                // Always five software profiles, IDs 1 to 5, each starting with no frames.
                for (int i = 1; i <= 5; i++)
                {
                    var profile = new SWProfile
                    {
                        Id = i,
                        IsSelected = (i == 1) && isDefaultSWProfileAdded,
                        Frames = new ObservableCollection<Pages.Lighting_Model.Frame>()
                    };
                    defaultSWProfiles.Add(profile);
                }
                // Saved profiles are merged by Id; a saved profile whose Id is outside 1 to 5 is
                // dropped.
                foreach (var existing in templateProfiles)
                {
                    var match = defaultSWProfiles.FirstOrDefault(p => p.Id == existing.Id);
                    if (match != null)
                    {
                        match.Name = existing.Name;
                        match.IsActive = existing.IsActive;
                        match.IsSelected = existing.IsSelected;
                        foreach (var existingFrame in existing.Frames)
                        {
                            // Frames start empty, so each saved frame creates a new one unless an
                            // earlier saved frame of this profile had the same Id, in which case
                            // the later values overwrite it.
                            var newFrame = match.Frames.FirstOrDefault(f => f.Id == existingFrame.Id);
                            if (newFrame == null)
                            {
                                // Each new frame gets a fresh copy of every layout LED, so LEDs
                                // missing from the saved frame keep default values and saved LEDs
                                // absent from the layout are ignored.
                                var defaultLedStates = new ObservableCollection<LedState>();
                                foreach (var led in defaultledstate)
                                {
                                    var newLed = new LedState();
                                    newLed.CopyFrom(led);
                                    defaultLedStates.Add(newLed);
                                }
                                newFrame = new Pages.Lighting_Model.Frame
                                {
                                    Id = existingFrame.Id,
                                    Name = existingFrame.Name,
                                    LedStates = defaultLedStates
                                };
                                match.Frames.Add(newFrame);
                            }
                            newFrame.DurationMs = existingFrame.DurationMs;
                            newFrame.IsActive = existingFrame.IsActive;
                            // Only IsActive and LedColorString come from saved LEDs; position and
                            // control data always come from the current layout. For a saved frame
                            // listing LEDs 2 and 7 on a ten-LED layout, the frame holds all ten
                            // LEDs and only 2 and 7 take saved values.
                            foreach (var existingLed in existingFrame.LedStates)
                            {
                                var newLed = newFrame.LedStates.FirstOrDefault(l => l.Id == existingLed.Id);
                                if (newLed != null)
                                {
                                    newLed.IsActive = existingLed.IsActive;
                                    newLed.LedColorString = existingLed.LedColorString;
                                }
                            }
                        }
                    }
                }
                // Clearing and re-adding keeps the same collection object instead of assigning a
                // new one.
                lighting_Model.SWProfiles.Clear();
                foreach (var p in defaultSWProfiles)
                {
                    lighting_Model.SWProfiles.Add(p);
                }

                //生成預設FWProfile資料  FWeffect
                var defaultFWProfiles = new ObservableCollection<FWProfile>();
                // Snapshot before the clear on the next line, which may empty the saved entry's
                // own collection.
                var existingFWProfiles = lighting_Model.FWProfiles.ToList();
                lighting_Model.FWProfiles.Clear();
                // Separate LedState objects, so firmware profiles do not share instances with the
                // software frames.
                var defaultLedState = new ObservableCollection<LedState>();
                foreach (var led in defaultledstate)
                {
                    var newLed = new LedState();
                    newLed.CopyFrom(led);
                    defaultLedState.Add(newLed);
                }
                // Copies of the layout's templates, so no profile shares FWeffect objects with
                // FWeffects_template.
                var templateEffects = new ObservableCollection<FWeffect>();
                foreach (var template in lighting_Model.FWeffects_template)
                {
                    var effect = new FWeffect();
                    effect.CopyFrom(template);
                    templateEffects.Add(effect);
                }
                // Six firmware profiles, IDs 0 to 5; profile 0 is hidden below.
                for (int i = 0; i <= 5; i++)
                {
                    var profile = new FWProfile
                    {
                        Id = i,
                        Name = $"New Profile {i}",
                        FWeffects = new ObservableCollection<FWeffect>(),
                        LedStates = new ObservableCollection<LedState>()
                    };
                    foreach (var effect in templateEffects)
                    {
                        var newEffect = new FWeffect();
                        newEffect.CopyFrom(effect);
                        // Only profile 0 selects effects here; in other profiles the selection is
                        // whatever the copied effects already carry.
                        if (i == 0 && newEffect.IsDefault)
                        {
                            newEffect.IsSelected = true;
                        }
                        profile.FWeffects.Add(newEffect);
                    }

                    foreach (var led in defaultLedState)
                    {
                        var newLed = new LedState();
                        newLed.CopyFrom(led);
                        // An LED follows the first selected effect in its control group: Static or
                        // Logo turns it on, any other mode turns it off, and with none selected it
                        // keeps the copied default. For example, in profile 0 a default Static
                        // effect with G "A" activates every LED whose ControlLed_Group is "A".
                        var matchedEffect = profile.FWeffects.FirstOrDefault(e => e.G == newLed.ControlLed_Group && e.IsSelected);
                        if (matchedEffect != null)
                        {
                            if (matchedEffect.Mode == "Static" || matchedEffect.Mode == "Logo")
                            {
                                newLed.IsActive = true;
                            }
                            else
                            {
                                newLed.IsActive = false;
                            }
                        }
                        profile.LedStates.Add(newLed);
                    }
                    defaultFWProfiles.Add(profile);
                }
                // Profile 0 stays in the list but is marked not visible.
                defaultFWProfiles[0].IsVisible = false;

                //套用json資料覆蓋預設
                if (existingFWProfiles.Count > 0)
                {
                    foreach (var existingProfile in existingFWProfiles)
                    {
                        // Saved firmware profiles are merged by Id; those outside 0 to 5 are
                        // dropped.
                        var matchedProfile = defaultFWProfiles.FirstOrDefault(p => p.Id == existingProfile.Id);
                        if (matchedProfile != null)
                        {
                            matchedProfile.Name = existingProfile.Name;
                            matchedProfile.IsActive = existingProfile.IsActive;
                            matchedProfile.IsSelected = existingProfile.IsSelected;

                            foreach (var existingEffect in existingProfile.FWeffects)
                            {
                                // Saved effects are matched on control group and mode together,
                                // and the whole saved effect is copied over the template copy; a
                                // saved effect with no template of the same pair is ignored.
                                var matchedEffect = matchedProfile.FWeffects.FirstOrDefault(e => e.G == existingEffect.G && e.Mode == existingEffect.Mode);
                                if (matchedEffect != null)
                                {
                                    matchedEffect.CopyFrom(existingEffect);
                                }
                            }
                            // Saved LED states override only IsActive and color, replacing the
                            // state derived above wherever a saved LED with the same Id exists;
                            // the Static/Logo rule is not reapplied after saved effects are
                            // copied.
                            foreach (var existingLedState in existingProfile.LedStates)
                            {
                                var matchedLedState = matchedProfile.LedStates.FirstOrDefault(ls => ls.Id == existingLedState.Id);
                                if (matchedLedState != null)
                                {
                                    matchedLedState.IsActive = existingLedState.IsActive;
                                    matchedLedState.LedColorString = existingLedState.LedColorString;
                                }
                            }
                        }
                    }
                }
                foreach (var profile in defaultFWProfiles)
                {
                    lighting_Model.FWProfiles.Add(profile);
                }
            }
            else
            {
                Functions.DebugLogger.Log("Error when loading Layout Json");
                throw new Exception("Error when loading Layout Json");
            }
            // Set only after both profile lists are filled.
            lighting_Model.IsSendToHardware = true;
            return lighting_Model;
        }

        //一次載入整個 JSON，並以List包覆
        private static bool TryLoadAllAnimations(string filePath, string resourceRelativePath, out List<Pages.Lighting_Model> data, out string errorMessage)
        {
            // Assigned before anything can fail, so callers always get a non-null list even when
            // false is returned.
            data = new List<Pages.Lighting_Model>();
            errorMessage = string.Empty;

            try
            {
                string? json = null;

                // A file at filePath takes priority; the embedded resource is the fallback.
                if (File.Exists(filePath))
                {
                    json = File.ReadAllText(filePath);
                }
                else
                {
                    string? assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
                    string fullResourcePath = $"pack://application:,,,/{assemblyName};component/{resourceRelativePath}";

                    try
                    {
                        // A null result and any exception while opening the resource both end in
                        // false with a message.
                        var resourceInfo = System.Windows.Application.GetResourceStream(new Uri(fullResourcePath, UriKind.Absolute));
                        if (resourceInfo != null)
                        {
                            using var reader = new StreamReader(resourceInfo.Stream);
                            json = reader.ReadToEnd();
                        }
                        else
                        {
                            errorMessage = "File not found in resource: " + fullResourcePath;
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        errorMessage = "Resource load error: " + ex.Message;
                        return false;
                    }
                }

                // An existing but blank file fails here instead of reaching the deserializer.
                if (string.IsNullOrWhiteSpace(json))
                {
                    errorMessage = "JSON is empty or whitespace";
                    return false;
                }

                // The JSON must be an array of lighting models; malformed text or a different
                // shape throws JsonException, caught below.
                var allData = JsonSerializer.Deserialize<List<Pages.Lighting_Model>>(json);

                // A literal null or an empty array counts as failure, so true always means at
                // least one entry.
                if (allData == null || !allData.Any())
                {
                    errorMessage = "JSON parse failed or empty list";
                    return false;
                }

                data = allData;
                return true;
            }
            catch (Exception ex)
            {
                // Any other failure, such as a file read or parse error, returns false with the
                // exception message.
                errorMessage = "Error loading animation data: " + ex.Message;
                return false;
            }
        }
    }
}
