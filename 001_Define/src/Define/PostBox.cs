/*
 * Holds a message title and an item id string, both set by the constructor.
 */
using UnityEngine;

namespace Define
{
    public class PostBox
    {
        public string msgTitle;
        public string ItemId;

        public PostBox(string msgTitle, string ItemId)
        {
            this.msgTitle = msgTitle;
            this.ItemId = ItemId;
        }
    }
}
