using Lync2010Addin;
using LyncAddin;
using Microsoft.Lync.Model;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CommunicatorForLync2010.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void Boot()
        {
            LyncAddin.SingleInstanceManager.CreateContainer();
            LyncClient client = new LyncClient("sip:me@example.com");
            LyncClient.SetClient(client);
            var b = Lync2010Addin.LyncBootstrapper.TestLyncBootstrapper();
            Assert.Equal("sip:me@example.com", NativeAPI.GetNativeClient.GetSelfURI);
        }
    }
}
