/*
 * Event data holding one message string, set at construction and writable afterwards.
 */
using System;

namespace Portals.Shared.ReportEnabler.Email
{
    public class EmailShowMessageEventArgs : EventArgs
    {
        public string Message { get; set; }

        public EmailShowMessageEventArgs(string message)
        {
            Message = message;
        }
    }
}
