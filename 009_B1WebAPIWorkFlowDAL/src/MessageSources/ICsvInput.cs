/*
 * Declares the CSV input's B1ObjectKeyColumn setting as an XML attribute.
 */
using System;
using System.Xml.Serialization;

namespace B1WebAPI.WorkFlow.DAL.MessageSources
{
    public interface ICsvInput
    {
        [XmlAttribute] 
        Int32 B1ObjectKeyColumn { get; set; }
    }
}
