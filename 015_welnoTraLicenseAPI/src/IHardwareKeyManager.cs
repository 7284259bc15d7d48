/*
 * Contract for building a hardware key and checking it against another value.
 */
namespace welnoTra.LicenseAPI
{
    public interface IHardwareKeyManager
    {
        string Key { get; set; }
        void GenerateHardwareKey(object key);
        bool VerifyKey(object serverKey);
    }
}
