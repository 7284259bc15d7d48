/*
 * Registers the site's named script bundles with the ASP.NET optimization framework; each is
 * addressed by its virtual path, such as ~/Scripts/global, and serves its listed files combined.
 * Every bundle replaces the framework's default orderer with NonOrderingBundleOrderer. Within each
 * list, libraries are placed ahead of the scripts built on them. The bundles are split by page
 * area (vendor libraries, shared site scripts, order pad, payments, documents, dashboard,
 * expenses, sales activity and login), so a page renders only the groups it uses. The login bundle
 * repeats jQuery, Bootstrap, Knockout, the ajax service and the utilities, so the login page can
 * render it without thirdparty or global.
 */
using System.Web;
using System.Web.Optimization;
using Portals.Shared.Utility.Bundling;

namespace QueryPortalTool
{
    public class BundleConfig
    {
        public static void RegisterBundles(BundleCollection bundles)
        {
            // Vendor libraries. jQuery and jQuery Migrate come first, then jQuery UI, Popper ahead
            // of Bootstrap, and Knockout ahead of its mapping, fast-foreach and sortable add-ons.
            // {version} matches the version number in the file name, so upgrading those libraries
            // needs no edit here. The bootstrap/locales directory, subfolders included, is added
            // between the date pickers and the pager. jquery.fileupload.js sits here, apart from
            // the other upload files in expense-thirdparty.
            bundles.Add(new ScriptBundle("~/Scripts/thirdparty")
                            {
                                Orderer = new NonOrderingBundleOrderer()
                            }.Include(
                                "~/scripts/bundle/jquery-{version}.js",
                                "~/scripts/bundle/jquery-migrate-{version}.js",
                                "~/scripts/bundle/jquery-ui.js",
                                "~/scripts/bundle/popper.min.js",
                                "~/scripts/bundle/bootstrap.min.js",
                                "~/scripts/bundle/lodash.js",
                                "~/scripts/bundle/jquery.ui.touch-punch.js",
                                "~/scripts/bundle/webfont.js",
                                "~/scripts/bundle/jquery.stayInWebApp.js",
                                "~/scripts/bundle/jQueryRotate.js",
                                "~/scripts/bundle/moment.js",
                                "~/scripts/bundle/jquery.signalR-{version}.js",
                                "~/scripts/bundle/knockout-{version}.js",
                                "~/scripts/bundle/knockout.mapping-latest.js",
                                "~/scripts/knockout-fast-foreach.js",
                                "~/scripts/knockout-sortable.js",
                                "~/scripts/bundle/jquery.dataTables.js",
                                "~/scripts/bundle/accounting.js",
                                "~/scripts/bundle/bootstrap-datepicker.js",
                                "~/scripts/bundle/bootstrap-datetimepicker.min.js")
                            .IncludeDirectory("~/scripts/bundle/bootstrap/locales/", "*.js", true)
                            .Include(
                                "~/scripts/bundle/v33modified_pager.js",
                                "~/assets/js/expense/jquery.fileupload.js",
                                 "~/assets/js/simplebar.js"
                            )
                       );
            // Site scripts shared across portal pages, in this order: push approvals, the format
            // handlers and ajax services, extenders and utilities, and then the menu, pinned-link
            // and breadcrumb pieces. Each view model is listed before its component. The
            // customer-select order pad scripts come last.
            bundles.Add(new ScriptBundle("~/Scripts/global")
                            {
                                Orderer = new NonOrderingBundleOrderer()
                            }
                            .Include(
                            "~/assets/js/push/approvals.js",
                            "~/assets/js/formathandlers.js",
                            "~/assets/js/sharedFormatHandlers.js",
                            "~/assets/js/ajaxservice.js",
                            "~/assets/js/sharedAjaxService.js",
                            "~/assets/js/autocomplete.js",
                            "~/assets/js/extenders.js",
                            "~/assets/js/utilities.js",
                            "~/assets/js/sharedUtilities.js",
                            "~/assets/js/menuAndbreadcrumbUtilities.js",
                            "~/assets/js/menu/disableClickHandler.js",
                            "~/assets/js/menu/accordion.menu.component.viewModel.js",
                            "~/assets/js/menu/accordion.menu.component.js",
                            "~/assets/js/menu/pinnedlinks/pinnedlinks.component.viewModel.js",
                            "~/assets/js/menu/pinnedlinks/pinnedlinks.component.js",
                            "~/assets/js/breadcrumb/breadcrumb.component.viewModel.js",
                            "~/assets/js/breadcrumb/breadcrumb.component.js",
                            "~/assets/js/breadcrumb/breadcrumbHelpers.js",
                            "~/assets/js/customerselect/customerselectorderpad.js",
                            "~/assets/js/customerselect/customerselectorderpaddetails.js",
                            "~/assets/js/customerselect/customerselectorderpadservice.js"));

            // Older order pad scripts. autocomplete.js is also in the global bundle, so a page
            // that renders both gets that file from each.
            bundles.Add(new ScriptBundle("~/Scripts/orderpad10")
                            {
                                Orderer = new NonOrderingBundleOrderer()
                            }
                            .Include(
                            "~/assets/js/orderpadcustomobject.js",
                            "~/assets/js/orderpadobjects.js",
                            "~/assets/js/orderpadnav.js",
                            "~/assets/js/autocomplete.js",
                            "~/assets/js/orderpad.js",
                            "~/assets/js/orderpadmapping.js",
                            "~/assets/js/orderpadservice.js",
                            "~/assets/js/orderpadvalidation.js"));

            // Order pad core. The mapping and service files come before order.js, and
            // ordermappingcustom.js comes last, after the main order script.
            bundles.Add(new ScriptBundle("~/Scripts/orderpad-core")
                            {
                                Orderer = new NonOrderingBundleOrderer()
                            }
                            .Include(
                            "~/assets/js/order/ordermapping.js",
                            "~/assets/js/order/orderservice.js",
                            "~/assets/js/order/order.js",
                            "~/assets/js/order/ordermappingcustom.js"));

            // Payment scripts. Unlike orderpad-core, this bundle lists its service file after
            // payment.js.
            bundles.Add(new ScriptBundle("~/Scripts/orderpad-payments")
                            {
                                Orderer = new NonOrderingBundleOrderer()
                            }
                            .Include(
                            "~/assets/js/payment/paymentmapping.js",
                            "~/assets/js/payment/payment.js",
                            "~/assets/js/payment/paymentservice.js"));

            // Quick-add has a bundle of its own, so only the pages that render it load the file.
            bundles.Add(new ScriptBundle("~/Scripts/orderpad-quickadd")
                            {
                                Orderer = new NonOrderingBundleOrderer()
                            }
                            .Include(
                            "~/assets/js/order/quickadd.js"));
            // Document viewer scripts: refill order, document status, notifications, attachments
            // followed by their inline component, activities and document email.
            bundles.Add(new ScriptBundle("~/Scripts/docviewer")
                            {
                                Orderer = new NonOrderingBundleOrderer()
                            }
                            .Include(
                            "~/assets/js/refillorder/refillorder.js",
                            "~/assets/js/documentstatus/documentStatus.js",
                            "~/assets/js/notifications.js",
                            "~/assets/js/attachments/attachments.js",
                            "~/assets/js/attachments/components/attachments-inline.component.js",
                            "~/assets/js/activities/activities.js",
                            "~/assets/js/email/documentEmail.js"));

            // Signature capture. The minified jSignature library is listed before
            // signatureCapture.js.
            bundles.Add(new ScriptBundle("~/Scripts/signature-capture")
                            {
                                Orderer = new NonOrderingBundleOrderer()
                            }
                            .Include(
                            "~/assets/js/signature/jSignature/jSignature.min.js",
                            "~/assets/js/signature/signatureCapture.js"));

            // Charting libraries, with D3 ahead of its d3-funnel add-on.
            bundles.Add(new ScriptBundle("~/Scripts/charting")
            {
                Orderer = new NonOrderingBundleOrderer()
            }
                            .Include(
                            "~/Scripts/bundle/d3.js",
                            "~/Scripts/bundle/d3-funnel.js"));

            // Dashboard widgets: the widget script, service and mapping, then push/widgets.js.
            // That last file is separate from widgets/widgets.js even though the names match.
            bundles.Add(new ScriptBundle("~/Scripts/dashboard")
                            {
                                Orderer = new NonOrderingBundleOrderer()
                            }
                            .Include(
                            "~/assets/js/widgets/widgets.js",
                            "~/assets/js/widgets/widgetservice.js",
                            "~/assets/js/widgets/widgetmapping.js",
                            "~/assets/js/push/widgets.js"));

            // Expense core: the main expense script, then its service and validation.
            bundles.Add(new ScriptBundle("~/Scripts/expense-core")
                            {
                                Orderer = new NonOrderingBundleOrderer()
                            }
                            .Include(
                            "~/assets/js/expense/expense.js",
                            "~/assets/js/expense/expenseservice.js",
                            "~/assets/js/expense/expensevalidation.js"));

            // Parts of the jQuery File Upload plugin, plus template and image-loading helpers. The
            // base jquery.fileupload.js lives in the thirdparty bundle, so thirdparty has to be on
            // the page before this bundle. The process, image, validate and ui add-ons follow in
            // that order, with main.js last.
            bundles.Add(new ScriptBundle("~/Scripts/expense-thirdparty")
                            {
                                Orderer = new NonOrderingBundleOrderer()
                            }
                            .Include(
                            "~/assets/js/expense/vendor/jquery.ui.widget.js",
                            "~/assets/js/expense/tmpl.min.js",
                            "~/assets/js/expense/load-image.min.js",
                            "~/assets/js/expense/jquery.iframe-transport.js",
                            "~/assets/js/expense/jquery.fileupload-process.js",
                            "~/assets/js/expense/jquery.fileupload-image.js",
                            "~/assets/js/expense/jquery.fileupload-validate.js",
                            "~/assets/js/expense/jquery.fileupload-ui.js",
                            "~/assets/js/expense/main.js"));

            // Expense mapping on its own, so a page can load it without the rest of expense-core.
            bundles.Add(new ScriptBundle("~/Scripts/expense-mapping")
                            {
                                Orderer = new NonOrderingBundleOrderer()
                            }
                            .Include(
                            "~/assets/js/expense/mapping.js"));

            // Credit card line import: the import script, its mapping, and then
            // ccimportvalidation.js, which expense-import-cclines also includes.
            bundles.Add(new ScriptBundle("~/Scripts/expense-cclines")
                            {
                                Orderer = new NonOrderingBundleOrderer()
                            }
                            .Include(
                            "~/assets/js/expense/creditcardimport.js",
                            "~/assets/js/expense/creditcardimportmapping.js",
                            "~/assets/js/expense/ccimportvalidation.js"));

            // The import variant lists the shared validation file before its own mapping.
            bundles.Add(new ScriptBundle("~/Scripts/expense-import-cclines")
                            {
                                Orderer = new NonOrderingBundleOrderer()
                            }
                            .Include(
                            "~/assets/js/expense/ccimportvalidation.js",
                            "~/assets/js/expense/importcclinesmapping.js"));

            // Sales user activity
            bundles.Add(new ScriptBundle("~/Scripts/sales-activity")
                            {
                                Orderer = new NonOrderingBundleOrderer()
                            }
                            .Include(
                            "~/assets/js/salesuser/activity/errorHandling.js",
                            "~/assets/js/salesuser/activity/notifications.js",
                            "~/assets/js/salesuser/activity/activitymapping.js",
                             "~/assets/js/salesuser/activity/activity.js",
                             "~/assets/js/salesuser/activity/activityservice.js",
                             "~/assets/js/salesuser/activity/activityattachment.js",
                             "~/assets/js/salesuser/activity/components/attachment-inline.component.js"));

            // Loads the jalteto order script on its own.
            bundles.Add(new ScriptBundle("~/Scripts/jalteto-orderpad-core")
                            {
                                Orderer = new NonOrderingBundleOrderer()
                            }
                            .Include(
                            "~/assets/jalteto/js/loadorder.js"));

            // jalteto order form: the mapping loads before the flow script.
            bundles.Add(new ScriptBundle("~/Scripts/jalteto-orderform")
                            {
                                Orderer = new NonOrderingBundleOrderer()
                            }
                            .Include(
                            "~/assets/jalteto/js/ordermapping.js",
                            "~/assets/jalteto/js/order-form-flow.js"));

            // login script
            bundles.Add(new ScriptBundle("~/Scripts/login")
                            {
                                Orderer = new NonOrderingBundleOrderer()
                            }
                            .Include(
                                "~/Scripts/bundle/jquery-{version}.js",
                                "~/Scripts/bundle/bootstrap.min.js",
                                "~/Scripts/bundle/knockout-{version}.js",
                                "~/assets/js/ajaxservice.js",
                                "~/assets/js/utilities.js",
                                "~/assets/js/sharedUtilities.js"));
        }
    }
}
