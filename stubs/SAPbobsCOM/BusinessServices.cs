// Stand-in for the SAP Business One DI API (SAPbobsCOM): the business services the callers use
// (activities, projects, inventory postings and countings, landed costs, units of measure, batch
// details, time sheets, messages, alerts), written from their callers. Each keeps its data in the
// table a company database names it by, through TableService (Services.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

namespace SAPbobsCOM
{
    public class Activity : ServiceData
    {
        internal Activity() : base("Activity") { }

        public int ActivityCode { get { return I("ActivityCode"); } set { Set("ActivityCode", value); } }
    }

    public class ActivityParams : ServiceData
    {
        internal ActivityParams() : base("ActivityParams") { }

        public int ActivityCode { get { return I("ActivityCode"); } set { Set("ActivityCode", value); } }
    }

    /// <summary>Activities (OCLG).</summary>
    public class ActivitiesService : TableService
    {
        internal ActivitiesService(Company company) : base(company, "OCLG", "ActivityCode", true) { }

        public dynamic GetDataInterface(ActivitiesServiceDataInterfaces Interface)
        {
            return Interface == ActivitiesServiceDataInterfaces.asActivity ? (object)new Activity() : new ActivityParams();
        }

        public Activity GetActivity(ActivityParams ActivityParams) { return Load(new Activity(), ActivityParams.ActivityCode); }
        public ActivityParams AddActivity(Activity Activity) { var p = new ActivityParams(); p.ActivityCode = Convert.ToInt32(Insert(Activity)); return p; }
        public void UpdateActivity(Activity Activity) { Update(Activity); }
        public void DeleteActivity(ActivityParams ActivityParams) { Delete(ActivityParams.ActivityCode); }
    }

    public class Project : ServiceData
    {
        internal Project() : base("Project") { }

        public string Code { get { return S("Code"); } set { Set("Code", value); } }
    }

    public class ProjectParams : ServiceData
    {
        internal ProjectParams() : base("ProjectParams") { }

        public string Code { get { return S("Code"); } set { Set("Code", value); } }
    }

    /// <summary>Projects (OPRJ).</summary>
    public class ProjectsService : TableService
    {
        internal ProjectsService(Company company) : base(company, "OPRJ", "Code", false) { }

        public dynamic GetDataInterface(ProjectsServiceDataInterfaces Interface)
        {
            return Interface == ProjectsServiceDataInterfaces.psProject ? (object)new Project() : new ProjectParams();
        }

        public Project GetProject(ProjectParams ProjectParams) { return Load(new Project(), ProjectParams.Code); }
        public ProjectParams AddProject(Project Project) { var p = new ProjectParams(); p.Code = Convert.ToString(Insert(Project)); return p; }
        public void UpdateProject(Project Project) { Update(Project); }
        public void DeleteProject(ProjectParams ProjectParams) { Delete(ProjectParams.Code); }
    }

    public class InventoryPosting : ServiceData
    {
        internal InventoryPosting() : base("InventoryPosting") { }

        public int DocumentEntry { get { return I("DocumentEntry"); } set { Set("DocumentEntry", value); } }
    }

    public class InventoryPostingParams : ServiceData
    {
        internal InventoryPostingParams() : base("InventoryPostingParams") { }

        public int DocumentEntry { get { return I("DocumentEntry"); } set { Set("DocumentEntry", value); } }
    }

    /// <summary>Inventory postings (OIQR).</summary>
    public class InventoryPostingsService : TableService
    {
        internal InventoryPostingsService(Company company) : base(company, "OIQR", "DocumentEntry", true) { }

        public dynamic GetDataInterface(InventoryPostingsServiceDataInterfaces Interface)
        {
            return Interface == InventoryPostingsServiceDataInterfaces.ipsInventoryPosting ? (object)new InventoryPosting() : new InventoryPostingParams();
        }

        public InventoryPosting Get(InventoryPostingParams InventoryPostingParams) { return Load(new InventoryPosting(), InventoryPostingParams.DocumentEntry); }
        public InventoryPostingParams Add(InventoryPosting InventoryPosting) { var p = new InventoryPostingParams(); p.DocumentEntry = Convert.ToInt32(Insert(InventoryPosting)); return p; }
        public void Update(InventoryPosting InventoryPosting) { base.Update(InventoryPosting); }
    }

    public class InventoryCounting : ServiceData
    {
        internal InventoryCounting() : base("InventoryCounting") { }

        public int DocumentEntry { get { return I("DocumentEntry"); } set { Set("DocumentEntry", value); } }
    }

    public class InventoryCountingParams : ServiceData
    {
        internal InventoryCountingParams() : base("InventoryCountingParams") { }

        public int DocumentEntry { get { return I("DocumentEntry"); } set { Set("DocumentEntry", value); } }
    }

