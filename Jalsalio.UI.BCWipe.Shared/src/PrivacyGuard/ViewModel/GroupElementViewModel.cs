using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using Action = Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL.Action;
using System.Windows;

using Jalsalio.UI.MVVM.Model.DAL;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.WPF;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Windows.Diagnostics;

using Jalsalio.UI.BCWipe.Shared;
using Jalsalio.UI.BCWipe.Shared.BCWipe;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Events;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Schedule;
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model;
using System.Security.Policy;
using System.IO;
using Jalsalio.UI.BCWipe.Shared.Utils;
using System.Security.AccessControl;
using System.Collections;

namespace Jalsalio.UI.BCWipe.Shared.PrivacyGuard.ViewModel
{
    /// <summary>
    /// Represents Privacy Guard group element view-model
    /// </summary>
    public class GroupElementViewModel : Jalsalio.UI.MVVM.ViewModel.ViewModelBase, IViewModel, IEquatable<GroupElementViewModel>
    {
        // Element IDs
        private const string IdShowActivity = "ShowActivity";
        private const string IdSearchBoxHistory = "SearchBoxHistory";
        private const string IdMSEdgePassManager = "MSEdgePassManager";
        private const string IdMSEdgePayment = "MSEdgePayment";
        private const string IdExplorerFrequent = "ExplorerFrequent";
        private const string IdExplorerSearchHistory = "ExplorerSearchHistory";
        private const string IdExplorerAutoComplete = "ExplorerAutoComplete";

        private const int TimeoutServiceModelFullyInitMs = 6000;

        /// <summary>
        /// Property is set to -1 after perform action method called and no task was generated because no files to wipe found or if generation requested is needed
        /// </summary>
        public long PerformActionGeneratedTaskSetId { get; set; } = TaskSetIdNone;

        /// <summary>
        /// No task set currently generated
        /// </summary>
        public const long TaskSetIdNone = -1;

        // Timeout in millisec. for waiting for a response to a sent message to Task Manager
        private const int TimeoutActionGeneratedTaskSetResponsesNeededMs = 20000;

        /// <summary>
        /// No BCWipe available
        /// </summary>
        public const long TaskSetIdUnusableSoftware = -2;
        
        private string _id = string.Empty;
        private IList<ActionViewModel> _actions = new List<ActionViewModel>();
        private string _name = string.Empty;
        private string _comment = string.Empty;
        private string _description = string.Empty;
        private string _linkName;
        private string _linkUrl;
        private bool _recommendedState;
        private string _recommendedRadioButtonId = string.Empty;

        private bool _state;
        private string _recommendedRadioButtonName = string.Empty;
        private string _fullPrivacyRadioButtonId = string.Empty;
        private string _fullPrivacyRadioButtonName = string.Empty;
        private IList<RadioButtonViewModel> _radioButtons = new List<RadioButtonViewModel>();
        private bool _isRecentlyChanged;
        private TaskSet _taskSetSentToService;
        
        public ViewBindables ViewBindables { get; set; }

        /// <summary>
        /// To satisfy MVVM interface
        /// </summary>
        public long ViewModelId { get; set; }

        /// <summary>
        /// Gets or sets Privacy Guard main view-model
        /// </summary>
        public PrivacyGuardMainViewModel MainViewModel { get; set; }

        /// <summary>
        /// Gets the group view-model the element belongs to
        /// </summary>
        public GroupViewModel Group { get; private set; }

        /// <summary>
        /// Gets or sets element Id
        /// </summary>
        public string Id
        {
            get => _id;
            set { _id = value; RaisePropertyChanged("Id"); }
        }
        
        /// <summary>
        /// Gets or sets a collection of actions for the item
        /// </summary>
        public IList<ActionViewModel> Actions { get => _actions; set { _actions = value; RaisePropertyChanged("Actions"); } }
        /// <summary>
        /// Gets or sets Name text for the element
        /// </summary>
        public string Name { get => _name; set { _name = value; RaisePropertyChanged("Name"); } }
        /// <summary>
        /// Gets or sets Comment text for the element
        /// </summary>
        public string Comment { get => _comment; set { _comment = value; RaisePropertyChanged("Comment"); } }
        /// <summary>
        /// Gets or sets Description text for the element
        /// </summary>
        public string Description { get => _description; set { _description = value; RaisePropertyChanged("Description"); } }
        /// <summary>
        /// Gets or sets Name text of the link
        /// </summary>
        public string LinkName { get => _linkName; set { _linkName = value; RaisePropertyChanged("LinkName"); } }
        /// <summary>
        /// Gets or sets URL of the link
        /// </summary>
        public string LinkUrl { get => _linkUrl; set { _linkUrl = value; RaisePropertyChanged("LinkUrl"); RaisePropertyChanged("IsLinkPresent"); } }
        /// <summary>
        /// Returns if there is a link present, with its name and URL
        /// </summary>
        public bool IsLinkPresent { get => _linkUrl != null; }
        /// <summary>
        /// Gets or sets if the element state is recommended for the user
        /// </summary>
        public bool RecommendedState { get => _recommendedState; set { _recommendedState = value; RaisePropertyChanged("RecommendedState"); } }
        /// <summary>
        /// Gets or sets radio button Id which has to be released as the recommended by Privacy Guard
        /// </summary>
        public string RecommendedRadioButtonId { get => _recommendedRadioButtonId; set { _recommendedRadioButtonId = value; RaisePropertyChanged("RecommendedRadioButtonId"); } }
        /// <summary>
        /// Gets or sets the name of a radio button released as recommended
        /// </summary>
        public string RecommendedRadioButtonName { get => _recommendedRadioButtonName; set { _recommendedRadioButtonName = value; RaisePropertyChanged("RecommendedRadioButtonName"); } }
        /// <summary>
        /// Gets or sets radio button Id which has to be released to provide full privacy
        /// </summary>
        public string FullPrivacyRadioButtonId { get => _fullPrivacyRadioButtonId; set { _fullPrivacyRadioButtonId = value; RaisePropertyChanged("FullPrivacyRadioButtonId"); } }
        /// <summary>
        /// Gets or sets the name of a radio button released to provide full privacy
        /// </summary>
        public string FullPrivacyRadioButtonName { get => _fullPrivacyRadioButtonName; set { _fullPrivacyRadioButtonName = value; RaisePropertyChanged("FullPrivacyRadioButtonName"); } }

