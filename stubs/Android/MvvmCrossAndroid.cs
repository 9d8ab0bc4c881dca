// Stand-in for MvvmCross's Android platform: setup, splash screen, activities bound to view
// models, the presenter, binding sets, the visibility converter and the DroidX list views.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Converters;
using MvvmCross.IoC;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android.Core
{
    public abstract class MvxAndroidSetup
    {
        private static bool initialized;

        /// <summary>
        /// Runs the setup of that type once: platform services, then the app's Initialize.
        /// </summary>
        internal static void EnsureInitialized(Type setupType)
        {
            if (initialized)
            {
                return;
            }
            initialized = true;
            ((MvxAndroidSetup)Activator.CreateInstance(setupType)).Initialize();
        }

        internal static void EnsureInitialized(Assembly appAssembly)
        {
            EnsureInitialized(appAssembly.GetTypes().First(t => typeof(MvxAndroidSetup).IsAssignableFrom(t) && !t.IsAbstract));
        }

        /// <summary>
        /// Where the platform registers its own services.
        /// </summary>
        protected virtual void InitializeFirstChance()
        {
        }

        protected abstract IMvxApplication CreateApp();

        private void Initialize()
        {
            Mvx.IoCProvider = new MvxIoCProvider();
            Mvx.IoCProvider.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService());
            Mvx.IoCProvider.RegisterSingleton<IMvxViewPresenter>(new MvxAndroidViewPresenter());
            Mvx.IoCProvider.RegisterSingleton<IMvxMainThreadAsyncDispatcher>(new MvxAndroidMainThreadDispatcher());
            InitializeFirstChance();
            var application = CreateApp();
            Mvx.IoCProvider.RegisterSingleton(application);
            application.Initialize();
        }
    }

    public abstract class MvxAndroidSetup<TApplication> : MvxAndroidSetup where TApplication : class, IMvxApplication, new()
    {
        protected override IMvxApplication CreateApp() => new TApplication();
    }

    internal class MvxAndroidMainThreadDispatcher : IMvxMainThreadAsyncDispatcher
    {
        /// <summary>
        /// maskExceptions is ignored here; in MvvmCross it decides whether an exception thrown by
        /// the action is caught and logged instead of passed on.
        /// </summary>
        public Task ExecuteOnMainThreadAsync(Action action, bool maskExceptions = true)
        {
            var done = new TaskCompletionSource<object>();
            DeviceLoop.RunOnUiThread(() =>
            {
                action();
                done.TrySetResult(null);
            });
            return done.Task;
        }
    }

    /// <summary>
    /// Shows a view model by starting the app's activity whose base is MvxActivity of that view
    /// model, and finishes it on Close.
    /// </summary>
    internal class MvxAndroidViewPresenter : IMvxViewPresenter
    {
        public bool Show(IMvxViewModel viewModel)
        {
            var activityType = Platforms.Android.Views.MvxActivityTypes.For(viewModel.GetType());
            if (activityType == null)
            {
                DeviceLoop.Print($"[device] {viewModel.GetType().Name} has no view; it runs without one");
                return false;
            }
            DeviceLoop.StartActivity(new Intent(Application.Context, activityType) { ViewModel = viewModel });
            return true;
        }

        public bool Close(IMvxViewModel viewModel)
        {
            var view = Platforms.Android.Views.MvxActivityTypes.Open.FirstOrDefault(a => a.ViewModel == viewModel);
            if (view == null)
            {
                return false;
            }
            ((Activity)view).Finish();
            return true;
        }
    }
}

namespace MvvmCross.Platforms.Android.Views
{
    internal interface IMvxAndroidView
    {
        IMvxViewModel ViewModel { get; }
    }

    internal static class MvxActivityTypes
    {
        internal static readonly List<IMvxAndroidView> Open = new List<IMvxAndroidView>();

        internal static Type For(Type viewModelType) => DeviceLoop.App?.GetTypes()
            .FirstOrDefault(t => !t.IsAbstract && typeof(IMvxAndroidView).IsAssignableFrom(t) && ViewModelTypeOf(t) == viewModelType);

