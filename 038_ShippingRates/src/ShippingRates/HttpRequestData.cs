/*
 * Stores the parts of an HTTP request, including URL, host, path, query, fragment, method,
 * version, headers and body, as fourteen TextBuffer fields, each with one getter and one setter.
 * Getters return a buffer's text through k(), and setters replace it through V(). Clone starts
 * from MemberwiseClone and then replaces every buffer with a fresh copy, so changes made through
 * the clone do not reach the source.
 */
using System;
using System.Security.Cryptography;


namespace ShippingRates{
#pragma warning disable 1591


internal sealed class HttpRequestData : ICloneable {
    private TextBuffer url = new TextBuffer();
    private TextBuffer host = new TextBuffer();
    private TextBuffer path = new TextBuffer();
    private TextBuffer query = new TextBuffer();
    private TextBuffer fragment = new TextBuffer();
    private TextBuffer method = new TextBuffer();
    private TextBuffer version = new TextBuffer();
    private TextBuffer referer = new TextBuffer();
    private TextBuffer accept = new TextBuffer();
    private TextBuffer userAgent = new TextBuffer();
    private TextBuffer cookie = new TextBuffer();
    private TextBuffer authorization = new TextBuffer();
    private TextBuffer charset = new TextBuffer();
    private TextBuffer body = new TextBuffer();

  



  public HttpRequestData() {
  }

  public string GetUrl() {
    return url.k();
  }

  public string GetHost() {
    return host.k();
  }

  public string GetPath() {
    return path.k();
  }

  public string GetQuery() {
    return query.k();
  }
  
  public string GetFragment() {
    return fragment.k();
  }

  public string GetMethod() {
    return method.k();
  }

  public string GetVersion() {
    return version.k();
  }

  public string GetReferer() {
    return referer.k();
  }

  public string GetAccept() {
    return accept.k();
  }

  public string GetUserAgent() {
    return userAgent.k();
  }

  public string GetCookie() {
    return cookie.k();
  }

  public string GetAuthorization() {
    return authorization.k();
  }

  public string GetCharset() {
    return charset.k();
  }

  public string GetBody() {
    return body.k();
  }










  /// <summary>
  /// Setters do no checking; each passes its argument straight to V().
  /// </summary>
  public void SetUrl(string b) {
    url.V(b);
  }

  public void SetHost(string b) {
    host.V(b);
  }

  public void SetPath(string b) {
    path.V(b);
  }

  public void SetQuery(string b) {
    query.V(b);
  }

  public void SetFragment(string b) {
    fragment.V(b);
  }

  public void SetMethod(string b) {
    method.V(b);
  }

  public void SetVersion(string b) {
    version.V(b);
  }

  public void SetReferer(string b) {
    referer.V(b);
  }

  public void SetAccept(string b) {
    accept.V(b);
  }

  public void SetUserAgent(string b) {
    userAgent.V(b);
  }

  public void SetCookie(string b) {
    cookie.V(b);
  }

  public void SetAuthorization(string b) {
    authorization.V(b);
  }

  public void SetCharset(string b) {
    charset.V(b);
  }

   public void SetBody(string b) {
    body.V(b);
  }


  /// <summary>
  /// The clone gets its own TextBuffer fields holding the same text.
  /// </summary>
  public object Clone() {
     // MemberwiseClone alone would leave both objects sharing every buffer, so each line below
     // replaces one. A TextBuffer field added to the class needs its own line here, or it stays
     // shared.
     HttpRequestData c = (HttpRequestData)MemberwiseClone();
     c.url = CopyBuffer(url);
     c.host = CopyBuffer(host);
     c.path = CopyBuffer(path);
     c.query = CopyBuffer(query);
     c.fragment = CopyBuffer(fragment);
     c.method = CopyBuffer(method);
     c.version = CopyBuffer(version);
     c.referer = CopyBuffer(referer);
     c.accept = CopyBuffer(accept);
     c.userAgent = CopyBuffer(userAgent);
     c.cookie = CopyBuffer(cookie);
     c.authorization = CopyBuffer(authorization);
     c.charset = CopyBuffer(charset);
     c.body = CopyBuffer(body);
     return c;
  }

  /// <summary>
  /// Only the text returned by k() is carried over, written by V() into a new buffer.
  /// </summary>
  private static TextBuffer CopyBuffer(TextBuffer a) {
     TextBuffer b = new TextBuffer();
     b.V(a.k());
     return b;
  }
}


#pragma warning restore 1591
}