        /// <summary>
        /// Gets or sets radio buttons collection. Radio buttons implement mutually exclusive selection of this element state
        /// </summary>
        public IList<RadioButtonViewModel> RadioButtons { get => _radioButtons; set { _radioButtons = value; RaisePropertyChanged("RadioButtons"); } }
        /// <summary>
        /// Gets or sets state of the element
        /// </summary>
        public bool State
        {
            get => _state;
            set
            {
                // The state change and its notifications run on the UI dispatcher because the
                // bound radio buttons change along with it.
                AppDispatcherThread.ExecuteThrowing(() =>
                {
                    // Switching the state from off to on selects the recommended radio button,
                    // when there is one.
                    if (!_state && value && !string.IsNullOrEmpty(RecommendedRadioButtonId) && RadioButtons.Count > 0)
                    {
                        CheckRadioButton(RecommendedRadioButtonId);
                    }

                    _state = value;
                    RaisePropertyChanged("State");
                    RaisePropertyChanged("IsAsRecommended");
                    RaisePropertyChanged("IsOfFullPrivacy");
                });
            }
        }


        /// <summary>
        /// Sets state to a new value
        /// </summary>
        /// <param name="state"></param>
        public void SetState(bool state)
        {
            // Unlike the State setter, this neither selects a radio button nor raises "State", but
            // it does refresh the group, category and main privacy figures.
            _state = state;
            RaisePropertyChanged("IsAsRecommended");
            RaisePropertyChanged("IsOfFullPrivacy");

            RaiseUpperLevelPropertiesChanged();
        }

        /// <summary>
        /// Sets state to a new value silently - in case of binding the modelview raises the event
        /// </summary>
        /// <param name="state"></param>
        public void SetStateSilent(bool state)
        {
            // No notification is raised here; the constructor relies on this so that the later
            // State assignment sees _state already true and does not select the recommended radio
            // button.
            _state = state;
        }

        /// <summary>
        /// Gets a radio button view-model set to be released now
        /// </summary>
        public RadioButtonViewModel CheckedRadioButton
        {
            get
            {
                if (RadioButtons == null || RadioButtons.Count == 0)
                {
                    return null;
                }

                RadioButtonViewModel checkedRadioButton = null;
                foreach (var rb in RadioButtons)
                {
                    if (rb != null && rb.IsChecked)
                    {
                        checkedRadioButton = rb;
                        break;
                    }
                }

                return checkedRadioButton;
            }
        }

        /// <summary>
        /// Gets or sets if data was changed recently
        /// </summary>
        public bool IsRecentlyChanged { get => _isRecentlyChanged; set { _isRecentlyChanged = value; RaisePropertyChanged("IsRecentlyChanged"); } }

        /// <summary>
        /// Raise the following view-model properties change:
        /// in Privacy State view-model: IsAsRecommended property
        /// in execution group view-model: check if ischecked property, and group and category properties are impacted
        /// </summary>
        private void RaiseUpperLevelPropertiesChanged()
        {
            // Notifications to parent objects go through the main view-model lock.
            // PrivacyStateViewModel is only notified when it is not already in silent mode, which
            // avoids re-raising during its own updates.
            MainViewModel.Lock(() =>
            {
                if (MainViewModel.PrivacyStateViewModel != null)
                {
                    if (!MainViewModel.PrivacyStateViewModel.RaisePropertiesSilentModeOn)
                    {
                        MainViewModel.PrivacyStateViewModel.ExecuteInRaisePropertiesSilentMode(() =>
                        {
                            MainViewModel.PrivacyStateViewModel.RaisePropertyChanged("IsAsRecommended");
                            MainViewModel.PrivacyStateViewModel.RaisePropertyChanged("IsOfFullPrivacy");
                            MainViewModel.PrivacyStateViewModel.RaisePropertyChanged("IsAsRecommendedAndNotOfFullPrivacy");

                        });
                    }
                }

                if (Group != null)
                {
                    Group.RaisePropertyChanged("IsAsRecommended");
                    Group.Category?.RaisePropertyChanged("IsAsRecommended");
                    Group.Category?.RaisePropertyChanged("RecommendedElementsCount");
                    Group.Category?.RaisePropertyChanged("AsRecommendedElementsCount");

                    // Has impact on Group and Category IsOfFullPrivacy properties
                    Group.RaisePropertyChanged("IsOfFullPrivacy");
                    Group.Category?.RaisePropertyChanged("IsOfFullPrivacy");
                }
                
                MainViewModel.RaisePropertyChanged("PrivacyLevelPercent");
                MainViewModel.RaisePropertyChanged("IsPrivacyLevelLow");
                MainViewModel.RaisePropertyChanged("IsPrivacyLevelMedium");
                MainViewModel.RaisePropertyChanged("IsPrivacyLevelHigh");
            });
        }

        /// <summary>
        /// Checks radio button by Id
        /// </summary>
        /// <param name="id">Radio button Id</param>
        public void CheckRadioButton(string id)
        {
            AppDispatcherThread.ExecuteThrowing(() =>
            {
                foreach (var rbVM in RadioButtons)
                {
                    if (rbVM.Id == id)
                    {
                        rbVM.IsChecked = true;
                    }
                    else
                    {
                        rbVM.IsChecked = false;
                    }
                }

                RaisePropertyChanged("RadioButtons");
                RaisePropertyChanged("IsAsRecommended");
                RaisePropertyChanged("IsOfFullPrivacy");
            });

            RaisePropertyChanged("IsAsRecommendedRadioButton");
            // The choice changes the group, category and main figures as a state change does.
            RaiseUpperLevelPropertiesChanged();
        }

        /// <summary>
        /// Gets or sets if Save and Load operations applied to the object should be suppressed
        /// Such suppressed operations are useful when memory copies made (snapshot-based changes)
        /// </summary>
        public bool SuppressSaveLoad { get; set; }

        /// <summary>
        /// Gets or sets if the element has an explicit dependency associated with it
        /// </summary>
        public bool IsDependent { get; set; }

        /// <summary>
        /// Gets or sets if the element has an explicit advice on recommended state associated with it
        /// </summary>
        public bool IsRecommended { get; set; }

        /// <summary>
        /// True, if element state is as recommended
        /// </summary>
        public bool IsAsRecommended
        {
            get => State == RecommendedState && IsAsRecommendedRadioButton;
        }

        /// <summary>
        /// True, if element state is to provide maximum privacy
        /// </summary>
        public bool IsOfFullPrivacy
        {
            // A null FullPrivacyState means the on/off state is not compared, so only the radio
            // button decides.
            get => (FullPrivacyState.HasValue ? State == FullPrivacyState.Value : true) && IsOfFullPrivacyRadioButton;
        }

