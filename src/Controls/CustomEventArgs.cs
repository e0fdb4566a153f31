/*
 * What ProfileSaveSelector hands to the pages' save handlers: the profile slot chosen and the
 * name typed for it.
 */
namespace VelocityX.Controls
{
    public class CustomEventArgs : EventArgs
    {
        public int ProfileID { get; set; }
        public string CustomizedProfileName { get; set; } = string.Empty;
    }
}
