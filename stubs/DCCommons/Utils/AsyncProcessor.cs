// Stand-in for the maker's AsyncProcessor (DCCommons.Utils); a plain replacement so the game's scripts run.
using UnityEngine;

namespace DCCommons.Utils
{
    /// <summary>A scene behaviour that plain classes use to run coroutines.</summary>
    public class AsyncProcessor : MonoBehaviour
    {
    }
}
