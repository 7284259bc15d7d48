/*
 * Finds post offices near a location and turns the XML reply into a list of RateOptions items.
 * Search picks one search basis from the location text, the postal code, or the province and city.
 * It then assembles the request path, runs the base request steps and calls ParseResults.
 * ParseResults rebuilds the results list from the reply and, when details are wanted, fetches each
 * office's detail document and formats its opening hours. Reset, which the constructor calls, sets
 * the defaults both rely on, and HandleResponse exposes the IgnoreHTTPErrors flag and the
 * accumulated warning text.
 */
namespace ShippingRates
{
		internal sealed class PostOfficeFinder : IShipDateProvider
    {
    		/// <summary>
    		/// Zero here, but the constructor's Reset call sets it to 10 before any search can run.
    		/// </summary>
    		private int  maxResults = 0;
    		private bool directToPostOffice = false;
				/// <summary>
				/// Stored inverted: the skip-details accessors read and write its negation, so the
				/// default false means details are skipped. Reset leaves it unchanged.
				/// </summary>
				private bool retrieveDetails = false;
 				/// <summary>
 				/// When true, a failed detail fetch is recorded as warning text instead of
 				/// throwing; Reset sets it back to false.
 				/// </summary>
 				private bool ignoreHttpErrors = false;
				private TextBuffer auxText = new TextBuffer();
 				private TextBuffer locationText = new TextBuffer();
				internal RequestContext3  session;

    		public ItemList GetResults()
        {
            return this.results;
        }

        public SearchCriteria GetCriteria()
        {
            return this.criteria;
        }

        public void SetCriteria(SearchCriteria value)
        {
            this.criteria = value;
        }

        public bool GetSkipDetails()
        {
            return !this.retrieveDetails;
        }

				public string GetLocationText()
        {
            return this.locationText.k();
        }

				public int GetMaxResults()
        {
            return this.maxResults;
        }

        public void SetSkipDetails(bool value)
        {
            this.retrieveDetails = !value;
        }

        public void SetLocationText(string value)
        {
            this.locationText.V(value);
        }

        public void SetMaxResults(int value)
        {
            this.maxResults = value;
        }

    		private SearchCriteria criteria = new SearchCriteria();
        private ItemList results = new ItemList();
        /// <summary>
        /// The owner is kept as session only when it is a RequestContext3; any other owner leaves
        /// session null. An EngineException from Reset is swallowed so construction still
        /// completes.
        /// </summary>
        public PostOfficeFinder(object owner, object state) : base(owner, state)
        {
            if(owner is RequestContext3)
            {
            		session = (RequestContext3) owner;
            }
						
            try
            {
                this.Reset();
            }
            catch (EngineException)
            {
            }
        }

        public void Search()
        {
            	TextBuffer url;

            	url = new TextBuffer();
	            url.k("rs/postoffice");
	            url.k("?d2po=");
	            url.k(this.directToPostOffice ? "true" : "false");
	            url.k("&maximum=");
	            url.l(this.maxResults);
            	
            // Search basis precedence: location text wins, then postal code, then province
            // together with city. Street is only added in the last case, and with none of them
            // EngineException 593 is thrown before any request is made.
            if(this.locationText.Q() > 0)
            {
                	TextBuffer latitude, longitude;
	            			int commaIndex;

	                latitude = new TextBuffer();
	                longitude = new TextBuffer();
	                latitude.V(this.locationText.k());
	                longitude.V(this.locationText.k());
	                // Both buffers start as the whole location text and are then bounded by the
	                // comma position: latitude from 0 to commaIndex - 1, longitude from commaIndex
	                // + 1. The text is therefore read as latitude first, then longitude.
	                commaIndex = this.locationText.R(",");
	                
	                latitude.J(0, commaIndex - 1);
	                latitude.E();
	                longitude.P(commaIndex + 1);
	                longitude.E();
	                
	                url.k("&latitude=");
	                url.k(latitude.k());
	                url.k("&longitude=");
	                url.k(longitude.k());
            }
            else if(this.R(this.criteria.GetPostalCode()) > 0)
            {
                	url.k("&postalCode=");
	                url.iJ(this.criteria.GetPostalCode());
            }
            else if(this.R(this.criteria.GetProvince()) > 0 && this.R(this.criteria.GetCity()) > 0)
            {
                	url.k("&province=");
	                url.iJ(this.criteria.GetProvince());
	                url.k("&city=");
	                url.iJ(this.criteria.GetCity());

	                if(this.R(this.criteria.GetStreet()) > 0)
	                {
	                    url.k("&streetName=");
	                    url.iJ(this.criteria.GetStreet());
	                }
            }
            else
            {
                throw new EngineException(593, "The geographic coordinates, postal code, or city and province were not provided.");
            }
	
						// Order matters here: the media type and path are set before o() runs, and
						// the list is rebuilt by ParseResults only afterwards.
						ag("application/vnd.cpc.postoffice+xml");
            this.q(url.k());

            this.o();
            this.ParseResults();
       }

