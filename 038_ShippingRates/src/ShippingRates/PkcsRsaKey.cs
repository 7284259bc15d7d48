using System;
using nsoftware.InShip;

namespace ShippingRates{
/* Converts an unencrypted PEM object to an RSA object. */
internal sealed class PkcsRsaKey : RsaKeyBase {
  /* Internal constructor to decode a generic PEM header. */
  public PkcsRsaKey(byte[] data, string provider) {
    Dr reader = new Dr(data);
    byte[] value = null;

    /* Check if the password was incorrect when decoding. */
    string message;

    try {
      reader.a();
      value = reader.C();
    } catch (Exception) {
      message = "Error decoding key: password was incorrect.";
      throw new EngineException(280, message);
    }

    if ((reader.g() & 16) == 16) {
      Dr algorithmReader = new Dr(value);
      string algorithmOid = algorithmReader.B();
      algorithmReader.WL();
      value = reader.C();
    }

    // Tag bits 3 mark a BIT STRING; its first byte is the unused-bits count and is dropped before
    // parsing the inner SEQUENCE.
    if ((reader.g() & 3) == 3) {
      int unusedBits = value[0];
      reader = new Dr(HttpHelper.y(value, 1, value.Length - 1));
      reader.a();

      value = reader.C();
    }

    if ((reader.g() & 2) != 2) {
      message = "Unknown ASN.1 format for RSA key.";
      throw new EngineException(280, message);
    }

    /* Catch the case where the wrong password was used. */
    try {
      Modulus = new AD(1, value);
      PublicExponent = new AD(1, reader.C());
    } catch (Exception) {
      message = "Error decoding key: password was incorrect.";
      throw new EngineException(280, message);
    }

    BuildRsaKeys(provider);
  }
}

}
