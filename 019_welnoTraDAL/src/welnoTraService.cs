/*
 * Exposes portal data access as a single service object. Each method opens a repository for one
 * entity kind over the unit of work built from the connection string, runs one query or change,
 * and disposes the repository when the block ends. Methods that change data call the repository
 * and then Commit on that same unit of work. DeletePortalMenuMasterAndChildren works on the
 * context directly and saves once instead. The service also builds fixed option lists for
 * parameters, menus, URL windows and order types, and hands out eight-digit sequence keys per
 * table.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using welnoTra.BLL;
using welnoTra.BLL.Partials;

namespace welnoTra.DAL
{
    public class welnoTraService
    {

        #region Properties
        /// <summary>
        /// Application and menu codes for callers to compare with; within this class only ZEDQPM
        /// and ZEDPORCM are read, and GetDefinedMenuTypes treats them as the mobile applications.
        /// </summary>
        public const string ZEDQP = "ZQP";
        public const string ZEDQPM = "ZQPM";
        public const string ZEDPORC = "ZPORC";
        public const string ZEDPORCM = "ZPORCM";
        public const string ZEDVP = "ZB1VP";
        public const string ZEDQP_EMBED = "ZQPA";
        public const string ZEDCP_ORDER = "ZPORCO";
        public const string ZEDCP_ORDER_MENU = "ZCPORPAD";
        public const string ZEDCP_QUOTE_MENU = "ZCPQTPAD";
        public const string ZEDCUST_MENU = "ZPORC001";
        public const string ZEDCUST_MOBILE_MENU = "ZPORC002";
        public const string ZEDQP_MENU = "1001";
        public const string ZEDQP_MOBILE_MENU = "1002";
        #endregion



        #region Private Only Properties

        /// <summary>
        /// Unit of work shared by every repository this service opens, so all reads and commits go
        /// through one context. Only the connection-string constructor assigns it, and the data
        /// methods depend on it.
        /// </summary>
        private UnitOfWork uow { get; set; }
        #endregion



        #region Constructors

        /// <summary>
        /// Constructs a new service.
        /// </summary>
        public welnoTraService()
        {
        }

        /// <summary>
        /// Constructs a new service.
        /// </summary>
        /// <param name="connectionString">The connection string of the database to store data in.</param>
        public welnoTraService(string connectionString)
        {
            // Builds the entity context from the given connection string and wraps it in the unit
            // of work that every later call reuses.
            uow = new UnitOfWork(new welnoTraEntities(connectionString));
        }

        #endregion



        #region User Role Methods
        public IEnumerable<PORTALUSERROLE> GetUserRoles()
        {
            // Each call creates a short-lived repository over the shared unit of work and disposes
            // it when the block ends. The same pattern repeats for every entity kind below.
            using (UserRepository _portalUserRoleRepository = new UserRepository(uow))
            {
                return _portalUserRoleRepository.List();
            }
        }

        public PORTALUSERROLE FindUserRoleByCode(string udtCode)
        {
            using (UserRepository _portalUserRoleRepository = new UserRepository(uow))
            {
                return _portalUserRoleRepository.GetByCode(udtCode);
            }
        }

        /// <summary>
        /// Looks a role up by name instead of code, through a repository method outside the common
        /// repository contract.
        /// </summary>
        public PORTALUSERROLE FindUserRoleByName(string udtName)
        {
            using (UserRepository _portalUserRoleRepository = new UserRepository(uow))
            {
                return _portalUserRoleRepository.GetByName(udtName);
            }
        }
        /// <summary>
        /// The caller's expression goes to FilterByApp unchanged, so the predicate alone decides
        /// which roles are returned.
        /// </summary>
        public IEnumerable<PORTALUSERROLE> FindRolesByApp(System.Linq.Expressions.Expression<Func<PORTALUSERROLE, bool>> condition)
        {
            using (UserRepository _portalUserRoleRepository = new UserRepository(uow))
            {
                return _portalUserRoleRepository.FilterByApp(condition);
            }
        }
        public void AddPortalUserRole(PORTALUSERROLE userRole)
        {
            using (UserRepository _portalUserRoleRepository = new UserRepository(uow))
            {
                _portalUserRoleRepository.Add(userRole);
                // Commit follows the repository call so that the new role is saved through the
                // shared unit of work. The add, update and delete methods below use the same
                // order.
                uow.Commit();
            }
        }

        public void UpdatePortalUserRole(PORTALUSERROLE userRole)
        {
            using (UserRepository _portalUserRoleRepository = new UserRepository(uow))
            {
                _portalUserRoleRepository.Update(userRole);
                uow.Commit();
            }
        }

        /// <summary>
        /// Removes the role's matrix rows before the role itself, so no matrix entry is left
        /// referring to it. No Commit follows the matrix deletes; the one Commit is issued after
        /// the role delete, on the same unit of work.
        /// </summary>
        public void DeletePortalUserRole(PORTALUSERROLE userRole)
        {

            using (PortalUserRoleMtxRepository _userRoleMtxRepository = new PortalUserRoleMtxRepository(uow))
            {
                // ToList takes a snapshot because deleting an entry can shrink
                // PortalUserRoleMatrixList while the loop walks it, and a changed collection would
                // end the loop with an exception.
                foreach (var matrix in userRole.PortalUserRoleMatrixList.ToList())
                {
                    _userRoleMtxRepository.Delete(matrix);
                }
            }

            // The second repository shares the same unit of work, so the staged matrix deletes and
            // the role delete are committed by the same Commit call.
            using (UserRepository _portalUserRoleRepository = new UserRepository(uow))
            {
                _portalUserRoleRepository.Delete(userRole);
                uow.Commit();
            }
        }

        #endregion

        #region PortalApplication Methods
        public IEnumerable<PORTALAPP> GetPortalApplications()
        {
            using (PortalApplicationRepository _portalApplicationRepository = new PortalApplicationRepository(uow))
            {
                return _portalApplicationRepository.List();
            }
        }

        public PORTALAPP FindPortalApplicationByCode(string udtCode)
        {
            using (PortalApplicationRepository _portalApplicationRepository = new PortalApplicationRepository(uow))
            {
                return _portalApplicationRepository.GetByCode(udtCode);
            }
        }

        /// <summary>
        /// This method removes the application row only; it deletes no related rows itself.
        /// </summary>
        public void DeletePortalApp(PORTALAPP app)
        {
            using (PortalApplicationRepository _portalApplicationRepository = new PortalApplicationRepository(uow))
            {
                _portalApplicationRepository.Delete(app);
                uow.Commit();
            }
        }

        #endregion

        #region Query Methods
        public IEnumerable<PORTALQUERYMASTER> GetQueries()
        {
            using (QueryRepository _portalQueryRepository = new QueryRepository(uow))
            {
                return _portalQueryRepository.List();
            }
        }

        public PORTALQUERYMASTER FindQueryByCode(string udtCode)
        {
            using (QueryRepository _portalQueryRepository = new QueryRepository(uow))
            {
                return _portalQueryRepository.GetByCode(udtCode);
            }
        }

        /// <summary>
        /// Stores a new query master and commits at once.
        /// </summary>
        public void AddQuery(PORTALQUERYMASTER query)
        {
            using (QueryRepository _portalQueryRepository = new QueryRepository(uow))
            {
                _portalQueryRepository.Add(query);
                uow.Commit();
            }
        }

        #endregion

        #region XPath Parameters Methods
        /// <summary>
        /// XPath parameters can only be read here; no method in this class changes them.
        /// </summary>
        public IEnumerable<PORTALXPATHPARAMS> GetXPathParameters()
        {
            using (XPathParameterRepository _xPathParameterRepository = new XPathParameterRepository(uow))
            {
                return _xPathParameterRepository.List();
            }
        }

        public PORTALXPATHPARAMS FindPathParametersByCode(string udtCode)
        {
            using (XPathParameterRepository _xPathParameterRepository = new XPathParameterRepository(uow))
            {
                return _xPathParameterRepository.GetByCode(udtCode);
            }
        }

        #endregion

        #region Parameters Methods
        public IEnumerable<PORTALQUERYPARAM> GetParameters()
        {
            using (ParameterRepository _portalParameterRepository = new ParameterRepository(uow))
            {
                return _portalParameterRepository.List();
            }
        }

        public PORTALQUERYPARAM FindParameterByCode(string udtCode)
        {
            using (ParameterRepository _portalParameterRepository = new ParameterRepository(uow))
            {
                return _portalParameterRepository.GetByCode(udtCode);
            }
        }

        /// <summary>
        /// Name lookup, like the code lookup, returns a single parameter from the repository.
        /// </summary>
        public PORTALQUERYPARAM FindParameterByName(string udtName)
        {
            using (ParameterRepository _portalParameterRepository = new ParameterRepository(uow))
            {
                return _portalParameterRepository.GetByName(udtName);
            }
        }

        public void AddParameter(PORTALQUERYPARAM parameter)
        {
            using (ParameterRepository _portalParameterRepository = new ParameterRepository(uow))
            {
                _portalParameterRepository.Add(parameter);
                uow.Commit();
            }
        }

        public void UpdateParameter(PORTALQUERYPARAM parameter)
        {
            using (ParameterRepository _portalParameterRepository = new ParameterRepository(uow))
            {
                _portalParameterRepository.Update(parameter);
                uow.Commit();
            }
        }

        public void DeleteParameter(PORTALQUERYPARAM parameter)
        {
            using (ParameterRepository _portalParameterRepository = new ParameterRepository(uow))
            {
                _portalParameterRepository.Delete(parameter);
                uow.Commit();
            }
        }
        #endregion

        #region Parents Methods
        /// <summary>
        /// Stores a new parent menu and commits at once; parent menus can otherwise only be looked
        /// up by code here.
        /// </summary>
        public void AddParentsMenu(PORTALPARENTSMENU parameter)
        {
            using (PortalParentsRepository _portalParentsRepository = new PortalParentsRepository(uow))
            {
                _portalParentsRepository.Add(parameter);
                uow.Commit();
            }
        }

        public PORTALPARENTSMENU FindParentMenuByCode(string udtCode)
        {
            using (PortalParentsRepository _portalParentsRepository = new PortalParentsRepository(uow))
            {
                return _portalParentsRepository.GetByCode(udtCode);
            }
        }

        #endregion

        #region PortalMenuMaster Methods
        public IEnumerable<PORTALMENUMASTER> GetMenuMasters()
        {
            using (PortalMenuRepository _portalMenuRepository = new PortalMenuRepository(uow))
            {
                return _portalMenuRepository.List();
            }
        }

        /// <summary>
        /// The predicate is passed through to the repository's Filter, so the caller chooses which
        /// menus match.
        /// </summary>
        public IEnumerable<PORTALMENUMASTER> GetMenuMastersFilter(System.Linq.Expressions.Expression<Func<PORTALMENUMASTER, bool>> condition)
        {
            using (PortalMenuRepository _portalMenuRepository = new PortalMenuRepository(uow))
            {
                return _portalMenuRepository.Filter(condition);
            }
        }

        public PORTALMENUMASTER FindMenuMasterByCode(string udtCode)
        {
            using (PortalMenuRepository _portalMenuRepository = new PortalMenuRepository(uow))
            {
                return _portalMenuRepository.GetByCode(udtCode);
            }
        }

        public PORTALMENUMASTER FindMenuMasterByName(string udtName)
        {
            using (PortalMenuRepository _portalMenuRepository = new PortalMenuRepository(uow))
            {
                return _portalMenuRepository.GetByName(udtName);
            }
        }

        public void AddPortalMenuMaster(PORTALMENUMASTER menuMaster)
        {
            using (PortalMenuRepository _portalMenuRepository = new PortalMenuRepository(uow))
            {
                _portalMenuRepository.Add(menuMaster);
                uow.Commit();
            }
        }

        public void UpdatePortalMenuMaster(PORTALMENUMASTER menuMaster)
        {
            using (PortalMenuRepository _portalMenuRepository = new PortalMenuRepository(uow))
            {
                _portalMenuRepository.Update(menuMaster);
                uow.Commit();
            }
        }

        /// <summary>
        /// Deletes only the menu row; DeletePortalMenuMasterAndChildren is the variant that also
        /// removes its query, parameters and role matrix rows.
        /// </summary>
        public void DeletePortalMenuMaster(PORTALMENUMASTER menuMaster)
        {
            using (PortalMenuRepository _portalMenuRepository = new PortalMenuRepository(uow))
            {
                _portalMenuRepository.Delete(menuMaster);
                uow.Commit();
            }
        }

        /// <summary>
        /// Removes a menu together with its query, that query's parameters and the menu's role
        /// matrix rows through the context itself, then writes all removals with one SaveChanges
        /// call. Entity Framework runs that call as one transaction, so if saving fails none of the
        /// removals are stored.
        /// </summary>
        public void DeletePortalMenuMasterAndChildren(PORTALMENUMASTER menuMaster)
        {
            // The cast gives access to the typed entity sets, which the unit of work does not
            // expose. It relies on the context being the welnoTraEntities that the
            // connection-string constructor creates.
            var context = (welnoTraEntities)uow.Context;


            // A menu without a query skips straight to its role matrix rows.
            if (menuMaster.PortalQuery != null)
            {
                // Parameters are removed before their query. ToList copies them first because each
                // Remove also takes the entity out of ParameterList during the loop.
                foreach (var param in menuMaster.PortalQuery.ParameterList.ToList())
                {
                    context.PortalQueryParam.Remove(param);
                }

                context.PortalQueryMasters.Remove(menuMaster.PortalQuery);
            }

            // Snapshot again, since removing a matrix entry changes PortalUserRoleMatrixList.
            foreach (var userRoleMatrix in menuMaster.PortalUserRoleMatrixList.ToList())
            {
                context.PortalUserRoleMTX.Remove(userRoleMatrix);
            }

            // The menu goes last, after every removal that refers to it has been staged, and
            // SaveChanges then writes the whole set.
            context.PortalMenuMasters.Remove(menuMaster);
            context.SaveChanges();
        }

        #endregion

        #region User Role Matrix
        public void AddPortalUserRoleMatrix(PORTALUSERROLEMATRIX userRoleMTX)
        {
            using (PortalUserRoleMtxRepository _userRoleMtxRepository = new PortalUserRoleMtxRepository(uow))
            {
                _userRoleMtxRepository.Add(userRoleMTX);
                uow.Commit();
            }
        }

        public void UpdatePortalUserRoleMatrix(PORTALUSERROLEMATRIX userRoleMTX)
        {
            using (PortalUserRoleMtxRepository _userRoleMtxRepository = new PortalUserRoleMtxRepository(uow))
            {
                _userRoleMtxRepository.Update(userRoleMTX);
                uow.Commit();
            }
        }

        /// <summary>
        /// The predicate is applied as given, so nothing here limits it to menu codes.
        /// </summary>
        public IEnumerable<PORTALUSERROLEMATRIX> GetListPortalUserRoleByMenuCode(System.Linq.Expressions.Expression<Func<PORTALUSERROLEMATRIX, bool>> condition)
        {
            using (PortalUserRoleMtxRepository _userRoleMtxRepository = new PortalUserRoleMtxRepository(uow))
            {
                return _userRoleMtxRepository.Filter(condition);
            }
        }

        /// <summary>
        /// Finds the single matrix entry for a menu code and role code pair.
        /// </summary>
        public PORTALUSERROLEMATRIX FindUserRoleMatrixByMenuAndRol(string MenuCode, string RolCode)
        {
            using (PortalUserRoleMtxRepository _userRoleMtxRepository = new PortalUserRoleMtxRepository(uow))
            {
                return _userRoleMtxRepository.GetByMenuAndRol(MenuCode, RolCode);
            }
        }

        public void DeleteUserRoleMatrix(PORTALUSERROLEMATRIX userRoleMatrix)
        {
            using (PortalUserRoleMtxRepository _userRoleMtxRepository = new PortalUserRoleMtxRepository(uow))
            {
                _userRoleMtxRepository.Delete(userRoleMatrix);
                uow.Commit();
            }
        }

        #endregion

        #region Category
        public IEnumerable<PORTALCATEGORY> GetCategories()
        {
            using (CategoryRepository _portalCategoryRepository = new CategoryRepository(uow))
            {
                return _portalCategoryRepository.List();
            }
        }

        public PORTALCATEGORY FindCategoryByCode(string catCode)
        {
            using (CategoryRepository _portalCategoryRepository = new CategoryRepository(uow))
            {
                return _portalCategoryRepository.GetByCode(catCode);
            }
        }

        public PORTALCATEGORY FindCategoryByName(string catName)
        {
            using (CategoryRepository _portalCategoryRepository = new CategoryRepository(uow))
            {
                return _portalCategoryRepository.GetByName(catName);
            }
        }


        /// <summary>
        /// Passes through the category repository's top order value so callers can place a new
        /// category relative to it.
        /// </summary>
        public int GetTopOrder()
        {
            using (CategoryRepository _portalCategoryRepository = new CategoryRepository(uow))
            {
                return _portalCategoryRepository.GetTopOrder();
            }
        }

        public void AddPortalCategory(PORTALCATEGORY category)
        {
            using (CategoryRepository _portalCategoryRepository = new CategoryRepository(uow))
            {
                _portalCategoryRepository.Add(category);
                uow.Commit();
            }
        }

        public void UpdatePortalCategory(PORTALCATEGORY category)
        {
            using (CategoryRepository _portalCategoryRepository = new CategoryRepository(uow))
            {
                _portalCategoryRepository.Update(category);
                uow.Commit();
            }
        }
        #endregion

        #region SequencerMethods
        /// <summary>
        /// Returns the next key for the named table as an eight-digit zero-padded string and
        /// advances the stored counter. For example, a row holding 7 returns "00000007" and stores
        /// 8. A table with no row gets a new row holding 2 and returns "00000001".
        /// </summary>
        public string GetNextKey(string udtName)
        {
            using (SequencerRepository _sequencerRepository = new SequencerRepository(uow))
            {
                Z_UDT_SEQUENCER sequencer = _sequencerRepository.FindSequencerByUDT(udtName);
                int intNextKeyVal;

                // A table with no sequencer row gets a fresh row. That row records 2 as the next
                // value because this call hands out 1.
                if (sequencer == null)
                {
                    // The new row's Code and Name are one more than the current row count, so with
                    // three rows they both become "4".
                    var count = _sequencerRepository.List().Count() + 1;
                    var newSeq = new Z_UDT_SEQUENCER()
                    {
                        Code = count.ToString(),
                        Name = count.ToString(),
                        U_zed_NextKeyVal = 2,
                        U_zed_UDTTableName = udtName
                    };
                    // The new row is committed before the key is returned, so the next call for
                    // this table finds it and continues from 2.
                    _sequencerRepository.Add(newSeq);
                    uow.Commit();

                }

                // A table that had no row and a row whose counter is null both yield 1. In the
                // second case the row is then stored with 2.
                intNextKeyVal = (sequencer != null && sequencer.U_zed_NextKeyVal.HasValue) ? sequencer.U_zed_NextKeyVal.Value : 1;

                // Only a row that was found is advanced here, because a new row was already saved
                // holding 2.
                if (sequencer != null)
                {
                    sequencer.U_zed_NextKeyVal = intNextKeyVal + 1;
                    _sequencerRepository.Update(sequencer);
                    uow.Commit();
                }

                // The "00000000" format pads to at least eight digits: 1 becomes "00000001", and a
                // value above 99999999 keeps all its digits.
                return intNextKeyVal.ToString("00000000");
            }
        }

        #endregion

        #region DefinedLists

        /// <summary>
        /// XPath, keyed "X", is the only parameter type offered.
        /// </summary>
        public List<SystemParameterType> GetDefinedParameterTypes()
        {
            List<SystemParameterType> DefinedParameterTypes = new List<SystemParameterType>();

            // The key "X" is what a stored parameter type holds, and the name is the label shown
            // for it.
            DefinedParameterTypes.Add(new SystemParameterType() { ParameterTypeKey = "X", ParameterTypeName = "XPath" });

            return DefinedParameterTypes;
        }

        /// <summary>
        /// Chooses menu content types by application. The two mobile applications get Mobile ("M")
        /// and Static ("S"). Any other code, including null, gets Grid, Pivot, Chart and Static.
        /// </summary>
        public List<MenuContentType> GetDefinedMenuTypes(string selectedApplication, bool queryPortal)
        {
            List<MenuContentType> DefinedMenuContentTypes = new List<MenuContentType>();

            // Matches only ZEDQPM or ZEDPORCM exactly, so the comparison is case-sensitive.
            if (selectedApplication == ZEDQPM || selectedApplication == ZEDPORCM)
            {
                DefinedMenuContentTypes.Add(new MenuContentType() { ContentTypeKey = "M", ContentTypeName = "Mobile" });

            }
            else
            {
                DefinedMenuContentTypes.Add(new MenuContentType() { ContentTypeKey = "G", ContentTypeName = "Grid" });
                DefinedMenuContentTypes.Add(new MenuContentType() { ContentTypeKey = "P", ContentTypeName = "Pivot" });
                DefinedMenuContentTypes.Add(new MenuContentType() { ContentTypeKey = "C", ContentTypeName = "Chart" });
            }

            // Static is added in both branches and always comes last.
            DefinedMenuContentTypes.Add(new MenuContentType() { ContentTypeKey = "S", ContentTypeName = "Static" });

            return DefinedMenuContentTypes;
        }

        /// <summary>
        /// Window options for URL menu items. "_blank" and "_self" match the HTML link target names
        /// for a new and the current window, while "iframe" is a separate key.
        /// </summary>
        public List<URLWindowType> GetDefinedURLWindowTypes()
        {
            List<URLWindowType> DefinedURLWindowTypes = new List<URLWindowType>();

            DefinedURLWindowTypes.Add(new URLWindowType() { TypeKey = "_blank", TypeName = "New Window" });
            DefinedURLWindowTypes.Add(new URLWindowType() { TypeKey = "_self", TypeName = "Current Window" });
            DefinedURLWindowTypes.Add(new URLWindowType() { TypeKey = "iframe", TypeName = "iFrame" });

            return DefinedURLWindowTypes;
        }

        /// <summary>
        /// Key and display name pair for the order pad order types below.
        /// </summary>
        public class OrderType
        {
            public string TypeKey { get; set; }
            public string TypeName { get; set; }
        }
        /// <summary>
        /// Order pad order types in a fixed order, unapproved first, then sales order.
        /// </summary>
        public List<OrderType> GetOrderPadOrderTypes()
        {
            List<OrderType> DefinedOrderTypes = new List<OrderType>();

            DefinedOrderTypes.Add(new OrderType() { TypeKey = "UNAPPROVED", TypeName = "Unapproved Order" });
            DefinedOrderTypes.Add(new OrderType() { TypeKey = "ORDER", TypeName = "Sales Order" });
            return DefinedOrderTypes;
        }
        #endregion

        #region Config
        /// <summary>
        /// Reads a global configuration entry by its code.
        /// </summary>
        public Z_CPGLOBALCONFIG FindConfigurationByCode(string configCode)
        {
            using (Z_CpGlobalConfigRepository _cpGlobalConfigRepository = new Z_CpGlobalConfigRepository(uow))
            {
                return _cpGlobalConfigRepository.GetByCode(configCode);
            }
        }


        /// <summary>
        /// Saves changes to a global configuration entry through the shared unit of work.
        /// </summary>
        public void UpdateZ_CpGlobalConfig(Z_CPGLOBALCONFIG config)
        {
            using (Z_CpGlobalConfigRepository _cpGlobalConfigRepository = new Z_CpGlobalConfigRepository(uow))
            {
                _cpGlobalConfigRepository.Update(config);
                uow.Commit();
            }
        }
        #endregion

        #region PortalConfig
        /// <summary>
        /// Reads a portal configuration entry by its code. Portal configuration also has add and
        /// update methods below, which global configuration lacks.
        /// </summary>
        public Z_PORTAL_CONFIG FindPortalConfigurationByCode(string configCode)
        {
            using (Z_PortalConfigRepository _cpPortalConfigRepository = new Z_PortalConfigRepository(uow))
            {
                return _cpPortalConfigRepository.GetByCode(configCode);
            }
        }


        /// <summary>
        /// Updates a portal configuration entry and commits at once.
        /// </summary>
        public void UpdateZ_PORTAL_CONFIG(Z_PORTAL_CONFIG config)
        {
            using (Z_PortalConfigRepository _cpPortalConfigRepository = new Z_PortalConfigRepository(uow))
            {
                _cpPortalConfigRepository.Update(config);
                uow.Commit();
            }
        }


        /// <summary>
        /// Stores a new portal configuration entry and commits it, in the same
        /// repository-then-Commit order as the other writes.
        /// </summary>
        public void AddZ_PORTAL_CONFIG(Z_PORTAL_CONFIG config)
        {
            using (Z_PortalConfigRepository _cpPortalConfigRepository = new Z_PortalConfigRepository(uow))
            {
                _cpPortalConfigRepository.Add(config);
                uow.Commit();
            }
        }

        #endregion
    }
}
