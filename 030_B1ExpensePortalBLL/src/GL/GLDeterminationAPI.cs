/*
 * Works out general ledger coding for expense claim and request lines. Initialize loads the
 * segment and dimension setup, every configured GL account and every expense type through one unit
 * of work, and later calls read these cached lists. GetClaimAllocations and GetRequestAllocations
 * turn expense lines into ExpenseGLLine objects. Their segment and dimension rows are merged from
 * the user's settings, the expense type and the Prompt and Fixed mapping rules.
 * UpdateClaimGLAllocations and UpdateRequestGLAllocations turn GL lines back into allocation
 * records. Per-user settings are cached by B1WebID on the instance, and Initialize has to run
 * before the other calls because it creates the unit of work and the user cache.
 */
using B1ClientEnabler.Core.Data;
using B1ExpensePortal.BLL.GL.Config;
using B1ExpensePortal.BLL.Utility;
using B1ExpensePortal.DOL;
using B1ExpensePortal.DOL.Interfaces;
using B1ExpensePortal.DOL.Models;
using B1WebClientAPI.DAL;
using B1WebClientAPI.DAL.Caching;
using log4net;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using static welnoTra.BLL.Objects.QueryPortalConfig;

namespace B1ExpensePortal.BLL.GL
{
    /// <summary>
    /// Keeps state between calls on the instance: the configuration, accounts, expense types and
    /// per-user settings. The GLConfig getter and the two expense type queries throw
    /// GlAccountDeterminationNotInitialized until Initialize has succeeded.
    /// </summary>
    public class GLDeterminationAPI
    {
        /// <summary>
        /// One logger for the class, named after the declaring type found through reflection.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Set only by Initialize, and only when Initialize finishes without an ExpenseException;
        /// GLConfig, GetExpenseTypes and GetUsersExpenseTypes check it.
        /// </summary>
        public bool Initialized { get; private set; }

        /// <summary>
        /// Segment and dimension definitions read by GetGLConfig, reached through the GLConfig
        /// property, which guards on Initialized.
        /// </summary>
        private SegmentDimensionConfig gLConfig;

        /// <summary>
        /// Null means not yet loaded; GetAllExpenseTypes only queries while this is still null.
        /// </summary>
        private List<ExpenseType> expenseTypes;
        /// <summary>
        /// Null means not yet loaded; GetAllConfiguredAccounts only queries while this is still
        /// null.
        /// </summary>
        private List<ExpenseGLAccount> allAccounts = null;

        /// <summary>
        /// Created in GetGLConfig and reused by the account, expense type and user queries, so
        /// those queries depend on GetGLConfig having run first.
        /// </summary>
        private IUnitOfWork UOW { get; set; }

        public List<ExpenseGLAccount> AllAccounts
        {
            get
            {
                // Loads on first read; the load goes through UOW, which GetGLConfig sets.
                if (allAccounts == null)
                    GetAllConfiguredAccounts();

                return allAccounts;
            }
        }

        public List<ExpenseType> ExpenseTypes
        {
            get
            {
                if (expenseTypes == null)
                    GetAllExpenseTypes();

                return expenseTypes;
            }
            // Assigning a non-null list means GetAllExpenseTypes will not query, because it only
            // loads while the field is null.
            set { expenseTypes = value; }
        }

        /// <summary>
        /// Per-user GL settings keyed by B1WebID, created by Initialize and filled on demand by
        /// GetUserExpenseConfig.
        /// </summary>
        private Dictionary<string, UserGLConfig> UserConfigs { get; set; }

        public SegmentDimensionConfig GLConfig
        {
            get
            {
                if (Initialized)
                    return this.gLConfig;
                else
                    throw new ExpenseException("SegmentDimensionConfig not initialized.", null, ExpenseException.ExceptionType.GlAccountDeterminationNotInitialized);
            }
        }

        /// <summary>
        /// Mapping rules whose Source values (From User, From Type, Ignore, Prompt, Fixed) decide
        /// which rows reach a GL line. Nothing in this class assigns it, and while it is null
        /// BuildGLLine adds no rows at all.
        /// </summary>
        public GLMapping GLConfigMapping { get; set; }

        public GLDeterminationAPI()
        {
            this.Initialized = false;
        }

        /// <summary>
        /// Order matters. GetGLConfig creates the unit of work that the account and expense type
        /// loaders query through, and it already reads ExpenseTypes, so expense types load inside
        /// that call and the later GetAllExpenseTypes finds the list filled. Only ExpenseException
        /// is caught: it is logged and Initialized stays false. Other exception types pass to the
        /// caller.
        /// </summary>
        public void Initialize()
        {
            try
            {
                if (!this.Initialized)
                {
                    this.gLConfig = GetGLConfig();
                    // GetUserExpenseConfig needs this dictionary, and it is created only here.
                    this.UserConfigs = new Dictionary<string, UserGLConfig>();

                    GetAllConfiguredAccounts();
                    GetAllExpenseTypes();
                }

                this.Initialized = true;
            }
            catch (ExpenseException e)
            {
                log.Error("Failed to initialize GLDetermination", e);
            }
        }

        /// <summary>
        /// Null-safe entry for claims. Null inputs become empty lists, and the typed lists are
        /// copied into interface-typed lists for GetAllocations.
        /// </summary>
        public List<ExpenseGLLine> GetClaimAllocations(B1AuthenticationResultData currentUser
            , List<ExpenseClaimLine> expenseLines
            , List<ExpenseClaimGLAllocation> dataAllocations = null)
        {
            var allocations = dataAllocations == null ? new List<ExpenseClaimGLAllocation>() : dataAllocations;
            var lines = expenseLines == null ? new List<ExpenseClaimLine>() : expenseLines;

            return GetAllocations(currentUser, lines.ToList<IExpenseLine>(), allocations.ToList<IExpenseGLAllocation>());
        }

