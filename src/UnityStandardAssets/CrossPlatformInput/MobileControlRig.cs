/*
 * Turns on every direct child of this object whenever the component is enabled, in edit mode too.
 * At Start it creates an EventSystem with a StandaloneInputModule if the scene has none, so UI
 * controls get input.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityStandardAssets.CrossPlatformInput
{
    [ExecuteInEditMode]
    public class MobileControlRig : MonoBehaviour
    {
        void OnEnable()
        {
            CheckEnableControlRig();
        }


        void Start()
        {
            if (FindObjectOfType<EventSystem>() == null)
            {
                var eventSystem = new GameObject("EventSystem");
                eventSystem.AddComponent<EventSystem>();
                eventSystem.AddComponent<StandaloneInputModule>();
            }
        }


        private void CheckEnableControlRig()
        {
			EnableControlRig(true);
        }


        private void EnableControlRig(bool enabled)
        {
            // Only direct children are toggled, not this object or deeper descendants.
            foreach (Transform t in transform)
            {
                t.gameObject.SetActive(enabled);
            }
        }
    }
}
