using UnityEngine;

/// <summary>
/// "WonMoney" 당첨금 표시. 카운팅 라벨은 PriceAniController 와 같으므로 그것을 그대로 쓴다.
/// </summary>
public class PayLabelController : PriceAniController
{
	void Awake()
	{
		Init();
	}

	public void SetResult(int won)
	{
		StartAni(won);
	}

	public void Skip()
	{
		Stop();
	}
}
