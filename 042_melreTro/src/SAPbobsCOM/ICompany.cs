using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SAPbobsCOM
{
    /// <summary>
    /// Root interface for the DI API
    /// </summary>
    [Guid("3BA8DAED-5B33-4CE4-A4B8-B4308D86E524")]
    [TypeIdentifier]
    [ComImport]
    public interface ICompany
    {
        /// <summary>
        /// The name of the server or the IP address of the machine the server is running on
        /// </summary>
        [DispId(2)]
        string Server
        {
            // Properties are bound by DispId, so each number must match the COM type library
            // exactly; the getter and setter share the same id.
            [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// SQL database name
        /// </summary>
        [DispId(4)]
        string CompanyDB
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Name of the company database
        /// </summary>
        [DispId(6)]
        string CompanyName
        {
            // No setter is declared, so the company name is read-only through this interface.
            [MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// The user name to connect to the database
        /// </summary>
        [DispId(10)]
        string UserName
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(10)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(10)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Indicates whether the connection to the company is established
        /// </summary>
        [DispId(12)]
        bool Connected
        {
            // Read-only; the connection state cannot be set here.
            [MethodImpl(MethodImplOptions.InternalCall), DispId(12)]
            get;
        }

        /// <summary>
        /// The method returns the SAP Business One object specified by its type.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(14)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetBusinessObject(BoObjectTypes Object);

        /// <summary>
        /// Returns error information if any occured during the last operation.
        /// </summary>
        /// <param name="errCode">Integer code of the occured error.</param>
        /// <param name="errMsg">Text description of the occured error.</param>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(19)]
        void GetLastError(out int errCode, [MarshalAs(UnmanagedType.BStr)] out string errMsg);

        /// <summary>
        /// This method read-only property returns the collection of user tables.
        /// </summary>
        [DispId(27)]
        UserTables UserTables
        {
            // A new COM wrapper is returned, which callers may release when finished.
            [MethodImpl(MethodImplOptions.InternalCall), DispId(27)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Database user name
        /// </summary>
        [DispId(32)]
        string DbUserName
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(32)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(32)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }
    }
}
