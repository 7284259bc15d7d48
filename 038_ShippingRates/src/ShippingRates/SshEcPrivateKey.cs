using System;
using nsoftware.InShip;

namespace ShippingRates{
/* Converts an unencrypted PEM object to an EC object. */
internal sealed class SshEcPrivateKey : EcKeyBase {
  /* Internal constructor to decode a unencrypted OpenSSH
   * standard PEM header. */
  public SshEcPrivateKey(byte[] data, string provider) {
    string curveOid = null;
    At reader = null;
    
    /* Catch the case where the wrong password was used. */
    try {
      reader = new At(data);
      // Two header values are skipped before the curve name; only the private scalar is read, so
      // no public key is built.
      Int32 firstHeader = reader.g();
      Int32 secondHeader = reader.g();
      curveOid = EcKeyBase.CurveNameToOid(reader.v());
    } catch (Exception) {
      string message = "Error decoding key: password was incorrect.";
      throw new EngineException(280, message);
    }

    Curve = EcKeyBase.LookupCurve(curveOid);

    try {
      PrivateScalar = new AD(1, reader.U());
    } catch (Exception) {
      string message = "Error decoding key: password was incorrect.";
      throw new EngineException(280, message);
    }

    BuildEcKeys(provider);
  }
}

}
