namespace CylaLia.ProcessForce.API.Configuration
{
    public partial class Configuration
    {
        /// <summary>
        /// The MRP dummy header item of the configuration record (U_MrpHrItemCode, set in the general
        /// settings); empty when none is set.
        /// </summary>
        public static string GetDumbItem(string token)
        {
            return ConfigurationRow.Text(ConfigurationRow.Read(token, "U_MrpHrItemCode"), "U_MrpHrItemCode");
        }
    }
}
