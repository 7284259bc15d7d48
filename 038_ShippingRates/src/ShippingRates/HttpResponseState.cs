/*
 * Holds status and error codes, five text fields, a timeout and two flags. Each field has a getter
 * and a setter, except timeout, which has only a setter.
 */
using System;
using System.Security.Cryptography;


namespace ShippingRates {
#pragma warning disable 1591

  /**
    Represents the status of an HTTP/HTTPS request.
    */

internal sealed class HttpResponseState : ICloneable {


    private int statusCode;
    private int errorCode;
    private TextBuffer scheme = new TextBuffer();
    private TextBuffer host = new TextBuffer();
    private TextBuffer realm = new TextBuffer();
    private TextBuffer contentEncoding = new TextBuffer();
    private TextBuffer filename = new TextBuffer();
    private int timeout;
    private bool keepAlive;
    private bool secure;






  /// <summary>
  /// keepAlive is the only field that starts as true; both codes and the timeout start at 0, and
  /// secure starts as false.
  /// </summary>
  public HttpResponseState(){
    statusCode = 0;
    errorCode = 0;
    timeout = 0;
    keepAlive = true;
    secure = false;
  }

  public int GetStatusCode() { 
    return statusCode; 
  }

  public int GetErrorCode() { 
    return errorCode; 
  }

  public string GetScheme() { 
    return scheme.k(); 
  }

  public string GetHost() { 
    return host.k(); 
  }

  public string GetRealm() { 
    return realm.k(); 
  }

  public bool GetKeepAlive() { 
    return keepAlive; 
  }

  public string GetContentEncoding() { 
    return contentEncoding.k(); 
  }

  public bool IsSecure() { 
    return secure; 
  }

  public string GetFilename() { 
    return filename.k(); 
  }

  public void SetStatusCode(int a) {
    statusCode = a;
  }

  public void SetErrorCode(int a) {
    errorCode = a;
  }

  public void SetScheme(string a) {
    scheme.V(a);
  }

  public void SetHost(string a) {
    host.V(a);
  }

  public void SetRealm(string a) {
    realm.V(a);
  }

  public void SetKeepAlive(bool a) {
    keepAlive = a;
  }

  public void SetContentEncoding(string a) {
    contentEncoding.V(a);
  }

  public void SetTimeout(int a) {
    timeout = a;
  }

  public void SetSecure(bool a) {
    secure = a;
  }

  public void SetFilename(string a) {
    filename.V(a);
  }
  /// <summary>
  /// Returns 0 when the strings are equal under string.Equals, which is case-sensitive and ordinal,
  /// and -1 otherwise, never a positive value. A null first argument throws NullReferenceException.
  /// Example: comparing "Gzip" with "gzip" gives -1.
  /// </summary>
  public int CompareValues(string a, string b)
    {
        return a.Equals(b) ? 0 : -1;
    }
  /// <summary>
  /// The clone gets its own TextBuffer fields holding the same text;
  /// the int and bool fields are copied.
  /// </summary>
  public object Clone() {
     HttpResponseState c = (HttpResponseState)MemberwiseClone();
     c.scheme = CopyBuffer(scheme);
     c.host = CopyBuffer(host);
     c.realm = CopyBuffer(realm);
     c.contentEncoding = CopyBuffer(contentEncoding);
     c.filename = CopyBuffer(filename);
     return c;
  }

  /// <summary>
  /// Copies the text through k() into a new buffer, so the clone and its source never share a
  /// buffer.
  /// </summary>
  private static TextBuffer CopyBuffer(TextBuffer a) {
     TextBuffer b = new TextBuffer();
     b.V(a.k());
     return b;
  }
}
#pragma warning restore 1591
}
