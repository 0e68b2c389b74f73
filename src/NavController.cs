/*
 * Shows modal dialogs one at a time through a static FIFO queue of DlgStub entries. The head of
 * the queue is the dialog on screen. ShowDialog enqueues a stub and builds a dialog only when the
 * queue was empty. DequeueDialog pops the head and builds the next one. ClearCurrentDialog either
 * destroys the active dialog and advances the queue at once, or asks the dialog to dismiss itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NavController : MonoBehaviour
{
	public static NavController instance = new NavController();
	
	static DialogController activeDlgCont = null;

	static Queue<DlgStub> dlgQueue = new Queue<DlgStub>();

	public static bool IsShowingDialog()
	{
		return activeDlgCont != null;
	}
	
	public static DialogController CurrentDialog()
	{
		return activeDlgCont;
	}
	
	public static void ClearCurrentDialog(bool immediate = false)
	{
		if(activeDlgCont != null)
		{
			if(immediate) {
				DestroyImmediate(activeDlgCont.gameObject);
				DequeueDialog();
			} else
				activeDlgCont.dismiss();
		}
	}
	
	/// <summary>
	/// Drops every stub, including the head, but leaves any dialog already on screen in place.
	/// </summary>
	public static void EmptyStubQueue() {
		dlgQueue.Clear();
	}
	
	public static void ShowDialog(string title, string body, string leftButton, string rightButton, Action<int,DlgStub> onSelect = null, object data = null, string modelPath = null)
	{
		// In automated mode nothing is queued, so onSelect is never called.
		if(City.AUTOMATE)
			return;
		DlgStub stub = new DlgStub(title, body, leftButton, rightButton, onSelect, data, modelPath); 
		dlgQueue.Enqueue(stub);
		// A count of 1 means no dialog was showing, so this stub becomes the visible one.
		// Otherwise it waits for DequeueDialog.
		if(dlgQueue.Count == 1) {
			createDlg(stub);
		}
		TouchCamera.ClearVelocities();
	}
	
	/// <summary>
	/// Turns bokeh off if it is on, then parents the dialog under the HUD.
	/// </summary>
	static void createDlg(DlgStub stub) {
		if (City.instance.IsBokeh())
			City.instance.ToggleBokeh();
		GameObject dlg = Instantiate(Resources.Load("Prefabs/DialogWS")) as GameObject;
		dlg.transform.SetParent(Hud.instance.gameObject.transform, false);
		NBSoundManager.PlaySound("woosh");
		DialogController controller = dlg.GetComponent<DialogController>();
		controller.LoadStub(stub);

		activeDlgCont = controller;	
	}
	
	/// <summary>
	/// Removes the head, the dialog just closed. Peek keeps the new head in the queue, because the
	/// head stands for the dialog now on screen.
	/// </summary>
	public static void DequeueDialog() {
		if(dlgQueue.Count > 0)
			dlgQueue.Dequeue();
		if(dlgQueue.Count > 0) {
			createDlg(dlgQueue.Peek());
		}
	}
}
