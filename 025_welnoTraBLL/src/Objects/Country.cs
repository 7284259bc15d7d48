/*
 * A country code and name with its states, keyed by string. OrderPadConfig.CountryState holds
 * these objects.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace welnoTra.BLL.Objects
{
    public class Country
    {
        public string Code { get; set; }
        public string Name { get; set; }

        public Country()
        {
            // Never null on a new instance. Keys are compared case-sensitively.
            this.States = new Dictionary<string, State>();
        }

        public Dictionary<string, State> States { get; set; }

    }
}
