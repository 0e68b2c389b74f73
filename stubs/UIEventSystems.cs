// Stand-in for the Unity engine's UI event system (UnityEngine.EventSystems): the EventSystem object,
// the input module the scripts add, pointer event data and the handler interfaces. Headless: no
// raycasts into the UI; the host delivers taps itself (Button.Press).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	/// <summary>Base of the UI behaviours.</summary>
	public abstract class UIBehaviour : MonoBehaviour
	{
		/// <summary>True while the behaviour is enabled and its object is active in the hierarchy.</summary>
		public virtual bool IsActive() {
			return isActiveAndEnabled;
		}
	}

	/// <summary>
	/// The scene's event system. As in Unity, an enabled EventSystem registers itself and
	/// EventSystem.current is the first one still enabled (null when there is none).
	/// </summary>
	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> s_Enabled = new List<EventSystem>();

		public static EventSystem current {
			get {
				s_Enabled.RemoveAll(e => e == null); // destroyed without OnDisable (EngineHost.Reset)
				return s_Enabled.Count > 0 ? s_Enabled[0] : null;
			}
		}

		/// <summary>Pixels a pointer must move before it counts as a drag.</summary>
		public int pixelDragThreshold = 10;

		/// <summary>The host's side: set while the pointer is over a UI object (nothing sets it by itself).</summary>
		public bool pointerOverGameObject;

		public bool IsPointerOverGameObject() {
			return pointerOverGameObject;
		}

		public bool IsPointerOverGameObject(int pointerId) {
			return pointerOverGameObject;
		}

		void OnEnable() {
			if (!s_Enabled.Contains(this))
				s_Enabled.Add(this);
		}

		void OnDisable() {
			s_Enabled.Remove(this);
		}
	}

	public abstract class BaseInputModule : UIBehaviour
	{
	}

	/// <summary>The standard mouse/touch module; input reaches the scripts through Input here.</summary>
	public class StandaloneInputModule : BaseInputModule
	{
	}

	public abstract class AbstractEventData
	{
	}

	public class BaseEventData : AbstractEventData
	{
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }

		public InputButton button;
	}

	public interface IEventSystemHandler
	{
	}

	public interface IPointerClickHandler : IEventSystemHandler
	{
	}
}
