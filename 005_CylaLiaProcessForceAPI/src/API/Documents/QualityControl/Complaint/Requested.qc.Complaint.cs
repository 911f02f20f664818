using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.Complaint
{
    public partial class Complaint
    {
        /// <summary>
        /// Sets which of the status dates the client keeps editable in the OK and update modes from
        /// the status on the form: the date of the status (created CR, started ST, on hold OH,
        /// closed CL) only, as the screen's data handler enables them; an unknown or empty status
        /// changes nothing. The screen's handlers call it after a complaint is shown or made (false)
        /// and when the user picks another status (true): then the dates are also enabled or
        /// disabled at once, since the form stays in its mode.
        /// </summary>
        public static void UpdateAutoManagedAttribute(Form form, bool statusChanged)
        {
            string status = form.DataSources.DBDataSources.Item("@DORBEFEN_OCPL").GetValue("U_Status", 0).Trim();
            string[] statuses = { "CR", "ST", "OH", "CL" };
            string[] dateItems = { "CrdDatTbx", "StrDatTbx", "OnHDatTbx", "CldDatTbx" };
            if (System.Array.IndexOf(statuses, status) < 0)
            {
                return;
            }
            int modes = (int)(BoAutoFormMode.afm_Ok | BoAutoFormMode.afm_Update);
            for (int i = 0; i < statuses.Length; i++)
            {
                bool editable = statuses[i] == status;
                SAPbouiCOM.Item item = form.Items.Item(dateItems[i]);
                item.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, modes,
                    editable ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);
                if (statusChanged)
                {
                    item.Enabled = editable;
                }
            }
        }

        public string DS_BpName { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_BpContactName { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_ItemName { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_OriginatorId { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_OwnerId { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_DocNum { get { return GetFormValue(); } set { SetFormValue(value); } }
    }
}