        /// <summary>
        /// True, if a radio button checked is set as recommended, or of there are no radio buttons - returns true.
        /// </summary>
        public bool IsAsRecommendedRadioButton
        {
            get
            {
                if (RadioButtons == null || RadioButtons.Count == 0)
                {
                    return true;
                }

                if (CheckedRadioButton == null)
                {
                    return false;
                }

                // Buttons are scanned in list order. The result is true when the recommended
                // button is reached before or at the checked one, so any checked button at or
                // after the recommended position counts as recommended.
                var checkRecommendedRadioButtonWasMet = false;

                foreach (var rb in RadioButtons)
                {
                    var cb = CheckedRadioButton;
                    if (rb.Id == RecommendedRadioButtonId)
                    {
                        checkRecommendedRadioButtonWasMet =  true;
                        break;
                    }

                    if (cb == null || rb != null && rb.Id == cb.Id)
                    {
                        checkRecommendedRadioButtonWasMet = false;
                        break;
                    }
                }

                return checkRecommendedRadioButtonWasMet;
            }
        }

        /// <summary>
        /// True, if a radio button checked is set to provide full privacy, or of there are no radio buttons - returns true.
        /// </summary>
        public bool IsOfFullPrivacyRadioButton
        {
            get
            {
                if (RadioButtons == null || RadioButtons.Count == 0)
                {
                    return true;
                }

                if (CheckedRadioButton == null)
                {
                    return false;
                }

                // The scan uses the same rule as IsAsRecommendedRadioButton, with the full-privacy
                // button. InvalidOperationException, for example when the collection changes while
                // it is enumerated, is logged and treated as false.
                try
                {
                    foreach (var rb in RadioButtons)
                    {
                        if (rb.Id == FullPrivacyRadioButtonId)
                        {
                            return true;
                        }

                        if (CheckedRadioButton == null || rb.Id == CheckedRadioButton.Id)
                        {
                            return false;
                        }
                    }
                }
                catch (InvalidOperationException ex)
                {
                    DebugLogger.Instance.Log(ex);
                    return false;
                }

                return false;
            }
        }


        /// <summary>
        /// True if element is a boolean type element (i.e. corresponds to bool value)
        /// </summary>
        public bool IsBoolean
        {
            get => true;
        }

        /// <summary>
        /// True is the element is displayed as mutually exclusive radio buttons
        /// </summary>
        public bool IsMutuallyExclusive
        {
            get => RadioButtons.Count > 0;
        }

        /// <summary>
        /// Gets or sets the privacy state during which all activity is wiped by selecting all CheckBox items of Privacy Guard
        /// </summary>
        public bool? FullPrivacyState { get => _fullPrivacyState; set { _fullPrivacyState = value; RaisePropertyChanged("FullPrivacyState"); } }

        /// <summary>
        /// Gets Group Element, which on/off state is a condition for the current element to be enabled/disabled
        /// </summary>
        public GroupElementViewModel DependentOn { 
            get 
            {
                if (string.IsNullOrEmpty(DependentOnId) || MainViewModel.PrivacyStateViewModel == null)
                {
                    return null;
                }
                var depOnId = DependentOnId;
                foreach (var cat in MainViewModel.PrivacyStateViewModel.Categories)
                {
                    foreach (var gr in cat.Groups)
                    {
                        foreach (var el in gr.Elements)
                        {
                            if (el.Id == depOnId)
                            {
                                return el;
                            }
                        }
                    }
                }

                // When the full Id does not match, the part after the last "->" is tried as a bare
                // element Id. With no "->", LastIndexOf gives -1 and the whole string is used
                // again.
                depOnId = DependentOnId.Substring(DependentOnId.LastIndexOf("->") + 2);
                foreach (var cat in MainViewModel.PrivacyStateViewModel.Categories)
                {
                    foreach (var gr in cat.Groups)
                    {
                        foreach (var el in gr.Elements)
                        {
                            if (el.Id == depOnId)
                            {
                                return el;
                            }
                        }
                    }
                }
                // Should never be the case
                return null;
            }
        }

        /// <summary>
        /// Gets Id of the element with state on which the current element's enablement depends.
        /// </summary>
        public string DependentOnId { 
            get => _dependentOnId;
            set 
            {
                _dependentOnId = value;
                RaisePropertyChanged("DependentOnId");
                RaisePropertyChanged("DependentOn");
            } 
        }

        public string DependencyToolTip
        {
            get 
            {
                var depEl = DependentOn;
                if (depEl != null)
                {
                    // Category and group names are included only when they differ from this
                    // element's own, so the shortest path that tells them apart is shown.
                    return "Dependent on "
                        + (depEl.Group.Category.Id == Group.Category.Id ? string.Empty : " \"" + depEl.Group.Category.Name + "\" →")
                        + (depEl.Group.Id == Group.Id ? string.Empty : " \"" + depEl.Group.Name + "\" →")
                        + " \"" + depEl.Name + "\"";
                }
                else
                {
                    return "Dependent on " + DependentOnId;
                }
            }
        }

