using System;
using nsoftware.InShip;

namespace ShippingRates{
/* Converts an unencrypted PEM object to an RSA object. */
internal sealed class SshRsaPrivateKey : RsaKeyBase {
  /* Internal constructor to decode a unencrypted non
   * standard PEM key header. */
  public SshRsaPrivateKey(byte[] data, string provider) {
    // The leading header value is read and discarded; fields follow in the order e, d, n, u, q, p,
    // so Prime1 and Prime2 are filled in reverse of that order.
    try {
      At reader = new At(data);
      int header = reader.g();
      PublicExponent = new AD(1, reader.U());
      PrivateExponent = new AD(1, reader.U());
      Modulus = new AD(1, reader.U());
      Coefficient = new AD(1, reader.U());
      Prime2 = new AD(1, reader.U());
      Prime1 = new AD(1, reader.U());
    } catch (Exception) {
      string message = "Error decoding key: password was incorrect.";
      throw new EngineException(280, message);
    }

    BuildRsaKeys(provider);
  }
}
}
