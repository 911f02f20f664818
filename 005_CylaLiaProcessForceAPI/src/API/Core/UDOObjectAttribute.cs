using System;

namespace CylaLia.ProcessForce.API.Core
{
    /// <summary>
    /// Names the ObjectTypes values that the factory answers with an instance of the bean class
    /// carrying it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class UDOObjectAttribute : Attribute
    {
        public UDOObjectAttribute(params ObjectTypes[] objectTypes)
        {
            ObjectTypes = objectTypes;
        }

        public ObjectTypes[] ObjectTypes { get; private set; }
    }
}
