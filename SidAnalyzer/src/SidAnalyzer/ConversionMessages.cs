/*
 * Records each reported message with its kind, in arrival order, in a public list that callers can
 * inspect or edit. The counts and ErrorsAsString are computed from that list on every call, and
 * Copy forwards whatever the list holds at that moment, message by message, to another
 * IUserMessages.
 */
using System.Collections.Generic;
using System.Linq;
using Obtanix.SettingsConversion;

namespace Obtanix.SidAnalyzer
{
    /// <summary>
    /// Collects a conversion's messages so that SpecialConversionManager can remove earlier
    /// warnings before Copy hands them on to the host.
    /// </summary>
    public class ConversionMessages : IUserMessages
    {
        public enum MessageType
        {
            Error,
            Warning,
            Information
        }

        public class Message
        {
            public Message(MessageType messageType, string description)
            {
                MessageType = messageType;
                Description = description;
            }

            public MessageType MessageType { get; private set; }
            public string Description { get; private set; }
        }

        /// <summary>
        /// Public and mutable. The counts, ErrorsAsString and Copy all read it when called, so an
        /// entry removed here is also gone from their results.
        /// </summary>
        public List<Message> Messages { get; private set; }

        public ConversionMessages()
        {
            Messages = new List<Message>();
        }

        public void AddError(string error) { Messages.Add(new Message(MessageType.Error, error)); }

        public void AddWarning(string warning) { Messages.Add(new Message(MessageType.Warning, warning)); }

        public void AddInformation(string information) { Messages.Add(new Message(MessageType.Information, information)); }

        public bool ContainsMessages { get { return Messages.Count > 0; } }

        public int ErrorCount { get { return Count(MessageType.Error); } }

        public int WarningCount { get { return Count(MessageType.Warning); } }

        public int InformationCount { get { return Count(MessageType.Information); } }

        public string ErrorsAsString
        {
            // Error descriptions are joined by newlines with no trailing newline. With no errors
            // the result is an empty string.
            get { return string.Join("\n", Messages.Where(m => m.MessageType == MessageType.Error).Select(m => m.Description)); }
        }

        /// <summary>
        /// Hands each message on, in order.
        /// </summary>
        public void Copy(IUserMessages userMessages)
        {
            foreach (Message message in Messages)
            {
                // Each kind other than Error and Warning is forwarded as information.
                if (message.MessageType == MessageType.Error)
                    userMessages.AddError(message.Description);
                else if (message.MessageType == MessageType.Warning)
                    userMessages.AddWarning(message.Description);
                else
                    userMessages.AddInformation(message.Description);
            }
        }

        private int Count(MessageType messageType)
        {
            return Messages.Count(m => m.MessageType == messageType);
        }
    }
}
