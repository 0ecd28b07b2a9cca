/*
 * Builds the shell and registers routes for pages reached from the menu, so Shell navigation can
 * turn these route strings into page types.
 */
using CommunityToolkit.Maui.Views;
using KingdomOfAztec.Views;
using KingdomOfAztec.Views.Popups;

namespace KingdomOfAztec
{
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            InitializeComponent();
            RegisterMenuRoutes();
        }

        private void RegisterMenuRoutes()
        {
            Routing.RegisterRoute("//MenuPage/SettingsPage", typeof(SettingsPage));
            Routing.RegisterRoute("//MenuPage/RewardPage", typeof(RewardPage));
            Routing.RegisterRoute("//MenuPage/FirstGamePage", typeof(FirstGamePage));
            Routing.RegisterRoute("//MenuPage/SecondGamePage", typeof(SecondGamePage));
            Routing.RegisterRoute("//MenuPage/ThirdGamePage", typeof(ThirdGamePage));
            // The helper route is nested under the first game route, so it is addressed as a child
            // of that page.
            Routing.RegisterRoute("//MenuPage/FirstGamePage/FirstGameHelperPage", typeof(FirstGameHelperPage));
        }
        private void RegisterSplashPageRoutes()
        {
        }
    }
}
