/*
 * Dialog that edits the list of custom attribute names kept in Options.CustomADAttributes as one
 * comma-separated string. The constructor splits that string into an observable list, bound
 * through the window itself as data context. Add and Remove change only the list, and nothing
 * reaches Options until Save joins the list back with commas. Cancel discards the edits.
 */
using ADPhotoEditor.Utils;
using GalaSoft.MvvmLight.CommandWpf;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace ADPhotoEditor.View
{
    /// <summary>
    /// Interaction logic for CustomAttributeDialog.xaml
    /// </summary>
    public partial class CustomAttributeDialog : Window
    {
        public string NewAttribute { get; set; }

        public string SelectedAttribute { get; set; }

        public ObservableCollection<string> AttributeList { get; set; }

        public ICommand AddCommand { get; set; }

        public ICommand RemoveCommand { get; set; }

        public ICommand SaveCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        public CustomAttributeDialog()
        {
            InitializeComponent();
            this.DataContext = this;
            this.AttributeList = new ObservableCollection<string>();

            var customAttributes = Options.CustomADAttributes;
            if (!string.IsNullOrEmpty(customAttributes))
            {
                // Entries are not trimmed and empty ones are kept; for example, "a, b" loads as
                // "a" and " b".
                var customAttItems = customAttributes.Split(',');
                foreach (var customItem in customAttItems)
                {
                    this.AttributeList.Add(customItem);
                }
            }

            AddCommand = new RelayCommand(AddAttribute);
            SaveCommand = new RelayCommand(Save);
            CancelCommand = new RelayCommand(Cancel);
            RemoveCommand = new RelayCommand(Remove);
        }

        private void Remove()
        {
            if(!string.IsNullOrEmpty(SelectedAttribute))
            {
                // Removes only the first entry equal to the selection.
                AttributeList.Remove(SelectedAttribute);
            }
        }

        private void Cancel()
        {
            this.DialogResult = false;
            this.Close();
        }

        private void Save()
        {
            Options.CustomADAttributes = string.Join(",", AttributeList);

            this.DialogResult = true;
            this.Close();
        }

        private void AddAttribute()
        {
            if(!string.IsNullOrEmpty(NewAttribute))
            {
               // Duplicates are not checked, and an entry containing a comma loads back as
               // separate entries after Save.
               this.AttributeList.Add(NewAttribute);
            }
        }
    }
}
