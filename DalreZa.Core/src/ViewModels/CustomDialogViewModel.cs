using System.Threading.Tasks;
using DalreZa.Contracts.Services;
using DalreZa.Core.Models;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace DalreZa.Core.ViewModels
{
    /// <summary>
    /// A dialog with a title, a text and two buttons; closes with true for OK and false for Cancel.
    /// </summary>
    public class CustomDialogViewModel : BaseViewModel, IMvxViewModel<CustomDialogDetails, bool>
    {
        public CustomDialogViewModel(IMvxNavigationService navigation, ILogger logger, IMvxMessenger messenger)
            : base(navigation, logger, messenger)
        {
        }

        public CustomDialogDetails Details { get; private set; }

        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        public void Prepare(CustomDialogDetails parameter)
        {
            Details = parameter;
        }

        public IMvxAsyncCommand OkCommand => new MvxAsyncCommand(() => navigation.Close(this, true));

        public IMvxAsyncCommand CancelCommand => new MvxAsyncCommand(() => navigation.Close(this, false));
    }
}
