/*
 * Initializes the costs comparison form. While the form is frozen, it creates a costs comparison
 * document through UdoFactoryClass and hands it, together with the form, to
 * UDFInitializator.InitializeUserFields. A failure is reported through ExceptionHandler, and the
 * form is shown and unfrozen in every case.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI.Tools;
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using RequiredLicenceType = CylaLia.Core.License.RequiredLicenceType;
using CylaLia.Core.Exceptions;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostsComparison
{
    /// <summary>
    /// The second licence argument combines two flags with a bitwise OR, and one of them is the
    /// same flag given as the first argument.
    /// </summary>
    [LoadForm("DORBEFEN_CostsComp", @"UI/Forms/Custom/Costing/CostsComparison/CostsComparisonForm.xml", new string[]{"DORBEFEN_OCMP"}, RequiredLicenceType.ProcessForceProdTreeSessions, RequiredLicenceType.ProcessForceProductionOrder | RequiredLicenceType.ProcessForceProdTreeSessions)]
    class CostsComparisonForm : AbstractFormInitializer
    {
        public CostsComparisonForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // The document is created with an empty first argument and cast with as, so a
                // result of any other type is passed on as null. The form goes in by ref, so
                // InitializeUserFields can replace the reference that the finally block later
                // shows and unfreezes.
                UDFInitializator.InitializeUserFields(UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.CostsComparison) as API.Documents.Costing.CostsComparison.ICostsComparison, ref form);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // This runs in finally, so the form becomes visible and unfrozen even when
                // document creation or field initialization throws.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
            internal class BatchSizes
            {
                internal class Columns
                {
                }
            }
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
            }
        }

        internal class ChooseFromLists
        {
        }

        internal class ContextMenu
        {
        }
    }
}
