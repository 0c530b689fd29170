using System;

namespace Veldaren.Net.Nntp.Helper
{
    /// <summary>
    /// Splits an article into its text and its attachments, and decodes an attachment.
    /// </summary>
    public class AdvMsgsUtility
    {
        public AdvMsgsUtility() {}

        public SplittedMsg SplitMessage(ArticleItem AI)
        {
            throw new NotImplementedException();
        }

        public string DecodeMessage(AttachItem AI)
        {
            throw new NotImplementedException();
        }
    }
}
