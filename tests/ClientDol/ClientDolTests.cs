using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using B1OpportunityManager.DOL;
using B1WebClientAPI.DOL;
using B1WebClientAPI.DOL.Types;
using B1WebClientAPI.Utilities.Parsers;
using B1WebClientAPI.Utilities.Serializers;
using B1WebClientAPI.Utilities.Uri;
using Xunit;

namespace Suite.Tests.ClientDol
{
	public class ClientDolTests
	{
		// The reply envelope as the enabler's module writes it.
		const string Reply = "<b1Reply:response requestType=\"schema\" xmlns:b1Reply=\"http://www.vendor.example/2006/b1Reply\"><b1Reply:uri/>";

		[Fact]
		public void B1Object_IsWrittenAsTheBomTheEnablerReadsAndParsedBack()
		{
			Order order = new Order
			{
				CardCode = "C1",
				DocDate = B1Date.Parse("2024-03-05"),
				Handwritten = B1TBoolean.Parse("tYES"),
				DocRate = 1.5f,
				Lines = new List<Order.Line> { new Order.Line { LineNum = 0, ItemCode = "A1" }, new Order.Line { LineNum = 1, ItemCode = "A2" } }
			};

			var serializer = new B1ObjectXmlSerializer();
			XDocument xml = serializer.Serialize(B1ObjectParser.ToEavObject(order, false), order.B1ObjectType);

			Assert.Equal("17", xml.XPathSelectElement("/BOM/BO/AdmInfo/Object").Value);
			Assert.Equal("C1", xml.XPathSelectElement("/BOM/BO/Documents/row/CardCode").Value);
			Assert.Equal("20240305", xml.XPathSelectElement("/BOM/BO/Documents/row/DocDate").Value);
			Assert.Equal(2, xml.XPathSelectElements("/BOM/BO/Line/row").Count());

			Order parsed = B1ObjectParser.Parse<Order>(serializer.DeserializeRaw(xml));
			Assert.Equal("C1", parsed.CardCode);
			Assert.Equal(new DateTime(2024, 3, 5), parsed.DocDate.Value);
			Assert.True(parsed.Handwritten.Equals(true));
			Assert.Equal(1.5f, parsed.DocRate);
		}

		[Fact]
		public void OrderTotal_IsReadAndWrittenBackWithEveryDigit()
		{
			var serializer = new B1ObjectXmlSerializer();
			XDocument xml = serializer.Serialize(B1ObjectParser.ToEavObject(new Order { CardCode = "C1" }, false), B1ObjectType.oOrders);
			xml.XPathSelectElement("/BOM/BO/Documents/row/DocTotal").Value = "123456.78";

			Order parsed = B1ObjectParser.Parse<Order>(serializer.DeserializeRaw(xml));

			Assert.Equal("123456.78", B1ObjectParser.ToEavObject(parsed, false).Attributes.Single(a => a.Name == "DocTotal").Value);
		}

		[Fact]
		public void IncludedUserDefinedField_IsSentInsteadOfTheColumnOfTheSameName()
		{
			Order order = new Order { Comments = "from property" };
			order.UserDefinedAttributes.Add(new EavAttribute { Name = "Comments", Value = "from UDF" });
			order.UserDefinedAttributes.Add(new EavAttribute { Name = "U_NotIncluded", Value = "x" });
			order.IncludedUDFs = new Dictionary<string, B1ServerEnabler.Utils.DTO.UDFMeta> { { "Comments", null } };

			var attributes = B1ObjectParser.ToEavObject(order, false).Attributes.Where(a => a.Name.StartsWith("Comments") || a.Name.StartsWith("U_")).ToList();

			Assert.Equal("from UDF", attributes.Single().Value);
		}

		[Fact]
		public void QueryReply_IsReadIntoOneRecordPerRow()
		{
			XDocument reply = XDocument.Parse(
				Reply + "<b1Reply:status>OK</b1Reply:status>" +
				"<b1Reply:payload><querydata><columns><column name=\"OCRD_CardCode\" alias=\"CardCode\" type=\"String\" key=\"true\"/>" +
				"<column name=\"OCRD_Balance\" alias=\"Balance\" type=\"Decimal\" key=\"false\"/></columns>" +
				"<data><row id=\"1\"><OCRD_CardCode>C1</OCRD_CardCode><OCRD_Balance>12.5</OCRD_Balance></row><row id=\"2\"><OCRD_CardCode>C2</OCRD_CardCode></row></data>" +
				"</querydata></b1Reply:payload></b1Reply:response>");

			List<EavObject> rows = new B1QueryXmlSerializer().Deserialize(reply).ToList();

			Assert.Equal(2, rows.Count);
			EavAttribute key = rows[0].Attributes[0];
			Assert.Equal(new object[] { "OCRD_CardCode", "C1", "String", true }, new object[] { key.Name, key.Value, key.Type, key.IsKey });
			Assert.Equal("12.5", rows[0].Attributes[1].Value);
			Assert.Null(rows[1].Attributes[1].Value);
		}

