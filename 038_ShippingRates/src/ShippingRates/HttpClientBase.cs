/*
 * Sends GET, POST and PUT requests and parses each response with either an XML or a JSON parser,
 * picked by whether the text VX() returns contains "xml" or "json". UseXml records which parser
 * ran last, and the accessors read from that one, giving an empty string or empty list where only
 * the XML side has a value. When a pending body is set, a match for it in the new response is
 * thrown as an EngineException. Transport and parse callbacks go to the HttpListener passed to the
 * constructor, if there is one.
 */
using System;
using System.Security.Cryptography;



namespace ShippingRates
{
#pragma warning disable 1591

internal class HttpClientBase : ClientBase, IHttpRequest, IHttpResponse {
  protected internal ServiceClient XmlParser = null;
  private JsonParser jsonParser = null;
  private HttpListener listener = null;
 /// <summary>
 /// Empty means no lookup after parsing; SetPendingBody sets it and Reset clears it.
 /// </summary>
 private string pendingBody = "";
 protected internal bool UseXml = true;




 /// <summary>
 /// Both parsers must exist before Reset runs, because Reset clears them. Reset is virtual, so a
 /// subclass override runs here, before the subclass constructor body; an EngineException from it
 /// is swallowed.
 /// </summary>
 public HttpClientBase(Object @as, Object ba) : base(@as,ba) {
   if (@as is HttpListener) listener = (HttpListener)@as;
    XmlParser = new ServiceClient(this,this.l);
    jsonParser = new JsonParser(this,this.l);
    try {
      this.Reset();
    } catch (EngineException e) {
    }
  }



  public override void Dispose(bool @as) {
    if (XmlParser != null) XmlParser.Dispose();
    if (jsonParser != null) jsonParser.Dispose();
    base.Dispose(@as);
  }

  /// <summary>
  /// For each handled name, r() true reads the value back as a string; otherwise the matching
  /// setter runs and an empty string is returned. ParseJSON has no read form. All other names go to
  /// the base class.
  /// </summary>
  protected internal override string ProcessElement(FieldReader @as) {
    if (@as.C("From")) {
      if (@as.r()) return "" + VW(); else
        aB(@as.d());
    } 
    else if (@as.C("CacheContent")) { 
      if (@as.r()) return ""+XmlParser.E(); else
        XmlParser.s(@as.h()); 
    } 
    else if (@as.C("ParseJSON")) { 
      if (!@as.r()) {
        ParseJson();
      } 
    }
    else if (@as.C("AttachedFile")) {
      if (@as.r()) return this.P();
      else 
        m(@as.w()); 
    }
 else return base.ProcessElement(@as);
    return "";
  }




  public override void Reset() { 
    Wn(-1L);
    pendingBody = "";

    aQ(IConfigurable.D);
    aF(4);
    ac("text/xml" );
    XmlParser.a();

    jsonParser.Clear();
  }

  public override void Get(string @as) {
    Send(@as, 1);
  }

  public override void Post(string @as) {
    Send(@as, 2); 
  }

  public override void Put(string @as) {
    Send(@as, 5);
  }

  /// <summary>
  /// aY gets the URL first, then aF gets the method code. An error from aF is held so the response
  /// is still parsed, and it takes priority over a parse error. If both fail, the parse error is
  /// dropped and the aF error is thrown at the end; if only parsing fails, its error propagates at
  /// once.
  /// </summary>
  private void Send(string @as, int ba) {
    EngineException bb = null;

    aY(@as);
    try { 
      aF(ba);
    }
    catch (EngineException bc) {
      bb = bc;
    }

    try {
      // Any value containing "xml" goes to the XML parser, even if it also contains "json". A
      // value containing neither sends the text from HttpHelper.x to OnCharacters.
      if (VX().IndexOf("xml") >= 0) { 
        ParseXml();
      } 
      else if (VX().IndexOf("json") >= 0) { 
        ParseJson();
      } else {
        OnCharacters(HttpHelper.x(Vs(),t())); 
      }
  } catch (EngineException bd) {
    if (bb == null ) throw bd;
  }

    if (bb != null) throw bb;
  }


  /// <summary>
  /// The parser is reset before it is fed, so nothing from an earlier response remains. A pending
  /// body that jK finds is passed to jt and reported by throwing with code 0 and the text from
  /// wn().
  /// </summary>
  protected internal void ParseXml() { 
    UseXml = true;
    XmlParser.a();

    XmlParser.X(HttpHelper.qO(this.Vs()));

        if (pendingBody.Length > 0) { 
            if (XmlParser.jK(pendingBody)) {
                XmlParser.jt(pendingBody);
                throw new EngineException(0, XmlParser.wn());
            }
        }

      }

  /// <summary>
  /// Follows the same steps as ParseXml, using SelectExists, Select and MatchedText.
  /// </summary>
  private void ParseJson() {
    UseXml = false;

    jsonParser.Clear();
    jsonParser.Feed(HttpHelper.qO(this.Vs()));   

    if (pendingBody.Length > 0) { 
         if (jsonParser.SelectExists(pendingBody)) { 
            jsonParser.Select(pendingBody);
            throw new EngineException(0, jsonParser.MatchedText());
         }
     }
  }





  
  public string GetText(string @as) {   
    return UseXml ? XmlParser.E(@as) : "";
  }

  public bool GetFlag() {
    return XmlParser.wD();
  }

  public void SetFlag(bool @as) { 
    XmlParser.jA(@as);
  }
  
  public bool HasData() {   
    return UseXml ? XmlParser.y() : jsonParser.IsStreamOnly();
  }

