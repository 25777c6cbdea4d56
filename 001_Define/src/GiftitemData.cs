/*
 * Record of one gift: item id, sender, receiver ids and start time.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Define;
using SimpleJSON;

class GiftitemData
{
    public int itemId;
    public string sendCharId;
    public List<string> recvCharIds = new List<string>();
    public long startTime;
}
