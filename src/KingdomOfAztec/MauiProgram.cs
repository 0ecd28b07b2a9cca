using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Core;
using KingdomOfAztec.Services.Implementation;
using KingdomOfAztec.Services.Interfaces;
using KingdomOfAztec.ViewModels;
using KingdomOfAztec.ViewModels.Popups;
using KingdomOfAztec.Views;
using KingdomOfAztec.Views.Popups;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Compatibility.Hosting;
using epj.ProgressBar.Maui;

#if ANDROID
using KingdomOfAztec.Platforms.Android;
using KingdomOfAztec.Platforms.Android.NativeServices;
#endif

namespace KingdomOfAztec
{
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder()
                .UseMauiApp<App>()
                .UseMauiCommunityToolkitCore()
                .UseMauiCommunityToolkit()
                .UseMauiCompatibility()
                .UseProgressBar()
                .ConfigureFonts(fonts =>
                {
                    fonts.AddFont("AbrilFatface-Regular.ttf", "Abril");
                    fonts.AddFont("Montserrat-Regular.ttf", "Monts");
                    fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                    fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
                });

#if __ANDROID__


            builder.ConfigureMauiHandlers(handlers =>
            {
                handlers.AddCompatibilityRenderer(typeof(KingdomOfAztec.CustomRenders.GradientLabel), typeof(KingdomOfAztec.Platforms.Android.Ovverides.GradientLabelRenderer));
            });
#endif
            RegisterOtherServices(builder);
            RegisterViewModels(builder);
            RegisterViews(builder);
            RegisterAndroidServices(builder);
            RegisterPopups(builder);

            return builder.Build();
        }
        private static void RegisterViews(MauiAppBuilder builder)
        {
            builder.Services.AddTransient<MenuPage>();
            builder.Services.AddTransient<SettingsPage>();
            builder.Services.AddTransient<RewardPage>();
            builder.Services.AddTransient<PrivacyPage>();

            builder.Services.AddTransient<SplashPage>();
            builder.Services.AddTransient<BannerPage>();
            builder.Services.AddTransient<HelperPage>();

            builder.Services.AddTransient<FirstGamePage>();
            builder.Services.AddTransient<SecondGamePage>();
            builder.Services.AddTransient<FirstGameHelperPage>();
            builder.Services.AddTransient<ThirdGamePage>();

        }
        private static void RegisterViewModels(MauiAppBuilder builder)
        {
            builder.Services.AddTransient<MenuPageViewModel>();
            builder.Services.AddTransient<SettingsPageViewModel>();
            builder.Services.AddTransient<RewardPageViewModel>();
            builder.Services.AddTransient<PrivacyPageViewModel>();

            builder.Services.AddTransient<SplashPageViewModel>();
            builder.Services.AddTransient<HelperPageViewModel>();

            builder.Services.AddTransient<FirstGamePageViewModel>();
            builder.Services.AddTransient<SecondGamePageViewModel>();
            builder.Services.AddTransient<ThirdGamePageViewModel>();
            builder.Services.AddTransient<ChangeBetPopupViewModel>();
            builder.Services.AddTransient<BonusGamePopupViewModel>();
            builder.Services.AddTransient<FirstGameHelperPageViewModel>();
        }

        private static void RegisterPopups(MauiAppBuilder builder)
        {
            builder.Services.AddTransient<ChangeBetPopup>();
            builder.Services.AddTransient<BonusGamePopup>();
            builder.Services.AddTransientPopup<BonusGamePopup, BonusGamePopupViewModel>();
        }

        private static void RegisterOtherServices(MauiAppBuilder builder)
        {
            builder.Services.AddSingleton<IAppSettings, AppSettings>();
            builder.Services.AddSingleton<IBannerCaller, BannerCaller>();

            builder.Services.AddSingleton<IPopupService, PopupService>();
            builder.Services.AddSingleton<IAudioController, AudioController>();
        }

        private static void RegisterAndroidServices(MauiAppBuilder builder)
        {
#if __ANDROID__
            builder.Services.AddSingleton<DeviceOrientationService>();

#endif
        }

    }
}
