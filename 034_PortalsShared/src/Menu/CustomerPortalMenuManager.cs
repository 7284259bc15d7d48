/*
 * Builds the customer portal menu and report lookup on top of BaseMenuManager, adding rules for
 * storefront collections and for order and quote creation links. GetMenu loads the rows for one
 * menu code, keeps only top-level rows, and orders them by their sibling chain. It then keeps the
 * items the user may see and passes them, with the full row table, to GenerateMenu.
 * CollectionAssigned builds a storefront-to-collections map from one query the first time it runs
 * and reuses it while the field is set. FilterMenu removes create links and collections the user
 * is not entitled to.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using B1ClientEnabler.Core.Data;
using B1Data = B1ClientEnabler.Core.Data.B1Data;
using B1WebClientAPI.DAL;
using log4net;
using Newtonsoft.Json;
using Portals.Shared.Language;
using Portals.Shared.Orders;
using Portals.Shared.Utility;
using Portals.Shared.Utility.Configuration;

namespace Portals.Shared.Menu
{
    public class CustomerPortalMenuManager : BaseMenuManager, IMenuManager
    {
        public CustomerPortalMenuManager(IUnitOfWork uow, ILog log, HttpSessionStateBase session)
            : base(uow, log, session)
        {
        }

        /// <summary>
        /// The id is first translated using the "Queries" and "MenuIDs" arrays in session.
        /// GetReports is called when no reports are loaded or the translated id is absent, and then
        /// the lookup is repeated. List.Find returns null when the id is still not found.
        /// </summary>
        public override Models.Report FindReport(string id)
        {
            var reportID = LanguageHelper.GetTranslatedReport(id, (string[]) _session["Queries"],
                (string[]) _session["MenuIDs"]);
            if (_allReports == null || _allReports.Find(x => x.ID == reportID) == null)
                GetReports();

            return _allReports.Find(x => x.ID == reportID);
        }

        public override List<IMenuItem> GetMenu(string menuType, B1AuthenticationResultData authData)
        {
            // Fetch the grid details.
            var query = QueryMapper.MapToQueryParametersFrom(new
            {
                A = PortalUtility.ApplicationId,
                B = menuType,
                C = LanguageHelper.QueryLanguage,
                D = authData.B1WebID
            });

            // The query is parameterised by application id, menu code, query language and the
            // user's B1WebID.
            _log.Debug($"Menu/GetMenu: Fetching menu details for menu code {menuType}.");

            var ds = _uow.QueryAsDataset("PortalMenu.aspx", query.ToArray()).Tables[0];
            // Only rows with an empty U_ParentEntry become items here. Because && binds tighter
            // than ||, a non-collection item passes by role, any category passes regardless of
            // role, and a collection passes only when CollectionAssigned finds it on the user's
            // storefront.
            var allMenuItems = MenuHelper.SortByPreviousSibling(ds.AsEnumerable()
                .Where(r => string.IsNullOrWhiteSpace(r["U_ParentEntry"].ToString()))
                .Select(r => (IMenuItem)MenuHelper.NewMenuItemFromRow(r))
                .ToList())
                .Where(
                    x => HasRole(x.Key, authData.Roles.ToList(), x.AvailableAll) && x.Type != "Collection" ||
                         (MenuHelper.IsCategory(x) || x.Type == "Category") ||
                         (x.Type == "Collection" && CollectionAssigned(x.Key, authData))).ToList();


            var menu = GenerateMenu(allMenuItems, ds, authData);

            _log.Debug($"Menu/GetMenu JSON Response: {JsonConvert.SerializeObject(menu)}");

            return menu;
        }

        /// <summary>
        /// Only the first link whose Href contains "order/create" or "quote/create" is removed. The
        /// collections list is materialised with ToList before any removal, so removing from menu
        /// inside the foreach does not disturb its enumeration.
        /// </summary>
        protected override void FilterMenu(List<IMenuItem> menu)
        {
            var collections = menu.Where(x => x.Type == "Collection").ToList();
            var orderCreate = menu.Where(x => x.Href.Contains("order/create")).FirstOrDefault();
            var quoteCreate = menu.Where(x => x.Href.Contains("quote/create")).FirstOrDefault();
            var authData = B1AuthenticationResultData.CurrentAuthenticationResultData;
            var orderPadConfig = ConfigUtility.OrderPadConfig;

            if (!OrderPadUtility.IsAuthorizedOrderCreate(orderPadConfig, authData))
            {
                if (orderCreate != null)
                {
                    menu.Remove(orderCreate);
                }
            }

            if (!OrderPadUtility.IsAuthorizedQuoteCreate(orderPadConfig, authData))
            {
                if (quoteCreate != null)
                {
                    menu.Remove(quoteCreate);
                }
            }

            // Every collection entry is dropped when the portal lacks a B2B license or the user
            // lacks the "B2B" role.
            if (!PortalUtility.HasB2BLicense || !authData.Roles.Contains("B2B"))
            {
                foreach (var collection in collections)
                {
                    menu.Remove(collection);
                }
            }
        }

        /// <summary>
        /// The user's storefront comes from the login payload and falls back to the B2B config's
        /// DefaultStoreFront. For example, an empty payload value with a default of "Main" checks
        /// the "Main" storefront. The method returns false without querying when the user lacks the
        /// B2B role or neither source is available.
        /// </summary>
        protected override bool CollectionAssigned(string collection, B1AuthenticationResultData authData)
        {
            var b2bConfig = ConfigUtility.B2BConfig;
            var storeId = ((B1Data)authData).GetXPathValueFromPayload(
                "authenticationresult/LinkedB1Profile/BOM/BO/BusinessPartners/row/U_zed_DfltStoreFront");
            var isVisible = false;

            if (!authData.Roles.Contains("B2B") || (string.IsNullOrEmpty(storeId) && b2bConfig == null))
            {
                return false;
            }

            storeId = !string.IsNullOrEmpty(storeId) ? storeId : b2bConfig.DefaultStoreFront;

            // The map is filled once, grouping every assigned-collection row by its StoreFront
            // column, and is reused on later calls while the field is non-null.
            if (_storeCollections == null)
            {
                _storeCollections = new Dictionary<string, List<string>>();

                var query = new List<KeyValuePair<string, object>>();
                var ds = _uow.QueryAsDataset("CP/StoreFrontAssignedCollections.aspx", query.ToArray()).Tables[0];
                var storeFronts = ds.AsEnumerable().Select(r => r["StoreFront"].ToString()).Distinct().ToList();
                foreach (var storeFront in storeFronts)
                {
                    var collections = ds.AsEnumerable().Where(r => r["StoreFront"].ToString() == storeFront).Select(r => r["Collection"].ToString()).ToList();
                    _storeCollections.Add(storeFront, collections);
                }
            }

            isVisible = false;
            // A storefront with no rows in the map shows no collections.
            if (_storeCollections.ContainsKey(storeId))
            {
                isVisible = _storeCollections[storeId].Contains(collection);
            }

            _log.Debug(isVisible
                ? $"Collection {collection} is available to {storeId} storefront."
                : $"Storefront {storeId} is not assigned to {collection}.");

            return isVisible;
        }
    }
}
