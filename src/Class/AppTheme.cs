/*
 * Theme choice: Auto, or a fixed dark or light appearance.
 */
namespace VelocityX.Class
{
    public enum AppTheme
    {
        Auto,
        Dark,
        Light
    }
}
