/*
 * View model for the connection settings dialog that moves domain and credential choices between
 * the static Options store and the window. The constructor copies Options into the bindable
 * properties. When an alternate user is chosen, it fills the username and password from the
 * Windows Credential Manager entry with target "ADPhotoEditor" or from Options, depending on
 * SaveCredentials. Save writes the same choices back by the same split and closes the window with
 * a true result, while Cancel closes it with false. The password never passes through a bound
 * property; it is read from and written to the PasswordBox directly.
 */
using ADPhotoEditor.Utils;
using CredentialManagement;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.DirectoryServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ADPhotoEditor.View
{
    public class ConnectionSettingsViewModel : ViewModelBase
    {
        public ICommand OkCommand { get; set; }
        public ICommand CancelCommand { get; set; }

        /// <summary>
        /// The dialog this view model drives; both commands end by setting its DialogResult and
        /// closing it.
        /// </summary>
        private Window window;
        /// <summary>
        /// Holds the password text: the constructor writes it and Save reads it.
        /// </summary>
        private PasswordBox passwordBox;

        /// <summary>
        /// The <see cref="UseCurrentDomain" /> property's name.
        /// </summary>
        public const string UseCurrentDomainPropertyName = "UseCurrentDomain";

        /// <summary>
        /// The constructor always replaces this starting value with the one from Options.
        /// </summary>
        private bool _useCurrentDomain = true;

        /// <summary>
        /// Sets and gets the UseCurrentDomain property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool UseCurrentDomain
        {
            get
            {
                return _useCurrentDomain;
            }

            set
            {
                if (_useCurrentDomain == value)
                {
                    return;
                }

                _useCurrentDomain = value;

                // Update bindings, no broadcast
                RaisePropertyChanged(UseCurrentDomainPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="CustomDomain" /> property's name.
        /// </summary>
        public const string CustomDomainPropertyName = "CustomDomain";

        private string _customDomain = string.Empty;

        /// <summary>
        /// Sets and gets the CustomDomain property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string CustomDomain
        {
            get
            {
                return _customDomain;
            }

            set
            {
                if (_customDomain == value)
                {
                    return;
                }

                _customDomain = value;

                // Update bindings, no broadcast
                RaisePropertyChanged(CustomDomainPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="UseCurrentUser" /> property's name.
        /// </summary>
        public const string UseCurrentUserPropertyName = "UseCurrentUser";

        private bool _useCurrentUser = true;

        /// <summary>
        /// Sets and gets the UseCurrentUser property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool UseCurrentUser
        {
            get
            {
                return _useCurrentUser;
            }

            set
            {
                if (_useCurrentUser == value)
                {
                    return;
                }

                _useCurrentUser = value;

                // Update bindings, no broadcast
                RaisePropertyChanged(UseCurrentUserPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="Username" /> property's name.
        /// </summary>
        public const string UsernamePropertyName = "Username";

        private string _username = string.Empty;

        /// <summary>
        /// Sets and gets the Username property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string Username
        {
            get
            {
                return _username;
            }

            set
            {
                // Unlike the other setters, this uses the base class Set helper, which ignores an
                // equal value and raises PropertyChanged itself.
                Set(UsernamePropertyName, ref _username, value);
            }
        }

        /// <summary>
        /// The <see cref="SaveCredentials" /> property's name.
        /// </summary>
        public const string SaveCredentialsPropertyName = "SaveCredentials";

        private bool _saveCredentials = true;

        /// <summary>
        /// Sets and gets the SaveCredentials property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool SaveCredentials
        {
            get
            {
                return _saveCredentials;
            }

            set
            {
                if (_saveCredentials == value)
                {
                    return;
                }

                _saveCredentials = value;

                // Update bindings, no broadcast
                RaisePropertyChanged(SaveCredentialsPropertyName);
            }
        }

        public ConnectionSettingsViewModel(Window dialog, PasswordBox pb)
        {
            this.window = dialog;
            this.passwordBox = pb;

            this.OkCommand = new RelayCommand(Save);
            this.CancelCommand = new RelayCommand(() =>
            {
                window.DialogResult = false;
                window.Close();
            });

            // CustomDomain is loaded only when the current domain is not used; otherwise it keeps
            // its empty default.
            this.UseCurrentDomain = ADPhotoEditor.Utils.Options.UseCurrentDomain;
            if (!this.UseCurrentDomain)
            {
                this.CustomDomain = ADPhotoEditor.Utils.Options.CustomDomain;
            }

            this.UseCurrentUser = ADPhotoEditor.Utils.Options.UseCurrentUser;

            this.SaveCredentials = ADPhotoEditor.Utils.Options.UseCredentialManager;

            // Credentials are loaded only for an alternate user, and SaveCredentials picks the
            // source. For example, true reads the stored Windows credential, while false reads the
            // username and password kept in Options.
            if (!this.UseCurrentUser)
            {
                if (this.SaveCredentials)
                {
                    using (var cred = new Credential())
                    {
                        cred.Target = "ADPhotoEditor";
                        // When no credential with this target exists, the fields stay empty and
                        // only a log entry is written.
                        if (cred.Exists())
                        {
                            cred.Load();

                            this.Username = cred.Username;
                            this.passwordBox.Password = cred.Password;
                        }
                        else
                        {
                            ADPhotoEditor.Utils.Logger.WriteInfoLog("Could not find user credentials for ADGroupManager.");
                        }
                    }
                }
                else
                {
                    this.Username = ADPhotoEditor.Utils.Options.AlternativeUsername;
                    this.passwordBox.Password = ADPhotoEditor.Utils.Options.AlternativePassword;
                }
            }
        }

        /// <summary>
        /// Writes every choice back to Options before the credential step. CustomDomain is written
        /// whatever UseCurrentDomain is, so a domain typed and then switched off is still kept.
        /// </summary>
        public void Save()
        {
            ADPhotoEditor.Utils.Options.UseCurrentDomain = this.UseCurrentDomain;
            ADPhotoEditor.Utils.Options.CustomDomain = this.CustomDomain;

            ADPhotoEditor.Utils.Options.UseCurrentUser = this.UseCurrentUser;
            ADPhotoEditor.Utils.Options.UseCredentialManager = this.SaveCredentials;

            // Mirrors the constructor's split: nothing about the account is stored for the current
            // user, and otherwise the credential store is used when SaveCredentials is true and
            // Options when it is false.
            if (!this.UseCurrentUser)
            {
                if (this.SaveCredentials)
                {
                    using (var cred = new Credential())
                    {
                        cred.Username = this.Username;
                        cred.Password = this.passwordBox.Password;
                        cred.Target = "ADPhotoEditor";
                        // A generic credential kept for the local computer under the same target
                        // the constructor loads from, so it is found again on the next open.
                        cred.Type = CredentialType.Generic;
                        cred.PersistanceType = PersistanceType.LocalComputer;
                        cred.Save();
                    }
                }
                else
                {
                    ADPhotoEditor.Utils.Options.AlternativeUsername = this.Username;
                    ADPhotoEditor.Utils.Options.AlternativePassword = this.passwordBox.Password;
                }
            }

            // Setting DialogResult lets the caller of ShowDialog see that the settings were saved.
            this.window.DialogResult = true;
            this.window.Close();
        }
    }
}
