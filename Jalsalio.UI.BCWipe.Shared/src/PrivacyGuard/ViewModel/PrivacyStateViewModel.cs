/*
 * Presents the whole privacy state as an ordered list of CategoryViewModel objects and derives its
 * summary flags and counts from them. The constructor turns a PrivacyState model into category
 * view models, the explicit conversion turns them back, and Clone goes through both. UpdateFrom
 * merges another instance in by category Id, and RaisePropertiesChanged passes change
 * notifications down to every category. Category rebuilding and the recent-change check run inside
 * MainViewModel.Lock, and MainViewModel is fetched from SimpleIoc on each access.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL;
using GalaSoft.MvvmLight;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.WPF;
using Jalsalio.UI.Windows.Diagnostics;

namespace Jalsalio.UI.BCWipe.Shared.PrivacyGuard.ViewModel
{
    public class PrivacyStateViewModel : Jalsalio.UI.MVVM.ViewModel.ViewModelBase, IEquatable<PrivacyStateViewModel>, IViewModel
    {
        #region Properties and fields
        CategoryViewModel _selectedCategory;
        string _jalsalioSignature;

        /// <summary>
        /// Creates a new, separate CategoryViewModel on every access rather than returning a shared
        /// one.
        /// </summary>
        public static CategoryViewModel Default { get => new CategoryViewModel(); }

        public ViewBindables ViewBindables { get; set; }

        public CategoryViewModel SelectedCategory
        {
            get => _selectedCategory;
            set
            {
                _selectedCategory = value;
                RaisePropertyChanged(nameof(SelectedCategory));
            }
        }
        
        public string JalsalioSignature
        {
            get => _jalsalioSignature;

            set
            {
                _jalsalioSignature = value;
                RaisePropertyChanged(nameof(JalsalioSignature));
            }
        }

        /// <summary>
        /// Reads true only when every category suppresses save/load, which also holds when there
        /// are no categories; setting it writes the same value to each category.
        /// </summary>
        public bool SuppressSaveLoad
        {
            get => Categories.All(cat => cat.SuppressSaveLoad);
            set { foreach (var c in Categories) c.SuppressSaveLoad = value; }
        }

        /// <summary>
        /// Sums the categories' counts, e.g. categories with 3 and 5 elements give 8; no categories
        /// give 0.
        /// </summary>
        public int ElementsCount
        {
            get
            {
                var ret = 0;

                foreach (var category in Categories)
                    ret += category.ElementsCount;

                return ret;
            }
        }

        public double RecommendedElementsCount
        {
            get
            {
                var ret = 0.0;

                foreach (var category in Categories)
                    ret += category.RecommendedElementsCount;

                return ret;
            }
        }

        public double AsRecommendedElementsCount
        {
            get
            {
                var ret = 0.0;

                foreach (var category in Categories)
                    ret += category.AsRecommendedElementsCount;

                return ret;
            }
        }


        /// <summary>
        /// With no categories All returns true, so this and IsOfFullPrivacy both read true and
        /// IsAsRecommendedAndNotOfFullPrivacy reads false.
        /// </summary>
        public bool IsAsRecommended => Categories.All(cat => cat.IsAsRecommended);

        public bool IsNotAsRecommended => !IsAsRecommended;


        public bool IsOfFullPrivacy => Categories.All(cat => cat.IsOfFullPrivacy);

        public bool IsNotOfFullPrivacy => !IsOfFullPrivacy;


        public bool IsAsRecommendedAndNotOfFullPrivacy => IsAsRecommended && !IsOfFullPrivacy;

        public bool RaisePropertiesSilentModeOn { get => _RaisePropertiesSilentModeOn; set => _RaisePropertiesSilentModeOn = value; }

        /// <summary>
        /// Starts true, so an instance built with the parameterless constructor stays silent until
        /// ExecuteInRaisePropertiesSilentMode runs; silence only drops the three aggregate
        /// notifications in RaisePropertiesChanged.
        /// </summary>
        bool _RaisePropertiesSilentModeOn = true;

        public bool IsRecentlyChanged
        {
            get
            {
                bool result = false;
                MainViewModel.Lock(() =>
                {
                    // The category scan runs inside MainViewModel.Lock, the same call used when
                    // the constructor rebuilds Categories.
                    result = Categories.Any(c => c.IsRecentlyChanged);
                });
                return result;
            }
        }

        #endregion

        #region Construction

        public PrivacyStateViewModel() { }

        public PrivacyStateViewModel(PrivacyState privacyState)
        {
            // Runs the build in silent mode, which ends with silent mode switched off for this
            // instance.
            ExecuteInRaisePropertiesSilentMode(() =>
            {
                // A null or empty model list leaves Categories as the empty list it was
                // initialised with.
                if (privacyState.Categories != null && privacyState.Categories.Count > 0)
                    MainViewModel.Lock(() =>
                {
                    Categories.Clear();

                    // Each CategoryViewModel gets its position in the model list, 0 for the first,
                    // 1 for the second and so on, plus a back-reference to this state.
                    int index = 0;

                    foreach (var category in privacyState.Categories)
                        Categories.Add(new CategoryViewModel(category, this, index++));
                });

            });
            // Set even when no categories were loaded; only the parameterless constructor leaves
            // IsEmpty true.
            IsEmpty = false;
        }
        #endregion construction
        public void SetNotRecentlyChanged()
        {
            foreach (var cat in Categories) cat.SetNotRecentlyChanged();
        }

        #region IViewModel members
        public long ViewModelId { get; set; }

        public IList<CategoryViewModel> Categories { get; set; } = new List<CategoryViewModel>();

        /// <summary>
        /// Resolved from the SimpleIoc container on each access rather than cached.
        /// </summary>
        public PrivacyGuardMainViewModel MainViewModel { get => GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<PrivacyGuardMainViewModel>(); }

        public bool IsEmpty { get; private set; } = true;

        public void ProcessDalObject(Jalsalio.UI.MVVM.Model.DAL.DalObject dalObject)
        {
            AppDispatcherThread.Throw(new NotImplementedException());
        }

        public void ApplyRecentValues()
        {
        }

        /// <summary>
        /// Merges src into this instance by category Id: matching categories are updated in place,
        /// categories only in src are appended as the same objects, and categories missing from src
        /// are kept. Any other view-model type hands a TypeInitializationException to
        /// AppDispatcherThread.Throw.
        /// </summary>
        public void UpdateFrom(IViewModel viewModel, bool notUsed = false)
        {
            if (viewModel is PrivacyStateViewModel src)
            {
                IsEmpty = src.IsEmpty;
                foreach (CategoryViewModel category in Categories)
                {
                    var cat = src.Categories.FirstOrDefault(c => c.Id == category.Id);

                    if (cat != null) category.UpdateFrom(cat);
                }
                // add categories, which are not in our main section data
                foreach (CategoryViewModel cat in src.Categories)
                    if (Categories.FirstOrDefault(c => c.Id == cat.Id) == null)
                        Categories.Add(cat);

                JalsalioSignature = src.JalsalioSignature;
            }
            else
                AppDispatcherThread.Throw(new TypeInitializationException(typeof(PrivacyStateViewModel).FullName, null));
        }

        /// <summary>
        /// Round-trips through the PrivacyState conversion, so the copy gets freshly built
        /// categories, while SelectedCategory, JalsalioSignature, ViewBindables and ViewModelId are
        /// not carried over.
        /// </summary>
        public IViewModel Clone()
        {
            return new PrivacyStateViewModel((PrivacyState)this);
        }

        /// <summary>
        /// Pairs categories by Id and compares each pair; only this instance's categories are
        /// walked, so extra categories in other don't make the result false.
        /// </summary>
        public bool Equals(PrivacyStateViewModel other)
        {
            foreach (var category in Categories)
            {
                var cmpCategory = other.Categories.FirstOrDefault(c => c.Id == category.Id);
                if ( cmpCategory == null || !category.Equals(cmpCategory))
                      return false;
            }
            return true;
        }

        /// <summary>
        /// Converts each category to its Category model in list order; with null or no categories
        /// the result's Categories list is not assigned here.
        /// </summary>
        public static explicit operator PrivacyState(PrivacyStateViewModel privacyStateViewModel)
        {
            PrivacyState privacyState = new PrivacyState();

            if (privacyStateViewModel.Categories != null && privacyStateViewModel.Categories.Count > 0)
            {
                privacyState.Categories = new List<Category>();

                foreach (var category in privacyStateViewModel.Categories)
                {
                    if (category == null) DebugLogger.Instance.Log("CategoryViewModel is null", DebugLogger.LogLevel.Warning);
                    privacyState.Categories.Add((Category)category);
                }
            }

            return privacyState;
        }

        /// <summary>
        /// IsEmpty, IsRecentlyChanged, Categories, SelectedCategory and JalsalioSignature are
        /// raised on every call; the three recommendation and full-privacy flags are raised only
        /// outside silent mode.
        /// </summary>
        public void RaisePropertiesChanged()
        {
            RaisePropertyChanged(nameof(IsEmpty));

            if (!RaisePropertiesSilentModeOn)
            {
                RaisePropertyChanged(nameof(IsAsRecommended));
                RaisePropertyChanged(nameof(IsOfFullPrivacy));
                RaisePropertyChanged(nameof(IsAsRecommendedAndNotOfFullPrivacy));
            }

            RaisePropertyChanged(nameof(IsRecentlyChanged));

            RaisePropertyChanged(nameof(Categories));
            // Each category then raises its own notifications.
            foreach (var category in Categories)
            {
                category.RaisePropertiesChanged();
            }


            RaisePropertyChanged(nameof(SelectedCategory));
            RaisePropertyChanged(nameof(JalsalioSignature));
        }
        #endregion

        #region other methods
        /// <summary>
        /// This method is for inner purposes only, use GroupViewModel.IsSelected instead
        /// </summary>
        /// <param name="category"></param>
        [Obsolete("This method is for inner purposes only, use GroupViewModel.IsSelected instead")]
        public void SelectCategoryInternal(CategoryViewModel category = null)
        {
            // First clears the selection on every category and raises IsSelected on each, so a
            // null argument leaves nothing selected.
            SelectedCategory = null;
            foreach (var cat in Categories)
            {
                cat.Select(false);
                cat.RaisePropertyChanged(nameof(CategoryViewModel.IsSelected));
            }

            if (category != null)
            {
                foreach (var cat in Categories)
                {
                    // Matching by Id lets a category from another instance, such as a clone,
                    // select the corresponding one here; only the first match is selected.
                    if (category != null && cat.Id == category.Id)
                    {
                        SelectedCategory = cat;
                        cat.Select(true);
                        cat.RaisePropertyChanged(nameof(CategoryViewModel.IsSelected));
                        break;
                    }
                }
            }
            RaisePropertyChanged(nameof(Categories));
            RaisePropertyChanged(nameof(SelectedCategory));
        }


        /// <summary>
        /// Forwards the post-load step to every category in list order.
        /// </summary>
        public void PostDataLoaded()
        {
            foreach (var cat in Categories)
                cat.PostDataLoaded();
        }

        /// <summary>
        /// Walks category "windows", then its group "notifications", then the element
        /// "notifications", returning null if any level is missing.
        /// </summary>
        public GroupElementViewModel GetGroupElementToastNotifications()
        {
            var windowsCategory = Categories.FirstOrDefault(cat => cat.Id == "windows");
            if (windowsCategory != null)
            {
                var notificationsGroup = windowsCategory.Groups.FirstOrDefault(g => g.Id == "notifications");
                if (notificationsGroup != null)
                {
                    var notificationsElement = notificationsGroup.Elements.FirstOrDefault(e => e.Id == "notifications");
                    if (notificationsElement != null)
                        return notificationsElement;
                }
            }

            return null;
        }

        /// <summary>
        /// The finally block switches silent mode off even when action throws, so after this call
        /// the instance is never left silent.
        /// </summary>
        public void ExecuteInRaisePropertiesSilentMode(System.Action action)
        {
            RaisePropertiesSilentModeOn = true;
            try
            {
                action();
            }
            finally
            {
                RaisePropertiesSilentModeOn = false;
            }
        }

        #endregion other methods
    }

}
