/*
 * Dialog that shows the text in Message and closes when its button is clicked.
 */
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;

namespace VelocityX.Pages;

public partial class SaveErrorWindow : Window
{
    public string Message { get; set; } = string.Empty;
    public SaveErrorWindow()
    {
        InitializeComponent();
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Message is copied only once, when the window loads, so it must be set before Show; later
    /// changes do not update the text.
    /// </summary>
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        txtMessage.Text = Message;
    }
}
