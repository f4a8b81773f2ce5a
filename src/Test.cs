/*
 * An empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;

namespace DealOrNoDeal
{
    public class Test : MonoBehaviour
    {
        
    }
}
