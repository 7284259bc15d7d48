using System;
using System.Web;
using System.Web.Mvc;

namespace Portals.Shared.Breadcrumbs.Controllers {

    /// <summary>
    /// A filter attribute that adds a breadcrumb history to the target controller. Uses
    /// a dynamic breadcrumb method to consume index crumbs (such as ones 
    /// specified by the user from an advanced search) and add them to the chain. Also 
    /// supports multiple break modes, operating at different stages of the target action's 
    /// execution.
    /// </summary>
    public class BreadcrumbAttribute : ActionFilterAttribute {

        /// <summary>
        /// Settings fixed at attribute construction and shared by every request that hits the
        /// decorated action.
        /// </summary>
        private String _id, _title;
        private bool _reset, _updatePreviousInstead, _recheckPreviousTillNoMatch, _includeIdInTitle, _canBeHome, _ignoreQueryParms, _setterUseId, _checkQueryParmInItems;
        private String _replacePreviousStepBreadcrumbId, _keepLastPreviousIfThis, _idInQueryParmName, _idPrepend, _extraIdInQueryParmNames, _extraIdPrepend;
        private String _titleModifierQueryParmName, _titleModifierValues, _inheritedController, _setterIdInQueryParmName;
        private bool _titleModifierAppend;

        //
        // type of setter (optional)
        //
        private Type _setterType;

        //
        // where in execution order to apply breadcrumb, defaults to on result
        //
        private BreadcrumbExecutionState _bcExecutionState;

