/*
 * Extends HttpClientBase so that callback events go to an HttpEventSink instead of a listener, and
 * attaches queued form fields to each GET or POST. The fields are joined into name=value pairs and
 * are either appended to the URL query or, for the URL-encoded form content type, combined with
 * VV() and passed to aQ. After the base request finishes, a response that the XML parser did not
 * handle is parsed as XML anyway.
 */
using System;
using System.Security.Cryptography;



namespace ShippingRates
{
#pragma warning disable 1591

internal sealed class HttpEventRelay : HttpClientBase {
  private HttpEventSink eventSink = null;
  private ItemList formFields = new ItemList();
  internal TextBuffer FormEncoder = new TextBuffer();
  /// <summary>
  /// The base constructor has already run Initialize through the virtual Reset, before eventSink
  /// was assigned. Running it again here repeats the reset once the sink is known; its
  /// EngineException is swallowed.
  /// </summary>
  public HttpEventRelay(Object @as, Object ba) : base(@as,ba) {
    if (@as is HttpEventSink) { 
      eventSink = (HttpEventSink)@as; 
    }
    try {
      this.Initialize();
    } catch (EngineException e) {
    }
  }


  public ItemList GetFormFields() {
    return formFields;
  }

  public override void OnConnected(int @as, string ba) {
    if (eventSink != null) eventSink.FireConnected(@as, ba);
  }

  public override void OnConnectionStatus(string @as, int ba, string bb, string bc) {
    if (eventSink != null) eventSink.FireConnectionStatus(@as, ba, bb);
  }

  public override void OnRedirect(string @as, bool[]  ba) {
    if (eventSink != null) eventSink.FireRedirect(@as, ba);
  }

  public override void OnDisconnected(int @as, string ba) {
    if (eventSink != null) eventSink.FireDisconnected(@as, ba);
  }

  public override void OnHeader(string @as, string ba) {
    if (eventSink != null && tp == null) eventSink.FireHeader(@as, ba);
  }

  public override void OnError(int @as, string ba) {
    if (eventSink != null) eventSink.FireError(@as, ba);
  }

  /// <summary>
  /// Unlike the base class, this forwards cookies even while tp is non-null; OnHeader still checks
  /// tp.
  /// </summary>
  public override void OnSetCookie(string @as, string ba, string bb, string bc, string bd, bool be) {
    if (eventSink != null) eventSink.FireSetCookie(@as, ba, bb, bc, bd, be);
  }

  public override void OnStatus(string @as, int ba, string bb) {
    if (eventSink != null) eventSink.FireStatus(@as, ba, bb);
  }

  public override void OnCharacters(string @as) {
    if (eventSink != null) eventSink.FireCharacters(@as);
  }

  public override void OnComment(string @as) {
    if (eventSink != null) eventSink.FireComment(@as);
  }

  public override void OnEndElement(string @as, string ba, string bb, bool bc) {
    if (eventSink != null) eventSink.FireEndElement(@as, ba, bb, bc);
  }

  public override void OnEndElementName(string @as) {
    if (eventSink != null) eventSink.FireEndElement("", @as, "", false);
  }

  public override void OnEndPrefixMapping(string @as) {
    if (eventSink != null) eventSink.FireEndPrefixMapping(@as);
  }

  public override void OnEvalEntity(string @as, string[] ba) {
    if (eventSink != null) eventSink.FireEvalEntity(@as, ba);
  }

  public override void OnIgnorableWhitespace(string @as) {
    if (eventSink != null) eventSink.FireIgnorableWhitespace(@as);
  }

  public override void OnMeta(string @as) {
    if (eventSink != null) eventSink.FireMeta(@as);
  }

  public override void OnProcessingInstruction(string @as) {
    if (eventSink != null) eventSink.FirePI(@as);
  }

  public override void OnSpecialSection(string @as, string ba) {
    if (eventSink != null) eventSink.FireSpecialSection(@as, ba);
  }

  public override void OnStartElement(string @as, string ba, string bb, bool bc) {
    if (eventSink != null) eventSink.FireStartElement(@as, ba, bb, bc);
  }

