using System;
using System.Collections;

namespace Veldaren.Net.Nntp
{
    /// <summary>
    /// A newsgroup as the server lists it: its name, the first and last article numbers known and
    /// whether posting is allowed. items holds the article numbers to work on.
    /// </summary>
    [Serializable()]
    public class GroupItem
    {
        private string groupName;
        private int firstKnown;
        private int lastKnown;
        private bool postingEnabled;
        private ArrayList _items = null;
        private bool _isSplitted = false;

        public GroupItem(string GroupName, int LastKnown, int FirstKnown, bool PostingEnabled)
        {
            this.groupName = GroupName;
            this.lastKnown = LastKnown;
            this.firstKnown = FirstKnown;
            this.postingEnabled = PostingEnabled;
        }

        public string GroupName { get { return groupName; } }
        public int FirstKnown { get { return firstKnown; } set { firstKnown = value; } }
        public int LastKnown { get { return lastKnown; } set { lastKnown = value; } }
        public bool PostingEnabled { get { return postingEnabled; } }
        public ArrayList items { get { return _items; } set { _items = value; } }
        public bool isSplitted { get { return _isSplitted; } set { _isSplitted = value; } }
    }
}
