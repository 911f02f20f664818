/// <summary>
/// Three bin management kinds with explicit values; Batches is 0, so an unset value reads Batches,
/// not None.
/// </summary>
internal enum BinManageType
{
    Batches = 0,
    Serials = 1,
    None = 2
}
