/*
 * Event data for checking a server certificate: the certificate as bytes and text, its subject,
 * issuer and status, plus a flag the handler can set.
 */
using System;
using ShippingRates;

namespace  nsoftware.InShip{
  public class FedexfreightratesSSLServerAuthenticationEventArgs : EventArgs{
    public byte[] CertEncodedB {
      get {
        return _CertEncodedB;
      }
    }

    /// <summary>
    /// Built on each read from CertEncodedB and Charset through BinaryTextConverter.M; nothing is
    /// cached.
    /// </summary>
    public string CertEncoded {
      get {
        return BinaryTextConverter.M(CertEncodedB, Charset);
      }
    }

    public string CertSubject {
      get {
        return _CertSubject;
      }
    }

    public string CertIssuer {
      get {
        return _CertIssuer;
      }
    }

    public string Status {
      get {
        return _Status;
      }
    }

    /// <summary>
    /// Accept is the only property a handler can write; it starts false unless changed.
    /// </summary>
    public bool Accept {
      get {
        return _Accept;
      }
      set {
        _Accept = value;
      }
    }

    internal string Charset = null;
    internal byte[] _CertEncodedB = null;
    internal string _CertSubject = null;
    internal string _CertIssuer = null;
    internal string _Status = null;
    internal bool _Accept = false;
    public FedexfreightratesSSLServerAuthenticationEventArgs() {}
  }
}
