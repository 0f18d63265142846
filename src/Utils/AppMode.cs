/*
 * Three numbered application modes: search, import and export.
 */
namespace ADPhotoEditor.Utils
{
    public enum AppMode
    {
        Search = 1,
        Import = 2,
        Export = 3
    }
}
