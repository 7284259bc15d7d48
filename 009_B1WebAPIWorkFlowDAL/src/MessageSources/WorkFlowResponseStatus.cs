/*
 * Workflow response outcomes; OK is value zero, so it is the default.
 */
using System.Xml.Serialization;

namespace B1WebAPI.WorkFlow.DAL.MessageSources
{
    public enum WorkFlowResponseStatus
    {
        OK,
        Error,
        NotSet
    }
}
