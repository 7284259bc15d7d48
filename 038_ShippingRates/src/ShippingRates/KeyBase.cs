/*
 * Holds the results shared by every key class: the private Algorithm, the public Parameters and
 * AlgorithmKind, which the subclasses shown set to 1 for RSA, 2 for DSA and 3 for EC, and which
 * stays 0 otherwise.
 */
using nsoftware.InShip;

namespace ShippingRates{
/* A class for converting PEM objects to RSA and DSA objects. */
internal abstract class KeyBase {
  public abstract int GetKeySize();

  public ri GetAlgorithm() {
    return Algorithm;
  }

  public rk GetParameters() {
    return Parameters;
  }

  public int GetAlgorithmKind() {
    return AlgorithmKind;
  }

  protected internal ri Algorithm = null;
  protected internal rk Parameters = null;
  protected internal int AlgorithmKind = 0;

  protected internal static rO CreateAlgorithm(string algorithm, string provider) {
    // A null or empty provider falls back to rO.d(algorithm).
    if (provider == null || provider.Length <= 0) {
      return rO.d(algorithm);
    }

    return rO.C(algorithm, provider);
  }
}

}
