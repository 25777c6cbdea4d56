/*
 * Animates a gift box flying from a sender to a receiver, opening there and leaving the gift under
 * the receiver. SendItem instantiates the prefab and fills in the fields that Start later reads.
 * Start builds an empty Item anchor under the receiver and puts the gift graphic in the box. It
 * then either opens the box at once or tweens it to the anchor, where OnFinishMove swaps in the
 * opening box. Update waits for the open animation to end, and OnFinishOpen moves the graphic into
 * the anchor and destroys the box.
 */
using UnityEngine;

public class GiftItemController : MonoBehaviour
{
    GameObject GiftBoxMove;
    GameObject GiftBoxOpen;

    Transform sender;
    Transform receiver;
    int itemId;
    int remainTime;
    float delayStartTime;

    GameObject GiftItem = null;
    GameObject Item = null;
    Transform oldItem;

    float offsetY=0;

    bool bFinishMove = false;

	// Use this for initialization
	void Start ()
    {
        GiftBoxMove = transform.Find("GiftBoxMove").gameObject;
        GiftBoxOpen = transform.Find("GiftBoxOpen").gameObject;

        // This lookup runs before the new anchor, also named Item, is created, so it finds the
        // receiver's previous gift, which OnFinishMove destroys.
        oldItem = receiver.transform.Find("Item");

        GiftItem = GiftBoxOpen.transform.Find("GiftItem").gameObject;
        openAnimator = null;

        transform.position = sender.position;


        DB_Item item = ISingleton<DBManager>.Inst.GetTable("item").Mapping<DB_Item>(itemId);

        // Items of type 6 sit 21 units lower under the receiver and always fly, even when sender
        // and receiver are the same.
        if (item != null)
            if (item.type == 6)
            {
                offsetY = 21;
            }

        Item = new GameObject();
        Item.name = "Item";
        Item.transform.parent = receiver;
        Item.transform.localPosition = Vector3.down * offsetY;

        SetGiftItem();

        if (sender == receiver && (item == null || item.type != 6))
        {
            OnFinishMove();
        }
        else
        {
            Util.DelayAction(this, delayStartTime, () =>
                {
                    GiftBoxMove.SetActive(true);
                    GiftBoxOpen.SetActive(false);

                    // The move waits delayStartTime, then a further 1 s iTween delay, then a 1 s
                    // linear move, so with delayStart 0.5 the box lands about 2.5 s later;
                    // oncomplete calls OnFinishMove by name on this object.
                    iTween.MoveTo(gameObject, iTween.Hash(
                                                            "position", Item.transform.position,
                                                            "time", 1.0f,
                                                            "easetype", iTween.EaseType.linear,
                                                            "oncomplete", "OnFinishMove",
                                                            "delay", 1.0f));
                }
            );
        }
	}

    Animator openAnimator = null;

    // Update is called once per frame
    void Update ()
    {

        if (Main.Inst.slotManager == null)
            return;

        if (openAnimator != null && openAnimator.gameObject.activeInHierarchy)
        {
            // After landing, the box follows the anchor so it stays on the receiver while it
            // opens.
            if (bFinishMove)
                if (Item != null)
                    transform.position = Item.transform.position ;

            if (openAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1.0f)
            {
                GiftBoxOpen.SetActive(false);
                OnFinishOpen();
            }
        }
	}

    bool SetGiftItem()
    {
        DB_Item item = ISingleton<DBManager>.Inst.GetTable("item").Mapping<DB_Item>(itemId);

        if (item == null)
        {
            Debug.LogError("item data error!" + itemId);
            return false;
        }

        // On success, either path leaves a child named Item under GiftItem, which OnFinishOpen
        // later finds by that name.
        UISprite currItemSprite = GiftItem.transform.Find("Item").GetComponent<UISprite>();

        // 스프라이트 형태이다. 
        if (item.ani_is == 0)
        {
            currItemSprite.spriteName = item.resource;
            SetTimer(currItemSprite.gameObject, remainTime);
            return true;
        }

        // 애니메이션 형태의 오브젝트이다. 
        Destroy(currItemSprite.gameObject);
        GameObject prefab = AssetBundleManager.getAsset<GameObject>("AssetBundles/Game_Common/GiftItem/" + item.resource, item.resource, "Game_Common");

        if (prefab == null)
        {
            Debug.LogError("Error! GiftItem prefab not found! : " + item.resource);
            return false;
        }

        GameObject currItem = GameObject.Instantiate(prefab) as GameObject;
        currItem.name = "Item";
        Util.InitGameObject(currItem.transform, GiftItem.transform);

        SetTimer(currItem, remainTime);
        return true;
    }