    /// <summary>Inventory countings (OINC); Close marks one closed.</summary>
    public class InventoryCountingsService : TableService
    {
        internal InventoryCountingsService(Company company) : base(company, "OINC", "DocumentEntry", true) { }

        public dynamic GetDataInterface(InventoryCountingsServiceDataInterfaces Interface)
        {
            return Interface == InventoryCountingsServiceDataInterfaces.icsInventoryCounting ? (object)new InventoryCounting() : new InventoryCountingParams();
        }

        public InventoryCounting Get(InventoryCountingParams InventoryCountingParams) { return Load(new InventoryCounting(), InventoryCountingParams.DocumentEntry); }
        public InventoryCountingParams Add(InventoryCounting InventoryCounting) { var p = new InventoryCountingParams(); p.DocumentEntry = Convert.ToInt32(Insert(InventoryCounting)); return p; }
        public void Update(InventoryCounting InventoryCounting) { base.Update(InventoryCounting); }

        public void Close(InventoryCountingParams InventoryCountingParams)
        {
            InventoryCounting counting = Get(InventoryCountingParams);
            counting.Set("DocumentStatus", "cdsClosed");
            base.Update(counting);
        }
    }

    public class LandedCost : ServiceData
    {
        internal LandedCost() : base("LandedCost") { }

        public int LandedCostNumber { get { return I("LandedCostNumber"); } set { Set("LandedCostNumber", value); } }
    }

    public class LandedCostParams : ServiceData
    {
        internal LandedCostParams() : base("LandedCostParams") { }

        public int LandedCostNumber { get { return I("LandedCostNumber"); } set { Set("LandedCostNumber", value); } }
    }

    /// <summary>Landed costs (OIPF).</summary>
    public class LandedCostsService : TableService
    {
        internal LandedCostsService(Company company) : base(company, "OIPF", "LandedCostNumber", true) { }

        public dynamic GetDataInterface(LandedCostsServiceDataInterfaces Interface)
        {
            return Interface == LandedCostsServiceDataInterfaces.lcsLandedCost ? (object)new LandedCost() : new LandedCostParams();
        }

        public LandedCost GetLandedCost(LandedCostParams LandedCostParams) { return Load(new LandedCost(), LandedCostParams.LandedCostNumber); }
        public LandedCostParams AddLandedCost(LandedCost LandedCost) { var p = new LandedCostParams(); p.LandedCostNumber = Convert.ToInt32(Insert(LandedCost)); return p; }
        public void UpdateLandedCost(LandedCost LandedCost) { Update(LandedCost); }
    }

    public class UnitOfMeasurement : ServiceData
    {
        internal UnitOfMeasurement() : base("UnitOfMeasurement") { }

        public int AbsEntry { get { return I("AbsEntry"); } set { Set("AbsEntry", value); } }
    }

    public class UnitOfMeasurementParams : ServiceData
    {
        internal UnitOfMeasurementParams() : base("UnitOfMeasurementParams") { }

        public int AbsEntry { get { return I("AbsEntry"); } set { Set("AbsEntry", value); } }
    }

    /// <summary>Units of measure (OUOM).</summary>
    public class UnitOfMeasurementsService : TableService
    {
        internal UnitOfMeasurementsService(Company company) : base(company, "OUOM", "AbsEntry", true) { }

        public dynamic GetDataInterface(UnitOfMeasurementsServiceDataInterfaces Interface)
        {
            return Interface == UnitOfMeasurementsServiceDataInterfaces.uomsUnitOfMeasurement ? (object)new UnitOfMeasurement() : new UnitOfMeasurementParams();
        }

        public UnitOfMeasurement Get(UnitOfMeasurementParams UnitOfMeasurementParams) { return Load(new UnitOfMeasurement(), UnitOfMeasurementParams.AbsEntry); }
        public UnitOfMeasurementParams Add(UnitOfMeasurement UnitOfMeasurement) { var p = new UnitOfMeasurementParams(); p.AbsEntry = Convert.ToInt32(Insert(UnitOfMeasurement)); return p; }
        public void Update(UnitOfMeasurement UnitOfMeasurement) { base.Update(UnitOfMeasurement); }
        public void Delete(UnitOfMeasurementParams UnitOfMeasurementParams) { base.Delete(UnitOfMeasurementParams.AbsEntry); }
    }

    public class UnitOfMeasurementGroup : ServiceData
    {
        internal UnitOfMeasurementGroup() : base("UnitOfMeasurementGroup") { }

        public int AbsEntry { get { return I("AbsEntry"); } set { Set("AbsEntry", value); } }
    }

    public class UnitOfMeasurementGroupParams : ServiceData
    {
        internal UnitOfMeasurementGroupParams() : base("UnitOfMeasurementGroupParams") { }

