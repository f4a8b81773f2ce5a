/*
 * Turns pointer clicks on this object into an OnToggleClick event. AddListener and RemoveListener
 * subscribe to and unsubscribe from it.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DealOrNoDeal.UI
{
    public class ToggleClick : MonoBehaviour, IPointerClickHandler
    {
        public event Action OnToggleClick;

        public void OnPointerClick(PointerEventData eventData)
        {
            OnToggleClick?.Invoke();
        }

        public void AddListener(Action action)
        {
            OnToggleClick += action;
        }

        public void RemoveListener(Action action)
        {
            OnToggleClick -= action;
        }
    }
}