       public override void ParseResults()
       {
	            	TextBuffer detailXml, detailHref, detailMediaType, buffer;
	            	string listPath, detailPath;
	            	int officeCount, officeIndex;

	            // Results are cleared first, so each parse replaces the list rather than extending
	            // it.
	            this.results.Clear();

	            detailXml = new TextBuffer();
	            detailHref = new TextBuffer();
	            detailMediaType = new TextBuffer();
	            buffer = new TextBuffer();

	            listPath = "/post-office-list/";
	            detailPath = "/post-office-detail/";
	            officeCount = this.i(listPath, "post-office");

	            for (officeIndex = 0; officeIndex < officeCount; officeIndex ++)
	            {
	                	RateOptions office;
		              int itemIndex, day, dayIndex, timeCount;
		              ServiceClient detailReader;
		              
	                office = new RateOptions();
									// L is given a 1-based position and its result is shifted back
									// by one, so itemIndex is zero-based for the y lookups below.
									itemIndex = L(listPath, "post-office", officeIndex + 1) - 1;

	                // The RateOptions setters serve as slots for post-office fields, and each
	                // receives the element named in its path. For example, /address/city goes into
	                // the destination country and /name into the origin postal code.
	                office.SetDestinationCountry(this.y(listPath, itemIndex, "/address/city"));

	                // Reference holds the coordinates joined with a comma and space, e.g. latitude
	                // 45.4 and longitude -75.7 give "45.4, -75.7".
	                buffer.V(this.y(listPath, itemIndex, "/address/latitude"));
	                buffer.k(", ");
	                buffer.k(this.y(listPath, itemIndex, "/address/longitude"));
	                office.SetReference(buffer.k());

	                office.SetDestinationProvince(this.y(listPath, itemIndex, "/address/postal-code"));
	                office.SetDestinationCity(this.y(listPath, itemIndex, "/address/province"));
	                office.SetDestinationPostalCode(this.y(listPath, itemIndex, "/address/office-address"));
	                office.SetServiceName(this.y(listPath, itemIndex, "/distance"));
	                office.SetNotes(this.y(listPath, itemIndex, "/location"));
	                office.SetOriginPostalCode(this.y(listPath, itemIndex, "/name"));
	                office.SetOptionFlags(this.y(listPath, itemIndex, "/office-id"));

	                buffer.V(this.y(listPath, itemIndex, "/bilingual-designation"));
	                buffer.y();

	                // SetEnabled is true only when this.y compares the bilingual-designation text
	                // with "true" and returns 0.
	                if(this.y(buffer.k(), "true") == 0)
	                {
	                    office.SetEnabled(true);
	                }
	                else
	                {
	                    office.SetEnabled(false);
	                }

	                if(this.retrieveDetails)
	                {
	                    // The link path uses the 1-based position, e.g. itemIndex 0 yields
	                    // /post-office-list/[1]/link[@rel='detail'].
	                    buffer.V(listPath);
	                    buffer.k("[");
	                    buffer.l(itemIndex + 1);
	                    buffer.k("]/link[@rel='detail']");

	                    if(ResponseReader.jK(buffer.k()))
	                    {
	                        ResponseReader.jt(buffer.k());
	                        detailHref.V(ResponseReader.U("href"));
	                        detailMediaType.V(ResponseReader.U("media-type"));
	                    }

	                    // If the detail fetch fails and ignoreHttpErrors is true, the message goes
	                    // to this.J, the same text the Warning field returns, and parsing carries
	                    // on. Otherwise the failure is rethrown as EngineException 527.
	                    try
	                    {
	                        this.P(detailHref, detailMediaType, detailXml);
	                    }
	                    catch (EngineException)
	                    {
	                        buffer.V("Unable to retrieve the location details from ");
	                        buffer.k(detailHref.k());
	                        buffer.k(".\r\n");

	                        if(this.ignoreHttpErrors)
	                        {
	                            this.J.k(buffer.k());
	                        }
	                        else
	                        {
	                            throw new EngineException(527, buffer.k());
	                        }
	                    }

	                    // A separate ServiceClient is loaded with the detail XML, so the day and
	                    // time lookups below run against it rather than against the list reply.
	                    detailReader = new ServiceClient(null, new object());

	                    detailReader.a();
	                    detailReader.Z(true);
	                    detailReader.s(true);
	                    detailReader.jj(detailXml.k());
	                    // The day-hour slots are sized from the hours-list count before the loop
	                    // fills them by position.
	                    office.EnsureDayHours(e(detailReader, detailPath, "hours-list"));
	
	                    for (day = 1; day <= office.GetDayHoursCount(); day++)
	                    {
	                        	TextBuffer hours;

	                        // A fresh buffer for each day keeps one day's times out of the next
	                        // day's label.
	                        hours = new TextBuffer();
				                    dayIndex = Y(detailReader, detailPath, "hours-list", day) - 1;

				                    // SelectIndex takes the zero-based day, so the two setters
				                    // that follow write to that day's slot.
				                    office.SelectIndex(day - 1);
				                    office.SetSelectedHours(o(detailReader, detailPath, dayIndex, "/day"));

				                    timeCount = this.q(detailReader, detailPath, "time", dayIndex + 1);
				
				                    for (int timeIndex = 1; timeIndex <= timeCount; timeIndex++)
				                    {
				                        // Times are joined as pairs: the second and fourth are
				                        // preceded by "-" and the third by ",". So times A, B, C,
				                        // D give "A-B,C-D".
				                        if (timeIndex == 2 || timeIndex == 4)
				                        {
				                            hours.k("-");
				                        }
				                        else if (timeIndex == 3)
				                        {
				                            hours.k(",");
				                        }
		
				                        int timePosition;
				                        timePosition = L(detailReader, detailPath, dayIndex + 1, "time", timeIndex) - 1;
				                        hours.k(a(detailReader, detailPath, dayIndex, timePosition));
				                    }
				
				                    // An odd count of one or three closes the last open range with
				                    // "-00:00": A gives "A-00:00" and A, B, C gives "A-B,C-00:00".
				                    if(timeCount == 1 || timeCount == 3)
				                    {
				                        hours.k("-00:00");
				                    }
				
				                    office.SetSelectedLabel(hours.k());
	                    }
	                }
	                this.results.Add(office);
	            }
       }

      	/// <summary>
      	/// Restores the search defaults; retrieveDetails and directToPostOffice are left as they
      	/// are.
      	/// </summary>
      	public override void Reset()
      	{
      		base.Reset();
      		
            this.results.Clear();
            this.criteria.Reset();
            this.auxText.l();
            this.locationText.l();
            this.maxResults = 10;
            this.ignoreHttpErrors = false;		
      	}
      	
      	protected internal override string HandleResponse(FieldReader field)
        {
            // When field.r() is true, the flag comes back as text through bool's ToString, "True"
            // or "False". Otherwise it is set from field.h() and an empty string is returned.
            if(field.C("IgnoreHTTPErrors"))
            {
                if(field.r())
                {
                    return "" + this.ignoreHttpErrors;
                }
                else
                {
                    this.ignoreHttpErrors = field.h();
                    return "";
                }
            }
            else if(field.C("Warning"))
            {
                // Warning returns this.J's text only when field.r() is true; otherwise nothing is
                // stored and an empty string is returned.
                if(field.r())
                {
                    return this.J.k();
                }
                else
                {
                    return "";
                }
            }
            else
            {
                // Fields not handled here go to the base class.
                return base.HandleResponse(field);
            }
        }
			}
    }
