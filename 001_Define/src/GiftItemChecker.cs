/*
 * Filters out repeated gift notifications by remembering the five most recent gifts, keyed by item
 * id, sender and start time.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using Define;
using SimpleJSON;

class GiftItemChecker
{
    List<GiftitemData> listGiftData;

    public GiftItemChecker()
    {
        listGiftData = new List<GiftitemData>();
    }

    /// <summary>
    /// Returns null for a gift already in the list; otherwise records and returns a new entry with
    /// a copy of the receiver ids.
    /// </summary>
    public GiftitemData CheckGiftItem(int itemid, string sendCharid, JSONArray recvIDs, long starttime)
    {
        // check duplicated
        for(int i= listGiftData.Count, index = 0; index < i; ++index)
        {
            if(listGiftData[index].itemId == itemid 
                && listGiftData[index].startTime == starttime 
                && listGiftData[index].sendCharId.Equals(sendCharid))
            {
                return null;
            }
        }

        GiftitemData result = new GiftitemData();

        result.itemId = itemid;
        result.sendCharId = sendCharid;

        List<string> recvList = new List<string>();
        for(int i = recvIDs.Count, index = 0; index < i; ++index)
        {
            recvList.Add(recvIDs[index].Value);
        }
        result.recvCharIds = recvList;
        result.startTime = starttime;

        listGiftData.Add(result);
        // Keeps at most five entries; adding a sixth evicts the oldest, so a repeat of that gift
        // would pass again.
        if(listGiftData.Count > 5)
        {
            listGiftData.RemoveAt(0);
        }

        return result;
    }

    public GiftitemData CheckGiftItem(JSONNode N)
    {
        // Reads the fields from a JSON message and parses ts as a long start time.
        return CheckGiftItem(N["itemId"].AsInt, N["sendCharacterID"].Value, N["receiveCharacterIDs"].AsArray, Util.toLong(N["ts"].Value));
    }
}
