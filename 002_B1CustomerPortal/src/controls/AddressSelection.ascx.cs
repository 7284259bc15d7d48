/*
 * Lets the user pick an address of one type from a drop-down filled by a B1 data source. It then
 * shows the chosen address read-only, or, when custom addresses are enabled, an editable form with
 * country and state lists. On the first GET, OnInit fetches the list as XML, binds it and caches
 * the DataSet in session. Later requests and callbacks read that cache in AddressBound without
 * fetching again. OnPreRender picks which view to fill, and both paths raise OnAddressBound when
 * their panel is serving a callback. AddressType must be set before OnInit, since the request URI
 * and the session key both use it.
 */
using System;
using System.Data;
using System.IO;
using System.Xml;
using B1CustomerPortal.utility;
using B1ClientEnabler.Core.UI;
using DevExpress.Web;
using System.Linq;

namespace B1CustomerPortal.controls {
    public partial class AddressSelection : System.Web.UI.UserControl {
        private string _addressType;

        public string AddressType {
            get { return _addressType; }
            set { _addressType = value; }
        }

        public string AddressCode {
            // Returns the selected item's Value, which AddressBound matches against the Address
            // column, or "c" for the custom entry; empty when nothing is selected.
            get {
                if (addressList.SelectedItem != null) {
                    return addressList.SelectedItem.Value.ToString();
                }
                return string.Empty;
            }

            set {
                // An unknown code falls back to the first item instead of leaving the selection
                // unchanged.
                if (addressList.Items.FindByValue(value) != null) {
                    addressList.SelectedIndex = addressList.Items.IndexOfValue(value);
                } else {
                    addressList.SelectedIndex = 0;
                }
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsCallback)
            {
                // Fixed client names replace generated ones when the ClientID contains "billing"
                // or "shipping", so two instances get distinct, predictable names; this runs after
                // OnInit and overrides the addressDetails name set there.
                if (addressList.ClientID.Contains("billing"))
                {
                    addressList.ClientInstanceName = "billingAddress";
                    addressDetails.ClientInstanceName = "billingPanel";
                    addressEdit.ClientInstanceName = "billingEdit";
                    ddlAddressCountry.ClientInstanceName = "billingCountry";
                }
                else if (addressList.ClientID.Contains("shipping"))
                {
                    addressList.ClientInstanceName = "shippingAddress";
                    addressDetails.ClientInstanceName = "shippingPanel";
                    addressEdit.ClientInstanceName = "shippingEdit";
                    ddlAddressCountry.ClientInstanceName = "shippingCountry";
                }
            }
        }

