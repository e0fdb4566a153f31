/*
 * Lets editors get a file path from a filtered open dialog without a concrete dialog class.
 */
namespace VelocityX.LightEffectEditor
{
    public interface IFileService
    {
        string OpenFileDialog(string filter);
    }
}
