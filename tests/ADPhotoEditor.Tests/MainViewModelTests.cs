/*
 * Exercises MainViewModel without a window or a domain: the search attribute list, the LDAP filter
 * string, the Connection built from saved Options, the import list read from a folder, and photo
 * export to disk. RegistryTest clears the settings key around each test, so any Options value a
 * test does not set reads as its default.
 */
using ADPhotoEditor.Model;
using ADPhotoEditor.Utils;
using ADPhotoEditor.ViewModel;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace ADPhotoEditor.Tests
{
    /// <summary>
    /// What the main window's search rests on, without a window and without a domain.
    /// </summary>
    public class MainViewModelTests : RegistryTest
    {
        [Fact]
        public void SearchAttributesAreTheBuiltInOnesThenTheCustomOnes()
        {
            // Comma-separated custom attributes come after the five built-in ones, in the order
            // given.
            Options.CustomADAttributes = "department,title";

            var main = new MainViewModel();

            Assert.Equal(new[] { "cn", "sAMAccountName", "anr", "mail", "employeeID", "department", "title" },
                         main.SearchAttributes.Select(a => a.AttributeName));
            Assert.Same(main.SearchAttributes[0], main.SelectedSearchAttribute);
        }

        [Fact]
        public void FilterJoinsAccountTypeValueAndPhotoOption()
        {
            var main = new MainViewModel();
            // Index 1 is sAMAccountName, as the first test shows.
            main.SelectedSearchAttribute = main.SearchAttributes[1];
            main.SelectedPhotoAttribute = PhotoADAttribute.jpegPhoto;

            // The filter nests up to three parts in one AND: the account-type clause,
            // attribute=value, and the photo clause. Here (jpegPhoto=*) keeps only accounts that
            // have that attribute set.
            Assert.Equal("(&(&(objectCategory=person)(objectClass=user))(sAMAccountName=jo*)(jpegPhoto=*))",
                         main.BuildFilter("jo*", PhotoOptions.WithPhoto));

            main.SelectedAccountType = AccountType.Contacts;
            main.SelectedPhotoAttribute = PhotoADAttribute.thumbnailPhoto;

            // An empty or null value drops the attribute clause, WithoutPhoto negates the presence
            // test, and All adds no photo clause, which leaves just the account type.
            Assert.Equal("(&(objectClass=contact)(!(thumbnailPhoto=*)))", main.BuildFilter("", PhotoOptions.WithoutPhoto));
            Assert.Equal("(&(objectClass=contact))", main.BuildFilter(null, PhotoOptions.All));
        }

        [Fact]
        public void ConnectionComesFromTheSavedSettings()
        {
            Options.UseCurrentDomain = false;
            Options.CustomDomain = "corp.example";
            Options.UseCurrentUser = false;
            Options.UseCredentialManager = false;
            Options.AlternativeUsername = "admin";
            Options.AlternativePassword = "Secret1!";

            var connection = new MainViewModel().GetConnection();

            Assert.False(connection.UseCurrentDomain);
            Assert.Equal("corp.example", connection.DomainName);
            Assert.False(connection.UseCurrentCredentials);
            Assert.Equal("admin", connection.Username);
            Assert.Equal("Secret1!", connection.Password);
        }

        [Fact]
        public void CurrentUserConnectionCarriesNoStoredCredentials()
        {
            // UseCurrentUser keeps its default of true, so the stored username is not passed on
            // and Username comes back empty.
            Options.AlternativeUsername = "admin";
            Options.UseCredentialManager = false;

            var connection = new MainViewModel().GetConnection();

            Assert.True(connection.UseCurrentCredentials);
            Assert.Equal(string.Empty, connection.Username);
        }
    
        [Fact]
        public void ImportListHoldsThePhotoFilesLinkedByName()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                // The files hold a single character rather than image data, so the list is built
                // from extensions alone. The .JPEG entry shows that matching ignores case, and
                // notes.txt is left out.
                foreach (var name in new[] { "jdoe.jpg", "asmith.JPEG", "bjones.png", "notes.txt" })
                {
                    File.WriteAllText(Path.Combine(folder, name), "x");
                }

                // Sorted so the assertions do not depend on the order GetImportList returns.
                // LinkName is the file name without its extension.
                var items = MainViewModel.GetImportList(folder).OrderBy(i => i.LinkName).ToList();

                Assert.Equal(new[] { "asmith", "bjones", "jdoe" }, items.Select(i => i.LinkName));
                Assert.Equal("asmith.JPEG", items[0].FileName);
                Assert.Equal(Path.Combine(folder, "asmith.JPEG"), items[0].FullFileName);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ExportWritesThePhotosOfTheAccountsThatHaveOne()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                var main = new MainViewModel();
                // HasPhoto follows ImageSize rather than ImageBytes, so both are set here to mark
                // this account as having a photo.
                main.Accounts.Add(new Account { Name = "John Doe", ImageBytes = new byte[] { 1, 2, 3 }, ImageSize = 0.003 });
                main.Accounts.Add(new Account { Name = "No Photo" });

                // Only the account with a photo is written, as Name plus .jpg, and the return
                // value counts the files written.
                Assert.Equal(1, main.ExportPhotosTo(folder));
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(folder, "John Doe.jpg")));
                Assert.Single(Directory.GetFiles(folder));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
