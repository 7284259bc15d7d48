using System;
using nsoftware.InShip;

namespace ShippingRates{
/* Converts an unencrypted PEM object to an RSA object. */
internal sealed class SshRsaPublicKey : RsaKeyBase {
  /* Internal constructor to decode a unencrypted standard PEM
   * header. */
  public SshRsaPublicKey(At reader, string provider) {
    // Exponent comes before modulus in this blob; swapping the reads would build a wrong key.
    try {
      PublicExponent = new AD(1, reader.k());
      Modulus = new AD(1, reader.k());
    } catch (Exception) {
      string message = "Error decoding key: password was incorrect.";
      throw new EngineException(280, message);
    }

    BuildRsaKeys(provider);
  }
}
}
