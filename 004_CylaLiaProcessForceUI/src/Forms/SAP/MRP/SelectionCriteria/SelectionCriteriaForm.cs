/*
 * Gives the MRP selection criteria form type "65215" and the UIDs of its OK ("1") and Cancel ("2")
 * buttons.
 */
namespace CylaLia.ProcessForce.UI.Forms.SAP.MRP.SelectionCriteria
{
    class SelectionCriteriaForm
    {
        public const string FormTypeEx = "65215";

        public SelectionCriteriaForm()
        {
        }

        internal class Controls
        {
            public const string OkButton = "1";
            public const string CancelButton = "2";
            public Controls()
            {
            }
        }
    }
}