        public int AbsEntry { get { return I("AbsEntry"); } set { Set("AbsEntry", value); } }
    }

    /// <summary>Unit of measure groups (OUGP).</summary>
    public class UnitOfMeasurementGroupsService : TableService
    {
        internal UnitOfMeasurementGroupsService(Company company) : base(company, "OUGP", "AbsEntry", true) { }

        public dynamic GetDataInterface(UnitOfMeasurementGroupsServiceDataInterfaces Interface)
        {
            return Interface == UnitOfMeasurementGroupsServiceDataInterfaces.uomgsUnitOfMeasurementGroup ? (object)new UnitOfMeasurementGroup() : new UnitOfMeasurementGroupParams();
        }

        public UnitOfMeasurementGroup Get(UnitOfMeasurementGroupParams UnitOfMeasurementGroupParams) { return Load(new UnitOfMeasurementGroup(), UnitOfMeasurementGroupParams.AbsEntry); }
        public UnitOfMeasurementGroupParams Add(UnitOfMeasurementGroup UnitOfMeasurementGroup) { var p = new UnitOfMeasurementGroupParams(); p.AbsEntry = Convert.ToInt32(Insert(UnitOfMeasurementGroup)); return p; }
        public void Update(UnitOfMeasurementGroup UnitOfMeasurementGroup) { base.Update(UnitOfMeasurementGroup); }
        public void Delete(UnitOfMeasurementGroupParams UnitOfMeasurementGroupParams) { base.Delete(UnitOfMeasurementGroupParams.AbsEntry); }
    }

    public class BatchNumberDetail : ServiceData
    {
        internal BatchNumberDetail() : base("BatchNumberDetail") { }

        public int DocEntry { get { return I("DocEntry"); } set { Set("DocEntry", value); } }
    }

    public class BatchNumberDetailParams : ServiceData
    {
        internal BatchNumberDetailParams() : base("BatchNumberDetailParams") { }

        public int DocEntry { get { return I("DocEntry"); } set { Set("DocEntry", value); } }
    }

    /// <summary>Batch number details (OBTN).</summary>
    public class BatchNumberDetailsService : TableService
    {
        internal BatchNumberDetailsService(Company company) : base(company, "OBTN", "DocEntry", true) { }

        public dynamic GetDataInterface(BatchNumberDetailsServiceDataInterfaces Interface)
        {
            return Interface == BatchNumberDetailsServiceDataInterfaces.bndsBatchNumberDetail ? (object)new BatchNumberDetail() : new BatchNumberDetailParams();
        }

        public BatchNumberDetail Get(BatchNumberDetailParams BatchNumberDetailParams) { return Load(new BatchNumberDetail(), BatchNumberDetailParams.DocEntry); }
        public void Update(BatchNumberDetail BatchNumberDetail) { base.Update(BatchNumberDetail); }
    }

    public class PM_TimeSheetData : ServiceData
    {
        internal PM_TimeSheetData() : base("PM_TimeSheetData") { }

        public int AbsEntry { get { return I("AbsEntry"); } set { Set("AbsEntry", value); } }
    }

    public class PM_TimeSheetParams : ServiceData
    {
        internal PM_TimeSheetParams() : base("PM_TimeSheetParams") { }

        public int AbsEntry { get { return I("AbsEntry"); } set { Set("AbsEntry", value); } }
    }

    /// <summary>Project management time sheets (OTSH).</summary>
    public class ProjectManagementTimeSheetService : TableService
    {
        internal ProjectManagementTimeSheetService(Company company) : base(company, "OTSH", "AbsEntry", true) { }

        public dynamic GetDataInterface(ProjectManagementTimeSheetServiceDataInterfaces Interface)
        {
            return Interface == ProjectManagementTimeSheetServiceDataInterfaces.pmtssPM_TimeSheetData ? (object)new PM_TimeSheetData() : new PM_TimeSheetParams();
        }

        public PM_TimeSheetData GetTimeSheet(PM_TimeSheetParams PM_TimeSheetParams) { return Load(new PM_TimeSheetData(), PM_TimeSheetParams.AbsEntry); }
        public PM_TimeSheetParams AddTimeSheet(PM_TimeSheetData PM_TimeSheetData) { var p = new PM_TimeSheetParams(); p.AbsEntry = Convert.ToInt32(Insert(PM_TimeSheetData)); return p; }
        public void UpdateTimeSheet(PM_TimeSheetData PM_TimeSheetData) { Update(PM_TimeSheetData); }
        public void DeleteTimeSheet(PM_TimeSheetParams PM_TimeSheetParams) { Delete(PM_TimeSheetParams.AbsEntry); }
    }

