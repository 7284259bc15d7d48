using System;
using nsoftware.InShip;

namespace ShippingRates{
/* Converts an unencrypted PEM object to an DSA object. */
internal sealed class SshDsaPublicKey : DsaKeyBase {
  /* Internal constructor to decode a unencrypted standard PEM
   * header. */
  public SshDsaPublicKey(At reader, string provider) {

    /* Catch the case where the wrong password was used. */
    try {
      // Order is p, q, g, y; no private value is read, so only a public key results.
      Prime = new AD(1, reader.k());
      SubPrime = new AD(1, reader.k());
      Generator = new AD(1, reader.k());
      PublicValue = new AD(1, reader.k());
    } catch (Exception) {
      string message = "Error decoding key: password was incorrect.";
      throw new EngineException(280, message);
    }

    BuildDsaKeys(provider);
  }
}

}