        protected override void OnInit(EventArgs e) {
            addressDetails.ClientInstanceName = ClientID + "_addressDetails";
            // The address type is appended to the data source URI before DataBind fetches the XML.
            if (!IsPostBack && !Page.IsCallback) {
                //LoadingData should only ever be executed once.
                LoadingData.URI += "&addresstype=" + AddressType;
                LoadingData.DataBind();
                // Setup the dataset
                DataSet ds = new DataSet();
                XmlReader xmlReader = new XmlTextReader(new StringReader(LoadingData.Data));
                ds.ReadXml(xmlReader);
                addressList.DataSource = ds.Tables[0];
                addressList.DataBind();
                if (Global.OrderPadConfig.EnableCustomAddress)
                {
                    // This extra item's value "c" is what AddressCode and OnPreRender test to
                    // detect the custom address choice.
                    ListEditItem customAddressItem = new ListEditItem(Resources.AppStrings.LblCustomAddress, "c");

                    addressList.Items.Add(customAddressItem);
                }
                // Cached so AddressBound can find the full row for any later selection without
                // another fetch.
                SessionAddress = ds;
                DataBindCountryStates();
            }
            base.OnInit(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The custom entry binds the edit form only on the first GET; any other selection
            // refreshes the read-only details on every render.
            if (AddressCode == "c")
            {
                if (!Page.IsPostBack && !Page.IsCallback)
                {
                    AddressEditBound(null, null);
                }
            }
            else
            {
                AddressBound(null, null);
            }
            base.OnPreRender(e);
        }

        /// <summary>
        /// Clears the state text and rebinds both lists so the states match the selected country,
        /// then raises OnAddressBound only when addressEdit is in a callback.
        /// </summary>
        protected void AddressEditBound(object source, CallbackEventArgsBase e)
        {
            ddlAddressState.Text = string.Empty;
            DataBindCountryStates();
            if (addressEdit.IsCallback)
            {
                if (_addressBound != null)
                {
                    _addressBound(source, e);
                }
            }
        }

        public void AddressBound(object source, CallbackEventArgsBase e) {
            string selectedValue = (addressList.SelectedItem != null)
                                       ? addressList.SelectedItem.Value.ToString()
                                       : string.Empty;

            // Single quotes are doubled for the DataTable.Select filter, e.g. O'Hara becomes
            // 'O''Hara' so the quote does not end the literal.
            selectedValue = selectedValue.Replace("'", "''");
            DataSet addresses = SessionAddress;
            DataRow[] selectedAddress = (addresses != null)
                                            ? addresses.Tables[0].Select("Address = '" + selectedValue + "'")
                                            : new DataRow[0];
            // Only the first matching row is shown; with no match or no cached DataSet the
            // literals keep their previous text.
            if (selectedAddress.Length > 0) {
                name.Text = selectedAddress[0]["Address"].ToString();
                street.Text = selectedAddress[0]["Street"].ToString();
                block.Text = selectedAddress[0]["Block"].ToString();
                city.Text = selectedAddress[0]["City"].ToString();
                state.Text = selectedAddress[0]["State"].ToString();
                country.Text = selectedAddress[0]["Country"].ToString();
                zip.Text = selectedAddress[0]["ZipCode"].ToString();
            }

            // Handlers run only during addressDetails callbacks, not when OnPreRender calls this
            // with null arguments.
            if (addressDetails.IsCallback)
            {
                if (_addressBound != null)
                {
                    _addressBound(source, e);
                }
            }
        }

        /// <summary>
        /// With no country selected, the item valued "US" is selected; states are bound only if
        /// some country ends up selected.
        /// </summary>
        private void DataBindCountryStates()
        {
            ddlAddressCountry.DataSource = Global.CustomerPortalConfig.CountryState.Values;
            ddlAddressCountry.DataBind();
            if (ddlAddressCountry.SelectedItem == null)
            {
                foreach (ListEditItem item in ddlAddressCountry.Items)
                {
                    if (item.Value != null && item.Value.ToString() == "US")
                    {
                        item.Selected = true;
                    }
                }
            }
            if (ddlAddressCountry.SelectedItem != null) {
                ddlAddressState.DataSource =
                    Global.CustomerPortalConfig.CountryState[ddlAddressCountry.SelectedItem.Value.ToString()].States.
                        Values;
                ddlAddressState.DataBind();
            }
        }

        protected event AddressBoundDelegate _addressBound;
        public delegate void AddressBoundDelegate(object sender, CallbackEventArgsBase e);
        /// <summary>
        /// Only one handler is kept: add is ignored while one is attached, and remove is skipped
        /// when none is.
        /// </summary>
        public event AddressBoundDelegate OnAddressBound {
            add {
                if (_addressBound == null) {
                    _addressBound += value;
                }
            }
            remove {
                if (_addressBound != null) {
                    _addressBound -= value;
                }
            }
        }

        /// <summary>
        /// Keyed by "AddressList_" plus AddressType, so each address type has its own cached
        /// DataSet per session; the getter returns null until OnInit stores one.
        /// </summary>
        public DataSet SessionAddress
        {
            get
            {
                return (DataSet)Session["AddressList_" + AddressType];
            }
            set
            {
                if (Session["AddressList_" + AddressType] == null)
                {
                    Session.Add("AddressList_" + AddressType, value);
                }
                else {
                    Session["AddressList_" + AddressType] = value;
                }
            }
        }

        public string CustomStreet {
            get { return tbStreet.Text; }
            set { tbStreet.Text = value; }
        }

        public string CustomCity {
            get { return tbCity.Text; }
            set { tbCity.Text = value; }
        }

        public string CustomState {
            get {
                return (ddlAddressState.Value != null) ? ddlAddressState.Value.ToString() : String.Empty;
            }

            set {
                // A value missing from the current state list selects the first state.
                if (ddlAddressState.Items.FindByValue(value) != null) {
                    ddlAddressState.SelectedIndex = ddlAddressState.Items.IndexOfValue(value);
                } else {
                    ddlAddressState.SelectedIndex = 0;
                }
            }
        }

        public string CustomCountry {
            get {
                return (ddlAddressCountry.Value != null) ? ddlAddressCountry.SelectedItem.Value.ToString() : String.Empty;
            }

            set {
                // A known country is selected and its states rebound; an unknown one selects the
                // first country without rebinding states, so set CustomCountry before CustomState.
                if (ddlAddressCountry.Items.FindByValue(value) != null) {
                    ddlAddressCountry.SelectedIndex = ddlAddressCountry.Items.IndexOfValue(value);
                    DataBindCountryStates();
                } else {
                    ddlAddressCountry.SelectedIndex = 0;
                }
            }
        }

        public string CustomZip {
            get { return tbZip.Text; }
            set { tbZip.Text = value; }
        }
    }
}