    public class Message : ServiceData
    {
        internal Message() : base("Message") { }
    }

    public class MessageHeader : ServiceData
    {
        internal MessageHeader() : base("MessageHeader") { }

        public int Code { get { return I("Code"); } set { Set("Code", value); } }
    }

    public class MessageHeaders : IEnumerable
    {
        internal readonly List<MessageHeader> Items = new List<MessageHeader>();

        public int Count
        {
            get { return Items.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        public string ToXMLString()
        {
            return "<?xml version=\"1.0\" encoding=\"UTF-16\"?><MessageHeaders>" + string.Concat(Items.Select(h => h.ToXMLString().Substring(h.ToXMLString().IndexOf("?>") + 2))) + "</MessageHeaders>";
        }
    }

    /// <summary>
    /// Internal messages (OALR): a message sent is stored with its sender (the company's user) and
    /// its recipients (RecipientCollection/Recipient/UserCode); the inbox holds the messages to the
    /// user, the sent messages those from the user, the outbox those not yet sent (Status O).
    /// </summary>
    public class MessagesService : TableService
    {
        internal MessagesService(Company company) : base(company, "OALR", "Code", true) { }

        public object GetDataInterface(MessagesServiceDataInterfaces Interface)
        {
            if (Interface == MessagesServiceDataInterfaces.msdiMessage)
            {
                return new Message();
            }
            throw new COMException("The stand-in does not give " + Interface + ".", -1);
        }

        public MessageHeader SendMessage(Message Message)
        {
            Message.Set("UserSign", Company.UserName);
            Message.Set("Status", "S");
            var header = new MessageHeader();
            header.Code = Convert.ToInt32(Insert(Message));
            return header;
        }

        public Message GetMessage(MessageHeader MessageHeader)
        {
            return Load(new Message(), MessageHeader.Code);
        }

        public MessageHeaders GetInbox()
        {
            return Headers(m => m.Child("RecipientCollection").Items.Any(r => r.S("UserCode").Equals(Company.UserName, StringComparison.OrdinalIgnoreCase)));
        }

        public MessageHeaders GetOutbox()
        {
            return Headers(m => m.S("UserSign") == Company.UserName && m.S("Status") == "O");
        }

        public MessageHeaders GetSentMessages()
        {
            return Headers(m => m.S("UserSign") == Company.UserName && m.S("Status") == "S");
        }

        private MessageHeaders Headers(Func<Message, bool> wanted)
        {
            var headers = new MessageHeaders();
            var rs = new Recordset(Company);
            if (Company.TableExists("OALR"))
            {
                rs.DoQuery("SELECT \"Code\" FROM \"OALR\" ORDER BY \"Code\"");
            }
            for (; !rs.EoF; rs.MoveNext())
            {
                Message message = Load(new Message(), rs.Fields.Item(0).Value);
                if (wanted(message))
                {
                    var header = new MessageHeader();
                    header.Code = message.I("Code");
                    header.Set("Subject", message.S("Subject"));
                    header.Set("UserSign", message.S("UserSign"));
                    headers.Items.Add(header);
                }
            }
            return headers;
        }
    }

    public class AlertManagement : ServiceData
    {
        internal AlertManagement() : base("AlertManagement") { }

        public string Name { get { return S("Name"); } set { Set("Name", value); } }
        public int QueryID { get { return I("QueryID"); } set { Set("QueryID", value); } }
        public BoYesNoEnum Active { get { return YN("Active"); } set { Set("Active", value); } }
        public AlertManagementPriorityEnum Priority { get { return (AlertManagementPriorityEnum)I("Priority"); } set { Set("Priority", value); } }
        public int FrequencyInterval { get { return I("FrequencyInterval"); } set { Set("FrequencyInterval", value); } }
        public AlertManagementFrequencyType FrequencyType { get { return (AlertManagementFrequencyType)I("FrequencyType"); } set { Set("FrequencyType", value); } }
    }

    public class AlertManagementParams : ServiceData
    {
        internal AlertManagementParams() : base("AlertManagementParams") { }

        public int Code { get { return I("Code"); } set { Set("Code", value); } }
    }

    /// <summary>Alerts (OALT).</summary>
    public class AlertManagementService : TableService
    {
        internal AlertManagementService(Company company) : base(company, "OALT", "Code", true) { }

        public object GetDataInterface(AlertManagementServiceDataInterfaces Interface)
        {
            return Interface == AlertManagementServiceDataInterfaces.atsdiAlertManagement ? (object)new AlertManagement() : new AlertManagementParams();
        }

        public AlertManagementParams AddAlertManagement(AlertManagement pIAlertManagement)
        {
            var p = new AlertManagementParams();
            p.Code = Convert.ToInt32(Insert(pIAlertManagement));
            return p;
        }
    }
}
