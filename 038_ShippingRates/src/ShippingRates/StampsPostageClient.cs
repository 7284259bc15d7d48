using System;

namespace ShippingRates
{
	internal sealed class StampsPostageClient : StampsClient
	{
		// Purchase status indicator (0 = Success, 1 = Processing, 2 = Pending, 3 = Other)
		int purchaseStatus=0;

		// Flag to determine whether to make a regular or web services call
		bool useEwsService = false;

		// Public Variables
		internal PostageEventSink Listener;
		
		// Private Variables
		private TextBuffer postageBalance = new TextBuffer();
		private TextBuffer ascendingBalance = new TextBuffer();
		private TextBuffer serialNumber = new TextBuffer();
		private TextBuffer accountStatus = new TextBuffer();
		private TextBuffer deviceId = new TextBuffer();
		private TextBuffer transactionId = new TextBuffer();
		private TextBuffer controlTotal = new TextBuffer();

		/// <summary>
		/// Listener stays null unless TObject is a PostageEventSink, and then OnError and
		/// OnNotification fire nothing. An EngineException from Reset is swallowed so construction
		/// still completes.
		/// </summary>
		public StampsPostageClient(object TObject, object Par) : base (TObject, Par) 
		{
			if (TObject is PostageEventSink) Listener = (PostageEventSink) TObject;
			
			// Reset our control classes
			try
			{
				Reset();
			}
			catch (EngineException)
			{
			}

		}

		public string HasCertifiedMailFlag()//	= PostageBalance
		{
			return postageBalance.k();
		}

		public void ChangePassPhrase(string F) //changePassPhrase
		{
			bool switchTest;
			XmlWriter Req;
			TextBuffer XX;

			// Provider 2 takes the SOAP path, which sends the old password from Connection.h()
			// instead of building this XML.
			switchTest = (PostageProvider == 2);

			if (switchTest)
			{
				ChangePassPhraseSoap(F);
				return;
			}
			
			// Assemble the request XML
			Req = new XmlWriter();	
			Req.P(EscapeEndiciaXml);
			XX = new TextBuffer();

			if (((IConfigurable)this).R(Connection.d()) != 0)
			{
				XX.V(Connection.d());
			}
			else
			{
				XX.V(RequesterId.k());
			}
			GenerateRequestId(XX);			

			Req.V("<ChangePassPhraseRequest>" + "\r\n");

			// Only output RequesterID from the connection if its there.
			if (((IConfigurable)this).R(Connection.d()) != 0)
			{
				Req.i("RequesterID",Connection.d());
			}
			else
			{
				Req.l("RequesterID",RequesterId);
			}

			// these are always here.
			Req.l("RequestID",XX);

			// Some data for certified integrator.
			Req.k("<CertifiedIntermediary>" + "\r\n");
			Req.i("AccountID",Connection.C());
			Req.i("PassPhrase",Connection.h());
			Req.k("</CertifiedIntermediary>" + "\r\n");

			// the new passphrase
			Req.i("NewPassPhrase",F);
			Req.k("</ChangePassPhraseRequest>" + "\r\n");

			PostFormRequest(
				"changePassPhraseRequestXML",
				Req.k(),
				"ChangePassPhraseXML",
				false,
				"/Status",
				"/ErrorMessage");
		}

		public void Recredit(string F) //recredit
		{
			bool switchTest;
			XmlWriter Req;
			TextBuffer XX;

			switchTest = (PostageProvider == 2);

			if (switchTest)
			{
				// Under provider 2 a recredit is a PurchasePostage, which throws 528 unless
				// controlTotal is already filled. RefreshAccountStatus or a ControlTotal write
				// fills it.
				PurchasePostage(F);
				return;
			}
			
			// Assemble the request XML
			Req = new XmlWriter();
			Req.P(EscapeEndiciaXml);
			XX = new TextBuffer();

			if (((IConfigurable)this).R(Connection.d()) != 0)
			{
				XX.V(Connection.d());
			}
			else
			{
				XX.V(RequesterId.k());
			}
			GenerateRequestId(XX);			

			Req.V("<RecreditRequest>" + "\r\n");

			// Only output RequesterID from the connection if its there.
			if (((IConfigurable)this).R(Connection.d()) != 0)
			{
				Req.i("RequesterID",Connection.d());
			}
			else
			{
				Req.l("RequesterID",RequesterId);
			}

			// these are always here.
			Req.l("RequestID",XX);

			// Some data for certified integrator.
			Req.k("<CertifiedIntermediary>" + "\r\n");
			Req.i("AccountID",Connection.C());
			Req.i("PassPhrase",Connection.h());
			Req.k("</CertifiedIntermediary>" + "\r\n");

			// The amount to recredit
			Req.i("RecreditAmount",F);
			Req.k("</RecreditRequest>" + "\r\n");

			PostFormRequest(
				"recreditRequestXML",
				Req.k(),
				"BuyPostageXML",
				false,
				"/Status",
				"/ErrorMessage");
			
			// Set path for postage balance.
			postageBalance.V(this.GetValueOrDefault("","/CertifiedIntermediary/PostageBalance"));

			// Set path for ascending register.
			ascendingBalance.V(this.GetValueOrDefault("","/CertifiedIntermediary/AscendingBalance"));
		}

