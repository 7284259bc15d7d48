/*
 * Builds location-search and address-validation requests as XML, sends them, and reads the replies
 * into result lists. Callers fill in the address, company name, phone number, coordinates,
 * criterion, sort kind and constraint options through the setters, then call GetRequestText or
 * ValidateAddresses. Each of these writes its request, sends it through the base class, checks for
 * a fault and parses notifications. Each throws EngineException 527 when the reply holds no
 * results but errors were recorded. A search fills both locations and addressResults, while
 * validation fills only addressResults through LoadAddressResults. Reset restores the defaults and
 * runs once from the constructor.
 */
using System;
using ShippingRates;
namespace ShippingRates
{
	internal sealed class LocationSearchClient : FedExFreightRequest
	{
		/// <summary>
		/// Selects the LocationsSearchCriterion text through GetCriterionName: 0 gives ADDRESS, 1
		/// gives GEOGRAPHIC_COORDINATES and 2 gives PHONE_NUMBER; any other value sends an empty
		/// string. Reset sets it back to 0.
		/// </summary>
		private int criterionType;
		/// <summary>
		/// Selects the SortDetail criterion through GetSortCriterionName, from 0 to 3; any other
		/// value sends an empty criterion. Reset sets it back to 0.
		/// </summary>
		private int sortKind;
		/// <summary>
		/// Stored and returned by Mode and SetMode only; Reset does not change it.
		/// </summary>
		private int mode;
		private bool searchFlag;
		/// <summary>
		/// Receives the messages passed to OnNotification; the constructor sets it only when the
		/// owner implements IValidationComponent, so it can stay null.
		/// </summary>
		internal IValidationComponent Notifier;
		private TextBuffer companyName = new TextBuffer();
		/// <summary>
		/// Sent as the Units of RadiusDistance; Reset sets it to MI, and GetParameter can read or
		/// replace it under the name DistanceUnits.
		/// </summary>
		private TextBuffer distanceUnits = new TextBuffer();
		private TextBuffer phoneNumber = new TextBuffer();
		/// <summary>
		/// Holds the raw coordinate text; FormatCoordinates reshapes it before it goes into the
		/// search request.
		/// </summary>
		private TextBuffer geographicCoordinates = new TextBuffer();
		private AddressData address = new AddressData();
		/// <summary>
		/// Supplies the bit masks and values for the Constraints block of the search request.
		/// SetSearchOptions replaces the whole object, and Reset leaves it unchanged.
		/// </summary>
		private LocationConstraintData searchOptions = new LocationConstraintData();
		/// <summary>
		/// Filled with one LocationDetail per AddressToLocationRelationships entry in the search
		/// reply.
		/// </summary>
		private ItemList locations = new ItemList();
		/// <summary>
		/// Shared by both requests: a search stores one matched-address record per relationship,
		/// and validation stores one record per ProposedAddressDetails entry.
		/// </summary>
		private ItemList addressResults = new ItemList();
		/// <summary>
		/// Scratch buffer that BuildChangesSummary clears and refills on each call, so its contents
		/// last only until the next call.
		/// </summary>
		internal TextBuffer changeSummary = new TextBuffer();
		/// <summary>
		/// Any EngineException from the initial Reset is swallowed, so construction does not fail
		/// there.
		/// </summary>
		public LocationSearchClient(object owner, object context) : base(owner, context)
		{
			if (owner is IValidationComponent)
			{
				this.Notifier = (IValidationComponent)owner;
			}
			try
			{
				this.Reset();
			}
			catch (EngineException)
			{
			}
		}
		public ItemList LocationResults()
		{
			return this.locations;
		}
		public ItemList GetNotificationText()
		{
			return this.addressResults;
		}
		/// <summary>
		/// Returns the address object that both requests serialize under the Address element.
		/// </summary>
		public AddressData GetWeightUnit()
		{
			return this.address;
		}
		public void SetAddress(AddressData value)
		{
			this.address = value;
		}
		/// <summary>
		/// Returns the constraint object read by the Write helpers and by the Constraints block of
		/// GetRequestText.
		/// </summary>
		public LocationConstraintData GetSizeUnit()
		{
			return this.searchOptions;
		}
		public void SetSearchOptions(LocationConstraintData value)
		{
			this.searchOptions = value;
		}
		/// <summary>
		/// Returns the company-name text that ValidateAddresses sends as CompanyName.
		/// </summary>
		public string GetConnectionKey()
		{
			return this.companyName.k();
		}
		/// <summary>
		/// Returns the raw coordinate text, before FormatCoordinates reshapes it.
		/// </summary>
		public string GetAccountNumber()
		{
			return this.geographicCoordinates.k();
		}
		public string GetCurrency()
		{
			return this.phoneNumber.k();
		}
		public int CriterionType()
		{
			return this.criterionType;
		}
		/// <summary>
		/// Returns the sort selector that GetSortCriterionName maps to a Criterion value.
		/// </summary>
		public int GetSettings()
		{
			return this.sortKind;
		}
		public int Mode()
		{
			return this.mode;
		}
		public void SetCompanyName(string value)
		{
			this.companyName.V(value);
		}
		public void SetGeographicCoordinates(string value)
		{
			this.geographicCoordinates.V(value);
		}
		public void SetPhoneNumber(string value)
		{
			this.phoneNumber.V(value);
		}
		public void SetCriterionType(int value)
		{
			this.criterionType = value;
		}
		public void SetSortKind(int value)
		{
			this.sortKind = value;
		}
		public void SetMode(int value)
		{
			this.mode = value;
		}
		/// <summary>
		/// The reply paths depend on useSoap: with SOAP the reply sits under Envelope/Body, and
		/// without it the reply element is at the root.
		/// </summary>
		private string SearchReplyPath()
		{
			return (this.useSoap ? "/Envelope/Body/SearchLocationsReply/" : "/SearchLocationsReply/");
		}
		private string ValidationReplyPath()
		{
			return (this.useSoap ? "/Envelope/Body/AddressValidationReply/" : "/AddressValidationReply/");
		}
		private string AddressResultsPath()
		{
			return (this.useSoap ? "/Envelope/Body/AddressValidationReply/AddressResults/" : "/AddressValidationReply/AddressResults/");
		}
		/// <summary>
		/// The zero-based index is passed as index + 1 and the result is reduced by 1, so callers
		/// use zero-based positions while the path lookup uses one-based ones.
		/// </summary>
		private string GetProposedValue(string field, int index)
		{
			return this.y(this.AddressResultsPath(), FedExFreightRequest.L(this.AddressResultsPath(), "ProposedAddressDetails", index + 1) - 1, field);
		}
		private string GetCriterionName()
		{
			switch (this.criterionType)
			{
			case 0:
				return "ADDRESS";
			case 1:
				return "GEOGRAPHIC_COORDINATES";
			case 2:
				return "PHONE_NUMBER";
			default:
				return "";
			}
		}
		private string GetSortCriterionName()
		{
			switch (this.sortKind)
			{
			case 0:
				return "DISTANCE";
			case 1:
				return "LATEST_EXPRESS_DROPOFF_TIME";
			case 2:
				return "LATEST_GROUND_DROPOFF_TIME";
			case 3:
				return "LOCATION_TYPE";
			default:
				return "";
			}
		}
		/// <summary>
		/// Maps a carrier number to its display name, from 0 (FedEx Cargo) to 5 (FedEx Smart Post);
		/// any other number gives an empty string.
		/// </summary>
		private string GetCarrierName(int carrier)
		{
			switch (carrier)
			{
			case 0:
				return "FedEx Cargo";
			case 1:
				return "FedEx Express";
			case 2:
				return "FedEx Ground";
			case 3:
				return "FedEx Custom Critical";
			case 4:
				return "FedEx Freight";
			case 5:
				return "FedEx Smart Post";
			default:
				return "";
			}
		}
		/// <summary>
		/// Writes one RequiredLocationAttributes entry for each set bit of the mask, in the order
		/// the checks appear; for example, a mask of 5 gives ACCEPTS_CASH and then
		/// COPY_AND_PRINT_SERVICES. Bits above 16777216 are ignored, and the method always returns
		/// 0.
		/// </summary>
		private int WriteRequiredAttributes(XmlWriter writer)
		{
			int flags = this.searchOptions.N();
			if ((flags & 1) != 0)
			{
				writer.i("RequiredLocationAttributes", "ACCEPTS_CASH");
			}
			if ((flags & 2) != 0)
			{
				writer.i("RequiredLocationAttributes", "ALREADY_OPEN");
			}
			if ((flags & 4) != 0)
			{
				writer.i("RequiredLocationAttributes", "COPY_AND_PRINT_SERVICES");
			}
			if ((flags & 8) != 0)
			{
				writer.i("RequiredLocationAttributes", "DANGEROUS_GOODS_SERVICES");
			}
			if ((flags & 16) != 0)
			{
				writer.i("RequiredLocationAttributes", "DIRECT_MAIL_SERVICES");
			}
			if ((flags & 32) != 0)
			{
				writer.i("RequiredLocationAttributes", "EXPRESS_FREIGHT_DROPOFFS");
			}
			if ((flags & 64) != 0)
			{
				writer.i("RequiredLocationAttributes", "EXPRESS_PARCEL_DROPOFFS");
			}
			if ((flags & 128) != 0)
			{
				writer.i("RequiredLocationAttributes", "FEDEX_FREIGHT_DROPOFFS");
			}
			if ((flags & 256) != 0)
			{
				writer.i("RequiredLocationAttributes", "GROUND_DROPOFFS");
			}
			if ((flags & 512) != 0)
			{
				writer.i("RequiredLocationAttributes", "GROUND_HOME_DELIVERY_DROPOFFS");
			}
			if ((flags & 1024) != 0)
			{
				writer.i("RequiredLocationAttributes", "LOCATION_IS_IN_AIRPORT");
			}
			if ((flags & 2048) != 0)
			{
				writer.i("RequiredLocationAttributes", "NOTARY_SERVICES");
			}
			if ((flags & 4096) != 0)
			{
				writer.i("RequiredLocationAttributes", "OBSERVES_DAY_LIGHT_SAVINGS_TIMES");
			}
			if ((flags & 8192) != 0)
			{
				writer.i("RequiredLocationAttributes", "OPEN_TWENTY_FOUR_HOURS");
			}
			// The 32768 check comes before the 16384 check, so PACK_AND_SHIP is written ahead of
			// PACKAGING_SUPPLIES when both bits are set.
			if ((flags & 32768) != 0)
			{
				writer.i("RequiredLocationAttributes", "PACK_AND_SHIP");
			}
			if ((flags & 16384) != 0)
			{
				writer.i("RequiredLocationAttributes", "PACKAGING_SUPPLIES");
			}
			if ((flags & 65536) != 0)
			{
				writer.i("RequiredLocationAttributes", "PASSPORT_PHOTO_SERVICES");
			}
			if ((flags & 131072) != 0)
			{
				writer.i("RequiredLocationAttributes", "RETURNS_SERVICES");
			}
			if ((flags & 262144) != 0)
			{
				writer.i("RequiredLocationAttributes", "SATURDAY_DROPOFFS");
			}
			if ((flags & 524288) != 0)
			{
				writer.i("RequiredLocationAttributes", "SATURDAY_EXPRESS_HOLD_AT_LOCATION");
			}
			if ((flags & 1048576) != 0)
			{
				writer.i("RequiredLocationAttributes", "SIGNS_AND_BANNERS_SERVICE");
			}
			if ((flags & 2097152) != 0)
			{
				writer.i("RequiredLocationAttributes", "SONY_PICTURE_STATION");
			}
			if ((flags & 4194304) != 0)
			{
				writer.i("RequiredLocationAttributes", "VIDEO_CONFERENCING");
			}
			if ((flags & 8388608) != 0)
			{
				writer.i("RequiredLocationAttributes", "WEEKDAY_EXPRESS_HOLD_AT_LOCATION");
			}
			if ((flags & 16777216) != 0)
			{
				writer.i("RequiredLocationAttributes", "WEEKDAY_GROUND_HOLD_AT_LOCATION");
			}
			return 0;
		}
		/// <summary>
		/// Empty input gives an empty result. When the comma position found is greater than zero,
		/// each side of the comma gets a leading "+" unless it already begins with "-" or "+", and
		/// a "/" is added after the second part. A comma at position 0, or no comma at all, leaves
		/// the input unchanged.
		/// </summary>
		private string FormatCoordinates(string coordinates)
		{
			TextBuffer result = new TextBuffer();
			if (this.GetLength(coordinates) > 0)
			{
				TextBuffer part = new TextBuffer();
				part.V(coordinates);
				int commaIndex = part.T(',');
				if (commaIndex > 0)
				{
					part.J(0, commaIndex);
					part.E();
					if (!part.h("-") && !part.h("+"))
					{
						result.k("+");
					}
					result.k(part.k());
					part.V(coordinates);
					part.P(commaIndex + 1);
					part.E();
					if (!part.h("-") && !part.h("+"))
					{
						result.k("+");
					}
					result.k(part.k());
					result.k("/");
				}
				else
				{
					result.V(coordinates);
				}
			}
			return result.k();
		}
		/// <summary>
		/// Reads a field under the zero-based relationship entry of the search reply, using the
		/// same index-plus-one, result-minus-one conversion as GetProposedValue.
		/// </summary>
		private string GetRelationshipValue(string field, int index)
		{
			return this.y(this.SearchReplyPath(), FedExFreightRequest.L(this.SearchReplyPath(), "AddressToLocationRelationships", index + 1) - 1, field);
		}
		private int GetRelationshipInt(string field, int index)
		{
			return this.c(this.SearchReplyPath(), FedExFreightRequest.L(this.SearchReplyPath(), "AddressToLocationRelationships", index + 1) - 1, field);
		}
		/// <summary>
		/// Builds the path to the relationship's LocationDetail with the one-based bracket index.
		/// For example, relationship 0 maps to position 0 and gives "[1]". It then finds the
		/// element at the zero-based index within that detail and reads "/field" under it.
		/// </summary>
		private string GetDetailValue(string element, int relationship, int index, string field)
		{
			int relationshipIndex = FedExFreightRequest.L(this.SearchReplyPath(), "AddressToLocationRelationships", relationship + 1) - 1;
			TextBuffer path = new TextBuffer();
			path.V(this.SearchReplyPath());
			path.k("[");
			path.l(relationshipIndex + 1);
			path.k("]/DistanceAndLocationDetails/LocationDetail/");
			int elementIndex = FedExFreightRequest.L(path.k(), element, index + 1) - 1;
			TextBuffer fieldPath = new TextBuffer();
			fieldPath.k("/");
			fieldPath.k(field);
			return this.y(path.k(), elementIndex, fieldPath.k());
		}
		/// <summary>
		/// Works like GetDetailValue, but goes one level deeper: within the selected element it
		/// finds the child at childIndex and reads the field under that child.
		/// </summary>
		private string GetCarrierDetailValue(string element, int relationship, int index, string child, int childIndex, string field)
		{
			int relationshipIndex = FedExFreightRequest.L(this.SearchReplyPath(), "AddressToLocationRelationships", relationship + 1) - 1;
			TextBuffer path = new TextBuffer();
			path.V(this.SearchReplyPath());
			path.k("[");
			path.l(relationshipIndex + 1);
			path.k("]/DistanceAndLocationDetails/LocationDetail");
			int elementIndex = FedExFreightRequest.L(path.k(), element, index + 1) - 1;
			path.k("/[");
			path.l(elementIndex + 1);
			path.k("]/");
			int childPosition = FedExFreightRequest.L(path.k(), child, childIndex + 1) - 1;
			TextBuffer fieldPath = new TextBuffer();
			fieldPath.k("/");
			fieldPath.k(field);
			return this.y(path.k(), childPosition, fieldPath.k());
		}
		/// <summary>
		/// For each Attributes entry under basePath, the reply text is compared with the known
		/// names. Only the first name that gives a comparison result of 0 triggers its marker call
		/// on the location, and text that matches no name is ignored. The method always returns 0.
		/// </summary>
		private int ParseAttributes(LocationDetail location, string basePath, int relationshipIndex)
		{
			int count = this.i(basePath, "Attributes");
			for (int i = 0; i < count; i++)
			{
				int attributeIndex = FedExFreightRequest.L(basePath, "Attributes", i + 1) - 1;
				string text = this.j(this.SearchReplyPath(), relationshipIndex, "/DistanceAndLocationDetails/LocationDetail/", attributeIndex);
				if (this.y(text, "ACCEPTS_CASH") == 0)
				{
					location.FJ();
				}
				else
				{
					if (this.y(text, "ALREADY_OPEN") == 0)
					{
						location.FQ();
					}
					else
					{
						if (this.y(text, "COPY_AND_PRINT_SERVICES") == 0)
						{
							location.FR();
						}
						else
						{
							if (this.y(text, "DANGEROUS_GOODS_SERVICES") == 0)
							{
								location.FL();
							}
							else
							{
								if (this.y(text, "DIRECT_MAIL_SERVICES") == 0)
								{
									location.Fd();
								}
								else
								{
									if (this.y(text, "EXPRESS_FREIGHT_DROPOFFS") == 0)
									{
										location.Fs();
									}
									else
									{
										if (this.y(text, "EXPRESS_PARCEL_DROPOFFS") == 0)
										{
											location.FN();
										}
										else
										{
											if (this.y(text, "FEDEX_FREIGHT_DROPOFFS") == 0)
											{
												location.FE();
											}
											else
											{
												if (this.y(text, "GROUND_DROPOFFS") == 0)
												{
													location.Fa();
												}
												else
												{
													if (this.y(text, "GROUND_HOME_DELIVERY_DROPOFFS") == 0)
													{
														location.FB();
													}
													else
													{
														if (this.y(text, "LOCATION_IS_IN_AIRPORT") == 0)
														{
															location.FP();
														}
														else
														{
															if (this.y(text, "NOTARY_SERVICES") == 0)
															{
																location.FH();
															}
															else
															{
																if (this.y(text, "OBSERVES_DAY_LIGHT_SAVING_TIMES") == 0)
																{
																	location.Fv();
																}
																else
																{
																	if (this.y(text, "OPEN_TWENTY_FOUR_HOURS") == 0)
																	{
																		location.FT();
																	}
																	else
																	{
																		if (this.y(text, "PACKAGING_SUPPLIES") == 0)
																		{
																			location.Fm();
																		}
																		else
																		{
																			if (this.y(text, "PACK_AND_SHIP") == 0)
																			{
																				location.Fz();
																			}
																			else
																			{
																				if (this.y(text, "PASSPORT_PHOTO_SERVICES") == 0)
																				{
																					location.KY();
																				}
																				else
																				{
																					if (this.y(text, "RETURNS_SERVICES") == 0)
																					{
																						location.KF();
																					}
																					else
																					{
																						if (this.y(text, "SATURDAY_DROPOFFS") == 0)
																						{
																							location.Kg();
																						}
																						else
																						{
																							if (this.y(text, "SATURDAY_EXPRESS_HOLD_AT_LOCATION") == 0)
																							{
																								location.KC();
																							}
																							else
																							{
																								if (this.y(text, "SIGNS_AND_BANNERS_SERVICE") == 0)
																								{
																									location.KX();
																								}
																								else
																								{
																									if (this.y(text, "SONY_PICTURE_STATION") == 0)
																									{
																										location.Kw();
																									}
																									else
																									{
																										if (this.y(text, "VIDEO_CONFERENCING") == 0)
																										{
																											location.KU();
																										}
																										else
																										{
																											if (this.y(text, "WEEKDAY_EXPRESS_HOLD_AT_LOCATION") == 0)
																											{
																												location.KJ();
																											}
																											else
																											{
																												if (this.y(text, "WEEKDAY_GROUND_HOLD_AT_LOCATION") == 0)
																												{
																													location.KQ();
																												}
																											}
																										}
																									}
																								}
																							}
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return 0;
		}
		/// <summary>
		/// The checks run in order and the first match wins. Text that matches none of them also
		/// returns 0, the same value as FEDEX_AUTHORIZED_SHIP_CENTER, so the two cases cannot be
		/// told apart afterwards.
		/// </summary>
		private int ParseLocationType(string value)
		{
			TextBuffer text = new TextBuffer();
			text.V(value);
			if (text.g("FEDEX_AUTHORIZED_SHIP_CENTER"))
			{
				return 0;
			}
			if (text.g("FEDEX_EXPRESS_STATION"))
			{
				return 1;
			}
			if (text.g("FEDEX_FREIGHT_SERVICE_CENTER"))
			{
				return 2;
			}
			if (text.g("FEDEX_GROUND_TERMINAL"))
			{
				return 3;
			}
			if (text.g("FEDEX_HOME_DELIVERY_STATION"))
			{
				return 4;
			}
			if (text.g("FEDEX_OFFICE"))
			{
				return 5;
			}
			if (text.g("FEDEX_SELF_SERVICE_LOCATION"))
			{
				return 6;
			}
			if (text.g("FEDEX_SMART_POST_HUB"))
			{
				return 7;
			}
			return 0;
		}
		/// <summary>
		/// Writes one LocationTypesToInclude entry for each of the low eight bits, in bit order;
		/// for example, a mask of 34 gives FEDEX_EXPRESS_STATION and FEDEX_OFFICE.
		/// </summary>
		private int WriteLocationTypes(XmlWriter writer)
		{
			int flags = this.searchOptions.a();
			if ((flags & 1) != 0)
			{
				writer.i("LocationTypesToInclude", "FEDEX_AUTHORIZED_SHIP_CENTER");
			}
			if ((flags & 2) != 0)
			{
				writer.i("LocationTypesToInclude", "FEDEX_EXPRESS_STATION");
			}
			if ((flags & 4) != 0)
			{
				writer.i("LocationTypesToInclude", "FEDEX_FREIGHT_SERVICE_CENTER");
			}
			if ((flags & 8) != 0)
			{
				writer.i("LocationTypesToInclude", "FEDEX_GROUND_TERMINAL");
			}
			if ((flags & 16) != 0)
			{
				writer.i("LocationTypesToInclude", "FEDEX_HOME_DELIVERY_STATION");
			}
			if ((flags & 32) != 0)
			{
				writer.i("LocationTypesToInclude", "FEDEX_OFFICE");
			}
			if ((flags & 64) != 0)
			{
				writer.i("LocationTypesToInclude", "FEDEX_SELF_SERVICE_LOCATION");
			}
			if ((flags & 128) != 0)
			{
				writer.i("LocationTypesToInclude", "FEDEX_SMART_POST_HUB");
			}
			return 0;
		}
		/// <summary>
		/// Only bits 1, 2 and 4 are checked, giving HOLIDAYS, LOCATION_DROPOFF_TIMES and MAP_URL;
		/// any higher bits are ignored.
		/// </summary>
		private int WriteContentOptions(XmlWriter writer)
		{
			int flags = this.searchOptions.C();
			if ((flags & 1) != 0)
			{
				writer.i("LocationContentOptions", "HOLIDAYS");
			}
			if ((flags & 2) != 0)
			{
				writer.i("LocationContentOptions", "LOCATION_DROPOFF_TIMES");
			}
			if ((flags & 4) != 0)
			{
				writer.i("LocationContentOptions", "MAP_URL");
			}
			return 0;
		}
		/// <summary>
		/// Only bit 1 is used; any other bit set in the mask has no effect.
		/// </summary>
		private int WriteResultsFilters(XmlWriter writer)
		{
			int flags = this.searchOptions.w();
			if ((flags & 1) != 0)
			{
				writer.i("ResultsFilters", "EXCLUDE_LOCATIONS_OUTSIDE_STATE_OR_PROVINCE");
			}
			return 0;
		}
		private int WriteRedirectServices(XmlWriter writer)
		{
			int flags = this.searchOptions.T();
			if ((flags & 1) != 0)
			{
				writer.i("SupportedRedirectToHoldServices", "RHS_FEDEX_EXPRESS");
			}
			if ((flags & 2) != 0)
			{
				writer.i("SupportedRedirectToHoldServices", "RHS_FEDEX_GROUND");
			}
			if ((flags & 4) != 0)
			{
				writer.i("SupportedRedirectToHoldServices", "RHS_FEDEX_GROUND_HOME_DELIVERY");
			}
			return 0;
		}
		/// <summary>
		/// Joins the names of the "Changes" children under one address result into a
		/// comma-separated list. Any EngineException during the walk makes the result an empty
		/// string.
		/// </summary>
		public string BuildChangesSummary(int index)
		{
			this.changeSummary.l();
			int count = 0;
			// The caller's zero-based index is shifted by 2 before it goes into the bracket, so
			// index 0 becomes "[2]".
			index += 2;
			TextBuffer path = new TextBuffer();
			path.k("[");
			path.l(index);
			path.k("]");
			this.axm.jt(this.AddressResultsPath());
			this.axm.jt(path.k());
			string result;
			try
			{
				count = this.axm.wc();
				// Child positions are one-based, from 1 to count inclusive; after each child the
				// navigator goes back up with "..", so the next bracket is taken from the parent
				// again.
				for (int i = 1; i <= count; i++)
				{
					path.V("[");
					path.l(i);
					path.k("]");
					this.axm.jt(path.k());
					if (this.y(this.axm.wv(), "Changes") == 0)
					{
						// A separator is added only once the buffer already holds text, so one
						// change gives "A" and two changes give "A, B".
						if (this.changeSummary.Q() > 0)
						{
							this.changeSummary.k(", ");
						}
						this.changeSummary.k(this.axm.wn());
					}
					this.axm.jt("..");
				}
				result = this.changeSummary.k();
			}
			catch (EngineException)
			{
				result = "";
			}
			return result;
		}
		/// <summary>
		/// Rebuilds addressResults from the validation reply. Each record takes the street lines,
		/// change summary, city, company, country, score, residential status, state and postal code
		/// of one ProposedAddressDetails entry; slot 02 stays unset.
		/// </summary>
		public override void LoadAddressResults()
		{
			this.addressResults.Clear();
			int count = this.i(this.AddressResultsPath(), "ProposedAddressDetails");
			for (int i = 0; i < count; i++)
			{
				LargeTextRecord record = new LargeTextRecord();
				record.SetText01(this.GetProposedValue("/Address/StreetLines", i));
				record.SetText03(this.BuildChangesSummary(i));
				record.SetText04(this.GetProposedValue("/Address/City", i));
				record.SetText05(this.GetProposedValue("/CompanyName", i));
				record.SetText06(this.GetProposedValue("/Address/CountryCode", i));
				record.SetText07(this.GetProposedValue("/Score", i));
				record.SetText08(this.GetProposedValue("/ResidentialStatus", i));
				record.SetText09(this.GetProposedValue("/Address/StateOrProvinceCode", i));
				record.SetText10(this.GetProposedValue("/Address/PostalCode", i));
				this.addressResults.Add(record);
			}
		}
		/// <summary>
		/// Restores the request defaults: MI distance units, the ADDRESS criterion (0) and the
		/// DISTANCE sort (0), with the text fields, ship date and time cleared. The address is
		/// reset in place, not replaced, while mode and searchOptions are kept.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			this.address.Lk();
			this.companyName.l();
			this.distanceUnits.V("MI");
			this.searchFlag = false;
			this.geographicCoordinates.l();
			this.criterionType = 0;
			this.phoneNumber.l();
			this.shipDate.l();
			this.shipTime.l();
			this.sortKind = 0;
		}
		/// <summary>
		/// Sends a version 1 location-search request built from the current criterion, address,
		/// phone number, coordinates, sort and constraints, and turns the reply into locations and
		/// addressResults.
		/// </summary>
		public void GetRequestText()
		{
			XmlWriter writer = new XmlWriter();
			base.E(writer, "SearchLocationsRequest", "http://fedex.com/ws/gsai/v1");
			base.WriteAuthentication(writer);
			writer.k("<TransactionDetail>\r\n");
			writer.i("CustomerTransactionId", "Find Dropoff Locations US Domestic");
			writer.k("</TransactionDetail>\r\n");
			writer.k("<Version>\r\n");
			writer.i("ServiceId", "gsai");
			writer.i("Major", "1");
			writer.i("Intermediate", "0");
			writer.i("Minor", "0");
			writer.k("</Version>\r\n");
			base.s(writer, "EffectiveDate", true, true);
			writer.i("LocationsSearchCriterion", this.GetCriterionName());
			base.y(writer, this.address, "Address");
			writer.l("PhoneNumber", this.phoneNumber);
			writer.i("GeographicCoordinates", this.FormatCoordinates(this.geographicCoordinates.k()));
			writer.i("MultipleMatchesAction", "RETURN_ALL");
			writer.k("<SortDetail>\r\n");
			writer.i("Criterion", this.GetSortCriterionName());
			writer.i("Order", "LOWEST_TO_HIGHEST");
			writer.k("</SortDetail>\r\n");
			writer.k("<Constraints>\r\n");
			// RadiusDistance is written only when the radius value is not empty; otherwise no
			// radius is sent.
			if (this.GetLength(this.searchOptions.q()) > 0)
			{
				writer.k("<RadiusDistance>\r\n");
				writer.i("Value", this.searchOptions.q());
				writer.l("Units", this.distanceUnits);
				writer.k("</RadiusDistance>\r\n");
			}
			writer.i("ExpressDropOffTimeNeeded", this.searchOptions.m());
			this.WriteResultsFilters(writer);
			this.WriteRedirectServices(writer);
			this.WriteRequiredAttributes(writer);
			writer.E("ResultsToSkip", this.searchOptions.h());
			writer.E("ResultsRequested", this.searchOptions.U());
			this.WriteContentOptions(writer);
			this.WriteLocationTypes(writer);
			writer.k("</Constraints>\r\n");
			base.B(writer, "SearchLocationsRequest");
			base.SendRequest(writer.k());
			// Fault checking and notification parsing happen before any result is read, so a fault
			// stops the call before the lists are touched.
			base.ThrowOnFault(this.useSoap ? "/Envelope/Body/Fault/" : "/soapenv:Fault/");
			base.ParseNotifications(this.SearchReplyPath());
			int count = this.i(this.SearchReplyPath(), "AddressToLocationRelationships");
			// The error check comes before the lists are cleared, so when it throws, the results
			// of the previous call remain in place.
			if (count == 0 && this.errors.Q() > 0)
			{
				throw new EngineException(527, this.errors.k());
			}
			this.locations.Clear();
			this.addressResults.Clear();
			// Each relationship index i gives one matched-address record for addressResults and
			// one LocationDetail for locations, so both lists end up the same length.
			for (int i = 0; i < count; i++)
			{
				LargeTextRecord record = new LargeTextRecord();
				record.SetText01(this.GetRelationshipValue("/MatchedAddress/StreetLines", i));
				record.SetText04(this.GetRelationshipValue("/MatchedAddress/City", i));
				record.SetText05(this.GetRelationshipValue("/MatchedAddress/CompanyName", i));
				record.SetText06(this.GetRelationshipValue("/MatchedAddress/CountryCode", i));
				record.SetText07(this.GetRelationshipValue("/MatchedAddress/Score", i));
				record.SetText08(this.GetRelationshipValue("/MatchedAddress/Residential", i));
				record.SetText09(this.GetRelationshipValue("/MatchedAddress/StateOrProvinceCode", i));
				record.SetText10(this.GetRelationshipValue("/MatchedAddress/PostalCode", i));
				this.addressResults.Add(record);
				LocationDetail location = new LocationDetail();
				location.We(this.GetRelationshipValue("/DistanceAndLocationDetails/LocationDetail/LocationId", i));
				location.Wq(this.GetRelationshipInt("/DistanceAndLocationDetails/LocationDetail/StoreNumber", i));
				location.C(this.GetRelationshipValue("/DistanceAndLocationDetails/LocationDetail/LocationContactAndAddress/Contact/CompanyName", i));
				location.X(this.GetRelationshipValue("/DistanceAndLocationDetails/LocationDetail/LocationContactAndAddress/Contact/PersonName", i));
				location.q(this.GetRelationshipValue("/DistanceAndLocationDetails/LocationDetail/LocationContactAndAddress/Contact/PhoneNumber", i));
				location.d(this.GetRelationshipValue("/DistanceAndLocationDetails/LocationDetail/LocationContactAndAddress/Contact/FaxNumber", i));
				location.Z(this.GetRelationshipValue("/DistanceAndLocationDetails/LocationDetail/LocationContactAndAddress/Contact/EMailAddress", i));
				location.WA(this.GetRelationshipValue("/DistanceAndLocationDetails/LocationDetail/LocationContactAndAddress/Address/StreetLines", i));
				location.WW(this.GetRelationshipValue("/DistanceAndLocationDetails/LocationDetail/LocationContactAndAddress/Address/City", i));
				location.WH(this.GetRelationshipValue("/DistanceAndLocationDetails/LocationDetail/LocationContactAndAddress/Address/StateOrProvinceCode", i));
				location.WS(this.GetRelationshipValue("/DistanceAndLocationDetails/LocationDetail/LocationContactAndAddress/Address/PostalCode", i));
				location.WG(this.GetRelationshipValue("/DistanceAndLocationDetails/LocationDetail/LocationContactAndAddress/Address/CountryCode", i));
				location.WC(this.GetRelationshipValue("/DistanceAndLocationDetails/LocationDetail/SpecialInstructions", i));
				location.WI(this.GetRelationshipValue("/DistanceAndLocationDetails/LocationDetail/GeographicCoordinates", i));
				location.Wn(this.ParseLocationType(this.GetRelationshipValue("/DistanceAndLocationDetails/LocationDetail/LocationType", i)));
				location.WK(this.GetRelationshipValue("/DistanceAndLocationDetails/LocationDetail/MapUrl", i));
				location.WX(this.GetRelationshipValue("/DistanceAndLocationDetails/LocationDetail/EntityId", i));
				// The same one-based bracket path that GetDetailValue builds is prepared here
				// once, and used for the attribute, holiday, hours and carrier counts of this
				// relationship.
				int relationshipIndex = FedExFreightRequest.L(this.SearchReplyPath(), "AddressToLocationRelationships", i + 1) - 1;
				TextBuffer path = new TextBuffer();
				path.V(this.SearchReplyPath());
				path.k("[");
				path.l(relationshipIndex + 1);
				path.k("]/DistanceAndLocationDetails/LocationDetail/");
				this.ParseAttributes(location, path.k(), relationshipIndex);
				// The holiday count is stored first, and the loop bound is read back from the
				// location, so the stored count limits how many entries are read.
				location.HM(this.i(path.k(), "LocationHolidays"));
				for (int j = 0; j < location.YF(); j++)
				{
					location.Hd(j);
					location.HI(this.GetDetailValue("LocationHolidays", i, j, "Date"));
					location.He(this.GetDetailValue("LocationHolidays", i, j, "Name"));
				}
				// One hours buffer is reused by all three hour loops. For each entry it holds the
				// Begins value, " - " and the Ends value; for example, 08:00 and 17:00 give "08:00
				// - 17:00".
				TextBuffer hours = new TextBuffer();
				location.HO(this.i(path.k(), "NormalHours"));
				for (int j = 0; j < location.Yw(); j++)
				{
					location.Hr(j);
					location.Hn(this.GetDetailValue("NormalHours", i, j, "DayofWeek"));
					location.HK(this.GetDetailValue("NormalHours", i, j, "OperationalHours"));
					hours.V(this.GetDetailValue("NormalHours", i, j, "Hours/Begins"));
					hours.k(" - ");
					hours.k(this.GetDetailValue("NormalHours", i, j, "Hours/Ends"));
					location.HC(hours.k());
				}
				location.Hf(this.i(path.k(), "ExceptionalHours"));
				for (int j = 0; j < location.m(); j++)
				{
					location.Hp(j);
					location.HG(this.GetDetailValue("ExceptionalHours", i, j, "DayofWeek"));
					location.HS(this.GetDetailValue("ExceptionalHours", i, j, "OperationalHours"));
					hours.V(this.GetDetailValue("ExceptionalHours", i, j, "Hours/Begins"));
					hours.k(" - ");
					hours.k(this.GetDetailValue("ExceptionalHours", i, j, "Hours/Ends"));
					location.HX(hours.k());
				}
				location.HL(this.i(path.k(), "HoursForEffectiveDate"));
				for (int j = 0; j < location.P(); j++)
				{
					location.Hu(j);
					location.HA(this.GetDetailValue("HoursForEffectiveDate", i, j, "DayofWeek"));
					location.HW(this.GetDetailValue("HoursForEffectiveDate", i, j, "OperationalHours"));
					hours.V(this.GetDetailValue("HoursForEffectiveDate", i, j, "Hours/Begins"));
					hours.k(" - ");
					hours.k(this.GetDetailValue("HoursForEffectiveDate", i, j, "Hours/Ends"));
					location.HH(hours.k());
				}
				location.Hq(this.i(path.k(), "CarrierDetails"));
				for (int j = 0; j < location.a(); j++)
				{
					// Unlike the other lookups, this position is used as it stands, without the
					// minus-one step, when it goes into the carrier bracket path.
					int carrierIndex = FedExFreightRequest.L(path.k(), "CarrierDetails", j + 1);
					TextBuffer carrierPath = new TextBuffer();
					carrierPath.V(path.k());
					carrierPath.k("[");
					carrierPath.l(carrierIndex);
					carrierPath.k("]/");
					// The three drop-off counts are stored before the inner loops, and those loops
					// read their bounds back from the location.
					location.WO(this.i(carrierPath.k(), "NormalLatestDropOffDetails"));
					location.Wf(this.i(carrierPath.k(), "ExceptionalLatestDropOffDetails"));
					location.WL(this.i(carrierPath.k(), "EffectiveLatestDropOffDetails"));
					location.HV(j);
					// The carrier text is looked up as a code and then mapped to a display name
					// with GetCarrierName; a code outside 0 to 5 gives an empty name.
					location.Wj(this.LookupCodeFromName(this.GetDetailValue("CarrierDetails", i, j, "Carrier")));
					location.WZ(this.GetCarrierName(location.YT()));
					for (int k = 0; k < location.YL(); k++)
					{
						location.Wu(k);
						location.WY(this.GetCarrierDetailValue("CarrierDetails", i, j, "NormalLatestDropOffDetails", k, "DayOfWeek"));
						location.Wt(this.GetCarrierDetailValue("CarrierDetails", i, j, "NormalLatestDropOffDetails", k, "Time"));
					}
					for (int k = 0; k < location.YR(); k++)
					{
						location.WV(k);
						location.Wr(this.GetCarrierDetailValue("CarrierDetails", i, j, "ExceptionalLatestDropOffDetails", k, "DayOfWeek"));
						location.Wb(this.GetCarrierDetailValue("CarrierDetails", i, j, "ExceptionalLatestDropOffDetails", k, "Time"));
					}
					for (int k = 0; k < location.YQ(); k++)
					{
						location.WM(k);
						location.Wp(this.GetCarrierDetailValue("CarrierDetails", i, j, "EffectiveLatestDropOffDetails", k, "DayOfWeek"));
						location.Wd(this.GetCarrierDetailValue("CarrierDetails", i, j, "EffectiveLatestDropOffDetails", k, "Time"));
					}
				}
				this.locations.Add(location);
			}
		}
		/// <summary>
		/// Sends a version 2 address-validation request for the company name and address, asking
		/// for at most 10 matches with fixed accuracy settings. It then loads the proposed
		/// addresses into addressResults.
		/// </summary>
		public void ValidateAddresses()
		{
			XmlWriter writer = new XmlWriter();
			base.E(writer, "AddressValidationRequest", "http://fedex.com/ws/addressvalidation/v2");
			base.WriteAuthentication(writer);
			writer.k("<TransactionDetail>\r\n");
			writer.i("CustomerTransactionId", "Address Verification US Domestic");
			writer.k("</TransactionDetail>\r\n");
			writer.k("<Version>\r\n");
			writer.i("ServiceId", "aval");
			writer.i("Major", "2");
			writer.i("Intermediate", "0");
			writer.i("Minor", "0");
			writer.k("</Version>\r\n");
			base.WriteShipDate(writer, "RequestTimestamp", true);
			writer.k("<Options>\r\n");
			writer.i("VerifyAddresses", "1");
			writer.i("CheckResidentialStatus", "1");
			writer.i("MaximumNumberOfMatches", "10");
			writer.i("StreetAccuracy", "MEDIUM");
			writer.i("DirectionalAccuracy", "MEDIUM");
			writer.i("CompanyNameAccuracy", "LOOSE");
			writer.i("ConvertToUpperCase", "true");
			writer.i("RecognizeAlternateCityNames", "true");
			writer.k("</Options>\r\n<AddressesToValidate>\r\n");
			writer.i("CompanyName", this.companyName.k());
			base.y(writer, this.address, "Address");
			writer.k("</AddressesToValidate>\r\n");
			base.B(writer, "AddressValidationRequest");
			base.SendRequest(writer.k());
			base.ThrowOnFault(this.useSoap ? "/Envelope/Body/Fault/" : "/soapenv:Fault/");
			base.ParseNotifications(this.ValidationReplyPath());
			// Here the results are loaded before the error check, so addressResults is already
			// replaced even when the exception is thrown.
			this.LoadAddressResults();
			if (this.addressResults.r() == 0 && this.errors.Q() > 0)
			{
				throw new EngineException(527, this.errors.k());
			}
		}
		/// <summary>
		/// A DistanceUnits field whose r() check is false returns the current units. Otherwise a
		/// DistanceUnits field stores the value from w() and still falls through to the base class,
		/// like every other field.
		/// </summary>
		protected internal override string GetParameter(FieldReader field)
		{
			if (field.C("DistanceUnits") && !field.r())
			{
				return this.distanceUnits.k();
			}
			if (field.C("DistanceUnits"))
			{
				this.distanceUnits.V(field.w());
			}
			return base.GetParameter(field);
		}
		/// <summary>
		/// Messages are dropped when the inherited tp field is set or when no Notifier was found at
		/// construction.
		/// </summary>
		public override void OnNotification(string message)
		{
			if (this.tp != null || this.Notifier == null)
			{
				return;
			}
			this.Notifier.FireNotification(message);
		}
	}
}
