/*
 * Contracts for indexed documents: a key and timestamp, plus tags and field values for dynamic
 * documents.
 */
using System.Collections.Generic;

namespace B1SearchEngine.Models.Interfaces
{
    public interface IIndexable
    {
        string Key { get; set; }

        long B1TimeStamp { get; set; }

    }

    public interface IDynamicIndexable : IIndexable
    {
        string Tags { get; set; }

        IDictionary<string, string> IndexFields { get; }
    }
}