    /// <summary>
    /// The fields are set right after Instantiate, before the new object's Start runs, so Start can
    /// rely on them. The parent falls back to the UI Root object when the UI manager returns no
    /// panel.
    /// </summary>
    public static void SendItem(Transform sender, Transform receiver, int itemId, int remainTime, float delayStart)
    {
        GameObject prefab = AssetBundleManager.getAsset<GameObject>("AssetBundles/InGame_Common/UI/GiftItem", "GiftItem", "InGame_Common");
        if (prefab == null)
        {
            Debug.LogError("InGame_Common/UI/GiftItem.prefab is not exist");
            return;
        }

        GameObject giftItem = GameObject.Instantiate(prefab) as GameObject;
        giftItem.SetActive(true);
        giftItem.name = "GiftItem";
        Transform p = Main.Inst.uiManager.GetGiftItemPanel();

        if( p == null )
        {
            p = GameObject.Find("UI Root").transform;
        }
        
        giftItem.transform.parent = p;
        giftItem.transform.localPosition = sender.position;
        giftItem.transform.localScale = Vector3.one;

        GiftItemController script = giftItem.GetComponent<GiftItemController>();

        script.sender = sender;
        script.receiver = receiver;
        script.itemId = itemId;
        script.remainTime = remainTime;
        script.delayStartTime = delayStart;
    }

    public void OnFinishMove()
    {
        // Setting openAnimator starts Update's open-phase checks. The receiver's previous gift is
        // destroyed only now, when the box arrives.
        bFinishMove = true;

        GiftBoxMove.SetActive(false);
        GiftBoxOpen.SetActive(true);

        openAnimator = GiftBoxOpen.GetComponent<Animator>();

        if (oldItem != null)
            Destroy(oldItem.gameObject);
    }

    public void OnFinishOpen()
    {
        bFinishMove = false;

        if ( GiftItem == null )
        {
            Destroy(gameObject);
            return;
        }

        Transform obj = GiftItem.transform.Find("Item");

        if (obj == null || obj.parent == null)
        {
            Destroy(gameObject);
            return;
        }

        // Reparenting the graphic into the anchor before this object is destroyed keeps it alive
        // under the receiver; without an anchor, the graphic is destroyed along with the box.
        if (Item != null)
        {
            obj.parent = Item.transform;
            obj.transform.localPosition = Vector3.zero;
        }

        Destroy(gameObject);
    }

    public void SetTimer(GameObject obj, int nTime)
    {
        // 스스로 자폭하는 오브젝트임.
        GiftItemTimer script = obj.GetComponent<GiftItemTimer>();
        // Start creates the anchor before it calls SetGiftItem, so a new timer normally goes on
        // the anchor, and when it expires the anchor and the gift placed in it are destroyed
        // together.
        if (script == null)
        {
            // 자식인 Item이 죽기 때문에 Item에 물려준다. 
            if (Item != null)
            {
                script = Item.AddComponent<GiftItemTimer>();
            }
            else
            {
                script = obj.AddComponent<GiftItemTimer>();
            }
        }

        script.SetTimer(nTime);
    }
}


/// <summary>
/// Auto destroy object.
/// </summary>
public class GiftItemTimer : MonoBehaviour
{
    private float timer = float.MaxValue;

    void Start()
    {
    }

    void Update()
    {
        if (timer != float.MaxValue)
        {
            // float.MaxValue marks an unset timer. The check comes before the decrement, so
            // SetTimer(0) goes below zero on the first frame and destroys on the next; restoring
            // the sentinel makes it fire only once.
            if (timer < 0)
            {
                timer = float.MaxValue;
                Destroy(gameObject);
            }

            timer -= Time.deltaTime;
        }
    }

    public void SetTimer(float time)
    {
        timer = time;
    }
}
