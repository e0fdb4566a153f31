/*
 * Groups Win32 imports for reading and writing INI-style profile files and for finding, showing,
 * clicking and closing other windows, with the constants those calls take.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace VelocityX.Class
{
    static class Dll_Win
    {
        /// <summary>
        /// 最小化
        /// </summary>
        internal const int SW_MINIMIZE = 6;
        /// <summary>
        /// 隐藏
        /// </summary>
        internal const int SW_HIDE = 0;
        /// <summary>
        /// 模拟点击按钮
        /// </summary>
        internal const uint BM_CLICK = 0x00F5;
        /// <summary>
        /// 关闭窗口
        /// </summary>
        internal const int WM_CLOSE = 0x0010;
        #region DllImport
        /// <summary>
        /// Copies the value, or def when the key is absent, into retVal; size gives the buffer
        /// capacity in characters.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        internal static extern int GetPrivateProfileStringW(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
        internal static extern bool WritePrivateProfileStringW(string section, string key, string val, string filePath);

        /// <summary>
        /// With CharSet Unicode and no exact spelling, the runtime binds this to the wide-character
        /// export. retVal points at a caller-allocated unmanaged buffer and size counts its
        /// characters.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        internal static extern uint GetPrivateProfileSection(string section, nint retVal, uint size, string filePath);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern nint FindWindow(string strclassName, string strWindowName);

        [DllImport("user32.dll", SetLastError = true)]
        internal static extern nint FindWindowEx(nint hwndParent, nint hwndChildAfter, string lpszClass, string lpszWindow);

        [DllImport("user32.dll")]
        internal static extern bool ShowWindow(nint hwnd, int nCmdShow);

        /// <summary>
        /// wParam and lParam are int, so only 32-bit values can be passed.
        /// </summary>
        [DllImport("User32.dll")]
        internal static extern nint SendMessage(nint hWnd, uint Msg, int wParam, int lParam);
        #endregion
    }
}
