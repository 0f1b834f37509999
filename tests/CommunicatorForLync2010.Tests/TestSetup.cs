using System;
using System.IO;
using System.Reflection;
using CommonServiceLocator;
using Galdevia.UCA.Logger;
using Microsoft.Lync.Model;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CommunicatorForLync2010.Tests
{
    /// <summary>
    /// Sets up what the program sets up before the native layer runs: the container with the
    /// logger, a user config directory of the tests' own, and a stand-in client on this machine.
    /// </summary>
    public static class TestSetup
    {
        public const string SelfUri = "sip:me@example.com";

        static TestSetup()
        {
            string configHome = Path.Combine(Path.GetTempPath(), "CommunicatorForLync2010.Tests");
            if (Directory.Exists(configHome))
            {
                Directory.Delete(configHome, true);
            }
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
            LyncAddin.SingleInstanceManager.CreateContainer();
        }

        /// <summary>
        /// A signed-in stand-in client, set up as the one running on this machine.
        /// </summary>
        public static LyncClient StartClient()
        {
            LyncClient client = new LyncClient(SelfUri);
            LyncClient.SetClient(client);
            return client;
        }

        /// <summary>
        /// The program's own test bootstrapper, with the native layer wired to a new stand-in client.
        /// </summary>
        public static Lync2010Addin.LyncBootstrapper Boot(out LyncClient client)
        {
            client = StartClient();
            return Lync2010Addin.LyncBootstrapper.TestLyncBootstrapper();
        }

        /// <summary>
        /// Puts a part into the bootstrapper's field of that name, as ConstructAll does.
        /// </summary>
        public static void Place(LyncAddin.LyncBootstrapper bootstrapper, string field, object part)
        {
            Type type = bootstrapper.GetType();
            FieldInfo info = null;
            while (info == null)
            {
                info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic);
                type = type.BaseType;
            }
            info.SetValue(bootstrapper, part);
        }

        public static string LogFile
        {
            get { return ((FileLogger)ServiceLocator.Current.GetInstance<ILogger>()).LogFilePath; }
        }

        public static string ReadLog()
        {
            return File.Exists(LogFile) ? File.ReadAllText(LogFile) : String.Empty;
        }

        public static Contact NewContact(string uri, string displayName)
        {
            Contact contact = new Contact(uri);
            contact.SetContactInformation(ContactInformationType.DisplayName, displayName);
            return contact;
        }
    }
}
