/*
 * Holds a message's type, short content and detailed text for display. It notifies bindings
 * through Telerik's ViewModelBase rather than the project's own base class.
 */
using Telerik.Windows.Controls;

namespace Selvivik.Entities
{
    public class MessageModel : ViewModelBase
    {
        private MESSAGETYPE _type;
        /// <summary>
        /// Content starts as empty text, but DetailedMessage has no initializer and reads as null
        /// until set.
        /// </summary>
        private string _content = string.Empty;
        private string _detailedMessage;

        public MessageModel() : base() { }

        public MESSAGETYPE Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
                OnPropertyChanged(() => Type);
            }
        }

        public string Content
        {
            get
            {
                return _content;
            }
            set
            {
                _content = value;
                OnPropertyChanged(() => Content);
            }
        }

        public string DetailedMessage
        {
            get
            {
                return _detailedMessage;
            }
            set
            {
                _detailedMessage = value;
                OnPropertyChanged(() => DetailedMessage);
            }

        }

    }
}
