/*
 * Configures the app once at startup. It starts and registers the logger, then registers the
 * resource text provider, the production API settings and the data, offline, synchronization and
 * Azure AD services in the MvvmCross container. Next it prepares the local database and builds and
 * registers a validated AutoMapper mapper. It ends by registering AppStart as the custom start and
 * loading the messenger plugin.
 */
using AutoMapper;
using DalreZa.Contracts.Services;
using MvvmCross;
using MvvmCross.Plugin.ResxLocalization;
using MvvmCross.ViewModels;
using DalreZa.Core.Data;
using DalreZa.Core.Mapping;
using DalreZa.Core.Models;
using DalreZa.Core.Services;
using DalreZa.Core.Services.Interfaces;
using DalreZa.Lang;
using Microsoft.EntityFrameworkCore;

namespace DalreZa.Core
{
    public class App : MvxApplication
    {
        public static object currentActivity { get; set; }
        public static bool isAzureAuthenticated { get; set; }
        public static bool isFromUserIdUrl { get; set; }
        public override void Initialize()
        {
            base.Initialize();
            // Start is a static call made before the ILogger instance is registered, so logging is
            // running before anything can resolve it.
            AppCentreLogger.Start();
            Mvx.IoCProvider.RegisterSingleton<ILogger>(new AppCentreLogger());
            // localization
            var textProvider = new MvxResxTextProvider(Translations.All);
            // BaseViewModel resolves this provider in a field initializer, so it must be
            // registered before any view model is built.
            Mvx.IoCProvider.RegisterSingleton<MvvmCross.Localization.IMvxTextProvider>(textProvider);
            // environment
            Mvx.IoCProvider.RegisterSingleton<IApiConfig>(new ApiConfigProduction());
            // services
            Mvx.IoCProvider
                .RegisterSingleton<IDataService>(() => 
                        Mvx.IoCProvider.IoCConstruct<DataService>());

            // Each service is registered with a factory, so it is built once, on first resolve,
            // with constructor arguments filled from the container.
            Mvx.IoCProvider
                .RegisterSingleton<IOfflineDataService>(() =>
                    Mvx.IoCProvider.IoCConstruct<OfflineDataService>());

            Mvx.IoCProvider
                .RegisterSingleton<ISynchronizationService>(() =>
                    Mvx.IoCProvider.IoCConstruct<SynchronizationService>());

            Mvx.IoCProvider
                .RegisterSingleton<IAzureAdAuthenticationService>(() =>
                    Mvx.IoCProvider.IoCConstruct<AzureAdAuthenticationService>());
            using (var context = new MobileDbContext())
            {
                context.Database.EnsureCreated();
                // Migration finishes before the context is disposed.
                context.Database.Migrate();
            }

            // mapping
            var config = new MapperConfiguration(cfg =>
            {
                cfg.AddProfile<UserProfileMapping>();
                cfg.AddProfile<CheckListMapping>();
                cfg.AddProfile<InspectionDetailsMapping>();
            });

            // Throws at startup if any profile leaves a destination member unmapped, rather than
            // failing at the first map call.
            config.AssertConfigurationIsValid();
            var mapper = config.CreateMapper();
            Mvx.IoCProvider.RegisterSingleton<IMapper>(mapper);

            RegisterCustomAppStart<AppStart>();
            new MvvmCross.Plugin.Messenger.Plugin().Load();

        }
    }
}
