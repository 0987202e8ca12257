// Stand-in for Spring.NET written for this project (Spring.NET is not served here): the object-factory
// interfaces that the project's classes call or implement.
namespace Spring.Objects.Factory
{
    /// <summary>Hands out the objects defined in object definition files, by name.</summary>
    public interface IObjectFactory
    {
        /// <summary>
        /// Returns the object defined under <paramref name="name"/>: the one shared instance of a singleton
        /// definition, or a new instance of a prototype definition.
        /// </summary>
        /// <exception cref="NoSuchObjectDefinitionException">No object of that name is defined.</exception>
        /// <exception cref="ObjectCreationException">The object could not be created.</exception>
        object GetObject(string name);

        /// <summary>True when an object of that name is defined.</summary>
        bool ContainsObject(string name);
    }

    /// <summary>An object that wants the factory that creates it; set after its properties.</summary>
    public interface IObjectFactoryAware
    {
        IObjectFactory ObjectFactory { set; }
    }

    /// <summary>An object that is called once all its properties are set (after the *Aware callbacks).</summary>
    public interface IInitializingObject
    {
        void AfterPropertiesSet();
    }
}
