// Stand-in for PostSharp (no weaving): the base of the multicast attributes, with the multicast
// properties the add-on's attributes set. They are kept as given; nothing applies them.
using System;

namespace PostSharp.Extensibility
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    public abstract partial class MulticastAttribute : Attribute
    {
        public bool AttributeExclude { get; set; }

        public int AttributePriority { get; set; }

        public string AttributeTargetTypes { get; set; }

        public MulticastAttributes AttributeTargetTypeAttributes { get; set; }

        public MulticastAttributes AttributeTargetMemberAttributes { get; set; }
    }
}
