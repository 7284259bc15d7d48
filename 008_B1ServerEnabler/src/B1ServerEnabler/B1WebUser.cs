/*
 * Holds one web user's account data as a plain mutable object. Each property reads and writes its
 * field directly, with no validation, change tracking or derived values. The class is internal, so
 * only this assembly creates or fills it.
 */
#region REQUIRED NAMESPACES

using System;

#endregion

namespace B1ServerEnabler
{
    internal class B1WebUser
    {
        private int b1ID;
        private string username;
        private string displayName;
        private bool isActive;
        private string temporaryPassword;
        private string passwordHash;
        private string cardcode;
        private bool isAccountLocked;
        private string answer;
        private string question;
        /// <summary>
        /// Nullable, so an unset count stays distinct from zero.
        /// </summary>
        private int? failedLoginAttempts;
        private string lockoutPeriod;
        private DateTime? expiryDate;
        /// <summary>
        /// Starts as an empty string rather than null, so a new instance's UserRoles is never null
        /// unless it is set to null.
        /// </summary>
        private string userRoles = string.Empty;

        /// <summary>
        /// Leaves every field at its default: null strings and nullables, zero ID, false flags and
        /// the empty roles string.
        /// </summary>
        public B1WebUser()
        {
        }

        public string Question
        {
            get { return this.question; }
            set { this.question = value; }
        }

        public string Answer
        {
            get { return this.answer; }
            set { this.answer = value; }
        }

        public int B1ID
        {
            get { return this.b1ID; }
            set { this.b1ID = value; }
        }

        public string Cardcode
        {
            get { return this.cardcode; }
            set { this.cardcode = value; }
        }

        public string UserRoles
        {
            get { return this.userRoles; }
            set { this.userRoles = value; }
        }

        /// <summary>
        /// The only auto-implemented property; it has no backing field among the fields above and
        /// starts as null.
        /// </summary>
        public string NamedUserLicenses { get; set; }

        public string Username
        {
            get { return this.username; }
            set { this.username = value; }
        }

        public string DisplayName
        {
            get { return this.displayName; }
            set { this.displayName = value; }
        }

        public bool IsActive
        {
            get { return this.isActive; }
            set { this.isActive = value; }
        }

        public string TemporaryPassword
        {
            get { return this.temporaryPassword; }
            set { this.temporaryPassword = value; }
        }

        public string PasswordHash
        {
            get { return this.passwordHash; }
            set { this.passwordHash = value; }
        }

        public bool IsAccountLocked
        {
            get { return this.isAccountLocked; }
            set { this.isAccountLocked = value; }
        }

        public int? FailedLoginAttempts
        {
            get { return this.failedLoginAttempts; }
            set { this.failedLoginAttempts = value; }
        }

        public string LockoutPeriod
        {
            get { return this.lockoutPeriod; }
            set { this.lockoutPeriod = value; }
        }

        public DateTime? ExpiryDate
        {
            get { return this.expiryDate; }
            set { this.expiryDate = value; }
        }
    }
}
