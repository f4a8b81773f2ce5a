using UnityEngine;

namespace DealOrNoDeal.UI
{
    /// <summary>
    /// The shared loading overlay; it sits on its own object and shows by activating it.
    /// </summary>
    public class BriefcaseLoading : MonoBehaviour
    {
        public void SetLoadingState(bool state)
        {
            gameObject.SetActive(state);
        }
    }
}
