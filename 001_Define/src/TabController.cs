/*
 * A selectable tab: touches go through a collider checker sized to the "Selected" sprite, and
 * selection toggles that sprite and swaps the label color.
 */
using UnityEngine;

public class TabController : MonoBehaviour 
{
	ColliderCheckerForNGUI checker;		/// < 버튼 체크 

	public DG_ON_TOUCH funcTouch;

	UISprite Selected;
	UILabel label;
	public Color	selectedColor;
	public Color	nonSelectedColor;

	public bool selected { get; private set; }

	void Start()
	{
		checker = GetComponent<ColliderCheckerForNGUI>();
		// funcTouch is copied only once, so setting it after Start does not reach the checker.
		checker.FuncOnTouch = funcTouch;

		Selected = transform.Find("Selected").GetComponent<UISprite>();
		checker.SetColliderSize(Selected.localSize);

		label = transform.Find("Label").GetComponent<UILabel>();

		SetSelect(selected);
	}

	public void SetSelect(bool bSelect)
	{
		selected = bSelect;

		// The flag is kept even before Start finds the widgets, and Start applies it later.
		if(Selected == null)
		{
			return;
		}

		Selected.gameObject.SetActive(bSelect);

		label.color = bSelect ? selectedColor : nonSelectedColor;
	}
}
