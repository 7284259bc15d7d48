// Stand-in for Spring.NET (Spring.Core), written from its callers in 042_melreTro and 043_melriNex.
namespace Spring.Objects.Factory.Config
{
    /// <summary>
    /// One &lt;object&gt; of the objects section: its type and the &lt;property&gt; values given.
    /// </summary>
    public interface IObjectDefinition
    {
        MutablePropertyValues PropertyValues { get; }
    }
}
