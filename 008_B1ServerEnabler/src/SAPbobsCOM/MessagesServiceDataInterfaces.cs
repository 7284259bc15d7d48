/*
 * Three message data-interface kinds, valued by their position in the list: msdiMessage 0,
 * msdiMessageHeader 1 and msdiMessageHeaders 2.
 */
namespace SAPbobsCOM
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("951F299C-1508-4A34-B0AB-13A4CABF7641"), TypeIdentifier("fc8030be-f5d2-4b8e-8f92-44228fe30100", "SAPbobsCOM.MessagesServiceDataInterfaces")]
    public enum MessagesServiceDataInterfaces
    {
        msdiMessage,
        msdiMessageHeader,
        msdiMessageHeaders
    }
}
