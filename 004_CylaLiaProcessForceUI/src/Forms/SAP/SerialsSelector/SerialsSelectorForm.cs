/*
 * Holds control and column identifiers for the form with FormTypeEx "21", used to find its buttons
 * and its created-serial-numbers matrix.
 */
using CylaLia.ProcessForce.Tools.Enums;

namespace CylaLia.ProcessForce.UI.Forms.SAP.SerialsSelector
{
  class SerialsSelectorForm
  {
    public const string FormTypeEx = "21";

    internal class Controls
    {
      public const string OkButton = "1";
      public const string CancelButton = "2";

      internal class DocumentsMatrix
      {
        public const string Uid = "43";
      }
      internal class CreatedSerialNumbersMatrix
      {
        public const string Uid = "3";
        internal class Columns
        {
          public const string MnfSerial = "1";
          public const string DistNumber = "54";
          public const string LotNumber = "53";
          /// <summary>
          /// The revision columns use identifiers with a "U_" prefix, unlike the numeric ids of the
          /// other columns.
          /// </summary>
          public const string RevisionCode = "U_Revision";
          public const string RevisionDescription = "U_RevisionDesc";
        }
      }
    }
  }
}
