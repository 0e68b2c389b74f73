/*
 * Cycles a color property of the renderer's shared material through colorValues, blending each
 * pair over `time` seconds and wrapping from the last color back to the first, which changes every
 * object that shares that material.
 */
using UnityEngine;

public class ColorPropertyChange : MonoBehaviour {
	public string propertyName;
	public float time = 2;
	public Color[] colorValues;

	private int currentIndex;
	private int nextIndex;
	private float timer;

	// Use this for initialization
	void Start () {
		// Blending needs at least two colors; otherwise the component turns itself off.
		if(colorValues == null || colorValues.Length < 2)
		{
			Debug.Log("Need to setup colorValues array in inspector");
			enabled = false;
			return;
		}
		nextIndex = (currentIndex + 1) % colorValues.Length;
	}
	
	// Update is called once per frame
	void Update () {
		timer += Time.deltaTime;
		if(timer > time)
		{
			// With three colors, the pair goes 0→1, 1→2, 2→0.
			currentIndex = (currentIndex + 1) % colorValues.Length;
			nextIndex = (currentIndex + 1) % colorValues.Length;
			timer = 0;
		}
		
		// With time 2 and timer 1, the color is halfway between the current and next entries.
		Color c = Color.Lerp(colorValues[currentIndex], colorValues[nextIndex], timer / time);
		
		this.GetComponent<Renderer>().sharedMaterial.SetColor(propertyName, c);
	}
}
