using System;
using nsoftware.InShip;

namespace ShippingRates{
/* Converts an unencrypted PEM object to an EC object. */
internal sealed class EcSubjectPublicKey : EcKeyBase {
  /* Internal constructor to decode a unencrypted standard PEM
   * header. */
  public EcSubjectPublicKey(byte[] data, string provider) {
    Dr reader = new Dr(data);
  
    /* Check if the password was incorrect when decoding. */
    string message;

    try {
      reader.a();
    } catch (Exception) {
      message = "Error decoding key: password was incorrect.";
      throw new EngineException(280, message);
    }

    Dr algorithmReader = reader.N();

    // Only the id-ecPublicKey algorithm is accepted.
    if (!"1.2.840.10045.2.1".Equals(algorithmReader.B())) {
      throw new EngineException(280, "Unknown EC public key format.");
    }

    string curveOid = null;

    if ((algorithmReader.Wg() & 16) == 16) {
      Curve = EcPkcs8Key.ParseCurveParameters(algorithmReader.C());
      curveOid = iD.E(EcKeyBase.GetCurveBitSize(Curve));
    } else {
      curveOid = algorithmReader.B();
      Curve = EcKeyBase.LookupCurve(curveOid);
    }

    PublicPoint = EcKeyBase.DecodePoint(reader.i(), curveOid);
    BuildEcKeys(provider);
  }
}

}
