/*
 * Puts a modal loading overlay over an NGUI widget or panel, or over the UI root when given null,
 * and takes it off again. ATTACH instantiates the Effect_Loading prefab as a child named
 * "_loading" and sizes its container and collider to the target. It also sets depths so the
 * overlay draws above the target. IsAttached, ShowSpinner and DEATTACH all find the overlay by
 * that child name. Only the null (root) form pauses the shared back-button controller, and only
 * DEATTACH(null) or DEATTACH_ALL resume it, so root attaches and detaches must be paired.
 */
using UnityEngine;
using Define;

namespace Helper
{
    public class LoadingAttacher : MonoBehaviour
    {
        /// <summary>
        /// Widget on the prefab's own LoadingAttacher that ATTACH resizes, moves and re-pivots;
        /// ShowSpinner expects it to be the "container" child holding "Spinner".
        /// </summary>
        public UIWidget Container;

        // Use this for initialization
        void Start()
        {
        }
        /// <summary>
        /// Checks the object itself first, then each parent in turn, and returns null once the top
        /// of the hierarchy has no UIPanel.
        /// </summary>
        static UIPanel FindParentPanel(GameObject obj)
        {
            Transform tr = obj.transform;

            while (true)
            {
                UIPanel panel = tr.gameObject.GetComponent<UIPanel>();
                if (panel != null)
                {
                    return panel;
                }
                if (tr.parent == null)
                {
                    return null;
                }
                tr = tr.parent;
            }
        }

        /// <summary>
        /// Destroys every overlay found and always resumes the back-button controller, even when
        /// none were attached.
        /// </summary>
        public static void DEATTACH_ALL()
        {
            LoadingAttacher[] attachers = GameObject.FindObjectsOfType(typeof(LoadingAttacher)) as LoadingAttacher[];
            if (attachers != null)
            {
                for (int i = 0; i < attachers.Length; ++i)
                {
                    GameObject.Destroy(attachers[i].gameObject);
                }
            }
            BackButtonController.Inst.Resume();
        }

        public static bool IsAttached(GameObject obj)
        {
            if (obj == null)
            {
                obj = GameObject.FindObjectOfType<UIRoot>().gameObject;
                if (obj == null)
                {
                    return false;
                }
            }
            return (obj.transform.FindChild("_loading") == null)?false:true ;
        }

        public static void ShowSpinner(GameObject obj, bool isShow)
        {
            if(obj == null)
            {
                obj = GameObject.FindObjectOfType<UIRoot>().gameObject;
                if (obj == null)
                {
                    return;
                }
            }

            Transform tr = obj.transform.FindChild("_loading/container/Spinner");
            if(tr != null)
            {
                tr.gameObject.SetActive(isShow);
            }
        }

