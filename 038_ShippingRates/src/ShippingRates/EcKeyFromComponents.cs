using nsoftware.InShip;

namespace ShippingRates{
/* Converts an ECPrivateKey object to an ECObject. */
internal sealed class EcKeyFromComponents : EcKeyBase {

  /* Internal constructor to build an EC object. */
  public EcKeyFromComponents(string curveOid, rc publicPoint, AD privateScalar, string provider) {
    // Public point or private scalar may be null, but not both, as BuildEcKeys checks.
    Curve = EcKeyBase.LookupCurve(curveOid);
    PublicPoint = publicPoint;
    PrivateScalar = privateScalar;
    BuildEcKeys(provider);
  }
}

}
