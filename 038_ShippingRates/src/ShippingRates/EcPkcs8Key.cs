/*
 * Decodes an EC private key with Dr. ParseKey reads a version and the private scalar, then
 * optional elements for the curve and the public point, and calls BuildEcKeys.
 * ParseCurveParameters rebuilds a curve given as explicit parameters and is reused by the other EC
 * key classes. The protected constructor lets a subclass set Curve and then call ParseKey itself.
 */
using System;
using nsoftware.InShip;

namespace ShippingRates{

/* Converts an unencrypted PEM object to an EC object. */
internal class EcPkcs8Key : EcKeyBase {

  protected internal EcPkcs8Key() { }

  /* Internal constructor to decode a generic PEM header. */
  public EcPkcs8Key(byte[] data, string provider) {
    ParseKey(data, provider, null);
  }

  /// <summary>
  /// Reads in order: a version, a field block holding the prime, coefficients a and b with an
  /// optional seed, the encoded generator, the order, and an optional cofactor that defaults to 1.
  /// </summary>
  protected internal static rF ParseCurveParameters(byte[] data) {
    rF result = null;
    Dr reader = new Dr(data);
    int version = reader.U();
    Dr fieldReader = new Dr(reader.C());
    fieldReader.s();
    AD prime = new AD(1, fieldReader.C());
    PH field = new PH(prime);
    Dr curveReader = new Dr(reader.C());
    AD coefficientA = new AD(1, curveReader.C());
    AD coefficientB = new AD(1, curveReader.C());
    byte[] seed = null;
    if (!curveReader.F()) seed = curveReader.i();
    Pk curve = new Pk(field, coefficientA, coefficientB, seed);

    byte[] encodedPoint = reader.C();
    // The encoded generator is one leading byte followed by two equal halves. For a 65-byte
    // encoding, size is (65 - 1) / 2 = 32 bytes each for x and y.
    int size = (encodedPoint.Length - 1) / 2;
    byte[] x = new byte[size];
    byte[] y = new byte[size];
    iD.k(encodedPoint, ref x, ref y);
    rc generator = new rc(new AD(1, x), new AD(1, y));
    AD order = new AD(1, reader.C());
    int cofactor = 1;
    if (!reader.F()) cofactor = reader.U();
    result = new rF(curve, generator, order, cofactor);

    return result;
  }

  protected internal void ParseKey(byte[] data, string provider, string curveOid) {
    Dr reader = new Dr(data);

    /* Check if the password was incorrect when decoding. */
    string message;
    
    try {
      reader.a();
      reader.U();
    } catch (Exception) {
      message = "Error decoding key: password was incorrect.";
      throw new EngineException(280, message);
    }

    try {
      PrivateScalar = new AD(1, reader.C());
    } catch (Exception) {
      message = "Error decoding key: password was incorrect.";
      throw new EngineException(280, message);
    }

    byte[] value = null;
    // value stays null when reader.F() is true, and in that case both optional blocks below are
    // skipped.
    if (!reader.F()) value = reader.C();

    // When g() has the 32 bit set and its low four bits are 0, this element describes the curve. A
    // nested structure (the 16 bit) holds explicit parameters, and the OID is then taken from the
    // computed bit size; otherwise a curve identifier string is read.
    if (value != null && (reader.g() & 32) == 32 && (reader.g() & 15) == 0) {
      Dr taggedReader = new Dr(value);

      if ((taggedReader.Wg() & 16) == 16) {
        Curve = ParseCurveParameters(taggedReader.C());
        curveOid = iD.E(EcKeyBase.GetCurveBitSize(Curve));
      } else {
        curveOid = taggedReader.B();
        Curve = EcKeyBase.LookupCurve(curveOid);
      }

      if (!reader.F()) value = reader.C();
    }

    // Low bits equal to 1 mark the public point. DecodePoint uses curveOid, either passed in or
    // set above, to work out the coordinate size.
    if (value != null && (reader.g() & 32) == 32 && (reader.g() & 15) == 1) {
      Dr publicKeyReader = new Dr(value);
      PublicPoint = EcKeyBase.DecodePoint(publicKeyReader.i(), curveOid);
    }

    BuildEcKeys(provider);
  }
}

}
