/*
 * Modal confirmation window that shows a list of items to import, bound through the window itself
 * as data context. It reports the choice through DialogResult: true from ConfirmCommand, false
 * from CancelCommand.
 */
using ADPhotoEditor.Model;
using GalaSoft.MvvmLight.CommandWpf;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace ADPhotoEditor.View
{
    public partial class ImportConfirmationWindow : Window
    {
        public ICommand ConfirmCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        /// <summary>
        /// The constructor does not set this; the caller assigns it.
        /// </summary>
        public List<AccountImageLinkItem> ImportList { get; set; }

        public ImportConfirmationWindow()
        {
            InitializeComponent();
            this.DataContext = this;
            ConfirmCommand = new RelayCommand(Confirm);
            CancelCommand = new RelayCommand(Cancel);
        }


        private void Cancel()
        {
            this.DialogResult = false;
            this.Close();
        }

        private void Confirm()
        {
            this.DialogResult = true;
            this.Close();
        }

    }
}
