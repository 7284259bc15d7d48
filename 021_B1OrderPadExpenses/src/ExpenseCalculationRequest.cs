using System.Collections.Generic;

namespace B1OrderPad.Expenses
{
    /// <summary>
    /// Input to a calculator. Factor and tiered rates use SubTotal or Weight. Live quotes use
    /// WeightInMilligrams plus the state and postal code of ShipFrom and ShipTo.
    /// </summary>
    public class ExpenseCalculationRequest
    {
        public double SubTotal { get; set; }
        public int B1ExpenseCode { get; set; }
        public double Weight { get; set; }
        public double WeightInMilligrams { get; set; }
        public double Volume { get; set; }
        public string Units { get; set; }
        /// <summary>
        /// Live quotes send one package built from WeightInMilligrams and don't read this list.
        /// </summary>
        public List<Package> PackageList{get;set;}
        public Address ShipTo { get; set; }
        public Address ShipFrom { get; set; }
    }

    public class Package
    {
        public List<Item> Items { get; set; }
        public double Length { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Weight { get; set; }
    }

    public class Item
    {
        public string ItemCode { get; set; }
    }

    public class Address
    {
        public string AddressName { get; set; }
        public string AddressType { get; set; }
        public string Street { get; set; }
        public string Block { get; set; }
        public string City { get; set; }
        public string ProvinceState { get; set; }
        public string County { get; set; }
        public string Country { get; set; }
        public string ZipPostCode { get; set; }
        public string TaxCode { get; set; }

        public string AddressString { get; set; }
    }
}
