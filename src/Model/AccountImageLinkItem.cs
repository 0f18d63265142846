/*
 * Plain holder of a link name and two file-name forms, without change notification.
 */
namespace ADPhotoEditor.Model
{
    public class AccountImageLinkItem
    {
        public string LinkName { get; set; }
        public string FullFileName { get; set; }
        public string FileName { get; set; }
    }
}
