/*
 * The theme the program runs in; pages read it when they are built and follow ThemeChangedMessage
 * after that.
 */
namespace VelocityX.Class
{
    public static class ThemeType
    {
        public static AppTheme Mode { get; set; } = AppTheme.Auto;
    }
}