		[Fact]
		public void MobileQueryReply_ShowsAMoneyColumnWithEveryDigitOrEmptyWhereTheRowLacksIt()
		{
			XDocument reply = XDocument.Parse(
				Reply + "<b1Reply:status>OK</b1Reply:status>" +
				"<b1Reply:payload><querydata><columns><column name=\"Balance\" alias=\"Balance$\" type=\"Decimal\" key=\"false\"/></columns>" +
				"<data><row id=\"1\"><Balance>1234567.89</Balance></row><row id=\"2\"/></data></querydata></b1Reply:payload></b1Reply:response>");

			List<MobileEavObject> rows = new B1MobileQueryXmlSerializer().Deserialize(reply).ToList();

			Assert.Equal(string.Format("{0:C}", 1234567.89m), rows[0].Attributes[0].Value);
			Assert.Null(rows[1].Attributes[0].Value);
		}

		[Fact]
		public void ObjectErrorReply_RaisesParserExceptionWithTheEnablersMessage()
		{
			string error = "<message>No such order</message><exceptionType>B1EnablerException</exceptionType><stackTrace/>";
			XDocument reply = XDocument.Parse(Reply + "<b1Reply:status>ERROR</b1Reply:status><b1Reply:payload>" + error +
				"</b1Reply:payload><b1Reply:error>" + error + "</b1Reply:error></b1Reply:response>");

			ParserException ex = Assert.Throws<ParserException>(() => new B1ObjectXmlSerializer().Deserialize(reply));
			Assert.Equal("No such order", ex.Message);
		}

		[Fact]
		public void UdtEntry_RoundTripsWithoutTheReadOnlyKey()
		{
			Z_OPPMAN_GRIDS grid = new Z_OPPMAN_GRIDS { Code = "7", U_Z_USERNAME = "manager", U_Z_DATEMOD = new DateTime(2024, 3, 5) };

			var serializer = new B1UDTXmlSerializer();
			XDocument entry = serializer.Serialize(B1UDTParser.ToEavObject(grid, false));

			Assert.Equal("UDTEntry", entry.Root.Name.LocalName);
			Assert.Null(entry.Root.Element("Code"));
			Assert.Equal("20240305", entry.Root.Element("U_Z_DATEMOD").Value);

			entry.Root.AddFirst(new XElement("Code", "7"));
			Z_OPPMAN_GRIDS read = B1UDTParser.Parse<Z_OPPMAN_GRIDS>(serializer.Deserialize(entry));
			Assert.Equal("manager", read.U_Z_USERNAME);
			Assert.Equal(new DateTime(2024, 3, 5), read.U_Z_DATEMOD);
			Assert.Equal("7", read.ObjectKey);
		}

		[Fact]
		public void UdoReply_IsReadIntoFieldsAndLines()
		{
			// A UDO record as the enabler gives it: the record's XML inside <UDO>, its fields, then its
			// child tables as ...Collection elements.
			XDocument reply = XDocument.Parse(Reply + "<b1Reply:status>OK</b1Reply:status><b1Reply:payload><UDO><ZEDS_EXPREQUEST><DocEntry>7</DocEntry><U_Purpose>Conference</U_Purpose>" +
				"<ZEDS_EXPREQLINESCollection><ZEDS_EXPREQLINES><LineId>1</LineId><U_TypeID>TRV</U_TypeID></ZEDS_EXPREQLINES><ZEDS_EXPREQLINES><LineId>2</LineId><U_TypeID>HTL</U_TypeID></ZEDS_EXPREQLINES></ZEDS_EXPREQLINESCollection>" +
				"</ZEDS_EXPREQUEST></UDO></b1Reply:payload></b1Reply:response>");

			EavObject read = new B1UDOXmlSerializer().Deserialize(reply, "ZEDS_EXPREQUEST");
			B1ExpensePortal.DOL.ExpenseRequest request = B1UDOParser.Parse<B1ExpensePortal.DOL.ExpenseRequest>(read);

			Assert.Equal(new[] { "DocEntry", "U_Purpose" }, read.Attributes.Select(a => a.Name));
			Assert.Equal("Conference", request.Purpose);
			Assert.Equal(new[] { "TRV", "HTL" }, request.Lines.Select(l => l.TypeID));
		}

		[Fact]
		public void GLAccounts_SortWithEqualAccountsComparingAsZero()
		{
			var a = new B1ExpensePortal.DOL.Models.ExpenseGLAccount { AccountCode = "6100", Segment0 = "6100" };
			var b = new B1ExpensePortal.DOL.Models.ExpenseGLAccount { AccountCode = "6200", Segment0 = "6200" };
			var accounts = new List<B1ExpensePortal.DOL.Models.ExpenseGLAccount> { b, a, b };

			accounts.Sort();

			Assert.Equal(0, a.CompareTo(new B1ExpensePortal.DOL.Models.ExpenseGLAccount { AccountCode = "6100", Segment0 = "6100" }));
			Assert.Equal(new[] { a, b, b }, accounts);
		}

		[Theory]
		[InlineData(B1ObjectActionType.Display, "/object/display/")]
		[InlineData(B1ObjectActionType.Retrieve, "/object/edit/")]
		[InlineData(B1ObjectActionType.Insert, "/object/insert/")]
		[InlineData(B1ObjectActionType.Create, "/object/insert/")]
		[InlineData(B1ObjectActionType.FullRecord, "/object/insert/")]
		[InlineData(B1ObjectActionType.Update, "/object/update/")]
		public void ActionTypes_GoOutAsTheEnablersLowerCaseTokens(B1ObjectActionType action, string path)
		{
			Assert.Equal(path, new UriPathBuilder().AppendFolder("object").AppendFolder(action).Path);
		}
	}
}
