/*
 * Two directory attribute names that can hold an account photo.
 */
namespace ADPhotoEditor.Utils
{
    public enum PhotoADAttribute
    {
        jpegPhoto = 1,
        thumbnailPhoto = 2
    }
}
