/*
 * Main ribbon window of the editor. The constructor turns on logging and writes a "Started" entry
 * when any command-line argument equals /log in any letter case. It does this before
 * InitializeComponent, then hides the ribbon's backstage button. Once loaded, the window asks its
 * MainViewModel data context to check the licence, and a hyperlink opens the log folder in the
 * shell.
 */
using ADPhotoEditor.Utils;
using ADPhotoEditor.ViewModel;
using Microsoft.Win32;
using Syncfusion.Windows.Tools.Controls;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace ADPhotoEditor
{
    public partial class MainWindow : RibbonWindow
    {
        public MainWindow()
        {

            foreach (string arg in Environment.GetCommandLineArgs())
            {
                if (arg.ToLower().Equals("/log"))
                {
                    Logger.LoggerEnabled = true;
                    Logger.WriteInfoLog("Started");
                }
            }


            InitializeComponent();

            if (_ribbon != null && _ribbon.BackStageButton != null)
            {
                _ribbon.BackStageButton.Visibility = Visibility.Collapsed;
            }
            
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string folderPath = Logger.AppDataPath;
                if (!string.IsNullOrEmpty(folderPath))
                {
                    System.Diagnostics.Process.Start(folderPath);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelperLog.Log(ex, "Cannot open log file folder!");
            }
        }

        /// <summary>
        /// The cast requires the data context to be a MainViewModel, which this code does not set.
        /// </summary>
        private void RibbonWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ((MainViewModel)this.DataContext).CheckLicence();
        }
    }
}
