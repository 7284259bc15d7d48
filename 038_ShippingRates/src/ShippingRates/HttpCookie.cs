/*
 * Holds a cookie's name, value, comment, domain and path, each in its own TextBuffer, which Clear
 * empties in place. Clone uses MemberwiseClone, which copies only field references, so a clone
 * shares all five buffers with its source and a setter called on either object changes both.
 */
using System;
using System.Security.Cryptography;


namespace ShippingRates {
#pragma warning disable 1591


internal sealed class HttpCookie : ICloneable {


    private TextBuffer name = new TextBuffer();
    private TextBuffer value = new TextBuffer();
    private TextBuffer comment = new TextBuffer();
    private TextBuffer domain = new TextBuffer();
    private TextBuffer path = new TextBuffer();


  public HttpCookie(){
  }

  public string GetName() { 
    return name.k(); 
  }

  public string GetValue() { 
    return value.k(); 
  }

  public string GetComment() { 
    return comment.k(); 
  }

  public string GetDomain() { 
    return domain.k(); 
  }

  public string GetPath() { 
    return path.k(); 
  }

  public void SetName(string a) {
    name.V(a);
  }

  public void SetValue(string a) {
    value.V(a);
  }

  public void SetComment(string a) {
    comment.V(a);
  }

  public void SetDomain(string a) {
    domain.V(a);
  }

  public void SetPath(string a) {
    path.V(a);
  }
  
  public void Clear() {
    name.l();
    value.l();
    comment.l();
    domain.l();
    path.l();
  }


  public object Clone() {

     return MemberwiseClone();
  }
  

}
#pragma warning restore 1591
}
