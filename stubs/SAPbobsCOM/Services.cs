// Stand-in for the SAP Business One DI API (SAPbobsCOM): the company service, the general service
// of user-defined objects and the business services the callers use, written from their callers.
// A service's data is one row of its table (simple fields as columns); a collection inside it
// (lines, recipients ...) is kept as XML in a column named after the collection. UDO data is kept
// in the UDO's user tables (@HEADER, and @CHILD rows with LineId).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;

namespace SAPbobsCOM
{
    /// <summary>Data of a service: named fields and named collections of child data, with their XML.</summary>
    public class ServiceData : RowAccess
    {
        internal Row Fields = new Row();
        internal readonly Dictionary<string, GeneralDataCollection> Collections = new Dictionary<string, GeneralDataCollection>(StringComparer.OrdinalIgnoreCase);
        internal string Element;

        internal ServiceData(string element)
        {
            Element = element;
        }

        internal override Row Current
        {
            get { return Fields; }
        }

        public dynamic GetProperty(string Name)
        {
            if (!Fields.Has(Name))
            {
                throw new COMException("Property not found: " + Name, -1);
            }
            return Recordset.DiValue(Fields[Name], null);
        }

        public void SetProperty(string Name, object Value)
        {
            Set(Name, Value);
        }

        public string ToXMLString()
        {
            var doc = new XmlDocument();
            doc.AppendChild(ToXml(doc));
            return "<?xml version=\"1.0\" encoding=\"UTF-16\"?>" + doc.DocumentElement.OuterXml;
        }

        internal XmlElement ToXml(XmlDocument doc)
        {
            XmlElement element = doc.CreateElement(Element);
            foreach (string name in Fields.Names.Where(n => Fields[n] != null))
            {
                element.AppendChild(doc.CreateElement(name)).InnerText = Convert.ToString(Fields[name], CultureInfo.InvariantCulture);
            }
            foreach (KeyValuePair<string, GeneralDataCollection> collection in Collections)
            {
                XmlElement set = (XmlElement)element.AppendChild(doc.CreateElement(collection.Key));
                foreach (ServiceData item in collection.Value.Items)
                {
                    set.AppendChild(item.ToXml(doc));
                }
            }
            return element;
        }