        /// <summary>
        /// Constructor for the breadcrumb attribute.
        /// </summary>
        /// <param name="id">Breadcrumb extension id -name from resource file ('=' separated from name). If this extra is found as a parm in the
        /// controller URL the crumb is considered an index and is thus appended on the execution of the controller action.</param>
        /// <param name="title">Displayed title (from resource file)</param> 
        /// <param name="reset">Forces the reset of the list before appending the current crumb.</param>
        /// <param name="replacePreviousStepBreadcrumbId">One or more values to be checked in the crumb id to determine if the previous crumb should be
        /// replaced with this one rather then adding this one as a new step (for use in wizard scenarios).</param>
        /// <param name="updatePreviousInstead">If set to true and replacePreviousStepBreadcrumbId is specified and found, the previous crumb will be updated with the title and url of this one.</param>
        /// <param name="keepLastPreviousIfThis">If set, and we allow recheckPreviousTillNoMatch to go back all steps of the replacement criteria to the bc collection start we are in danger
        /// of removing a last entry that is still part of the flow that we do not wish removed. This parm defines one or more crumb id values that if found in that last crumb,
        /// causes the replacement loop to honor that last crumb as a base step</param>
        /// <param name="includeIdInTitle">Append {idPrepend}{id} to the title.</param>
        /// <param name="idInQueryParmName">If set the id as found in this query parm is used instead of the RouteData Id.</param>
        /// <param name="idPrepend">The prepend character for the appended id</param>
        /// <param name="extraIdInQueryParmNames">One or more query parm names whose values are to be appended to the main id (append to the main 'extra' id)</param>
        /// <param name="extraIdPrepend">The prepend character for the extra appended id (defaults to '-')</param>
        /// <param name="titleModifierQueryParmName">Query parm name that when found can modify the text displayed based on its value. (see titleModifierValues).</param>
        /// <param name="titleModifierValues">
        /// Modifies final title based on a query parm value. Use the WithTitleValue property enum value to pass
        /// as a parm. NOTE: use this value ONLY when the title modifier represents a value as in {title}: {modifiervalue}.
        /// In a 50_Breadcrumb resource title like: {title} - {farm} when a query parm with name ?farm=Example loaded, the
        /// resulting crumb title will include 'Example' as the value of the modifier: 'Transactions - Example Ranch'.
        /// This parameter is separated by ~ values in the form of title_resource_value_name_to_add,querystringvalueexpected
        /// ie WITH_TRANSACTIONS_TITLE_SUFFIX,60_DDM. In other words if this is passed as a param and a ?farm=60_DDM is tested
        /// for a match and found, the 50_Breadcrumb WITH_TRANSACTIONS_TITLE_SUFFIX is appended to the crumb title. This has 
        /// no side effect on ths url if this membertitleModifierQueryParmName is also passed.
        /// </param>
        /// <param name="titleModifierAppend">Used only with titleModifierValues: are we to append to existing title or replace it</param>
        /// <param name="canBeHome">If there are no crumbs, this panel can be the first panel of the breadcrumb. Ie. indexes etc. Defaults to false.
        /// This paramater is useful if a report type (such as live cattle which has an index for all reports) does not have a crumb path
        /// to 'Home' so adding here makes the index for live cattle the 'Home' crumb. A future call to 'Home' will launch the index. That said,
        /// if a future call adds a step, that step can be cleared by a direct 'Home' call, and going Back to there will reveal the original step.</param>
        /// <param name="ignoreQueryParms">Set to true to convert the url of this crumb to the base method without query parms (by having everything after the '?' removed).</param>
        /// <param name="inheritedController">Controller target name (becomes <controller>Controller) used for Reset breadcrumbs when Reset creates a new chain and this
        /// controller must inherit a previous chains last link. This life of this chain is the duration of the session meaning that the linking crumb controller name is as of session start. For
        /// controllers like OutLocator, this is a bummer since DDM could have been the first but if AppPortal is subsequently selected, the controller chained by the Reset crumb is still DDM app, but the
        /// the actual display will when an href calls to go back to that crumb at index x will link to  say /AppPortal/OutLocator/Index?breadcrumbstate... so yes, it does operate fine that way.
        /// If 'Home' is selected, and now a 'Reset' crumb for OutLocator ends up being the first link in the chain (since the regular crumbs got removed with the reconfig) then we have
        /// a chicken and egg problem because you cannot link to a controller that does not exist unless we were to create a dummy controller just for that purpose, so this parm
        /// tells the Reset code to insert a reset crumb with no title and to chain it to a the controller passed here which is the same for all reset crumbs. The ix cookie
        /// then tracks the entry index so if home is pressed and we come back we see an empty list</param>
        /// <param name="setterType">Type of class implementing IBreadcrumbSetter, for use in adding custom logic for determining breadcrumb title/values</param>
        /// <param name="setterUseId">Pass true to send the value of the route data id to the breadcrumb setter GetTitle method as the id parameter. Use when
        /// the method decorated by this attribute only has an id parameter for the BC title (such as in IndexST()).</param>
        /// <param name="setterIdInQueryParmName">If set, the value of this query parm name is replacement value to be sent to the setter GetTitle method (instead of the route id value).
        /// Use (instead of the setterUseId property) when your custom setter requires a value different from the RouteData id.</param>
        public BreadcrumbAttribute(String id, String title, bool reset = false, string replacePreviousStepBreadcrumbId = "", bool updatePreviousInstead = false, bool recheckPreviousTillNoMatch = false, string keepLastPreviousIfThis = "",
                                    bool includeIdInTitle = false, String idInQueryParmName = "", String idPrepend = "", String extraIdInQueryParmNames = "", String extraIdPrepend = "-", String titleModifierQueryParmName = "", String titleModifierValues = "", bool titleModifierAppend = false,
                                    bool canBeHome = false, bool ignoreQueryParms = false, string inheritedController = "", Type setterType = null, bool setterUseId = false, String setterIdInQueryParmName = "", BreadcrumbExecutionState bcExeState = BreadcrumbExecutionState.OnResultExecuted, bool checkQueryParmInItems = false) {

            // Attribute arguments must be compile time constants, which is why lists are passed as
            // '~' separated strings and not as arrays.
            _id = id;
            _title = title;
            _reset = reset;
            _replacePreviousStepBreadcrumbId = replacePreviousStepBreadcrumbId;
            _updatePreviousInstead = updatePreviousInstead;
            _recheckPreviousTillNoMatch = recheckPreviousTillNoMatch;
            _keepLastPreviousIfThis = keepLastPreviousIfThis;
            _includeIdInTitle = includeIdInTitle;
            _idInQueryParmName = idInQueryParmName;
            _idPrepend = idPrepend;
            _extraIdInQueryParmNames = extraIdInQueryParmNames;
            _extraIdPrepend = extraIdPrepend;
            _titleModifierQueryParmName = titleModifierQueryParmName;
            _titleModifierValues = titleModifierValues;
            _titleModifierAppend = titleModifierAppend;
            _canBeHome = canBeHome;
            _ignoreQueryParms = ignoreQueryParms;
            _inheritedController = inheritedController;
            _setterType = setterType;
            _setterUseId = setterUseId;
            _setterIdInQueryParmName = setterIdInQueryParmName;
            _bcExecutionState = bcExeState;
            _checkQueryParmInItems = checkQueryParmInItems;
        }

