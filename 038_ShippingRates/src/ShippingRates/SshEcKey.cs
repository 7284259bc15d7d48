using System;
using nsoftware.InShip;

namespace ShippingRates{
/* Converts an unencrypted PEM object to an EC object. */
internal sealed class SshEcKey : EcKeyBase {
  /* Internal constructor to decode a unencrypted standard PEM
   * header. */
  public SshEcKey(At reader, string provider) {
    string curveOid = null;
    
    /* Catch the case where the wrong password was used. */
    try {
      // The curve name is mapped to an OID; an unknown name gives null and LookupCurve then fails.
      curveOid = EcKeyBase.CurveNameToOid(reader.v());
    } catch (Exception) {
      string message = "Error decoding key: password was incorrect.";
      throw new EngineException(280, message);
    }

    Curve = EcKeyBase.LookupCurve(curveOid);

    try {
      PublicPoint = EcKeyBase.DecodePoint(reader.k(), curveOid);
    } catch (Exception) {
      string message = "Error decoding key: password was incorrect.";
      throw new EngineException(280, message);
    }

    BuildEcKeys(provider);
  }

  public static void WriteEcdsaPublicKey(rE key, At writer) {
    if (key == null || writer == null) return;

    // Key type is "ecdsa-sha2-" plus the curve name, followed by the name and the encoded point.
    int curveId = EcKeyBase.GetCurveBitSize(key.KM());
    string curveName = EcKeyBase.OidToCurveName(iD.E(curveId));
    writer.qq("ecdsa-sha2-" + curveName);
    writer.qq(curveName);
    writer.qc(EcKeyBase.ConcatSignatureParts(EcKeyBase.ToUnsignedBytes(key.Kx().a()), 
     EcKeyBase.ToUnsignedBytes(key.Kx().o()), curveId));
  }
}

}
