/*
 * Initializes the ingredient classification type form by freezing and unfreezing it and then
 * making it visible. If freezing fails, the error is shown in the status bar and registered with
 * the exception handler, and the form is still unfrozen and shown. The nested classes are empty
 * and hold only parameterless constructors.
 */
using System;

using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.IngredientClassificationType;

[LoadForm("DORBEFEN_IgdClTp",
    "UI/Forms/Custom/Ingredients/IngredientClassificationType/DORBEFEN_IngredientClassificationTypeForm.xml",
    new[]
    {
        "DORBEFEN_IDTCTE"
    },
    RequiredLicenceType.ProcessForce,
    RequiredLicenceType.CoreFunctions)]
internal class IngredientClassificationTypeForm : AbstractFormInitializer
{
    public IngredientClassificationTypeForm(Application application) : base(application)
    {
    }

    public override void InitializeForm(Form form)
    {
        try
        {
            form.Freeze(true);
        }
        catch (Exception ex)
        {
            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
            CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
        }
        finally
        {
            // The finally block runs even after the catch, so the form is unfrozen and made
            // visible whether or not Freeze(true) succeeded.
            form.Freeze(false);
            form.Visible = true;
        }
    }

    public class Controls
    {
        public Controls()
        {
        }
    }

    public class DataSources
    {
        public DataSources()
        {
        }

        public class DataTables
        {
            public DataTables()
            {
            }
        }

        public class DbDataSources
        {
            public DbDataSources()
            {
            }
        }

        public class UserDataSources
        {
            public UserDataSources()
            {
            }
        }
    }

    public class ChooseFromLists
    {
        public ChooseFromLists()
        {
        }
    }

    public class ContextMenuItems
    {
        public ContextMenuItems()
        {
        }
    }
}
