/*
 * Holds the form type "998" of a settings form and the ID "234000004" of its template combo box;
 * it declares no methods.
 */
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database.Queries;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.XML;
using CylaLia.ProcessForce.API.DataAccess;
using CylaLia.ProcessForce.API.DataClasses.CustomData;
using CylaLia.ProcessForce.API.DataClasses;
using CylaLia.ProcessForce.API.Documents.MachineTimeNotification;
using CylaLia.ProcessForce.API.Caching;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.Tools.Exceptions;
using CylaLia.ProcessForce.Tools.Helpers;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.SAP.ProductionOrder;
using CylaLia.ProcessForce.Tools.DataLayers;

namespace CylaLia.ProcessForce.UI.Forms.SAP.FormSettings
{
    class FormSettings
    {
        public const string FormTypeEx = "998";
        /// <summary>
        /// This nested class only groups the item ID, so callers write
        /// FormSettings.Controls.TemlateComoBox.
        /// </summary>
        internal class Controls
        {
            public const string TemlateComoBox = "234000004";
        }
    }
}
