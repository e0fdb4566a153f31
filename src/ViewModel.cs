/*
 * Backs WPF bindings for fan, overclock, limit and scanner controls. Most properties store through
 * SetProperty, which raises PropertyChanged only when the value actually changes. FanControlMode
 * is the exception: its setter writes the field directly and then drives the dependent properties
 * for the chosen mode, calling static MainWindow methods to restore or set the cooler. A relay
 * command wired in the constructor routes a button to ShowMessage.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using System.Security.Principal;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.Input;

namespace VelocityX
{
    public class ViewModel : INotifyPropertyChanged
    {

        //PropertyChanged event with support for IMPLEMENTING INOTIFYPROPERTYCHANGED
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Uses the static object.Equals, so null on either side is handled; on a change it stores
        /// the value and raises PropertyChanged with the calling property's name supplied by
        /// CallerMemberName. Example: setting ManualFanSliderValue from 40 to 40 returns false and
        /// notifies nothing.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            if (!Equals(field, newValue))
            {
                field = newValue;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                return true;
            }
            // if the value of the property hasn't changed
            return false;
        }



        //OverClock


        //FAN CONTROL
        public int FanControlMode_previously = 2;

        //1 is auto
        //2 is manual
        //3 is curve
        private int fanControlMode = 1;
        /// <summary>
        /// The setter raises no PropertyChanged for this property itself, and values other than 1,
        /// 2 and 3 are stored with no other effect. The field starts at 1 without running this
        /// setter, so the dependent properties keep their initial values until the first
        /// assignment.
        /// </summary>
        public int FanControlMode
        {
            get
            {
                return fanControlMode;
            }
            set
            {
                fanControlMode = value;

                switch (fanControlMode)
                {
                    //AUTO MODE - We restore Nvidia's cooler settings.
                    case 1:
                        ManualFanSliderIsEnabled = false;
                        ManualFanValueColor = new BrushConverter().ConvertFrom("#636466") as SolidColorBrush;
                        Rec_Dot_Color = Brushes.DimGray;
                        FanAutoIsChecked = true;
                        // Auto resets the slider to the minimum before asking MainWindow to
                        // restore the cooler settings.
                        ManualFanSliderValue = ManualFanSliderValue_minimum;
                        MainWindow.Nvpower_restoreCoolerSettings();
                        break;

                    //MANUAL MODE
                    case 2:
                        ManualFanSliderIsEnabled = true;
                        ManualFanValueColor = Brushes.White;
                        Rec_Dot_Color = Brushes.DimGray;
                        FanAutoIsChecked = false;

                        // Convert.ToUInt32 rounds halves to the even number, so 44.5 sends 44 and
                        // 45.5 sends 46; a slider value below -0.5 or above the uint range throws
                        // OverflowException before the call is made.
                        MainWindow.Nvpower_GPU_SetCoolerLevels(Convert.ToUInt32(ManualFanSliderValue));
                        break;

                    //CURVE MODE
                    case 3:
                        ManualFanSliderIsEnabled = false;
                        ManualFanValueColor = new BrushConverter().ConvertFrom("#636466") as SolidColorBrush;
                        Rec_Dot_Color = Brushes.White;
                        FanAutoIsChecked = false;
                        // Curve mode only changes the display state here; no cooler method is
                        // called.
                        ManualFanSliderValue = ManualFanSliderValue_minimum;
                        break;
                }
            }
        }
        /// <summary>
        /// Nullable and null until the mode setter first runs, since the initial mode 1 is set on
        /// the field and not through FanControlMode.
        /// </summary>
        private bool? fanAutoIsChecked;
        public bool? FanAutoIsChecked
        {
            get
            {
                return fanAutoIsChecked;
            }
            set
            {
                SetProperty(ref fanAutoIsChecked, value);
            }
        }
        /// <summary>
        /// A plain field with no notification; it is 0 unless set elsewhere, and auto and curve
        /// modes copy it into the slider.
        /// </summary>
        public double ManualFanSliderValue_minimum;
        private bool manualFanSliderIsEnabled;
        public bool ManualFanSliderIsEnabled
        {
            get
            {
                return manualFanSliderIsEnabled;
            }
            set
            {
                SetProperty(ref manualFanSliderIsEnabled, value);
            }
        }
        private double manualFanSliderValue;
        public double ManualFanSliderValue
        {
            get
            {
                return manualFanSliderValue;
            }
            set
            {
                SetProperty(ref manualFanSliderValue, value);
            }
        }

        private double manualGPUoverClockSliderValue;
        public double ManualGPUoverClockSliderValue
        {
            get
            {
                return manualGPUoverClockSliderValue;
            }
            set
            {
                SetProperty(ref manualGPUoverClockSliderValue, value);
            }
        }

        private double manualMEMoverClockSliderValue;
        public double ManualMEMoverClockSliderValue
        {
            get
            {
                return manualMEMoverClockSliderValue;
            }
            set
            {
                SetProperty(ref manualMEMoverClockSliderValue, value);
            }
        }

        private Brush manualFanValueColor = Brushes.White;
        public Brush ManualFanValueColor
        {
            get
            {
                return manualFanValueColor;
            }
            set
            {
                SetProperty(ref manualFanValueColor, value);
            }
        }

        private Brush rec_Dot_Color = Brushes.DimGray;
        public Brush Rec_Dot_Color
        {
            get
            {
                return rec_Dot_Color;
            }
            set
            {
                SetProperty(ref rec_Dot_Color, value);
            }
        }

        //OCSCANNER


        private bool ocScanIsChecked = false;
        public bool OcScanIsChecked
        {
            get
            {
                return ocScanIsChecked;
            }
            set
            {
                SetProperty(ref ocScanIsChecked, value);
            }
        }







        //STATISTICS
        private double manualPowerLimitSliderValue = 100;
        /// <summary>
        /// Power and thermal limits start at 100, while the frame-rate limit starts at 0.
        /// </summary>
        public double ManualPowerLimitSliderValue
        {
            get
            {
                return manualPowerLimitSliderValue;
            }
            set
            {
                SetProperty(ref manualPowerLimitSliderValue, value);
            }
        }

        private double manualThermalLimitSliderValue = 100;
        public double ManualThermalLimitSliderValue
        {
            get
            {
                return manualThermalLimitSliderValue;
            }
            set
            {
                SetProperty(ref manualThermalLimitSliderValue, value);
            }
        }

        private double manualFrameRateLimitSliderValue;
        public double ManualFrameRateLimitSliderValue
        {
            get
            {
                return manualFrameRateLimitSliderValue;
            }
            set
            {
                SetProperty(ref manualFrameRateLimitSliderValue, value);
            }
        }









        public ICommand HiButtonCommand { get; set; }
        /// <summary>
        /// Nothing in this class changes canExecute, so the command's predicate always returns
        /// true.
        /// </summary>
        private bool canExecute = true;
        public ViewModel()
        {
            // RelayCommand<object> passes the command parameter to ShowMessage and evaluates the
            // predicate whenever CanExecute is queried.
            HiButtonCommand = new RelayCommand<object>(ShowMessage, param => canExecute);
        }












        //DEBUG


        public void ShowMessage(object obj)
        {
            // A null command parameter makes obj.ToString() throw NullReferenceException.
            MessageBox.Show(obj.ToString());
        }
    }
}