        /// <summary>Sets the fields and collections the XML gives; others keep their values.</summary>
        public void FromXMLString(string xmlString)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xmlString);
            Read(doc.DocumentElement);
        }

        internal void Read(XmlElement element)
        {
            foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
            {
                if (child.ChildNodes.OfType<XmlElement>().Any())
                {
                    GeneralDataCollection collection = Child(child.LocalName);
                    collection.Items.Clear();
                    foreach (XmlElement item in child.ChildNodes.OfType<XmlElement>())
                    {
                        GeneralData data = collection.Add();
                        data.Element = item.LocalName;
                        data.Read(item);
                    }
                }
                else
                {
                    Fields[child.LocalName] = child.InnerText;
                }
            }
        }

        /// <summary>An XML schema of the data as it stands: its fields and collections.</summary>
        public string GetXMLSchema()
        {
            var sb = new System.Text.StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-16\"?><xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">");
            AppendSchema(sb);
            return sb.Append("</xs:schema>").ToString();
        }

        private void AppendSchema(System.Text.StringBuilder sb)
        {
            sb.Append("<xs:element name=\"" + Element + "\"><xs:complexType><xs:sequence>");
            foreach (string name in Fields.Names)
            {
                sb.Append("<xs:element name=\"" + name + "\" type=\"xs:string\" minOccurs=\"0\"/>");
            }
            foreach (KeyValuePair<string, GeneralDataCollection> collection in Collections)
            {
                sb.Append("<xs:element name=\"" + collection.Key + "\" minOccurs=\"0\"><xs:complexType><xs:sequence>");
                collection.Value.Add().AppendSchema(sb);
                collection.Value.Remove(collection.Value.Count - 1);
                sb.Append("</xs:sequence></xs:complexType></xs:element>");
            }
            sb.Append("</xs:sequence></xs:complexType></xs:element>");
        }

        public GeneralDataCollection Child(string Name)
        {
            if (!Collections.TryGetValue(Name, out GeneralDataCollection collection))
            {
                collection = new GeneralDataCollection(Name);
                Collections[Name] = collection;
            }
            return collection;
        }
    }

    /// <summary>Child rows of general (UDO) data, or a collection inside a service's data.</summary>
    public class GeneralDataCollection : IEnumerable
    {
        internal readonly List<ServiceData> Items = new List<ServiceData>();
        private readonly string name;

        internal GeneralDataCollection(string name)
        {
            this.name = name;
        }

        public int Count
        {
            get { return Items.Count; }
        }

        public GeneralData Add()
        {
            var data = new GeneralData(name.EndsWith("Collection") ? name.Substring(0, name.Length - "Collection".Length) : name);
            Items.Add(data);
            return data;
        }

        public GeneralData Item(object Index)
        {
            return (GeneralData)Items[Convert.ToInt32(Index)];
        }

        public void Remove(object Index)
        {
            Items.RemoveAt(Convert.ToInt32(Index));
        }

        public IEnumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }
    }

    public class GeneralData : ServiceData
    {
        internal GeneralData(string element) : base(element) { }
    }

    public class GeneralDataParams : ServiceData
    {
        internal GeneralDataParams() : base("GeneralDataParams") { }
    }

    /// <summary>The general service of a user-defined object (OUDO): its data in the UDO's user tables.</summary>
    public class GeneralService
    {
        private readonly Company company;
        private readonly string header;
        private readonly string key;
        private readonly List<string> children = new List<string>();

        internal GeneralService(Company company, string udo)
        {
            this.company = company;
            var rs = new Recordset(company);
            if (company.TableExists("OUDO"))
            {
                rs.DoQuery("SELECT \"TableName\", \"TYPE\" FROM \"OUDO\" WHERE \"Code\" = '" + udo.Replace("'", "''") + "'");
            }
            if (rs.RecordCount == 0)
            {
                throw new COMException("User-defined object not found: " + udo, -1);
            }
            header = "@" + rs.Fields.Item(0).Value;
            key = Convert.ToInt32(rs.Fields.Item(1).Value) == (int)BoUDOObjType.boud_Document ? "DocEntry" : "Code";
            if (company.TableExists("UDO1"))
            {
                rs.DoQuery("SELECT \"TableName\" FROM \"UDO1\" WHERE \"Code\" = '" + udo.Replace("'", "''") + "' ORDER BY \"SonNum\"");
                for (; !rs.EoF; rs.MoveNext())
                {
                    children.Add(Convert.ToString(rs.Fields.Item(0).Value));
                }
            }
        }

        public object GetDataInterface(GeneralServiceDataInterfaces Interface)
        {
            switch (Interface)
            {
                case GeneralServiceDataInterfaces.gsGeneralData:
                    var data = new GeneralData(header.Substring(1));
                    children.ForEach(c => data.Child(c));
                    return data;
                case GeneralServiceDataInterfaces.gsGeneralDataParams:
                    return new GeneralDataParams();
            }
            throw new COMException("The stand-in does not give " + Interface + ".", -1);
        }

        public GeneralData GetDataInterfaceFromXMLString(string XMLString)
        {
            var data = (GeneralData)GetDataInterface(GeneralServiceDataInterfaces.gsGeneralData);
            data.FromXMLString(XMLString);
            return data;
        }

        public GeneralData GetByParams(GeneralDataParams GeneralDataParams)
        {
            object id = GeneralDataParams.Fields[key];
            var data = (GeneralData)GetDataInterface(GeneralServiceDataInterfaces.gsGeneralData);
            var rs = new Recordset(company);
            if (id != null && company.TableExists(header))
            {
                rs.DoQuery(Select(header, id));
            }
            if (rs.RecordCount == 0)
            {
                throw new COMException("No matching records found (" + header + ").", -2028);
            }
            Fill(data, rs);
            foreach (string child in children.Where(c => company.TableExists("@" + c)))
            {
                rs.DoQuery(Select("@" + child, id) + " ORDER BY \"LineId\"");
                for (; !rs.EoF; rs.MoveNext())
                {
                    Fill(data.Child(child).Add(), rs);
                }
            }
            return data;
        }

        public GeneralDataParams Add(GeneralData GeneralData)
        {
            if (key == "DocEntry" && GeneralData.Fields["DocEntry"] == null)
            {
                GeneralData.Fields["DocEntry"] = company.TableExists(header) ? Convert.ToInt32(company.Scalar("SELECT IFNULL(MAX(\"DocEntry\"), 0) + 1 FROM " + Company.Quote(header))) : 1;
            }
            object id = GeneralData.Fields[key];
            if (id == null || Convert.ToString(id) == string.Empty)
            {
                throw new COMException(key + " is missing.", -5002);
            }
            if (company.TableExists(header) && company.Scalar(Select(header, id)) != null)
            {
                throw new COMException("This entry already exists in the following tables (" + header + ").", -2035);
            }
            Write(GeneralData, id);
            var result = new GeneralDataParams();
            result.Fields[key] = id;
            return result;
        }

        public void Update(GeneralData GeneralData)
        {
            object id = GeneralData.Fields[key];
            if (id == null || !company.TableExists(header) || company.Scalar(Select(header, id)) == null)
            {
                throw new COMException("No matching records found (" + header + ").", -2028);
            }
            Remove(id);
            Write(GeneralData, id);
        }

        public void Delete(GeneralDataParams GeneralDataParams)
        {
            object id = GeneralDataParams.Fields[key];
            if (id == null || !company.TableExists(header) || company.Scalar(Select(header, id)) == null)
            {
                throw new COMException("No matching records found (" + header + ").", -2028);
            }
            Remove(id);
        }

        private string Select(string table, object id)
        {
            return "SELECT * FROM " + Company.Quote(table) + " WHERE " + Company.Quote(key) + " = '" + Convert.ToString(id, CultureInfo.InvariantCulture).Replace("'", "''") + "'";
        }

        private static void Fill(ServiceData data, Recordset rs)
        {
            for (int i = 0; i < rs.Fields.Count; i++)
            {
                data.Fields[rs.Fields.Item(i).Name] = rs.Fields.Item(i).Value;
            }
        }

        private void Remove(object id)
        {
            foreach (string table in new[] { header }.Concat(children.Select(c => "@" + c)).Where(company.TableExists))
            {
                company.Execute("DELETE FROM " + Company.Quote(table) + " WHERE " + Company.Quote(key) + " = @p0", Convert.ToString(id, CultureInfo.InvariantCulture));
            }
        }

        private void Write(ServiceData data, object id)
        {
            data.Fields[key] = Convert.ToString(id, CultureInfo.InvariantCulture);
            Insert(header, data.Fields);
            foreach (KeyValuePair<string, GeneralDataCollection> child in data.Collections)
            {
                int line = 1;
                foreach (ServiceData item in child.Value.Items)
                {
                    item.Fields[key] = data.Fields[key];
                    item.Fields["LineId"] = line++;
                    Insert("@" + child.Key, item.Fields);
                }
            }
        }

        private void Insert(string table, Row row)
        {
            company.EnsureColumns(table, row, key, false);
            company.Execute("INSERT INTO " + Company.Quote(table) + " (" + string.Join(", ", row.Names.Select(Company.Quote)) + ") VALUES (" + string.Join(", ", row.Names.Select((n, i) => "@p" + i)) + ")", row.Names.Select(n => row[n]).ToArray());
        }
    }

    /// <summary>The company service: general services, business services and item prices.</summary>
    public class CompanyService
    {
        private readonly Company company;

        internal CompanyService(Company company)
        {
            this.company = company;
        }

        public GeneralService GetGeneralService(string pServiceCode)
        {
            return new GeneralService(company, pServiceCode);
        }

        public dynamic GetBusinessService(ServiceTypes serviceCode)
        {
            switch (serviceCode)
            {
                case ServiceTypes.ActivitiesService: return new ActivitiesService(company);
                case ServiceTypes.ProjectsService: return new ProjectsService(company);
                case ServiceTypes.InventoryPostingsService: return new InventoryPostingsService(company);
                case ServiceTypes.InventoryCountingsService: return new InventoryCountingsService(company);
                case ServiceTypes.LandedCostsService: return new LandedCostsService(company);
                case ServiceTypes.UnitOfMeasurementsService: return new UnitOfMeasurementsService(company);
                case ServiceTypes.UnitOfMeasurementGroupsService: return new UnitOfMeasurementGroupsService(company);
                case ServiceTypes.BatchNumberDetailsService: return new BatchNumberDetailsService(company);
                case ServiceTypes.ProjectManagementTimeSheetService: return new ProjectManagementTimeSheetService(company);
                case ServiceTypes.MessagesService: return new MessagesService(company);
                case ServiceTypes.AlertManagementService: return new AlertManagementService(company);
            }
            throw new COMException("The stand-in does not hold the service " + serviceCode + ".", -1);
        }

        public dynamic GetDataInterface(CompanyServiceDataInterfaces Interface)
        {
            switch (Interface)
            {
                case CompanyServiceDataInterfaces.csdiItemPriceParams: return new ItemPriceParams();
                case CompanyServiceDataInterfaces.csdiItemPriceReturnParams: return new ItemPriceReturnParams();
            }
            throw new COMException("The stand-in does not give " + Interface + ".", -1);
        }

        /// <summary>The item's price in the price list asked for, or in the business partner's (OCRD.ListNum), from ITM1.</summary>
        public ItemPriceReturnParams GetItemPrice(ItemPriceParams ItemPriceParams)
        {
            int list = ItemPriceParams.PriceList;
            if (list <= 0 && company.TableExists("OCRD"))
            {
                list = Convert.ToInt32(company.Scalar("SELECT \"ListNum\" FROM \"OCRD\" WHERE \"CardCode\" = @p0", ItemPriceParams.CardCode) ?? 0);
            }
            var rs = new Recordset(company);
            if (company.TableExists("ITM1"))
            {
                rs.DoQuery("SELECT \"Price\", \"Currency\" FROM \"ITM1\" WHERE \"ItemCode\" = '" + ItemPriceParams.ItemCode.Replace("'", "''") + "' AND \"PriceList\" = " + list.ToString(CultureInfo.InvariantCulture));
            }
            if (rs.RecordCount == 0)
            {
                throw new COMException("No matching records found (ITM1).", -2028);
            }
            var result = new ItemPriceReturnParams();
            result.Set("Price", Convert.ToDouble(rs.Fields.Item(0).Value, CultureInfo.InvariantCulture));
            result.Set("Currency", Convert.ToString(rs.Fields.Item(1).Value));
            result.Set("Discount", 0.0);
            return result;
        }
    }

    public class ItemPriceParams : ServiceData
    {
        internal ItemPriceParams() : base("ItemPriceParams") { }

        public string CardCode { get { return S("CardCode"); } set { Set("CardCode", value); } }
        public string ItemCode { get { return S("ItemCode"); } set { Set("ItemCode", value); } }
        public double InventoryQuantity { get { return D("InventoryQuantity"); } set { Set("InventoryQuantity", value); } }
        public DateTime Date { get { return T("Date"); } set { Set("Date", value); } }
        public string Currency { get { return S("Currency"); } set { Set("Currency", value); } }
        public int PriceList { get { return I("PriceList"); } set { Set("PriceList", value); } }
        public int UoMEntry { get { return I("UoMEntry"); } set { Set("UoMEntry", value); } }
        public double UoMQuantity { get { return D("UoMQuantity"); } set { Set("UoMQuantity", value); } }
    }

    public class ItemPriceReturnParams : ServiceData
    {
        internal ItemPriceReturnParams() : base("ItemPriceReturnParams") { }

        public double Price { get { return D("Price"); } }
        public string Currency { get { return S("Currency"); } }
        public double Discount { get { return D("Discount"); } }
    }

    /// <summary>
    /// A business service kept in one table: its data is a row keyed by a number (given by Add) or
    /// by a code the caller sets.
    /// </summary>
    public abstract class TableService
    {
        internal readonly Company Company;
        private readonly string table;
        private readonly string key;
        private readonly bool numbered;

        internal TableService(Company company, string table, string key, bool numbered)
        {
            Company = company;
            this.table = table;
            this.key = key;
            this.numbered = numbered;
        }

        internal T Load<T>(T data, object id) where T : ServiceData
        {
            var rs = new Recordset(Company);
            if (Company.TableExists(table))
            {
                rs.DoQuery("SELECT * FROM " + Company.Quote(table) + " WHERE " + Company.Quote(key) + " = '" + Convert.ToString(id, CultureInfo.InvariantCulture).Replace("'", "''") + "'");
            }
            if (rs.RecordCount == 0)
            {
                throw new COMException("No matching records found (" + table + ").", -2028);
            }
            for (int i = 0; i < rs.Fields.Count; i++)
            {
                string name = rs.Fields.Item(i).Name;
                object value = rs.Fields.Item(i).Value;
                if (value is string text && text.StartsWith("<" + name + ">"))
                {
                    data.Read(LoadElement("<" + data.Element + ">" + text + "</" + data.Element + ">"));
                }
                else
                {
                    data.Fields[name] = value;
                }
            }
            return data;
        }

        private static XmlElement LoadElement(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement;
        }

        /// <summary>Stores new data and returns its key.</summary>
        internal object Insert(ServiceData data)
        {
            if (numbered && (data.Fields[key] == null || Convert.ToString(data.Fields[key]) == string.Empty || Convert.ToString(data.Fields[key]) == "0"))
            {
                data.Fields[key] = Company.TableExists(table) ? Convert.ToInt32(Company.Scalar("SELECT IFNULL(MAX(" + Company.Quote(key) + "), 0) + 1 FROM " + Company.Quote(table))) : 1;
            }
            object id = data.Fields[key];
            if (id == null || Convert.ToString(id) == string.Empty)
            {
                throw new COMException(key + " is missing.", -5002);
            }
            if (Exists(id))
            {
                throw new COMException("This entry already exists in the following tables (" + table + ").", -2035);
            }
            Write(data);
            return id;
        }

        internal void Update(ServiceData data)
        {
            object id = data.Fields[key];
            Delete(id);
            Write(data);
        }

        internal void Delete(object id)
        {
            if (id == null || !Exists(id))
            {
                throw new COMException("No matching records found (" + table + ").", -2028);
            }
            Company.Execute("DELETE FROM " + Company.Quote(table) + " WHERE " + Company.Quote(key) + " = @p0", Key(id));
        }

        private bool Exists(object id)
        {
            return Company.TableExists(table) && Company.Scalar("SELECT 1 FROM " + Company.Quote(table) + " WHERE " + Company.Quote(key) + " = @p0", Key(id)) != null;
        }

        private object Key(object id)
        {
            return numbered ? (object)Convert.ToInt64(id, CultureInfo.InvariantCulture) : Convert.ToString(id, CultureInfo.InvariantCulture);
        }

        private void Write(ServiceData data)
        {
            var row = new Row();
            row[key] = Key(data.Fields[key]);
            foreach (string name in data.Fields.Names)
            {
                row[name] = name.Equals(key, StringComparison.OrdinalIgnoreCase) ? row[key] : data.Fields[name];
            }
            var doc = new XmlDocument();
            foreach (KeyValuePair<string, GeneralDataCollection> collection in data.Collections)
            {
                row[collection.Key] = "<" + collection.Key + ">" + string.Concat(collection.Value.Items.Select(i => i.ToXml(doc).OuterXml)) + "</" + collection.Key + ">";
            }
            Company.EnsureColumns(table, row, key, numbered);
            Company.Execute("INSERT INTO " + Company.Quote(table) + " (" + string.Join(", ", row.Names.Select(Company.Quote)) + ") VALUES (" + string.Join(", ", row.Names.Select((n, i) => "@p" + i)) + ")", row.Names.Select(n => row[n]).ToArray());
        }
    }
}
