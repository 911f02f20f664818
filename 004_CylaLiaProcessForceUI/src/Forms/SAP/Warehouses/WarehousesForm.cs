/*
 * Holds the warehouses form type "62", named ids for the lead-time labels and edit boxes, and
 * numeric ids for the location controls.
 */
namespace CylaLia.ProcessForce.UI.Forms.SAP.Warehouses
{
  class WarehousesForm
  {

    public struct Controls
    {
      public const string InternalLeadTime_label = "iLeadTimL";
      public const string InternalLeadTime_editBox = "iLeadTimE";
      public const string ReceiveLeadTime_label = "rLeadTimL";
      public const string ReceiveLeadTime_editBox = "rLeadTimE";
    }

    /// <summary>
    /// These ids are numeric strings, while the ids in Controls are named strings.
    /// </summary>
    internal struct SAPControls
    {
      public const string Location_label = "42";
      public const string Location_comboBox = "41";
    }

    public const string FormType = "62";
  }
}
