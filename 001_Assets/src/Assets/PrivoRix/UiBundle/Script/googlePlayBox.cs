using UnityEngine;

public class googlePlayBox : BgBase
{
	public bool isShow = false;

	public void show()
	{
		isShow = true;
	}

	public void showMulti()
	{
		isShow = true;
	}

	public void hide()
	{
		isShow = false;
	}

	public bool getIsShow()
	{
		return isShow;
	}
}
