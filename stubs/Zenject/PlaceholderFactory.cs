// Stand-in for Zenject's PlaceholderFactory (Zenject); a plain replacement so the game's scripts run.
namespace Zenject
{
    /// <summary>Builds a new, injected TValue through the container at each Create.</summary>
    public class PlaceholderFactory<TValue>
    {
        [Inject]
        private DiContainer container = null;

        public virtual TValue Create()
        {
            return container.Instantiate<TValue>();
        }
    }
}
