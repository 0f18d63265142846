/*
 * Product key dialog that takes a key or, when opened with showFree, also offers the free version,
 * with the title and height switched to suit. Both commands set DialogResult, which closes a
 * window shown with ShowDialog. The caller tells the two outcomes apart by FreeVersion and
 * ProductKey.
 */
using GalaSoft.MvvmLight.CommandWpf;
using System.Windows;
using System.Windows.Input;

namespace ADPhotoEditor.View
{
    /// <summary>
    /// Interaction logic for ProductKeyWindow.xaml
    /// </summary>
    public partial class ProductKeyWindow : Window
    {
        public string ProductKey { get; set; }
        public bool ShowFree { get; set; }

        public ICommand OkCommand { get; set; }
        public ICommand FreeVersionCommand { get; set; }

        public bool FreeVersion { get; set; }


        public ProductKeyWindow(bool showFree = false)
        {
            InitializeComponent();
            this.DataContext = this;

            this.OkCommand = new RelayCommand(() =>
            {
                this.Save();
            });
            this.FreeVersionCommand = new RelayCommand(() =>
            {
                this.ContinueAsFreeVersion();
            });

            this.ShowFree = showFree;
            this.Title = showFree ? "AD Photo Editor - Choose version" : "Activate Pro version";
            this.Height = showFree ? 320 : 150;
        }

        private void ContinueAsFreeVersion()
        {
            // Clearing the key means a free choice never carries a previously typed key back to
            // the caller.
            this.ProductKey = string.Empty;
            this.FreeVersion = true;
            this.DialogResult = true;
        }

        public void Save()
        {
            // An empty key shows a message box and leaves the dialog open.
            if (string.IsNullOrEmpty(this.ProductKey))
            {
                MessageBox.Show("Cannot activate! The product key is empty!");
                return;
            }

            this.DialogResult = true;
        }
    }
}