        public bool IsEnabled { get; set; } = true;
        private string _dependentOnId;
        private bool? _fullPrivacyState = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupElementViewModel"/> class
        /// </summary>
        public GroupElementViewModel()
        {
            MainViewModel = SimpleIoc.Default.GetInstance<PrivacyGuardMainViewModel>();
            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupElementViewModel"/> class using DAL object as a parameter
        /// </summary>
        /// <param name="element"></param>
        /// <param name="groupViewModel"></param>
        public GroupElementViewModel(GroupElement element, GroupViewModel groupViewModel)
        {
            try
            {
                MainViewModel = SimpleIoc.Default.GetInstance<PrivacyGuardMainViewModel>();

                Group = groupViewModel;
                Id = element.Id;
                Name = element.Name ?? string.Empty;
                Comment = element.Comment ?? string.Empty;
                if (element.Descriptions == null)
                {
                    Description = element.Description ?? string.Empty;
                }
                else
                {
                    Description = string.Empty;
                    foreach (var str in element.Descriptions)
                    {
                        // Descriptions are joined with single spaces, and the trailing space is
                        // removed afterwards.
                        Description += str + " ";
                    }

                    if (Description.Length > 0)
                    {
                        Description = Description.Substring(0, Description.Length - 1);
                    }
                }
                
                if (element.Enabled != null)
                {
                    IsEnabled = element.Enabled.Value;
                }

                if (element.GetEnabled != null) 
                {
                    if (element.GetEnabled.Element != null)
                    {
                        DependentOnId = element.GetEnabled.Element.Id;
                    }
                    IsDependent = true;
                }

                // New syntax for elements with condition
                if (element.Recommended != null)
                {
                    if (element.Recommended.State != null)
                    {
                        IsRecommended = true;
                    }
                    // The new Recommended block takes priority over the older RecommendedState
                    // field; a missing State there means false.
                    RecommendedState = element.Recommended.State.HasValue && element.Recommended.State.Value;
                    RecommendedRadioButtonId = element.Recommended.RadioButton != null ? element.Recommended.RadioButton : string.Empty;
                }
                else if (element.RecommendedState != null)
                {
                    IsRecommended = true;
                    if (element.RecommendedState.Value)
                    {
                        RecommendedState = element.RecommendedState.HasValue && element.RecommendedState.Value;
                    }
                }

                if (element.FullPrivacy != null)
                {
                    FullPrivacyState = element.FullPrivacy.State != null && element.FullPrivacy.State.Value;
                    FullPrivacyRadioButtonId = element.FullPrivacy.RadioButton != null ? element.FullPrivacy.RadioButton : string.Empty;
                }
                else if (element.FullPrivacyState != null)
                {
                    FullPrivacyState = element.FullPrivacyState.Value;
                }
                
                if (element.Actions != null && element.Actions.Count > 0)
                {
                    foreach (var act in element.Actions)
                    {
                        // Actions of type On and of the default ActionType are not kept as action
                        // view-models.
                        if (act.Type != ActionType.On && act.Type != default(ActionType))
                        {
                            Actions.Add(new ActionViewModel(act, this));
                        }
                    }
                }

                if (element.RadioButtons != null && element.RadioButtons.Count > 0)
                {
                    foreach (var rb in element.RadioButtons)
                    {
                        RadioButtons.Add(new RadioButtonViewModel(rb, this));
                    }
                }

                // The names are looked up only after RadioButtons is filled, because they come
                // from the radio button models.
                if (element.Recommended != null)
                {
                    var rcb = RadioButtons.FirstOrDefault(rb => rb.Id == RecommendedRadioButtonId);
                    RecommendedRadioButtonName = rcb?.Name ?? string.Empty;
                }

                if (element.FullPrivacy != null)
                {
                    var fullPrivacyRadioButton = RadioButtons.FirstOrDefault(rb => rb.Id == FullPrivacyRadioButtonId);
                    FullPrivacyRadioButtonName = fullPrivacyRadioButton?.Name ?? string.Empty;
                }
                else if (element.FullPrivacyState != null)
                {
                    FullPrivacyState = element.FullPrivacyState.Value;
                }

                // Set state silently first, so that setting the state does not check the recommended radio button
                SetStateSilent(true);
                State = element.State != null && element.State.Value;
                if (element.RadioButton != null)
                {
                    if (State)
                    {
                        CheckRadioButton(element.RadioButton);
                    }
                    else
                    {
                        // When the state is off, the recommended radio button is shown in place of
                        // the stored one.
                        CheckRadioButton(RecommendedRadioButtonId);
                    }
                }

                if (element.Link != null)
                {
                    LinkName = element.Link.Name != null ? element.Link.Name : "Information";
                    LinkUrl = element.Link.Url != null ? element.Link.Url : string.Empty;
                }
            }
            catch (Exception e)
            {
                DebugLogger.Instance.Log(e, printStackTrace: true);
            }
        }

        /// <summary>
        /// Explicit conversion operator
        /// </summary>
        /// <param name="elementViewModel">Source view-model</param>
        public static explicit operator GroupElement(GroupElementViewModel elementViewModel)
        {
            var element = new GroupElement();
            if (elementViewModel.Actions != null && elementViewModel.Actions.Count > 0)
            {
                element.Actions = new List<Action>();
                foreach (var action in elementViewModel.Actions)
                {
                    element.Actions.Add((Action)action);
                }
            }

            element.Id = elementViewModel.Id;
            element.Name = elementViewModel.Name;
            element.Comment = elementViewModel.Comment;
            element.Description = elementViewModel.Description;
            element.Enabled = elementViewModel.IsEnabled; 
            element.State = elementViewModel.State;
            element.RecommendedState = elementViewModel.RecommendedState;
            element.FullPrivacyState = elementViewModel.FullPrivacyState;

            element.RadioButtons = new List<RadioButton>();

            foreach (var rb in elementViewModel.RadioButtons)
            {
                element.RadioButtons.Add((RadioButton)rb);
            }

            // The Recommended and FullPrivacy blocks are written only for radio-button elements;
            // otherwise only the flat state fields are stored.
            if (elementViewModel.RadioButtons.Count > 0)
            {
                element.Recommended = new UserInputValues();
                element.Recommended.State = elementViewModel.RecommendedState;
                element.Recommended.RadioButton = elementViewModel.RecommendedRadioButtonId;
                element.FullPrivacy = new UserInputValues();
                element.FullPrivacy.State = elementViewModel.FullPrivacyState;
                element.FullPrivacy.RadioButton = elementViewModel.FullPrivacyRadioButtonId;
            }

            var checkedRadioButton = elementViewModel.CheckedRadioButton;
            if (checkedRadioButton != null)
            {
                element.RadioButton = checkedRadioButton.Id;
            }

            element.FullPrivacyState = elementViewModel.FullPrivacyState;

            return element;
        }

        public void PostDataLoaded()
        {
            // A dependency whose element cannot be found after loading is dropped, so the element
            // is not treated as dependent.
            if (DependentOn == null)
            {
                IsDependent = false;
            }
        }

        private ActionViewModel GetAction(ActionType type)
        {
            return Actions.FirstOrDefault(a => a.Type == type);
        }

        /// <summary>
        /// This method is added to comply with view model interface. For each VM has to be implemented to process corresponding elements of the dal object
        /// Unlike other, this VM does not own a dal - so this method does nothing
        /// </summary>
        /// <param name="dalObject"></param>
        public void ProcessDalObject(DalObject dalObject)
        {
        }

        /// <summary>
        /// Updates state using another view-model as a source
        /// Set preserveOriginalInfo to true to keep initial information in viewmodel on groups and elements, main for UI support
        /// </summary>
        /// <param name="viewModel"></param>
        /// <param name="preserveOriginalInfo"></param>
        public void UpdateFrom(IViewModel viewModel, bool preserveOriginalInfo = false)
        {
            if (viewModel is GroupElementViewModel elementViewModel)
            {
                // Clearing first empties Actions, so the update loop below has nothing to update
                // and every action is rebuilt from the source. The radio buttons below are rebuilt
                // the same way.
                Actions.Clear();
                foreach (var actionViewModel in Actions)
                {
                    var newAction = elementViewModel.Actions.FirstOrDefault(a => a.Type == actionViewModel.Type);
                    if (newAction != null)
                    {
                        actionViewModel.UpdateFrom(newAction);
                    }
                }
                foreach (var actionViewModel in elementViewModel.Actions)
                {
                    if (Actions.FirstOrDefault(el => el.Type == actionViewModel.Type) == null)
                    {
                        var newActionViewModel = new ActionViewModel((Action)actionViewModel, this);
                        Actions.Add(newActionViewModel);
                    }
                }

                MainViewModel.Lock(() =>
                {
                    RadioButtons.Clear();
                    foreach (var radioButtonViewModel in RadioButtons)
                    {
                        var newRadioButton = elementViewModel.RadioButtons.FirstOrDefault(a => a.Id == radioButtonViewModel.Id);
                        if (newRadioButton != null)
                        {
                            radioButtonViewModel.UpdateFrom(newRadioButton);
                        }
                    }
                    foreach (var radioButtonViewModel in elementViewModel.RadioButtons)
                    {
                        if (RadioButtons.FirstOrDefault(el => el.Id == radioButtonViewModel.Id) == null)
                        {
                            var newRadioButtonViewModel = new RadioButtonViewModel((RadioButton)radioButtonViewModel, this);
                            RadioButtons.Add(newRadioButtonViewModel);
                        }
                    }

                });

                Name = elementViewModel.Name;
                Comment = elementViewModel.Comment;
                Description = elementViewModel.Description;
                IsEnabled = elementViewModel.IsEnabled;

                RecommendedState = elementViewModel.RecommendedState;
                FullPrivacyState = elementViewModel.FullPrivacyState;
                // State is assigned before the checked button is copied, so a recommended button
                // selected by an off-to-on change is then replaced by the source's choice.
                State = elementViewModel.State;
                if (elementViewModel.CheckedRadioButton != null)
                {
                    CheckRadioButton(elementViewModel.CheckedRadioButton.Id);
                    var rcb = RadioButtons.FirstOrDefault(rb => rb.Id == elementViewModel.CheckedRadioButton.Id);
                    if (rcb != null)
                    {
                        rcb.RaisePropertyChanged("IsChecked");
                    }
                    RaisePropertyChanged("CheckedRadioButton");
                }

                LinkName = elementViewModel.LinkName;
                LinkUrl = elementViewModel.LinkUrl;
            }
            else
            {
                throw new TypeInitializationException(typeof(ActionViewModel).FullName, null);
            }
        }

        /// <summary>
        /// Added to comply with view model interface; this view-model has no recent values to apply
        /// </summary>
        public void ApplyRecentValues()
        {
        }

        /// <summary>
        /// Raises all view model properties changed
        /// </summary>
        public void RaisePropertiesChanged()
        {
            RaisePropertyChanged("Actions");
            foreach (var action in Actions)
            {
                action.RaisePropertiesChanged();
            }
            RaisePropertyChanged("RadioButtons");
            foreach (var radioButton in RadioButtons)
            {
                radioButton.RaisePropertiesChanged();
            }
            RaisePropertyChanged("Name");
            RaisePropertyChanged("Comment");
            RaisePropertyChanged("Description");
            RaisePropertyChanged("RecommendedState");
            RaisePropertyChanged("State");
            RaisePropertyChanged("IsAsRecommended");
            RaisePropertyChanged("IsOfFullPrivacy");
            RaisePropertyChanged("NotIsAsRecommended");
            RaisePropertyChanged("IsRecentlyChanged");
            RaisePropertyChanged("IsWithActions");
            RaisePropertyChanged("VisualActionsHeight");
            RaisePropertyChanged("CheckedRadioButton");
            RaisePropertyChanged("IsEnabled");
        }

        /// <summary>
        /// Makes a copy of the object through its DAL representation, attached to the same group
        /// </summary>
        /// <returns></returns>
        public IViewModel Clone()
        {
            // The clone goes through the DAL conversion and back, so it has fresh action and radio
            // button view-models.
            return new GroupElementViewModel((GroupElement)this, Group);
        }

        /// <summary>
        /// Kept for compatibility; performs nothing
        /// </summary>
        /// <returns>Always false</returns>
        public bool ProcessAction()
        {
            return false;
        }

        private void TryDeleteFiles(string[] filePaths)
        {
            var accessDenied = false;
            // When access is denied, the files are marked for deletion at reboot and the method
            // throws. Any other paths that failed are reported using the first one.
            var ret = FileSystem.DeleteFiles(filePaths, out accessDenied, true);
            if (accessDenied)
            {
                throw new UnauthorizedAccessException("Unauthorized access while deleting - files are marked for deleting after reboot");
            }
            if (ret != null)
            {
                throw new InvalidOperationException("Failed to delete some files due to security or I/O error (" + ret[0] + ", ... ).");
            }
        }

        /// <summary>
        /// Performs the action associated with the privacy action, which depends on the element: wipes the file
        /// </summary>
        public System.Nullable<bool> PerformAction()
        {
            string json = null;
            IntPtr bufOut = IntPtr.Zero, bufOutSize = IntPtr.Zero;

            // The action is read from the model, not from this view-model, because the
            // view-model's Actions never hold the Perform type. A missing category, group or
            // element there throws a NullReferenceException.
            var performAction = MainViewModel.Model.PrivacyState.Categories.FirstOrDefault(cat => cat.Id == Group.Category.Id)
                .Groups.FirstOrDefault(gr => gr.Id == Group.Id)
                .Elements.FirstOrDefault(el => el.Id == Id)
                .Actions.FirstOrDefault(a => a.Type == ActionType.Perform);
            if (performAction == null)
            {
                DebugLogger.Instance.Log("Group element does not contain any action of perform type");
                return null;
            }

            string buf = performAction.HierarchicalPathJson;

            bool privacyGuardManagedCodeOpened = false;
            var uiCulture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                // The thread UI culture is cleared around the native call and put back in the
                // finally block, even when the call throws.
                Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);

                object executedResult = null;
                // The native call runs under the current user's SID with the action's hierarchical
                // path JSON, and returns the matching file list through bufOut and bufOutSize.
                Jalsalio.UI.BCWipe.Shared.DllExports.PrivacyGuard.ExecuteExported(() => executedResult = Jalsalio.UI.BCWipe.Shared.DllExports.PrivacyGuard.PerformActions(UserIdentities.GetCurrentUserSID(), buf, buf.Length, ref bufOut, ref bufOutSize));

                Jalsalio.UI.BCWipe.Shared.DllExports.PrivacyGuard.ValidateReturnValue(executedResult, "privacyGuardUtility_performActions");
                // This flag is set only after the return value is validated, so FreeBuffer runs
                // only for a call that succeeded.
                privacyGuardManagedCodeOpened = true;

                if (bufOut == IntPtr.Zero || bufOutSize == IntPtr.Zero)
                {
                    return null;
                }
                // Only the first bufOutSize characters of the returned ANSI string are kept, so
                // the native length is what sets where the JSON ends.
                json = Marshal.PtrToStringAnsi(bufOut).Substring(0, bufOutSize.ToInt32()); // Must use PtrToStringAnsi to have same encoding as the C# string
            }
            catch (Exception e)
            {
                DebugLogger.Instance.Log(e);
                json = null;
            }
            finally
            {
                // bufOut is freed here because the buffer was allocated by the native library, and
                // a non-zero result code from the free is raised as an error.
                if (privacyGuardManagedCodeOpened)
                {
                    try
                    {
                        object resultCodeObj = null;
                        Jalsalio.UI.BCWipe.Shared.DllExports.PrivacyGuard.ExecuteExported(() => resultCodeObj = Jalsalio.UI.BCWipe.Shared.DllExports.PrivacyGuard.FreeBuffer(bufOut));
                        if (resultCodeObj is IntPtr resultCode && resultCode.ToInt32() != 0)
                        {
                            throw new InvalidOperationException(Jalsalio.UI.BCWipe.Shared.DllExports.PrivacyGuard.FileName + " has failed to free previously allocated buffer: \"" + buf.Substring(0, Math.Min(35, buf.Length)) + "\"...\"");
                        }
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                }
                Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(uiCulture);
            }

            if (json == null)
            {
                return false;
            }

            // The native output is a bare JSON value, so it is wrapped as {"<List entity name>":
            // json} to let PrivacyGuardPacket resolve it to a List object.
            var obj = new Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL.PrivacyGuardPacket(@"{""" + new Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL.List().JsonEntityName + @""":" + json + "}");
            var list = obj.Object as Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL.List;
            if (list.Files.Count <= 0)
            {
                // For ExplorerAutoComplete an empty file list returns null rather than false, so
                // callers can tell "not in use" apart from "nothing to wipe".
                if (Id == IdExplorerAutoComplete)
                {
                    return null;   // No files to wipe for this elem because it is not in use
                }
                return false;  // No files to wipe
            }
            var files = list.Files.ToArray();


            // BCWipe not installed or its service model is not available
            if ((!BCWipeSharedSoftware.IsInstalledBCWipeGui || MainViewModel.ServiceModel == null))
            {
                TryDeleteFiles(files);
            }
            else
            {
                // BCWipe session
                var currentCulture = Thread.CurrentThread.CurrentUICulture;
                try
                {
                    Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);
                    if (MainViewModel.ServiceModel.LicenseInfo == null)
                    {
                        // Only SoftwareException is swallowed when the license is applied; any
                        // other exception is rethrown.
                        DebugLogger.Instance.Try(() => MainViewModel.ServiceModel.ApplyCurrentLicense(),
                             ex => {
                                 if (ex.GetType() != typeof(Jalsalio.UI.Utils.Exceptions.SoftwareException))
                                 {
                                     throw ex;
                                 }
                                 return true;
                             });
                    }
                    // When this is true, the license cannot be used for wiping, so the files are
                    // only deleted and PerformActionGeneratedTaskSetId is marked
                    // TaskSetIdUnusableSoftware.
                    var existCopyAllowed = false;
                    if (MainViewModel.ServiceModel.LicenseInfo == null)
                    {
                        existCopyAllowed = true;
                        MainViewModel.RaiseViewMessageNeededWarning("BCWipe current license validity check failed. Files will only be deleted.");
                        PerformActionGeneratedTaskSetId = TaskSetIdUnusableSoftware;
                    }
                    else if (!MainViewModel.ServiceModel.LicenseInfo.IsValid)
                    {
                        existCopyAllowed = true;
                        MainViewModel.RaiseViewMessageNeededWarning("BCWipe has no valid license. Files will only be deleted.");
                        PerformActionGeneratedTaskSetId = TaskSetIdUnusableSoftware;
                    }
                    else if (MainViewModel.ServiceModel.LicenseInfo.Demo)
                    {
                        MainViewModel.RaiseViewMessageNeededWarning("BCWipe has trial license. Please purchase a fully functional version.");
                    }
                    else if (MainViewModel.ServiceModel.LicenseInfo.Expired)
                    {
                        existCopyAllowed = true;
                        MainViewModel.RaiseViewMessageNeededWarning("BCWipe license has expired. Files will only be deleted.");
                        PerformActionGeneratedTaskSetId = TaskSetIdUnusableSoftware;
                    }

                    // Paths that throw PathTooLongException are skipped, so the other files are
                    // still queued, and the failure is raised only after the task set has been
                    // sent.
                    bool success = true;
                    if (existCopyAllowed)
                    {
                        TryDeleteFiles(files);
                        return true;
                    }

                    var task = new ElementsTask
                    {
                        Type = Task.TaskType.DeleteWithWiping
                    };
                    string folder = null, filename = null;
                    foreach (var file in files)
                    {
                        try
                        {
                            folder = System.IO.Path.GetDirectoryName(file);
                            filename = System.IO.Path.GetFileName(file);
                        }
                        catch (PathTooLongException)
                        {
                            success = false;
                            continue;
                        }
                        var el = new TaskElement();
                        // Each file becomes its own TaskElement, with its folder and a single
                        // include for its file name.
                        el.AddFiles(new Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Files() { Folder = folder, Includes = new List<string>() { filename } });
                        task.AddElement(el);
                    }

                    // The task set Id stays TaskSetIdNone until ServiceModel_PacketReceived fills
                    // it in from the ComputerState reply to the mode-on event.
                    PerformActionGeneratedTaskSetId = TaskSetIdNone;
                    _taskSetSentToService = new TaskSet();
                    _taskSetSentToService.Id = TaskSetIdNone;
                    _taskSetSentToService.DisplayName = GetPerformActionGeneratedTaskSetName();
                    _taskSetSentToService.Options = new TaskSetOptions();
                    _taskSetSentToService.Options.WriteLog = true;
                    _taskSetSentToService.Schedule = new Schedule();
                    _taskSetSentToService.Schedule.ScheduleOnce = new ScheduleOnce();
                    // Asap together with ScheduleOnce makes the service run the set as soon as it
                    // is saved.
                    _taskSetSentToService.Schedule.ScheduleOnce.Asap = true;
                    _taskSetSentToService.AddTask(task);
                    var model = MainViewModel.ServiceModel;
                    if (model != null)
                    {
                        try
                        {
                            bool canCommunicateWithBCWipeTaskManagerService = BeginBCWipeSession();
                            if (canCommunicateWithBCWipeTaskManagerService)
                            {
                                // Allow waiting until BCWipe service model get as much fully initilized as possible
                                for (int i = 0; i < 6; ++i)
                                {
                                    Thread.Sleep(500);
                                    if (model.IsDalInitializedByService)
                                    {
                                        break;
                                    }
                                }
                                Thread.Sleep(TimeoutServiceModelFullyInitMs);

                                // If the ComputerState reply has not set a real task set Id by
                                // this point, the packet exchange is treated as timed out.
                                if (_taskSetSentToService.Id == TaskSetIdNone)
                                {
                                    throw new TimeoutException();
                                }
                                
                                // Write log is always true
                                if (_taskSetSentToService.Options.LogFilePath == null)
                                {
                                    model.SendSaveTaskSet(Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Events.Event.EventIdPrivacyGuardNoResponse, _taskSetSentToService);
                                    DebugLogger.Instance.Log("Save task set packet sent to Task Manager service with no logging set due to application settings get event processing timeout elapsed or log file path not set");
                                }
                            }
                            else
                            {
                                PerformActionGeneratedTaskSetId = TaskSetIdUnusableSoftware;
                                TryDeleteFiles(files);
                                MainViewModel.IsBCWipeUsable = true;
                            }
                        }
                        finally
                        {
                            // The session is released on a background task so the caller is not
                            // blocked. For a generated set it waits 20000 ms for the service
                            // replies first, and it does nothing while the Id is still
                            // TaskSetIdNone.
                            new System.Threading.Tasks.Task(() =>
                            {
                                if (PerformActionGeneratedTaskSetId != TaskSetIdNone)
                                {
                                    if (PerformActionGeneratedTaskSetId == TaskSetIdUnusableSoftware)
                                    {
                                        EndBCWipeSession();
                                    }
                                    else
                                    {
                                        // Give the service time to respond before releasing the session
                                        Thread.Sleep(TimeoutActionGeneratedTaskSetResponsesNeededMs);
                                        EndBCWipeSession();
                                    }
                                }
                            }).Start();
                        }
                        // When the software turned out to be unusable, null is returned, so the
                        // caller does not report a created wiping task.
                        if (PerformActionGeneratedTaskSetId == TaskSetIdUnusableSoftware)
                        {
                            return null;
                        }
                    }
                    if (!success)
                    {
                        throw new PathTooLongException("Some file(s) used by the action had invalid (too long) path(s)");
                    }

                    return true;
                }
                catch (TimeoutException)
                {
                    throw;
                }
                catch (PathTooLongException)
                {
                    throw;
                }
                // A failed deletion (TryDeleteFiles) keeps its own cause.
                catch (InvalidOperationException)
                {
                    throw;
                }
                catch (UnauthorizedAccessException)
                {
                    throw;
                }
                // Pipe connection failed
                catch (SystemException e)
                {
                    DebugLogger.Instance.Log(e, printStackTrace: true);

                    var bcwipeGuiProcessList = Process.GetProcessesByName(BCWipeSharedSoftware.ProcessNameBCWipeGui);
                    if (bcwipeGuiProcessList.Length >= 1)
                    {
                        throw new NotSupportedException(BCWipeSharedSoftware.ProcessNameBCWipeGui + " process is already running");
                    }
                    throw new SystemException("Could not establish BCWipe pipe connection", e); 
                }
                finally
                {
                    Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(currentCulture);
                }
            }
            return true;
        }

        /// <summary>
        /// If the task sent to the service for this element get completed, this event handler releases TM service use when no current task set.
        /// </summary>
        /// <param name="packetReceived"></param>
        void ServiceModel_PacketReceived(PacketReceivedEventArgs packetReceived)
        {
            Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.ComputerState computerState;
            if ((computerState = packetReceived.Object as Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.ComputerState) != null)
            {
                // Get new task set current user Id here
                _taskSetSentToService.Id = computerState.CurrentUser.GetNewTaskSetId();

                // get log location string so if value is logs are going, otherwise no logging will be set
                MainViewModel.ServiceModel.SendEventAppSettingsUserGet(Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Events.Event.EventIdPrivacyGuard);
            }
            else
            {
                Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Events.Event serviceEvent;
                if ((serviceEvent = packetReceived.Object as Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Events.Event) != null)
                {
                    if (serviceEvent.EventName == EventName.AppSettingsValues)
                    {
                        var appSettingsEvent = new AppSettingsEvent(serviceEvent);
                        if ( appSettingsEvent != null && appSettingsEvent.AppSettingsStructure != null && !string.IsNullOrEmpty(appSettingsEvent.AppSettingsStructure.LogsLocation))
                        {
                            var time = DateTime.Now;
                            // The log file name combines the display name with the short date/time
                            // plus seconds and milliseconds, so repeated runs within the same
                            // minute get different names.
                            var fileName = FileSystem.GetWellFormedFileName(_taskSetSentToService.DisplayName + " " + time.ToString("g")) + "-" + time.ToString("ss") + "." + time.ToString("fff");
                            _taskSetSentToService.Options.LogFilePath = System.IO.Path.Combine(appSettingsEvent.AppSettingsStructure.LogsLocation, fileName);

                            var saved = true;
                            DebugLogger.Instance.Try(() => MainViewModel.ServiceModel.SendSaveTaskSet(Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Events.Event.EventIdPrivacyGuardNoResponse, _taskSetSentToService),
                                                     ex => {
                                                         saved = false;
                                                         MainViewModel.RaiseViewMessageNeededError("Failed to create BCWipe wiping task.");
                                                         return true;
                                                     },
                                                     () => { });
                            if (!saved)
                            {
                                EndBCWipeSession();
                                return;
                            }
                            PerformActionGeneratedTaskSetId = _taskSetSentToService.Id;
                            // This blocks the packet handler thread for 20000 ms so the service
                            // can report the finished set before the session ends.
                            Thread.Sleep(TimeoutActionGeneratedTaskSetResponsesNeededMs); // This time should be enough to respond finished task set id, which will end the session by event handler
                            EndBCWipeSession();
                            return;
                        }
                    }
                }
                else
                {
                    var taskSetState = packetReceived.Object as Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks.TaskSetState;
                    // Only states for the set created here are handled; states for other task sets
                    // are ignored.
                    if (taskSetState != null && taskSetState.TaskSetId == _taskSetSentToService.Id)
                    {
                        if (taskSetState.Status == TaskSetStatus.Assigned)
                        {
                            EndBCWipeSession();
                            return;
                        }
                        // Error status also in case of task is not started
                        if (taskSetState.Status == TaskSetStatus.Error || taskSetState.Status == TaskSetStatus.IsNotStarted)
                        {
                            PerformActionGeneratedTaskSetId = TaskSetIdNone;
                            MainViewModel.RaiseViewMessageNeededError("Failed to start BCWipe wiping task.");
                            EndBCWipeSession();
                            return;
                        }
                        if (taskSetState.Status == TaskSetStatus.Finished || taskSetState.Status == TaskSetStatus.Deleted || taskSetState.Status == TaskSetStatus.Stopped)
                        {
                            EndBCWipeSession();
                            return;
                        }
                        DebugLogger.Instance.Log(string.Format("Received task set status {0}", taskSetState.Status));
                    }
                }
            }
        }

        /// <summary>
        /// Attempts to open BCWipe Task Manager Pipe for communications
        /// </summary>
        /// <returns>True, if the Privacy Guard mode on event was sent</returns>
        private bool BeginBCWipeSession()
        {
            // Handlers are attached before the mode-on event is sent, so the ComputerState reply
            // cannot be missed.
            MainViewModel.IsBCWipeUsable = false;
            MainViewModel.ServiceModel.PacketReceived += ServiceModel_PacketReceived;
            MainViewModel.ServiceModel.NonWorkingState += ServiceModel_NonWorkingState;

            try
            {
               MainViewModel.ServiceModel.SendEventPrivacyGuardModeOn(Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Events.Event.EventIdPrivacyGuard);

                return true;
            }
            catch (SystemException e)
            {
                throw new ApplicationException("Error sending Privacy Guard mode on event to BCWipe Task Manager service. ", e);                
            }
        }

        private void ServiceModel_NonWorkingState(NonWorkingStateEventArgs eventArgs)
        {
            DebugLogger.Instance.Log(@"BCWipe service model is in non-working state");
        }

        /// <summary>
        /// Ends current BCWipe session and releases its connection, releases Task Manager service for other users (klients)
        /// </summary>
        private void EndBCWipeSession()
        {
            // The handlers must be detached before the session is released, or a later session of
            // this element would process packets twice.
            MainViewModel.ServiceModel.PacketReceived -= ServiceModel_PacketReceived;
            MainViewModel.ServiceModel.NonWorkingState -= ServiceModel_NonWorkingState;
            MainViewModel.EndBCWipeSession();
        }

        private string GetPerformActionGeneratedTaskSetName()
        {
            var name = string.Empty;
            switch (Id)
            {
                case IdShowActivity:
                    name = "Privacy Guard: wipe activity history";
                    break;
                case IdExplorerSearchHistory:
                    name = "Privacy Guard: wipe Explorer search history";
                    break;
                case IdExplorerFrequent:
                    name = "Privacy Guard: wipe Explorer recent items";
                    break;
                case IdMSEdgePassManager:
                    name = "Privacy Guard: wipe Edge saved passwords";
                    break;
                case IdMSEdgePayment:
                    name = "Privacy Guard: wipe Edge saved payment cards";
                    break;
                case IdSearchBoxHistory:
                    name = "Privacy Guard: wipe Search box history";
                    break;
                default:
                    name = "Privacy Guard: generated task";
                    break;
            }
            return name;
        }

        /// <summary>
        /// Gets message to be shown by privacy elements after a perform action is complete
        /// </summary>
        /// <param name="actionId"></param>
        /// <returns></returns>
        public string GetActionSuccessfullyCompletedMessage(string actionId=null)
        {
            var msg = string.Empty;
            // The task-created message is shown only when the BCWipe GUI is installed and the
            // software was not marked unusable; otherwise the message names what was deleted.
            if (BCWipeSharedSoftware.IsInstalledBCWipeGui && PerformActionGeneratedTaskSetId != TaskSetIdUnusableSoftware)
            {
                msg = "The wiping task was successfully created.";
            }
            else 
            {
                switch (Id)
                {
                    case IdShowActivity:
                        msg = "Activity history was successfully deleted.";
                        break;
                    case IdSearchBoxHistory:
                        msg = "Search box history was successfully deleted.";
                        break;
                    case IdMSEdgePassManager:
                        msg = "Saved passwords were successfully deleted.";
                        break;
                    case IdMSEdgePayment:
                        msg = "Saved payment cards were successfully deleted.";
                        break;
                    case IdExplorerFrequent:
                        msg = "Explorer recent items were successfully deleted.";
                        break;
                    case IdExplorerSearchHistory:
                        msg = "Explorer search history was successfully deleted.";
                        break;
                    default:
                        msg = "The operation completed successfully.";
                        break;
                }
            }
            return msg;     
        }

        /// <summary>
        /// Sets privacy state as it used to be when privacy state as if initial state and no changes were made
        /// </summary>
        public void SetNotRecentlyChanged()
        {
            _isRecentlyChanged = false;
        }

        /// <summary>
        /// Elements are equal when their states match and they have the same checked radio button,
        /// with neither checked also counting as a match. other must not be null.
        /// </summary>
        public bool Equals(GroupElementViewModel other)
        {
            if (State == other.State)
            {
                if (CheckedRadioButton == null && other.CheckedRadioButton != null || CheckedRadioButton != null && other.CheckedRadioButton == null)
                {
                    return false;
                }
                if (CheckedRadioButton == null && other.CheckedRadioButton == null)
                {
                    return true;
                }

                return CheckedRadioButton.Equals(other.CheckedRadioButton);
            }
            return false;
        }
    }
}