        private static Type ViewModelTypeOf(Type activityType)
        {
            for (var type = activityType; type != null; type = type.BaseType)
            {
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(MvxActivity<>))
                {
                    return type.GetGenericArguments()[0];
                }
            }
            return null;
        }
    }

    public class MvxSplashScreenActivity<TSetup, TApplication> : Activity
        where TSetup : Core.MvxAndroidSetup<TApplication>
        where TApplication : class, IMvxApplication, new()
    {
        private readonly int resourceId;

        public MvxSplashScreenActivity(int resourceId)
        {
            this.resourceId = resourceId;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            if (resourceId != 0)
            {
                SetContentView(resourceId);
            }
            Core.MvxAndroidSetup.EnsureInitialized(typeof(TSetup));
            Mvx.IoCProvider.Resolve<IMvxAppStart>().Start();
        }
    }

    public class MvxActivity<TViewModel> : Activity, IMvxBindingContextOwner, IMvxAndroidView where TViewModel : class, IMvxViewModel
    {
        public TViewModel ViewModel { get; set; }

        IMvxViewModel IMvxAndroidView.ViewModel => ViewModel;

        public IMvxAndroidBindingContext BindingContext { get; } = new MvxAndroidBindingContext();

        IMvxBindingContext IMvxBindingContextOwner.BindingContext => BindingContext;

        /// <summary>
        /// Takes the view model that navigation asked for; an activity started by an intent
        /// creates its own through navigation's steps.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Core.MvxAndroidSetup.EnsureInitialized(GetType().Assembly);
            ViewModel = Intent?.ViewModel as TViewModel ?? (TViewModel)MvxNavigationService.Load(typeof(TViewModel), null, out _);
            BindingContext.DataContext = ViewModel;
            MvxActivityTypes.Open.Add(this);
            OnViewModelSet();
            ViewModel.ViewCreated();
        }

        protected virtual void OnViewModelSet()
        {
        }

        protected override void OnResume()
        {
            base.OnResume();
            ViewModel.ViewAppearing();
            ViewModel.ViewAppeared();
        }

        protected override void OnPause()
        {
            base.OnPause();
            ViewModel.ViewDisappearing();
            ViewModel.ViewDisappeared();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            MvxActivityTypes.Open.Remove(this);
            ((MvxAndroidBindingContext)BindingContext).ClearAllBindings();
            ViewModel.ViewDestroy(IsFinishing);
        }
    }
}

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
    public interface IMvxAndroidBindingContext : IMvxBindingContext
    {
    }

    internal class MvxAndroidBindingContext : IMvxAndroidBindingContext
    {
        private readonly List<Action> clears = new List<Action>();

        public object DataContext { get; set; }

        internal void Add(Action clear) => clears.Add(clear);

        internal void ClearAllBindings()
        {
            clears.ForEach(c => c());
            clears.Clear();
        }
    }
}

namespace MvvmCross.Converters
{
    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
    }
}

