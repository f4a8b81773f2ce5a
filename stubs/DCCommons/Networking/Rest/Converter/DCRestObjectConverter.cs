// Stand-in for the maker's REST body converter contract (DCCommons.Networking.Rest.Converter); a plain replacement so the game's scripts run.
namespace DCCommons.Networking.Rest.Converter
{
    /// <summary>Turns reply text into objects and request objects into text or bytes.</summary>
    public interface DCRestObjectConverter
    {
        T ToObject<T>(string data);

        string ToString(object obj);

        byte[] ToRawData(object obj);
    }
}
