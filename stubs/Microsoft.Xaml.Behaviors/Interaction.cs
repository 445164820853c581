// Stand-in for Microsoft.Xaml.Behaviors' Interaction.Triggers, EventTrigger and
// InvokeCommandAction: when the element raises the named event, each action runs its command,
// with the event's arguments as the parameter if PassEventArgsToCommand is set.
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;

namespace Microsoft.Xaml.Behaviors
{
    public static class Interaction
    {
        private static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction));

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection(obj);
                obj.SetValue(TriggersProperty, triggers);
            }
            return triggers;
        }
    }

    public class TriggerCollection : Collection<EventTrigger>
    {
        private readonly DependencyObject _host;

        internal TriggerCollection(DependencyObject host)
        {
            _host = host;
        }

        /// <summary>
        /// Removing a trigger leaves its event handler attached; the library's collection detaches
        /// it.
        /// </summary>
        protected override void InsertItem(int index, EventTrigger item)
        {
            base.InsertItem(index, item);
            item.Attach(_host);
        }
    }

    [ContentProperty(nameof(Actions))]
    public class EventTrigger
    {
        private static readonly MethodInfo OnEventMethod =
            typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance);

        public string EventName { get; set; }

        /// <summary>
        /// Only InvokeCommandAction items fit here; the library accepts any trigger action.
        /// </summary>
        public Collection<InvokeCommandAction> Actions { get; } = new Collection<InvokeCommandAction>();

        internal void Attach(DependencyObject host)
        {
            foreach (var action in Actions)
                action.SetBinding(FrameworkElement.DataContextProperty, new Binding(nameof(FrameworkElement.DataContext)) { Source = host });
            var eventInfo = host.GetType().GetEvent(EventName)
                ?? throw new ArgumentException($"{host.GetType().Name} has no event {EventName}.");
            eventInfo.AddEventHandler(host, Delegate.CreateDelegate(eventInfo.EventHandlerType, this, OnEventMethod));
        }

        private void OnEvent(object sender, EventArgs e)
        {
            foreach (var action in Actions)
                action.Invoke(e);
        }
    }

    /// <summary>Its DataContext follows the element of the trigger, so its bindings resolve there.</summary>
    public class InvokeCommandAction : FrameworkElement
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(InvokeCommandAction));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(InvokeCommandAction));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public bool PassEventArgsToCommand { get; set; }

        internal void Invoke(EventArgs e)
        {
            // With PassEventArgsToCommand set, the event args win even over a given
            // CommandParameter. The library passes CommandParameter whenever it is set.
            var parameter = PassEventArgsToCommand ? e : CommandParameter;
            if (Command != null && Command.CanExecute(parameter))
                Command.Execute(parameter);
        }
    }
}
