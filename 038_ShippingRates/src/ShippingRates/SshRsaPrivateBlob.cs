using System;
using nsoftware.InShip;

namespace ShippingRates{
/* Converts an unencrypted PEM object to an RSA object. */
internal sealed class SshRsaPrivateBlob : RsaKeyBase {
  /* Internal constructor to decode a unencrypted OpenSSH
   * standard PEM header. */
  public SshRsaPrivateBlob(At publicReader, At privateReader, string provider) {
    // dP and dQ are absent here; BuildRsaKeys derives them from d and the primes.
    try {
      PublicExponent = new AD(1, publicReader.k());
      Modulus = new AD(1, publicReader.k());
      PrivateExponent = new AD(1, privateReader.k());
      Prime1 = new AD(1, privateReader.k());
      Prime2 = new AD(1, privateReader.k());
      Coefficient = new AD(1, privateReader.k());
    } catch (Exception) {
      string message = "Error decoding key: password was incorrect.";
      throw new EngineException(280, message);
    }

    BuildRsaKeys(provider);
  }
}

}
