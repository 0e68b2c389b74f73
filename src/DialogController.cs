/*
 * Shows one dialog prefab from a DlgStub: it fills the labels, hides or centres the buttons, and
 * can add a model scaled by its path prefix. A button tap starts the dismiss animations, calls the
 * stub's selection, and then after 1/6 second removes the dialog from NavController's queue and
 * destroys it.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using TMPro;

public class DialogController : MonoBehaviour {

	public TextMeshProUGUI titleLabel;
	public TextMeshProUGUI bodyLabel;
	public TextMeshProUGUI leftButtonLabel;
	public TextMeshProUGUI rightButtonLabel;

	public GameObject leftButtonObj;
	public GameObject rightButtonObj;
	public GameObject bgButton;
	public GameObject panel;

    public GameObject modelHolder;

	public DlgStub stub;
	public Image sprite;
	public Image titleSprite;

	private Animator bgAnimator;
	private Animator panelAnimator;

	// Use this for initialization
	void Start () {
		bgAnimator = bgButton.GetComponent<Animator>();
		panelAnimator = panel.GetComponent<Animator>();

		Debug.Log("Screen width: " + Screen.width);

		Debug.Log("Dialog Start");
	}
	
	// Update is called once per frame
	void Update () {
	   

    }

	public void LoadStub(DlgStub stb)
	{
		stub = stb;
		
		titleLabel.text = stub.title;
		bodyLabel.text = stub.body;
		leftButtonLabel.text = stub.leftOption;
		rightButtonLabel.text = stub.rightOption;
		
		// With no option text, both buttons are hidden.
		if( stub.rightOption == string.Empty && stub.leftOption == string.Empty )
		{
			rightButtonObj.SetActive(false);
			leftButtonObj.SetActive(false);
		}
		else if( stub.rightOption == string.Empty )
		{
			rightButtonObj.SetActive(false);
			
			// The single remaining button keeps its anchor width but is centred; anchors 0.6–0.9,
			// a width of 0.3, become 0.35–0.65.
			RectTransform trans = leftButtonObj.GetComponent<RectTransform>();
			float width = trans.anchorMax.x - trans.anchorMin.x;
			trans.anchorMin = new Vector2(0.5f-width/2.0f, trans.anchorMin.y);
			trans.anchorMax = new Vector2(0.5f+width/2.0f, trans.anchorMax.y);
		}
		else if( stub.leftOption == string.Empty )
		{
			leftButtonObj.SetActive(false);
			
			RectTransform trans = rightButtonObj.GetComponent<RectTransform>();
			float width = trans.anchorMax.x - trans.anchorMin.x;
			trans.anchorMin = new Vector2(0.5f-width/2.0f, trans.anchorMin.y);
			trans.anchorMax = new Vector2(0.5f+width/2.0f, trans.anchorMax.y);
		}
		
		if (!String.IsNullOrEmpty(stub.modelPath))
		{
            GameObject model = Instantiate(Resources.Load("Prefabs/" + stub.modelPath)) as GameObject;

            model.transform.SetParent(modelHolder.transform, false);
            model.transform.Rotate(Vector3.up, 45);

            // Scale is 32 divided by the filter: 4 by default, 1 for paths starting "32", and 0.5
            // for paths starting "64".
            int scaleFilter = 8;

            if (stub.modelPath.StartsWith("32"))
            {
                scaleFilter = 32;
            }
            if (stub.modelPath.StartsWith("64"))
            {
                scaleFilter = 64;
            }

            float scale = 32.0f / scaleFilter;
            model.transform.localScale = new Vector3(scale, scale, scale);

            Transform[] allModelChildren = model.GetComponentsInChildren<Transform>(true);
            foreach (Transform child in allModelChildren)
            {
                // Passing true also includes inactive children, so every part of the model goes to
                // the UI layer.
                child.gameObject.layer = LayerMask.NameToLayer("UI");
            }
        }

		// The panel starts fully transparent.
		panel.GetComponent<CanvasGroup>().alpha = 0;
		
		Debug.Log("Dialog Loaded Stub");
	}
	
	public void LeftButtonTapped()
	{
		// The selection callback runs in this same call, while this dialog still exists and has
		// not yet been dequeued.
		dismiss();
		stub.InvokeSelection(0);
	}
	
	public void RightButtonTapped()
	{
		dismiss();
		stub.InvokeSelection(1);
	}
	
	public void dismiss()
	{
		NBSoundManager.PlaySound("woosh");
		
		Debug.Log("DLG dismiss()");
		bgAnimator.CrossFade("DialogBGFadeOut", 0);
		panelAnimator.CrossFade("DlgPanelAway", 0);
		// The wait is 1/6 second.
		StartCoroutine(WaitThenDestroy(0.1666666666666666666666666666f)); // 10 NTSC Frames
	}
	
	/// <summary>
	/// Waits for dialog to animate away 
	/// </summary>
	/// <returns>The then destroy.</returns>
	/// <param name="time">Time.</param>
	private IEnumerator WaitThenDestroy(float time)
	{
		yield return new WaitForSeconds(time);
		Debug.Log("DESTROY DLG");
		// The dialog is dequeued before it is destroyed.
		NavController.DequeueDialog();
		Destroy(this.gameObject);
	}
}
