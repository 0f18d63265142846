/*
 * Builds the connection settings window and passes its view model two things: the window, which
 * the commands close, and the password box, whose text the view model fills and reads.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System.Windows;
using System.Windows.Controls;

namespace ADPhotoEditor.View
{
    /// <summary>
    /// Interaction logic for ConnectionSettings.xaml
    /// </summary>
    public partial class ConnectionSettings : Window
    {
        public ConnectionSettings()
        {
            InitializeComponent();
            this.DataContext = new ConnectionSettingsViewModel(this, this.passwordBox);
        }
    }
}
