/*
 * Downloads the installer for the announced version into the temp folder, shows its progress, then
 * runs it silently and ends this process. InstallCommand is disabled while a download runs. On a
 * failed download the error is shown and the command is enabled again.
 */
using ADPhotoEditor.Utils;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Input;

namespace ADPhotoEditor.View
{
    /// <summary>
    /// Interaction logic for UpdateWindow.xaml
    /// </summary>
    public partial class UpdateWindow : Window
    {
        public string ChangeText { get; set; }

        public string VersionText { get; set; }

        public ICommand InstallCommand { get; set; }

        private bool isInstalling = false;
        public bool IsInstalling
        {
            get
            {
                return this.isInstalling;
            }
            set
            {
                this.isInstalling = value;
            }
        }

        public UpdateWindow(ViewModel.MainViewModel.NewVersionInfo updateInfo)
        {
            InitializeComponent();
            this.DataContext = this;

            this.ChangeText = updateInfo.Changelog;
            this.VersionText = updateInfo.Version;

            // The command cannot run again while isInstalling is true, which prevents parallel
            // downloads.
            this.InstallCommand = new RelayCommand(() => this.InstallNewVersion(), () => !this.isInstalling);
        }

        private void InstallNewVersion()
        {
            this.IsInstalling = true;
            this.progressBar.Visibility = Visibility.Visible;
            // For version "2.1.0" this gives "ADPhotoEditor_2.1.0.exe", escaped for the URL and
            // saved under the same name in the temp folder.
            string targetFile = $"ADPhotoEditor_{VersionText}.exe";

            Uri uri = new Uri("https://www.updates.example/download/" + Uri.EscapeDataString(targetFile));
            string path = Path.Combine(Path.GetTempPath(), Path.GetFileName(targetFile));

            WebClient webClient = new WebClient();
            webClient.DownloadProgressChanged += OnDownloadProgressChanged;
            webClient.DownloadFileCompleted += OnDownloadComplete;
            // The path is passed as user state so the completion handler knows which file to run.
            webClient.DownloadFileAsync(uri, path, path);
        }

        private void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            this.progressBar.Value = e.ProgressPercentage;
        }

        private void OnDownloadComplete(object sender, AsyncCompletedEventArgs e)
        {
            WebClient webClient = (WebClient)sender;
            // Unsubscribing lets the client be collected after this single download.
            webClient.DownloadProgressChanged -= OnDownloadProgressChanged;
            webClient.DownloadFileCompleted -= OnDownloadComplete;

            if (e.Error != null)
            {
                // Reported, and the install can be tried again.
                e.Error.Log("Cannot download the new version").DisplaySorry();
                this.IsInstalling = false;
                this.progressBar.Visibility = Visibility.Collapsed;
                return;
            }
            else if (e.Cancelled)
            {
                // A cancelled download ends the application without running anything.
                Environment.Exit(1);
            }

            // The installer gets the "/S" argument, and the application exits right away,
            // presumably so it is no longer running during installation.
            Process.Start(new ProcessStartInfo((string)e.UserState, "/S") { CreateNoWindow = true });
            Environment.Exit(1);
        }
    }
}
