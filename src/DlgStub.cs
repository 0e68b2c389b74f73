/*
 * Carries one dialog's title, body, option labels, optional model path and arbitrary data, plus a
 * selection event raised with the button index and the stub itself.
 */
using System;

public class DlgStub
{
	public string title;
	public string body;
	public string leftOption;
	public string rightOption;
    public string modelPath;

	public object data;
	public event Action<int, DlgStub> onSelection;

	public DlgStub(string title, string body, string leftOption, string rightOption, Action<int, DlgStub> onSelect, object data, string modelPath)
	{
		this.title = title;
		this.body = body;
		this.leftOption = leftOption;
		this.rightOption = rightOption;

		this.onSelection = onSelect;

		this.data = data;

        this.modelPath = modelPath;
	}

	public void InvokeSelection(int btnIndex)
	{
		// With no handler attached, the selection is ignored.
		if (onSelection != null)
			onSelection(btnIndex, this);
	}
}
