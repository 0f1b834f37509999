/*
 * Lists the managers and services that each part of the add-in reaches through one bootstrapper
 * object; LyncBootstrapper implements it and passes itself to the managers it builds in its
 * constructor.
 */
using LyncAddin;

namespace Framework
{
    /// <summary>
    /// What the add-in's parts reach through the bootstrapper.
    /// </summary>
    public interface IBootstrapper
    {
        ConfigurationDataManager ConfigurationDataManager { get; }
        ImageStore ImageStore { get; }
        LyncAddinContactManager ContactManager { get; }
        LyncAddinConversationManager ConversationManager { get; }
        LyncClientManager ClientManager { get; }
        PreferredDeviceManager PreferredDeviceManager { get; }
        LyncPresenceManager PresenceEventHandler { get; }
        FeaturePolicy FeaturePolicy { get; }
    }
}
