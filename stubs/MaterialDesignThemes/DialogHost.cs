// Stand-in for MaterialDesignThemes' DialogHost: a control that shows its content and, while
// open, a dialog laid over it. Show() opens the loaded host with the given identifier and returns
// a task that ends (with null) when the host closes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]
[assembly: XmlnsPrefix("http://materialdesigninxaml.net/winfx/xaml/themes", "materialDesign")]

namespace MaterialDesignThemes.Wpf
{
    public delegate void DialogOpenedEventHandler(object sender, DialogOpenedEventArgs eventArgs);

    public class DialogOpenedEventArgs : RoutedEventArgs
    {
        public DialogOpenedEventArgs(DialogSession session)
        {
            Session = session;
        }

        public DialogSession Session { get; }
    }

    public class DialogSession
    {
        private readonly DialogHost _host;

        internal DialogSession(DialogHost host)
        {
            _host = host;
        }

        public void UpdateContent(object content) => _host.DialogContent = content;
    }

    public class DialogHost : ContentControl
    {
        private static readonly List<DialogHost> _loaded = new List<DialogHost>();
        private TaskCompletionSource<object> _pending;
        private DialogSession _session;

        public static readonly DependencyProperty IdentifierProperty =
            DependencyProperty.Register(nameof(Identifier), typeof(object), typeof(DialogHost));

        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(DialogHost),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsOpenChanged));

        public static readonly DependencyProperty DialogContentProperty =
            DependencyProperty.Register(nameof(DialogContent), typeof(object), typeof(DialogHost));

        public DialogHost()
        {
            Template = BuildTemplate();
            Loaded += (s, e) => { lock (_loaded) if (!_loaded.Contains(this)) _loaded.Add(this); };
            Unloaded += (s, e) => { lock (_loaded) _loaded.Remove(this); };
        }

        public object Identifier
        {
            get => GetValue(IdentifierProperty);
            set => SetValue(IdentifierProperty, value);
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public object DialogContent
        {
            get => GetValue(DialogContentProperty);
            set => SetValue(DialogContentProperty, value);
        }

        /// <summary>Opens the loaded host whose Identifier equals dialogIdentifier with content; the
        /// task gives the value the dialog closes with.</summary>
        public static Task<object> Show(object content, object dialogIdentifier, DialogOpenedEventHandler openedEventHandler)
        {
            DialogHost host;
            // When several loaded hosts share the identifier, this takes the first one added. The
            // library throws when more than one host matches.
            lock (_loaded) host = _loaded.Where(h => Equals(h.Identifier, dialogIdentifier)).ToList().FirstOrDefault();
            if (host == null)
                throw new InvalidOperationException($"No loaded DialogHost has the Identifier '{dialogIdentifier}'.");
            if (host.IsOpen)
                throw new InvalidOperationException("The DialogHost is already open.");
            host._pending = new TaskCompletionSource<object>();
            var task = host._pending.Task;
            host.DialogContent = content;
            host.IsOpen = true;
            openedEventHandler?.Invoke(host, new DialogOpenedEventArgs(host._session));
            return task;
        }

        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var host = (DialogHost)d;
            if ((bool)e.NewValue)
            {
                host._session = new DialogSession(host);
                return;
            }
            var pending = host._pending;
            host._pending = null;
            // The task here always ends with null, because nothing passes a close value and
            // DialogSession has no Close. In the library, the task gives the parameter the dialog
            // was closed with.
            pending?.TrySetResult(null);
        }

        // The host's content, and over it, while open, a dimmed layer with the dialog in its middle.
        private static ControlTemplate BuildTemplate()
        {
            var grid = new FrameworkElementFactory(typeof(Grid));
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(ContentProperty));
            grid.AppendChild(content);

            var overlay = new FrameworkElementFactory(typeof(Border));
            overlay.SetValue(Border.BackgroundProperty, new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0)));
            overlay.SetBinding(UIElement.VisibilityProperty, new Binding(nameof(IsOpen))
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Converter = new BooleanToVisibilityConverter()
            });
            var dialog = new FrameworkElementFactory(typeof(ContentPresenter));
            dialog.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            dialog.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            dialog.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(DialogContentProperty));
            overlay.AppendChild(dialog);
            grid.AppendChild(overlay);

            // This template is built in code without the library's open and close animations and
            // without closing on a click outside the dialog.
            return new ControlTemplate(typeof(DialogHost)) { VisualTree = grid };
        }
    }
}
