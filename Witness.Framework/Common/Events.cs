using System;

namespace Witness.Framework.Common.Events
{
    /// <summary>
    /// Text and Message are set only in the constructors, so handlers cannot change them.
    /// </summary>
    public class OnTextEventArgs : EventArgs
    {
        public OnTextEventArgs(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }

    public class OnExceptionEventArgs : EventArgs
    {
        public OnExceptionEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }
}
