/*
 * Represents one credit-card authorization log record as a user-defined-table row, where each
 * property marked UDTColumn is one column. The base class receives the "zed" column name prefix
 * through ColumnNamePrefix. StampTime fills both time fields from a single clock reading.
 */
using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UI;
using B1CustomerPortal.objects;
using System;

namespace B1CustomerPortal.objects
{
    public class Zeds_CCAuthLog : BaseUDTClass
    {
        #region Constructors
        public Zeds_CCAuthLog() { }

        /// <summary>
        /// Passes the data source to BaseUDTClass, while the parameterless constructor leaves the
        /// base class defaults in place.
        /// </summary>
        public Zeds_CCAuthLog(B1DataSource dataSource) : base(dataSource) { }
        #endregion

        #region Properties
        public override string ColumnNamePrefix
        {
            get
            {
                return "zed";
            }
        }

        [UDTColumn]
        public string PortalTransId { get; set; }

        [UDTColumn]
        public string TransType { get; set; }

        [UDTColumn]
        public DateTime TransTimeStamp { get; set; }

        [UDTColumn]
        public string CardName { get; set; }

        [UDTColumn]
        public string ApprovalCode { get; set; }

        [UDTColumn]
        public string AVSResultCode { get; set; }

        [UDTColumn]
        public string AuthCode { get; set; }

        [UDTColumn]
        public string CVVResult { get; set; }

        [UDTColumn]
        public string ErrorCode { get; set; }

        [UDTColumn]
        public string ErrorText { get; set; }

        [UDTColumn]
        public string ProcessorCode { get; set; }

        [UDTColumn]
        public string AuthText { get; set; }

        [UDTColumn]
        public string BusPartCode { get; set; }

        [UDTColumn]
        public string PortalUserName { get; set; }

        [UDTColumn]
        public string TimeStampBin { get; set; }

        [UDTColumn]
        public string PortalUserId { get; set; }

        [UDTColumn]
        public string Status { get; set; }

        [UDTColumn]
        public Decimal Amount { get; set; }

        [UDTColumn]
        public string Currency { get; set; }


        #endregion

        #region Public Methods
        public void StampTime()
        {
            // A single reading keeps TimeStampBin and TransTimeStamp equal to each other.
            DateTime timeStamp = DateTime.Now;
            // ToBinary packs the ticks and the DateTimeKind (Local here) into a long, stored as
            // decimal text so that DateTime.FromBinary(long.Parse(...)) can restore the exact
            // value.
            TimeStampBin = timeStamp.ToBinary().ToString();
            TransTimeStamp = timeStamp;
        }
        #endregion
    }
}
