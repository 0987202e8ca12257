// Stand-in for Spring.NET written for this project (Spring.NET is not served here): the errors the
// container throws. The names follow Spring.NET's, the messages say what went wrong and where.
using System;

namespace Spring.Objects.Factory
{
    /// <summary>Base of every error the container throws.</summary>
    [Serializable]
    public class ObjectsException : Exception
    {
        public ObjectsException(string message) : base(message) { }
        public ObjectsException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>GetObject was asked for a name that no definition (or alias) has.</summary>
    [Serializable]
    public class NoSuchObjectDefinitionException : ObjectsException
    {
        public NoSuchObjectDefinitionException(string objectName, string message)
            : base(message)
        {
            ObjectName = objectName;
        }

        public string ObjectName { get; private set; }
    }

    /// <summary>Creating, wiring or initialising an object failed; InnerException holds the cause.</summary>
    [Serializable]
    public class ObjectCreationException : ObjectsException
    {
        public ObjectCreationException(string objectName, string message, Exception inner)
            : base(message, inner)
        {
            ObjectName = objectName;
        }

        public string ObjectName { get; private set; }
    }

    /// <summary>A singleton was asked for while its own constructor arguments were being made (a cycle
    /// through constructors, which cannot be resolved), or a prototype referred back to itself.</summary>
    [Serializable]
    public class ObjectCurrentlyInCreationException : ObjectsException
    {
        public ObjectCurrentlyInCreationException(string objectName, string message)
            : base(message)
        {
            ObjectName = objectName;
        }

        public string ObjectName { get; private set; }
    }

    /// <summary>An object definition file could not be found, read or understood.</summary>
    [Serializable]
    public class ObjectDefinitionStoreException : ObjectsException
    {
        public ObjectDefinitionStoreException(string message) : base(message) { }
        public ObjectDefinitionStoreException(string message, Exception inner) : base(message, inner) { }
    }
}