        public static bool ATTACH(GameObject obj = null)
        {
            Transform tr = null;
            int dp = 0;
            int W;
            int H;
            bool bDepthCotrol = false;
            // Records whether the caller passed null before obj is replaced by the root; this flag
            // alone decides the back-button pause that DEATTACH(null) undoes.
            bool bBackButtonControlLock = (obj == null)?true:false;

            if (obj == null)
            {
                obj = GameObject.FindObjectOfType<UIRoot>().gameObject;
                if (obj == null)
                {
                    return false;
                }
                bDepthCotrol = true;
            }
            // A second attach on the same target returns false before any pause is taken, so each
            // root overlay holds exactly one pause.
            if (obj.transform.FindChild("_loading") != null)
            {
                return false;
            }

            if (bBackButtonControlLock)
            {
                BackButtonController.Inst.Pause();
            }

            UIWidget W2 = obj.GetComponent<UIWidget>();
            UIPanel panel = obj.GetComponent<UIPanel>();

            // Center remains for Center and any unlisted pivot; otherwise the pivot is swapped,
            // e.g. a Top target gives a Bottom overlay and TopRight gives BottomLeft.
            UIWidget.Pivot pivot = UIWidget.Pivot.Center;
            if (W2 != null)
            {
                tr = obj.transform;

                dp = W2.depth;

                W = W2.width;
                H = W2.height;

                if (W2.pivot == UIWidget.Pivot.TopLeft)
                {
                    pivot = UIWidget.Pivot.BottomRight;
                }
                else if (W2.pivot == UIWidget.Pivot.Top)
                {
                    pivot = UIWidget.Pivot.Bottom;
                }
                else if (W2.pivot == UIWidget.Pivot.TopRight)
                {
                    pivot = UIWidget.Pivot.BottomLeft;
                }
                else if (W2.pivot == UIWidget.Pivot.Left)
                {
                    pivot = UIWidget.Pivot.Right;
                }
                else if (W2.pivot == UIWidget.Pivot.Right)
                {
                    pivot = UIWidget.Pivot.Left;
                }
                else if (W2.pivot == UIWidget.Pivot.BottomLeft)
                {
                    pivot = UIWidget.Pivot.TopRight;
                }
                else if (W2.pivot == UIWidget.Pivot.Bottom)
                {
                    pivot = UIWidget.Pivot.Top;
                }
                else if (W2.pivot == UIWidget.Pivot.BottomRight)
                {
                    pivot = UIWidget.Pivot.TopLeft;
                }
            }
            else if (panel != null)
            {
                tr = obj.transform;
                dp = panel.depth;

                // A panel without a widget has no width or height to copy, so a fixed 5000 x 5000
                // area is used.
                W = 5000;
                H = 5000;
            }
            else
            {
                return false;
            }


            // The prefab must carry a UIPanel on its root and a LoadingAttacher with Container
            // set, because both are read directly below.
            GameObject objLoading = Object.Instantiate(Resources.Load("Prefab/Effect_Loading")) as GameObject;
            UIWidget loadingwidget = objLoading.GetComponent<LoadingAttacher>().Container;
            objLoading.transform.parent = tr;
            objLoading.transform.localScale = Vector3.one;
            objLoading.transform.localPosition = Vector3.zero;
            // Every other method here finds the overlay by this name, so renaming it breaks
            // IsAttached, ShowSpinner and DEATTACH.
            objLoading.name = "_loading";

            UIPanel parentPanel = FindParentPanel(obj);
            if (parentPanel != null)
            {
                // The overlay panel draws one step above the nearest enclosing panel, or at 120
                // for root overlays; with no enclosing panel the prefab's own depth stays.
                objLoading.GetComponent<UIPanel>().depth = (bDepthCotrol) ? 120 : parentPanel.depth + 1;
            }

            loadingwidget.transform.position = tr.position;
            loadingwidget.width = W;
            loadingwidget.height = H;
            loadingwidget.depth = dp + 100;
            loadingwidget.pivot = pivot;
            loadingwidget.GetComponent<BoxCollider>().size = new Vector3(W, H, 0);


            // spinner size
            UITexture tex = loadingwidget.transform.Find("Spinner").GetComponent<UITexture>();
            // Side length is 74 px per 200 px of width, clamped to 50..100, then rounded down to
            // even: width 150 gives 55.5, cast to 55, then 54; width 400 gives 148, clamped to
            // 100.
            int nSpinnerSize = Mathf.Min(100, Mathf.Max(50, (int)((W / 200.0f) * 74.0f)));
            tex.width = tex.height = ((nSpinnerSize / 2) * 2);

            objLoading.SetActive(true);

            return true;
        }

        public static void DEATTACH(GameObject obj = null)
        {
            // Only the null (root) form resumes the back-button controller, matching the pause
            // from ATTACH(null); it resumes even when no overlay exists.
            if (obj == null)
            {
                obj = GameObject.FindObjectOfType<UIRoot>().gameObject;
                if (obj == null)
                {
                    return;
                }
                BackButtonController.Inst.Resume();
            }

            Transform tr = obj.transform.FindChild("_loading");
            if (tr != null)
            {
                GameObject.Destroy(tr.gameObject);
            }
        }
    }
}
