namespace CylaLia.ProcessForce.API.Enumerators
{
    /// <summary>
    /// How the app engine's forms open (U_AEFormOpnMode of @DORBEFEN_CONFIG), written from its callers
    /// (the maintainable item's context menu). Only the default F (the client's form) is known; the
    /// other modes are read by their names.
    /// </summary>
    public enum AEFormOpeningMode
    {
        [DatabaseValue("F")]
        SAPForm,
        WebForm,
        SAPAndWebForm,
    }
}
