/*
 * Row pairing a table-name string with a nullable next key value; it has no logic of its own.
 */
using System;

namespace welnoTra.BLL
{
    public class Z_UDT_SEQUENCER
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public Nullable<int> U_zed_NextKeyVal { get; set; }
        public string U_zed_UDTTableName { get; set; }
    }
}
