using ADPhotoEditor.Utils;
using ADPhotoEditor.View;
using GalaSoft.MvvmLight;
using System;
using System.Net;
using System.Windows;

namespace ADPhotoEditor.ViewModel
{
    /// <summary>
    /// The main window's view model: the licence.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// The vendor's server: licence activation and updates (UpdateWindow downloads from it too).
        /// </summary>
        private const string VendorServer = "https://www.updates.example/";

        /// <summary>
        /// A newer version as the vendor's version file describes it.
        /// </summary>
        public class NewVersionInfo
        {
            public string Version { get; set; }
            public string Changelog { get; set; }
        }

        /// <summary>
        /// The <see cref="IsProVersion" /> property's name.
        /// </summary>
        public const string IsProVersionPropertyName = "IsProVersion";
        private bool _isProVersion = false;

        /// <summary>
        /// True once a product key is activated; otherwise the program runs as the free version.
        /// </summary>
        public bool IsProVersion
        {
            get
            {
                return _isProVersion;
            }

            set
            {
                Set(IsProVersionPropertyName, ref _isProVersion, value);
            }
        }

        /// <summary>
        /// With no key stored the user chooses the free version or enters a key; a stored key is
        /// activated again at each start.
        /// </summary>
        public void CheckLicence()
        {
            if (Options.IsFirstStart)
            {
                var productKeyWindow = new ProductKeyWindow(true) { Owner = Application.Current.MainWindow };
                if (productKeyWindow.ShowDialog() == true && !productKeyWindow.FreeVersion)
                {
                    Activate(productKeyWindow.ProductKey);
                }
            }
            else
            {
                Activate(Options.ProductKey);
            }
        }

        /// <summary>
        /// Asks the vendor's licence service to activate the key; only an accepted key is stored.
        /// </summary>
        private void Activate(string productKey)
        {
            try
            {
                using (var client = new WebClient())
                {
                    string answer = client.DownloadString(VendorServer + "activate?key=" + Uri.EscapeDataString(productKey)
                                                          + "&id=" + Uri.EscapeDataString(Options.UserID));
                    if (!answer.Trim().Equals("true", StringComparison.OrdinalIgnoreCase))
                    {
                        throw new InvalidOperationException("The licence service refused the product key.");
                    }
                }
                Options.ProductKey = productKey;
                IsProVersion = true;
            }
            catch (Exception ex)
            {
                ex.Log("Cannot activate the product key");
                MessageBox.Show("The product key could not be activated. AD Photo Editor runs as the free version.");
            }
        }
    }
}
