/*
 * Wraps a privacy-level Action for binding. The constructor copies the action's type, procedure
 * name, comments and button name and derives a display Name, and the explicit conversion back to
 * Action rebuilds a model object from those fields. Clone goes through that conversion and the
 * constructor again, so a clone's Name is derived anew rather than copied. Comment joins the
 * comment lines for display and falls back to Name when there are none. UpdateFrom copies
 * comments, Name and ButtonName from another instance and then raises change notifications for the
 * bound properties.
 */
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL;
using Jalsalio.UI.BCWipe.Shared.Utils;
using Jalsalio.UI.MVVM.Model.DAL;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.Utils;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using System;
using System.Collections.Generic;
using Action = Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL.Action;


namespace Jalsalio.UI.BCWipe.Shared.PrivacyGuard.ViewModel
{
    /// <summary>
    /// View model of the BCWipe privacy guard action.
    /// </summary>
    public class ActionViewModel : Jalsalio.UI.MVVM.ViewModel.ViewModelBase, IViewModel
    {
        /// <summary>
        /// Procedure names compared with Function.Name when the constructor derives Name.
        /// </summary>
        public const string ProcedureNameWipeActivity = "WipeActivity";
        public const string ProcedureNameMakeFileList = "makeFileList";
        public const string ProcedureNameDeleteFile = "deleteFile";

        /// <summary>
        /// Text shown in a button when user selects this option.
        /// </summary>
        public string ButtonName { get; set; } = string.Empty;

        /// <summary>
        /// Name of the procedure (called in privacy level definition).
        /// </summary>
        public string ProcedureName { get; set; } = string.Empty;

        /// <summary>
        /// Human-friendly name, to which <see cref="ProcedureName"/> refers to (not root).
        /// </summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Replacing the list raises both Comments and Comment, because Comment is computed from
        /// it; adding to the existing list raises neither.
        /// </summary>
        public List<string> Comments { get => _comments;
            set
            {
                _comments = value;
                RaisePropertyChanged(nameof(Comments));
                RaisePropertyChanged(nameof(Comment));
            }
        }

        /// <summary>
        /// Starts as an empty list so the constructor can add to it directly.
        /// </summary>
        private List<string> _comments { get; set; } = new List<string>();

        public string Comment
        {
            get
            {
                string commentString = string.Empty;
                // A null list counts as no comments.
                if (Comments != null)
                {
                    foreach (string comment in Comments)
                        commentString += comment + Environment.NewLine;
                    // Each line gets a trailing newline. With a CRLF newline, comments "a" and "b"
                    // give "a\r\nb\r\n"; the '\n' trim removes the last '\n' and the '\r' trim the
                    // last '\r', leaving "a\r\nb".
                    if (commentString.Length > 0)
                    {
                        commentString = commentString.Trim('\n');
                        commentString = commentString.Trim('\r');
                    }
                }
                // All comments are gone. Show the action name instead.
                if (commentString.Length == 0)
                    commentString = Name;
                return commentString;
            }
        }


        public PrivacyGuardMainViewModel MainViewModel { get; set; }
        public ViewBindables ViewBindables { get; set; }
        public long ViewModelId { get; set; }
        public GroupElementViewModel GroupElement { get; private set; }

        public ActionType Type { get; set; }



