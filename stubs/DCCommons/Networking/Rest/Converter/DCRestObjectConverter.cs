// Stand-in for the maker's REST body converter contract (DCCommons.Networking.Rest.Converter); a plain replacement so the game's scripts run.
namespace DCCommons.Networking.Rest.Converter
{
    /// <summary>Turns reply text into objects and request objects into bytes.</summary>
    public interface DCRestObjectConverter
    {
        T ToObject<T>(string data);

        byte[] ToRawData(object obj);
    }
}
