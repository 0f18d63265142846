using GalaSoft.MvvmLight;
using System.DirectoryServices.ActiveDirectory;
using ADPhotoEditor.Utils;
using System.Net;

namespace ADPhotoEditor.Model
{
    /// <summary>
    /// Describes how to reach the directory: which domain or server, and whether to use the current
    /// Windows credentials or a stored username and password.
    /// </summary>
    public class Connection : ObservableObject
    {
        /// <summary>
        /// The <see cref="DomainName" /> property's name.
        /// </summary>
        public const string DomainNamePropertyName = "DomainName";
        private string _domainName = string.Empty;

        /// <summary>
        /// Sets and gets the DomainName property.
        /// </summary>
        public string DomainName
        {
            get
            {
                return _domainName;
            }

            set
            {
                Set(DomainNamePropertyName, ref _domainName, value);
            }
        }

        /// <summary>
        /// The <see cref="UseCurrentDomain" /> property's name.
        /// </summary>
        public const string UseCurrentDomainPropertyName = "UseCurrentDomain";
        private bool _useCurrentDomain = true;

        /// <summary>
        /// Sets and gets the UseCurrentDomain property.
        /// </summary>
        public bool UseCurrentDomain
        {
            get
            {
                return _useCurrentDomain;
            }

            set
            {
                Set(UseCurrentDomainPropertyName, ref _useCurrentDomain, value);
            }
        }

        /// <summary>
        /// The <see cref="UseCurrentCredentials" /> property's name.
        /// </summary>
        public const string UseCurrentCredentialsPropertyName = "UseCurrentCredentials";
        private bool _useCurrentCredentials = true;

        /// <summary>
        /// Sets and gets the UseCurrentCredentials property.
        /// </summary>
        public bool UseCurrentCredentials
        {
            get
            {
                return _useCurrentCredentials;
            }

            set
            {
                Set(UseCurrentCredentialsPropertyName, ref _useCurrentCredentials, value);
            }
        }

        /// <summary>
        /// The <see cref="Username" /> property's name.
        /// </summary>
        public const string UsernamePropertyName = "Username";
        private string _username = string.Empty;

        /// <summary>
        /// Sets and gets the Username property.
        /// </summary>
        public string Username
        {
            get
            {
                return _username;
            }

            set
            {
                Set(UsernamePropertyName, ref _username, value);
            }
        }

        /// <summary>
        /// The <see cref="Password" /> property's name.
        /// </summary>
        public const string PasswordPropertyName = "Password";
        /// <summary>
        /// Holds the Crypto-encrypted form (DPAPI, current user), not the plain password.
        /// </summary>
        private string _password = string.Empty;

        /// <summary>
        /// Sets and gets the Password property.
        /// </summary>
        public string Password
        {
            get
            {
                // Decrypts on every read, so the plain text is never kept in the field.
                return Crypto.Decrypt(_password);
            }

            set
            {
                // Encrypted before it is stored; notification compares the encrypted strings.
                Set(PasswordPropertyName, ref _password, Crypto.Encrypt(value));
            }
        }

        // initialize with local values
        public Connection(bool use_current_domain, string domain_name, bool use_current_credentials, string username, string password)
        {
            UseCurrentDomain = use_current_domain;
            DomainName = domain_name;
            UseCurrentCredentials = use_current_credentials;
            Username = username;
            Password = password;
        }

        /// <summary>
        /// Get current context. Can contain alternative credentials.
        /// </summary>
        /// <returns></returns>
        public DirectoryContext GetContext()
        {
            IPAddress ip;
            if (!UseCurrentCredentials && !UseCurrentDomain)
            {
                // alternative credentials
                if (IPAddress.TryParse(DomainName, out ip))
                    return new DirectoryContext(DirectoryContextType.DirectoryServer, DomainName, Username, Password);
                else
                    return new DirectoryContext(DirectoryContextType.Domain, DomainName, Username, Password);
            }
            else if (!UseCurrentDomain && UseCurrentCredentials)
            {
                // current credentials, but different domain
                if (IPAddress.TryParse(DomainName, out ip))
                    return new DirectoryContext(DirectoryContextType.DirectoryServer, DomainName);
                else
                    return new DirectoryContext(DirectoryContextType.Domain, DomainName);
            }
            else if (UseCurrentDomain && !UseCurrentCredentials)
            {
                // different credentials
                return new DirectoryContext(DirectoryContextType.Domain, Username, Password);
            }
            else
            {
                // current by default
                return new DirectoryContext(DirectoryContextType.Domain);
            }
        }
        
        /// <summary>
        /// Same four cases as GetContext, but always a Forest context. forestName is used only off
        /// the current domain, with no IP address check.
        /// </summary>
        public DirectoryContext GetForestContext(string forestName)
        {
            if (!UseCurrentCredentials && !UseCurrentDomain)
            {
                // alternative credentials
                return new DirectoryContext(DirectoryContextType.Forest, forestName, Username, Password);
            }
            else if (!UseCurrentDomain && UseCurrentCredentials)
            {
                // current credentials, but different domain
                return new DirectoryContext(DirectoryContextType.Forest, forestName);
            }
            else if (UseCurrentDomain && !UseCurrentCredentials)
            {
                // different credentials
                return new DirectoryContext(DirectoryContextType.Forest, Username, Password);
            }
            else
            {
                // current by default
                return new DirectoryContext(DirectoryContextType.Forest);
            }
        }
    }
}
