namespace CylaLia.ProcessForce.Database.Authorizations
{
    // The IDs of the permission tree's group entries, which the first commit does not give: each is
    // the parent ID that the tables' own authorization entries name for that group. The
    // Production group is named by no other code; its ID only has to be its own.
    partial class Authorizations
    {
        private const string PROCESS_FORCE_MAIN_PERMISSION_ID = "CT_ProcessForce";
        private const string PROCESS_FORCE_MAIN_PERMISSION_NAME = "Process Force";
        private const string PROCESS_FORCE_SETUP_PERMISSION_ID = "DORBEFEN_SETUP";
        private const string PROCESS_FORCE_SETUP_PRODUCTION_PERMISSION_ID = "DORBEFEN_PSET";
        private const string PROCESS_FORCE_SETUP_ITEMDETAILS_PERMISSION_ID = "DORBEFEN_IDSET";
        private const string PROCESS_FORCE_SETUP_COMPLAINTS_PERMISSION_ID = "DORBEFEN_CMSET";
        private const string PROCESS_FORCE_SETUP_VEHICLEINSPECTION_PERMISSION_ID = "DORBEFEN_VHSET";
        private const string PROCESS_FORCE_SETUP_INGREDIENTS_PERMISSION_ID = "DORBEFEN_IGSET";
        private const string PROCESS_FORCE_SETUP_QC_PERMISSION_ID = "DORBEFEN_QCSET";
        private const string PROCESS_FORCE_SETUP_PM_PERMISSION_ID = "DORBEFEN_PMSET";
        private const string PROCESS_FORCE_PURCHASING_PERMISSION_ID = "DORBEFEN_PRCHS";
        private const string PROCESS_FORCE_BUSINESSPARTNERS_PERMISSION_ID = "DORBEFEN_BPH";
        private const string PROCESS_FORCE_STOCKMANAGMENT_PERMISSION_ID = "DORBEFEN_STOCKM";
        private const string PROCESS_FORCE_INGREDIENTS_PERMISSION_ID = "DORBEFEN_INGRDS";
        private const string PROCESS_FORCE_PRODUCTION_PERMISSION_ID = "DORBEFEN_PRODUCTION";
        private const string PROCESS_FORCE_ROUTINGS_PERMISSION_ID = "DORBEFEN_RTGS";
        private const string PROCESS_FORCE_BILLOFM_PERMISSION_ID = "DORBEFEN_BOMS";
        private const string PROCESS_FORCE_MANORDS_PERMISSION_ID = "DORBEFEN_MORSS";
        private const string PROCESS_FORCE_INVENTORY_PERMISSION_ID = "DORBEFEN_INVTR";
        private const string PROCESS_FORCE_TECNOLOGY_PERMISSION_ID = "DORBEFEN_TECHN";
        private const string PROCESS_FORCE_COSTING_PERMISSION_ID = "DORBEFEN_COSTG";
        private const string PROCESS_FORCE_QUALITYCONROL_PERMISSION_ID = "DORBEFEN_QCONTR";
        private const string PROCESS_FORCE_COMPLAINTS_PERMISSION_ID = "DORBEFEN_COMPL";
        private const string PROCESS_FORCE_PLANTMAINTENANCE_PERMISSION_ID = "DORBEFEN_PMAINT";
    }
}
