using System;
using nsoftware.InShip;

namespace ShippingRates{
/* Converts an unencrypted PEM object to an RSA object. */
internal sealed class EncryptedRsaKey : RsaKeyBase {
  /* Internal constructor to decode a generic PEM header. */
  public EncryptedRsaKey(byte[] data, string provider) {
    Dr reader = new Dr(data);
    int version;

    /* Check if the password was incorrect when decoding. */
    string message;
    
    try {
      reader.a();
      version = reader.U();
    } catch (Exception) {
      message = "Error decoding key: password was incorrect.";
      throw new EngineException(280, message);
    }

    byte[] value = reader.C();

    // Tag bit 16 marks a wrapping SEQUENCE with an algorithm identifier; its contents are skipped
    // and the next element is read.
    if ((reader.g() & 16) == 16) {
      Dr algorithmReader = new Dr(value);
      string algorithmOid = algorithmReader.B();
      algorithmReader.WL();
      value = reader.C();

      // Tag bit 4 marks an OCTET STRING holding the inner key SEQUENCE, which is opened and its
      // version skipped.
      if ((reader.g() & 4) == 4) {
        reader = new Dr(value);
        reader.a();
        int innerVersion = reader.U();
        value = reader.C();
      }
    }

    // After unwrapping, the first key field must be an INTEGER (tag bit 2), or the format is
    // rejected.
    if ((reader.g() & 2) != 2) {
      message = "Unknown ASN.1 format for RSA key.";
      throw new EngineException(280, message);
    }

    /* Catch the case where the wrong password was used. */
    try {
      Modulus = new AD(1, value);
      PublicExponent = new AD(1, reader.C());
      PrivateExponent = new AD(1, reader.C());
      Prime1 = new AD(1, reader.C());
      Prime2 = new AD(1, reader.C());
      Exponent1 = new AD(1, reader.C());
      Exponent2 = new AD(1, reader.C());
      Coefficient = new AD(1, reader.C());
    } catch (Exception) {
      message = "Error decoding key: password was incorrect.";
      throw new EngineException(280, message);
    }

    /* Create the key. */
    BuildRsaKeys(provider);
  }
}

}
