/*
 * Ten static relays carry one value at a time between screens. A sender assigns Send, and the
 * setter stores the value in the class's static field and then calls every handler subscribed to
 * Get, synchronously on the sender's thread. The last value stays readable through Send's getter,
 * so a screen can read it later without having subscribed. Each class has its own field and event,
 * and both live for the whole process, shared by every screen.
 */
using sylelix.Models;

namespace sylelix.Common
{
    /**
     * 选择主播
     */
    public class Delegate_Anchor
    {
        /// <summary>
        /// Last anchor sent; null until the first Send.
        /// </summary>
        static Edit_Anchor edit_Anchor;
        /// <summary>
        /// Nested delegate, distinct from System.ComponentModel.PropertyChangedEventHandler despite
        /// the name; a handler receives the payload itself, with no sender or event args.
        /// </summary>
        public delegate void PropertyChangedEventHandler(Edit_Anchor e);
        /// <summary>
        /// Static event: a handler added here keeps its target object reachable until it is removed
        /// with -=.
        /// </summary>
        public static event PropertyChangedEventHandler Get;
        public static Edit_Anchor Send
        {
            set
            {
                edit_Anchor = value;
                // The field is set before Get runs, so a handler that reads Send sees the new
                // value. With no handler subscribed the value is only stored.
                Get?.Invoke(edit_Anchor);
            }
            get
            {
                return edit_Anchor;
            }
        }
    }
    /**
     * 选择背景音并播放
     */
    public class Delegate_BackgroundMusic
    {
        /// <summary>
        /// Same pattern as Delegate_Anchor, for a background music choice; whether it plays is
        /// decided by the subscribers, not here.
        /// </summary>
        static BackgroundMusicModel templateContent;
        public delegate void PropertyChangedEventHandler(BackgroundMusicModel e);
        public static event PropertyChangedEventHandler Get;
        public static BackgroundMusicModel Send
        {
            set
            {
                templateContent = value;
                Get?.Invoke(templateContent);
            }
            get
            {
                return templateContent;
            }
        }
    }
    /**
     * 选择背景音不播放
     */
    public class Delegate_BackgroundMusic_
    {
        /// <summary>
        /// Identical code to Delegate_BackgroundMusic but with a separate field and event, so a
        /// value sent here reaches only this class's subscribers.
        /// </summary>
        static BackgroundMusicModel templateContent;
        public delegate void PropertyChangedEventHandler(BackgroundMusicModel e);
        public static event PropertyChangedEventHandler Get;
        public static BackgroundMusicModel Send
        {
            set
            {
                templateContent = value;
                Get?.Invoke(templateContent);
            }
            get
            {
                return templateContent;
            }
        }
    }
    /**
     * 选择主播并播放
     */
    public class Delegate_DubbingAnchor
    {
        /// <summary>
        /// Carries a DubbingAnchorModel, while Delegate_DubbingAnchorSample carries a
        /// DubbingAnchorSampleModel; the two channels never share subscribers or stored values.
        /// </summary>
        static DubbingAnchorModel templateContent;
        public delegate void PropertyChangedEventHandler(DubbingAnchorModel e);
        public static event PropertyChangedEventHandler Get;
        public static DubbingAnchorModel Send
        {
            set
            {
                templateContent = value;
                Get?.Invoke(templateContent);
            }
            get
            {
                return templateContent;
            }
        }
    }
    /**
     * 选择主播不播放
     */
    public class Delegate_DubbingAnchorSample
    {
        static DubbingAnchorSampleModel templateContent;
        public delegate void PropertyChangedEventHandler(DubbingAnchorSampleModel e);
        public static event PropertyChangedEventHandler Get;
        public static DubbingAnchorSampleModel Send
        {
            set
            {
                templateContent = value;
                Get?.Invoke(templateContent);
            }
            get
            {
                return templateContent;
            }
        }
    }
    /**
     * 文本框播放结束回调
     */
    public class Delegate_PlayStopped
    {
        /// <summary>
        /// The string channels fire on every set, even when the same string is sent twice in a row,
        /// because the setter never compares with the old value.
        /// </summary>
        static string templateContent;
        public delegate void PropertyChangedEventHandler(string e);
        public static event PropertyChangedEventHandler Get;
        public static string Send
        {
            set
            {
                templateContent = value;
                Get?.Invoke(templateContent);
            }
            get
            {
                return templateContent;
            }
        }
    }
    /**
     * 背景音播放结束回调
     */
    public class Delegate_BgmPlayStopped
    {
        static string templateContent;
        public delegate void PropertyChangedEventHandler(string e);
        public static event PropertyChangedEventHandler Get;
        public static string Send
        {
            set
            {
                templateContent = value;
                Get?.Invoke(templateContent);
            }
            get
            {
                return templateContent;
            }
        }
    }
    /**
     * 作品播放暂停回调
     */
    public class Delegate_WorksPlayStopped
    {
        static string templateContent;
        public delegate void PropertyChangedEventHandler(string e);
        public static event PropertyChangedEventHandler Get;
        public static string Send
        {
            set
            {
                templateContent = value;
                Get?.Invoke(templateContent);
            }
            get
            {
                return templateContent;
            }
        }
    }
    /**
     * 对话语音播放暂停回调
     */
    public class Delegate_DialoguePlayStopped
    {
        static string templateContent;
        public delegate void PropertyChangedEventHandler(string e);
        public static event PropertyChangedEventHandler Get;
        public static string Send
        {
            set
            {
                templateContent = value;
                Get?.Invoke(templateContent);
            }
            get
            {
                return templateContent;
            }
        }
    }
    /**
     * 文本框数据回调
     */
    public class Delegate_Text
    {
        static string templateContent;
        public delegate void PropertyChangedEventHandler(string e);
        public static event PropertyChangedEventHandler Get;
        public static string Send
        {
            set
            {
                templateContent = value;
                Get?.Invoke(templateContent);
            }
            get
            {
                return templateContent;
            }
        }
    }
    /**
     * 数据传输通知
     */
    public class Delegate_TransferData
    {
        static TransferData templateContent;
        public delegate void PropertyChangedEventHandler(TransferData e);
        public static event PropertyChangedEventHandler Get;
        public static TransferData Send
        {
            set
            {
                templateContent = value;
                Get?.Invoke(templateContent);
            }
            get
            {
                return templateContent;
            }
        }
    }
}
