using System;

namespace Veldaren.Net.Nntp
{
    /// <summary>
    /// Raised before an article is fetched; setting Cancel skips it. Xover fills Subject and Size.
    /// </summary>
    public class OnBeforeGetMessageEventArgs : EventArgs
    {
        public string MsgNumId;
        public bool Cancel = false;
        public string Subject = string.Empty;
        public int Size = 0;

        public OnBeforeGetMessageEventArgs(string MsgNumId)
        {
            this.MsgNumId = MsgNumId;
        }
    }
}
