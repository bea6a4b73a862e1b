namespace LorbeRel.Service.RemoteConfig
{
    /// <summary>
    /// Provides functionality to etrieve and store local configuration values.
    /// </summary>
    public interface ILocalConfigManager
    {       
        /// <summary>
        /// Overwrites the previously stored config with the one passed in.
        /// </summary>
        void Write(ConfigResponse entity);
        /// <summary>
        /// Gets and decrypts latest config sent from remote server.
        /// </summary>
        /// <returns>Config if such exists. Null otherwise.</returns>
        ConfigResponse GetLocalConfig();
    }
}
