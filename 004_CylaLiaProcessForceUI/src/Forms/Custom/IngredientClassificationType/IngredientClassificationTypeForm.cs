/*
 * Prepares and shows the form bound by the LoadForm attribute. InitializeForm freezes the form,
 * reports any failure to both the status bar and the error log, and always unfreezes and shows it.
 * The nested Controls, DataSources, ChooseFromLists and ContextMenuItems classes declare nothing
 * beyond a parameterless constructor.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.IngredientClassificationType
{
    /// <summary>
    /// Binds this initializer to "DORBEFEN_IgdClTp"; the XML path sits under Ingredients although the
    /// namespace does not.
    /// </summary>
    [LoadForm("DORBEFEN_IgdClTp",
        "UI/Forms/Custom/Ingredients/IngredientClassificationType/DORBEFEN_IngredientClassificationTypeForm.xml",
        new[] { "DORBEFEN_IDTCTE" },
        RequiredLicenceType.Small_Medium_Enterprise,
        RequiredLicenceType.Small_Medium_Begin
    )]
    internal class IngredientClassificationTypeForm : AbstractFormInitializer
    {
        #region Constructor

        public IngredientClassificationTypeForm(Application application) : base(application)
        {
        }

        #endregion

        #region Methods

        // Freeze and unfreeze wrap no other work here. The finally block makes the form visible
        // whether or not freezing failed.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception e)
            {
                // The error goes to the status bar, under the
                // "DORBEFEN_ProcessForceForm_FormInitError" message key with the exception text.
                // It also goes to RegisterError with the exception attached.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                // Set last, so the form appears only after it is unfrozen.
                form.Visible = true;
            }
        }

        #endregion

        #region Controls

        // Declares no control members, only its constructor.
        public class Controls
        {
            #region Constructor

            public Controls()
            {
            }

            #endregion
        }

        #endregion

        #region Data Sources

        // Groups the DataTables, DbDataSources and UserDataSources classes, each of which, like
        // this one, has only an empty constructor.
        public class DataSources
        {

            #region Constructor

            public DataSources()
            {
            }

            #endregion

            public class DataTables
            {


                #region Constructor

                public DataTables()
                {
                }

                #endregion

            }

            public class DbDataSources
            {

                #region Constructor

                public DbDataSources()
                {
                }

                #endregion

            }

            public class UserDataSources
            {

                #region Constructor

                public UserDataSources()
                {
                }

                #endregion

            }

        }

        #endregion

        #region Choose From Lists

        public class ChooseFromLists
        {


            #region Constructor

            public ChooseFromLists()
            {
            }

            #endregion

        }

        #endregion
        #region Context Menu Items

        public class ContextMenuItems
        {

            #region Constructor

            public ContextMenuItems()
            {
            }

            #endregion

        }

        #endregion

    }
}
