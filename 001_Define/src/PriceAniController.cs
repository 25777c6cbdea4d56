/*
 * Counts a label up to a won amount while the label and its background grow to full size.
 * UpdateWinMoney picks the duration from the amount and starts three linear iTween animations. One
 * drives ChangeValue and ends in Stop, and two scale the label and background. Init must run
 * before StartAni, since it wires the touch collider to Stop. Touching or finishing snaps to the
 * final amount at full scale and runs the finish callback.
 */
using System;
using System.Collections;
using UnityEngine;

public class PriceAniController : MonoBehaviour
{
	private const int countPerSec = 2000;

	private const int countMaxSec = 60;

	private const int countMinSec = 5;

	private Transform tfPriceBg;

	private UILabel label;

	private long wonValue;

	private System.Action finishFunc;

	private int priceBgOffset = 40;

	private float priceBgMinScaleX = 0.3f;

	private ColliderCheckerForNGUI collider;

	public void Init()
	{
		this.label = base.transform.Find("Label").GetComponent<UILabel>();
		this.tfPriceBg = base.transform.Find("PriceBg");
		this.finishFunc = null;
		this.collider = base.GetComponent<ColliderCheckerForNGUI>();
		this.collider.FuncOnTouch = new DG_ON_TOUCH(this.Stop);
	}

	public void StartAni(long price, System.Action funcFinish = null)
	{
		this.wonValue = price;
		this.finishFunc = funcFinish;
		// Zero skips animation: Stop prints "0" and runs the callback at once.
		if (price == 0L)
		{
			this.Stop();
			return;
		}
		this.UpdateWinMoney(price);
		// Touch becomes active only while counting, and Stop turns it off again.
		this.collider.GetCollider().enabled = true;
	}

	/// <summary>
	/// Also iTween's oncomplete target, so the finish callback runs once per StartAni, whether the
	/// count completes or is touched.
	/// </summary>
	public void Stop()
	{
		iTween.Stop(base.gameObject);
		iTween.Stop(this.tfPriceBg.gameObject);
		iTween.Stop(this.label.gameObject);
		// The format groups thousands and always prints at least one digit: 1234567 gives
		// "1,234,567" and 0 gives "0".
		this.label.text = this.wonValue.ToString("###,###,###,##0");
		this.tfPriceBg.localScale = Vector2.one;
		this.label.transform.localScale = Vector2.one;
		this.collider.GetCollider().enabled = false;
		if (this.finishFunc != null)
		{
			this.finishFunc();
		}
	}

	private void ChangeValue(double newValue)
	{
		this.label.text = ((long)newValue).ToString("###,###,###,##0");
	}

	private void UpdateWinMoney(long money)
	{
		double wonMoney = money;
		int countSec = countMaxSec;
		// Below 120000 the duration is amount/2000 + 1 seconds, at least 5. For example, 5000
		// gives 3, raised to 5, and 50000 gives 26; 120000 and above use 60.
		if (wonMoney < 120000.0)
		{
			countSec = (int)(money / countPerSec) + 1;
			if (countSec < countMinSec)
			{
				countSec = countMinSec;
			}
		}
		// Counting starts at a fraction of the total: 50000 over 26 s starts at about 1923.
		double startValue = wonMoney / countSec;
		Hashtable valueArgs = new Hashtable();
		valueArgs.Add("onupdate", "ChangeValue");
		valueArgs.Add("from", startValue);
		valueArgs.Add("to", wonMoney);
		valueArgs.Add("oncomplete", "Stop");
		valueArgs.Add("time", countSec);
		valueArgs.Add("easetype", iTween.EaseType.linear);
		// Sets the starting text first so the label width read below reflects it.
		this.label.text = ((long)startValue).ToString("###,###,###,##0");
		iTween.ValueTo(base.gameObject, valueArgs);
		UISprite priceBg = this.tfPriceBg.GetComponent<UISprite>();
		float scale = this.priceBgMinScaleX;
		// Fits the background to the label plus 40 units each side, clamped to 0.3..1. A 120-wide
		// label on a 400-wide sprite gives (120+80)/400 = 0.5.
		float fitScale = (this.label.localSize.x + this.priceBgOffset * 2f) / priceBg.localSize.x;
		if (fitScale > 1f)
		{
			scale = 1f;
		}
		else if (this.priceBgMinScaleX < fitScale)
		{
			scale = fitScale;
		}
		this.tfPriceBg.localScale = new Vector2(scale, scale);
		Hashtable bgScaleArgs = new Hashtable();
		bgScaleArgs.Add("scale", new Vector3(1f, 1f, 1f));
		bgScaleArgs.Add("time", countSec);
		bgScaleArgs.Add("easetype", iTween.EaseType.linear);
		iTween.ScaleTo(this.tfPriceBg.gameObject, bgScaleArgs);
		this.label.transform.localScale = new Vector2(scale, scale);
		Hashtable labelScaleArgs = new Hashtable();
		labelScaleArgs.Add("scale", new Vector3(1f, 1f, 1f));
		labelScaleArgs.Add("time", countSec);
		labelScaleArgs.Add("easetype", iTween.EaseType.linear);
		iTween.ScaleTo(this.label.gameObject, labelScaleArgs);
	}

	/// <summary>
	/// Stops the animations but, unlike Stop, leaves the text and scales as they are and runs no
	/// callback.
	/// </summary>
	public void TweenStop()
	{
		iTween.Stop(base.gameObject);
		iTween.Stop(this.tfPriceBg.gameObject);
		iTween.Stop(this.label.gameObject);
	}
}
