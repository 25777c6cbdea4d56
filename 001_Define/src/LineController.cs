/*
 * Draws one payline: five boxes over reel tiles and six segments joining them. Awake collects
 * Box1–Box5, Line1–Line6 and the Number sprite, then hides the object. SetLineValue shows the
 * object and the first x boxes. SetLinePosition puts each box on the tile that gameManager's
 * payline table gives for its reel and stretches and turns each segment from the previous point to
 * the next. It either swaps sprites by line id or tints them with the payline color, then pushes
 * the object along z by the line id.
 */
using UnityEngine;

public class LineController : MonoBehaviour 
{
	//Line01 : 5개, Line02 : 4개, line03 : 3개, line04 : 2개, line05 : 1개
	private Transform[] box;
	/// <summary>
	/// One segment more than boxes: segment i leads into box i, and the sixth runs on past box 5.
	/// </summary>
	private Transform[] line;
	private tk2dSprite num;
	
	private int lineID;

	void Awake()
	{	
		box = new Transform[5];
		line = new Transform[6];
		Transform obj = null;

		num = transform.Find("Number").GetComponent<tk2dSprite>();

		for(int i=0; i<6; i++)
		{
			if(i<5)
			{
				obj = transform.FindChild("Box"+(i+1).ToString());
				if(obj == null)
				{
					Debug.LogError("ERROR! Not found Box "+(i+1).ToString());
					// Returning here leaves the rest of the arrays null and the object still
					// active.
					return;
				}
				box[i] = obj;
			}

			obj = transform.FindChild("Line"+(i+1).ToString());
			if(obj == null)
			{
				Debug.LogError("ERROR! Not found Line "+(i+1).ToString());
				return;
			}
			line[i] = obj;
		}

		this.gameObject.SetActive(false);
	}

	void Update()
	{
		if (box == null)
		{
			Debug.Log("fuck!" + this.name);
		}
	}

	//라인별 보여줄 개수 지정(개수가 3일경우 3까지 표시 나머진 숨김)
	public void SetLineValue(int x)
	{
		this.gameObject.SetActive(true);

		// Example: x = 3 shows Box1–Box3 and hides Box4 and Box5; x of 5 or more shows all, and 0
		// or less shows none.
		for(int i=0 ; i<5 ; i++)
		{
			if(i < x)
			{
				if(box[i] == null)
				{
					Debug.LogError("RRRRRR" + this.name + " " + i.ToString());
				}
				box[i].gameObject.SetActive(true);
			}
			else
				box[i].gameObject.SetActive(false);
		}


	}

	public void SetLinePosition(int lineid, bool bColor = false)
	{
		lineID = lineid;
		GameManager gm = Main.Inst.gameManager;
		Color color = gm.GetPaylineColor(lineid) ;
		string strID = lineID.ToString("00");

		// Without bColor the sprites are swapped by id; with it they keep their sprite and take
		// the payline color.
		if (!bColor) {
			num.SetSprite ("line_point_" + strID);
		} else {
			num.color = color;
		}

		SlotMachineManager sm = Main.Inst.slotManager;

		//매 라인별 기준이 될 좌표 설정
		Vector3 startPos = Vector3.zero;

		for (int i = 0; i < 6; i++)
		{
			if (i < 5)
			{
				// lineID is 1-based while the payline table is read 0-based; y is the row on reel
				// i.
				int y = gm.GetPayLinePosition(lineID - 1, i);
				Vector3 boxPosition = sm.GetSlotController().GetTilePosition(i, y);

				box[i].transform.position = boxPosition;

				// The box is placed in world space first, and then its local z is flattened to 0.
				Vector3 boxLocalPosition = box[i].transform.localPosition;
				boxLocalPosition.z = 0;
				box[i].transform.localPosition = boxLocalPosition;

				tk2dSlicedSprite boxSlice = box[i].GetComponent<tk2dSlicedSprite>();

				int intervalTile = sm.GetSlotController().intervalTile;

				boxSlice.dimensions = new Vector2(intervalTile, intervalTile);

				Transform boxBgTrans = box[i].Find("bg");

				if (boxBgTrans != null)
				{
					tk2dSlicedSprite boxBgSlice = boxBgTrans.GetComponent<tk2dSlicedSprite>();
					boxBgSlice.dimensions = new Vector2(intervalTile, intervalTile);
				}
				

				if (!bColor)
				{ 
					boxSlice.SetSprite("line_box_" + strID);
				}
				else
				{
					boxSlice.color = color;
				}

				tk2dUIMask mask = box[i].transform.Find("Mask").GetComponent<tk2dUIMask>();
				// The mask is 5% of the tile interval, e.g. an interval of 200 gives 10 × 10.
				mask.size = new Vector2(intervalTile * 0.05f, intervalTile * 0.05f);
				mask.Build();
			}

			// The first segment starts at this object's own position.
			if (i == 0)
				startPos = transform.position;

			line[i].transform.position = startPos + Vector3.forward;

			Vector3 nextPos = Vector3.zero;

			if (i < 5)
				nextPos = box[i].transform.position;
			else
				nextPos = startPos + Vector3.right * 5;

			tk2dSlicedSprite lineSlice = line[i].GetComponent<tk2dSlicedSprite>();
			float lineDimensionX = (nextPos - startPos).magnitude;
			// Width is the world distance times 20, e.g. a 1.5-unit gap gives a width of 30.
			lineSlice.dimensions = new Vector2(lineDimensionX * 20, lineSlice.dimensions.y);


			Transform lineBgTrans = line[i].Find("bg");

			if (lineBgTrans != null)
			{
				tk2dSlicedSprite lineBgSlice = lineBgTrans.GetComponent<tk2dSlicedSprite>();
				lineBgSlice.dimensions = new Vector2(lineDimensionX * 20, lineBgSlice.dimensions.y);
			}

			Vector3 dir = (nextPos - startPos).normalized;

			// The segment sprite is turned from +X toward the next point.
			Quaternion rotation = Quaternion.FromToRotation(Vector3.right, dir);
			line[i].transform.localRotation = rotation;

			// The next segment starts where this one ended.
			startPos = nextPos;

			if (!bColor)
			{
				lineSlice.SetSprite("line_line_" + strID);
			}
			else
			{
				lineSlice.color = color;
			}
		}

		this.transform.position = this.transform.position + Vector3.forward * -(lineid);

	}
}
