// Stand-in for Spring.NET (Spring.Core), written from its callers in 042_melreTro and 043_melriNex.
namespace Spring.Objects.Factory
{
    /// <summary>
    /// Hands out the objects defined in the context by id.
    /// </summary>
    public interface IObjectFactory
    {
        object GetObject(string name);
    }
}