        /// <summary>
        /// Capture index crumbs that have been passed troug the url (IndexST) and consume
        /// them by placing them in the breadcrumb list. Most index crumbs will not be modifiable
        /// which is why we move them to the chain. This method executes before the action
        /// executes.
        /// </summary>
        /// <param name="filterContext">Current executing context.</param>
        /// <remarks>Index crumbs are identified with a '=' sign with the 'crumb' being before, and the crumb title
        /// being the part after the '='. If the crumb 'breadcrumbTitle' override is supplied after the breadcrumbTitle
        /// key then we use that instead.</remarks>
        public override void OnActionExecuting(ActionExecutingContext filterContext) {

            // The base call runs first so the crumb is processed after any base behaviour; keep
            // this order in all four overrides.
            base.OnActionExecuting(filterContext);

            // Each of the four stages checks the same setting, so a crumb is recorded exactly once
            // per request, at the configured stage only.
            if (_bcExecutionState == BreadcrumbExecutionState.OnActionExecuting) {
                BreadcrumbAttributeUtil util = new BreadcrumbAttributeUtil();
                // A new setter is created per request, so setter types need a public parameterless
                // constructor and must implement IBreadcrumbSetter or the cast throws.
                IBreadcrumbSetter setter = (_setterType == null) ? (null) : (IBreadcrumbSetter)Activator.CreateInstance(_setterType);

                //
                // process each crumb and add to breadcrumb list
                //
                util.ProcessBreadcrumb(_id, _title, HttpContext.Current.Request, _reset, _replacePreviousStepBreadcrumbId, _updatePreviousInstead, _recheckPreviousTillNoMatch, _keepLastPreviousIfThis, _includeIdInTitle, _idInQueryParmName, _idPrepend, _extraIdInQueryParmNames, _extraIdPrepend,
                                        _titleModifierQueryParmName, _titleModifierValues, _titleModifierAppend, _canBeHome, _ignoreQueryParms, _inheritedController, setter, _setterUseId, _setterIdInQueryParmName, _checkQueryParmInItems, HttpContext.Current.Items);
            }
        }

