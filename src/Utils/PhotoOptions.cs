/*
 * Choices for filtering accounts by whether they have a photo, with display texts in Description
 * attributes.
 */
using System.ComponentModel;

namespace ADPhotoEditor.Utils
{
    public enum PhotoOptions
    {
        [Description("All accounts")]
        All = 1,

        [Description("Only with a photo")]
        WithPhoto = 2,

        [Description("Only without photo")]
        WithoutPhoto = 3,
    }
}