		/// <summary>
		/// D picks the identifier element: 0 or 1 gives PicNumber, 2 PieceNumber and 3
		/// TransactionID. Any other D sends no identifier.
		/// </summary>
		private bool RefundByRequest(string G, int D) //refundRequest
		{
			bool c = false;
			XmlWriter Req;
			TextBuffer XX;

			// Assemble the request XML
			Req = new XmlWriter();	
			Req.P(EscapeEndiciaXml);
			XX = new TextBuffer();
			
			if (((IConfigurable)this).R(Connection.d()) != 0)
			{
				XX.V(Connection.d());
			}
			else
			{
				XX.V(RequesterId.k());
			}


			GenerateRequestId(XX);			

			Req.V("<RefundRequest>" + "\r\n");

			// Only output RequesterID from the connection if its there.
			if (((IConfigurable)this).R(Connection.d()) != 0)
			{
				Req.i("RequesterID",Connection.d());
			}
			else
			{
				Req.l("RequesterID",RequesterId);
			}

			// these are always here.
			Req.l("RequestID",XX);

			// Some data for certified integrator.
			Req.k("<CertifiedIntermediary>" + "\r\n");
			Req.i("AccountID",Connection.C());
			Req.i("PassPhrase",Connection.h());
			Req.k("</CertifiedIntermediary>" + "\r\n");
			
			if ((D == 0) || (D==1))
			{
				Req.k("<PicNumbers>" + "\r\n");
				Req.i("PicNumber",G);
				Req.k("</PicNumbers>" + "\r\n");
			}
			else if (D == 2)
			{
				Req.k("<PieceNumbers>" + "\r\n");
				Req.i("PieceNumber",G);
				Req.k("</PieceNumbers>" + "\r\n");
			}
			else if (D == 3)
			{
				Req.k("<TransactionsIDs>" + "\r\n");
				Req.i("TransactionID",G);
				Req.k("</TransactionsIDs>" + "\r\n");
			}

			// finish it up.
			Req.k("</RefundRequest>" + "\r\n");

			PostFormRequest(
				"refundRequestXML",
				Req.k(),
				"GetRefundXML",
				false,
				"/Status",
				"/ErrorMessage");


			// Test the status, and output proper response.
			if (S(this.GetValueOrDefault("","/Refund/RefundStatus"),"Approved") == 0)
			{
				// Refund approved
				c = true;
				OnNotification(this.GetValueOrDefault("","/Refund/RefundStatusMessage"));
			}
			else
			{
				c = false;
				OnError(
					601,
					this.GetValueOrDefault("","/Refund/RefundStatusMessage"));
			}
			return c;
		}

		/// <summary>
		/// Unlike RefundByRequest, D goes through GetRefundTag, so D=1 sends CustomsID and D=3
		/// falls back to PICNumber.
		/// </summary>
		private bool RefundByList(string G, int D) //refundRequest
		{
			bool c = false;
			XmlWriter Req;

			// Build the string XML
			Req = new XmlWriter();
			Req.P(EscapeEndiciaXml);
			Req.V("<RefundRequest>" + "\r\n");
			Req.i("AccountID",Connection.C());
			Req.i("PassPhrase",Connection.h());
			Req.i("Test", TestMode ? "Y" : "N");

			Req.k("<RefundList>" + "\r\n");
			
			// Determine our request type.
			string tmp = GetRefundTag(D);
			
			// Specify the PIC number
			TextBuffer strTag = new TextBuffer();
			TextBuffer strErrTag = new TextBuffer();
			Req.i(tmp,G);
			Req.k("</RefundList>" + "\r\n");
			Req.k("</RefundRequest>" + "\r\n");

			
			PostFormRequest(
				"XMLInput",
				Req.k(),
				"RefundRequest",
				true,
				"",
				"/ErrorMsg");

			// Add check tests now
			strTag.V("/RefundList/");
			strTag.k(tmp);
			strTag.k("/IsApproved");
			strErrTag.V("/RefundList/");
			strErrTag.k(tmp);
			strErrTag.k("/ErrorMsg");

			if (S(this.GetValueOrDefault("",strTag.k()),"YES") == 0)
			{
				// Refund approved
				c = true;
				OnNotification(this.GetValueOrDefault("",strErrTag.k()));
			}
			else
			{
				c = false;
				OnError(601, this.GetValueOrDefault("",strErrTag.k()));
			}
			return c;
		}

