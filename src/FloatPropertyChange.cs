/*
 * Cycles a float property of the renderer's shared material through floatValues, blending each
 * adjacent pair over `time` seconds and wrapping from the last value back to the first.
 */
using UnityEngine;

public class FloatPropertyChange : MonoBehaviour {
	public string propertyName;
	public float time = 2;
	public float[] floatValues;

	private int currentIndex;
	private int nextIndex;
	private float timer;

	// Use this for initialization
	void Start () {
		if(floatValues == null || floatValues.Length < 2)
		{
			Debug.Log("Need to setup floatValues array in inspector");
		}
		nextIndex = (currentIndex + 1) % floatValues.Length;
	}
	
	// Update is called once per frame
	void Update () {
		timer += Time.deltaTime;
		if(timer > time)
		{
			currentIndex = (currentIndex + 1) % floatValues.Length;
			nextIndex = (currentIndex + 1) % floatValues.Length;
			timer = 0;
		}
		
		// With values 0 and 10, time 2 and timer 0.5, the property is set to 2.5.
		float c = Mathf.Lerp(floatValues[currentIndex], floatValues[nextIndex], timer / time);
		
		this.GetComponent<Renderer>().sharedMaterial.SetFloat(propertyName, c);
	}
}
