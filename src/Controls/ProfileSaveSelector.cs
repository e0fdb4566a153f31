/*
 * The content of the pages' save popups: a name for the profile and one button per profile slot.
 * A slot button raises Save_Click with that slot and the name; Cancel raises Cancel_Click.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelocityX.Controls
{
    public class ProfileSaveSelector : UserControl
    {
        public event EventHandler<CustomEventArgs> Save_Click;
        public event EventHandler Cancel_Click;

        private readonly TextBox textbox_profileName = new() { Width = 160, Margin = new Thickness(0, 0, 0, 4) };

        /// <summary>The slots offered, numbered from FirstProfileID; the content is built once, in the constructor.</summary>
        public int ProfileCount { get; } = 5;
        public int FirstProfileID { get; } = 1;

        public ProfileSaveSelector()
        {
            var panel = new StackPanel { Margin = new Thickness(6), Background = System.Windows.Media.Brushes.White };
            panel.Children.Add(textbox_profileName);
            for (int i = FirstProfileID; i < FirstProfileID + ProfileCount; i++)
            {
                int id = i;
                var slot = new Button { Content = id.ToString(), Margin = new Thickness(0, 0, 0, 2) };
                slot.Click += (_, _) => Save_Click?.Invoke(this, new CustomEventArgs { ProfileID = id, CustomizedProfileName = textbox_profileName.Text });
                panel.Children.Add(slot);
            }
            var cancel = new Button { Content = "Cancel" };
            cancel.Click += (_, _) => Cancel_Click?.Invoke(this, EventArgs.Empty);
            panel.Children.Add(cancel);
            Content = panel;
        }
    }
}