namespace MvvmCross.Plugin.Visibility
{
    public class MvxVisibilityValueConverter : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is true ? ViewStates.Visible : ViewStates.Gone;
    }
}

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxBindingContext
    {
        object DataContext { get; set; }
    }

    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; }
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TOwningTarget, TSource> CreateBindingSet<TOwningTarget, TSource>(this TOwningTarget view)
            where TOwningTarget : class, IMvxBindingContextOwner
        {
            return new MvxFluentBindingDescriptionSet<TOwningTarget, TSource>(view);
        }
    }

    public class MvxFluentBindingDescriptionSet<TOwningTarget, TSource> where TOwningTarget : class, IMvxBindingContextOwner
    {
        private readonly TOwningTarget owner;
        private readonly List<MvxFluentBinding> bindings = new List<MvxFluentBinding>();

        public MvxFluentBindingDescriptionSet(TOwningTarget owner)
        {
            this.owner = owner;
        }

        public MvxFluentBindingDescription<TChild, TSource> Bind<TChild>(TChild childObject)
        {
            var binding = new MvxFluentBindingDescription<TChild, TSource>(childObject);
            bindings.Add(binding);
            return binding;
        }

        public void Apply()
        {
            var context = (MvxAndroidBindingContext)owner.BindingContext;
            bindings.ForEach(b => b.Apply(context));
            bindings.Clear();
        }
    }

    public abstract class MvxFluentBinding
    {
        protected object Target { get; set; }

        protected string TargetProperty { get; set; }

        protected string SourceName { get; set; }

        protected Func<object, object> Source { get; set; }

        protected string LocalizationId { get; set; }

        protected IMvxValueConverter Converter { get; set; }

        protected object ConverterParameter { get; set; }

        protected object CommandParameterValue { get; set; }

        /// <summary>
        /// Copies the source to the target now and on every change of the source, on the UI
        /// thread; a Click target executes the bound command.
        /// </summary>
        internal void Apply(MvxAndroidBindingContext context)
        {
            var viewModel = context.DataContext;
            var property = TargetProperty ?? (Target is TextView ? "Text" : null);
            if (LocalizationId != null)
            {
                Set(property, ((IMvxLocalizedTextSourceOwner)viewModel).LocalizedTextSource.GetText(LocalizationId));
                return;
            }
            if (property == "Click")
            {
                // The command's CanExecute is read only when the view is clicked; MvvmCross's
                // click binding also follows CanExecuteChanged and sets the view's Enabled from
                // it, which this stub never does.
                EventHandler click = (s, e) =>
                {
                    var command = Source(viewModel) as ICommand;
                    if (command?.CanExecute(CommandParameterValue) == true)
                    {
                        command.Execute(CommandParameterValue);
                    }
                };
                ((View)Target).Click += click;
                context.Add(() => ((View)Target).Click -= click);
                return;
            }
            Set(property, Source(viewModel));
            if (viewModel is INotifyPropertyChanged notify)
            {
                PropertyChangedEventHandler changed = (s, e) =>
                {
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == SourceName)
                    {
                        DeviceLoop.RunOnUiThread(() => Set(property, Source(viewModel)));
                    }
                };
                notify.PropertyChanged += changed;
                context.Add(() => notify.PropertyChanged -= changed);
            }
        }

        private void Set(string property, object value)
        {
            var info = Target.GetType().GetProperty(property);
            if (Converter != null)
            {
                value = Converter.Convert(value, info.PropertyType, ConverterParameter, CultureInfo.CurrentUICulture);
            }
            if (info.PropertyType == typeof(string) && value != null && !(value is string))
            {
                value = value.ToString();
            }
            info.SetValue(Target, value);
        }

        protected static string MemberName(LambdaExpression expression)
        {
            var body = expression.Body is UnaryExpression unary ? unary.Operand : expression.Body;
            var member = (MemberExpression)body;
            while (member.Expression is MemberExpression inner)
            {
                member = inner;
            }
            return member.Member.Name;
        }
    }

    public class MvxFluentBindingDescription<TTarget, TSource> : MvxFluentBinding
    {
        public MvxFluentBindingDescription(TTarget target)
        {
            Target = target;
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetPropertyPath)
        {
            TargetProperty = MemberName(targetPropertyPath);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(string targetPropertyName)
        {
            TargetProperty = targetPropertyName;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourcePropertyPath)
        {
            SourceName = MemberName(sourcePropertyPath);
            var getter = sourcePropertyPath.Compile();
            Source = viewModel => getter((TSource)viewModel);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> ToLocalizationId(string localizationId)
        {
            LocalizationId = localizationId;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> WithConversion<TValueConverter>() where TValueConverter : IMvxValueConverter, new()
        {
            return WithConversion(new TValueConverter());
        }

        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(IMvxValueConverter converter, object converterParameter = null)
        {
            Converter = converter;
            ConverterParameter = converterParameter;
            return this;
        }

        /// <summary>
        /// The mode is ignored: every binding here copies only from view model to view, so OneWay
        /// changes nothing, whereas MvvmCross sets the binding's mode with it.
        /// </summary>
        public MvxFluentBindingDescription<TTarget, TSource> OneWay() => this;

        public MvxFluentBindingDescription<TTarget, TSource> CommandParameter(object parameter)
        {
            CommandParameterValue = parameter;
            return this;
        }
    }
}

namespace MvvmCross.DroidX
{
    public class MvxSwipeRefreshLayout : ViewGroup
    {
        public bool Refreshing { get; set; }
    }
}

namespace MvvmCross.DroidX.RecyclerView
{
    public class MvxRecyclerView : AndroidX.RecyclerView.Widget.RecyclerView
    {
        private IEnumerable itemsSource;

        public MvxRecyclerView()
        {
            SetAdapter(new MvxRecyclerAdapter(null) { RecyclerView = this });
        }

        /// <summary>
        /// Rows are rebuilt only when ItemsSource is assigned, so adding to or removing from the
        /// same collection shows nothing; MvvmCross's adapter follows INotifyCollectionChanged and
        /// updates its rows.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get => itemsSource;
            set
            {
                itemsSource = value;
                ((MvxRecyclerAdapter)GetAdapter()).ItemsSource = value;
                Rebuild();
            }
        }

        public ICommand ItemClick { get; set; }

        public new MvxRecyclerAdapter Adapter
        {
            get => (MvxRecyclerAdapter)GetAdapter();
            set
            {
                value.RecyclerView = this;
                value.ItemsSource = itemsSource;
                SetAdapter(value);
            }
        }

        internal override void OnItemClick(int position)
        {
            var item = Adapter.GetItem(position);
            if (ItemClick?.CanExecute(item) == true)
            {
                ItemClick.Execute(item);
            }
        }
    }

    /// <summary>
    /// Shows each item of ItemsSource; by default in the list's MvxItemTemplate layout, whose views
    /// carry MvxBind="Text Path" (or "Visibility Path" for a bool).
    /// </summary>
    public class MvxRecyclerAdapter : AndroidX.RecyclerView.Widget.RecyclerView.Adapter
    {
        public MvxRecyclerAdapter(IMvxAndroidBindingContext bindingContext)
        {
            BindingContext = bindingContext;
        }

        protected IMvxAndroidBindingContext BindingContext { get; }

        internal MvxRecyclerView RecyclerView { get; set; }

        public IEnumerable ItemsSource { get; set; }

        public override int ItemCount => ItemsSource?.Cast<object>().Count() ?? 0;

        public object GetItem(int position) => ItemsSource.Cast<object>().ElementAt(position);

        public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var template = RecyclerView.Attributes["MvxItemTemplate"];
            var layout = DeviceLoop.ResourceId("Layout", template.Substring(template.IndexOf('/') + 1));
            return new MvxRecyclerViewHolder(LayoutInflater.From(Application.Context).Inflate(layout, parent, false));
        }

        public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, int position)
        {
            var item = GetItem(position);
            foreach (var view in holder.ItemView.All().Where(v => v.Attributes.ContainsKey("MvxBind")))
            {
                // Only "Target Path" pairs split on ';' are read, with Visibility and Text as the
                // only targets and the path as one property name; values are copied once, with no
                // converters and no updates when the item changes, unlike MvvmCross's binding
                // language and live item bindings.
                foreach (var description in view.Attributes["MvxBind"].Split(';'))
                {
                    var parts = description.Trim().Split(' ', 2);
                    var value = item.GetType().GetProperty(parts[1].Trim()).GetValue(item);
                    if (parts[0] == "Visibility")
                    {
                        view.Visibility = value is true ? ViewStates.Visible : ViewStates.Gone;
                    }
                    else if (view is TextView text)
                    {
                        text.Text = value?.ToString();
                    }
                }
            }
        }

        private class MvxRecyclerViewHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder
        {
            public MvxRecyclerViewHolder(View itemView) : base(itemView)
            {
            }
        }
    }
}
