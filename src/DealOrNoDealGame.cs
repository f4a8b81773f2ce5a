/*
 * Gets a FlowFactory by Zenject method injection and, on Start, builds and starts the main flow.
 */
using DealOrNoDeal.UI.Flow;
using UnityEngine;
using Zenject;

public class DealOrNoDealGame : MonoBehaviour {
    FlowFactory flowFactory;

    [Inject]
    void construct(FlowFactory flowFactory) {
        this.flowFactory = flowFactory;
    }

    void Start() {
        flowFactory.CreateMainFlow().Start();
    }
}
