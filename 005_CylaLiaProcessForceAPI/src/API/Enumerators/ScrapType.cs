namespace CylaLia.ProcessForce.API.Enumerators
{
    /// <summary>
    /// Type of a scrap line of a bill of materials (U_Type of DORBEFEN_BOM4): usable ('U') or
    /// technological ('T'), the codes the scrap type upgrade action writes.
    /// </summary>
    public enum ScrapType
    {
        [DatabaseValue("U")]
        Usable,
        [DatabaseValue("T")]
        Technological,
    }
}
