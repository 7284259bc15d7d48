using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using SAPbobsCOM;
using melriNex.Helpers;

namespace melriNex.Objects.B2B
{
    /// <summary>
    /// A web product: the user-defined object B1OBJECT_NAME. The header names the B1 item (the
    /// default item of a variant group); its child rows hold one detail per language, whose
    /// additional properties are user fields of that row, the tags, and the B1 items of a variant
    /// group.
    /// </summary>
    public class WebItem
    {
        public const string B1OBJECT_NAME = "ZEDS_WEBITEMS";
        public const string B1TABLE_DETAILS = "ZEDS_WEBITEMDTL";
        public const string B1TABLE_TAGS = "ZEDS_WEBITEMTAGS";
        public const string B1TABLE_VARIANTS = "ZEDS_WEBITEMVARS";

        private List<WebItemDetail> _details;
        private List<WebItemTag> _tags;
        private List<WebItemAdditionalProperty> _properties;
        private List<string> _variantItems;

        public Company Company { get; set; }

        public string Code { get; set; }

        public string ItemCode { get; set; }

        public string ItemName { get; set; }

        public bool Active { get; set; }

        public zed_WebItemType WebItemType { get; set; }

        public string VariantType { get; set; }

        /// <summary>
        /// True until the web product is first saved.
        /// </summary>
        public bool IsNew { get; set; }

        public List<WebItemDetail> Details
        {
            get { return _details ?? (_details = new List<WebItemDetail>()); }
        }

        public List<WebItemTag> Tags
        {
            get { return _tags ?? (_tags = new List<WebItemTag>()); }
        }

        public List<WebItemAdditionalProperty> AdditionalProperties
        {
            get { return _properties ?? (_properties = new List<WebItemAdditionalProperty>()); }
        }

        /// <summary>
        /// The B1 item codes of a variant group.
        /// </summary>
        public List<string> VariantItems
        {
            get { return _variantItems ?? (_variantItems = new List<string>()); }
        }

        /// <summary>
        /// Loads the web product of the B1 item. An item with none gives a new single web product
        /// for it; an item named by more than one throws.
        /// </summary>
        public void LoadFromB1ByItem(string itemCode)
        {
            using (RecordSetReader reader = new RecordSetReader(Company))
            {
                var sQuery = string.Format(QueryHelper.GetResourceQuery("SQL_LoadWebItemHeaderDataByItemCode", Company.DbServerType == BoDataServerTypes.dst_HANADB), itemCode.ReplaceSingleQuotesForQuery());
                var oRS = reader.GetRecordSet(sQuery);

                if (oRS.RecordCount > 1)
                    throw new Exception("Duplicate Item Master references for Web Item, unable to load object.");

                if (oRS.RecordCount == 0)
                {
                    IsNew = true;
                    Code = string.Empty;
                    ItemCode = itemCode;
                    VariantType = string.Empty;
                    WebItemType = zed_WebItemType.zwit_Single;
                }
                else
                {
                    LoadByCode(oRS.Fields.Item("Code").Value.ToString());
                }
            }

            Items oItem = (Items)Company.GetBusinessObject(BoObjectTypes.oItems);
            try
            {
                if (oItem.GetByKey(ItemCode))
                    ItemName = oItem.ItemName;
            }
            finally
            {
                Marshal.ReleaseComObject(oItem);
            }
        }

