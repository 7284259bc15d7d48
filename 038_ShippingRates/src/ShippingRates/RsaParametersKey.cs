/*
 * Builds an RSA key from .NET RSAParameters: non-empty Exponent, Modulus, D, P, Q and InverseQ
 * arrays fill the matching fields, while null or empty ones leave them null. BuildRsaKeys then
 * checks the fields and creates the key objects.
 */
using System;
using nsoftware.InShip;

namespace ShippingRates{
/* Converts an RSAPrivateCrtKey object to a RSA object. */
internal sealed class RsaParametersKey : RsaKeyBase {

  /* Internal constructor to decode a RSA object. */
  public RsaParametersKey(System.Security.Cryptography.RSAParameters parameters, string provider) {
  
    string message;

    try {
      // DP and DQ are not copied. When Exponent, P and Q are all present, BuildRsaKeys computes
      // Exponent1 and Exponent2 itself.
      if (parameters.Exponent != null && parameters.Exponent.Length > 0) PublicExponent = new AD(1, parameters.Exponent);
      if (parameters.Modulus != null && parameters.Modulus.Length > 0) Modulus = new AD(1, parameters.Modulus);
      if (parameters.D != null && parameters.D.Length > 0) PrivateExponent = new AD(1, parameters.D);
      if (parameters.P != null && parameters.P.Length > 0) Prime1 = new AD(1, parameters.P);
      if (parameters.Q != null && parameters.Q.Length > 0) Prime2 = new AD(1, parameters.Q);
      if (parameters.InverseQ != null && parameters.InverseQ.Length > 0) Coefficient = new AD(1, parameters.InverseQ);      
    } catch (Exception) {
      message = "Error decoding key: password was incorrect.";
      throw new EngineException(280, message);
    }

    BuildRsaKeys(provider);
  }
}

}