		/// <summary>
		/// Under provider 2, G is sent as a StampsTxID and D is ignored. Otherwise useEwsService
		/// chooses the variant; it is false after Reset and changes only through the UseEwsService
		/// field.
		/// </summary>
		public bool RefundOrCancel(string G, int D) //refund
		{
			bool switchTest;
		
			switchTest = (PostageProvider == 2);

			if (switchTest)
			{
				return CancelIndicium(G);
			}
			else
			{
				if (useEwsService)
				{
					return RefundByRequest(G,D);
				}
				else
				{
					return RefundByList(G,D);
				}
			}
		}

		/// <summary>
		/// The provider 2 branch refreshes only postageBalance and controlTotal. This path fills
		/// balance, ascending balance, serial number, status and device ID, but not controlTotal.
		/// </summary>
		public void RefreshAccountStatus()
		{
			bool switchTest;
			XmlWriter Req;
			TextBuffer XX;

			switchTest = (PostageProvider == 2);

			if (switchTest)
			{
				GetAccountInfo();
				return;
			}
			
			
			// Assemble the request XML
			Req = new XmlWriter();
			Req.P(EscapeEndiciaXml);
			XX = new TextBuffer();

			if (((IConfigurable)this).R(Connection.d()) != 0)
			{
				XX.V(Connection.d());
			}
			else
			{
				XX.V(RequesterId.k());
			}
			GenerateRequestId(XX);			

			Req.V("<AccountStatusRequest>" + "\r\n");

			// Only output RequesterID from the connection if its there.
			if (((IConfigurable)this).R(Connection.d()) != 0)
			{
				Req.i("RequesterID",Connection.d());
			}
			else
			{
				Req.l("RequesterID",RequesterId);
			}

			// these are always here.
			Req.l("RequestID",XX);

			// Some data for certified integrator.
			Req.k("<CertifiedIntermediary>" + "\r\n");
			Req.i("AccountID",Connection.C());
			Req.i("PassPhrase",Connection.h());
			Req.k("</CertifiedIntermediary>" + "\r\n");

			// one last tag.
			Req.k("</AccountStatusRequest>" + "\r\n");


			PostFormRequest(
				"accountStatusRequestXML",
				Req.k(),
				"GetAccountStatusXML",false,
				"/Status",
				"/ErrorMessage");
			
			
			// Set path for postage balance.
			postageBalance.V(this.GetValueOrDefault("","/CertifiedIntermediary/PostageBalance"));

			// Set path for ascending register.
			ascendingBalance.V(this.GetValueOrDefault("","/CertifiedIntermediary/AscendingBalance"));

			// Set path for Serial Number
			serialNumber.V(this.GetValueOrDefault("","/CertifiedIntermediary/SerialNumber"));

			// Set path for status
            accountStatus.V(this.GetValueOrDefault("", "/CertifiedIntermediary/AccountStatus"));

			// Set path for DeviceID
			deviceId.V(this.GetValueOrDefault("","/CertifiedIntermediary/DeviceID"));
		}

		/// <summary>
		/// The constructor calls this, so every buffer starts empty, purchaseStatus starts at 0 and
		/// the list-based refund is the default. The base class is reset last.
		/// </summary>
		public override void Reset()
		{
			// Clear our control classes
			postageBalance.l();
			ascendingBalance.l();
			serialNumber.l();
			accountStatus.l();
			deviceId.l();
			controlTotal.l();
			transactionId.l();

			// Reset purchase status indicator to success state
			purchaseStatus = 0;

			// Set to auto
			useEwsService = false;

			// again, base class
			base.Reset();
		}

