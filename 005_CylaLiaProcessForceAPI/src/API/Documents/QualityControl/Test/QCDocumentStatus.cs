namespace CylaLia.ProcessForce.API.Documents.QualityControl.Test
{
    // Written from its caller: the QC test screen's choose-from-list handler (QualityControlTestEventHandler.ChooseFromList),
    // which stamps the created date while the test is new. The status codes are the QC documents' own
    // (CR created, as the pool's screen gives a new pool).
    public static class QCDocumentStatus
    {
        public const string qcdsNew = "CR";
    }

    /// <summary>
    /// A line's result status as it is stored: the general settings' default property test status and the
    /// lines' U_PassFail hold the same one-letter codes (T to be determined, their default), so it passes as given.
    /// </summary>
    public static class QCPassFailConverter
    {
        public static string Convert(string status)
        {
            return status ?? string.Empty;
        }
    }
}
