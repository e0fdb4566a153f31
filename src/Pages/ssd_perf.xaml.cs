/*
 * Shows details of one NVMe drive. On construction and on each refresh it queries every drive
 * through DiskInfoHelper, keeps only the NVMe ones and indexes that list with target, filling text
 * blocks, the health and temperature bars, a partition strip built by DrawingThePartitions, and
 * dataGrid_1. Four button handlers share dataGrid_1: each clears it and refills it with numbered
 * DataItem rows, showing SMART fields, DriveID fields, critical-warning bits or feature bits.
 * RetrieveDataAndUpdateUI ends by switching to the SMART view. While the auto-refresh toggle is
 * on, a DispatcherTimer repeats the refresh every 60 seconds, and it stops when the control
 * unloads.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using GongSolutions.Wpf.DragDrop;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using VelocityX.Class;

namespace VelocityX.Pages
{
    public partial class SSD_Perf : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Row type for dataGrid_1. The defaults show only when a field is left unset, and no
        /// handler here sets BackgroundColor, so every row keeps the black brush.
        /// </summary>
        public class DataItem
        {
            public string Id { get; set; } = "DefaultId";
            public string Feature { get; set; } = "DefaultFeature";
            public object Content { get; set; } = "DefaultContent";
            public Brush BackgroundColor { get; set; } = Brushes.Black;
        }
        /// <summary>
        /// A single timer lives for the whole control. Only the auto-refresh toggle and the
        /// Unloaded handler attach and detach its Tick handler.
        /// </summary>
        System.Windows.Threading.DispatcherTimer timer_AutoRefresh = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Rebuilt on every refresh and holding only NVMe drives, in the order Drives() returns
        /// them. Every use indexes it with target, so target must stay below its Count.
        /// </summary>
        List<VelocityX.Class.DiskInfoHelper.DriveInfo> driveInfos;
        int target;
        public SSD_Perf()
        {
            InitializeComponent();
            // Read only once, so a later change to the static selection takes effect only in a
            // newly built control.
            target = VelocityX.Model.Statics.SelectedDeviceId_inTheSameType;
            RetrieveDataAndUpdateUI();
        }

        void RetrieveDataAndUpdateUI()
        {

            DiskInfoHelper diskInfoHelper = new DiskInfoHelper();
            // Because the filter runs before indexing, target counts NVMe drives only. Example:
            // with a SATA drive listed first and two NVMe drives after it, target 0 selects the
            // first NVMe drive.
            driveInfos = diskInfoHelper.Drives()
               .Where(d => d.Descriptor.BusType == VelocityX.Class.DiskInfoHelper.STORAGE_BUS_TYPE.NVMe).ToList();
            // These assignments sit outside any try block, so a throw here ends the refresh before
            // the later sections run.
            ProductNamecontent.Text = $"{driveInfos[target].Descriptor.VendorId} {driveInfos[target].Descriptor.ProductId}";
            Protocolcontent.Text = driveInfos[target].Descriptor.BusType.ToString();
            FWcontent.Text = driveInfos[target].DriveID.FirmwareRevision;
            SerialNumbercontent.Text = driveInfos[target].DriveID.SerialNumber;
            tb_PowerOnCountcontent.Text = driveInfos[target].SmartInfo.PowerCycles;
            tb_PowerOnHourscontent.Text = driveInfos[target].SmartInfo.PowerOnHours;

            tb_DiskStylecontent.Text = driveInfos[target].DriveLayout.DriveStyle.ToString();

            // Each later section has its own empty catch, so a bad or missing value only leaves
            // that section showing its previous content, and the refresh goes on.
            try
            {
                // The byte count comes back scaled to a fitting unit and is shown with two
                // decimals.
                DiskInfoHelper.GetAsBestFitSizeUnit(driveInfos[target].DiskGeometryEx.DiskSize, out double size, out string unit);
                tb_DiskSize.Text = size.ToString("F2");
                tb_DiskSizeUnit.Text = unit;
            }
            catch { }

            try
            {
                // The variable holds remaining health, not wear: 100 minus the reported percentage
                // used. Example: a reported 3 shows 97 in both the text and the bar. Text that
                // Convert.ToUInt16 cannot parse throws and skips the section.
                int PercentageUsed = 100 - Convert.ToUInt16(driveInfos[target].SmartInfo.PercentageUsed);
                tb_healthycontent.Text = PercentageUsed.ToString();
                progressbar_healthycontent.Value = PercentageUsed;
            }
            catch { }

            try
            {
                int currentTemperature = Convert.ToUInt16(driveInfos[target].SmartInfo.Temperature);
                tb_temperaturecontent.Text = currentTemperature.ToString();
                progressbar_temperaturecontent.Value = currentTemperature;
                // A threshold of zero skips this block, so the indicator content, styles and alarm
                // marker keep whatever an earlier refresh set.
                if (Convert.ToUInt16(driveInfos[target].DriveID.WarningCompositeTemperatureThreshold) != 0)
                {
                    int Threshold = Convert.ToUInt16(driveInfos[target].DriveID.WarningCompositeTemperatureThreshold);
                    btn_temp_indicator.Content = Threshold.ToString();
                    // Above the threshold the hot style and a red bar are applied. Otherwise
                    // ClearValue drops both local values, so a hot state from an earlier refresh
                    // does not linger.
                    if (currentTemperature > Threshold)
                    {
                        btn_temp_indicator.SetResourceReference(StyleProperty, "indicator_Hot");
                        progressbar_temperaturecontent.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF0000"));
                    }
                    else
                    {
                        btn_temp_indicator.ClearValue(StyleProperty);
                        progressbar_temperaturecontent.ClearValue(ForegroundProperty);
                    }
                    // The marker is placed at the threshold's share of the bar width. Example:
                    // width 200, Maximum 100 and threshold 70 give a left margin of 140.
                    double ThresholdPosition = progressbar_temperaturecontent.Width * Threshold / progressbar_temperaturecontent.Maximum;
                    img_alarmZone.Margin = new Thickness(ThresholdPosition, 0, 0, 0);
                }
            }
            catch { }
            try
            {
                // Labels come from the WarningTemperature and CriticalTemperature resources.
                // FindResource throws when a key is missing, which the catch absorbs, leaving the
                // old tooltip.
                string toolTip = string.Empty;
                if (Convert.ToUInt16(driveInfos[target].DriveID.WarningCompositeTemperatureThreshold) != 0)
                {
                    toolTip = $"{this.FindResource("WarningTemperature")?.ToString()} {driveInfos[target].DriveID.WarningCompositeTemperatureThreshold}";
                }
                if (Convert.ToUInt16(driveInfos[target].DriveID.CriticalCompositeTemperatureThreshold) != 0)
                {
                    string CriticalToolTip = $"{this.FindResource("CriticalTemperature")?.ToString()} {driveInfos[target].DriveID.CriticalCompositeTemperatureThreshold}";
                    // When both thresholds are nonzero, the warning line comes first and the
                    // critical line follows on a new line.
                    if (toolTip != string.Empty)
                    {
                        toolTip += Environment.NewLine + CriticalToolTip;
                    }
                    else
                    {
                        toolTip = CriticalToolTip;
                    }

                }
                // Assigned only when at least one threshold is nonzero, so a drive with neither
                // keeps any tooltip left by an earlier refresh.
                if (!string.IsNullOrEmpty(toolTip))
                {
                    btn_temp_indicator.ToolTip = toolTip;
                }
            }
            catch { }

            // Clearing first keeps repeated refreshes from stacking one partition strip after
            // another.
            stackpanel_DiskPartitions.Children.Clear();
            stackpanel_DiskPartitions.Children.Add(DrawingThePartitions());


            // Passing the real button as sender lets the handler check it, so every refresh, timed
            // ones included, returns the grid to the SMART view.
            btn_SMART_Click(btn_SMART, new RoutedEventArgs());
        }

        /// <summary>
        /// Builds a horizontal strip with one Grid per partition, sized by its share of the disk. A
        /// partition too small for the 88-pixel minimum gets exactly 88, and the rest share what
        /// remains. With no partitions it returns an empty panel.
        /// </summary>
        public StackPanel DrawingThePartitions()
        {
            StackPanel stackpanel = new StackPanel()
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
            };

            if (driveInfos[target].Partitions.Count > 0)
            {
                // First pass: count the partitions that will be widened to 88, and subtract their
                // lengths so the larger partitions divide only the remaining pixels by the
                // remaining bytes.
                int MinWidthCount = 0;
                double totalLength = driveInfos[target].DiskGeometryEx.DiskSize;
                for (int i = 0;i < driveInfos[target].Partitions.Count;i++)
                {
                    // The cutoff is 88 divided by the panel width. Example: a panel of 880 gives
                    // 0.1, so a 50 GB partition on a 1000 GB disk (0.05) is widened to 88.
                    if((double)driveInfos[target].Partitions[i].Partition.PartitionLength / driveInfos[target].DiskGeometryEx.DiskSize < 88.0 / stackpanel_DiskPartitions.Width)
                    {
                        MinWidthCount++;
                        totalLength = totalLength - driveInfos[target].Partitions[i].Partition.PartitionLength;
                    }
                }

                for (int index = 0; index < driveInfos[target].Partitions.Count; index++)
                {
                    var thePartitionInfo = driveInfos[target].Partitions[index];

                    Grid theNewPartition = new Grid();

                    if (index > 0)
                    {
                        // Every partition after the first gets a one-pixel gap on its left.
                        theNewPartition.Margin = new Thickness(1,0,0,0);
                    }
                    if ((double)thePartitionInfo.Partition.PartitionLength / driveInfos[target].DiskGeometryEx.DiskSize < 88.0 / stackpanel_DiskPartitions.Width)
                    {
                        theNewPartition.Width = 88.0;
                    }
                    else
                    {
                        // Example: panel 880 with one widened 50 GB partition, so totalLength is
                        // 950 GB. A 600 GB partition gets 600/950 × (880 − 88 − 3) ≈ 498.3. The
                        // extra 3 pixels are also taken from the width shared out.
                        theNewPartition.Width = thePartitionInfo.Partition.PartitionLength / totalLength * (stackpanel_DiskPartitions.Width - MinWidthCount*88.0 - 3.0); // 88 上行textblock的宽度
                    }

                    //底下的底板
                    Border theBorder = new Border();
                    theBorder.SetResourceReference(StyleProperty, "border_btn_partitions");
                    theNewPartition.Children.Add(theBorder);

                    // Only partitions with a drive letter get the usage bar, the size tooltip and
                    // click-to-open.
                    if (thePartitionInfo.DriveLetter != string.Empty)
                    {
                        //底下的粗线
                        System.Windows.Controls.ProgressBar theProgressBar = new System.Windows.Controls.ProgressBar
                        {
                            Value = (double)thePartitionInfo.TotalFreeSpace,
                            Maximum = (double)thePartitionInfo.TotalSize,
                            Width = theNewPartition.Width - 12,
                            Height = 2,
                            Margin = new Thickness(6, 8, 0, 0),
                            HorizontalAlignment = HorizontalAlignment.Left,
                            VerticalAlignment = VerticalAlignment.Top,
                            IsHitTestVisible = false
                        };
                        // Resource references, not fixed brushes, so a resource swap restyles
                        // existing bars. The hover handlers below switch between the normal and
                        // hover keys.
                        theProgressBar.SetResourceReference(System.Windows.Controls.ProgressBar.ForegroundProperty, "partitions_progressBar_Foreground");
                        theProgressBar.SetResourceReference(System.Windows.Controls.ProgressBar.BorderBrushProperty, "partitions_progressBar_BorderBrush");



                        //包含底下粗线的那个大按钮
                        Grid button = new Grid()
                        {
                            Height = 19,
                            Background = System.Windows.Media.Brushes.Transparent,
                            VerticalAlignment = VerticalAlignment.Top,
                        };
                        // Checking TotalSize first avoids dividing by zero. The tooltip shows free
                        // over total, then the free share: 25 GB free of 100 GB gives "(25.00%)".
                        if (thePartitionInfo.TotalSize > 0)
                        {
                            var percent = (double)thePartitionInfo.TotalFreeSpace / thePartitionInfo.TotalSize * 100;
                            DiskInfoHelper.GetAsBestFitSizeUnit(thePartitionInfo.TotalFreeSpace, out var fSize, out var fUnit);
                            DiskInfoHelper.GetAsBestFitSizeUnit(thePartitionInfo.TotalSize, out var tSize, out var tUnit);
                            button.ToolTip = $"{fSize:F2} {fUnit} / {tSize:F2} {tUnit}";
                            button.ToolTip += $"{Environment.NewLine}({percent:F2}%)";
                        }
                        button.Children.Add(theProgressBar);
                        button.MouseEnter += (s, e) =>
                        {
                            theProgressBar.SetResourceReference(System.Windows.Controls.ProgressBar.ForegroundProperty, "partitions_progressBar_Hover_Foreground");
                            theProgressBar.SetResourceReference(System.Windows.Controls.ProgressBar.BorderBrushProperty, "partitions_progressBar_Hover_BorderBrush");
                        };
                        button.MouseLeave += (s, e) =>
                        {
                            theProgressBar.SetResourceReference(System.Windows.Controls.ProgressBar.ForegroundProperty, "partitions_progressBar_Foreground");
                            theProgressBar.SetResourceReference(System.Windows.Controls.ProgressBar.BorderBrushProperty, "partitions_progressBar_BorderBrush");
                        };
                        theNewPartition.Children.Add(button);
                        // thePartitionInfo is declared inside the loop, so each handler captures
                        // its own partition. A left press opens Explorer at that partition's drive
                        // letter.
                        theNewPartition.MouseDown += (s, e) =>
                        {
                            if (e.LeftButton == MouseButtonState.Pressed)
                            {
                                Process.Start("explorer.exe", thePartitionInfo.DriveLetter ?? "");
                            }


                        };
                    }

                    //TotalSpace,
                    TextBlock tb_TotalSpace = new TextBlock
                    {
                        Text = thePartitionInfo.Partition.PartitionLength.ToString(),
                        FontSize = 12,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Top,
                        Margin = new Thickness(10, 19, 0, 0),
                        IsHitTestVisible = false
                    };
                    tb_TotalSpace.SetResourceReference(TextBlock.ForegroundProperty, "partitions_Size_Foreground");
                    tb_TotalSpace.SetResourceReference(TextBlock.FontFamilyProperty, "multiFont3");

                    // Replaces the raw byte count set in the initializer with a scaled size and
                    // unit.
                    DiskInfoHelper.GetAsBestFitSizeUnit(thePartitionInfo.Partition.PartitionLength, out var tSize2, out var tUnit2);
                    tb_TotalSpace.Text = tSize2.ToString("F2") + " " + tUnit2;
                    theNewPartition.Children.Add(tb_TotalSpace);

                    // 文件系统格式,
                    TextBlock tb_FileSystem = new TextBlock
                    {
                        Text = thePartitionInfo.PartitionTypeToString,
                        FontSize = 10,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Top,
                        Margin = new Thickness(10, 36, 0, 0),
                        Width = theNewPartition.Width - 20,
                        Height = 34,
                        TextWrapping = TextWrapping.Wrap,
                        IsHitTestVisible = false
                    };
                    tb_FileSystem.SetResourceReference(TextBlock.ForegroundProperty, "partitions_Type_Foreground");
                    // With a file system format, the text is the letter plus format, then the
                    // partition type on a new line. With only a letter, just the letter. Otherwise
                    // the type set in the initializer stays.
                    if (thePartitionInfo.DriveFormat != string.Empty)
                    {
                        tb_FileSystem.Text = thePartitionInfo.DriveLetter + thePartitionInfo.DriveFormat + Environment.NewLine + thePartitionInfo.PartitionTypeToString;
                    }
                    else if (thePartitionInfo.DriveLetter != string.Empty)
                    {
                        tb_FileSystem.Text = thePartitionInfo.DriveLetter;
                    }
                    theNewPartition.Children.Add(tb_FileSystem);


                    stackpanel.Children.Add(theNewPartition);
                }
            }
            return stackpanel;
        }

        /// <summary>
        /// Uses reflection to add one row per public DriveID property, numbered from 1 in the order
        /// GetProperties returns. A null value becomes an empty string.
        /// </summary>
        private void btn_BasicInfo_Click(object sender, RoutedEventArgs e)
        {

            dataGrid_1.Items.Clear();

            int id = 0;

            foreach (var property in typeof(VelocityX.Class.DiskInfoHelper.DriveID).GetProperties())
            {
                var feature = property.Name;
                var content = property.GetValue(driveInfos[target].DriveID)?.ToString() ?? string.Empty;

                

                dataGrid_1.Items.Add(new SSD_Perf.DataItem
                {
                    Id = (++id).ToString(),
                    Feature = feature,
                    Content = content,
                });
            }
        }
        /// <summary>
        /// The cast assumes a RadioButton sender. Checking it here keeps the selection in step when
        /// RetrieveDataAndUpdateUI calls this directly.
        /// </summary>
        private void btn_SMART_Click(object sender, RoutedEventArgs e)
        {

            ((RadioButton)sender).IsChecked = true;
            dataGrid_1.Items.Clear();

            int id = 0;

            foreach (var property in typeof(VelocityX.Class.DiskInfoHelper.SmartInfo).GetProperties())
            {
                var feature = property.Name;
                var content = property.GetValue(driveInfos[target].SmartInfo)?.ToString() ?? string.Empty;

                dataGrid_1.Items.Add(new SSD_Perf.DataItem
                {
                    Id = (++id).ToString(),
                    Feature = feature,
                    Content = content,
                });
            }
        }

        private void btn_CriticalWarning_Click(object sender, RoutedEventArgs e)
        {
            dataGrid_1.Items.Clear();

            int id = 0;
            // Each entry tests one bit of the critical-warning byte, bit 5 down to 0. Example: a
            // value of 2 marks only "Temperature Exceeded Threshold" as Yes. The byte is kept in
            // hex ("0000000A").
            byte value = Convert.ToByte(driveInfos[target].SmartInfo.CriticalWarning, 16);
            (string feature, int ShiftNum)[] ListOfTheFeature = [("Persistent Memory Region Read-Only/Unreliable", 5),
                ("Volatile Memory Backup Device Failed", 4),("All Media in Read-Only Mode", 3),("NVM Subsystem Reliability Degraded", 2),
                        ("Temperature Exceeded Threshold", 1),("Available Spare Capacity Below Threshold", 0)];
            foreach (var item in ListOfTheFeature)
            {
                // Bit 5 is tested as value & 32; for example, a byte of 0x21 gives Yes for shifts
                // 5 and 0.
                CriticalWarning_AddDataItem(ref id, item.feature, ((value & (1 << item.ShiftNum)) != 0 ? "Yes" : "No"));
            }
        }

        /// <summary>
        /// Shared row helper. Passing the counter by ref keeps Ids consecutive across calls within
        /// one handler.
        /// </summary>
        private void CriticalWarning_AddDataItem(ref int idCounter, string feature, string content)
        {
            dataGrid_1.Items.Add(new SSD_Perf.DataItem
            {
                Id = (++idCounter).ToString(),
                Feature = feature,
                Content = content
            });
        }


        /// <summary>
        /// A .msc file is not an executable, so UseShellExecute lets the shell open Disk Management
        /// through its file association.
        /// </summary>
        private void img_external_open_Click(object sender, RoutedEventArgs e)
        {
            var diskMgmtProcess = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = "diskmgmt.msc",
                    UseShellExecute = true
                }
            };
            diskMgmtProcess.Start();
        }

        /// <summary>
        /// The grid is cleared before parsing. If a parse throws, the catch leaves only the rows
        /// added up to that point.
        /// </summary>
        private void btn_Feature_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                dataGrid_1.Items.Clear();
                int id = 0;
                byte value;
                (string feature, int ShiftNum)[] ListOfTheFeature;
                string content;

                // The text after the "(Binary) " prefix is parsed as base 2, e.g. "100" gives 4,
                // so TRIM (Dataset Management, bit 2) is Yes. Its 16 digits are read as a ushort
                // and the low byte, which holds bit 2, is kept.
                value = (byte)Convert.ToUInt16(driveInfos[target].DriveID.OptionalNVMCommandSupport.Replace("(Binary) ", string.Empty),2);
                ListOfTheFeature = [("TRIM", 2)];
                foreach (var item in ListOfTheFeature)
                {
                    content = ((value & (1 << item.ShiftNum)) != 0 ? "Yes" : "No");
                    CriticalWarning_AddDataItem(ref id, item.feature, content);
                }

                // The write cache flag is bit 0 of the binary text, so "1" gives Yes and "0" gives
                // No.
                value = Convert.ToByte(driveInfos[target].DriveID.VolatileWriteCache.Replace("(Binary) ", string.Empty), 2);
                ListOfTheFeature = [("Volatile Write Cache", 0)];
                foreach (var item in ListOfTheFeature)
                {
                    content = ((value & (1 << item.ShiftNum)) != 0 ? "Yes" : "No");
                    CriticalWarning_AddDataItem(ref id, item.feature, content);
                }

            }
            catch (Exception)
            {

            }
        }


        private void btn_refresh_Click(object sender, RoutedEventArgs e)
        {
            RetrieveDataAndUpdateUI();
        }
        /// <summary>
        /// Each check adds the Tick handler and each uncheck removes it, so alternating toggles
        /// keep at most one subscription.
        /// </summary>
        private void togglebtn_auto_refresh_Click(object sender, RoutedEventArgs e)
        {
            if (((ToggleButton)sender).IsChecked == true)
            {
                timer_AutoRefresh.Interval = TimeSpan.FromSeconds(60);
                timer_AutoRefresh.Tick += timer_AutoRefresh_Tick;
                timer_AutoRefresh.Start();

            }
            else
            {
                timer_AutoRefresh.Stop();
                timer_AutoRefresh.Tick -= timer_AutoRefresh_Tick;
            }
        }

        private void timer_AutoRefresh_Tick(object? sender, EventArgs e)
        {
            RetrieveDataAndUpdateUI();
        }

        /// <summary>
        /// Stops timed refreshes once the page leaves the tree. The toggle's checked state is left
        /// as it was.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            timer_AutoRefresh.Stop();
            timer_AutoRefresh.Tick -= timer_AutoRefresh_Tick;
        }
    }

    /// <summary>
    /// Carries no state. The DeviceViewModel argument goes unused.
    /// </summary>
    public class SSD_Perf_VM : ObservableObject
    {
        public SSD_Perf_VM()
        {

        }
        public SSD_Perf_VM(DeviceViewModel deviceViewModel) : this()
        {
            
        }
    }
}
