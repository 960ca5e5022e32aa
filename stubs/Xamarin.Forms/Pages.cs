// Stand-in for Xamarin.Forms (not served here): the application, its pages, the navigation stack and the alerts.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public class Application : Element
    {
        public Application() => Current = this;

        public static Application Current { get; private set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public Page MainPage { get; set; }
    }

    public class Page : VisualElement
    {
        public Task DisplayAlert(string title, string message, string cancel) => DisplayAlert(title, message, null, cancel);

        /// <summary>Opens the alert as the phone's dialog; the task ends with true when accept is chosen.</summary>
        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            var tcs = new TaskCompletionSource<bool>();
            new Dialog(title, message, accept == null ? new[] { cancel } : new[] { accept, cancel }, choice => tcs.SetResult(accept != null && choice == 0));
            return tcs.Task;
        }

        /// <summary>The phone's back button: true when the page handled it.</summary>
        public bool SendBackButtonPressed() => OnBackButtonPressed();

        protected virtual bool OnBackButtonPressed() => false;
    }

    public class ContentPage : Page
    {
        View content;
        public View Content
        {
            get => content;
            set { content = value; value.Parent = this; }
        }
        public override IEnumerable<Element> LogicalChildren => One(content);
    }

    public class NavigationPage : Page
    {
        readonly List<Page> stack = new List<Page>();

        public NavigationPage(Page root) => stack.Add(root);

        public Page CurrentPage => stack[stack.Count - 1];
        public override IEnumerable<Element> LogicalChildren => One(CurrentPage);

        /// <summary>No navigation bar is drawn here.</summary>
        public static void SetHasNavigationBar(BindableObject page, bool value) { }

        /// <summary>
        /// The page is only added to the list, and no Appearing or Disappearing is raised, unlike
        /// Xamarin.Forms, which raises both on a push.
        /// </summary>
        public Task PushAsync(Page page, bool animated)
        {
            stack.Add(page);
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync(bool animated)
        {
            Page top = CurrentPage;
            if (stack.Count > 1)
            {
                stack.Remove(top);
            }
            return Task.FromResult(top);
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage.SendBackButtonPressed())
            {
                return true;
            }
            if (stack.Count > 1)
            {
                PopAsync(true);
                return true;
            }
            return false;
        }
    }
}