  /// <summary>
  /// Set on both parsers, so it holds for whichever one parses the next response.
  /// </summary>
  public void SetOption(bool @as) { 
    XmlParser.Z(@as);
    jsonParser.SetStreamOnly(@as);
  }


   
  public ItemList GetItems() {   
    return UseXml ? XmlParser.U() : new ItemList();
  }

  /// <summary>
  /// JSON matches are wrapped in HttpElement so that both sides return the same item type. Each
  /// element takes the match's T() and, through E, its i() value; its other fields are empty or
  /// zero.
  /// </summary>
  public ItemList GetElements() { 
    if (UseXml) {
      return XmlParser.g();
    } else {
      ItemList bc = jsonParser.CurrentMatches();
      ItemList loop = new ItemList();
      int be = 0;
      while (be < bc.r()) {
        XmlEntry @as = (XmlEntry)bc.C(be);
        HttpElement loop1 = new HttpElement(null,"", @as.T(),"", "", new ItemList(), new ItemList(), 0,0); 
        loop1.E(@as.i());
        loop.Add(loop1);
        be++;
      }
      return loop;
    }
 
  }



  public string GetContent() { 
    return UseXml ? XmlParser.wv() : jsonParser.CurrentText();
  }

  public string GetDetail() { 
    return UseXml ? XmlParser.wR() : "";
  }

  public string GetPayload() { 
    return UseXml ? XmlParser.wT() : jsonParser.ParentText();
  }

  public string GetHeader() { 
    return UseXml ? XmlParser.wK() : jsonParser.GetResult();
  }

  /// <summary>
  /// Acts at once on the parser that handled the last response; unlike a pending body, a match here
  /// is not thrown.
  /// </summary>
  public void SetBody(string @as) { 
    if (UseXml)
      XmlParser.jt(@as);
     else
      jsonParser.Select(@as);
  }

  public string GetContentType() {
    return UseXml ? XmlParser.wH() : "";
  }

  public string GetMessage() { 
    return UseXml ? XmlParser.wo() : jsonParser.CurrentSlice();
  }



  public string GetErrorMessage() {
    return UseXml ? XmlParser.wn() : jsonParser.MatchedText();
  }

  public ItemList GetHeaderList() {
    return UseXml ? XmlParser.s() : new ItemList();
  

  }

  public string GetPendingBody() {
    return pendingBody;
 
  }

  public void SetPendingBody(string @as) {
    pendingBody = @as;
  }

  /// <summary>
  /// This callback and the ones below forward only when the constructor received an HttpListener.
  /// </summary>
  public override void OnConnected(int @as, string ba) {
    if (listener != null) listener.k(@as, ba);
  }

  public override void OnTimeout(int @as) {
    if (listener != null) listener.p(@as);
  }

  public override void OnData(int @as, long ba, int bb, byte[] bc) {
    if (listener != null) listener.E(@as, ba, bb, bc);
  }

  public override void OnComplete(int @as) {
    if (listener != null) listener.o(@as);
  }

  /// <summary>
  /// The fourth argument is dropped.
  /// </summary>
  public override void OnConnectionStatus(string @as, int ba, string bb, string bc) {
    if (listener != null) listener.g(@as, ba, bb);
  }

  public override void OnRedirect(string @as, bool[] ba) {
    if (listener != null) listener.m(@as, ba);
  }

  public override void OnDisconnected(int @as, string ba) {
    if (listener != null) listener.a(@as, ba);
  }

  /// <summary>
  /// Headers and cookies are also held back while tp is non-null.
  /// </summary>
  public override void OnHeader(string @as, string ba) {
    if (listener != null && tp == null) listener.W(@as, ba);
  }

  public override void OnSetCookie(string @as, string ba, string bb, string bc, string bd, bool be) {
    if (listener != null && tp == null) listener.u(@as, ba, bb, bc, bd, be);
  }

  public override void OnError(int @as, string ba) {
    if (listener != null) listener.d(@as, ba);
  }

  public override void OnStatus(string @as, int ba, string bb) {
    if (listener != null) listener.K(@as, ba, bb);
  }

  public override void OnProgress(int @as, string ba, string bb) {
    if (listener != null)  listener.E(@as, ba, bb);
  }

  public virtual void OnCharacters(string @as) {
    if (listener != null) listener.j(@as);
  }

  public virtual void OnComment(string @as) {
    if (listener != null) listener.v(@as);
  }

  public virtual void OnEndElement(string @as, string ba, string bb, bool bc) {
    if (listener != null) listener.g(@as, ba, bb, bc);
  }

  /// <summary>
  /// Name-only events reuse the full listener call, with empty strings and false for the other
  /// arguments.
  /// </summary>
  public virtual void OnEndElementName(string @as) {
    if (listener != null) listener.g("", @as,"", false);
  }

  public virtual void OnEndPrefixMapping(string @as) {
    if (listener != null) listener.Q(@as);
  }

  public virtual void OnEvalEntity(string @as, string[] ba) {
    if (listener != null) listener.S(@as, ba);
  }

  public virtual void OnIgnorableWhitespace(string @as) {
    if (listener != null) listener.N(@as);
  }

  public virtual void OnMeta(string @as) {
    if (listener != null) listener.x(@as);
  }

  public virtual void OnProcessingInstruction(string @as) {
    if (listener != null) listener.h(@as);
  }

  public virtual void OnSpecialSection(string @as, string ba) {
    if (listener != null) listener.P(@as, ba);
  }

  public virtual void OnStartElement(string @as, string ba, string bb, bool bc) {
  if (listener != null) listener.K(@as, ba, bb, bc);
  }

  public virtual void OnStartElementName(string @as) {
    if (listener != null) listener.K("", @as, "", false);
  }

  public virtual void OnStartPrefixMapping(string @as, string ba) {
    if (listener != null) listener.F(@as, ba);
  }
}

#pragma warning restore 1591
}
