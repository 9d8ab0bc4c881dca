// Stand-in for MvvmCross: navigation and the presenter that the platform registers.
using System;
using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace MvvmCross.Navigation
{
    public interface IMvxNavigationService
    {
        Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel;

        Task<bool> Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>;

        Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param) where TViewModel : IMvxViewModel<TParameter, TResult>;

        Task<bool> Close(IMvxViewModel viewModel);

        Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result);
    }

    /// <summary>
    /// Shows and closes the view of a view model; false when it has no view.
    /// </summary>
    public interface IMvxViewPresenter
    {
        bool Show(IMvxViewModel viewModel);

        bool Close(IMvxViewModel viewModel);
    }

    public class MvxNavigationService : IMvxNavigationService
    {
        private IMvxViewPresenter Presenter => Mvx.IoCProvider.CanResolve(typeof(IMvxViewPresenter)) ? Mvx.IoCProvider.Resolve<IMvxViewPresenter>() : null;

        /// <summary>
        /// Creates the view model and runs Prepare, Prepare(parameter) and Initialize, as a view
        /// started without navigation does too.
        /// </summary>
        public static IMvxViewModel Load(Type viewModelType, Action<IMvxViewModel> prepare, out Task initialized)
        {
            var viewModel = (IMvxViewModel)Mvx.IoCProvider.IoCConstruct(viewModelType);
            viewModel.Prepare();
            prepare?.Invoke(viewModel);
            initialized = viewModel.Initialize();
            return viewModel;
        }

        private async Task<IMvxViewModel> Show(Type viewModelType, Action<IMvxViewModel> prepare)
        {
            var viewModel = Load(viewModelType, prepare, out var initialized);
            await initialized;
            // When no presenter is registered, or it shows no view, this stub calls ViewCreated,
            // ViewAppearing and ViewAppeared itself; in MvvmCross those calls come from the view,
            // not from the navigation service.
            if (Presenter?.Show(viewModel) != true)
            {
                viewModel.ViewCreated();
                viewModel.ViewAppearing();
                viewModel.ViewAppeared();
            }
            return viewModel;
        }

        public async Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel
        {
            await Show(typeof(TViewModel), null);
            return true;
        }

        public async Task<bool> Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>
        {
            await Show(typeof(TViewModel), vm => ((TViewModel)vm).Prepare(param));
            return true;
        }

        public async Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param) where TViewModel : IMvxViewModel<TParameter, TResult>
        {
            var closed = new TaskCompletionSource<object>();
            await Show(typeof(TViewModel), vm =>
            {
                ((TViewModel)vm).CloseCompletionSource = closed;
                ((TViewModel)vm).Prepare(param);
            });
            return (TResult)await closed.Task;
        }

        public Task<bool> Close(IMvxViewModel viewModel)
        {
            // Likewise, without a presenter that closes a view, this stub runs the closing calls
            // itself, and it reports true in every case.
            if (Presenter?.Close(viewModel) != true)
            {
                viewModel.ViewDisappearing();
                viewModel.ViewDisappeared();
                viewModel.ViewDestroy(true);
            }
            return Task.FromResult(true);
        }

        public Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result)
        {
            viewModel.CloseCompletionSource?.TrySetResult(result);
            return Close(viewModel);
        }
    }
}
