using System;
using nsoftware.InShip;

namespace ShippingRates{
/* Converts an unencrypted PEM object to an DSA object. */
internal sealed class SshDsaPrivateBlob : DsaKeyBase {
  /* Internal constructor to decode a unencrypted OpenSSH
   * standard PEM header. */
  public SshDsaPrivateBlob(At publicReader, At privateReader, string provider) {
    /* Catch the case where the wrong password was used. */
    try {
      // p, q, g and y come from the public blob, x from the private one.
      Prime = new AD(1, publicReader.k());
      SubPrime = new AD(1, publicReader.k());
      Generator = new AD(1, publicReader.k());
      PublicValue = new AD(1, publicReader.k());
      PrivateValue = new AD(1, privateReader.k());
    } catch (Exception) {
      string message = "Error decoding key: password was incorrect.";
      throw new EngineException(280, message);
    }

    BuildDsaKeys(provider);
  }
}
}
