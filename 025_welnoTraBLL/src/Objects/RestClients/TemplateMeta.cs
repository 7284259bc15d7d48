/*
 * Data shapes read from the template metadata service: a template's file, context and display
 * name, plus a description of each field. A field has a data type and, optionally, a list of
 * allowed values.
 */
namespace welnoTra.BLL.Objects.RestClients
{
    
    public class TemplateMeta
    {
        public string FileName { get; set; }
        public string TemplateContext { get; set; }
        public string FriendlyName { get; set; }
        public TemplateFieldMeta[] TemplateFieldMeta { get; set; }
    }

    public class TemplateFieldMeta
    {
        public string FieldName { get; set; }
        public string DisplayName { get; set; }
        /// <summary>
        /// Required is kept as text, so its value is whatever string the service sends.
        /// </summary>
        public string Required { get; set; }
        public TemplateDataTypes DataType { get; set; }
        public string[] ValidValues { get; set; }
    }
}
