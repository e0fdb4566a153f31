/*
 * The small note shown beside a profile button with the profile's saved name. Show makes it
 * visible; BeginCloseCountdown hides it after a moment unless the pointer is on it. Like the
 * pages' toast borders it is hidden while disabled. Its delete button raises DeleteProfile_Click.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace VelocityX.Controls
{
    public class ProfileToast : UserControl
    {
        public event EventHandler DeleteProfile_Click;

        public TextBlock tblock_customizedProfileName { get; } = new() { Margin = new Thickness(6, 2, 6, 2) };

        private readonly DispatcherTimer _closeTimer = new() { Interval = TimeSpan.FromMilliseconds(800) };

        public ProfileToast()
        {
            var delete = new Button { Content = "Delete", Margin = new Thickness(2) };
            delete.Click += (_, _) => DeleteProfile_Click?.Invoke(this, EventArgs.Empty);
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(tblock_customizedProfileName);
            panel.Children.Add(delete);
            Content = new Border { Background = System.Windows.Media.Brushes.White, Child = panel };
            Visibility = Visibility.Collapsed;
            IsEnabledChanged += (_, _) => { if (!IsEnabled) Visibility = Visibility.Collapsed; };
            IsHitTestVisible = true;
            _closeTimer.Tick += (_, _) =>
            {
                _closeTimer.Stop();
                if (!IsMouseOver) Visibility = Visibility.Collapsed;
            };
            MouseLeave += (_, _) => BeginCloseCountdown();
        }

        public void Show()
        {
            _closeTimer.Stop();
            IsEnabled = true;
            Visibility = Visibility.Visible;
        }

        public void BeginCloseCountdown() => _closeTimer.Start();
    }
}
