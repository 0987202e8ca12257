// Stand-in for Spring.NET written for this project (Spring.NET is not served here): the errors the
// container throws. The names follow Spring.NET's, the messages say what went wrong and where.
using System;

namespace Spring.Objects.Factory
{
    /// <summary>Base of every error the container throws.</summary>
    [Serializable]
    public class ObjectsException : Exception
    {
        public ObjectsException(string message, Exception inner = null) : base(message, inner) { }
    }

    /// <summary>GetObject was asked for a name that no definition has.</summary>
    [Serializable]
    public class NoSuchObjectDefinitionException : ObjectsException
    {
        public NoSuchObjectDefinitionException(string message) : base(message) { }
    }

    /// <summary>Creating, wiring or initialising an object failed; InnerException holds the cause.</summary>
    [Serializable]
    public class ObjectCreationException : ObjectsException
    {
        public ObjectCreationException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>An object definition file could not be found, read or understood.</summary>
    [Serializable]
    public class ObjectDefinitionStoreException : ObjectsException
    {
        public ObjectDefinitionStoreException(string message, Exception inner = null) : base(message, inner) { }
    }
}