		/// <summary>
		/// Values outside 0 to 2 fall back to PICNumber.
		/// </summary>
		private string GetRefundTag(int S)// Determine which type of request we're using
		{
			switch (S)
			{
				case 0:
					return "PICNumber";
				case 1:
					return "CustomsID";
				case 2:
					return "PieceID";
				default:
					return "PICNumber";
			}
		}

		private void ChangePassPhraseSoap(string P)// Securely changes the PassPhrase of the associated account in a Certified Intermediary
		{
			// Assemble the request Parameters
			XmlWriter Param = new XmlWriter();

			Param.e("OldPassword", Connection.h(), true);
			Param.e("NewPassword", P, true);

			// Call the CI web method
			SendSoapRequest("ChangePassword", Param.k(), Param.Q());
		}

		private void GetAccountInfo()// Get information about a Stamps.com Select or SelectPlus account
		{
			// Assemble the request Parameters
			XmlWriter Param = new XmlWriter();

			// Call the CI web method
			SendSoapRequest("GetAccountInfo", Param.k(), Param.Q());

            ParseAccountInfo();
		}

		private void PurchasePostage(string G)// Buys postage from the postage source for a SelectTM account and requests postage from Stamps.com for a SelectPlusTM account
		{
			XmlWriter Params = new XmlWriter();

			// Confirm ControlTotal has been seen by Postal Server
			if (!(controlTotal.Q() > 0))
			{
				throw new EngineException(528, "ControlTotal is required to purchase postage in Stamps.com");
			}

			// Generate an IntegratorTxID if none is set
			if (IntegratorTxId.Q() <= 0)
			{
				AppendRandomDigits(IntegratorTxId);
			}

			// Assemble the request Parameters
            Params.e("PurchaseAmount", G, true);
			Params.B("ControlTotal", controlTotal, true);
            Params.i("IntegratorTxID", IntegratorTxId.k());
			
			// Call the CI web method
			SendSoapRequest("PurchasePostage", Params.k(), Params.Q());
			
			ParsePurchaseResponse("/Envelope/Body/PurchasePostageResponse");
		}

		private void QueryPurchaseStatus()// call doGetPurchaseStatus in CI
		{
			XmlWriter Params = new XmlWriter();
			
			// transactionId comes from an earlier purchase response or a TransactionId write.
			// Without it the query throws 528 before sending.
			if (!(transactionId.Q() > 0))
			{
				throw new EngineException(528, "TransactionID is required to get purchase status in Stamps.com");
			}

			Params.B("TransactionID", transactionId, true);
			
			// Call the CI web method
			SendSoapRequest("GetPurchaseStatus", Params.k(), Params.Q());

			ParsePurchaseResponse("/Envelope/Body/GetPurchaseStatusResponse");
		}

		private bool CancelIndicium(string G)// cancel indicium
		{
			XmlWriter ps = new XmlWriter();
			
			ps.e("StampsTxID", G, true);
			
			// Call the CI web method
			SendSoapRequest("CancelIndicium", ps.k(), ps.Q());
			
			// The result is true whenever SendSoapRequest returns, because the response is not
			// read.
			return true;
		}

		private void ParseAccountInfo()
		{
			string NodePath = "/Envelope/Body/GetAccountInfoResponse/AccountInfo/PostageBalance";

			// When the response lacks this node, balance and control total keep their previous
			// values.
			if (Response.jK(NodePath + ""))
			{
				Response.jt(NodePath + "");
				postageBalance.V(this.GetValueOrDefault(NodePath,"/AvailablePostage"));
			    controlTotal.V(this.GetValueOrDefault(NodePath,"/ControlTotal"));
			}
		}

		private void ParsePurchaseResponse(string NodePath)// Parse purchasePostageResponse
		{
			TextBuffer PPStatus_ = new TextBuffer();
			TextBuffer Reason_ = new TextBuffer();

			PPStatus_.k(NodePath);
			PPStatus_.k( "/PostageBalance");
			
			// Check What was passed back and set flags to user
			if (Response.jK(NodePath+""))
			{
				Response.jt(NodePath+"");

				purchaseStatus = ParsePurchaseStatus(this.GetValueOrDefault(NodePath, "/PurchaseStatus"));
			
				//reason
				Reason_.V(this.GetValueOrDefault(NodePath, "/RejectionReason"));
			
				//transID
				if (((IConfigurable)this).R(this.GetValueOrDefault(NodePath, "/TransactionID")) > 0)
				{
					transactionId.V(this.GetValueOrDefault(NodePath, "/TransactionID"));
				}
			
				if (Response.jK(PPStatus_.k()))
				{
					Response.jt(PPStatus_.k());
					 
					controlTotal.V(this.GetValueOrDefault(PPStatus_.k(), "/ControlTotal"));
					postageBalance.V(this.GetValueOrDefault(PPStatus_.k(), "/AvailablePostage"));
				}
			
				// The rejection is thrown only after status, transaction ID and balances are
				// stored, so callers can still read them after the 527 error.
				if (Reason_.Q() > 0)
				{
					throw new EngineException(527, Reason_.k());
				}
			}
		}

