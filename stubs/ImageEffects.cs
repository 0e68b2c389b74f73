// Stand-in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects): camera
// post-processing behaviours. Headless: nothing is rendered; the scripts only switch them on and off.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class TiltShift : MonoBehaviour
	{
	}

	public class VignetteAndChromaticAberration : MonoBehaviour
	{
	}

	public class Blur : MonoBehaviour
	{
	}
}
