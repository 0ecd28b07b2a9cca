// Stand-in for CommunityToolkit.Maui (not served here): popups and the popup service, Toast and TouchBehavior.
// Own code: a shown popup stays open on the app until Close(result) ends ShowPopupAsync with that result.
using System.ComponentModel;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Compatibility.Hosting;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Hosting;

namespace CommunityToolkit.Maui.Core
{
    public enum ToastDuration { Short }

    public interface IToast
    {
        Task Show(CancellationToken token = default);
    }

    public interface IPopupService
    {
        Task<object> ShowPopupAsync<TViewModel>(CancellationToken token = default) where TViewModel : INotifyPropertyChanged;
    }

    public static class AppBuilderExtensions
    {
        public static MauiAppBuilder UseMauiCommunityToolkitCore(this MauiAppBuilder builder) => builder;
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    public sealed class Toast : IToast
    {
        string text;

        /// <summary>
        /// Duration and text size are ignored here and Show only prints the message; the toolkit
        /// shows a toast on screen for that duration.
        /// </summary>
        public static IToast Make(string message, ToastDuration duration = ToastDuration.Short, double textSize = 14) => new Toast { text = message };

        public Task Show(CancellationToken token = default)
        {
            Console.WriteLine($"toast: {text}");
            return Task.CompletedTask;
        }
    }
}

namespace CommunityToolkit.Maui.Behaviors
{
    /// <summary>
    /// Has no members here, so commands and animations set on it in XAML are not applied; the
    /// toolkit's TouchBehavior runs them.
    /// </summary>
    public class TouchBehavior : Behavior { }
}

namespace CommunityToolkit.Maui.Views
{
    public interface IPopup { }

    public class Popup : Element, IPopup
    {
        View content;
        internal TaskCompletionSource<object> Result;

        public View Content { get => content; set { content = value; Adopt(value); } }
        public Color Color { get; set; }
        public bool CanBeDismissedByTappingOutsideOfPopup { get; set; } = true;

        internal override IEnumerable<BindableObject> Dependents => new BindableObject[] { content }.Where(x => x != null);

        public void Close(object result = null)
        {
            Microsoft.Maui.Controls.Application.Current.Popups.Remove(this);
            Result?.TrySetResult(result);
        }
    }

    public static class PopupExtensions
    {
        public static void ShowPopup<TPopup>(this Page page, TPopup popup) where TPopup : Popup => _ = page.ShowPopupAsync(popup);

        public static Task<object> ShowPopupAsync<TPopup>(this Page page, TPopup popup, CancellationToken token = default) where TPopup : Popup
        {
            popup.Result = new TaskCompletionSource<object>();
            Microsoft.Maui.Controls.Application.Current.Popups.Add(popup);
            MauiHandlersCollectionExtensions.AttachRenderers(popup);
            return popup.Result.Task;
        }
    }
}

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }

    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddTransientPopup<TPopupView, TPopupViewModel>(this IServiceCollection services)
            where TPopupView : class, IPopup where TPopupViewModel : class, INotifyPropertyChanged
        {
            PopupService.Views[typeof(TPopupViewModel)] = typeof(TPopupView);
            return services.AddTransient<TPopupView>().AddTransient<TPopupViewModel>();
        }
    }

    public class PopupService : IPopupService
    {
        internal static readonly Dictionary<Type, Type> Views = new();
        readonly IServiceProvider serviceProvider;

        public PopupService(IServiceProvider serviceProvider) { this.serviceProvider = serviceProvider; }

        public Task<object> ShowPopupAsync<TViewModel>(CancellationToken token = default) where TViewModel : INotifyPropertyChanged
        {
            var popup = (Popup)serviceProvider.GetRequiredService(Views[typeof(TViewModel)]);
            if (popup.BindingContext is not TViewModel)
                throw new InvalidOperationException($"The popup's BindingContext is not {typeof(TViewModel).Name}");
            return Microsoft.Maui.Controls.Application.Current.MainPage.ShowPopupAsync(popup, token);
        }
    }
}
