/*
 * Extension methods that wrap Prism dialog calls and the update-loading and message events, so
 * callers pass strings and callbacks instead of building DialogParameters or calling GetEvent
 * themselves.
 */
using TorsaRa.Common.Event;
using TorsaRa.Common.Services;
using Prism.Events;
using Prism.Services.Dialogs;

namespace TorsaRa.Common.Extensions
{
    public static class DialogExtensions
    {
        /// <summary>
        /// Question and Modal differ only in the view opened, "MsgView" versus "ModalView";
        /// dialogHostName is both the target host and a parameter, so the opened view can read
        /// which host it lives in.
        /// </summary>
        public static async Task<IDialogResult> Question(this IDialogHostService dialogHost, string title, string content, string dialogHostName = "Root")
        {
            DialogParameters param = new DialogParameters();
            param.Add("Title", title);
            param.Add("Content", content);
            param.Add("dialogHostName", dialogHostName);
            var dialogResult = await dialogHost.ShowDialog("MsgView", param, dialogHostName);
            return dialogResult;
        }

        public static async Task<IDialogResult> Modal(this IDialogHostService dialogHost, string title, string content, string dialogHostName = "Root")
        {
            DialogParameters param = new DialogParameters();
            param.Add("Title", title);
            param.Add("Content", content);
            param.Add("dialogHostName", dialogHostName);
            var dialogResult = await dialogHost.ShowDialog("ModalView", param, dialogHostName);
            return dialogResult;
        }



        public static void UpdateLoading(this IEventAggregator aggregator, UpdateModel model)
        {
            aggregator.GetEvent<UpdateLoadingEvent>().Publish(model);
        }

        public static void UpdateLoadingConsistency(this IEventAggregator aggregator, UpdateConsistencyModel model)
        {
            aggregator.GetEvent<UpdateLoadingConsistencyEvent>().Publish(model);
        }

        /// <summary>
        /// Publishes to the same UpdateLoadingEvent as UpdateLoading, so subscribers cannot tell
        /// the two calls apart.
        /// </summary>
        public static void Loading(this IEventAggregator aggregator, UpdateModel model)
        {
            aggregator.GetEvent<UpdateLoadingEvent>().Publish(model);
        }

        public static void Resgiter(this IEventAggregator aggregator, Action<UpdateModel> action)
        {
            aggregator.GetEvent<UpdateLoadingEvent>().Subscribe(action);
        }
        public static void ResgiterConsistency(this IEventAggregator aggregator, Action<UpdateConsistencyModel> action)
        {
            aggregator.GetEvent<UpdateLoadingConsistencyEvent>().Subscribe(action);
        }

        public static void ResgiterMessage(this IEventAggregator aggregator, Action<MessageModel> action, string filterName = "Main")
        {
            // Delivers on the publisher's thread, keeps a strong reference to the action so it
            // stays subscribed until unsubscribed, and passes only messages whose Filter equals
            // filterName, case-sensitively. Example: SendMessage("done") with the default filter
            // reaches only subscribers registered under "Main".
            aggregator.GetEvent<MessageEvent>().Subscribe(action, ThreadOption.PublisherThread, true, m => m.Filter.Equals(filterName));
        }

        public static void SendMessage(this IEventAggregator aggregator, string message, string filterName = "Main")
        {
            // Always sets Filter, so messages sent here never reach the ResgiterMessage predicate
            // with a null Filter.
            aggregator.GetEvent<MessageEvent>().Publish(new MessageModel() { Filter = filterName,Message = message });
        }
    }
}
