/*
 * Base for RSA keys: subclass constructors fill whichever RSA fields their format supplies and
 * then call BuildRsaKeys. BuildRsaKeys needs a modulus and at least one exponent. It builds public
 * Parameters from the modulus and public exponent, and builds the private Algorithm either in full
 * form or from the modulus and private exponent alone.
 */
using System;
using nsoftware.InShip;

namespace ShippingRates{
/* Converts PEM objects to an RSA object. */
internal abstract class RsaKeyBase : KeyBase {
  /* Helper method to create RSA private/public keys. */
  protected internal void BuildRsaKeys(string provider) {
    string message;

    if (Modulus == null)    {
      message = "RSA key data contained no modulus.";
      throw new EngineException(280, message);
    }

    if (PublicExponent == null && PrivateExponent == null)    {
      message = "RSA key data contained no public or private values.";
      throw new EngineException(280, message);
    }

    try {
      rO factory = KeyBase.CreateAlgorithm("RSA", provider);

      if (PublicExponent != null) {
        base.Parameters = factory.Kn(new rX(Modulus, PublicExponent));
      }

      if (PrivateExponent != null) {
        // The full private form is used only when the public exponent and both primes are known. A
        // missing Exponent1, Exponent2 or Coefficient is computed first from PrivateExponent and
        // the primes, so formats that omit them still reach this branch.
        if (PublicExponent != null && Prime1 != null && Prime2 != null) {
          if (Exponent1 == null) {
            Exponent1 = PrivateExponent.y(Prime1.d(AD.I));
          }

          if (Exponent2 == null) {
            Exponent2 = PrivateExponent.y(Prime2.d(AD.I));
          }

          if (Coefficient == null) {
            Coefficient = Prime2.i(Prime1);
          }

          base.Algorithm = factory.KK(new ry(Modulus, PublicExponent, PrivateExponent, Prime1, Prime2, Exponent1, Exponent2, Coefficient));
        } else {
          // Without both primes or the public exponent, a key with only the modulus and private
          // exponent is built.
          base.Algorithm = factory.KK(new rq(Modulus, PrivateExponent));
        }
      }
    } catch (Exception) {
      // Any failure in the factory step becomes EngineException 280 with a generic validation
      // message.
      message = "Could not validate RSA key data.";
      throw new EngineException(280, message);
    }
  }

  public override int GetKeySize() {
    return Modulus != null ? Modulus.P() : 0;
  }

  protected internal AD Modulus = null;
  protected internal AD PublicExponent = null;
  protected internal AD PrivateExponent = null;
  protected internal AD Prime1 = null;
  protected internal AD Prime2 = null;
  protected internal AD Exponent1 = null;
  protected internal AD Exponent2 = null;
  protected internal AD Coefficient = null;

  protected internal RsaKeyBase() { AlgorithmKind = 1; }
}

}
