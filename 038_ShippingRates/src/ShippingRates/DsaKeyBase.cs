/*
 * Common base for DSA keys: subclass constructors set the five DSA fields and then call
 * BuildDsaKeys, which checks them and stores the factory-built public Parameters and private
 * Algorithm on KeyBase.
 */
using System;
using nsoftware.InShip;

namespace ShippingRates{
/* Converts PEM objects to an DSA object. */
internal abstract class DsaKeyBase : KeyBase {
  /* Helper method to create DSA private/public keys. */
  protected internal void BuildDsaKeys(string provider) {
    string message;

    if (Prime == null || SubPrime == null || Generator == null) {
      message = "DSA key data is missing one or more parameters.";
      throw new EngineException(280, message);
    }

    if (PublicValue == null && PrivateValue == null) {
      message = "DSA key data contained no public or private values.";
      throw new EngineException(280, message);
    }

    // Only a private value was given, so the public value is derived from Generator, the private
    // value and Prime before the factory step, so that public Parameters can still be built.
    if (PublicValue == null)    {
      PublicValue = Generator.l(PrivateValue, Prime);
    }

    try {
      rO factory = KeyBase.CreateAlgorithm("DSA", provider);

      if (PublicValue != null) {
        this.Parameters = factory.Kn(new ru(PublicValue, Prime, SubPrime, Generator));
      }

      if (PrivateValue != null) {
        base.Algorithm = factory.KK(new rt(PrivateValue, Prime, SubPrime, Generator));
      }
    } catch (Exception) {
      message = "Could not validate DSA key data.";
      throw new EngineException(280, message);
    }
  }

  public override int GetKeySize() {
    // Returns 0 when no prime has been set.
    return Prime != null ? Prime.P() : 0;
  }

  protected internal AD PrivateValue = null;
  protected internal AD Prime = null;
  protected internal AD SubPrime = null;
  protected internal AD Generator = null;
  protected internal AD PublicValue = null;

  protected internal DsaKeyBase() { AlgorithmKind = 2; }
}

}