        /// <summary>
        /// Same as GetClaimAllocations, but for request lines and request allocations.
        /// </summary>
        public List<ExpenseGLLine> GetRequestAllocations(B1AuthenticationResultData currentUser
            , List<ExpenseRequestLine> expenseLines
            , List<ExpenseRequestGLAllocation> dataAllocations = null)
        {
            var allocations = dataAllocations == null ? new List<ExpenseRequestGLAllocation>() : dataAllocations;
            var lines = expenseLines == null ? new List<ExpenseRequestLine>() : expenseLines;

            return GetAllocations(currentUser, lines.ToList<IExpenseLine>(), allocations.ToList<IExpenseGLAllocation>());
        }

        /// <summary>
        /// Builds one ExpenseGLLine per live expense line that has a TypeID, in input order, and
        /// counts only lines whose Deleted is exactly "N". The saved allocation, if any, is the one
        /// whose BaseLineGuid equals the line's LineGuid. A TypeID with no matching expense type
        /// gives a null type, and GetLineGLDetermination then returns an empty line.
        /// </summary>
        public List<ExpenseGLLine> GetAllocations(B1AuthenticationResultData currentUser
            , List<IExpenseLine> expenseLines
            , List<IExpenseGLAllocation> dataAllocations = null)
        {
            var allocations = new List<ExpenseGLLine>();
            // expenseLines must not be null here; both wrapper methods pass empty lists instead.
            expenseLines = expenseLines.Where(x => x.Deleted == "N").ToList();
            foreach (var line in expenseLines)
            {
                IExpenseGLAllocation allocation = null;
                if (dataAllocations != null)
                    allocation = dataAllocations.Find(x => x.BaseLineGuid == line.LineGuid);

                if (!string.IsNullOrWhiteSpace(line.TypeID))
                {
                    var et = this.ExpenseTypes.Find(x => x.Code == line.TypeID);
                    var glLine = this.GetLineGLDetermination(currentUser, et, allocation);

                    // A line without a GUID gets one written back onto the expense line itself, so
                    // the GL line and the expense line share the key that UpdateGLAllocations
                    // later matches on.
                    if (string.IsNullOrEmpty(line.LineGuid))
                        line.LineGuid = Guid.NewGuid().ToString();

                    // Replaces the GUID that GetLineGLDetermination generated, tying the GL line
                    // to its expense line.
                    glLine.BaseLineGuid = line.LineGuid;
                    allocations.Add(glLine);
                }
            }

            return allocations;
        }

        /// <summary>
        /// A null claim or null Lines gives an empty line list, so no GL line finds a match and the
        /// result is empty.
        /// </summary>
        public List<ExpenseClaimGLAllocation> UpdateClaimGLAllocations(B1AuthenticationResultData currentUser
            , ExpenseClaim expense
            , List<ExpenseGLLine> glLines)
        {
            var lines = expense != null && expense.Lines != null ? expense.Lines : new List<ExpenseClaimLine>();
            return this.UpdateGLAllocations<ExpenseClaimGLAllocation>(currentUser, lines.ToList<IExpenseLine>(), glLines);
        }

        /// <summary>
        /// A null request or null Lines gives an empty line list, so no GL line finds a match and
        /// the result is empty.
        /// </summary>
        public List<ExpenseRequestGLAllocation> UpdateRequestGLAllocations(B1AuthenticationResultData currentUser
            , ExpenseRequest expense
            , List<ExpenseGLLine> glLines)
        {
            var lines = expense != null && expense.Lines != null ? expense.Lines : new List<ExpenseRequestLine>();
            return this.UpdateGLAllocations<ExpenseRequestGLAllocation>(currentUser, lines.ToList<IExpenseLine>(), glLines);
        }

        /// <summary>
        /// Turns GL lines back into allocation records of type T, one for each GL line whose
        /// BaseLineGuid matches an expense line not marked Deleted "Y". Unmatched GL lines are
        /// dropped, and null glLines gives an empty list. Unlike GetAllocations, a Deleted value
        /// other than "Y", null included, still counts as live here.
        /// </summary>
        public List<T> UpdateGLAllocations<T>(B1AuthenticationResultData currentUser
            , List<IExpenseLine> expenseLines
            , List<ExpenseGLLine> glLines) where T : IExpenseGLAllocation, new()
        {
            var allocations = new List<T>();
            if (glLines != null)
            {
                foreach (var glLine in glLines)
                {
                    var line = expenseLines.Find(x => x.LineGuid == glLine.BaseLineGuid && x.Deleted != "Y");
                    if (line != null)
                    {
                        // An unknown type code yields null, and AllocateLineGL then returns a
                        // record with only the base fields set.
                        var et = this.ExpenseTypes.Find(x => x.Code == line.TypeID);
                        glLine.BaseLineGuid = line.LineGuid;
                        var requestAllocation = this.AllocateLineGL<T>(currentUser, et, glLine);
                        if (requestAllocation != null)
                            allocations.Add(requestAllocation);
                    }
                }
            }

            return allocations;
        }

