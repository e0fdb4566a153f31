/*
 * Helpers shared by the pages: input filtering, starting and closing helper processes, finding
 * elements in the visual tree, and a debug log.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using VelocityX.Class;

namespace VelocityX
{
    public static class Functions
    {
        /// <summary>PreviewTextInput filter: lets digits alone through.</summary>
        public static void CheckIsNumeric(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !e.Text.All(char.IsDigit);
        }

        /// <summary>Runs a command without a window, in the given working folder.</summary>
        public static void ExecCMD(string fileName, string arguments, string workingDirectory)
        {
            Process.Start(new ProcessStartInfo(fileName, arguments)
            {
                WorkingDirectory = workingDirectory,
                CreateNoWindow = true,
                UseShellExecute = false,
            });
        }

        /// <summary>Asks a hidden helper's window to close; false when there is no window.</summary>
        public static bool CloseHiddenProcess(nint windowHandle)
        {
            if (windowHandle == 0) return false;
            Dll_Win.SendMessage(windowHandle, Dll_Win.WM_CLOSE, 0, 0);
            return true;
        }

        /// <summary>The first descendant of type T, with the given Name when one is given.</summary>
        public static T FindChild<T>(DependencyObject parent, string childName = null) where T : DependencyObject
        {
            if (parent == null) return null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found && (childName == null || (child as FrameworkElement)?.Name == childName))
                {
                    return found;
                }
                var deeper = FindChild<T>(child, childName);
                if (deeper != null) return deeper;
            }
            return null;
        }

        /// <summary>The nearest ancestor of type T, or null.</summary>
        public static T FindAncestor<T>(DependencyObject current) where T : DependencyObject
        {
            while (current != null && current is not T)
            {
                current = VisualTreeHelper.GetParent(current);
            }
            return current as T;
        }

        public static class DebugLogger
        {
            public static void Log(string message) => Debug.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {message}");
        }
    }
}
