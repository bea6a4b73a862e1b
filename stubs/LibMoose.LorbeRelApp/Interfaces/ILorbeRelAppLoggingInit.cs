// Stand-in for the analytics library: initialises event logging into the analytics database.
namespace LibMoose.LorbeRelApp.Interfaces
{
    public interface ILorbeRelAppLoggingInit
    {
        void Init(string databasePath, string appVersion, string appName, bool isProd);
    }
}
