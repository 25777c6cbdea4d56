/*
 * Drives a slide-out menu panel: the constructor wires the menu, payout and option buttons by
 * child name, and the menu button toggles the panel between its starting spot and 400 units to the
 * left.
 */
using UnityEngine;
using System.Collections.Generic;
using Helper;
using Define.InfoRule;
using Define.UIRule;
using Define.GameRule;

public class Menu
{
    GameObject root;

    Vector3 MenuPosition;
    Vector3 MovePosition;

    bool bExpand = false;

    Dictionary<UI_MENUBUTTON, GameObject> dicButtons = null;

    public Menu(GameObject obj)
    {
        root = obj;

        dicButtons = new Dictionary<UI_MENUBUTTON, GameObject>();

        // Find(...).gameObject throws if a child is missing, so the panel must contain all three
        // named buttons, each with a ColliderCheckerForNGUI.
        GameObject btn = root.transform.Find("MenuButton").gameObject;
        ColliderCheckerForNGUI checker = btn.GetComponent<ColliderCheckerForNGUI>();
        checker.FuncOnTouch = ClickMenu;
        dicButtons.Add(UI_MENUBUTTON.MENU, btn);

        btn = root.transform.Find("PayoutButton").gameObject;
        checker = btn.GetComponent<ColliderCheckerForNGUI>();
        checker.FuncOnTouch = ClickPayout;
        dicButtons.Add(UI_MENUBUTTON.PAYOUT, btn);

        btn = root.transform.Find("OptionButton").gameObject;
        checker = btn.GetComponent<ColliderCheckerForNGUI>();
        checker.FuncOnTouch = ClickOption;
        dicButtons.Add(UI_MENUBUTTON.OPTIONS, btn);

        MenuPosition = root.transform.localPosition;
        // Both positions are captured once here, so moving the panel afterwards is not reflected
        // in the tween targets.
        MovePosition = root.transform.localPosition + Vector3.left * 400;
        bExpand = false;
    }
    
    public void ClickMenu()
    {
        if (!bExpand)
        {
            TweenPosition.Begin(root, 0.2f, MovePosition);
            bExpand = true;
        }
        else
        {
            ReleaseMenu();
        }
		// Runs after either branch, passing this panel's root to the UI manager.
		Main.GetInstance().uiManager.ReleasePopupMenus(this.root);
    }

    public void ClickPayout()
    {
        Main.Inst.uiManager.PopupPayoutOpen();
    }

    public void ClickOption()
    {
        PopupOption.OPEN();
    }

    public void ReleaseMenu()
    {
        TweenPosition.Begin(root, 0.2f, MenuPosition);
        bExpand = false;
    }

    public GameObject GetObject()
    {
        return root;
    }
}
