/*
 * Immutable positional record carrying one theme name string, compared by value.
 */
namespace VelocityX.Class
{
    /// <summary>
    /// Equality compares ThemeName only, so two messages with equal names are equal.
    /// </summary>
    public record ThemeChangedMessage(string ThemeName);
}
