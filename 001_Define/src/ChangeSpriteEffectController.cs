/*
 * Shows a different sprite on the child tk2dSprite for each win grade and restores the original
 * sprite on stop. Any grade whose sprite name is left empty falls back to the sprite shown at
 * start.
 */
using UnityEngine;

public class ChangeSpriteEffectController : WinEffectController
{
	private tk2dSprite sprite;
	public string normalSprite;
	public string winSprite;
	public string bigwinSprite;
	public string jackpotSprite;

	private string defaultSprite;

	void Start()
	{
		sprite = transform.GetComponentInChildren<tk2dSprite>();
		// The name captured here is the fallback for empty fields and the sprite StopEffect goes
		// back to.
		defaultSprite = sprite.CurrentSprite.name;

		if (normalSprite == string.Empty)
		{
			normalSprite = defaultSprite;
		}

		if (winSprite == string.Empty)
		{
			winSprite = defaultSprite;
		}

		if(bigwinSprite == string.Empty)
		{
			bigwinSprite = defaultSprite;
		}

		if(jackpotSprite == string.Empty)
		{
			jackpotSprite = defaultSprite;
		}

		sprite.SetSprite(normalSprite);
	}

	private void SetChangeSprite(string name)
	{
		sprite.SetSprite(name);
	}

	protected override void OnNormalEffect()
	{
		SetChangeSprite(normalSprite);
	}
	
	protected override void OnWinEffect()
	{
		SetChangeSprite(winSprite);
	}
	
	protected override void OnBigwinEffect()
	{
		SetChangeSprite(bigwinSprite);
	}

	protected override void OnJackpotEffect()
	{
		SetChangeSprite(jackpotSprite);
	}

	protected override void StopEffect()
	{
		SetChangeSprite(defaultSprite);
	}
}
