/*
 * Checks model behaviour that bindings rely on: Account's derived HasPhoto flag and its change
 * notice, LocationItem's escaped distinguished name and check event, SearchAttribute naming, and
 * enum descriptions for binding.
 */
using ADPhotoEditor.Model;
using ADPhotoEditor.Utils;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace ADPhotoEditor.Tests
{
    public class ModelTests
    {
        [Fact]
        public void HasPhotoFollowsImageSizeAndIsAnnounced()
        {
            var account = new Account { ImageBytes = new byte[] { 1 } };
            var changed = new List<string>();
            account.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // HasPhoto stays false while ImageSize is unset, even though bytes are present, and
            // turns true once ImageSize is 0.5.
            Assert.False(account.HasPhoto);
            account.ImageSize = 0.5;

            Assert.True(account.HasPhoto);
            Assert.Contains(Account.HasPhotoPropertyName, changed);
        }

        [Fact]
        public void LocationItemEscapesSlashesAndReportsEveryCheck()
        {
            var item = new LocationItem("A/B", "OU=A/B,DC=corp,DC=example");
            int checks = 0;
            item.IsCheckedChanged += (s, e) => checks++;

            item.IsChecked = true;
            // Setting the same value twice still raises IsCheckedChanged twice.
            item.IsChecked = true;

            // The slash inside the OU name is escaped with a backslash, while RawDistinguishedName
            // keeps the string exactly as passed.
            Assert.Equal(@"OU=A\/B,DC=corp,DC=example", item.DistinguishedName);
            Assert.Equal("OU=A/B,DC=corp,DC=example", item.RawDistinguishedName);
            Assert.Equal(2, checks);
        }

        [Fact]
        public void SearchAttributesNameTheLdapAttributeAndShowTheirDescription()
        {
            var builtIn = new SearchAttribute(SearchAttribute.BuiltInAttributes.sAMAccountName);
            var custom = new SearchAttribute("department");

            Assert.Equal("sAMAccountName", builtIn.AttributeName);
            Assert.Equal("Username (sAMAccountName)", builtIn.ToString());
            Assert.True(builtIn.IsBuiltInAttribute);
            Assert.Equal("department", custom.ToString());
            Assert.False(custom.IsBuiltInAttribute);
        }

        [Fact]
        public void EnumDescriptionsFallBackToTheMemberName()
        {
            // ProvideValue takes a null service provider here and yields EnumMember items that
            // carry both a Description and a Value.
            var members = (EnumBindingSourceExtension.EnumMember[])new EnumBindingSourceExtension(typeof(PhotoOptions)).ProvideValue(null);

            Assert.Equal(new[] { "All accounts", "Only with a photo", "Only without photo" }, members.Select(m => m.Description));
            Assert.Equal(PhotoOptions.WithPhoto, members[1].Value);
            // AppMode.Search reads back as its plain member name.
            Assert.Equal("Search", AppMode.Search.GetDescription());
        }
    }
}
