/*
 * Lets the user pick Active Directory containers from a tree that is filled lazily, one level per
 * expansion. Setup must run first: it adds the domain root and records a domain controller name
 * that every later LDAP bind uses. Expanding a node triggers TreeViewAdv_LoadOnDemand, which finds
 * the matching item and queries its direct child containers. Each created item reports checkbox
 * changes to UpdateSelectedLocations, which rebuilds SelectedLocations from the whole tree. OK
 * keeps that selection for the caller, while Cancel empties it.
 */
using ADPhotoEditor.Model;
using ADPhotoEditor.Utils;
using GalaSoft.MvvmLight.CommandWpf;
using Syncfusion.Windows.Tools.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Windows;
using System.Windows.Input;

namespace ADPhotoEditor.View
{
    /// <summary>
    /// Interaction logic for SelectContainerDialog.xaml
    /// </summary>
    public partial class SelectContainerDialog : Window
    {
        /// <summary>
        /// When null, Setup uses the current domain and LoadChilds binds without explicit
        /// credentials.
        /// </summary>
        private ADPhotoEditor.Model.Connection connection;

        public ICommand OkCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        public ObservableCollection<LocationItem> LocationItems { get; set; } = new ObservableCollection<LocationItem>();

        public ObservableCollection<LocationItem> SelectedLocations { get; set; } = new ObservableCollection<LocationItem>();
        /// <summary>
        /// Stays empty until Setup runs, so LoadChilds is only meaningful after Setup.
        /// </summary>
        private string domainControllerName = String.Empty;

        public SelectContainerDialog(ADPhotoEditor.Model.Connection con)
        {
            InitializeComponent();
            this.DataContext = this;
            this.OkCommand = new RelayCommand(this.OK);
            this.CancelCommand = new RelayCommand(this.Cancel);
            this.connection = con;
        }

        /// <summary>
        /// Adds the single root item, named after the domain and carrying the domain's
        /// distinguished name. The using blocks dispose the domain, controller and entry once the
        /// name and DN are read.
        /// </summary>
        public void Setup()
        {
            Domain domain = null;
            if (this.connection == null)
            {
                domain = Domain.GetCurrentDomain();
            }
            else
            {
                domain = Domain.GetDomain(this.connection.GetContext());
            }
            using (domain)
            using (var domainController = domain.FindDomainController())
            using (var entry = domain.GetDirectoryEntry())
            {
                this.domainControllerName = domainController.Name;
                LocationItems.Add(CreateLocationItem(domain.Name, Convert.ToString(entry.Properties["distinguishedName"].Value), true));
            }
        }

        /// <summary>
        /// Every item, root or child, is subscribed here, so checking any node in the tree
        /// refreshes the selection.
        /// </summary>
        private LocationItem CreateLocationItem(string name, string dn, bool isRoot = false)
        {
            LocationItem item = new LocationItem(name, dn);
            item.IsCheckedChanged += UpdateSelectedLocations;
            return item;
        }

