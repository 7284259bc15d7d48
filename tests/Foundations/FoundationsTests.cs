using System;
using System.Linq;
using System.Xml.Linq;
using B1ServerEnabler.Utils;
using B1ServerEnabler.Utils.DTO;
using B1ServerEnabler.Utils.DTO.UOW;
using Xunit;

namespace Suite.Tests.Foundations
{
	public class FoundationsTests
	{
		[Fact]
		public void EveryQueryNameTheCallersUseFindsItsSql()
		{
			foreach (QueryName name in Enum.GetValues(typeof(QueryName)))
			{
				Assert.False(string.IsNullOrEmpty(Queries.getQuery(name)), name.ToString());
			}
		}

		[Fact]
		public void AQueryNameFindsItsHanaSqlOnHana()
		{
			// B1WebUserManager's login lookup: SQL Server binds @Username, HANA a positional ?.
			Assert.Contains("FROM OCPR T0 WHERE T0.[E_MailL] = @Username", Queries.getQuery(QueryName.getUserInfoOCPR, false));
			Assert.Contains("FROM OCPR T0 WHERE T0.\"E_MailL\" = ?", Queries.getQuery(QueryName.getUserInfoOCPR, true));
		}

		[Fact]
		public void UOWBatch_AsTheClientSendsIt_IsReadByTheServerAsTheTasksItRuns()
		{
			// 010's B1BatchManager builds the batch and posts GetAsXMLString(false, false); 008's
			// BatchRequest reads it with LoadFromXMLString.
			UOWBatch sent = new UOWBatch();
			sent.ChangeList.Add(new UOWTask("<BOM><BO><AdmInfo><Object>17</Object></AdmInfo></BO></BOM>", UOWTaskActionEnum.Insert, UOWTaskTypeEnum.XML, "oOrders", "1"));
			sent.ChangeList.Add(new UOWTask("<UDTEntry><U_Note>a &amp; b</U_Note></UDTEntry>", UOWTaskActionEnum.Update, UOWTaskTypeEnum.UDT, "ZEDS_NOTES", "N1"));

			string xml = sent.GetAsXMLString(false, false);
			UOWBatch read = UOWBatch.LoadFromXMLString(xml, false);

			Assert.StartsWith("<?xml version=\"1.0\" encoding=\"utf-8\"?><UOWBatch", xml);
			Assert.Equal(2, read.ChangeList.Count);
			UOWTask order = read.ChangeList[0];
			Assert.Equal(UOWTaskTypeEnum.B1Object, order.TaskType);
			Assert.Equal(UOWTaskActionEnum.I, order.Action);
			Assert.Equal("oOrders", order.B1ObjectTypeName);
			Assert.Equal("1", order.Key);
			Assert.Equal("<BOM><BO><AdmInfo><Object>17</Object></AdmInfo></BO></BOM>", order.Rawxml);
			Assert.Equal(UOWTaskActionEnum.U, read.ChangeList[1].Action);
			Assert.Equal("<UDTEntry><U_Note>a &amp; b</U_Note></UDTEntry>", read.ChangeList[1].Rawxml);
		}

		[Fact]
		public void UOWBatch_InTheFormOfTheAdminSitesSample_IsRead()
		{
			// The element names and values of 017's Transaction page batch template.
			string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><UOWBatch><BatchID>7b7f3b07-3a27-4487-9f68-8ad221f0a85e</BatchID><ChangeList>" +
						 "<UOWTask><TaskType>UDO</TaskType><Action>insert</Action><Key /><B1ObjectTypeName>ZEDS_APPROVAL</B1ObjectTypeName><TaskContent><UDO><ZEDS_APPROVAL><U_Status>O</U_Status></ZEDS_APPROVAL></UDO></TaskContent></UOWTask>" +
						 "<UOWTask><TaskType>B1Object</TaskType><Action>update</Action><Key>12</Key><B1ObjectTypeName>oOrders</B1ObjectTypeName><TaskContent><BOM><BO /></BOM></TaskContent></UOWTask>" +
						 "</ChangeList></UOWBatch>";

			UOWBatch read = UOWBatch.LoadFromXMLString(xml, false);

			Assert.Equal(new[] { UOWTaskTypeEnum.UDO, UOWTaskTypeEnum.B1Object }, read.ChangeList.Select(t => t.TaskType).ToArray());
			Assert.Equal(new[] { UOWTaskActionEnum.Insert, UOWTaskActionEnum.Update }, read.ChangeList.Select(t => t.Action).ToArray());
			Assert.Equal("<UDO><ZEDS_APPROVAL><U_Status>O</U_Status></ZEDS_APPROVAL></UDO>", read.ChangeList[0].Rawxml);
			Assert.Equal("12", read.ChangeList[1].Key);
		}

		[Fact]
		public void ItemPrice_WrittenIntoTheServersReply_IsReadBackByTheClient()
		{
			// 008's ObjectRunner writes GetAsXMLString(true, false) into the reply payload; 010's
			// B1ItemPriceManager takes <ItemPrice> out of the payload in the b1Reply namespace.
			ItemPrice price = new ItemPrice { CardCode = "C1", ItemCode = "A1", Quantity = 2.5, Date = new DateTime(2024, 3, 5), Price = 12.75, Currency = "EUR", Discount = 10 };
			string reply = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><b1Reply:response requestType=\"schema\" xmlns:b1Reply=\"http://www.vendor.example/2006/b1Reply\">" +
						   "<b1Reply:uri>/itemprice/C1/A1.aspx</b1Reply:uri><b1Reply:status>OK</b1Reply:status><b1Reply:payload schemaDigest=\"\">" +
						   price.GetAsXMLString(true, false) + "</b1Reply:payload><b1Reply:error></b1Reply:error></b1Reply:response>";

			XNamespace s = WireNamespaces.B1Reply;
			XElement xItemPrice = XDocument.Parse(reply).Elements(s + "response").Elements(s + "payload").Elements("ItemPrice").Single();
			ItemPrice read = ItemPrice.LoadFromXMLString(xItemPrice.ToString(SaveOptions.DisableFormatting), false);

			Assert.Equal("C1", read.CardCode);
			Assert.Equal("A1", read.ItemCode);
			Assert.Equal(2.5, read.Quantity);
			Assert.Equal(new DateTime(2024, 3, 5), read.Date);
			Assert.Equal(12.75, read.Price);
			Assert.Equal("EUR", read.Currency);
			Assert.Equal(10, read.Discount);
			Assert.True(read.IsValid);
		}
	}
}
