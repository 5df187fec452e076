// Stand-in for UnityEngine.EventSystems.EventSystem, written from the game's calls.
namespace UnityEngine.EventSystems
{
    // The last EventSystem enabled is current; disabling it keeps it current but turns UI events off.
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

        void OnEnable() { current = this; }
    }
}
