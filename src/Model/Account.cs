/*
 * Observable record for one directory account that views bind to. Each settable property stores
 * its value through MvvmLight's Set, which raises PropertyChanged under the matching *PropertyName
 * constant. String fields start empty rather than null, ImageBytes starts null and ImageSize
 * starts at zero. HasPhoto has no backing field and is computed from ImageSize, so the ImageSize
 * setter raises its change notice by hand.
 */
using GalaSoft.MvvmLight;
using System.ComponentModel;

namespace ADPhotoEditor.Model
{
    public class Account : ObservableObject
    {
        /// <summary>
        /// The <see cref="Name" /> property's name.
        /// </summary>
        public const string NamePropertyName = "Name";
        private string _name = string.Empty;

        /// <summary>
        /// Sets and gets the Name property.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                Set(NamePropertyName, ref _name, value);
            }
        }

        public const string DistinguishedNamePropertyName = "DistinguishedName";
        private string _distinguishedName = string.Empty;

        public string DistinguishedName
        {
            get
            {
                return _distinguishedName;
            }

            set
            {
                Set(DistinguishedNamePropertyName, ref _distinguishedName, value);
            }
        }

        public const string FirstNamePropertyName = "FirstName";
        private string _firstName = string.Empty;

        public string FirstName
        {
            get
            {
                return _firstName;
            }

            set
            {
                Set(FirstNamePropertyName, ref _firstName, value);
            }
        }

        public const string LastNamePropertyName = "LastName";
        private string _lastName = string.Empty;

        public string LastName
        {
            get
            {
                return _lastName;
            }

            set
            {
                Set(LastNamePropertyName, ref _lastName, value);
            }
        }

        public const string ImageBytesPropertyName = "ImageBytes";
        /// <summary>
        /// ImageBytes and ImageSize are independent fields: assigning bytes does not change
        /// ImageSize. HasPhoto reads only ImageSize, so storing bytes alone leaves HasPhoto false.
        /// </summary>
        private byte[] _imageBytes = null;

        public byte[] ImageBytes
        {
            get
            {
                return _imageBytes;
            }

            set
            {
                Set(ImageBytesPropertyName, ref _imageBytes, value);
            }
        }

        public const string ImageSizePropertyName = "ImageSize";
        private double _imageSize = 0;

        public double ImageSize
        {
            get
            {
                return _imageSize;
            }

            set
            {
                Set(ImageSizePropertyName, ref _imageSize, value);
                // Raised after every assignment, even when Set found the value unchanged, because
                // HasPhoto has no setter of its own to notify. Without this line, bindings to
                // HasPhoto would keep a stale value.
                RaisePropertyChanged(HasPhotoPropertyName);
            }
        }

        public const string HasPhotoPropertyName = "HasPhoto";

        public bool HasPhoto
        {
            get
            {
                // Any positive size counts as a photo. For example, 0 after clearing, or any
                // negative value, gives false.
                return ImageSize > 0;
            }
        }

        public const string DescriptionPropertyName = "Description";
        private string _description = string.Empty;

        public string Description
        {
            get
            {
                return _description;
            }

            set
            {
                Set(DescriptionPropertyName, ref _description, value);
            }
        }

        public const string EmailPropertyName = "Email";
        private string _email = string.Empty;

        public string Email
        {
            get
            {
                return _email;
            }

            set
            {
                Set(EmailPropertyName, ref _email, value);
            }
        }
    }
}
