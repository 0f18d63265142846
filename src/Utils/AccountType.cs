/*
 * Account kinds, each with display text in a Description attribute.
 */
using System.ComponentModel;

namespace ADPhotoEditor.Utils
{
    public enum AccountType
    {
        [Description("Users")]
        Users = 1,

        [Description("Contacts")]
        Contacts = 2,        
    }
}
