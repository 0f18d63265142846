/*
 * Node of a location tree that views bind to. Each item keeps the name as given, the raw
 * distinguished name and an escaped copy of it, and its own child nodes. It also holds selection,
 * check and load-on-demand flags. Checking an item raises IsCheckedChanged as well as
 * PropertyChanged, so an owner can react without watching property names. Children live in an
 * ObservableCollection that starts empty.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.ObjectModel;

namespace ADPhotoEditor.Model
{
    /// <summary>
    /// Represents a location item from virtual location/path/folders tree in OU.
    /// </summary>
    public class LocationItem : ObservableObject
    {
        public LocationItem(string name, string rawDistinguishedName)
        {
            RawDistinguishedName = rawDistinguishedName;
            Name = name;
            // Each forward slash is escaped as backslash-slash, so "OU=A/B,DC=x" becomes
            // "OU=A\/B,DC=x" while RawDistinguishedName keeps the unescaped form. A null
            // rawDistinguishedName throws here. Setting RawDistinguishedName later does not update
            // DistinguishedName.
            DistinguishedName = rawDistinguishedName.Replace("/", "\\/");
        }

        public const string NamePropertyName = "Name";
        private string _name = string.Empty;

        public string Name
        {
            get { return _name; }
            set { Set(NamePropertyName, ref _name, value); }
        }

        public const string IsCheckedPropertyName = "IsChecked";
        private bool _isChecked = false;

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                Set(IsCheckedPropertyName, ref _isChecked, value);
                // The event fires after every assignment, even when the value did not change. It
                // passes null instead of EventArgs, so handlers must not read the args.
                if (IsCheckedChanged != null)
                {
                    IsCheckedChanged(this, null);
                }
            }
        }

        public event EventHandler IsCheckedChanged;

        public const string DistinguishedNamePropertyName = "DistinguishedName";
        private string _distinguishedName = string.Empty;

        public string DistinguishedName
        {
            get { return _distinguishedName; }
            set { Set(DistinguishedNamePropertyName, ref _distinguishedName, value); }
        }

        public const string RawDistinguishedNamePropertyName = "RawDistinguishedName";
        private string _rawDistinguishedName = string.Empty;

        public string RawDistinguishedName
        {
            get { return _rawDistinguishedName; }
            set { Set(RawDistinguishedNamePropertyName, ref _rawDistinguishedName, value); }
        }

        public const string IsLoadOnDemandPropertyName = "IsLoadOnDemand";
        /// <summary>
        /// Starts true for every new node, and nothing in this class clears it.
        /// </summary>
        private bool _isLoadOnDemand = true;

        public bool IsLoadOnDemand
        {
            get { return _isLoadOnDemand; }
            set { Set(IsLoadOnDemandPropertyName, ref _isLoadOnDemand, value); }
        }

        public const string IsSelectedPropertyName = "IsSelected";
        private bool _isSelected = false;

        public bool IsSelected
        {
            get { return _isSelected; }
            set { Set(IsSelectedPropertyName, ref _isSelected, value); }
        }

        public const string ChildLocationsPropertyName = "ChildLocations";
        private ObservableCollection<LocationItem> _childLocations = new ObservableCollection<LocationItem>();

        public ObservableCollection<LocationItem> ChildLocations
        {
            get { return _childLocations; }

            set { Set(ChildLocationsPropertyName, ref _childLocations, value); }
        }
    }
}
