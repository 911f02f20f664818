using System;

namespace CylaLia.ProcessForce.API.Core
{
    /// <summary>Names the ActionType values that the factory answers with the class carrying it.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class UDOActionAttribute : Attribute
    {
        public UDOActionAttribute(params ActionType[] actionTypes)
        {
            ActionTypes = actionTypes;
        }

        public ActionType[] ActionTypes { get; private set; }
    }
}
