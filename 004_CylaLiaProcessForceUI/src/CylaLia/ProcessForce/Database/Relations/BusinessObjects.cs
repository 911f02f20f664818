namespace CylaLia.ProcessForce.Database.Relations
{
    /// <summary>The client's screens the add-on extends, by form type.</summary>
    public static class BusinessObjects
    {
        /// <summary>Administration - Company Details.</summary>
        public const string CompanyDetails = "136";
    }
}
