/*
 * Initializes the ingredient classification type form by freezing it, unfreezing it and showing
 * it. No data is loaded, and the nested name classes declare no members.
 */
#region Using directives

using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Licences;
using SAPbouiCOM;
using Application = SAPbouiCOM.Application;

#endregion Using directives


namespace CylaLia.ProcessForce.UI.Forms.Custom.IngredientClassificationType
{
	/// <summary>
	/// Form type DORBEFEN_IDTCTE, loaded from the Ingredients subfolder although this class sits
	/// outside that namespace.
	/// </summary>
	[LoadForm(@"UI/Forms/Custom/Ingredients/IngredientClassificationType/DORBEFEN_IngredientClassificationTypeForm.xml", new [] {"DORBEFEN_IDTCTE"})]
    internal class IngredientClassificationTypeForm : AbstractFormInitializer
    {
        public IngredientClassificationTypeForm(Application application) : base(application)
        {
        }
        
        // If Freeze(true) throws, the error is shown in the status bar and registered. The finally
        // block still unfreezes and shows the form.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                form.Visible = true;
            }
        }

        // None of these nested classes declare members, so nothing in this form refers to control,
        // list, menu or data source names through them.
        public class Controls
        {
        }

        public class ChooseFromLists
        {
        }

        public class ContextMenuItems
        {
        }

        public class DataSources
        {
            public class DataTables
            {
            }

            public class DbDataSources
            {
            }

            public class UserDataSources
            {
            }
        }
    }
}
