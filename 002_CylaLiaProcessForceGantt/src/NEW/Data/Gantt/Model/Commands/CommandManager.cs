/*
 * Keeps undo and redo history for IUICommand objects and exposes Undo and Redo as BaseCommand
 * objects that can run only when their stack is non-empty. RegisterCmmand records a command on the
 * undo stack and drops the redo history. Undoing moves a command to the redo stack, and redoing
 * moves it back. Exceptions from a command's Undo or Redo are logged, not rethrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using DlhSoft.Data.ControlsEx;
using CylaLia.ProcessForce.Gantt.ui.Helpers;
using CylaLia.ProcessForce.Gantt.UI.Base;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model.Commands
{
    public class CommandManager : INotifyPropertyChanged
    {

        /// <summary>
        /// The top of each stack is the most recent command, so undo and redo follow last-in,
        /// first-out order.
        /// </summary>
        private Stack<IUICommand> UndoStack = new Stack<IUICommand>();
        private Stack<IUICommand> RedoStack = new Stack<IUICommand>();

        public CommandManager()
        {
            Undo = new BaseCommand(CanUndo, ExecUndo);
            Redo = new BaseCommand(CanRedo, ExecRedo);
        }

        private bool CanUndo(object param)
        {
            return (UndoStack.Count > 0);
        }

        private bool CanRedo(object param)
        {
            return (RedoStack.Count > 0);
        }
        public void Clear()
        {
            UndoStack.Clear();
            RedoStack.Clear();
            
        }
        private void ExecUndo(object parameter)
        {
            try
            {
                // On an empty stack Pop throws InvalidOperationException, which the catch below
                // logs instead of propagating.
                IUICommand cmd = UndoStack.Pop();
                cmd.Undo();
              
                RedoStack.Push(cmd);
            }
            catch (Exception ex)
            {
                ExceptionHanlder.AddErrorToEventLog(ex.Message, ex);
            }
        }

        private void ExecRedo(object parameter)
        {
            try
            {
                IUICommand cmd = RedoStack.Pop();
                cmd.Redo();
               
                UndoStack.Push(cmd);
            }
            catch (Exception ex)
            {
                ExceptionHanlder.AddErrorToEventLog(ex.Message, ex);
            }
        }

        /// <summary>
        /// The manager never runs the command itself; it only records it. Clearing redo history
        /// stops a redo from replaying commands recorded before this new one.
        /// </summary>
        public void RegisterCmmand(IUICommand action)
        {
            UndoStack.Push(action);
            RedoStack.Clear();
        }
        public BaseCommand Undo { get; set; }
        public BaseCommand Redo { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
