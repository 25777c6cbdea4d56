/*
 * Animates a "like" mark flying from a sender transform to a receiver. SendLike loads the Like
 * prefab from an asset bundle, parents the copy under the gift-item panel or "UI Root", and sets
 * sender and receiver before Start runs. Start creates an empty "Item" under the receiver as the
 * target and starts MoveLike. MoveLike scales the mark in, moves it to the target, deletes the
 * receiver's previous Item, hands the mark over to the new Item and destroys the carrier.
 */
using UnityEngine;
using System.Collections;

public class LikeController : MonoBehaviour
{
	private GameObject LikeMark;
    private Transform sender;
    private Transform receiver;
    private GameObject Item;
    private Transform oldItem;
    private float offsetY;

    private Animator openAnimator;

    void Start()
    {
        LikeMark = transform.Find("Item").gameObject;

        // Captured before the new child, also named "Item", is created, so Find returns the
        // previous one.
        oldItem = receiver.Find("Item");

        transform.position = sender.position;

        offsetY = 21f;

        Vector3 targetPosition = transform.localPosition;
        // The carrier and the target child are both offset down by offsetY (21 local units), so
        // the path between them keeps the same shift.
        transform.localPosition = targetPosition + Vector3.down * offsetY;

        Item = new GameObject();
        Item.name = "Item";

        Item.transform.parent = receiver;
        Item.transform.localPosition = Vector3.down * offsetY;
        Item.transform.localScale = Vector3.one;

        StartCoroutine(MoveLike());
    }

    IEnumerator MoveLike()
    {
        // The mark starts at zero scale and pops to full size in 0.5 s with an elastic ease; the 1
        // s wait covers that.
        LikeMark.transform.localScale = new Vector3(0f, 0f, 1f);

        Hashtable scaleSet = new Hashtable();
        scaleSet.Add("scale", Vector3.one);
        scaleSet.Add("time", 0.5f);
        scaleSet.Add("easetype", iTween.EaseType.easeOutElastic);

        iTween.ScaleTo(LikeMark, scaleSet);

        yield return new WaitForSeconds(1f);

        Hashtable hs = new Hashtable();

        hs.Add("position", Item.transform.position);
        hs.Add("time", 1f);
        hs.Add("easetype", iTween.EaseType.linear);

        iTween.MoveTo(gameObject, hs);

        // The wait equals the 1 s move time, and the position is then snapped onto the target.
        yield return new WaitForSeconds(1f);

        transform.position = Item.transform.position;

        if (oldItem != null)
            Destroy(oldItem.gameObject);

        // The mark is moved under the new Item before Destroy(gameObject), so it outlives its
        // carrier.
        LikeMark.transform.parent = Item.transform;
        LikeMark.transform.localPosition = Vector3.zero;

        Destroy(gameObject);

        yield return null;
    }

    public static void SendLike(Transform sender, Transform receiver)
    {
        GameObject assetObject = AssetBundleManager.getAsset<GameObject>("AssetBundles/InGame_Common/UI/Like", "Like", "InGame_Common");

        // If the prefab cannot be loaded, nothing is created and only an error is logged.
        if (assetObject == null)
        {
			Debug.LogError("InGame_Common/UI/GiftItem.prefab is not exist");
            return;
        }


        GameObject ins = GameObject.Instantiate(assetObject) as GameObject;
		ins.SetActive (true);
        ins.name = "Like";

		Transform hierarchyTrans = Main.Inst.uiManager.GetGiftItemPanel();
		if(hierarchyTrans == null)
			hierarchyTrans = GameObject.Find("UI Root").transform;

        ins.transform.parent = hierarchyTrans;
        // This sets a world position as a local one; Start later overwrites it with the sender's
        // world position.
        ins.transform.localPosition = sender.position;
        ins.transform.localScale = Vector3.one;

        LikeController instance = ins.GetComponent<LikeController>();
        instance.sender = sender;
        instance.receiver = receiver;
    }
}
