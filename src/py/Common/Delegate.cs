/*
 * Static relay classes pass one value between pages. Each class keeps the last value in its own
 * static field and, on every assignment to Send, raises its own static Get event with that value.
 * Because the state is static, there is one value per class for the whole process. A page that
 * subscribes later sees earlier values only by reading Send. The classes share no fields or
 * events, so sending through one never notifies another's subscribers.
 */
using py.Models;

namespace py.Common
{
    /// <summary>
    /// 选择播音主播，跨页面传值
    /// </summary>
    public class Delegate_DubbingAnchor
    {
        /// <summary>
        /// Each class declares its own nested delegate type, so handlers are typed per class even
        /// where the payload types match.
        /// </summary>
        public delegate void PropertyChangedEventHandler(DubbingAnchorModel e);

        /// <summary>
        /// Keeps the last value sent, even when no one is subscribed. It stays null until the first
        /// assignment.
        /// </summary>
        private static DubbingAnchorModel templateContent;
        /// <summary>
        /// A static event holds a reference to each subscriber until it is removed with -=.
        /// </summary>
        public static event PropertyChangedEventHandler Get;

        /// <summary>
        /// There is no equality check, so assigning the same model twice, or null, invokes the
        /// handlers each time.
        /// </summary>
        public static DubbingAnchorModel Send
        {
            get { return templateContent; }
            set
            {
                templateContent = value;
                // With no handler subscribed the value is only stored. All handlers run
                // synchronously on the assigning thread.
                Get?.Invoke(templateContent);
            }
        }
    }

    /// <summary>
    /// 选择播音主播_样例，跨页面传值
    /// </summary>
    public class Delegate_DubbingAnchorSample
    {
        /// <summary>
        /// Same relay shape, carrying DubbingAnchorSampleModel.
        /// </summary>
        public delegate void PropertyChangedEventHandler(DubbingAnchorSampleModel e);

        private static DubbingAnchorSampleModel templateContent;
        public static event PropertyChangedEventHandler Get;

        public static DubbingAnchorSampleModel Send
        {
            get { return templateContent; }
            set
            {
                templateContent = value;
                // If a handler throws, the exception reaches the code that assigned Send, and the
                // remaining handlers do not run.
                Get?.Invoke(templateContent);
            }
        }
    }

    /// <summary>
    /// 传值（播放）
    /// </summary>
    public class Delegate_PlayStopped
    {
        /// <summary>
        /// String relay. Its field and event are separate from the other string relays below, so
        /// each carries its own value.
        /// </summary>
        public delegate void PropertyChangedEventHandler(string e);

        private static string templateContent;
        public static event PropertyChangedEventHandler Get;

        public static string Send
        {
            get { return templateContent; }
            set
            {
                templateContent = value;
                Get?.Invoke(templateContent);
            }
        }
    }

    /// <summary>
    /// 传值（播放）
    /// </summary>
    public class Delegate_WorksPlayStopped
    {
        /// <summary>
        /// Same string relay shape, with its own field and event.
        /// </summary>
        public delegate void PropertyChangedEventHandler(string e);

        private static string templateContent;
        public static event PropertyChangedEventHandler Get;

        public static string Send
        {
            get { return templateContent; }
            set
            {
                templateContent = value;
                Get?.Invoke(templateContent);
            }
        }
    }

    /// <summary>
    /// 传值（播放）
    /// </summary>
    public class Delegate_BgmPlayStopped
    {
        /// <summary>
        /// Same string relay shape, with its own field and event.
        /// </summary>
        public delegate void PropertyChangedEventHandler(string e);

        private static string templateContent;
        public static event PropertyChangedEventHandler Get;

        public static string Send
        {
            get { return templateContent; }
            set
            {
                templateContent = value;
                Get?.Invoke(templateContent);
            }
        }
    }

    /// <summary>
    /// 传值（对白配音播放）
    /// </summary>
    public class Delegate_DialoguePlayStopped
    {
        /// <summary>
        /// Same string relay shape, with its own field and event.
        /// </summary>
        public delegate void PropertyChangedEventHandler(string e);

        private static string templateContent;
        public static event PropertyChangedEventHandler Get;

        public static string Send
        {
            get { return templateContent; }
            set
            {
                templateContent = value;
                Get?.Invoke(templateContent);
            }
        }
    }

    /// <summary>
    /// Passes a free text value between pages.
    /// </summary>
    public class Delegate_Text
    {
        /// <summary>
        /// Same string relay shape, with its own field and event.
        /// </summary>
        public delegate void PropertyChangedEventHandler(string e);

        private static string templateContent;
        public static event PropertyChangedEventHandler Get;

        public static string Send
        {
            get { return templateContent; }
            set
            {
                templateContent = value;
                Get?.Invoke(templateContent);
            }
        }
    }

    /// <summary>
    /// Passes a TransferData value between pages.
    /// </summary>
    public class Delegate_TransferData
    {
        /// <summary>
        /// Same relay shape, carrying TransferData.
        /// </summary>
        public delegate void PropertyChangedEventHandler(TransferData e);

        private static TransferData templateContent;
        public static event PropertyChangedEventHandler Get;

        public static TransferData Send
        {
            get { return templateContent; }
            set
            {
                templateContent = value;
                Get?.Invoke(templateContent);
            }
        }
    }

    /// <summary>
    /// 传值（底板音乐）
    /// </summary>
    public class Delegate_BackgroundMusic
    {
        /// <summary>
        /// Carries BackgroundMusicModel. Delegate_BackgroundMusic_ below has the same payload type
        /// but separate state.
        /// </summary>
        public delegate void PropertyChangedEventHandler(BackgroundMusicModel e);

        private static BackgroundMusicModel templateContent;
        public static event PropertyChangedEventHandler Get;

        public static BackgroundMusicModel Send
        {
            get { return templateContent; }
            set
            {
                templateContent = value;
                Get?.Invoke(templateContent);
            }
        }
    }

    /// <summary>
    /// 传值（底板音乐）
    /// </summary>
    public class Delegate_BackgroundMusic_
    {
        /// <summary>
        /// Independent of Delegate_BackgroundMusic: a value sent here does not reach that class's
        /// subscribers, and the reverse is also true.
        /// </summary>
        public delegate void PropertyChangedEventHandler(BackgroundMusicModel e);

        private static BackgroundMusicModel templateContent;
        public static event PropertyChangedEventHandler Get;

        public static BackgroundMusicModel Send
        {
            get { return templateContent; }
            set
            {
                templateContent = value;
                Get?.Invoke(templateContent);
            }
        }
    }
}
