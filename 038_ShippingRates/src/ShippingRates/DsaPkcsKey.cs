/*
 * Reads a DSA private key with Dr. After a version number, the domain parameters are read either
 * directly or from inside a nested element. The private value comes next, and the public value may
 * come before it. If the public value is missing, BuildDsaKeys derives it.
 */
using System;
using nsoftware.InShip;

namespace ShippingRates{
/* Converts an unencrypted PEM object to an DSA object. */
internal sealed class DsaPkcsKey : DsaKeyBase {
  /* Internal constructor to decode a generic PEM header. */
  internal DsaPkcsKey(byte[] data, string provider) {
    try {
      Dr reader = new Dr(data);
      Dr parameterReader = reader;
      int version;

      /* Check if the password was incorrect when decoding. */
      try {
        reader.a();
        version = reader.U();
      } catch (Exception) {
        string message = "Error decoding key: password was incorrect.";
        throw new EngineException(280, message);
      }

      byte[] value = reader.C();

      // When g() has the 16 bit set, the nested element is opened: a string is read and skipped,
      // and its second element supplies the prime, subprime and generator.
      if ((reader.g() & 16) == 16) {
        Dr algorithmReader = new Dr(value);
        string algorithmOid = algorithmReader.B();
        parameterReader = new Dr(algorithmReader.C());
        value = parameterReader.C();
      }

      if ((parameterReader.g() & 2) != 2) {
        string message = "Unknown ASN.1 format for DSA key.";
        throw new EngineException(280, message);
      }

      Prime = new AD(1, value);
      SubPrime = new AD(1, parameterReader.C());
      Generator = new AD(1, parameterReader.C());

      value = reader.C();

      // With the 4 bit set, the element's content is read again as its own structure, which
      // removes one level of wrapping before the integer check.
      if ((reader.g() & 4) == 4) {
        reader = new Dr(value);
        value = reader.C();
      }

      if ((reader.g() & 2) != 2) {
        string message = "Unknown ASN.1 format for DSA key.";
        throw new EngineException(280, message);
      }

      // When reader.E() returns true, the current integer is stored as PublicValue and the next
      // one as PrivateValue. Otherwise the single integer becomes PrivateValue, and BuildDsaKeys
      // computes the public value.
      if (reader.E()) {
        PublicValue = new AD(1, value);
        value = reader.C();

        if ((reader.g() & 2) != 2) {
          string message = "Unknown ASN.1 format for DSA key.";
          throw new EngineException(280, message);
        }
      }

      PrivateValue = new AD(1, value);
    } catch (Exception) {
      string message = "Error decoding key: password was incorrect.";
      throw new EngineException(280, message);
    }

    /* Create the key. */
    BuildDsaKeys(provider);
  }
}

}
