/*
 * Holds the on/off state of the task-set and settings actions as bindable properties, and each
 * setter raises a change notification. CreateSelectedTaskSetCopy and DeleteSelectedTaskSet have no
 * storage of their own and follow ViewSelectedTaskSet. Set and Clear switch every stored flag at
 * once, and RaiseAll re-announces all six properties without changing any value.
 */
using GalaSoft.MvvmLight;

namespace Jalsalio.UI.BCWipeGUI.ViewModel
{
    public class EnabilityFlags : ObservableObject
    {
        public bool _addTaskSet;
        public bool AddTaskSet
        {
            get { return _addTaskSet; }
            set
            {
                _addTaskSet = value;
                RaisePropertyChanged("AddTaskSet");
            }
        }

        private bool _selectTaskSet;
        public bool SelectTaskSet
        {
            get { return _selectTaskSet; }
            set
            {
                _selectTaskSet = value;
                RaisePropertyChanged("SelectTaskSet");
            }
        }

        private bool _viewSelectedTaskSet;
        public bool ViewSelectedTaskSet
        {
            get { return _viewSelectedTaskSet; }
            set
            {
                _viewSelectedTaskSet = value;
                RaisePropertyChanged("ViewSelectedTaskSet");
                // The two derived properties below read this flag, so bindings to them are
                // notified here too.
                RaisePropertyChanged("CreateSelectedTaskSetCopy");
                RaisePropertyChanged("DeleteSelectedTaskSet");
            }
        }

        public bool CreateSelectedTaskSetCopy
        {
            get { return ViewSelectedTaskSet; }
        }

        public bool DeleteSelectedTaskSet
        {
            get { return ViewSelectedTaskSet; }
        }

        private bool _changeAppSettings;
        public bool ChangeAppSettings
        {
            get { return _changeAppSettings; }
            set
            {
                _changeAppSettings = value;
                RaisePropertyChanged("ChangeAppSettings");
            }
        }

        /// <summary>
        /// Each assignment goes through its setter, so one call raises six notifications, three of
        /// them from ViewSelectedTaskSet.
        /// </summary>
        public void Set()
        {
            AddTaskSet = true;
            SelectTaskSet = true;
            ViewSelectedTaskSet = true;
            ChangeAppSettings = true;
        }

        public void Clear()
        {
            AddTaskSet = false;
            SelectTaskSet = false;
            ViewSelectedTaskSet = false;
            ChangeAppSettings = false;
        }

        /// <summary>
        /// Notifies listeners of all six properties, derived ones included, for cases where backing
        /// values changed without going through the setters.
        /// </summary>
        public void RaiseAll()
        {
            RaisePropertyChanged("AddTaskSet");
            RaisePropertyChanged("SelectTaskSet");
            RaisePropertyChanged("ViewSelectedTaskSet");
            RaisePropertyChanged("CreateSelectedTaskSetCopy");
            RaisePropertyChanged("DeleteSelectedTaskSet");
            RaisePropertyChanged("ChangeAppSettings");
        }
    }
}
