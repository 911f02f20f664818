/*
 * Drives the SAP Business One client to open a form from a menu, put it in find mode and search
 * for the given bin code, returning false when the active form is not of the expected type.
 */
using CylaLia.Core.Connection;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using SAPbouiCOM.Framework;

namespace CylaLia.ProcessForce.Tools.BinAllocations
{
    internal class BinTools
    {
        [Log()]
        public static bool OpenBinMasterData(string binCode)
        {
            try
            {
                ConnectionHolder.Application.Menus.Item("1611").Activate();

                var frm = ConnectionHolder.Application.Forms.ActiveForm;

                // The search runs only if the form now active has the expected type; otherwise
                // nothing is entered and false is returned.
                if (frm.Type != 1470000002)
                    return false;

                try
                {
                    // Freezing holds back redraws while fields change, and the finally block
                    // unfreezes even if setting the value or clicking throws.
                    frm.Freeze(true);
                    frm.Mode = BoFormMode.fm_FIND_MODE;
                    ((EditText)frm.Items.Item("1470000031").Specific).Value = binCode;
                    frm.Items.Item("1470000004").Click(BoCellClickType.ct_Regular);
                }
                finally
                {
                    frm.Freeze(false);
                }

                return true;
            }
            catch (System.Exception)
            {
                // UI errors reach the caller unchanged, so false only means a wrong form type.
                throw;
            }
        }
    }
}
