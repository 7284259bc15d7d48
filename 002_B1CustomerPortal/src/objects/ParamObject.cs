/*
 * Holds the settings of one parameter: login type, kind, XPath, name and query id.
 */
namespace B1CustomerPortal.objects {
    public class ParamObject {
        public string LoginType { get; set; }

        public ParamType Type { get; set; }

        public string ParamXPath { get; set; }

        public string ParamName { get; set; }

        public string QueryId { get; set; }
    }
}
