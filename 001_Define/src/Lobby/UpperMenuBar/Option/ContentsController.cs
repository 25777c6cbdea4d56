/*
 * Fills the options language list at start: one LanguageItem per language table row under the
 * ScrollView/Grid child, given the row's code, name and position, then laid out once with
 * Reposition.
 */
namespace Lobby.UpperMenuBar.Option {
    using UnityEngine;
    public class ContentsController : MonoBehaviour {
        private GameObject languageItemPrefab;
        private UIGrid grid;

        void Start() {
            languageItemPrefab = AssetBundleManager.getAsset<GameObject>("AssetBundles/Game_Common/Prefab/LanguageItem", "LanguageItem", "Game_Common");
            grid = transform.Find("ScrollView/Grid").gameObject.GetComponent<UIGrid>();

            DB_Language[] arr = ISingleton<DBManager>.Inst.GetTable("language").MappingArray<DB_Language>();
            for(int i = 0, limit = arr.Length; i < limit; i++) {
                GameObject obj = Util.Instantiate(languageItemPrefab, grid.gameObject);
                obj.GetComponent<LanguageItem>().Init(arr[i].code, arr[i].name, i);
                obj.SetActive(true);
            }

            grid.Reposition();
        }
    }
}