        /// <summary>
        /// Starts from a record with every override flag "N" and the GL account taken from the
        /// expense type. It then applies any override account and copies each segment and dimension
        /// row onto the numbered properties by reflection. With a null expense type the base record
        /// is returned at once with an empty GL account. Any failure in the later pass is logged
        /// and rethrown as FailedToAllocateGL, with the cause attached.
        /// </summary>
        public T AllocateLineGL<T>(B1AuthenticationResultData currentUser
            , ExpenseType expenseType, ExpenseGLLine glLine
        ) where T : IExpenseGLAllocation, new()
        {
            var allocation = new T();
            // currentUser must be non-null; its B1WebID stamps the record.
            allocation.LastModifiedByEmployeeId = currentUser.B1WebID;
            allocation.NaturalAccountNumber = glLine.NaturalAccount;
            allocation.BaseLineGuid = glLine.BaseLineGuid;
            allocation.GLAccountNumber = expenseType == null ? string.Empty : expenseType.GLAcct;
            allocation.IsOverridden = "N";
            allocation.Dimension1Override = "N";
            allocation.Dimension2Override = "N";
            allocation.Dimension3Override = "N";
            allocation.Dimension4Override = "N";
            allocation.Dimension5Override = "N";

            if (expenseType == null)
                return allocation;

            try
            {
                var isOverridden = false;
                // Finds the account by display form or by code, whichever matches first in list
                // order.
                var account = this.AllAccounts.Find(x => x.GlAcctDisplay == glLine.GlAcctDisplay
                || x.AccountCode == glLine.GLAccountCode);

                // An override account replaces the GL account and marks the record overridden. The
                // lookup switches to that account code, and its segment values are used below.
                if (!string.IsNullOrWhiteSpace(glLine.OverrideAccount))
                {
                    isOverridden = true;
                    allocation.GLAccountNumber = glLine.OverrideAccount;
                    allocation.IsOverridden = "Y";

                    account = this.AllAccounts.Find(x => x.AccountCode == glLine.OverrideAccount);
                }

                if (glLine.SegmentDimensions != null)
                {
                    // Request and claim records decide the dimension override flags differently.
                    var isRequestAllocation = ExpenseUtility.IsRequestAllocation(allocation);
                    var accountType = account == null ? null : account.GetType();
                    var allocationType = allocation.GetType();

                    foreach (var sd in glLine.SegmentDimensions)
                    {
                        if (sd.SegDim.IsSegment)
                        {
                            // Any segment row resets NaturalAccountNumber to the expense type's
                            // natural account, replacing the value copied from the GL line.
                            allocation.NaturalAccountNumber = expenseType.NaturalAccount;
                            // Only segment numbers 1 to 9 are written; a row numbered "0" or
                            // anything else matches no pass and is skipped.
                            for (int i = 1; i <= 9; i++)
                            {
                                if (sd.SegDim.Number == i.ToString())
                                {
                                    var propName = string.Format("Segment{0}", i);
                                    // When overridden, the value comes from the same-numbered
                                    // segment of the override account. It is also written back
                                    // into the GL line's row, so the caller's glLine then holds
                                    // the account's values.
                                    sd.CurrentValue = isOverridden
                                        ? ExpenseUtility.GetPropertyValue(accountType, account, propName)
                                        : sd.CurrentValue;

                                    // A blank current value falls back to the default. Example:
                                    // row number 2 with current "" and default "200" stores "200"
                                    // in Segment2.
                                    var value = string.IsNullOrWhiteSpace(sd.CurrentValue)
                                        ? sd.DefaultValue : sd.CurrentValue;

                                    ExpenseUtility.SetPropertyValue(allocationType, allocation, propName, value);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Dimensions 1 to 5 map to Dimension1 through Dimension5 and their
                            // matching override flags.
                            for (int i = 1; i <= 5; i++)
                            {
                                if (sd.SegDim.Number == i.ToString())
                                {
                                    string overridden = null;
                                    // Request records take the row's own Overidden flag. Claim
                                    // records compute it: a row that is not selectable and whose
                                    // current value differs from its default gets "Y". Example: a
                                    // user or type row with default "D1" changed to "D2" gives
                                    // "Y". A Prompt row is selectable, so it always gives "N".
                                    if (isRequestAllocation)
                                        overridden = sd.Overidden ? "Y" : "N";
                                    else
                                        overridden = (!sd.IsSelectable && sd.CurrentValue != sd.DefaultValue)
                                                ? "Y" : "N";

                                    ExpenseUtility.SetPropertyValue(allocationType, allocation
                                        , string.Format("Dimension{0}Override", i)
                                        , overridden);

                                    var value = string.IsNullOrWhiteSpace(sd.CurrentValue)
                                        ? sd.DefaultValue : sd.CurrentValue;

                                    ExpenseUtility.SetPropertyValue(allocationType, allocation
                                        , string.Format("Dimension{0}", i)
                                        , value);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Failed to Allocate GL to Expense");
                throw new ExpenseException("Failed to allocate GL to Expense Line."
                    , e
                    , ExpenseException.ExceptionType.FailedToAllocateGL);
            }

            return allocation;
        }

        /// <summary>
        /// Builds the GL line offered for one expense type. Account codes come from the type and
        /// rows from BuildGLLine, sibling accounts share the type's natural account, and then any
        /// saved allocation is applied. A validity check against the configured accounts comes
        /// last.
        /// </summary>
        public ExpenseGLLine GetLineGLDetermination(B1AuthenticationResultData currentUser, ExpenseType expenseType, IExpenseGLAllocation allocation = null)
        {
            var glLine = new ExpenseGLLine();

            // A null type yields an empty line with no rows, no siblings and no account codes. The
            // validity step is not reached, so IsValid keeps its initial value.
            if (expenseType == null)
            {
                glLine.NaturalAccount = string.Empty;
                glLine.GLAccountCode = string.Empty;
                glLine.SegmentDimensions = new List<SegmentDimensionLine>();
                glLine.SiblingAccounts = new List<ExpenseGLAccount>();
                glLine.EditingSegment = false;

                return glLine;
            }

            // Cached per user after the first call; the user's override role also feeds
            // AllowOverride on the rows built below.
            var config = GetUserExpenseConfig(currentUser);

            glLine.NaturalAccount = expenseType.NaturalAccount;
            glLine.GLAccountCode = expenseType.GLAcct;
            glLine.AllowOverride = config.HasOverrideRole;
            glLine.SegmentDimensions = BuildGLLine(config, expenseType);
            // Siblings are accounts whose Segment0 equals the type's natural account, deduplicated
            // by ExpenseGLAccountComparer. A type with an empty natural account matches only
            // accounts whose Segment0 is the empty string, not null.
            glLine.SiblingAccounts = AllAccounts.Where(x => x.Segment0 == expenseType.NaturalAccount)
                .Distinct(new ExpenseGLAccountComparer())
                .ToList();

            glLine.EditingSegment = false;

            // Only fills a GUID when none is present; GetAllocations replaces it with the expense
            // line's GUID anyway.
            if (string.IsNullOrWhiteSpace(glLine.BaseLineGuid))
                glLine.BaseLineGuid = Guid.NewGuid().ToString();

            // Runs after the values above are set, so anything SetAllocationDetails changes wins
            // over them and is what the account lookup below sees.
            if (allocation != null)
                glLine.SetAllocationDetails(allocation);

            // The display form is tried first, then the plain GL account code. A match marks the
            // line valid and supplies the account name; with no match, IsValid and
            // GLAccountDetails are left as they were.
            var account = AllAccounts.Find(x => x.GlAcctDisplay == glLine.GlAcctDisplay);
            if (account == null)
                account = AllAccounts.Find(x => x.AccountCode == glLine.GLAccountCode);

            if (account != null)
            {
                glLine.IsValid = true;
                glLine.GLAccountDetails = account.AccountName;
            }

            return glLine;
        }

        /// <summary>
        /// Filters the loaded expense types by AvailableFor. A blank udoName gives only "B" types,
        /// the request UDO name gives "R" and "B", and any other name gives "C" and "B".
        /// currentUser is not used, and each call returns a new list.
        /// </summary>
        public List<ExpenseType> GetExpenseTypes(string udoName, B1AuthenticationResultData currentUser)
        {
            if (this.Initialized)
            {
                var expenses = new List<ExpenseType>();
                if (string.IsNullOrWhiteSpace(udoName))
                    expenses = this.expenseTypes.Where(x => x.AvailableFor == "B").ToList();
                else if (udoName == new ExpenseRequest().UdoName)
                    expenses = this.expenseTypes.Where(x => x.AvailableFor == "R" || x.AvailableFor == "B").ToList();
                else
                    expenses = this.expenseTypes.Where(x => x.AvailableFor == "C" || x.AvailableFor == "B").ToList();

                return expenses.ToList();
            }

            throw new ExpenseException("GLDeterminationAPI not intialized."
                , null, ExpenseException.ExceptionType.GlAccountDeterminationNotInitialized);
        }

        /// <summary>
        /// Narrows GetExpenseTypes to the types the user may use. A type is kept when it maps
        /// directly to a GL account with no natural account. It is also kept when one of its own
        /// accounts matches, by CompareTo, an account in the intersection of all types' accounts
        /// with those that pass the user's segment filter. Example: natural account "6000" with
        /// segment 1 value "10" keeps accounts with Segment0 "6000" and Segment1 "10". A user
        /// limited to segment 2 value "A" keeps the type only if one of those has Segment2 "A".
        /// </summary>
        public List<ExpenseType> GetUsersExpenseTypes(string udoName, B1AuthenticationResultData currentUser)
        {
            if (this.Initialized)
            {
                var config = GetUserExpenseConfig(currentUser);
                var expenseTypeAll = GetExpenseTypes(udoName, currentUser);

                /* Exceptions Code */

                var usersExpenseTypes = new List<ExpenseType>();
                var accountsByExpenseType = new Dictionary<ExpenseType, List<ExpenseGLAccount>>();

                // Collects accounts for each expensetype and stores by expense type
                foreach (var et in expenseTypeAll)
                {
                    // Limits accounts to the type's natural account through Segment0, then by the
                    // type's own values for segments 1 to 9.
                    var accounts = this.AllAccounts.Where(x => x.Segment0 == et.NaturalAccount);
                    accounts = this.FilterAccounts(accounts
                        , et.SegmentDimensions.Where(x => x.IsSegment));

                    accountsByExpenseType.Add(et, accounts.ToList());
                }

                // Collects the accounts of all expense types into a list
                var expenseTypeAccounts = new List<ExpenseGLAccount>();
                foreach (var accounts in accountsByExpenseType.Values)
                {
                    expenseTypeAccounts.AddRange(accounts);
                }

                // Collects distinct accounts across all expense type
                var allAcctDistinct = expenseTypeAccounts.Distinct(new ExpenseGLAccountComparer()).ToList();

                // Filters distinct(ALL) accounts collected for only user 
                // configured segments to see if any accounts
                // becomes null to determine exceptions
                var userAcctDistinct = new List<ExpenseGLAccount>();
                var tempAcct = new List<ExpenseGLAccount>();
                // Each pass filters the whole distinct list by the user's segment values and
                // appends the result, so userAcctDistinct holds that filtered set once per
                // account. The Intersect below yields each element once either way.
                foreach (var item in allAcctDistinct)
                {
                    tempAcct.AddRange(allAcctDistinct);

                    tempAcct = this.FilterAccounts(tempAcct
                        , config.SegmentDimensions.Where(x => x.IsSegment));

                    userAcctDistinct.AddRange(tempAcct);

                    tempAcct = new List<ExpenseGLAccount>();
                }

                // Collects any expensetype that only has a GLAccountCode
                var glEt = from x in expenseTypeAll
                           where string.IsNullOrWhiteSpace(x.NaturalAccount)
                           && !string.IsNullOrWhiteSpace(x.GLAcct)
                           select x;

                usersExpenseTypes.AddRange(glEt);

                var intersects = expenseTypeAccounts.Intersect(userAcctDistinct);
                // The array lets the nested loops walk the intersection many times without running
                // the query again.
                var intAccountsArray = intersects as ExpenseGLAccount[] ?? intersects.ToArray();

                // A type is added once per matching account pair, so it can appear many times
                // before Distinct with ExpenseTypeComparer collapses the list.
                foreach (var kvp in accountsByExpenseType)
                {
                    foreach (var account in kvp.Value)
                    {
                        foreach (var intAccount in intAccountsArray)
                        {
                            if (intAccount.CompareTo(account) == 0)
                            {
                                usersExpenseTypes.Add(kvp.Key);
                            }
                        }
                    }
                }

                var result = usersExpenseTypes.Distinct(new ExpenseTypeComparer()).ToList();

                /* End of Exceptions Code */

                return result.ToList();
            }

            throw new ExpenseException("GLDeterminationAPI not intialized."
                , null, ExpenseException.ExceptionType.GlAccountDeterminationNotInitialized);
        }

        #region Private

        /// <summary>
        /// Reads the segment and dimension setup: the first table holds segment options and the
        /// second holds dimension options, and segments are added before dimensions. The query gets
        /// a RequestCacheConfig with a 300 second duration. Only ExpenseException is caught, logged
        /// and rethrown, wrapped and keeping its original type.
        /// </summary>
        private SegmentDimensionConfig GetGLConfig()
        {
            try
            {
                var cacheConfig = new RequestCacheConfig();
                cacheConfig.CacheDurationInSeconds = 300; /* 5 minutes */

                // The unit of work stored here is the one every later query in this class reuses.
                this.UOW = UnitOfWorkFactory.StartNew(); ;
                var dataset = this.UOW.QueryAsDataset("Expense/GLSegmentDimensionDetails.aspx", cacheConfig);

                var config = new SegmentDimensionConfig();
                config.SegmentDimensions = new List<SegmentDimension>();

                // Get Segments 
                config.SegmentDimensions.AddRange(GetSegments(dataset.Tables[0]));

                // Get Dimensions
                config.SegmentDimensions.AddRange(GetDimensions(dataset.Tables[1]));

                // Reading ExpenseTypes triggers GetAllExpenseTypes through the unit of work
                // created above, so expense types load as part of this call.
                config.SegmentDimensionExpenseTypes = this.ExpenseTypes;

                return config;
            }
            catch (ExpenseException e)
            {
                log.Error("Failed to load SegmentDimensionConfig", e);
                throw new ExpenseException("Failed to configure SegmentDimensionConfig", e, e.Type);
            }
        }

        /// <summary>
        /// Rows repeat once per option, so each row builds a SegmentDimension carrying the options
        /// of every row with the same SegmentNum. Distinct with SegmentDimensionComparer then
        /// removes duplicates as that comparer defines them. Example: three option rows for segment
        /// "1" build three objects, each with those three options. Segments are always enabled, and
        /// any failure becomes ExpenseSegmentListException.
        /// </summary>
        private List<SegmentDimension> GetSegments(DataTable dt)
        {
            try
            {
                return dt.AsEnumerable().Select(r => new SegmentDimension
                {
                    Number = r["SegmentNum"].ToString()
                    ,
                    Name = r["SegmentName"].ToString()
                    ,
                    ValidValues = dt.AsEnumerable().Where(v => r["SegmentNum"].ToString() == v["SegmentNum"].ToString())
                                       .Select(v => new SegmentDimensionValue()
                                       {
                                           Name = v["OptName"].ToString()
                                           ,
                                           Value = v["OptValue"].ToString()
                                           ,
                                           ShortName = v["OptShortName"].ToString()
                                       }).ToList()
                    ,
                    IsSegment = true
                    ,
                    IsEnabled = true
                })
                .Distinct(new SegmentDimensionComparer())
                .ToList();
            }
            catch (Exception e)
            {
                log.Error("Failed to load segments.");
                throw new ExpenseException("Failed to load segments."
                    , e
                    , ExpenseException.ExceptionType.ExpenseSegmentListException);
            }
        }

        /// <summary>
        /// Groups rows as GetSegments does, but keyed on DimensionNum. A dimension is enabled only
        /// when IsEnabled is exactly "Y". Each option carries its validity window as text, empty
        /// when the column is null, and has no short name.
        /// </summary>
        private List<SegmentDimension> GetDimensions(DataTable dt)
        {
            try
            {
                return dt.AsEnumerable().Select(r => new SegmentDimension
                {
                    IsEnabled = (r["IsEnabled"].ToString() == "Y" ? true : false)
                    ,
                    Name = r["DimensionName"].ToString()
                    ,
                    Number = r["DimensionNum"].ToString()
                    ,
                    ValidValues = dt.AsEnumerable()
                                       .Where(v => r["DimensionNum"]
                                           .ToString() == v["DimensionNum"].ToString())
                                       .Select(v => new SegmentDimensionValue()
                                       {
                                           Name = v["OptName"].ToString()
                                           ,
                                           Value = v["OptValue"].ToString()
                                           ,
                                           ValidFrom = Convert.IsDBNull(v["OptValidFrom"])
                                               ? "" : v["OptValidFrom"].ToString()
                                           ,
                                           ValidTo = Convert.IsDBNull(v["OptValidTo"])
                                               ? "" : v["OptValidTo"].ToString()
                                       }).ToList()
                    ,
                    IsSegment = false
                })
                .Distinct(new SegmentDimensionComparer())
                .ToList();
            }
            catch (Exception e)
            {
                log.Error("Failed to load dimensions.");
                throw new ExpenseException("Failed to load dimensions"
                    , e
                    , ExpenseException.ExceptionType.ExpenseSegmentListException);
            }
        }

        /// <summary>
        /// Loads every configured GL account once, turning null columns into null strings; other
        /// methods compare Segment_0 with an expense type's natural account. The field is set to an
        /// empty list before the query, so a failed query leaves it empty and the lazy getter does
        /// not query again. The failure is rethrown as FailedToRetrieveValidAccounts.
        /// </summary>
        private void GetAllConfiguredAccounts()
        {
            try
            {
                if (this.allAccounts == null)
                {
                    this.allAccounts = new List<ExpenseGLAccount>();

                    var accounts = from r in this.UOW.QueryAsDataset("Expense/GLAllAccountsDetails.aspx").Tables[0].AsEnumerable()
                            select new ExpenseGLAccount()
                            {
                                AccountCode = Convert.IsDBNull(r["AcctCode"]) ? null : r["AcctCode"].ToString()
                              , AccountName = Convert.IsDBNull(r["AcctName"]) ? null : r["AcctName"].ToString()
                              , Segment0 = Convert.IsDBNull(r["Segment_0"]) ? null : r["Segment_0"].ToString()
                              , Segment1 = Convert.IsDBNull(r["Segment_1"]) ? null : r["Segment_1"].ToString()
                              , Segment2 = Convert.IsDBNull(r["Segment_2"]) ? null : r["Segment_2"].ToString()
                              , Segment3 = Convert.IsDBNull(r["Segment_3"]) ? null : r["Segment_3"].ToString()
                              , Segment4 = Convert.IsDBNull(r["Segment_4"]) ? null : r["Segment_4"].ToString()
                              , Segment5 = Convert.IsDBNull(r["Segment_5"]) ? null : r["Segment_5"].ToString()
                              , Segment6 = Convert.IsDBNull(r["Segment_6"]) ? null : r["Segment_6"].ToString()
                              , Segment7 = Convert.IsDBNull(r["Segment_7"]) ? null : r["Segment_7"].ToString()
                              , Segment8 = Convert.IsDBNull(r["Segment_8"]) ? null : r["Segment_8"].ToString()
                              , Segment9 = Convert.IsDBNull(r["Segment_9"]) ? null : r["Segment_9"].ToString()
                            };
                    this.allAccounts = accounts.ToList();
                }
            }
            catch (Exception e)
            {
                log.Error("Failed to load gl accounts details.");
                throw new ExpenseException("Failed to load/fetch all accounts details."
                    , e
                    , ExpenseException.ExceptionType.FailedToRetrieveValidAccounts);
            }
        }

        /// <summary>
        /// Narrows accounts by each segment's Value on the matching Segment1 to Segment9 property;
        /// any other number, "0" included, adds no condition. The conditions stack, so every listed
        /// segment must match, and a null Value only matches a null segment. Example: segments
        /// 1="10" and 3="X" keep accounts with Segment1 "10" and Segment3 "X". With no segments,
        /// all accounts are returned.
        /// </summary>
        private List<ExpenseGLAccount> FilterAccounts(IEnumerable<ExpenseGLAccount> accounts, IEnumerable<ISegmentDimension> segments)
        {
            var query = accounts;
            foreach (var segment in segments)
            {
                switch (segment.Number)
                {
                    case "1":
                        // Each Where captures that iteration's segment, because a C# foreach
                        // variable is fresh per iteration, so the deferred query uses the right
                        // value when ToList runs.
                        query = query.Where(x => x.Segment1 == segment.Value);
                        break;
                    case "2":
                        query = query.Where(x => x.Segment2 == segment.Value);
                        break;
                    case "3":
                        query = query.Where(x => x.Segment3 == segment.Value);
                        break;
                    case "4":
                        query = query.Where(x => x.Segment4 == segment.Value);
                        break;
                    case "5":
                        query = query.Where(x => x.Segment5 == segment.Value);
                        break;
                    case "6":
                        query = query.Where(x => x.Segment6 == segment.Value);
                        break;
                    case "7":
                        query = query.Where(x => x.Segment7 == segment.Value);
                        break;
                    case "8":
                        query = query.Where(x => x.Segment8 == segment.Value);
                        break;
                    case "9":
                        query = query.Where(x => x.Segment9 == segment.Value);
                        break;
                    default:
                        break;
                }
            }

            return query.ToList();
        }

        /// <summary>
        /// Loads expense types once. Null columns become empty strings, Active is true only for
        /// "Y", and SortOrder goes through a 16-bit conversion, so a value outside the Int16 range
        /// fails the whole load. Each type's segment and dimension settings come from its row's
        /// Segment_ and Dimension_ columns. The field is set before the query, so a failed load
        /// leaves an empty list that is not retried, and errors are rethrown as
        /// GlAccountDeterminationNotInitialized.
        /// </summary>
        private void GetAllExpenseTypes()
        {
            try
            {
                if (expenseTypes == null)
                {
                    expenseTypes = new List<ExpenseType>();

                    var ds = this.UOW.QueryAsDataset("Expense/ExpenseCategoryList.aspx");

                    var et = from r in ds.Tables[0].AsEnumerable()
                             select new ExpenseType()
                             {
                                 Code = Convert.IsDBNull(r["Code"]) ? "" : r["Code"].ToString()
                                    , Name = Convert.IsDBNull(r["Name"]) ? "" : r["Name"].ToString()
                                    , Type = Convert.IsDBNull(r["Type"]) ? "" : r["Type"].ToString()
                                    , InfoReqd = Convert.IsDBNull(r["InfoRequired"]) ? "" : r["InfoRequired"].ToString()
                                    , GLAcct = Convert.IsDBNull(r["GLAcct"]) ? "" : r["GLAcct"].ToString()
                                    , NaturalAccount = Convert.IsDBNull(r["NaturalAccount"]) ? "" : r["NaturalAccount"].ToString()
                                    , AvailableFor = Convert.IsDBNull(r["AvailableFor"]) ? "" : r["AvailableFor"].ToString()
                                    , Active = !Convert.IsDBNull(r["Active"]) && r["Active"].ToString() == "Y" ? true : false
                                    , Help = Convert.IsDBNull(r["Help"]) ? "" : r["Help"].ToString()
                                    , CatName = Convert.IsDBNull(r["CatName"]) ? "" : r["CatName"].ToString()
                                    , CatCode = Convert.IsDBNull(r["CatCode"]) ? "" : r["CatCode"].ToString()
                                    , SegmentDimensions = GetSegmentDimensions<ExpenseTypeSegmentDimension>(ds.Tables[0].Columns, r)
                                    , SortOrder = Convert.IsDBNull(r["U_SortOrder"]) ? 0 : (int)Convert.ToInt16(r["U_SortOrder"])
                             };

                    this.expenseTypes = et.ToList();
                }
            }
            catch (Exception e)
            {
                log.Error("Failed to load expense types.");
                throw new ExpenseException("Failed to load/fetch expense types."
                    , e
                    , ExpenseException.ExceptionType.GlAccountDeterminationNotInitialized);
            }
        }

        /// <summary>
        /// Returns the cached settings for the user's B1WebID, or queries them once and caches the
        /// result even when nothing was found. Only the first returned row is used. The override
        /// role is true when Roles contains "GL Override". A user with no row gets a fallback with
        /// no segments and no override role, whatever their roles.
        /// </summary>
        private UserGLConfig GetUserExpenseConfig(B1AuthenticationResultData userProfile)
        {
            if (this.UserConfigs.ContainsKey(userProfile.B1WebID))
                return this.UserConfigs[userProfile.B1WebID];

            var queryParam = new KeyValuePair<string, object>("empId", userProfile.B1WebID);
            var ds = this.UOW.QueryAsDataset("Expense/GetEmployeeGLConfig.aspx", queryParam);

            var users = from r in ds.Tables[0].AsEnumerable()
                        select new UserGLConfig()
                        {
                            EmpId = userProfile.B1WebID
                            ,
                            HasOverrideRole = userProfile.Roles.Contains("GL Override")
                            ,
                            SegmentDimensions = GetSegmentDimensions<UserSegmentDimension>(ds.Tables[0].Columns, r)
                        };

            var config = new UserGLConfig()
            {
                EmpId = userProfile.B1WebID
                ,
                HasOverrideRole = false
                ,
                SegmentDimensions = new List<ISegmentDimension>()
            };

            if (users.Count() > 0)
                config = users.ToList().FirstOrDefault();

            this.UserConfigs.Add(userProfile.B1WebID, config);

            return this.UserConfigs[userProfile.B1WebID];
        }

        /// <summary>
        /// Turns a row's Segment_N and Dimension_N columns into entries. A column counts only when
        /// its value is non-null and not blank, and that value only decides inclusion. The entry's
        /// Value and Rule come from SegmentValue_N and SegmentRule_N, or DimensionValue_N and
        /// DimensionRule_N, when present, else null. Example: a non-blank Dimension_3 gives Number
        /// "3" with Value from DimensionValue_3. SegmentValue_1 is not picked up itself, since it
        /// does not start with "Segment_".
        /// </summary>
        private List<ISegmentDimension> GetSegmentDimensions<T>(DataColumnCollection cols, DataRow r) where T : ISegmentDimension, new()
        {
            try
            {
                const string seperator = "_";
                const string valField = "Value";
                const string rulField = "Rule";

                var sdLine = new List<ISegmentDimension>();
                foreach (DataColumn col in cols)
                {
                    var isSegment = col.ColumnName.StartsWith("Segment_");
                    var isDimension = col.ColumnName.StartsWith("Dimension_");
                    if (isSegment || isDimension)
                    {
                        if (!Convert.IsDBNull(r[col]) && !string.IsNullOrWhiteSpace(r[col].ToString()))
                        {
                            var name = col.ColumnName;
                            var segDim = isSegment ? "Segment" : "Dimension";

                            // Takes only the one character after the first underscore, so the
                            // numbering works for single-digit suffixes.
                            var num = name.Substring(name.IndexOf('_', 0) + 1, 1);
                            var vname = string.Format("{0}{1}{2}{3}", segDim, valField, seperator, num);
                            var rname = string.Format("{0}{1}{2}{3}", segDim, rulField, seperator, num);

                            sdLine.Add(new ExpenseTypeSegmentDimension()
                            {
                                IsSegment = isSegment
                                ,
                                Number = num
                                ,
                                Name = name
                                ,
                                Value = r.Table.Columns.Contains(vname) ? r[vname].ToString() : null
                                ,
                                Rule = r.Table.Columns.Contains(rname) ? r[rname].ToString() : null
                            });
                        }
                    }
                }

                return sdLine;
            }
            catch(Exception e)
            {
                log.Error("Failed to get expense type exceptions.", e);
                // throw; rethrows the same exception with its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Collects rows in a fixed order: user settings, expense type settings, Prompt rules, then
        /// Fixed rules. It then sorts segments before dimensions and by Number. OrderBy is stable,
        /// so rows of the same kind and number keep that source order. Numbers compare as strings,
        /// which matches numeric order only for single digits.
        /// </summary>
        private List<SegmentDimensionLine> BuildGLLine(UserGLConfig config, ExpenseType expenseType)
        {
            var SDLines = new List<SegmentDimensionLine>();
            // When the type names a GL account directly, AddSegmentDimensionLines drops segment
            // rows from user and type settings and keeps only their dimension rows.
            var directAccountMapping = expenseType == null ? false : !string.IsNullOrWhiteSpace(expenseType.GLAcct);

            var hasOverrideRole = config == null ? false : config.HasOverrideRole;

            if(config != null)
            {
                if (config.SegmentDimensions != null && config.SegmentDimensions.Any())
                {
                    log.DebugFormat("Processing \"User\" segment/dimension mappings for empId={0}", config.EmpId);
                    AddSegmentDimensionLines(SDLines
                        , config.SegmentDimensions
                        , hasOverrideRole
                        , directAccountMapping
                        , SegmentDimensionType.User);
                }
                else
                {
                    log.DebugFormat("No \"User\" segement/dimension mappings found for empId={0}", config.EmpId);
                }
            }
            else
            {
                log.Error("UserGLConfig is null");
            }

            if (expenseType != null)
            {
                if (expenseType.SegmentDimensions != null && expenseType.SegmentDimensions.Any())
                {
                    log.Debug("Processing \"Expense Type\" segment/dimension mappings");
                    AddSegmentDimensionLines(SDLines
                        , expenseType.SegmentDimensions
                        , hasOverrideRole
                        , directAccountMapping
                        , SegmentDimensionType.ExpenseType);
                }
                else
                {
                    log.Debug("No \"Expense Type\" segment/dimension mappings found");
                }
            }
            else
            {
                log.Error("ExpenseType is null");
            }

            if (this.GLConfigMapping != null)
            {
                // Prompt rows start with an empty current value and the rule value as default, and
                // stay selectable. They are required unless the rule text is "Optional Field".
                var promptSegDims = this.GLConfigMapping.SegDimMappingRule.Where(x => x.Source == "Prompt").ToList();
                if (promptSegDims != null && promptSegDims.Any())
                {
                    log.Debug("Processing \"Prompt\" segment/dimension mappings");
                    foreach (var sd in promptSegDims)
                    {
                        log.DebugFormat("Adding \"Prompt\" {0} mapping, name: {1}, rule: {2}, value {3}"
                            , sd.Type == "Seg" ? "Segment" : "Dimension"
                            , sd.SegDim
                            , sd.Rule
                            , sd.Value);

                        // The configured entry is matched by number and kind, with Type "Seg"
                        // meaning segment and anything else dimension. Reading GLConfig throws
                        // unless Initialize succeeded.
                        var promptLine = new SegmentDimensionLine()
                        {
                            AllowOverride = hasOverrideRole
                            ,
                            CurrentValue = ""
                            ,
                            DefaultValue = sd.Value
                            ,
                            IsEnabled = true
                            ,
                            IsSelectable = true
                            ,
                            IsRequired = (sd.Rule != "Optional Field")
                            ,
                            Type = SegmentDimensionType.Prompt
                            ,
                            SegDim = this.GLConfig.SegmentDimensions.Find(x => x.Number == sd.Code && x.IsSegment == (sd.Type == "Seg"))
                        };

                        SDLines.Add(promptLine);
                    }
                }
                else
                {
                    log.Debug("No \"Prompt\" segment/dimension mappings found");
                }

                var fixedSegDim = this.GLConfigMapping.SegDimMappingRule.Where(x => x.Source == "Fixed").ToList();
                if (fixedSegDim != null && fixedSegDim.Any())
                {
                    log.Debug("Processing \"Fixed\" segment/dimension mappings");
                    foreach (var sd in fixedSegDim)
                    {
                        log.DebugFormat("Adding \"Fixed\" mapping, {0} name: {1}, value {2}"
                            , sd.Type == "Seg" ? "Segment" : "Dimension"
                            , sd.SegDim
                            , sd.Value);

                        // Fixed rows carry the rule value as both current and default and can be
                        // neither overridden nor selected, so on claims their dimension override
                        // flag stays "N" while the value is unchanged.
                        var fixedLine = new SegmentDimensionLine()
                        {
                            AllowOverride = false
                            ,
                            CurrentValue = sd.Value
                            ,
                            DefaultValue = sd.Value
                            ,
                            IsEnabled = true
                            ,
                            IsSelectable = false
                            ,
                            IsRequired = true
                            ,
                            Type = SegmentDimensionType.Fixed
                            ,
                            SegDim = this.GLConfig.SegmentDimensions.Find(x => x.Number == sd.Code && x.IsSegment == (sd.Type == "Seg"))
                        };

                        SDLines.Add(fixedLine);
                    }
                }
                else
                {
                    log.Debug("No \"Fixed\" segment/dimension mappings found");
                }
            }
            else
            {
                log.Error("GLConfig is null");
            }

            return SDLines.OrderBy(x => !x.SegDim.IsSegment).ThenBy(x => x.SegDim.Number).ToList();
        }

        /// <summary>
        /// Adds a row for each setting that passes two checks. A configured segment or dimension
        /// with the same number and kind must exist. GLConfigMapping must also hold a rule with
        /// that code and kind whose Source, "From User" or "From Type", matches the caller.
        /// Settings failing either check are skipped, and an "Ignore" rule only turns the error log
        /// into an info log. Added rows use the setting's value as current and default, are not
        /// selectable, take IsEnabled from the configured entry, and allow override when the user
        /// has the role.
        /// </summary>
        private void AddSegmentDimensionLines(List<SegmentDimensionLine> lines
            , List<ISegmentDimension> segmentDimensions
            , bool hasOverrideRole
            , bool directAccountMapping
            , SegmentDimensionType type)
        {
            var source = type == SegmentDimensionType.User ? "From User" : "From Type";
            var userType = type == SegmentDimensionType.User ? "User" : "Expense TYpe";

            foreach (var segmentDimension in segmentDimensions)
            {
                var isSegment = segmentDimension.IsSegment;
                var isDimension = !isSegment;
                var sdName = isSegment ? "Segment" : "Dimension";
                var dTitle = string.Format("{0} {1} name: {2}, number: {3}, value {4}"
                    , userType
                    , sdName
                    , segmentDimension.Name
                    , segmentDimension.Number
                    , segmentDimension.Value);

                log.DebugFormat("Processing {0}.", dTitle);
                var existingSD = this.GLConfig.SegmentDimensions.FirstOrDefault(x => x.Number == segmentDimension.Number
                    && x.IsSegment == isSegment);

                if (existingSD == null)
                {
                    log.ErrorFormat("No matching {0} found for {1}.", sdName, dTitle);
                    continue;
                }

                var mapping = this.GLConfigMapping == null ? null : this.GLConfigMapping.SegDimMappingRule.Find(x => x.Code == segmentDimension.Number
                    && isSegment == (x.Type == "Seg") && x.Source == source);

                if (mapping == null)
                {
                    var ignoreMapping = this.GLConfigMapping == null ? null : this.GLConfigMapping.SegDimMappingRule.Find(x => x.Code == segmentDimension.Number
                        && isSegment == (x.Type == "Seg") && x.Source == "Ignore");

                    if (ignoreMapping != null)
                        log.InfoFormat("Ignoring {0}.", dTitle);
                    else
                        log.ErrorFormat("No GL mapping configuration found for {0} with Source=\"{1}\"."
                            , dTitle, source);

                    continue;
                }

                // Segments are added only when there is no direct GL account mapping, while
                // dimensions are always added. Example: a type with GLAcct set and settings for
                // Segment 1 and Dimension 2 yields only the Dimension 2 row.
                if ((isSegment && !directAccountMapping) || isDimension)
                {
                    log.DebugFormat("Adding {0}.", dTitle);

                    var sdLine = new SegmentDimensionLine()
                    {
                        AllowOverride = hasOverrideRole
                        ,
                        CurrentValue = segmentDimension.Value
                        ,
                        DefaultValue = segmentDimension.Value
                        ,
                        IsEnabled = existingSD.IsEnabled
                        ,
                        IsSelectable = false
                        ,
                        Type = type
                        ,
                        SegDim = existingSD
                    };

                    lines.Add(sdLine);
                }
            }
        }
        #endregion
    }
}