        private void LoadByCode(string code)
        {
            GeneralService oGeneralService = null;
            GeneralDataParams oGeneralParams = null;
            GeneralData oGeneralData = null;

            try
            {
                oGeneralService = Company.GetCompanyService().GetGeneralService(B1OBJECT_NAME);
                oGeneralParams = (GeneralDataParams)oGeneralService.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralDataParams);
                oGeneralParams.SetProperty("Code", code);
                oGeneralData = oGeneralService.GetByParams(oGeneralParams);

                Code = oGeneralData.GetProperty("Code").ToString();
                ItemCode = oGeneralData.GetProperty("U_ITEMCODE").ToString();
                Active = oGeneralData.GetProperty("U_ACTIVE").ToString() == "Y";
                WebItemType = (zed_WebItemType)Convert.ToInt32(oGeneralData.GetProperty("U_TYPE"));
                VariantType = oGeneralData.GetProperty("U_VARIANTTYPE").ToString();

                // The additional properties are the user fields the names query lists.
                var properties = new Dictionary<string, string>();
                using (RecordSetReader reader = new RecordSetReader(Company))
                {
                    var oRS = reader.GetRecordSet(QueryHelper.GetResourceQuery("SQL_LoadWebItemAdditionalPropertyNames", Company.DbServerType == BoDataServerTypes.dst_HANADB));
                    for (; !oRS.EoF; oRS.MoveNext())
                        properties[oRS.Fields.Item("UDFName").Value.ToString()] = oRS.Fields.Item("Description").Value.ToString();
                }

                foreach (GeneralData oRow in oGeneralData.Child(B1TABLE_DETAILS))
                {
                    var detail = new WebItemDetail()
                    {
                        LocaleCode = oRow.GetProperty("U_LOCALECODE").ToString(),
                        WebName = oRow.GetProperty("U_WEBNAME").ToString(),
                        WebDescription = oRow.GetProperty("U_WEBDESCRIPTION").ToString(),
                        PrimaryImage = oRow.GetProperty("U_PRIMEIMAGE").ToString(),
                        ThumbnailImage = oRow.GetProperty("U_THUMBNAILIMAGE").ToString(),
                        MediaFolder = oRow.GetProperty("U_ADDITIONALMEDIA").ToString(),
                        Template = oRow.GetProperty("U_TEMPLATE").ToString()
                    };
                    Details.Add(detail);

                    foreach (var property in properties)
                        UpdateAdditionalProperty(property.Value, property.Key, oRow.GetProperty(property.Key).ToString(), detail.LocaleCode);
                }

                foreach (GeneralData oRow in oGeneralData.Child(B1TABLE_TAGS))
                    Tags.Add(new WebItemTag() { Tag = oRow.GetProperty("U_TAG").ToString() });

                foreach (GeneralData oRow in oGeneralData.Child(B1TABLE_VARIANTS))
                    VariantItems.Add(oRow.GetProperty("U_OITMCODE").ToString());

                IsNew = false;
            }
            finally
            {
                if (oGeneralService != null) Marshal.ReleaseComObject(oGeneralService);
                if (oGeneralParams != null) Marshal.ReleaseComObject(oGeneralParams);
                if (oGeneralData != null) Marshal.ReleaseComObject(oGeneralData);
            }
        }

        public void UpdateHeader(zed_WebItemType webItemType, bool active, string itemCode, string variantType, List<string> variantItems)
        {
            WebItemType = webItemType;
            Active = active;
            ItemCode = itemCode;
            VariantType = variantType;
            _variantItems = variantItems;
        }

        /// <summary>
        /// Adds the language's detail; a second one for the same language is ignored.
        /// </summary>
        public void AddDetail(string webName, string webDescription, string localeCode, string primaryImage, string thumbnailImage, string mediaFolder, string template)
        {
            if (Details.Any(x => x.LocaleCode == localeCode))
                return;

            Details.Add(new WebItemDetail() { LocaleCode = localeCode });
            UpdateDetail(webName, webDescription, localeCode, primaryImage, thumbnailImage, mediaFolder, template);
        }

        /// <summary>
        /// Finds the detail by language only.
        /// </summary>
        public void UpdateDetail(string webName, string webDescription, string localeCode, string primaryImage, string thumbnailImage, string mediaFolder, string template)
        {
            WebItemDetail detail = Details.FirstOrDefault(x => x.LocaleCode == localeCode);

            if (detail != null)
            {
                detail.WebName = webName;
                detail.WebDescription = webDescription;
                detail.PrimaryImage = primaryImage;
                detail.ThumbnailImage = thumbnailImage;
                detail.MediaFolder = mediaFolder;
                detail.Template = template;
            }
        }

        /// <summary>
        /// Tags are addressed by position: an index past the end adds a tag.
        /// </summary>
        public void UpdateTag(int index, string tag)
        {
            if (index < Tags.Count)
                Tags[index].Tag = tag;
            else
                Tags.Add(new WebItemTag() { Tag = tag });
        }

        public void DeleteTag(int index)
        {
            if (index < Tags.Count)
                Tags.RemoveAt(index);
        }

        /// <summary>
        /// A property is one user field of one language's detail row.
        /// </summary>
        public void UpdateAdditionalProperty(string name, string udfName, string value, string localeCode)
        {
            WebItemAdditionalProperty property = AdditionalProperties.FirstOrDefault(x => x.LocaleCode == localeCode && x.UDFName == udfName);

            if (property == null)
            {
                property = new WebItemAdditionalProperty() { LocaleCode = localeCode, UDFName = udfName };
                AdditionalProperties.Add(property);
            }

            property.Name = name;
            property.Value = value;
        }

        /// <summary>
        /// Adds the web product, under the next number of its table's sequence, or updates it.
        /// Detail rows are matched by language; tag and variant rows are written afresh.
        /// </summary>
        public void UpdateToB1()
        {
            GeneralService oGeneralService = null;
            GeneralDataParams oGeneralParams = null;
            GeneralData oGeneralData = null;

            try
            {
                oGeneralService = Company.GetCompanyService().GetGeneralService(B1OBJECT_NAME);

                if (IsNew)
                {
                    oGeneralData = (GeneralData)oGeneralService.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralData);
                    Code = SequenceHelper.GetNextNo(UDTComplianceHelper.GetUDTPrefix(B1OBJECT_NAME)).ToString();
                    oGeneralData.SetProperty("Code", Code);
                    oGeneralData.SetProperty("Name", Code);
                }
                else
                {
                    oGeneralParams = (GeneralDataParams)oGeneralService.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralDataParams);
                    oGeneralParams.SetProperty("Code", Code);
                    oGeneralData = oGeneralService.GetByParams(oGeneralParams);
                }

