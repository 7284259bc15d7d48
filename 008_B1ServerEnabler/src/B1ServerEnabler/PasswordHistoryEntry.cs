/*
 * Mutable value type grouping three strings: Code, CreateDate and PasswordHash.
 */
namespace B1ServerEnabler
{
    public struct PasswordHistoryEntry
    {
        public string Code { get; set; }

        public string CreateDate { get; set; }

        public string PasswordHash { get; set; }
    }
}
