// Stand-in for PostSharp (no weaving): the multicast attribute flags the add-on's [Log(...)] attributes name.
// Nothing reads them; the code runs without aspects.
using System;

namespace PostSharp.Extensibility
{
    [Flags]
    public enum MulticastAttributes
    {
        Default = 0,
        Private = 1 << 0,
        Protected = 1 << 1,
        Internal = 1 << 2,
        Public = 1 << 3,
        Static = 1 << 4,
        Instance = 1 << 5,
        Virtual = 1 << 6,
        InheritedFromInstanceConstructor = 1 << 7,
        NonAbstract = 1 << 8,
        Managed = 1 << 9,
    }
}
