/*
 * Runs a bound command when the named event of the element it is attached to fires, so a view
 * model can react to events such as Focused and Unfocused without code in the view.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.Behaviors
{
    public class EventToCommandBehavior : BindableBehavior<View>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        /// <summary>
        /// These are stored when the behavior is attached so that the same delegate instance can be
        /// removed when it is detached.
        /// </summary>
        private EventInfo _eventInfo;
        private Delegate _handler;

        public string EventName
        {
            get { return (string)GetValue(EventNameProperty); }
            set { SetValue(EventNameProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        protected override void OnAttachedTo(View visualElement)
        {
            base.OnAttachedTo(visualElement);
            // GetRuntimeEvent finds public events of the runtime type, including inherited ones.
            // An EventName the view does not have gives null here, and the next line then throws
            // NullReferenceException.
            _eventInfo = visualElement.GetType().GetRuntimeEvent(EventName);
            // Binds the private OnEvent method to the event's own delegate type, for example
            // EventHandler<FocusEventArgs> for Focused. This works because OnEvent's (object,
            // EventArgs) parameters accept any EventArgs subclass.
            _handler = GetType().GetTypeInfo().GetDeclaredMethod(nameof(OnEvent)).CreateDelegate(_eventInfo.EventHandlerType, this);
            _eventInfo.AddEventHandler(visualElement, _handler);
        }

        protected override void OnDetachingFrom(View view)
        {
            // The null-conditional covers a detach without a successful attach, when _eventInfo
            // was never set.
            _eventInfo?.RemoveEventHandler(view, _handler);
            base.OnDetachingFrom(view);
        }

        /// <summary>
        /// The event args object itself is the command parameter for both CanExecute and Execute,
        /// so commands that need event data must cast it.
        /// </summary>
        private void OnEvent(object sender, EventArgs e)
        {
            if (Command != null && Command.CanExecute(e))
            {
                Command.Execute(e);
            }
        }
    }
}