        public ActionViewModel(Action action, GroupElementViewModel elementViewModel)
        {
            // Resolved from the SimpleIoc default container, so PrivacyGuardMainViewModel has to
            // be registered before any action is built.
            MainViewModel = SimpleIoc.Default.GetInstance<PrivacyGuardMainViewModel>();

            GroupElement = elementViewModel;
            Type = action.Type;
            if (action.Function != null)
            {
                ProcedureName = action.Function.Name;
            }
            if (action.Comment != null)
            {
                foreach (string comment in action.Comment)
                    Comments.Add(comment);
            }
            // A non-empty ButtonName wins outright. Otherwise the Function name and then the Type
            // choose Name, and with no Function and a Type other than Process or Perform, Name
            // stays empty.
            ButtonName = action.ButtonName;
            // Derive name
            if (!string.IsNullOrEmpty(ButtonName))
            {
                Name = ButtonName;
                return;
            }
            else if (action.Function != null)
            {
                // makeFileList and deleteFile read as "Wipe" when
                // BCWipeSharedSoftware.IsInstalledBCWipeGui is true and as "Delete" otherwise.
                if (action.Function.Name == ProcedureNameMakeFileList)
                {
                    if (BCWipeSharedSoftware.IsInstalledBCWipeGui)
                        Name = "Wipe";
                    else
                        Name = "Delete";
                }
                else if (action.Function.Name == ProcedureNameDeleteFile)
                {
                    if (BCWipeSharedSoftware.IsInstalledBCWipeGui)
                        Name = "Wipe";
                    else
                        Name = "Delete";
                }
                else
                {
                    switch (action.Type)
                    {
                        case ActionType.Wipe:
                        case ActionType.Perform:
                            if (ProcedureName == ProcedureNameWipeActivity)
                            {
                                if (BCWipeSharedSoftware.IsInstalledBCWipeGui)
                                    Name = "Wipe";
                                else
                                    Name = "Delete";
                            }
                            else if (ProcedureName == ProcedureNameDeleteFile)
                            {
                                Name = "Delete";
                            }
                            else
                            {
                                // Other procedures are labelled with the owning group element's
                                // name passed through StringUtils.ContractTo(9, ...) plus "
                                // function", so GroupElement must be non-null on this path.
                                Name = StringUtils.ContractTo(9, GroupElement.Name) + " function";
                            }
                            break;

                        case ActionType.Process:
                            Name = "Stop process";
                            break;

                        default:
                            Name = StringUtils.ContractTo(9, GroupElement.Name) + " function";
                            break;
                    }
                }
                return;
            }

            else
            {
                // Without a Function, only the Type can name the action.
                if (action.Type == ActionType.Process)
                    Name = "Stop process";
                else if (action.Type == ActionType.Perform)
                    Name = "Delete";
            }
        }
        public void ProcessDalObject(DalObject dalObject)
        {
        }

        /// <summary>
        /// Only Comments, Name and ButtonName are copied; Type, ProcedureName and GroupElement keep
        /// their current values. The comments go into a new list, so the two view models don't
        /// share one. Any other IViewModel type raises TypeInitializationException.
        /// </summary>
        public void UpdateFrom(IViewModel viewModel, bool preserveOriginalInfo = false)
        {
            if (viewModel is ActionViewModel actionViewModel)
            {
                Comments = new List<string>();
                foreach (string comment in actionViewModel.Comments)
                    Comments.Add(comment);
                Name = actionViewModel.Name;
                ButtonName = actionViewModel.ButtonName;
                RaisePropertiesChanged();
            }
            else
                throw new System.TypeInitializationException(typeof(ActionViewModel).FullName, null);
        }

        public void RaisePropertiesChanged()
        {
            RaisePropertyChanged(nameof(Type));
            RaisePropertyChanged(nameof(Comments));
            RaisePropertyChanged(nameof(Comment));
            RaisePropertyChanged(nameof(Name));
            RaisePropertyChanged(nameof(ButtonName));
        }

        /// <summary>
        /// Creates a Function only when ProcedureName is set. An action built without a
        /// Function therefore comes back without one.
        /// </summary>
        public static explicit operator Action(ActionViewModel actionViewModel)
        {
            // Comments are copied into a new list, so the Action and the view model don't share
            // one.
            Action action = new Action();
            action.Type = actionViewModel.Type;
            action.Comment = new List<string>();
            foreach (string comment in actionViewModel.Comments)
                action.Comment.Add(comment);
            if (!string.IsNullOrEmpty(actionViewModel.ProcedureName))
                action.Function = new Function() { Name = actionViewModel.ProcedureName };
            action.ButtonName = actionViewModel.ButtonName;
            return action;
        }
        
        public IViewModel Clone()
        {
            // Built from (Action)this with the same GroupElement, so the clone's Name is derived
            // again from ButtonName, procedure and type, and its ViewModelId and ViewBindables
            // start unset.
            IViewModel clone = (IViewModel)new ActionViewModel(
                (Action)this,
                GroupElement);
            return clone;
        }

        public void ApplyRecentValues()
        {
        }
    }
}
