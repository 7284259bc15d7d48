using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SAPbobsCOM
{
    /// <summary>
    /// Object interface that handles SAP Business One Item Master Data
    /// </summary>
    [Guid("1EFF6EB3-9368-4A68-B619-0B57A134F0CE")]
    [TypeIdentifier]
    [ComImport]
    public interface IItems
    {
        /// <summary>
        /// Read the content of an Item Master Data into the current data row
        /// </summary>
        /// <param name="ItemCode">Unique item number</param>
        /// <returns>True if the method succeeded</returns>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
        bool GetByKey([MarshalAs(UnmanagedType.BStr)] string ItemCode);
    }
}
