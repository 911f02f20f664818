using System.Collections.Generic;
using CylaLia.Core.Connection;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    internal partial class ManufacturingOrderEventHandler
    {
        // As the first commit's repeat piece (ManufacturingOrderEventHandler.cs) and .33 have them;
        // the built piece .16 reads them. They go when .33/.34 are built.

        /// <summary>The order form whose resource grid the column positions are read from.</summary>
        static string formUid = string.Empty;

        static Dictionary<string, int> _resourceColumnsIndexes = null;

        /// <summary>
        /// Built on first read from the grid "OprRscGrd" on the form formUid. If that lookup
        /// throws, the error is swallowed and null is returned, so the next read tries again.
        /// </summary>
        public static Dictionary<string, int> ResourceColumnsIndexes
        {
            get
            {
                if (_resourceColumnsIndexes == null)
                {
                    try
                    {
                        Form oForm = ConnectionHolder.Application.Forms.Item(formUid);
                        _resourceColumnsIndexes = GetGridColumnPositions(oForm.Items.Item("OprRscGrd").Specific);
                    }
                    catch { }
                }
                return _resourceColumnsIndexes;
            }
        }
    }
}
