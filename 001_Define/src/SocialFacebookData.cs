/*
 * Bundles a key, a success flag and an optional JSONNode payload N.
 */
using UnityEngine;
using SimpleJSON;

public class SocialFacebookData
{
    public SocialFacebookData(string key, bool result, JSONNode N = null)
    {
        this.key    = key;
        this.result = result;
        this.N = N;
    }

    public string key;
    public bool result;
    public JSONNode N;
}
