/*
 * Each method of this form class hands its work to the business-partner relations form service
 * from PFWrapper<IBPRelFormService>.FormService. The instance method sets up a loaded form. The
 * static helpers let menu and event code do four things: build and remove context menus, find the
 * row a menu event came from, resolve the parent form id, and react when the parent form is
 * activated. Most calls catch exceptions, register them and show them instead of passing them on.
 * GetParentFormId has no handler, and GetRowNumberMenuEvent rethrows after reporting. The class
 * keeps no state of its own.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Utils;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Wizard;
using CylaLia.ProcessForce.BusinessLogic.BusinessPartner;
using CylaLia.ProcessForce.BusinessLogic.General;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.Infrastructure.Services.Concrete.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom.PriceList;
using CylaLia.ProcessForce.UI.Menu;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
using SapFormEvent = SAPbouiCOM.FormEvent;
using System;
using CylaLia.Core.DI.Search;
using CylaLia.Core.Improvements.Commands;
using CylaLia.Core.Logic;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Matrix;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Infrastructure.Interfaces.Forms;
using CylaLia.ProcessForce.UI.DI;
using ChooseFromList = CylaLia.Core.DI.Search.ChooseFromList;
using Form = SAPbouiCOM.Form;
using ItemType = SAPbobsCOM.ItemType;
using ItemTypeValue = SAPbobsCOM.ItemTypeValue;
using Page = CylaLia.Core.UI.Wizard.Page;

namespace CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations
{
    [LoadForm("DORBEFEN_BPRel", @"UI\Forms\Custom\BusinessPartnerRelations\DORBEFEN_BusinessPartnersRelationForm.xml", new[] { "DORBEFEN_BusinessPartnerRel" }, RequiredLicenceType.PLD, RequiredLicenceType.Standard)]
    public class BusinessPartnerRelationsForm : AbstractFormInitializer
    {
        public BusinessPartnerRelationsForm(Application appl) : base(appl)
        {
           
        }

       
        public override void InitializeForm(Form form)
        {
            try
            {
                // A failing service call is caught here, so the error does not escape from form
                // loading; the form stays open without whatever the service would have set up.
                PFWrapper<IBPRelFormService>.FormService.InitelizeForm(form);
            }
            catch (Exception exc)
            {
                // The status bar message comes first so the user sees the failure; registering
                // with the exception object keeps the full details for the error log.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", exc.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
        }
        // With no try/catch here, any exception from the service reaches the caller unchanged.
        public static string GetParentFormId(Form form)
        {
            return PFWrapper<IBPRelFormService>.FormService.GetParentFormId(form);
        }
        
        // This overload targets the context menu of a named matrix. The optional row is passed
        // through as given, and null is not replaced by a default.
        public static void InitContextMenu(string formTypeEx, string matrix, ContextMenuManagerCreation creationManager, int? row = null)
        {
            try
            {
                PFWrapper<IBPRelFormService>.FormService.InitContextMenu(formTypeEx, matrix, creationManager, row);
            }
            catch (Exception e)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
        }

        // This overload has no matrix id, so the service handles the menu at form level.
        public static void InitContextMenu(string formTypeEx, ContextMenuManagerCreation menuItem, int? row = null)
        {
            try
            {
                PFWrapper<IBPRelFormService>.FormService.InitContextMenu(formTypeEx, menuItem, row);
            }
            catch (Exception e)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
        }
        // Removal mirrors the matrix overload of InitContextMenu, so callers should pass the same
        // form type, matrix and row used when the menu was created.
        public static void DisposeContextMenu(string formTypeEx, string matrix, MenuItem menuItem, int? row = null)
        {
            try
            {
                PFWrapper<IBPRelFormService>.FormService.DisposeContextMenu(formTypeEx, matrix, menuItem, row);
            }
            catch (Exception e)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
        }
        public static void DisposeContextMenu(string formTypeEx, MenuItem menuItem, int? row = null)
        {
            try
            {
                PFWrapper<IBPRelFormService>.FormService.DisposeContextMenu(formTypeEx, menuItem, row);
            }
            catch (Exception e)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
        }
        // Unlike its siblings, this method rethrows after reporting because an int result has no
        // fallback value. The bare throw keeps the original stack trace.
        public static int GetRowNumberMenuEvent(PMenuEvent menuEvent)
        {   try
            {
                return PFWrapper<IBPRelFormService>.FormService.GetRowNumberMenuEvent(menuEvent);
            }
            catch (Exception e)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                throw;
            }
        }
        // Errors are displayed and then swallowed, so a failure here does not stop the activation
        // event from being handled.
        public static void OnParentFormActivate(PItemEvent itemEvent)
        {
            try
            {
                PFWrapper<IBPRelFormService>.FormService.OnParentFormActivate(itemEvent);
            }
            catch (Exception e)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
        }
        internal class ChooseFromLists
        {
            
        }
    }
}
