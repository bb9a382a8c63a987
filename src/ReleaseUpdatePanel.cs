/*
 * Fills an update prompt. The update button opens the escaped URL, and the exit button quits or
 * calls OnExit. The title shows the server version.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ReleaseUpdatePanel : BaseLancherUI
{
	[SerializeField]
	private UIButtonExtension mUpdateBtn;

	[SerializeField]
	private UIButtonExtension mExitBtn;

	[SerializeField]
	private Text mExitText;

	[SerializeField]
	private Text mTittle;

	[SerializeField]
	private Text mContent;

	public void SetUpdate(string url, string serverVersion, string content, Action OnExit = null)
	{
		if (mUpdateBtn != null)
		{
			// Clears earlier listeners so that repeated SetUpdate calls do not stack handlers.
			mUpdateBtn.onClick.RemoveAllListeners();
			mUpdateBtn.onClick.AddListener(delegate
			{
				Application.OpenURL(Uri.EscapeUriString(url));
			});
		}
		if (mExitBtn != null)
		{
			mExitBtn.onClick.RemoveAllListeners();
			mExitBtn.onClick.AddListener(delegate
			{
				if (OnExit == null)
				{
					Application.Quit();
				}
				else
				{
					OnExit();
				}
			});
		}
		if (mTittle != null)
		{
			mTittle.text = string.Format("【新版本{0}说明】\n", serverVersion);
		}
		if (mContent != null)
		{
			mContent.text = content;
		}
		if (mExitText != null)
		{
			// With no OnExit the label reads as quitting the app; otherwise it offers a later
			// upgrade.
			mExitText.text = ((OnExit == null) ? "退出应用" : "稍后升级");
		}
	}
}
