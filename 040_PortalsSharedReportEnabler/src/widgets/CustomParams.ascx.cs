/*
 * Builds and manages a panel of input fields for a report's custom query parameters, and stores
 * each entered value separately for each report layout. The host page calls
 * AddCustomParamFieldsToPanel to create an editable field and a read-only label for each custom
 * parameter of the requested query. When the update button is pressed, the layout is saved, the
 * field values are copied into the parameter's saved values for the current layout, and the page
 * rebinds its data. Before rendering, the stored values are pushed back into the fields and
 * labels, and the collected validation errors are bound to a repeater.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using System.Xml.Linq;

using Portals.Shared.Locale;
using Portals.Shared.ReportEnabler.objects;

using log4net;
using log4net.Appender;

using B1ClientEnabler.Core;
using B1ClientEnabler.Core.Data;

using DevExpress.Web;

namespace Portals.Shared.ReportEnabler.widgets {
	public class CustomParams : System.Web.UI.UserControl {

		/// <summary>
		/// Control IDs are built from these prefixes; VIEW is inserted after a prefix for the
		/// read-only copies, so a parameter named Start gives ZVAL_Start for the editable field and
		/// ZVAL_VIEWStart for its read-only label.
		/// </summary>
		private const string CUSTOM_LABEL_PREFIX = "ZLBL_";
		private const string CUSTOM_FIELD_PREFIX = "ZVAL_";
		private const string CUSTOM_FIELD_READONLY = "VIEW";
		/// <summary>
		/// Set by AddCustomParamFieldsToPanel once a field has been created for a parameter of the
		/// requested query; HasControls exposes it.
		/// </summary>
		private bool addedControls;

		/// <summary>
		/// Created anew in OnInit, so messages last for one request only; validation fills it and
		/// OnPreRender binds it on postbacks.
		/// </summary>
		private List<string> errors;
		private BaseReportPage baseReportPage;

		protected HtmlGenericControl paramsListMin;
		protected LinkButton btnShowCustomParams;
		protected Panel pnlCustomParamsForm;
		protected Panel pnlCustomParams;
		protected HtmlGenericControl paramList;
		protected Button btnUpdate;
		protected Label ltlCustomParamsMessage;
		protected Repeater ulErrors;
		protected Literal ltlFormatInteger;
		protected Literal ltlFormatDecimal;
		protected Literal ltlFormatDate;
		protected Literal ltlFormatBlank;
		protected Literal ltlParamDropDownDefault;

		/// <summary>
		/// SaveLayout runs before the field values are read, and BindControlData runs after
		/// UpdateCustomParamValues so that the data source sees the new values.
		/// </summary>
		protected void btn_UpdateCustomParams(Object sender, EventArgs e) {
			baseReportPage.SaveLayout();
			UpdateCustomParamValues();
			baseReportPage.BindControlData();
			ShowEditParams();
		}
		/// <summary>
		/// Besides returning the result, this adds any format messages to the error list that is
		/// shown in OnPreRender.
		/// </summary>
		public bool ParametersValid() {
			return ValidateParameterValues();
		}

		protected override void OnInit(EventArgs e) {
			// An explicit cast, so hosting this control on a page that is not a BaseReportPage
			// throws InvalidCastException.
			this.baseReportPage = (BaseReportPage)this.Page;
			errors = new List<string>();
			base.OnInit(e);
		}

		protected override void OnPreRender(EventArgs e) {
			// need to update the fields after reading from the database
			UpdateCustomParamFieldValues();
			// The required-fields message appears only when the data source returned no rows and
			// the query has at least one custom parameter.
			if (this.baseReportPage.GetDataSourceRowCount() <= 0 && baseReportPage.QueryParams.FindAll(x => x.Type == ParamType.CUSTOM).Count > 0) {
				ShowMessage(Resources.AppStrings.LblAllFieldsRequiredForReport);
			} else {
				ShowMessage(string.Empty);
			}

			// Errors are bound only on postbacks, since no value has been submitted on the first
			// load.
			if (this.Page.IsPostBack) {
				this.ulErrors.DataSource = errors;
				this.ulErrors.DataBind();
			}
			if (baseReportPage.QueryParams.FindAll(x => x.Type == ParamType.CUSTOM).Count > 0) {
				this.btnShowCustomParams.Visible = true;
			} else {
				this.btnShowCustomParams.Visible = false;
			}

			// On the first load, when the report already has rows, the edit form starts collapsed
			// by adding a class.
			if (!this.Page.IsPostBack && this.baseReportPage.GetDataSourceRowCount() > 0) {
				this.pnlCustomParamsForm.CssClass += " hidden-param";
			}

			base.OnPreRender(e);
		}
		/// <summary>
		/// Acts only when the class string contains "hidden-params"; it then cuts the string at the
		/// first " hidden-param", which drops that class and everything after it.
		/// </summary>
		private void ShowEditParams() {
			if (this.pnlCustomParamsForm.CssClass.Contains("hidden-params")) {
				int index = this.pnlCustomParamsForm.CssClass.IndexOf(" hidden-param");
				this.pnlCustomParamsForm.CssClass = this.pnlCustomParamsForm.CssClass.Remove(index);
			}
		}

		/// <summary>
		/// For each custom parameter, takes the first saved value whose layout code matches the
		/// current layout and checks it against the data type. Each message is the label plus a
		/// localized suffix, and the Contains checks keep a message from being added twice.
		/// </summary>
		private bool ValidateParameterValues() {
			bool allOkay = true;
			// go through the form and make sure there is a value for each field
			foreach (var param in baseReportPage.QueryParams.FindAll(x => x.Type == ParamType.CUSTOM)) {
				CustomParamObject queryParam = param as CustomParamObject;
				CustomParamValue paramValue = null;
				if (queryParam.SavedValues.Where(x => x.LayoutCode == baseReportPage.GetLayout.Code).Count() > 0) {
					paramValue = queryParam.SavedValues.Where(x => x.LayoutCode == baseReportPage.GetLayout.Code).First();
				}
				if (paramValue != null) {
					switch (queryParam.DataType) {
						//"Text", "Integer", "Decimal", "DateTime", "List"
						case "Integer":
							// int.TryParse uses the current culture, so an empty or non-numeric
							// value such as "12a" fails.
							int result = int.MinValue;
							if (!int.TryParse(paramValue.Value, out result)) {
								if (!errors.Contains(queryParam.Label + " " + this.ltlFormatInteger.Text)) {
									errors.Add(queryParam.Label + " " + this.ltlFormatInteger.Text);
								}
								allOkay = false;
							}
							break;
						case "Decimal":
							decimal decimalValue;
							// A blank value fails here as well as an unparsable one.
							if (!string.IsNullOrWhiteSpace(paramValue.Value) && decimal.TryParse(paramValue.Value, out decimalValue)) {
								// don't want to error out
							} else {
								if (!errors.Contains(queryParam.Label + " " + this.ltlFormatDecimal.Text)) {
									errors.Add(queryParam.Label + " " + this.ltlFormatDecimal.Text);
								}
								allOkay = false;
							}
							break;
						case "DateTime":
							if (!string.IsNullOrWhiteSpace(paramValue.Value)) {
								// The value must match yyyyMMdd exactly; a value of any other
								// shape makes ParseExact throw a FormatException instead of adding
								// a message.
								DateTime value = DateTime.ParseExact(paramValue.Value, "yyyyMMdd", null);
								if (value.Year <= 0) {
									if (!errors.Contains(queryParam.Label + " " + this.ltlFormatDate.Text)) {
										errors.Add(queryParam.Label + " " + this.ltlFormatDate.Text);
									}
									allOkay = false;
								}
							} else {
								if (!errors.Contains(queryParam.Label + " " + this.ltlFormatDate.Text)) {
									errors.Add(queryParam.Label + " " + this.ltlFormatDate.Text);
								}
								allOkay = false;
							}
							break;
						case "List":
						case "Query":
						// Only these types remove their message again once a value is present.
						case "Text":
							if (string.IsNullOrWhiteSpace(paramValue.Value)) {
								if (!errors.Contains(queryParam.Label + " " + this.ltlFormatBlank.Text)) {
									errors.Add(queryParam.Label + " " + this.ltlFormatBlank.Text);
								}
								allOkay = false;
							} else {
								if (errors.Contains(queryParam.Label + " " + this.ltlFormatBlank.Text)) {
									errors.Remove(queryParam.Label + " " + this.ltlFormatBlank.Text);
								}
							}
							break;
						// Data types not listed here are not checked and count as valid.
						default:
							break;
					}
				} else {
					// A parameter with no saved value for this layout fails without adding any
					// message.
					allOkay = false;
				}
			}
			return allOkay;
		}

		/// <summary>
		/// Copies each editable field back into the parameter's stored value for the current
		/// layout, creating and appending a new value owned by the current web user when none
		/// exists yet. Nothing is persisted here.
		/// </summary>
		public void UpdateCustomParamValues() {
			foreach (var param in baseReportPage.QueryParams.FindAll(x => x.Type == ParamType.CUSTOM)) {
				string currentLayoutCode = baseReportPage.GetLayout.Code;
				CustomParamObject queryParam = param as CustomParamObject;
				Control findControl = this.paramList.FindControl(CUSTOM_FIELD_PREFIX + queryParam.ParamName);
				Control readOnlyControl = this.paramsListMin.FindControl(CUSTOM_FIELD_PREFIX + queryParam.ParamName);
				if (findControl != null && findControl.ID.Contains(CUSTOM_FIELD_PREFIX)) {
					// Recovers the parameter name by stripping the prefix, so ZVAL_Start gives
					// Start, and then takes the first parameter with that name.
					string paramName = findControl.ID.Substring(CUSTOM_FIELD_PREFIX.Length, findControl.ID.Length - CUSTOM_FIELD_PREFIX.Length);
					CustomParamObject customParam = baseReportPage.QueryParams.Find(x => x.ParamName == paramName) as CustomParamObject;
					CustomParamValue paramValue = null;
					if (customParam.SavedValues.Where(x => x.LayoutCode == currentLayoutCode).Count() > 0) {
						paramValue = customParam.SavedValues.Where(x => x.LayoutCode == currentLayoutCode).First();
					} else {
						paramValue = new CustomParamValue();
						paramValue.LayoutCode = currentLayoutCode;
						paramValue.ParamName = customParam.ParamName;
						paramValue.PortalQueryID = customParam.PortalQueryID;
						paramValue.AssignedUser = B1AuthenticationResultData.CurrentAuthenticationResultData.B1WebUserName;
						customParam.SavedValues.Add(paramValue);
					}

					if (findControl is TextBox) {
						paramValue.Value = (findControl as TextBox).Text;
					} else if (findControl is ASPxDateEdit) {
						ASPxDateEdit dateControl = findControl as ASPxDateEdit;
						// Builds a yyyyMMdd string; for 5 March 2024 the year gives "2024", month
						// 3 is padded to "03" and day 5 to "05", giving "20240305".
						StringBuilder dateSummary = new StringBuilder(); //YYYYMMDD
						if (!string.IsNullOrWhiteSpace(dateControl.Text)) {
							if (dateControl.Date.Year < 1000) {
								dateSummary.Append("0");
								dateSummary.Append(dateControl.Date.Year);
							} else if (dateControl.Date.Year < 100) {
								dateSummary.Append("00");
								dateSummary.Append(dateControl.Date.Year);
							} else if (dateControl.Date.Year < 10) {
								dateSummary.Append("000");
								dateSummary.Append(dateControl.Date.Year);
							} else {
								dateSummary.Append(dateControl.Date.Year);
							}
							if (dateControl.Date.Month < 10) {
								dateSummary.Append("0");
								dateSummary.Append(dateControl.Date.Month);
							} else {
								dateSummary.Append(dateControl.Date.Month);
							}
							if (dateControl.Date.Day < 10) {
								dateSummary.Append("0");
								dateSummary.Append(dateControl.Date.Day);
							} else {
								dateSummary.Append(dateControl.Date.Day);
							}
							paramValue.Value = dateSummary.ToString();
						} else {
							// An empty date stores an empty string, which the DateTime validation
							// then reports as a date error.
							paramValue.Value = dateSummary.ToString(); // empty
						}

					} else if (findControl is DropDownList) {
						// Picking the default entry stores its empty value, which the List and
						// Query validation treats as blank.
						paramValue.Value = (findControl as DropDownList).SelectedItem.Value;
					}
				}
			}
		}

		/// <summary>
		/// Does the reverse of UpdateCustomParamValues: it writes the stored value for the current
		/// layout into each editable field and into its ZVAL_VIEW read-only label, HTML-encoding
		/// any text that goes into a label.
		/// </summary>
		public void UpdateCustomParamFieldValues() {
			foreach (var param in baseReportPage.QueryParams.FindAll(x => x.Type == ParamType.CUSTOM)) {
				string currentLayoutCode = baseReportPage.GetLayout.Code;
				CustomParamObject queryParam = param as CustomParamObject;
				Control findControl = this.paramList.FindControl(CUSTOM_FIELD_PREFIX + queryParam.ParamName);
				Control readOnlyControl = this.paramsListMin.FindControl(CUSTOM_FIELD_PREFIX + CUSTOM_FIELD_READONLY + queryParam.ParamName);
				if (findControl != null) {
					CustomParamValue paramValue = null;
					if (queryParam.SavedValues.Where(x => x.LayoutCode == currentLayoutCode).Count() > 0) {
						paramValue = queryParam.SavedValues.Where(x => x.LayoutCode == currentLayoutCode).First();
					}
					if (paramValue != null) {
						if (findControl is TextBox) {
							(findControl as TextBox).Text = paramValue.Value;
							if (readOnlyControl != null) {
								(readOnlyControl as Label).Text = HttpUtility.HtmlEncode(paramValue.Value);
							}
						} else if (findControl is ASPxDateEdit) {
							ASPxDateEdit dateControl = findControl as ASPxDateEdit;
							try {
								// Stored dates are parsed with the invariant culture; a malformed
								// value resets the editor to its MinDate with empty text and
								// leaves the read-only label unchanged.
								DateTime paramDateValue = DateTime.ParseExact(paramValue.Value, "yyyyMMdd", LocaleHelper.InvariantCulture);
								dateControl.Date = paramDateValue;
								if (readOnlyControl != null) {
									(readOnlyControl as Label).Text = paramDateValue.ToShortDateString();
								}
							} catch (FormatException) {
								dateControl.Date = dateControl.MinDate;
								dateControl.Text = string.Empty;
							}
						} else if (findControl is DropDownList) {
							// Selects the item whose value equals the stored one and deselects all
							// the others, so a stored value that is not in the list leaves no item
							// marked as selected.
							foreach (ListItem item in (findControl as DropDownList).Items) {
								if (item.Value == paramValue.Value) {
									item.Selected = true;
									if (readOnlyControl != null) {
										(readOnlyControl as Label).Text = HttpUtility.HtmlEncode(item.Text);
									}
								} else {
									item.Selected = false;
								}
							}
						}
					} else {
						// With no stored value for this layout, the fields and labels are cleared
						// and the form is expanded so the user can fill it in.
						if (findControl is TextBox) {
							(findControl as TextBox).Text = "";
							(readOnlyControl as Label).Text = "";
						} else if (findControl is ASPxDateEdit) {
							(findControl as ASPxDateEdit).Date = (findControl as ASPxDateEdit).MinDate;
							(findControl as ASPxDateEdit).Text = string.Empty;
							(readOnlyControl as Label).Text = string.Empty;
						} else if (findControl is DropDownList) {
							foreach (ListItem item in (findControl as DropDownList).Items) {
								item.Selected = false;
							}
							(readOnlyControl as Label).Text = string.Empty;
						}
						this.ShowEditParams();
					}
				}
			}
		}

		/// <summary>
		/// Creates fields only for custom parameters whose PortalQueryID equals the Query value of
		/// the request. The IDs come from the parameter names, so posted values can map back to
		/// them only while the names stay the same between requests.
		/// </summary>
		public void AddCustomParamFieldsToPanel() {
			addedControls = false;
			string queryId = Request["Query"];
			var currentLayout = baseReportPage.GetLayout;
			foreach (var param in baseReportPage.QueryParams.FindAll(x => x.Type == ParamType.CUSTOM)) {

				CustomParamObject queryParam = param as CustomParamObject;
				HtmlGenericControl paramListItem = new HtmlGenericControl("li");
				HtmlGenericControl readOnlyListItem = new HtmlGenericControl("li");

				if (queryId == queryParam.PortalQueryID) {

					// Text, Integer and Decimal all use a plain text box; their format is checked
					// later by ValidateParameterValues.
					if (queryParam.DataType == "Text" || queryParam.DataType == "Integer" || queryParam.DataType == "Decimal") {
						Label hiddenLabel = new Label();
						hiddenLabel.ID = CUSTOM_LABEL_PREFIX + queryParam.ParamName;
						hiddenLabel.Text = queryParam.Label;

						Label viewLabel = new Label();
						viewLabel.ID = CUSTOM_LABEL_PREFIX + CUSTOM_FIELD_READONLY + queryParam.ParamName;
						viewLabel.Text = queryParam.Label;

						TextBox textBox = new TextBox();
						textBox.ID = CUSTOM_FIELD_PREFIX + queryParam.ParamName;
						textBox.CssClass = "custom-query-params-text";
						textBox.Attributes.Add("placeholder", queryParam.Label);

						Label hiddenText = new Label();
						hiddenText.ID = CUSTOM_FIELD_PREFIX + CUSTOM_FIELD_READONLY + queryParam.ParamName;

						paramListItem.Controls.Add(hiddenLabel);
						paramListItem.Controls.Add(textBox);
						readOnlyListItem.Controls.Add(viewLabel);
						readOnlyListItem.Controls.Add(hiddenText);

						paramList.Controls.Add(paramListItem);
						paramsListMin.Controls.Add(readOnlyListItem);
						addedControls = true;
					} else if (queryParam.DataType == "DateTime") {
						Label hiddenLabel = new Label();
						hiddenLabel.ID = CUSTOM_LABEL_PREFIX + queryParam.ParamName;
						hiddenLabel.Text = queryParam.Label;

						Label viewLabel = new Label();
						viewLabel.ID = CUSTOM_LABEL_PREFIX + CUSTOM_FIELD_READONLY + queryParam.ParamName;
						viewLabel.Text = queryParam.Label;

						ASPxDateEdit dateEdit = new ASPxDateEdit();
						dateEdit.ID = CUSTOM_FIELD_PREFIX + queryParam.ParamName;
						dateEdit.UseMaskBehavior = true;
						dateEdit.Attributes.Add("placeholder", queryParam.Label);

						Label hiddenText = new Label();
						hiddenText.ID = CUSTOM_FIELD_PREFIX + CUSTOM_FIELD_READONLY + queryParam.ParamName;

						paramListItem.Controls.Add(hiddenLabel);
						paramListItem.Controls.Add(dateEdit);
						readOnlyListItem.Controls.Add(viewLabel);
						readOnlyListItem.Controls.Add(hiddenText);
						paramList.Controls.Add(paramListItem);
						paramsListMin.Controls.Add(readOnlyListItem);
						addedControls = true;
					} else if (queryParam.DataType == "List" || queryParam.DataType == "Query") {
						// List and Query parameters get a drop-down, wrapped in a div with the
						// select-container class.
						HtmlGenericControl selectContainer = new HtmlGenericControl("div");
						selectContainer.Attributes.Add("class", "select-container");

						Label hiddenLabel = new Label();
						hiddenLabel.ID = CUSTOM_LABEL_PREFIX + queryParam.ParamName;
						hiddenLabel.Text = queryParam.Label;

						Label viewLabel = new Label();
						viewLabel.ID = CUSTOM_LABEL_PREFIX + CUSTOM_FIELD_READONLY + queryParam.ParamName;
						viewLabel.Text = queryParam.Label;

						DropDownList dropDown = new DropDownList();
						dropDown.ID = CUSTOM_FIELD_PREFIX + queryParam.ParamName;
						dropDown.CssClass = "custom-query-params-select";
						foreach (CustomParamListChoices choice in queryParam.ListChoices) {
							ListItem item = new ListItem();
							item.Text = choice.Text;
							item.Value = choice.Value;
							dropDown.Items.Add(item);
						}
						ListItem defaultItem = new ListItem() {
							Text = this.ltlParamDropDownDefault.Text,
							Value = ""
						};
						// The default entry is inserted ahead of the choices with an empty value,
						// so it is the first option shown.
						dropDown.Items.Insert(0, defaultItem);

						selectContainer.Controls.Add(dropDown);
						paramListItem.Controls.Add(hiddenLabel);
						paramListItem.Controls.Add(selectContainer);
						paramList.Controls.Add(paramListItem);

						Label hiddenText = new Label();
						hiddenText.ID = CUSTOM_FIELD_PREFIX + CUSTOM_FIELD_READONLY + queryParam.ParamName;
						readOnlyListItem.Controls.Add(viewLabel);
						readOnlyListItem.Controls.Add(hiddenText);
						paramsListMin.Controls.Add(readOnlyListItem);
						addedControls = true;
					} else {
						// An unsupported data type throws, which stops building the remaining
						// parameters.
						addedControls = false;
						throw new NotImplementedException(string.Format("{0} {1}", Resources.AppStrings.LblUnsupportedDataType, queryParam.DataType));
					}
				}
			}
			// The whole control is hidden when no parameter belongs to the requested query.
			if (!addedControls) {
				this.Visible = false;
			}
		}

		public bool HasControls {
			get {
				return this.addedControls;
			}
		}

		/// <summary>
		/// A null, empty or whitespace message hides the label.
		/// </summary>
		public void ShowMessage(string message) {
			if (string.IsNullOrWhiteSpace(message)) {
				this.ltlCustomParamsMessage.Text = string.Empty;
				this.ltlCustomParamsMessage.Visible = false;
			} else {
				this.ltlCustomParamsMessage.Text = message;
				this.ltlCustomParamsMessage.Visible = true;
			}
		}
	}
}
