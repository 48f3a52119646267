/*
 * Pairs each navigable view model with a view and keeps each pair in a dictionary keyed by a bind
 * id string. The view type is found by swapping the "ViewModel" suffix for "View" in the view
 * model's type name and resolving that name through IoC. Appear looks up or creates the pair and
 * then asks the view to appear. Disappear, called from either side, removes the pair, notifies the
 * other side and disposes the pair. Pairs hold weak references, so a pair whose view or view model
 * has been collected is dropped the next time TryGetBind meets it. View models created ahead of
 * time by Register<TViewModel> live in a second dictionary that GetViewModel checks first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ObvaVex.Components.ViewModels;

namespace ObvaVex.Components.Services
{
    /// <summary>
    /// Implements a generic navigator component.
    /// </summary>
    public class Navigator : DisposableEntity
    {
        #region Fields

        private const string ModelSufix = "Model";
        /// <summary>
        /// Suffixes swapped by GetBindingName to turn a view model type name into its view type
        /// name and back.
        /// </summary>
        private const string ViewModelSufix = "ViewModel";
        private const string ViewSufix = "View";

        /// <summary>
        /// Keyed by bind id. An entry can outlive its objects until TryGetBind finds it dead and
        /// removes it.
        /// </summary>
        private readonly Dictionary<string, ViewModelViewBind> bindings = new Dictionary<string, ViewModelViewBind>();
        /// <summary>
        /// Holds strong references to view models made by Register&lt;TViewModel&gt;. Disappear and
        /// OnDispose change only bindings, so an entry here stays after its pair is gone.
        /// </summary>
        private readonly Dictionary<string, INavigableViewModel> registrations = new Dictionary<string, INavigableViewModel>();

        private static Navigator instance;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the singleton instance.
        /// </summary>
        public static Navigator Instance
        {
            get
            {
                // When two threads race here, CompareExchange stores only the first Navigator
                // created. Every caller then returns that stored one, and the other instance is
                // simply discarded.
                if (instance == null)
                    System.Threading.Interlocked.CompareExchange(ref instance, new Navigator(), null);

                return instance;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Resets the singleton instance.
        /// </summary>
        public static void Reset()
        {
            // Disposing clears the pairs, and nulling the field makes the next Instance read build
            // a fresh navigator.
            if (instance != null)
            {
                instance.Dispose();
                instance = null;
            }
        }

        /// <summary>
        /// Find and layout the corresponding view in the current presenter.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        public void Appear(INavigableViewModel viewModel)
        {
            // Find bind
            if (string.IsNullOrEmpty(viewModel.BindId) || !this.TryGetBind(viewModel.BindId, out var bind))
                bind = this.CreateBind(viewModel, viewModel.BindId);

            // Layout view
            bind.View.Appear(viewModel);
        }

        /// <summary>
        /// Removes the corresponding view.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        public void Disappear(INavigableViewModel viewModel)
        {
            // An empty or unknown id, or a dead pair, makes TryGetBind return false, so nothing
            // happens. Otherwise the entry is removed before the view is told to disappear and the
            // pair is disposed.
            if (this.TryGetBind(viewModel.BindId, out ViewModelViewBind bind))
            {
                this.bindings.Remove(viewModel.BindId);
                bind.View.Disappear();
                bind.Dispose();
                bind = null;
            }
        }

        /// <summary>
        /// Removes the corresponding view.
        /// </summary>
        /// <param name="view">The view.</param>
        public void Disappear(INavigableView view)
        {
            // Mirror of the view model overload: starting from the view, it is the view model that
            // gets notified.
            if (this.TryGetBind(view.BindId, out ViewModelViewBind bind))
            {
                this.bindings.Remove(view.BindId);
                bind.ViewModel.Disappear();
                bind.Dispose();
                bind = null;
            }
        }

        /// <summary>
        /// Gets the view for a given view model.
        /// </summary>
        /// <param name="bindId">The bind identifier.</param>
        public INavigableView GetView(string bindId)
        {
            // Returns null for an empty id, an unknown id, or a pair whose weak targets were
            // collected.
            if (this.TryGetBind(bindId, out ViewModelViewBind bind))
                return bind.View;

            return null;
        }

        /// <summary>
        /// Gets an existing view model instance the corresponding the given id.
        /// </summary>
        /// <param name="bindId">The bind identifier.</param>
        public INavigableViewModel GetViewModel(string bindId)
        {
            // A registration wins over a pair with the same id. For example, after
            // Register<X>("main") and an Appear of that view model, both maps hold "main" and the
            // registered instance is returned.
            if (!this.registrations.TryGetValue(bindId, out var viewModel) &&
                this.TryGetBind(bindId, out ViewModelViewBind bind))
                viewModel = bind.ViewModel;

            return viewModel;
        }

        /// <summary>
        /// Gets an existing view model instance the corresponding the given id.
        /// </summary>
        /// <typeparam name="TViewModel">The type of the view model.</typeparam>
        /// <param name="bindId">The bind identifier.</param>
        public TViewModel GetViewModel<TViewModel>(string bindId)
            where TViewModel : class, INavigableViewModel
        {
            // A null result passes through as null. An instance of another type throws
            // InvalidCastException.
            return (TViewModel)this.GetViewModel(bindId);
        }

        /// <summary>
        /// Gets the view model for the given instance of a view in the design time.
        /// </summary>
        /// <param name="view">The view.</param>
        public object GetDesignerViewModel(INavigableView view)
        {
            // Design-time path: maps the view's full type name to a view model name and creates a
            // new instance with the public parameterless constructor. The instance is neither
            // registered nor bound, and null comes back when IoC knows no such type.
            var viewModelTypeName = GetViewModelName(view.GetType().ToString());
            var viewModelType = IoC.Instance.ResolveType(viewModelTypeName);

            if (viewModelType != null)
                return Activator.CreateInstance(viewModelType);

            return null;
        }

        /// <summary>
        /// Registers a view model with the given bind id.
        /// </summary>
        /// <typeparam name="TViewModel">Type of the view model.</typeparam>
        /// <param name="bindId">The bind identifier.</param>
        public TViewModel Register<TViewModel>(string bindId)
            where TViewModel : class, INavigableViewModel
        {
            // Find existing registration
            if (!this.registrations.TryGetValue(bindId, out var viewModel))
            {
                // Only the first call for an id resolves a view model and stamps the id on it.
                // Later calls return that same instance, and the cast below throws if it is not a
                // TViewModel.
                viewModel = IoC.Instance.Resolve<TViewModel>();
                viewModel.BindId = bindId;
                this.registrations.Add(bindId, viewModel);
            }

            return (TViewModel)viewModel;
        }

        /// <summary>
        /// Registers the binding of a viewModel and view.
        /// </summary>
        /// <param name="viewModel">View model.</param>
        /// <param name="view">View.</param>
        public void Register(INavigableViewModel viewModel, INavigableView view)
        {
            // A pair is created only when no live pair exists under the view model's id. An
            // existing pair is kept as is, even if it holds a different view.
            if (string.IsNullOrEmpty(viewModel.BindId) || !this.TryGetBind(viewModel.BindId, out var bind))
                this.CreateBind(viewModel, view, viewModel.BindId);
        }

        /// <summary>
        /// When overriden, allows to clean managed resources.
        /// </summary>
        protected override void OnDispose()
        {
            // Unregister
            this.bindings.Clear();

            // Dispose
            base.OnDispose();
        }

        private static string GetViewModelName(string viewName)
        {
            return GetBindingName(viewName, ViewSufix, ViewModelSufix);
        }

        private static string GetViewName(string viewModelName)
        {
            return GetBindingName(viewModelName, ViewModelSufix, ViewSufix);
        }

        private static string GetBindingName(string input, string fromSufix, string toSufix)
        {
            // The name must have a namespace segment equal to the suffix plus "s" and a type name
            // ending in the suffix. For example, "App.ViewModels.MainViewModel" gives begin "App."
            // and mid "s.Main", so the result is "App.Views.MainView". A name that does not match
            // is returned unchanged.
            var from = $@"(?<begin>(.)+\.){fromSufix}(?<mid>s\.(.)+){fromSufix}$";
            var to = $"${{begin}}{toSufix}${{mid}}{toSufix}";

            return Regex.Replace(input, from, to);
        }

        private ViewModelViewBind CreateBind(INavigableViewModel viewModel, string bindId)
        {
            // Get view type
            var viewName = GetViewName(viewModel.GetType().ToString());
            // Null when IoC cannot resolve the derived name, which ends in the exception below.
            var viewType = IoC.Instance.ResolveType(viewName);

            // View model is not valid
            if (viewType == null)
                throw new ApplicationException($"Unknown view type '{viewName}'");

            // Create new from IoC
            var view = IoC.Instance.Resolve<INavigableView>(viewType);
            return this.CreateBind(viewModel, view, bindId);
        }

        /// <summary>
        /// The bind id is taken from the argument, then from the view's BindId, and otherwise from
        /// a new GUID, so every pair gets a non-empty key.
        /// </summary>
        private ViewModelViewBind CreateBind(INavigableViewModel viewModel, INavigableView view, string bindId)
        {
            // Use view bindId
            if (string.IsNullOrEmpty(bindId))
                bindId = view.BindId;

            // Create new bind id
            if (string.IsNullOrEmpty(bindId))
                bindId = Guid.NewGuid().ToString();

            // Create bind
            if (!this.TryGetBind(bindId, out var bind))
            {
                // Only reached when no live pair uses the id. If one does, it is returned and
                // neither object's BindId is changed.
                bind = new WeakViewModelViewBind(viewModel, view);
                this.bindings.Add(bindId, bind);
                // Both sides carry the same id, so later lookups starting from the view model or
                // from the view find this pair.
                viewModel.BindId = view.BindId = bindId;
            }

            return bind;
        }

        private bool TryGetBind(string bindId, out ViewModelViewBind bind)
        {
            // An empty id never matches, so callers can treat it as "no pair yet".
            if (string.IsNullOrEmpty(bindId))
            {
                bind = null;
                return false;
            }

            if (!this.bindings.TryGetValue(bindId, out bind))
                return false;

            // A pair whose view or view model has been collected is removed here on lookup, so
            // callers never get back a pair with a missing side.
            if (!bind.IsAlive)
            {
                this.bindings.Remove(bindId);
                bind = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Strong-reference pair that is always alive. The navigator itself creates only the weak
        /// subclass, whose overrides replace these members.
        /// </summary>
        private class ViewModelViewBind : DisposableEntity
        {
            private readonly INavigableViewModel viewModel;
            private readonly INavigableView view;

            public virtual bool IsAlive => true;

            public virtual INavigableViewModel ViewModel => this.viewModel;

            public virtual INavigableView View => this.view;

            public ViewModelViewBind(INavigableViewModel viewModel, INavigableView view)
            {
                this.viewModel = viewModel;
                this.view = view;
            }
        }

        private class WeakViewModelViewBind : ViewModelViewBind
        {
            private readonly WeakReference<INavigableViewModel> viewModelRef;
            private readonly WeakReference<INavigableView> viewRef;

            /// <summary>
            /// Alive only while both weak targets still exist, so the navigator does not keep views
            /// or view models from being collected.
            /// </summary>
            public override bool IsAlive => this.ViewModel != null && this.View != null;

            public override INavigableViewModel ViewModel
            {
                get
                {
                    this.viewModelRef.TryGetTarget(out var viewModel);
                    return viewModel;
                }
            }

            public override INavigableView View
            {
                get
                {
                    this.viewRef.TryGetTarget(out var view);
                    return view;
                }
            }

            /// <summary>
            /// Passes nulls to the base because the overridden properties read the weak references
            /// and never the base fields.
            /// </summary>
            public WeakViewModelViewBind(INavigableViewModel viewModel, INavigableView view)
                : base(null, null)
            {
                this.viewModelRef = new WeakReference<INavigableViewModel>(viewModel);
                this.viewRef = new WeakReference<INavigableView>(view);
            }
        }

        #endregion
    }
}
