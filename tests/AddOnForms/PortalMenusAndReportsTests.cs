using System.Linq;
using SAPbobsCOM;
using Xunit;

namespace Suite.Tests.AddOnForms
{
    /// <summary>
    /// The add-on's portal menus, menu entries, reports, translations and categories (043, WP4),
    /// through its menu handler and forms on a company from the metadata packages (AddOnSession).
    /// </summary>
    public class PortalMenusAndReportsTests
    {
        [Fact]
        public void MenuCategoriesAndAnEntryAreAddedInOrderAndListed()
        {
            // The entry is a grid report on the stored query, in the first category; Sales then
            // moves up, and the categories' orders are saved.
            Assert.Equal("entries Open Orders;Grid|categories Sales;0|Finance;1|" +
                "category Sales;1001;1|category Finance;1001;2|entry Open Orders;Finance;G;1001;1|query Open Orders;B1WebAPI_QueryPortal;300",
                AddOnSession.Run(typeof(PortalMenusAndReportsTests), nameof(AddCategoriesAndEntry), "ZQP"));
        }

        public static void AddCategoriesAndEntry(AddOnSession addOn)
        {
            AddQuery(addOn, "B1WebAPI_QueryPortal", "Open Orders", "SELECT \"DocNum\" FROM ORDR WHERE \"CardCode\" = '[%CardCode]'");
            addOn.ClickMenu("ZEDSB1ListMenuEntries");
            addOn.Set("MenuCmb", "1001");
            foreach (string category in new[] { "Finance", "Sales" })
            {
                addOn.Press("AddCBtn");
                addOn.Set("CatTxt", category);
                addOn.Press("1");
            }
            addOn.ClickCell("CatMtx", "Cat", 1);
            addOn.Press("AddMEBtn");
            addOn.Set("NameTxt", "Open Orders");
            addOn.Set("TypeCmb", "G");
            addOn.Set("QCatCmb", addOn.Query("SELECT \"CategoryId\" FROM OQCN WHERE \"CatName\" = 'B1WebAPI_QueryPortal'")[0]);
            addOn.Set("QueryCmb", addOn.Query("SELECT \"IntrnalKey\" FROM OUQR WHERE \"QName\" = 'Open Orders'")[0]);
            addOn.Press("1");
            addOn.Form.Close();
            addOn.Write("entries " + string.Join("|", addOn.Rows("MenuMtx", "MEName", "MType")));
            addOn.ClickCell("CatMtx", "Cat", 2);
            addOn.Press("UpCBtn");
            addOn.Write(addOn.Messages);
            addOn.Write("categories " + string.Join("|", addOn.Rows("CatMtx", "Cat", "Nro")));
            addOn.Write(addOn.Query("SELECT 'category ' || \"Name\" || ';' || \"U_PortalParentMenuID\" || ';' || \"U_MenuOrder\" FROM \"@ZEDS_CATEGORIES\" ORDER BY \"U_MenuOrder\""));
            addOn.Write(addOn.Query("SELECT 'entry ' || T0.\"Name\" || ';' || T1.\"Name\" || ';' || T0.\"U_DisplayType\" || ';' || T0.\"U_PortalParentMenuID\" || ';' || T0.\"U_MenuOrder\" " +
                "FROM \"@ZEDS_MENUMASTER\" T0 JOIN \"@ZEDS_CATEGORIES\" T1 ON T1.\"Code\" = T0.\"U_CategoryId\""));
            addOn.Write(addOn.Query("SELECT 'query ' || T0.\"U_B1QueryName\" || ';' || T1.\"CatName\" || ';' || T0.\"U_SecondsToCache\" FROM \"@ZEDS_QUERYMASTER\" T0 " +
                "JOIN OQCN T1 ON T1.\"CategoryId\" = T0.\"U_B1QueryCategory\" JOIN \"@ZEDS_MENUMASTER\" T2 ON T2.\"U_QueryMasterId\" = T0.\"Code\""));
        }

        /// <summary>A stored query of the company (the client's query manager), in the category named.</summary>
        private static void AddQuery(AddOnSession addOn, string category, string name, string sql)
        {
            var query = (UserQueries)addOn.Company.GetBusinessObject(BoObjectTypes.oUserQueries);
            query.QueryCategory = int.Parse(addOn.Query("SELECT \"CategoryId\" FROM OQCN WHERE \"CatName\" = '" + category + "'")[0]);
            query.QueryDescription = name;
            query.Query = sql;
            Assert.Equal(0, query.Add());
        }
    }
}
