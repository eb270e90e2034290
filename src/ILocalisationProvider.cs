public interface ILocalisationProvider
{
    string GetString(string path);
    string GetStringOrEmpty(string path);
    string GetStringDescription(string path);
    TorroNor.Neuron GetMetadata(string path, string data);
}
