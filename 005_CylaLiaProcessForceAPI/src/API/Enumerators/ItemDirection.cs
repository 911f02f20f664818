namespace CylaLia.ProcessForce.API.Enumerators
{
    /// <summary>Direction of an operation input/output row (U_Direction: I or O).</summary>
    public enum ItemDirection
    {
        [DatabaseValue("I")]
        Input,
        [DatabaseValue("O")]
        Output,
        // The short names the operation binding screens use for the same two values.
        [DatabaseValue("I")]
        In = Input,
        [DatabaseValue("O")]
        Out = Output,
        // The names the bill of materials technology screen's context menu uses.
        [DatabaseValue("I")]
        idInput = Input,
        [DatabaseValue("O")]
        idOutput = Output,
        // The letters the manufacturing order's context menu initializer uses.
        [DatabaseValue("I")]
        I = Input,
        [DatabaseValue("O")]
        O = Output,
    }
}
