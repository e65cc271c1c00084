using System;

namespace Raltanex.Utils.Exceptions
{
    /// <summary>
    /// An expected stop whose message is shown to the user as a warning, not as an error.
    /// </summary>
    public class NoticeException : Exception
    {
        public NoticeException(string message)
            : base(message)
        {
        }
    }
}
