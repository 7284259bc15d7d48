using System;
using nsoftware.InShip;

namespace ShippingRates{
/* Converts an unencrypted PEM object to an DSA object. */
internal sealed class SshDsaPrivateKey : DsaKeyBase {
  /* Internal constructor to decode a unencrypted non
   * standard PEM key header. */
  public SshDsaPrivateKey(byte[] data, string provider) {
    At reader = new At(data);

    /* Catch the case where the wrong password was used. */
    try {
      // Two header values are skipped; fields follow as p, g, q, y, x, so g is read before q.
      Int32  firstHeader = reader.g();
      Int32 secondHeader = reader.g();
      Prime = new AD(1, reader.U());
      Generator = new AD(1, reader.U());
      SubPrime = new AD(1, reader.U());
      PublicValue = new AD(1, reader.U());
      PrivateValue = new AD(1, reader.U());
    } catch (Exception) {
      string message = "Error decoding key: password was incorrect.";
      throw new EngineException(280, message);
    }

    BuildDsaKeys(provider);
  }
}

}
