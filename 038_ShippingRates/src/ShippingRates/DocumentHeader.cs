/*
 * Holds the four header strings of one record that AddOnInfo.AddHeader builds and its indexed
 * getters read back, each in its own TextBuffer written through V() and read through k().
 */
using System;

namespace ShippingRates {
	
  internal sealed class DocumentHeader {
		

    protected TextBuffer transportHeader = new TextBuffer();

    protected TextBuffer containerHeader = new TextBuffer();

    protected TextBuffer aesHeader = new TextBuffer();

    protected TextBuffer sedHeader = new TextBuffer();

    /// <summary>
    /// There is nothing to set up, because the four buffers already come from their field
    /// initializers.
    /// </summary>
    public DocumentHeader() {
    }

    public String GetSedHeader() {
      return sedHeader.k();
    }

    public String GetTransportHeader() {
      return transportHeader.k();
    }

    public String GetContainerHeader() {
      return containerHeader.k();
    }

    public String GetAesHeader() {
      return aesHeader.k();
    }

    public void SetSedHeader(String value) {
      sedHeader.V(value);
    }

    public void SetAesHeader(String value) {
      aesHeader.V(value);
    }

    public void SetTransportHeader(String value) {
      transportHeader.V(value);
    }

    public void SetContainerHeader(String value) {
      containerHeader.V(value);
    }

  }

}
