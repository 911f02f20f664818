// The add-on's own logging aspect [extreeme] (its files import it from CylaLia.ProcessForce.UI.PostSharp,
// a namespace not declared here since it would hide PostSharp's own for the code under CylaLia.ProcessForce.UI).
// Like the other logging attributes in this folder it weaves nothing: the marked method runs as written.

using System;

namespace CylaLia.ProcessForce
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Class, AllowMultiple = true)]
    public class extreemeAttribute : Attribute
    {
    }
}