        /// <summary>
        /// Replaces the item's children with one directory level under it. Clearing first means a
        /// repeated load does not duplicate nodes.
        /// </summary>
        private void LoadChilds(LocationItem locationItem)
        {
            locationItem.ChildLocations.Clear();
            // Binding to the recorded controller keeps every query on the same server that Setup
            // found.
            using (var entry = new DirectoryEntry($"LDAP://{this.domainControllerName}/{locationItem.DistinguishedName}"))
            {
                entry.AuthenticationType = AuthenticationTypes.Secure;
                // Explicit credentials are set only when a connection with a non-blank username
                // exists.
                if (this.connection != null && !string.IsNullOrWhiteSpace(this.connection.Username))
                {
                    entry.Username = connection.Username;
                    entry.Password = connection.Password;
                }
                using (var searcher = new DirectorySearcher(entry))
                {
                    searcher.PageSize = 1000;
                    searcher.CacheResults = false;
                    searcher.SearchScope = SearchScope.OneLevel;
                    searcher.PropertiesToLoad.AddRange(new string[] { "name", "distinguishedName", "objectClass" });
                    // Matches containers, organizational units and the builtin container, but
                    // drops objects that are also group policy containers.
                    string objectFilter = "(&(|(objectClass=container)(objectClass=organizationalUnit)(objectClass=builtinDomain))(!objectClass=groupPolicyContainer))";
                    searcher.Filter = objectFilter;

                    using (var result = searcher.FindAll())
                    {
                        if (result != null)
                        {
                            foreach (SearchResult sr in result)
                            {
                                // Results without a distinguished name are skipped, since the DN
                                // is what later loads that node's children.
                                if (sr.Properties.Contains("distinguishedName"))
                                {
                                    string cnName = string.Empty;
                                    if (sr.Properties.Contains("name"))
                                    {
                                        cnName = Convert.ToString(sr.Properties["name"][0]);
                                    }
                                    else
                                    {
                                        // Falls back to the first RDN value, for example
                                        // "OU=Sales,DC=corp,DC=local" gives "Sales".
                                        cnName = GetName(Convert.ToString(sr.Properties["distinguishedName"][0]));
                                    }
                                    locationItem.ChildLocations.Add(CreateLocationItem(cnName, Convert.ToString(sr.Properties["distinguishedName"][0]), false));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the value of the first RDN, or the full DN unchanged if parsing throws.
        /// </summary>
        private string GetName(string nameDN)
        {
            if (string.IsNullOrEmpty(nameDN))
            {
                return string.Empty;
            }
            string name = nameDN;
            try
            {
                // The escaped comma is kept in the value, so "CN=Smith\, J,OU=X" yields "Smith\,
                // J".
                List<string> parts = GetParts(nameDN);
                name = parts[0].Remove(0, parts[0].IndexOf('=') + 1);
            }
            catch (Exception ex)
            {
                Utils.ExceptionHelperLog.Log(ex, $"Error parsing DN {nameDN}");
            }
            return name;
        }

        /// <summary>
        /// Splits a DN on commas that are not preceded by a backslash.
        /// </summary>
        private static List<string> GetParts(string dn)
        {
            List<string> parts = new List<string>();
            int currentIndex = 0;
            // The trailing comma lets the loop emit the last component, for example "OU=A,DC=b"
            // gives "OU=A" and "DC=b".
            dn += ",";
            for (int i = 0; i < dn.Length; ++i)
            {
                if (dn[i] == ',' && dn[i - 1] != '\\')
                {
                    parts.Add(dn.Substring(currentIndex, i - currentIndex));
                    currentIndex = i + 1;
                }
            }
            return parts;
        }

        private void Cancel()
        {
            // The selection is cleared so a cancelled dialog hands back no locations.
            this.SelectedLocations.Clear();
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Rebuilds rather than patching, so the list always mirrors the current check state of
        /// every node.
        /// </summary>
        private void UpdateSelectedLocations(object sender, EventArgs e)
        {
            SelectedLocations.Clear();
            UpdateSelectedLocations(LocationItems);
        }

        /// <summary>
        /// Depth-first, parent before children, and a checked parent and a checked child both
        /// appear.
        /// </summary>
        private void UpdateSelectedLocations(ObservableCollection<LocationItem> locationItems)
        {
            foreach (LocationItem item in locationItems)
            {
                if (item.IsChecked)
                {
                    SelectedLocations.Add(item);
                }
                if (item.ChildLocations.Count > 0)
                {
                    UpdateSelectedLocations(item.ChildLocations);
                }
            }
        }

        private void OK()
        {
            this.DialogResult = true;
            this.Close();
        }

        private void TreeViewAdv_LoadOnDemand(object sender, LoadonDemandEventArgs args)
        {
            // The node is found below only by its IsSelected flag, so the expanding item is
            // selected first.
            args.TreeViewItem.IsSelected = true;
            Logger.WriteDebugLog($"TreeViewAdv_LoadOnDemand");
            var selectedItem = GetSelectedItem(LocationItems);
            if (selectedItem != null)
            {
                Logger.WriteDebugLog($"Found selectedItem!");
                LoadChilds(selectedItem);
                // Clearing the flag stops the same node from being queried again on the next
                // expansion.
                selectedItem.IsLoadOnDemand = false;
            }
            else
            {
                Logger.WriteDebugLog($"Could not find selectedItem!");
            }
        }

        /// <summary>
        /// Returns the first selected item in depth-first order, or null when none is selected.
        /// </summary>
        private LocationItem GetSelectedItem(ObservableCollection<LocationItem> locationItems)
        {
            foreach (LocationItem item in locationItems)
            {
                if (item.IsSelected)
                {
                    return item;
                }
                if (item.ChildLocations.Count > 0)
                {
                    var selected = GetSelectedItem(item.ChildLocations);
                    if (selected != null)
                    {
                        return selected;
                    }
                }
            }
            return null;
        }
    }
}
