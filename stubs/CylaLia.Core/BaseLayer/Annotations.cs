// Replacement of the maker's framework: the nullness annotations of its base layer, written from their
// callers (004 src/Events/Custom/OperationTimeRecordings/OperationTimeRecordingsEventHandler.ClickValidateAfter.cs marks
// handler parameters with them). Plain markers: nothing reads them.
using System;

namespace CylaLia.BaseLayer.Annotations
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class NotNullAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class CanBeNullAttribute : Attribute { }
}