		/// <summary>
		/// The tests run in this order. Text matching none of them, including empty text, maps to 3
		/// ("Other"), as in the purchaseStatus comment.
		/// </summary>
		private int ParsePurchaseStatus(string S)// check ppStatus
		{
			// parse status bool
			TextBuffer strPSTest = new TextBuffer();
			strPSTest.k(S);

			if (strPSTest.g("success"))
			{
				return 0;
			}
			else if (strPSTest.g("processing"))
			{
				return 1;
			}
			else if (strPSTest.g("pending"))
			{
				return 2;
			}
			else
			{
				return 3;
			}
		}
		
		/// <summary>
		/// X is cleared first, so any value placed in X beforehand is discarded. The seed comes
		/// from StampsClient.NextSequence, so differing sequence values yield differing IDs. The
		/// layout is five hyphen-separated groups, and the last group is two appended hex values.
		/// The return value is always 0.
		/// </summary>
		public int GenerateRequestId(TextBuffer X)// Appends a random request id
		{
			int c = 0;
			
			X.l();

			System.Random randomizer = new System.Random((int) StampsClient.NextSequence());
			StampsClient.AppendHex(X,randomizer.Next(int.MaxValue),4);

			X.J('-');
			StampsClient.AppendHex(X,randomizer.Next(32767),2);
			X.J('-');
			StampsClient.AppendHex(X,randomizer.Next(32767),2);
			X.J('-');
			StampsClient.AppendHex(X,randomizer.Next(32767),2);
			X.J('-');
			StampsClient.AppendHex(X,randomizer.Next(32767),2);
			StampsClient.AppendHex(X,randomizer.Next(int.MaxValue),4);

			return c;
		}


		public override void OnError(int S,string G)
		{	
			if (Listener != null) Listener.FireError(S, G);
		}

		public void OnNotification(string G)
		{
			// Notifications go out only while tp is null and a listener is attached.
			if (tp == null && null != Listener) Listener.FireNotification(G);			
		}
        /// <summary>
        /// Reading getPurchaseStatus sends a GetPurchaseStatus SOAP call and returns the refreshed
        /// code. Only UseEwsService, ControlTotal and TransactionId accept writes. Every other
        /// write, and any unmatched read, returns "".
        /// </summary>
        protected override internal string GetRequestValue(FieldReader R)
        {
            if (R.C("DeviceID"))
            {
                if (R.r())
                {
                    return deviceId.k();
                }
            }
            else if (R.C("AccountStatus"))
            {
                if (R.r())
                {
                    return accountStatus.k();
                }
            }
            else if (R.C("SerialNumber"))
            {
                if (R.r())
                {
                    return serialNumber.k();
                }
            }
            else if (R.C("AscendingBalance"))
            {
                if (R.r())
                {
                    return ascendingBalance.k();
                }
            }
            else if (R.C("UseEwsService"))
            {
                if (R.r())
                {
                    // Concatenating the bool yields "True" or "False".
                    return "" + (useEwsService);
                }
                else
                {
                    useEwsService = R.h();
                    return "";
                }
            }
            else if (R.C("ControlTotal"))
            {
                if (R.r())
                {
                    return controlTotal.k();
                }
                else
                {
                    controlTotal.V(R.w());
                }
            }
            else if (R.C("TransactionId"))
            {
                if (R.r())
                {
                    return transactionId.k();
                }
                else
                {
                    transactionId.V(R.w());
                }
            }
            else if (R.C("PurchaseStatus"))
            {
                if (R.r())
                {
                    return purchaseStatus + "";
                }
            }
            else if (R.C("getPurchaseStatus"))
            {
                if (R.r())
                {
                    QueryPurchaseStatus();
                    return purchaseStatus + "";
                }
            }
            else
            {
                return base.GetRequestValue(R);
            }
            return "";
        }
	}
}
