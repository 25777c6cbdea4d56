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
		if (price == 0L)
		{
			this.Stop();
			return;
		}
		this.UpdateWinMoney(price);
		this.collider.GetCollider().enabled = true;
	}

	public void Stop()
	{
		iTween.Stop(base.gameObject);
		iTween.Stop(this.tfPriceBg.gameObject);
		iTween.Stop(this.label.gameObject);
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
		double num = 0.0;
		double num2 = (double)money;
		int num3 = 60;
		if (num2 < 120000.0)
		{
			num3 = (int)(money / 2000L) + 1;
			if (num3 < 5)
			{
				num3 = 5;
			}
		}
		num = num2 / (double)num3;
		Hashtable hashtable = new Hashtable();
		hashtable.Add("onupdate", "ChangeValue");
		hashtable.Add("from", num);
		hashtable.Add("to", num2);
		hashtable.Add("oncomplete", "Stop");
		hashtable.Add("time", num3);
		hashtable.Add("easetype", iTween.EaseType.linear);
		this.label.text = ((long)num).ToString("###,###,###,##0");
		iTween.ValueTo(base.gameObject, hashtable);
		UISprite component = this.tfPriceBg.GetComponent<UISprite>();
		float d = this.priceBgMinScaleX;
		float num4 = (float)(this.label.localSize.x + (float)this.priceBgOffset * 2f) / component.localSize.x;
		if (num4 > 1f)
		{
			d = 1f;
		}
		else if (this.priceBgMinScaleX < num4)
		{
			d = num4;
		}
		this.tfPriceBg.localScale = new Vector2(d, d);
		Hashtable hashtable2 = new Hashtable();
		hashtable2.Add("scale", new Vector3(1f, 1f, 1f));
		hashtable2.Add("time", num3);
		hashtable2.Add("easetype", iTween.EaseType.linear);
		iTween.ScaleTo(this.tfPriceBg.gameObject, hashtable2);
		this.label.transform.localScale = new Vector2(d, d);
		Hashtable hashtable3 = new Hashtable();
		hashtable3.Add("scale", new Vector3(1f, 1f, 1f));
		hashtable3.Add("time", num3);
		hashtable3.Add("easetype", iTween.EaseType.linear);
		iTween.ScaleTo(this.label.gameObject, hashtable3);
	}

	public void TweenStop()
	{
		iTween.Stop(base.gameObject);
		iTween.Stop(this.tfPriceBg.gameObject);
		iTween.Stop(this.label.gameObject);
	}
}
