/*
 * Describes an article request: the base holds which part to fetch, and its subclasses select
 * articles either by message ID or by group plus article numbers.
 */
namespace Veldaren.Net.Nntp
{
    public abstract class ArticleParams
    {
        /// <summary>
        /// Both subclass constructors overwrite this default with their own argument.
        /// </summary>
        public ArticleParts AP=ArticleParts.ARTICLE;
    }

    public class ArticleParamsMSGID:ArticleParams
    {
        public string[]
        MsgIds;

        public ArticleParamsMSGID(string[] MsgIds, ArticleParts AP)
        {
            this.MsgIds = MsgIds;
            this.AP = AP;
        }
    }

    public class ArticleParamsMSGNUM : ArticleParams
    {
        public string
        Group;
        public int[] MsgNums;

        public ArticleParamsMSGNUM(string Group, int[] MsgNums, ArticleParts AP)
        {
            this.Group = Group;
            this.MsgNums = MsgNums;
            this.AP = AP;
        }
    }
}
