// Stand-in for Spring.NET written for this project (Spring.NET is not served here): the application
// context interfaces that the project's classes call or implement.
using System;
using Spring.Objects.Factory;

namespace Spring.Context
{
    /// <summary>
    /// An object factory built from object definition files. Disposing it disposes the singletons it created
    /// (in reverse order of creation).
    /// </summary>
    public interface IApplicationContext : IObjectFactory, IDisposable
    {
    }

    /// <summary>An object that wants the context that creates it; set after its properties.</summary>
    public interface IApplicationContextAware
    {
        IApplicationContext ApplicationContext { set; }
    }
}
