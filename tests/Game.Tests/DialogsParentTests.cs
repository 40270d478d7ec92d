using UnityEngine;
using Xunit;

// Engine state is static: these run one at a time with the other engine tests.
public class DialogsParentTests
{
	class ProbeDialog : DialogsParent
	{
		public int resets;

		protected override void ResetDialog()
		{
			resets++;
		}
	}

	[Fact]
	public void ClicksWaitForTheOpenedDialogAndTheCloseTweenHidesAndResetsIt()
	{
		Host.Reset();
		GameObject dialog = null;
		Host.RegisterScene("DialogTest", () =>
		{
			Host.Create("UI Root", null, typeof(UIRoot));
			Host.Create("DialogsController", null, typeof(DialogsController));
			GameObject panel = Host.Create("DialogsPanel", null, typeof(Dialogs));
			panel.GetComponent<Dialogs>().dialogsBackground = Host.Create("DialogsBackground", panel, typeof(UISprite));
			dialog = Host.Create("ProbeDialog", panel, typeof(ProbeDialog));
			dialog.transform.localPosition = new Vector3(0f, 0f, -5f);
			dialog.SetActive(false);
		});
		Host.LoadScene("DialogTest");
		GameController.Instance.GetCurrentScreenHeight();
		ProbeDialog probe = dialog.GetComponent<ProbeDialog>();

		DialogsController.Instance.Show(dialog);
		Assert.True(dialog.activeSelf);
		Assert.False(probe.dialogClickAllowed);

		Host.Run(1f);
		Assert.True(probe.dialogClickAllowed);

		DialogsController.Instance.Close(dialog);
		Assert.True(dialog.activeSelf);
		Assert.Equal(0, probe.resets);

		Host.Run(0.5f);
		Assert.False(dialog.activeSelf);
		Assert.False(probe.dialogClickAllowed);
		Assert.Equal(1, probe.resets);
		Assert.Equal(new Vector3(0f, 0f, -5f), dialog.transform.localPosition);
	}
}
