/*
 * Picks the first screen: on the very first launch after install it empties secure storage, then
 * it always opens HomeViewModel.
 */
using System.Threading.Tasks;
using DalreZa.Contracts.Services;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using DalreZa.Core.ViewModels;
using Xamarin.Essentials;

namespace DalreZa.Core
{
	public class AppStart : MvxAppStart
    {
        private readonly ILogger logger;

        public AppStart(IMvxApplication application, IMvxNavigationService navigationService
            , ILogger logger)
            : base(application, navigationService)
        {
            this.logger = logger;
        }

        protected override Task NavigateToFirstViewModel(object hint = null)
        {
            if (VersionTracking.IsFirstLaunchEver)
            {
                // Removes every entry the app put in secure storage, so a fresh install starts
                // with none.
                SecureStorage.RemoveAll();
            }
            return NavigationService.Navigate<HomeViewModel>();
        }
    }
}
