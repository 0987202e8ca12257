/*
 * Declares a named store that checks, reads and writes values for variables, looked up by their
 * specification; Write returns a Boolean.
 */
using System;

namespace Evtenia.Management
{
    public interface ISystemVariableStore
    {
        SystemVariableStoreName Name { get; }

        Boolean Exists(ISystemVariableSpecification variable);
        Object Read(ISystemVariableSpecification variable);
        Boolean Write(ISystemVariableSpecification variable, Object value);
    }
}
