using System;
using nsoftware.InShip;

namespace ShippingRates{

/* Converts PEM objects to an EC object. */
internal abstract class EcKeyBase : KeyBase {
  /* Helper method to create EC private/public keys. */
  protected internal void BuildEcKeys(string provider) {
    string message;

    // A curve is always required; a public point, a private scalar, or both must also be present.
    if (Curve == null) {
      message = "EC key data contained no EC parameter.";
      throw new EngineException(280, message);
    }

    if (PublicPoint == null && PrivateScalar == null) {
      message = "EC key data contained no public or private values.";
      throw new EngineException(280, message);
    }

    try {
      rO factory = KeyBase.CreateAlgorithm("EC", provider);

      if (PublicPoint != null) {
        this.Parameters = factory.Kn(new rZ(PublicPoint, Curve));
      }

      if (PrivateScalar != null) {
        Algorithm = factory.KK(new Pw(PrivateScalar, Curve));
      }
    } catch (Exception) {
      message = "Could not validate EC key data.";
      throw new EngineException(280, message);
    }
  }

  /// <summary>
  /// Size is taken from the private scalar when present, otherwise from the point's first
  /// coordinate, else 0.
  /// </summary>
  public override int GetKeySize() {
    if (PrivateScalar != null) {
      return PrivateScalar.P();
    } else if (PublicPoint != null) {
      return PublicPoint.a().P();
    }

    return 0;
  }

  /// <summary>
  /// Builds an uncompressed point: 0x04 then x and y, each padded to the curve's field length.
  /// </summary>
  public static byte[] ConcatSignatureParts(byte[] x, byte[] y, int curveId) {
    gA writer = new gA();
    writer.R(4);
    writer.F(iD.Q(x, iD.m(curveId)));
    writer.F(iD.Q(y, iD.m(curveId)));
    return writer.t();
  }

  public static rc DecodePoint(byte[] encoded, string curveOid) {
    int size;

    /* If a PEM object contains no data, create
     * no public key. */
    if (encoded == null) return null;

    /* Convert the X9.62 encoded data. */
    encoded = kE. m(encoded);
    size = iD.m(iD.d(curveOid));

    if (size < 0) {
      throw new EngineException (280, "Error decoding key: unknown curve information.");
    }

    // Only uncompressed points are accepted: for a 32-byte field, length must be 2*32+1 = 65 with
    // first byte 4.
    if (encoded[0] != 4 || encoded.Length != 2 * size + 1) {
      throw new EngineException (280, "Error decoding key: invalid EC public key.");
    }

    /* Now create the public key. */
    return new rc(new AD(1, HttpHelper.y(encoded, 1, size)), new AD(1, HttpHelper.y(encoded, size + 1, size)));
  }

  /* Retrieves the appropriate EC curve from a string. */
  protected internal static rF LookupCurve(string curveOid) {
    rF curve = null;
    iX info = iD.q(iD.d(curveOid));

    // Unknown curve OIDs are rejected instead of yielding a null curve.
    if (info == null) {
      throw new EngineException(280, "Error decoding key: unsupported EC curve.");
    }

    Pk ecCurve = new Pk(new PH(new AD(1, info.C)), new AD(1, info.gb),
      new AD(1, info.G), info.K);
    curve = new rF(ecCurve, new rc(new AD(1, info.Y), new AD(1, info.p)),
      new AD(1, info.gd), 1);
    return curve;
  }

  /* Retrieves the appropriate EC curve OID from a string given 
   * in the SSH format. */
  public static string CurveNameToOid(string name) {
    string oid;
    if (name == null) return null;

    oid = null;

    /* Identify the appropriate string used in the OID. */
    if (HttpHelper.v(name, "nistp256")) {
      oid = iD.ea;
    } else if (HttpHelper.v(name, "nistp384")) {
      oid = iD.eg;
    } else if (HttpHelper.v(name, "nistp521")) {
      oid = iD.ej;
    }

    return oid;
  }

  /* Returns an EC curve name used in the SSH format from a OID. */
  public static string OidToCurveName(string oid) {
    string name;
    if (oid == null) return null;

    name = null;

    /* Identify the appropriate string in SSH format. */
    if (HttpHelper.v(oid, iD.ea)) {
      name = "nistp256";
    } else if (HttpHelper.v(oid, iD.eg)) {
      name = "nistp384";
    } else if (HttpHelper.v(oid, iD.ej)) {
      name = "nistp521";
    }

    return name;
  }

  /// <summary>
  /// Rebuilds curve info from the curve's values to find its identifier; returns -1 for a null
  /// curve.
  /// </summary>
  public static int GetCurveBitSize(rF curve) {
    if (curve == null) return -1;

    PH field = (PH)curve.B().w();
    iX info = new iX(ToUnsignedBytes(field.s()), ToUnsignedBytes(curve.B().g()),
      ToUnsignedBytes(curve.B().P()), ToUnsignedBytes(curve.N().a()), 
      ToUnsignedBytes(curve.N().o()), ToUnsignedBytes(curve.U()),
      curve.B().U(), "");
    return iD.c(info);
  }

  protected internal static byte[] ToUnsignedBytes(AD value) {
    if (value == null) {
      return null;
    }

    return value.H();
  }

  protected internal rc PublicPoint = null;
  protected internal AD PrivateScalar = null;
  protected internal rF Curve = null;

  protected internal EcKeyBase() { AlgorithmKind = 3; }
}


}
