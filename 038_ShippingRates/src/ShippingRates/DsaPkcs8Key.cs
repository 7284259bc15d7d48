/*
 * Reads a DSA public key with Dr: Prime, SubPrime and Generator come from a parameter block and
 * PublicValue from the following element, so BuildDsaKeys builds only public Parameters.
 */
using System;
using nsoftware.InShip;

namespace ShippingRates{

internal sealed class DsaPkcs8Key : DsaKeyBase {
  internal DsaPkcs8Key(byte[] data, string provider) {
    try {
      Dr reader = new Dr(data);
      Dr parameterReader = reader;
      byte[] value = null;

      /* Check if the password was incorrect when decoding. */
      try {
        // If the outer structure cannot be opened or its first element cannot be read,
        // EngineException 280 is thrown.
        reader.a();
        value = reader.C();
      } catch (Exception) {
        string message = "Error decoding key: password was incorrect.";
        throw new EngineException(280, message);
      }

      // When g() has the 16 bit set, the first element is parsed on its own: a string is read and
      // skipped, and its second element becomes the reader for the DSA parameters.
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

      // With both low bits set, the first byte of the element is dropped and the rest is parsed
      // again, so the public value is read from inside that wrapper.
      if ((reader.g() & 3) == 3) {
        int unusedBits = value[0];
        reader = new Dr(HttpHelper.y(value, 1, value.Length - 1));
        value = reader.C();
      }

      if ((reader.g() & 2) != 2) {
        string message = "Unknown ASN.1 format for DSA key.";
        throw new EngineException(280, message);
      }

      PublicValue = new AD(1, value);
    } catch (Exception) {
      string message = "Error decoding key: password was incorrect.";
      throw new EngineException(280, message);
    }


    BuildDsaKeys(provider);
  }
}
}
