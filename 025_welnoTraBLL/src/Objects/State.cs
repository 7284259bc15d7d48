/*
 * Code and name pair stored as values in Country.States.
 */
using System.Xml.Serialization;

namespace welnoTra.BLL.Objects
{
    public class State
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
