namespace nsoftware.InShip {
using System;
using ShippingRates;


/// <summary>
///   The object controlling how authentication is to be handled.
/// </summary>
public class FedexratesSSLServerAuthenticationEventArgs : System.EventArgs{

  /// <summary>
  ///   The encoded bytes of the certificate.
  /// </summary>
  public byte[] CertEncodedB {
    get { return _CertEncodedB; }
  }

  /// <summary>
  ///   The encoded bytes of the certificate.
  /// </summary>
  public String CertEncoded {
    // Recomputed on every read from CertEncodedB and Charset, so repeated reads produce new
    // results rather than a cached string.
    get { return BinaryTextConverter.M(CertEncodedB, Charset); }
  }

  /// <summary>
  ///   The subject of the certificate.
  /// </summary>
  public string CertSubject {
    get { return _CertSubject; }
  }

  /// <summary>
  ///   The name of the certificate issuer.
  /// </summary>
  public string CertIssuer {
    get { return _CertIssuer; }
  }

  /// <summary>
  ///   The status description from schannel.dll.
  /// </summary>
  public string Status {
    get { return _Status; }
  }

  /// <summary>
  ///   Controls whether the server will be authenticated or not.
  /// </summary>
  public bool Accept {
    get { return _Accept; }
    // The only writable member here, so a handler can change Accept in either direction.
    set { _Accept = value; }
  }

  // Local variables
	internal string Charset = null;
  /// <summary>
  /// These fields stay null until the component fills them before raising the event.
  /// </summary>
  internal byte[] _CertEncodedB = null;
  internal string _CertSubject = null;
  internal string _CertIssuer = null;
  internal string _Status = null;
  /// <summary>
  /// Starts false, so Accept stays false unless a handler sets it to true.
  /// </summary>
  internal bool _Accept = false;

}

}
