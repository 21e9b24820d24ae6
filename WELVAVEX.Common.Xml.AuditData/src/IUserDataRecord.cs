using System;
using System.Xml.Serialization;

namespace WELVAVEX.Common.Xml.AuditData
{
    //
    // Summary:
    //     User Audit data record interface definition
    public interface IUserDataRecord : IAuditDataRecord
    {
        //
        // Summary:
        //     Gets or sets the user's surname
        string Name { get; set; }

        //
        // Summary:
        //     Gets or sets the user's first name
        string FirstName { get; set; }

        //
        // Summary:
        //     Gets or sets the user's last name
        string LastName { get; set; }

        //
        // Summary:
        //     Gets or sets the Distinguished name of the user in Active Directory
        string DistinguishedName { get; set; }

        //
        // Summary:
        //     Gets or sets the Country of Use of the user
        string CountryOfUse { get; set; }

        //
        // Summary:
        //     Gets or sets the employee Id of the user
        string EmployeeId { get; set; }

        //
        // Summary:
        //     Gets or sets the users company
        string Company { get; set; }

        //
        // Summary:
        //     Gets or sets the users department
        string Department { get; set; }

        //
        // Summary:
        //     Gets or sets the users manager
        string Manager { get; set; }

        //
        // Summary:
        //     Gets or sets the users job title (position)
        string JobTitle { get; set; }

        //
        // Summary:
        //     Gets or sets the users email address
        string EmailAddress { get; set; }

        //
        // Summary:
        //     Gets or sets the users telephone number
        string TelephoneNumber { get; set; }

        //
        // Summary:
        //     Gets or sets the users address Line 1
        string Address1 { get; set; }

        //
        // Summary:
        //     Gets or sets the users address Line 2
        string Address2 { get; set; }

        //
        // Summary:
        //     Gets or sets the users address Line 3 / City
        string City { get; set; }

        //
        // Summary:
        //     Gets or sets the users PostCode
        string PostCode { get; set; }

        //
        // Summary:
        //     Gets or sets the active account name of the user
        string Accounts { get; set; }

        //
        // Summary:
        //     Gets or sets the date this user was last seen
        DateTime? LastSeenDate { get; set; }

        //
        // Summary:
        //     Gets or sets the Location of the asset
        string AssetLocation { get; set; }

        //
        // Summary:
        //     Gets or sets a user intput field for collected asset information.
        string UserSpec1 { get; set; }

        //
        // Summary:
        //     Gets or sets a user intput field for collected asset information.
        string UserSpec2 { get; set; }

        //
        // Summary:
        //     Gets or sets a user intput field for collected asset information.
        string UserSpec3 { get; set; }

        //
        // Summary:
        //     Gets or sets a user intput field for collected asset information.
        string UserSpec4 { get; set; }

        //
        // Summary:
        //     Gets or sets the office of the user.
        string Office { get; set; }

        //
        // Summary:
        //     Gets or sets a value indicating whether the user account has Admin permissions
        bool? IsAdmin { get; set; }

        //
        // Summary:
        //     Gets or sets a value indicating whether the user account is disabled
        bool? IsDisabled { get; set; }
    }
}
