/*
 * Small helpers for the SAP Business One UI and DI APIs. They pick a language in a combo box,
 * supply fixed and hex-derived colors, list templates from the template metadata service, and
 * handle transactions and data table clearing. The transaction helpers expect StartTransaction
 * before CommitTransaction or CancelTransaction.
 */
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using melriNex.Helpers;
using melriNex.Utils;
using welnoTra.BLL.Objects.RestClients;
using Company = SAPbobsCOM.Company;

namespace melriNex.Utils
{
    public static class LanageUtils
    {
        public static void SetUserLanguage(Company company, ComboBox combo, string selectedLanguage)
        {
            // An empty combo is left untouched; otherwise a language not among its valid values
            // makes it pass an empty value to SetComboBoxDefault instead.
            if (combo.ValidValues.Count > 0)
            {
                if (ControlHelper.ValidValuesHasValue(combo, selectedLanguage))
                {
                    ControlHelper.SetComboBoxDefault(company, combo, selectedLanguage);
                }
                else 
                {
                    ControlHelper.SetComboBoxDefault(company, combo, string.Empty);
                }
            }
        }
    }

    public static class ColorUtils
    {
        public static int Disabled
        {
            get
            {
                return 15724527;
            }
        }

        public static int Yellow
        {
            get
            {
                return 12320767;
            }
        }

        public static int White
        {
            get
            {
                return 16777215;
            }
        }

        public static int Black
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns 0 for null or empty input. The byte order is reversed before parsing, so "1A2B"
        /// is read as "2B1A", which is 11034. Non-hex characters make int.Parse throw.
        /// </summary>
        public static int CustomColorFromHex(string hexValue)
        {
            if (string.IsNullOrEmpty(hexValue))
            {
                return 0;
            }

            // Odd lengths get one leading zero so the text splits into whole byte pairs: ABC
            // becomes 0ABC.
            hexValue = hexValue.PadLeft(hexValue.Length + hexValue.Length % 2, '0');
            // Pairs are taken from last to first, so FF0000 becomes 0000FF and parses to 255.
            hexValue = string.Concat(Enumerable.Range(0, hexValue.Length / 2).Reverse().Select(i => hexValue.Substring(i * 2, 2)));

            // Eight digits with the top bit set parse as a negative number, for example FFFFFFFF
            // gives -1; more than eight digits overflow and throw.
            return int.Parse(hexValue, System.Globalization.NumberStyles.HexNumber);
        }
    }

    public static class TemplateUtils
    {
        public static List<KeyValuePair<string, string>> GetTemplateValues(Company company, string templateContext)
        {
            TemplateMetaService service = TemplateMetaServiceUtils.InitService(company);
            List<TemplateMeta> metas = service.GetAllTemplateMeta();
            if (metas == null)
                throw new ArgumentNullException("Template Meta Service returned null");

            List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();
            
            metas.ForEach(x =>
            {
                // Both context lists are split on commas and matched by exact, case-sensitive
                // token equality with no trimming. A template context of Order,Invoice matches the
                // argument Invoice, but Order, Invoice with a space does not.
                if (x.TemplateContext != null && x.TemplateContext.Split(',').ToList().Any(y => templateContext.Split(',').ToList().Contains(y)))
                {
                    // Pairs map file name to friendly name in the service's order, and duplicates
                    // are kept.
                    items.Add(new KeyValuePair<string, string>(x.FileName, x.FriendlyName)); 
                }
            });

            return items;
        }

        public static List<KeyValuePair<string, string>> GetAllTemplateValues(Company company)
        {
            TemplateMetaService service = TemplateMetaServiceUtils.InitService(company);
            List<TemplateMeta> metas = service.GetAllTemplateMeta();
            if (metas == null)
                throw new ArgumentNullException("Template Meta Service returned null");

            List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();

            metas.ForEach(x =>
            {
                // Unlike GetTemplateValues there is no context filter; only file names starting
                // with an underscore are left out.
                if (!x.FileName.StartsWith("_"))
                {
                    items.Add(new KeyValuePair<string, string>(x.FileName, x.FriendlyName));
                }
            });

            return items;
        }
    }

    public static class DataUtils
    {
        public static void CancelTransaction(Company company)
        {
            // The InTransaction check lets this run in error handling even when no transaction was
            // opened.
            if (company.InTransaction)
            {
                company.EndTransaction(BoWfTransOpt.wf_RollBack);
            }
        }

        public static void CommitTransaction(Company company)
        {
            company.EndTransaction(BoWfTransOpt.wf_Commit);
        }

        public static void StartTransaction(Company company)
        {
            company.StartTransaction();
        }

        public static void ClearDatatable(DataTable dt)
        {
            try
            {
                if (dt == null || dt.Rows.Count == 0)
                    return;

                // Row 0 is removed repeatedly until the table is empty; the columns remain.
                while (dt.Rows.Count > 0)
                {
                    dt.Rows.Remove(0);
                }
            }
            catch (Exception e)
            {
                throw new Exception("Error clearing datatable.", e);
            }
        }
    }
}
