using System;
using nsoftware.InShip;

namespace ShippingRates{

/* Converts an unencrypted PEM object to an EC object. */
internal sealed class EncryptedEcKey : EcPkcs8Key {
  /* Internal constructor to decode a generic PEM header. */
  public EncryptedEcKey(byte[] data, string provider) {
    Dr reader = new Dr(data);
    
    /* Check if the password was incorrect when decoding. */
    string message;
    
    try {
      reader.a();
      reader.U();
    } catch (Exception ) {
      message = "Error decoding key: password was incorrect.";
      throw new EngineException(280, message);
    }

    byte[] value = reader.C();

    // The curve comes from the algorithm identifier and is handed to ParseKey, since the inner key
    // may omit it.
    if ((reader.g() & 16) == 16) {
      Dr algorithmReader = new Dr(value);
      algorithmReader.B();
      string curveOid = null;

      if ((algorithmReader.Wg() & 16) == 16) {
        Curve = EcPkcs8Key.ParseCurveParameters(algorithmReader.C());
        curveOid = iD.E(EcKeyBase.GetCurveBitSize(Curve));
      } else {
        curveOid = algorithmReader.B();
        Curve = EcKeyBase.LookupCurve(curveOid);
      }

      value = reader.C();
      ParseKey(value, provider, curveOid);    
    }
  }
}
}
