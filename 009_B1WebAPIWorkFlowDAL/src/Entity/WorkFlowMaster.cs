namespace B1WebAPI.WorkFlow.DAL.Entity
{
    using System.Collections.Generic;
    using System.IO;
    using B1ServerEnabler;
    using B1ServerEnabler.UOW;
    using B1WebAPI.WorkFlow.DAL.MessageSources;

    /// <summary>
    /// A registered workflow (table zed_WorkFlows): its name and the file, in the workflow
    /// directory, that holds its XML. The service, runner, unit of work and source configurations
    /// it runs with are attached at run time and not stored.
    /// </summary>
    public class WorkFlowMaster
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string FileName { get; set; }

        public welteviaWorkFlowService Service { get; set; }
        public RunnerFactory Runner { get; set; }
        public UnitOfWork UOW { get; set; }
        public string WorkFlowDirectory { get; set; }
        public Dictionary<string, MessageSourceConfig> Configurations { get; set; }

        /// <summary>The workflow XML, read from FileName in WorkFlowDirectory.</summary>
        public string ReturnWorkFlowXML()
        {
            return File.ReadAllText(Path.Combine(WorkFlowDirectory, FileName));
        }
    }
}
