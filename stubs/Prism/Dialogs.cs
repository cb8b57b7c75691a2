// Stand-in for Prism (Prism.Core, Prism.Wpf, Prism.Unity), which no registry serves:
// the Prism.Common and Prism.Dialogs members that the project calls.
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;

namespace Prism.Common
{
    public interface IParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);
        bool ContainsKey(string key);
        T GetValue<T>(string key);
        bool TryGetValue<T>(string key, out T value);
    }
}

namespace Prism.Dialogs
{
    public interface IDialogParameters : IParameters { }

    /// <summary>
    /// Named values handed to and from a dialog; usable with a collection initializer.
    /// </summary>
    public class DialogParameters : IDialogParameters
    {
        private readonly List<KeyValuePair<string, object>> entries = [];

        public void Add(string key, object value) => entries.Add(new(key, value));

        public bool ContainsKey(string key) => entries.Any(x => x.Key == key);

        /// <summary>The value under the key converted to T (an int to an enum, say); default when absent.</summary>
        public T GetValue<T>(string key) => TryGetValue<T>(key, out var value) ? value : default;

        public bool TryGetValue<T>(string key, out T value)
        {
            foreach (var entry in entries.Where(x => x.Key == key))
            {
                value = Convert<T>(entry.Value);
                return true;
            }
            value = default;
            return false;
        }

        private static T Convert<T>(object value)
        {
            if (value is null or T) return (T)value;
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type.IsEnum) return (T)(value is string s ? Enum.Parse(type, s) : Enum.ToObject(type, value));
            return (T)System.Convert.ChangeType(value, type);
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public enum ButtonResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Abort = 3,
    }

    public interface IDialogResult
    {
        IDialogParameters Parameters { get; }
        ButtonResult Result { get; }
    }

    public class DialogResult : IDialogResult
    {
        public DialogResult() { }

        public DialogResult(ButtonResult result) => Result = result;

        public IDialogParameters Parameters { get; set; } = new DialogParameters();

        public ButtonResult Result { get; set; }
    }

    /// <summary>
    /// What a dialog's view model invokes to ask for its dialog to close.
    /// </summary>
    public struct DialogCloseListener
    {
        private readonly Action<IDialogResult> callback;

        internal DialogCloseListener(Action<IDialogResult> callback) => this.callback = callback;

        public void Invoke(IDialogResult result) => callback?.Invoke(result);

        public void Invoke(IDialogParameters parameters, ButtonResult result)
            => Invoke(new DialogResult(result) { Parameters = parameters ?? new DialogParameters() });
    }

    public interface IDialogAware
    {
        DialogCloseListener RequestClose { get; }
        bool CanCloseDialog();
        void OnDialogClosed();
        void OnDialogOpened(IDialogParameters parameters);
    }

    /// <summary>
    /// The window a dialog is shown in; its members are a WPF Window's own.
    /// </summary>
    public interface IDialogWindow
    {
        object Content { get; set; }
        void Close();
        Window Owner { get; set; }
        void Show();
        bool? ShowDialog();
        object DataContext { get; set; }
        event RoutedEventHandler Loaded;
        event EventHandler Closed;
        event CancelEventHandler Closing;
        IDialogResult Result { get; set; }
        Style Style { get; set; }
    }

    public interface IDialogService
    {
        /// <summary>Shows the dialog registered under the name, modally; the callback has run when this returns.</summary>
        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);

        /// <summary>Shows the dialog registered under the name without waiting for it.</summary>
        void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }

    /// <summary>The dialog window used when the application registers none.</summary>
    internal class DialogWindow : Window, IDialogWindow
    {
        public DialogWindow()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            SetBinding(TitleProperty, new Binding("Title"));
        }

        public IDialogResult Result { get; set; }
    }

    internal class DialogService(IContainerProvider container) : IDialogService
    {
        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
            => Open(name, parameters, callback, true);

        public void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback)
            => Open(name, parameters, callback, false);

        private void Open(string name, IDialogParameters parameters, Action<IDialogResult> callback, bool modal)
        {
            var view = (FrameworkElement)container.Resolve(typeof(object), name);
            ViewModelLocator.AutoWire(view);
            if (view.DataContext is not IDialogAware viewModel)
                throw new InvalidOperationException($"The view model of the dialog '{name}' must implement IDialogAware.");

            // A close asked for while the dialog opens ends it before any window is made.
            IDialogWindow window = null;
            IDialogResult closedEarly = null;
            SetRequestClose(viewModel, new DialogCloseListener(result =>
            {
                if (window == null)
                {
                    closedEarly = result ?? new DialogResult();
                    return;
                }
                window.Result = result;
                window.Close();
            }));
            viewModel.OnDialogOpened(parameters ?? new DialogParameters());
            if (closedEarly != null)
            {
                viewModel.OnDialogClosed();
                callback?.Invoke(closedEarly);
                return;
            }

            window = (IDialogWindow)container.Resolve(typeof(IDialogWindow));
            CancelEventHandler closing = (s, e) => e.Cancel = !viewModel.CanCloseDialog();
            window.Closing += closing;
            window.Closed += (s, e) =>
            {
                window.Closing -= closing;
                viewModel.OnDialogClosed();
                var result = window.Result ?? new DialogResult();
                window.Content = null;
                window.DataContext = null;
                callback?.Invoke(result);
            };
            window.Content = view;
            window.DataContext = viewModel;
            var owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive)
                ?? Application.Current?.MainWindow;
            if (owner != null && owner != window && owner.IsLoaded) window.Owner = owner;
            if (modal) window.ShowDialog();
            else window.Show();
        }

        /// <summary>
        /// Hands the view model the listener that closes its dialog; RequestClose is a get-only
        /// property, so its backing field is set.
        /// </summary>
        private static void SetRequestClose(IDialogAware viewModel, DialogCloseListener listener)
        {
            for (var type = viewModel.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField($"<{nameof(IDialogAware.RequestClose)}>k__BackingField",
                    BindingFlags.Instance | BindingFlags.NonPublic);
                if (field?.FieldType == typeof(DialogCloseListener))
                {
                    field.SetValue(viewModel, listener);
                    return;
                }
            }
            throw new InvalidOperationException($"{viewModel.GetType()} must declare RequestClose as a get-only auto-property.");
        }
    }
}
