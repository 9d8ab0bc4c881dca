/*
 * Holds a user's profile, which the data service returns and the settings service stores as the
 * current user, with nested objects for the language and for settings such as hotline numbers. The
 * JWT token is part of the profile, so saving or serializing the profile carries the token along
 * with it.
 */
using System;

namespace DalreZa.Contracts.Models
{
    public class UserProfile
    {
        public bool Active { get; set; }

        public Guid Id { get; set; }

        public Guid UserId { get; set; }

        public string UserNo { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        /// <summary>
        /// Name is its own field; nothing here derives it from FirstName and LastName.
        /// </summary>
        public string Name { get; set; }

        public string Email { get; set; }

        public Guid LocationId { get; set; }

        public string LocationText { get; set; }

        public Guid BusinessUnitId { get; set; }

        public Guid LineOfBusinessId { get; set; }

        public LanguageObject Language { get; set; }

        public string SupervisorName { get; set; }

        public string SupervisorPhoneNo { get; set; }

        public Settings Settings { get; set; }

        public string JwtToken { get; set; }
    }

    public class Settings
    {
        public string HotLineNo { get; set; }

        public string GlobalVpNo { get; set; }
    }

    /// <summary>
    /// Wraps only an email address.
    /// </summary>
    public class UserData
    {
        public string EmailAddress { get; set; }
    }

    public class LanguageObject
    {
        public string Value { get; set; }

        public string Caption { get; set; }
    }
}
