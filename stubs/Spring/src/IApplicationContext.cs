// Stand-in for Spring.NET (Spring.Core), written from its callers in 042_melreTro and 043_melriNex.
using Spring.Objects.Factory;

namespace Spring.Context
{
    public interface IApplicationContext : IObjectFactory
    {
    }
}
