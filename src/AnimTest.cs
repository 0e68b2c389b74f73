/*
 * Shows one prefab under theLot and swaps in a fresh copy every five seconds, so the model on
 * display is rebuilt again and again while the scene runs. Each load destroys the previous copy,
 * then sets the new one's shadows, material and layer.
 */
using UnityEngine;

public class AnimTest : MonoBehaviour {
	private long lastInstantiate;
	
	private GameObject lastModel;
	
	public Lot theLot = null;
	
	// Use this for initialization
	void Start () {
		LoadFab();
		
	}
	
	void Update()
	{
		// DateTime ticks are 100 ns each, so 50,000,000 ticks is 5 seconds.
		if (System.DateTime.Now.Ticks - lastInstantiate> 50000000)
		{
			LoadFab(); lastInstantiate = System.DateTime.Now.Ticks;
		}
	}
	
	void LoadFab()
	{
		if (lastModel != null)
		{
			// The previous copy is removed at once so two models never overlap for a frame.
			DestroyImmediate(lastModel);
		}
		
		lastModel = Instantiate(Resources.Load("Prefabs/power001")) as GameObject;;		
		lastInstantiate = System.DateTime.Now.Ticks;
		// theLot must be assigned before Start runs.
		lastModel.transform.SetParent(theLot.transform,false);
		lastModel.transform.localPosition = new Vector3(0,-1,0);
		
				
		lastModel.name = lastModel.name.Replace("(Clone)",string.Empty);
		
		// Only the first MeshRenderer found is used: it casts shadows only if its bounds are at
		// least 8 units tall.
		if (lastModel.GetComponentInChildren<MeshRenderer>().bounds.size.y < 8)
			lastModel.GetComponentInChildren<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		else						
			lastModel.GetComponentInChildren<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
				
		Material defMat = Resources.Load("Materials/default") as Material;
		
		lastModel.GetComponentInChildren<MeshRenderer>().sharedMaterial = defMat;
		
		
				
		Transform[] transforms = lastModel.GetComponentsInChildren<Transform>(true);
		foreach (Transform t in transforms) {
			t.gameObject.layer = LayerMask.NameToLayer("MoneyShot");
		}
	}
}