  public override void OnStartElementName(string @as) {
    if (eventSink != null) eventSink.FireStartElement("", @as, "", false);
  }

  public override void OnStartPrefixMapping(string @as, string ba) {
    if (eventSink != null) eventSink.FireStartPrefixMapping(@as, ba);
  }

  public override void FireSSLServerAuthentication(byte[] @as, string ba, string bb, string bc, bool[] bd) {
    if (eventSink != null) eventSink.FireSSLServerAuthentication(@as, ba, bb, bc, bd);
  }

  public override void FireSSLStatus(string @as) {
    if (eventSink != null) eventSink.FireSSLStatus(@as);
  }

  public override void Reset() {
    this.Initialize();
  }

 /// <summary>
 /// Form fields are cleared first, then U and Vz run, then base.Reset clears the parsers and the
 /// pending body.
 /// </summary>
 private void Initialize() {
   formFields.Clear();
   base.U();
   Vz();
   base.Reset();
 }
 
 public void AddFormField(string @as, string ba) {
   FormField be = new FormField();
   be.y(@as);
   be.m(ba);

   formFields.Add(be);
 }

  /// <summary>
  /// Reuses the single FormEncoder and clears it first, so the result holds only this call's text
  /// after P is applied.
  /// </summary>
  public byte[] EncodeBody(string @as)
    {
      this.FormEncoder.l();
      this.FormEncoder.V(@as);
      this.FormEncoder.P();
      return this.FormEncoder.i();
    }

 /// <summary>
 /// UseXml is set to false first so that the check after base.Get shows whether ParseXml ran. If
 /// ParseJson or the plain-text path handled the response, FinishQuery reparses it as XML. If
 /// base.Get throws, that step is skipped.
 /// </summary>
 public override void Get(string @as) {
   TextBuffer loop = new TextBuffer();

   UseXml = false;
   loop.V(@as);
   AppendFormFields(loop);
   base.Get(loop.k());
   if (! UseXml) FinishQuery();
 }

 /// <summary>
 /// Posts to the given URL with the form fields attached and stores no pending body. Because it is
 /// non-virtual and has the base signature, a call through an HttpClientBase reference reaches the
 /// base method instead.
 /// </summary>
 public void SetPendingBody(string @as) {
   TextBuffer loop = new TextBuffer();

   UseXml = false;
   loop.V(@as);
   AppendFormFields(loop);
   base.Post(loop.k());
   if (! UseXml) FinishQuery();
 }


 protected internal override string ProcessElement(FieldReader @as) {
   return base.ProcessElement(@as);
 }

 /**
  * Checks if we have any parameter-value pairs. If we do, we'll append the pairs
  * either to the content body with application/x-www-form-urlencoded content type,
  * or to the query string for everything else.
 */
  private void AppendFormFields(TextBuffer @as) { 
    
   if (formFields.r() > 0) {
        TextBuffer loop = new TextBuffer();
        int ba = 0;
        while (ba < formFields.r()) {
              FormField bb = (FormField)formFields.C(ba);
              loop.iJ(bb.T());
              loop.J('=');
              loop.iJ(bb.m());
              // The separator goes only between pairs, so two fields give
              // name1=value1&name2=value2, with each part as iJ writes it.
              if (ba < formFields.r() - 1) loop.J('&');
              ba++;
        }

        // Only when S returns 0 for this content type do the pairs go into the body; every other
        // type gets them on the URL.
        if (S(VH(), "application/x-www-form-urlencoded") == 0) { 
              TextBuffer jl = new TextBuffer();
              jl.y(VV());
              jl.i(loop.i());

              aQ(jl.i());
        } else {
             // A '?' found after position 0 means a query already exists, so '&' joins the new
             // pairs; otherwise '?' starts the query.
             if (@as.R("?") > 0)
                   @as.J('&');
             else
                   @as.J('?');

             @as.k(loop.k());
        }
    }
  }

  private void FinishQuery() {
   ParseXml();
  }
}

#pragma warning restore 1591
}
