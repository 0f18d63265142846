/*
 * Holds the main window's state and commands; the constructor wires each ribbon command to a
 * private method that opens a dialog, searches the directory, or imports or exports photos. Search
 * and import share one path: GetConnection reads the saved credentials, GetSearchRoots turns the
 * chosen containers into bound DirectoryEntry roots, and BuildFilter with CreateSearcher makes a
 * subtree search for each root. Search fills Accounts from the results, while import matches each
 * photo file to an account, writes its bytes and then searches again. searchLocations and the
 * Selected* properties decide the scope, filter and photo attribute of every later search or
 * import.
 */
using ADPhotoEditor.Model;
using ADPhotoEditor.Utils;
using ADPhotoEditor.View;
using CredentialManagement;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace ADPhotoEditor.ViewModel
{
    /// <summary>
    /// The main window's view model: the licence, the ribbon's dialogs, the search of users and
    /// contacts, and the import and export of their photos.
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
            /// <summary>
            /// Parsed with System.Version in CheckForUpdates, so it must read like "2.1.0"; any
            /// other text makes the check fail with an error message.
            /// </summary>
            public string Version { get; set; }
            public string Changelog { get; set; }
        }

        public ICommand SearchCommand { get; set; }
        public ICommand ConnectionSettingsCommand { get; set; }
        public ICommand CustomAttributesCommand { get; set; }
        public ICommand SelectContainersCommand { get; set; }
        public ICommand ActivateCommand { get; set; }
        public ICommand CheckForUpdatesCommand { get; set; }
        public ICommand ImportCommand { get; set; }
        public ICommand ExportCommand { get; set; }

        /// <summary>
        /// Compared with the lower-cased extension in GetImportList, so ".JPG" and ".Png" files are
        /// taken too.
        /// </summary>
        private static readonly string[] PhotoExtensions = { ".jpg", ".jpeg", ".png" };

        /// <summary>
        /// The containers chosen in SelectContainerDialog; none means the whole domain.
        /// </summary>
        private ObservableCollection<LocationItem> searchLocations = new ObservableCollection<LocationItem>();

        /// <summary>
        /// Filled by LoadSearchAttributes, built-in attributes first, so index 0 is always a
        /// built-in one when the enum has values.
        /// </summary>
        public ObservableCollection<SearchAttribute> SearchAttributes { get; set; } = new ObservableCollection<SearchAttribute>();

        /// <summary>
        /// Cleared and refilled by Search; ExportPhotosTo reads it, so an export writes only what
        /// the last search found.
        /// </summary>
        public ObservableCollection<Account> Accounts { get; set; } = new ObservableCollection<Account>();

        /// <summary>
        /// Each of these name constants is passed to Set, which raises PropertyChanged under that
        /// name only when the value really changes.
        /// </summary>
        public const string SelectedAccountTypePropertyName = "SelectedAccountType";
        private AccountType _selectedAccountType = AccountType.Users;

        public AccountType SelectedAccountType
        {
            get
            {
                return _selectedAccountType;
            }

            set
            {
                Set(SelectedAccountTypePropertyName, ref _selectedAccountType, value);
            }
        }

        public const string SelectedPhotoOptionPropertyName = "SelectedPhotoOption";
        private PhotoOptions _selectedPhotoOption = PhotoOptions.All;

        public PhotoOptions SelectedPhotoOption
        {
            get
            {
                return _selectedPhotoOption;
            }

            set
            {
                Set(SelectedPhotoOptionPropertyName, ref _selectedPhotoOption, value);
            }
        }

        public const string SelectedPhotoAttributePropertyName = "SelectedPhotoAttribute";
        private PhotoADAttribute _selectedPhotoAttribute = PhotoADAttribute.thumbnailPhoto;

        public PhotoADAttribute SelectedPhotoAttribute
        {
            get
            {
                return _selectedPhotoAttribute;
            }

            set
            {
                Set(SelectedPhotoAttributePropertyName, ref _selectedPhotoAttribute, value);
            }
        }

        public const string SelectedSearchAttributePropertyName = "SelectedSearchAttribute";
        /// <summary>
        /// Stays null only until the constructor's LoadSearchAttributes selects the first
        /// attribute; BuildFilter dereferences it whenever a search value is given.
        /// </summary>
        private SearchAttribute _selectedSearchAttribute = null;

        public SearchAttribute SelectedSearchAttribute
        {
            get
            {
                return _selectedSearchAttribute;
            }

            set
            {
                Set(SelectedSearchAttributePropertyName, ref _selectedSearchAttribute, value);
            }
        }

        public const string SearchValuePropertyName = "SearchValue";
        private string _searchValue = string.Empty;

        /// <summary>
        /// Used in the filter as typed, so * works as a wildcard.
        /// </summary>
        public string SearchValue
        {
            get
            {
                return _searchValue;
            }

            set
            {
                Set(SearchValuePropertyName, ref _searchValue, value);
            }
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

        public MainViewModel()
        {
            this.SearchCommand = new RelayCommand(Search);
            this.ConnectionSettingsCommand = new RelayCommand(() => new ConnectionSettings { Owner = Application.Current.MainWindow }.ShowDialog());
            this.CustomAttributesCommand = new RelayCommand(OpenCustomAttributes);
            this.SelectContainersCommand = new RelayCommand(SelectContainers);
            this.ActivateCommand = new RelayCommand(ActivateProVersion);
            this.CheckForUpdatesCommand = new RelayCommand(CheckForUpdates);
            this.ImportCommand = new RelayCommand(ImportPhotos);
            this.ExportCommand = new RelayCommand(ExportPhotos);

            // Runs after the commands are created so the ribbon's attribute list and its selection
            // exist before the window first binds.
            LoadSearchAttributes();
        }

        /// <summary>
        /// The built-in attributes, then one for each name in Options.CustomADAttributes.
        /// </summary>
        private void LoadSearchAttributes()
        {
            // Cleared first because the method runs again after the custom attribute dialog, which
            // would otherwise add every attribute twice.
            SearchAttributes.Clear();
            foreach (SearchAttribute.BuiltInAttributes attribute in Enum.GetValues(typeof(SearchAttribute.BuiltInAttributes)))
            {
                SearchAttributes.Add(new SearchAttribute(attribute));
            }

            var customAttributes = Options.CustomADAttributes;
            if (!string.IsNullOrEmpty(customAttributes))
            {
                // Split on commas only, with no trimming, so each piece becomes an attribute name
                // exactly as stored.
                foreach (var customItem in customAttributes.Split(','))
                {
                    SearchAttributes.Add(new SearchAttribute(customItem));
                }
            }
            // Resets the choice to the first built-in attribute, so reloading also drops a
            // selected custom attribute.
            SelectedSearchAttribute = SearchAttributes[0];
        }

        /// <summary>
        /// The connection from the saved settings, from the same sources that
        /// ConnectionSettingsViewModel loads.
        /// </summary>
        public Connection GetConnection()
        {
            string username = string.Empty;
            string password = string.Empty;
            // With the current user both strings stay empty, and GetSearchRoots then leaves the
            // entries' credentials unset.
            if (!Options.UseCurrentUser)
            {
                if (Options.UseCredentialManager)
                {
                    using (var cred = new Credential())
                    {
                        cred.Target = "ADPhotoEditor";
                        // When nothing is stored under the target, user name and password stay
                        // empty just as with the current user.
                        if (cred.Exists())
                        {
                            cred.Load();
                            username = cred.Username;
                            password = cred.Password;
                        }
                    }
                }
                else
                {
                    username = Options.AlternativeUsername;
                    password = Options.AlternativePassword;
                }
            }
            return new Connection(Options.UseCurrentDomain, Options.CustomDomain, Options.UseCurrentUser, username, password);
        }

        /// <summary>
        /// The LDAP filter for the chosen account type, the value of the chosen search attribute
        /// when one is given, and the photo option on the chosen photo attribute.
        /// </summary>
        public string BuildFilter(string value, PhotoOptions photoOption)
        {
            // Account type picks the base clause: contacts by objectClass alone, users by category
            // person and class user together.
            string filter = SelectedAccountType == AccountType.Contacts ? "(objectClass=contact)" : "(&(objectCategory=person)(objectClass=user))";
            if (!string.IsNullOrEmpty(value))
            {
                // The value goes in as typed. Example: Users, attribute mail, value "j*",
                // WithPhoto on thumbnailPhoto gives
                // (&(&(objectCategory=person)(objectClass=user))(mail=j*)(thumbnailPhoto=*)).
                filter += $"({SelectedSearchAttribute.AttributeName}={value})";
            }
            if (photoOption == PhotoOptions.WithPhoto)
            {
                // The enum member's name is used as the LDAP attribute name, so its members must
                // be spelled as the directory's attributes.
                filter += $"({SelectedPhotoAttribute}=*)";
            }
            else if (photoOption == PhotoOptions.WithoutPhoto)
            {
                filter += $"(!({SelectedPhotoAttribute}=*))";
            }
            // The outer AND joins the base clause with the optional value and photo clauses; with
            // no value and All it just wraps the base clause.
            return $"(&{filter})";
        }

        /// <summary>
        /// The chosen containers, or the whole domain when none is chosen, bound as
        /// SelectContainerDialog binds them.
        /// </summary>
        private List<DirectoryEntry> GetSearchRoots(Connection connection)
        {
            // The caller owns the returned entries and must dispose them, as Search does root by
            // root and ImportPhotos does in its finally block.
            var roots = new List<DirectoryEntry>();
            using (var domain = Domain.GetDomain(connection.GetContext()))
            {
                // No chosen containers means a single root at the domain itself, searched with
                // subtree scope.
                if (searchLocations.Count == 0)
                {
                    roots.Add(domain.GetDirectoryEntry());
                }
                else
                {
                    string domainControllerName;
                    using (var domainController = domain.FindDomainController())
                    {
                        domainControllerName = domainController.Name;
                    }
                    foreach (var location in searchLocations)
                    {
                        roots.Add(new DirectoryEntry($"LDAP://{domainControllerName}/{location.DistinguishedName}") { AuthenticationType = AuthenticationTypes.Secure });
                    }
                }
            }
            // Credentials are set only for a non-blank user name; otherwise the entries bind with
            // the Windows identity of the process.
            if (!string.IsNullOrWhiteSpace(connection.Username))
            {
                foreach (var root in roots)
                {
                    root.Username = connection.Username;
                    root.Password = connection.Password;
                }
            }
            return roots;
        }

        private DirectorySearcher CreateSearcher(DirectoryEntry root, string filter)
        {
            // Only these attributes are loaded; the chosen photo attribute is included so each
            // result already carries its photo bytes.
            string[] properties = { "name", "distinguishedName", "givenName", "sn", "description", "mail", SelectedPhotoAttribute.ToString() };
            // A nonzero PageSize makes the search paged, so results beyond the server's per-query
            // limit are still returned, 1000 per page.
            return new DirectorySearcher(root, filter, properties, SearchScope.Subtree) { PageSize = 1000 };
        }

        private static object GetValue(SearchResult result, string propertyName)
        {
            // Takes only the first value of a multi-valued attribute; a missing one gives null,
            // which Convert.ToString turns into an empty string.
            return result.Properties.Contains(propertyName) ? result.Properties[propertyName][0] : null;
        }

        private void Search()
        {
            try
            {
                // Cleared before connecting, so a failed search leaves the list empty or holding
                // only the roots searched before the error.
                Accounts.Clear();
                foreach (var root in GetSearchRoots(GetConnection()))
                {
                    // Each root is disposed after its own search, so the list from GetSearchRoots
                    // needs no further cleanup here.
                    using (root)
                    using (var searcher = CreateSearcher(root, BuildFilter(SearchValue, SelectedPhotoOption)))
                    using (var results = searcher.FindAll())
                    {
                        foreach (SearchResult result in results)
                        {
                            // The as cast gives null when the attribute is missing or not binary,
                            // and ImageSize then becomes 0.
                            var imageBytes = GetValue(result, SelectedPhotoAttribute.ToString()) as byte[];
                            Accounts.Add(new Account
                            {
                                Name = Convert.ToString(GetValue(result, "name")),
                                DistinguishedName = Convert.ToString(GetValue(result, "distinguishedName")),
                                FirstName = Convert.ToString(GetValue(result, "givenName")),
                                LastName = Convert.ToString(GetValue(result, "sn")),
                                Description = Convert.ToString(GetValue(result, "description")),
                                Email = Convert.ToString(GetValue(result, "mail")),
                                ImageBytes = imageBytes,
                                // In KB, as Options.PhotoSizeLimit.
                                ImageSize = imageBytes == null ? 0 : imageBytes.Length / 1024.0
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs and shows the error; accounts already added from earlier results stay in
                // the list.
                ex.Log("Cannot search the directory").DisplaySorry();
            }
        }

        /// <summary>
        /// The account of the chosen account type whose chosen search attribute equals linkName,
        /// in the search's scope.
        /// </summary>
        private SearchResult FindAccount(List<DirectoryEntry> roots, string linkName)
        {
            // Roots are tried in order and the first root with a match wins; the roots are not
            // disposed here because ImportPhotos reuses them for every file.
            foreach (var root in roots)
            {
                // PhotoOptions.All so an account is found whether or not it already has a photo;
                // FindOne returns one result even when several accounts share the link name.
                using (var searcher = CreateSearcher(root, BuildFilter(linkName, PhotoOptions.All)))
                {
                    var result = searcher.FindOne();
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            return null;
        }

        private static string PickFolder()
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                // Null on cancel, which both callers take as a signal to do nothing.
                return dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dialog.SelectedPath : null;
            }
        }

        /// <summary>
        /// One item for each photo file in the folder, linked by its name without extension.
        /// </summary>
        public static List<AccountImageLinkItem> GetImportList(string folder)
        {
            // Only the folder's top level is read. Example: Jane.Doe.JPG gives FileName
            // Jane.Doe.JPG and LinkName Jane.Doe, which is matched against the chosen search
            // attribute.
            return Directory.GetFiles(folder)
                .Where(file => PhotoExtensions.Contains(Path.GetExtension(file).ToLowerInvariant()))
                .Select(file => new AccountImageLinkItem { FileName = Path.GetFileName(file), FullFileName = file, LinkName = Path.GetFileNameWithoutExtension(file) })
                .ToList();
        }

        private void ImportPhotos()
        {
            try
            {
                string folder = PickFolder();
                if (folder == null)
                {
                    return;
                }
                var importWindow = new ImportConfirmationWindow { Owner = Application.Current.MainWindow, ImportList = GetImportList(folder) };
                // The list is read back from the window after it closes, so the import works on
                // whatever the window holds then.
                if (importWindow.ShowDialog() != true)
                {
                    return;
                }

                int imported = 0;
                int skipped = 0;
                // Limit in KB. Example: 100 allows files up to 102400 bytes; the long
                // multiplication keeps large limits from overflowing int.
                int sizeLimit = Options.PhotoSizeLimit;
                var roots = GetSearchRoots(GetConnection());
                try
                {
                    foreach (var item in importWindow.ImportList)
                    {
                        // Stays null for an oversized file, because the else branch never runs, so
                        // the check below counts both kinds of skip.
                        SearchResult account = null;
                        if (new FileInfo(item.FullFileName).Length > sizeLimit * 1024L)
                        {
                            Logger.WriteInfoLog($"Skipped {item.FileName}: larger than {sizeLimit} KB.");
                        }
                        else if ((account = FindAccount(roots, item.LinkName)) == null)
                        {
                            Logger.WriteInfoLog($"Skipped {item.FileName}: no account has {SelectedSearchAttribute.AttributeName} {item.LinkName}.");
                        }

                        if (account == null)
                        {
                            skipped++;
                            continue;
                        }
                        using (var entry = account.GetDirectoryEntry())
                        {
                            // Replaces the whole attribute value with the file's bytes;
                            // CommitChanges sends the change to the directory before the next
                            // file.
                            entry.Properties[SelectedPhotoAttribute.ToString()].Value = File.ReadAllBytes(item.FullFileName);
                            entry.CommitChanges();
                        }
                        imported++;
                    }
                }
                finally
                {
                    // Runs even when a write throws; the error then reaches the outer catch and
                    // the counts are not shown.
                    roots.ForEach(root => root.Dispose());
                }

                MessageBox.Show($"{imported} photos imported, {skipped} skipped.");
                // Searches again with the current filter so the list shows the new photos.
                Search();
            }
            catch (Exception ex)
            {
                ex.Log("Cannot import the photos").DisplaySorry();
            }
        }

        /// <summary>
        /// Writes the photo of each account in the list that has one to the folder as Name.jpg.
        /// </summary>
        public int ExportPhotosTo(string folder)
        {
            // ToList fixes the set first, so the returned count equals the number of files written
            // unless a write throws.
            var accounts = Accounts.Where(account => account.HasPhoto).ToList();
            foreach (var account in accounts)
            {
                File.WriteAllBytes(Path.Combine(folder, account.Name + ".jpg"), account.ImageBytes);
            }
            return accounts.Count;
        }

        private void ExportPhotos()
        {
            try
            {
                string folder = PickFolder();
                if (folder != null)
                {
                    MessageBox.Show($"{ExportPhotosTo(folder)} photos exported.");
                }
            }
            catch (Exception ex)
            {
                ex.Log("Cannot export the photos").DisplaySorry();
            }
        }

        private void OpenCustomAttributes()
        {
            if (new CustomAttributeDialog { Owner = Application.Current.MainWindow }.ShowDialog() == true)
            {
                // Reloads only when the dialog returns true, which also resets the selected search
                // attribute to the first one.
                LoadSearchAttributes();
            }
        }

        private void SelectContainers()
        {
            try
            {
                var dialog = new SelectContainerDialog(GetConnection()) { Owner = Application.Current.MainWindow };
                // Setup runs before ShowDialog so the dialog loads the containers with this
                // connection; its errors reach the catch below.
                dialog.Setup();
                if (dialog.ShowDialog() == true)
                {
                    // Replaces the scope for every later search and import; cancelling keeps the
                    // previous choice.
                    searchLocations = dialog.SelectedLocations;
                }
            }
            catch (Exception ex)
            {
                ex.Log("Cannot load the containers").DisplaySorry();
            }
        }

        private void ActivateProVersion()
        {
            var productKeyWindow = new ProductKeyWindow(false) { Owner = Application.Current.MainWindow };
            if (productKeyWindow.ShowDialog() == true)
            {
                Activate(productKeyWindow.ProductKey);
            }
        }

        /// <summary>
        /// The vendor's version file holds the version on its first line and the change log below.
        /// </summary>
        private void CheckForUpdates()
        {
            try
            {
                string versionFile;
                using (var client = new WebClient())
                {
                    versionFile = client.DownloadString(VendorServer + "version");
                }
                // Split at the first line break only. Example: "2.1.0\nFixed export" gives Version
                // 2.1.0 and Changelog Fixed export.
                string[] lines = versionFile.Split(new[] { '\n' }, 2);
                var newVersion = new NewVersionInfo { Version = lines[0].Trim(), Changelog = lines.Length > 1 ? lines[1].Trim() : string.Empty };
                if (new Version(newVersion.Version) > Assembly.GetExecutingAssembly().GetName().Version)
                {
                    new UpdateWindow(newVersion) { Owner = Application.Current.MainWindow }.ShowDialog();
                }
                else
                {
                    MessageBox.Show("AD Photo Editor is up to date.");
                }
            }
            catch (Exception ex)
            {
                ex.Log("Cannot check for updates").DisplaySorry();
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
                // Cancelling or choosing the free version leaves IsProVersion false, so the
                // program runs as the free version.
                if (productKeyWindow.ShowDialog() == true && !productKeyWindow.FreeVersion)
                {
                    Activate(productKeyWindow.ProductKey);
                }
            }
            else
            {
                // Every later start sends the stored key to the server again; a refusal or a
                // network error leaves the free version.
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
                    // Key and user ID are escaped, so characters like & or = cannot break the
                    // query string.
                    string answer = client.DownloadString(VendorServer + "activate?key=" + Uri.EscapeDataString(productKey)
                                                          + "&id=" + Uri.EscapeDataString(Options.UserID));
                    // Only the answer true, in any case and with surrounding white space, counts
                    // as accepted; anything else throws and is handled below.
                    if (!answer.Trim().Equals("true", StringComparison.OrdinalIgnoreCase))
                    {
                        throw new InvalidOperationException("The licence service refused the product key.");
                    }
                }
                // Stored only after the server accepts, so a refused key never replaces the stored
                // one.
                Options.ProductKey = productKey;
                IsProVersion = true;
            }
            catch (Exception ex)
            {
                // Logged without DisplaySorry; the message below replaces the error dialog, and
                // IsProVersion keeps its previous value.
                ex.Log("Cannot activate the product key");
                MessageBox.Show("The product key could not be activated. AD Photo Editor runs as the free version.");
            }
        }
    }
}