        /// <summary>
        /// Capture and consume all explicit index crumbs that have come in through the url (ST index crumbs), placing them into the breadcrumb
        /// collection. This method executes after the  action as executed.
        /// </summary>
        /// <param name="filterContext">Current executing context.</param>
        public override void OnActionExecuted(ActionExecutedContext filterContext) {

            base.OnActionExecuted(filterContext);

            // Runs after the action but before the view renders, so values the action stores in
            // HttpContext.Items are available here.
            if (_bcExecutionState == BreadcrumbExecutionState.OnActionExecuted) {
                BreadcrumbAttributeUtil util = new BreadcrumbAttributeUtil();
                IBreadcrumbSetter setter = (_setterType == null) ? (null) : (IBreadcrumbSetter)Activator.CreateInstance(_setterType);
                
                //
                // process each crumb and add to breadcrumb list
                //
                util.ProcessBreadcrumb(_id, _title, HttpContext.Current.Request, _reset, _replacePreviousStepBreadcrumbId, _updatePreviousInstead, _recheckPreviousTillNoMatch, _keepLastPreviousIfThis, _includeIdInTitle, _idInQueryParmName, _idPrepend, _extraIdInQueryParmNames, _extraIdPrepend,
                                        _titleModifierQueryParmName, _titleModifierValues, _titleModifierAppend, _canBeHome, _ignoreQueryParms, _inheritedController, setter, _setterUseId, _setterIdInQueryParmName, _checkQueryParmInItems, HttpContext.Current.Items);
            }
        }

        /// <summary>
        /// Capture and consume all explicit index crumbs that have come in through the url (ST index crumbs), placing them into the breadcrumb
        /// collection. This method executes before the result is executed.
        /// </summary>
        /// <param name="filterContext">Current executing context.</param>
        public override void OnResultExecuting(ResultExecutingContext filterContext) {

            base.OnResultExecuting(filterContext);

            // Still before rendering, so a crumb recorded here can appear in the page being
            // rendered.
            if (_bcExecutionState == BreadcrumbExecutionState.OnResultExecuting) {
                BreadcrumbAttributeUtil util = new BreadcrumbAttributeUtil();
                IBreadcrumbSetter setter = (_setterType == null) ? (null) : (IBreadcrumbSetter)Activator.CreateInstance(_setterType);
                
                //
                // process each crumb and add to breadcrumb list
                //
                util.ProcessBreadcrumb(_id, _title, HttpContext.Current.Request, _reset, _replacePreviousStepBreadcrumbId, _updatePreviousInstead, _recheckPreviousTillNoMatch, _keepLastPreviousIfThis, _includeIdInTitle, _idInQueryParmName, _idPrepend, _extraIdInQueryParmNames, _extraIdPrepend,
                                        _titleModifierQueryParmName, _titleModifierValues, _titleModifierAppend, _canBeHome, _ignoreQueryParms, _inheritedController, setter, _setterUseId, _setterIdInQueryParmName, _checkQueryParmInItems, HttpContext.Current.Items);
            }
        }

        /// <summary>
        /// Capture and consume all explicit index crumbs that have come in through the url (ST index crumbs), placing them into the breadcrumb
        /// collection. This method executes after the result has been executed.
        /// </summary>
        /// <param name="filterContext">Current executing context.</param>
        public override void OnResultExecuted(ResultExecutedContext filterContext) {

            base.OnResultExecuted(filterContext);

            // The default stage. The crumb is stored after the response is rendered, so the
            // current page shows the trail without its own new crumb.
            if (_bcExecutionState == BreadcrumbExecutionState.OnResultExecuted) {
                BreadcrumbAttributeUtil util = new BreadcrumbAttributeUtil();
                IBreadcrumbSetter setter = (_setterType == null) ? (null) : (IBreadcrumbSetter)Activator.CreateInstance(_setterType);

                //
                // process each crumb and add to breadcrumb list
                //
                util.ProcessBreadcrumb(_id, _title, HttpContext.Current.Request, _reset, _replacePreviousStepBreadcrumbId, _updatePreviousInstead, _recheckPreviousTillNoMatch, _keepLastPreviousIfThis, _includeIdInTitle, _idInQueryParmName, _idPrepend, _extraIdInQueryParmNames, _extraIdPrepend, 
                                        _titleModifierQueryParmName, _titleModifierValues, _titleModifierAppend, _canBeHome, _ignoreQueryParms, _inheritedController, setter, _setterUseId, _setterIdInQueryParmName, _checkQueryParmInItems, HttpContext.Current.Items);
            }
        }
    }
}
