/*
 * Builds a DSA key from .NET DSAParameters by turning each non-empty P, Q, G, Y and X array into
 * the matching field, then lets BuildDsaKeys check and create the key objects.
 */
using System;
using nsoftware.InShip;

namespace ShippingRates{
/* Converts an DSAPrivateKey object to a DSA object. */
internal sealed class DsaParametersKey : DsaKeyBase {

  /* Internal constructor to decode a DSA object. */
  public DsaParametersKey(System.Security.Cryptography.DSAParameters parameters, string provider) {

    string message;

    try {
      // Null or zero-length arrays leave the field null, so for example parameters with an empty X
      // produce a key with no private part.
      if (parameters.P != null && parameters.P.Length > 0) Prime = new AD(1, parameters.P);
      if (parameters.Q != null && parameters.Q.Length > 0) SubPrime = new AD(1, parameters.Q);
      if (parameters.G != null && parameters.G.Length > 0) Generator = new AD(1, parameters.G);
      if (parameters.Y != null && parameters.Y.Length > 0) PublicValue = new AD(1, parameters.Y);
      if (parameters.X != null && parameters.X.Length > 0) PrivateValue = new AD(1, parameters.X);      
    } catch (Exception) {
      message = "Error decoding key: password was incorrect.";
      throw new EngineException(280, message);
    }

    BuildDsaKeys(provider);
  }
}
}
