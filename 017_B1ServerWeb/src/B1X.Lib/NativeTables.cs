using System.ComponentModel;

namespace B1X.Lib
{
    /// <summary>
    /// The B1 system tables that can carry user-defined fields, named as in the company database
    /// (the TableName the enabler's udftables list gives), each with the text shown for it.
    /// </summary>
    public enum NativeTables
    {
        [Description("Business Partners")] OCRD,
        [Description("Business Partners - Addresses")] CRD1,
        [Description("Business Partners - Contact Persons")] OCPR,
        [Description("Items")] OITM,
        [Description("Items - Warehouse Info")] OITW,
        [Description("Item Groups")] OITB,
        [Description("Warehouses")] OWHS,
        [Description("Sales Quotations")] OQUT,
        [Description("Sales Quotations - Rows")] QUT1,
        [Description("Sales Orders")] ORDR,
        [Description("Sales Orders - Rows")] RDR1,
        [Description("Deliveries")] ODLN,
        [Description("Deliveries - Rows")] DLN1,
        [Description("A/R Invoices")] OINV,
        [Description("A/R Invoices - Rows")] INV1,
        [Description("A/R Credit Memos")] ORIN,
        [Description("A/R Credit Memos - Rows")] RIN1,
        [Description("Purchase Orders")] OPOR,
        [Description("Purchase Orders - Rows")] POR1,
        [Description("Goods Receipt PO")] OPDN,
        [Description("Goods Receipt PO - Rows")] PDN1,
        [Description("A/P Invoices")] OPCH,
        [Description("A/P Invoices - Rows")] PCH1,
        [Description("Draft Documents")] ODRF,
        [Description("Draft Documents - Rows")] DRF1,
        [Description("Incoming Payments")] ORCT,
        [Description("Outgoing Payments")] OVPM,
        [Description("Journal Entries")] OJDT,
        [Description("Journal Entries - Rows")] JDT1,
        [Description("G/L Accounts")] OACT,
        [Description("Activities")] OCLG,
        [Description("Sales Opportunities")] OOPR,
        [Description("Service Calls")] OSCL,
        [Description("Employees")] OHEM,
        [Description("Sales Employees")] OSLP,
        [Description("Projects")] OPRJ,
        [Description("Users")] OUSR,
    }
}