                oGeneralData.SetProperty("U_ITEMCODE", ItemCode);
                oGeneralData.SetProperty("U_ACTIVE", Active ? "Y" : "N");
                oGeneralData.SetProperty("U_TYPE", ((int)WebItemType).ToString());
                oGeneralData.SetProperty("U_VARIANTTYPE", VariantType);

                GeneralDataCollection oRows = oGeneralData.Child(B1TABLE_DETAILS);
                foreach (WebItemDetail detail in Details)
                {
                    GeneralData oRow = oRows.Cast<GeneralData>().FirstOrDefault(x => x.GetProperty("U_LOCALECODE").ToString() == detail.LocaleCode);
                    if (oRow == null)
                    {
                        oRow = oRows.Add();
                        oRow.SetProperty("U_LOCALECODE", detail.LocaleCode);
                    }

                    oRow.SetProperty("U_WEBNAME", detail.WebName);
                    oRow.SetProperty("U_WEBDESCRIPTION", detail.WebDescription);
                    oRow.SetProperty("U_PRIMEIMAGE", detail.PrimaryImage);
                    oRow.SetProperty("U_THUMBNAILIMAGE", detail.ThumbnailImage);
                    oRow.SetProperty("U_ADDITIONALMEDIA", detail.MediaFolder);
                    oRow.SetProperty("U_TEMPLATE", detail.Template);
                    AdditionalProperties.Where(x => x.LocaleCode == detail.LocaleCode).ToList().ForEach(x => oRow.SetProperty(x.UDFName, x.Value));
                }

                oRows = oGeneralData.Child(B1TABLE_TAGS);
                for (int i = oRows.Count - 1; i >= 0; i--)
                    oRows.Remove(i);
                Tags.ForEach(x => oRows.Add().SetProperty("U_TAG", x.Tag));

                oRows = oGeneralData.Child(B1TABLE_VARIANTS);
                for (int i = oRows.Count - 1; i >= 0; i--)
                    oRows.Remove(i);
                VariantItems.ForEach(x => oRows.Add().SetProperty("U_OITMCODE", x));

                if (IsNew)
                    oGeneralService.Add(oGeneralData);
                else
                    oGeneralService.Update(oGeneralData);

                IsNew = false;
            }
            catch (Exception ex)
            {
                throw new Exception("Error Saving Web Product:\n• Please ensure this object is registered\nIf the problem persists please restart the addon.\n" + ex.Message);
            }
            finally
            {
                if (oGeneralService != null) Marshal.ReleaseComObject(oGeneralService);
                if (oGeneralParams != null) Marshal.ReleaseComObject(oGeneralParams);
                if (oGeneralData != null) Marshal.ReleaseComObject(oGeneralData);
            }
        }

        /// <summary>
        /// Deletes the web product with its rows, inside any transaction the caller holds.
        /// </summary>
        public void DeleteWebItem(string code, Company company)
        {
            GeneralService oGeneralService = company.GetCompanyService().GetGeneralService(B1OBJECT_NAME);
            GeneralDataParams oGeneralParams = null;

            try
            {
                oGeneralParams = (GeneralDataParams)oGeneralService.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralDataParams);
                oGeneralParams.SetProperty("Code", code);
                oGeneralService.Delete(oGeneralParams);
            }
            finally
            {
                Marshal.ReleaseComObject(oGeneralService);
                if (oGeneralParams != null) Marshal.ReleaseComObject(oGeneralParams);
            }
        }
    }

    /// <summary>
    /// One language's detail of a web product. AdditionalProperties is the edit form's copy of the
    /// web product's properties for this language.
    /// </summary>
    public class WebItemDetail
    {
        private List<WebItemAdditionalProperty> _properties;

        public string LocaleCode { get; set; }

        public string WebName { get; set; }

        public string WebDescription { get; set; }

        public string PrimaryImage { get; set; }

        public string ThumbnailImage { get; set; }

        public string MediaFolder { get; set; }

        public string Template { get; set; }

        public List<WebItemAdditionalProperty> AdditionalProperties
        {
            get { return _properties ?? (_properties = new List<WebItemAdditionalProperty>()); }
        }
    }

    public class WebItemAdditionalProperty
    {
        public string LocaleCode { get; set; }

        public string UDFName { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }
    }

    public class WebItemTag
    {
        public string Tag { get; set; }
    }
}
