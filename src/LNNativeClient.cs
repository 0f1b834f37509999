/*
 * Adapts the running Lync client to the add-in's native client interface. Every call fetches the
 * client again through GetClient, which turns a null client into an AddinException, so no client
 * reference is kept between calls. It reports sign-in and running state, reads the user's own URI
 * and phone numbers, opens instant message windows, and looks contacts up by URI or through a
 * time-limited global address list search. It also tells the LyncClientManager about sign-outs
 * when the client state changes. Many operations log and swallow failures and return false, null
 * or an empty number, but each broad catch rethrows OutOfMemoryException.
 */
using System;
using System.Runtime.InteropServices;
using Galdevia.UCA.Logger;
using CommonServiceLocator;
using Microsoft.Lync.Model;
using Microsoft.Lync.Model.Group;
using Microsoft.Lync.Model.Extensibility;
using System.Threading;
using System.Diagnostics;
using Framework;
using LyncAddin.LyncNativeInterfaces;
using LyncAddin;
using static LyncAddin.NativeAPI;
using ContactEndpointType = Microsoft.Lync.Model.ContactEndpointType;
using ContactInformationType = Microsoft.Lync.Model.ContactInformationType;

namespace Lync2010Addin
{
    public class LNNativeClient : ILNativeClient
    {
        private const String LOGTAG = "LNNativeClient: ";
        //timout for lync async searchs
        private const int MaxContactLookupTime = 4;
        private Framework.IBootstrapper myBootstrapper;
        /// <summary>
        /// Together with the flag below, this limits the ClientIsRunning log messages to one per
        /// instance for each of the two not-running exceptions; the flags are never reset.
        /// </summary>
        private bool clientNotFoundExceptionLogged = false;
        private bool ClientNotStartedByUserExceptionLogged = false;

        public LNNativeClient(Framework.IBootstrapper bootstrapper)
        {
            myBootstrapper = bootstrapper;
        }

        /// <summary>
        /// A null result is turned into an AddinException rather than returned; exceptions thrown
        /// by Lync's own GetClient pass through unchanged.
        /// </summary>
        private LyncClient GetClient()
        {
            LyncClient lyncClient = LyncClient.GetClient();
            if (lyncClient != null)
            {
                return lyncClient;
            }
            else
            {
                throw new AddinException("No Client available");
            }
        }
        #region Public Properties

        public String Uri
        {
            get { return GetClient().Uri; }
        }

        public String GetSelfWorkPhone
        {
            // Unlike GetMyPhoneNumber, this property catches no exception from the phone lookup.
            get { return GetClient().Self.GetPhone(ContactEndpointType.WorkPhone).Endpoint.Uri; }
        }

        public String GetSelfURI
        {
            get { return GetClient().Self.Contact.Uri; }
        }

        /// <summary>
        /// unsubscribe to native contact change events
        /// </summary>
        public void UnSubscribeToContactChangeEvents()
        {
            ILogger theLogger = ServiceLocator.Current.GetInstance<ILogger>();
            theLogger.Write(TraceEventType.Verbose, LOGTAG + "Unsubscribe to contact change events.");

            try
            {
                // Walks every contact in every group and passes a new LNContact wrapper for each
                // one to ContactUtils.
                foreach (Group group in GetClient().ContactManager.Groups)
                {
                    foreach (Contact contact in group)
                    {
                        ContactUtils.UnSubscribeToContactChangeEvents(
                            new LNContact(contact));
                    }
                }
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch
            {
                // Any other failure stops the walk and is only logged, so contacts after the
                // failing one are not unsubscribed.
                theLogger.Write(TraceEventType.Verbose, LOGTAG + "Unable to unsubscribe to contact change events - likely because Lync no longer available.");
            }
        }

        /// <summary>
        /// subscribe to native communicator life cycle events
        /// </summary>
        public void SubscribeToLifeCycleEvents()
        {
            ILogger theLogger = ServiceLocator.Current.GetInstance<ILogger>();
            theLogger.Write(TraceEventType.Verbose, LOGTAG + "SubscribeToLifeCycleEvents");
            // Each call adds the same handler again, so calling this twice without
            // UnSubscribeToLifeCycleEvents would deliver every state change twice.
            GetClient().StateChanged += new EventHandler<Microsoft.Lync.Model.ClientStateChangedEventArgs>(Client_StateChanged);
        }

        /// <summary>
        /// unsubscribe to native communicator life cycle events
        /// </summary>
        public void UnSubscribeToLifeCycleEvents()
        {
            // Removal goes through GetClient, so it throws if the client is already gone.
            GetClient().StateChanged -= Client_StateChanged;
        }

        private void Client_StateChanged(object sender, ClientStateChangedEventArgs e)
        {
            ILogger theLogger = ServiceLocator.Current.GetInstance<ILogger>();
            theLogger.Write(TraceEventType.Verbose, LOGTAG + "myCommunicator_StateChanged" +
                                    " oldState=" + e.OldState +
                                     " newState=" + e.NewState
                                );
            // SignedOut and ShuttingDown always trigger sign-out handling. A SigningIn that
            // follows SigningOut also triggers it unless it carries the suspended-mode status
            // code. Every other transition is only logged.
            switch (e.NewState)
            {
                case ClientState.Invalid:
                case ClientState.Initializing:
                case ClientState.Uninitialized:
                    break;
                case ClientState.SignedOut:
                case ClientState.ShuttingDown:
                    theLogger.Write(TraceEventType.Verbose, LOGTAG + "HandleClientSignedOut : new state event = " + e.ToString());
                    (myBootstrapper.ClientManager as LyncClientManager).HandleClientSignedOutEvent();
                    break;
                case ClientState.SigningOut:
                case ClientState.SignedIn:
                    break;
                case ClientState.SigningIn:
                    if (e.OldState == ClientState.SigningOut && e.NewState == ClientState.SigningIn)
                    {
                        // With that status code no sign-out is reported; instead the active
                        // preferred device provider, if one is set, is asked to handle the
                        // recovery, and with no active provider nothing else happens.
                        if (e.StatusCode == unchecked((int)0x80C80025))//APDE-1372 Recovering from suspended mode
                        {
                            theLogger.Write(TraceEventType.Verbose, LOGTAG + "HandleClientSignedOuting : skipping restart. Recover from suspended mode.");
                            if (myBootstrapper.PreferredDeviceManager.ActiveProvider != null)//the check needed as this condition is frequently met during CS 1000 break overs and for standard lync only activeprovider is required
                                myBootstrapper.PreferredDeviceManager.ActiveProvider.handleRecoverFromSuspendMode();
                        }
                        else
                        {
                            theLogger.Write(TraceEventType.Verbose, LOGTAG + "HandleClientSignedOut : new state event = " + e.ToString());
                            (myBootstrapper.ClientManager as LyncClientManager).HandleClientSignedOutEvent();
                        }
                    }
                    break;
            }
        }

        public Boolean ClientIsSignedIn
        {
            get
            {
                // Only the fully SignedIn state counts; SigningIn returns false here, although
                // IsClientSignBack treats it as true.
                return GetClient().State == ClientState.SignedIn;
            }
        }

        public Boolean ClientIsRunning
        {
            get
            {
                try
                {
                    // Calls LyncClient.GetClient directly rather than the GetClient wrapper, so
                    // the property returns true whenever that call does not throw, and the
                    // exceptions below arrive unwrapped.
                    LyncClient.GetClient();
                    return true;
                }
                catch (ClientNotFoundException)
                {
                    // Ignore
                    if (!clientNotFoundExceptionLogged)
                    {
                        ILogger theLogger = ServiceLocator.Current.GetInstance<ILogger>();
                        theLogger.Write(TraceEventType.Verbose, LOGTAG + "IsClientRunning: Client not found!");
                        clientNotFoundExceptionLogged = true;
                    }
                    return false;
                }
                catch (NotStartedByUserException)
                {
                    // Ignore
                    if (!ClientNotStartedByUserExceptionLogged)
                    {
                        ILogger theLogger = ServiceLocator.Current.GetInstance<ILogger>();
                        theLogger.Write(TraceEventType.Verbose, LOGTAG + "IsClientRunning: not started by user!");
                        ClientNotStartedByUserExceptionLogged = true;
                    }
                    return false;
                }
                catch (COMException comEx)
                {
                    // ErrorCode is a signed int, and the cast to UInt32 lets it compare against
                    // the unsigned hexadecimal HRESULT literals. For these three codes the COM
                    // instance is released, but any COM error still returns false.
                    UInt32 hResult = (UInt32)comEx.ErrorCode;
                    ILogger theLogger = ServiceLocator.Current.GetInstance<ILogger>();
                    theLogger.Write(TraceEventType.Verbose, LOGTAG + "IsClientRunning: got COM Exception !");
                    if (hResult == 0x80004005 ||      /* Unspecified failure */
                        hResult == 0x80040111 ||      /* Class not available */
                        hResult == 0x80080005)        /* Server execution failed */
                    {
                        ReleaseInstance();
                    }
                    return false;
                }
                catch (LyncClientException)
                {
                    ILogger theLogger = ServiceLocator.Current.GetInstance<ILogger>();
                    theLogger.Write(TraceEventType.Verbose, LOGTAG + "IsClientRunning: Lync Client cannot be detected. Possible reasons might be Lync Client is not running or has corrupt installation.!");
                    // Unlike the two client exceptions above, this one is logged every time and
                    // rethrown to the caller.
                    throw;
                }
                catch (OutOfMemoryException)
                {
                    throw;
                }
            }
        }

        //release Communicator COM instance
        public void ReleaseInstance()
        {
            try
            {
                // GetClient runs inside the try, so a missing client is logged and ignored here
                // just like a failed release.
                Marshal.ReleaseComObject(GetClient());
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception e)
            {
                ILogger theLogger = ServiceLocator.Current.GetInstance<ILogger>();
                theLogger.Write(TraceEventType.Verbose, LOGTAG + "release communicator instance failed: " + e.Message);
                //ignore release error
            }
        }
        #endregion

        #region Public Methods
        public Framework.Tel GetMyPhoneNumber(PhoneNumberType type)
        {
            if (string.IsNullOrEmpty(type.ToString()))
            {
                return Tel.EMPTY;                    
            }
            Tel tel;
            try
            {
                // The enum's name is lowercased and matched, so a member named Work selects the
                // WorkPhone endpoint, whose URI is wrapped in a TelURI; names with no case return
                // Tel.EMPTY.
                switch (type.ToString().ToLower())
                {
                    case "work":
                        tel = new TelURI(GetClient().Self.GetPhone(ContactEndpointType.WorkPhone).Endpoint.Uri);
                        break;
                    case "home":
                        tel = new TelURI(GetClient().Self.GetPhone(ContactEndpointType.HomePhone).Endpoint.Uri);
                        break;
                    case "mobile":
                        tel = new TelURI(GetClient().Self.GetPhone(ContactEndpointType.MobilePhone).Endpoint.Uri);
                        break;
                    case "other":
                        tel = new TelURI(GetClient().Self.GetPhone(ContactEndpointType.OtherPhone).Endpoint.Uri);
                        break;
                    case "voicemail":
                        tel = new TelURI(GetClient().Self.GetPhone(ContactEndpointType.VoiceMail).Endpoint.Uri);
                        break;
                    default:
                        tel = Tel.EMPTY;
                        break;
                }
            }
            catch (ItemNotFoundException)
            {
                // Only ItemNotFoundException is turned into Tel.EMPTY; other exceptions propagate
                // to the caller.
                tel = Tel.EMPTY;
            }
            return tel;
        }

        #endregion

        public void CreateConversationWindow(Framework.AddinURI contactUri, Framework.IConversation con)
        {
            string[] participantNames = new string[] { contactUri.Uri };

            // Starts an instant message conversation with the single URI and blocks in
            // EndStartConversation until Lync returns the window; no callback or state is passed.
            IAsyncResult asyncNewSessionResult = LyncClient.GetAutomation().BeginStartConversation(
                                                                    AutomationModalities.InstantMessage,
                                                                    participantNames, null, null, null);
            // End the start up process and assign the resulting conversation window to a variable..
            ConversationWindow newConversationWindow = LyncClient.GetAutomation().EndStartConversation(asyncNewSessionResult);

            // A supplied conversation is cast to LyncAddinConversation and given wrappers for both
            // the new window and its conversation; with null, the window is still opened.
            if (con != null)
            {
                (con as LyncAddinConversation).NativeConversationWindow = new LNConversationWindow(newConversationWindow);
                (con as LyncAddinConversation).NativeConversation = new LNConversation(newConversationWindow.Conversation);
            }
        }

        public ILContact GetContactByUri(String uri)
        {
            try
            {
                // Any failure, such as an unknown URI or no client, is logged and turned into
                // null, so callers must check for null.
                return new LNContact(GetClient().ContactManager.GetContactByUri(uri));
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception e)
            {
                ServiceLocator.Current.GetInstance<ILogger>().Write(TraceEventType.Verbose, e, LOGTAG + "ObtainNativeContact ");
                return null;
            }
        }

        public ILContact NativeContactSearch(Object searcValue, String searchField)
        {               
            // Dispatches on the runtime type: an AddinURI goes to the URI lookup, a string goes to
            // the address list search, and anything else, including null, returns null.
            if(searcValue is AddinURI)
            {
                AddinURI au = searcValue as AddinURI;
                return GetContactByUri(au.Uri);
            }
            else if (searcValue is String)
            {
                String searchData = searcValue as String;
                // Starts as the out-of-range value -1, and only the exact, case-sensitive name
                // "DisplayName" replaces it, so any other field name reaches BeginSearch as -1.
                SearchFields sField = (SearchFields)(-1);

                if (searchField.Equals("DisplayName"))
                    sField = SearchFields.DisplayName;

                return ObtainNativeContactBySearch(searchData, sField);
            }

            return null;
        }

        private ILContact ObtainNativeContactBySearch(String searchValue, SearchFields searchField)
        {
            // The search runs only after the global address list has synced; otherwise the
            // provider status is logged and null is returned.
            if (GetClient().ContactManager.GetSearchProviderStatus(SearchProviders.GlobalAddressList) == SearchProviderStatusType.SyncSucceeded)
            {
                //async Lookup Start 
                ServiceLocator.Current.GetInstance<ILogger>().Write(TraceEventType.Verbose, LOGTAG + "ObtainNativeContactBySearch. Start searching " + searchValue + " through lync in field " + searchField);
                // Asks for at most 10 results, includes contacts with no SIP or Tel URI, and
                // passes the search text as the async state so it can be read back from the
                // result.
                IAsyncResult searchAsyncResult = GetClient().ContactManager.BeginSearch(searchValue,
                    SearchProviders.GlobalAddressList, searchField, SearchOptions.IncludeContactsWithoutSipOrTelUri, 10, null, searchValue);

                //Wait synchronisly for result (timeout 4s)
                DateTime searchStart = DateTime.Now;
                // Polls every 100 ms for up to MaxContactLookupTime seconds while blocking the
                // calling thread; with the limit of 4, that is at most about 40 checks. If the
                // search is still running afterwards, EndSearch is never called and null is
                // returned.
                while ((DateTime.Now - searchStart).TotalSeconds < MaxContactLookupTime && searchAsyncResult.IsCompleted == false)
                {
                    Thread.Sleep(100);
                }


                // Lync Server has no AD (or AD_Port), therefore LyncClient.State=SigningIn and LyncClient.GetClient().ContactManager.State==SigningIn
                // No TCP connection is opened to fetch and download relevant Active Directory user information
                if (searchAsyncResult.IsCompleted)
                {
                    SearchResults results = GetClient().ContactManager.EndSearch(searchAsyncResult);
                    string expectedSearchResult = searchAsyncResult.AsyncState as string;

                    if (results != null && results.Contacts != null && results.Contacts.Count > 0)
                    {
                        // Returns the first result whose WorkPhone text exactly equals the search
                        // text, whatever field was searched. Contacts without a work phone are
                        // skipped, and if nothing matches, null is returned.
                        foreach (Contact contact in results.Contacts)
                        {
                            string workPhone = contact.GetContactInformation(ContactInformationType.WorkPhone) as string;
                            if (expectedSearchResult.Equals(searchValue) && workPhone != null && workPhone.Equals(expectedSearchResult))
                            {
                                return new LNContact(contact);
                            }
                        }
                    }
                }
            }
            else
            {
                ServiceLocator.Current.GetInstance<ILogger>().Write(TraceEventType.Verbose, LOGTAG +
                                                                    "ObtainNativeContactBySearch did not execute due to provider not ready. Provider state: "
                                                                    + GetClient().ContactManager.GetSearchProviderStatus(SearchProviders.GlobalAddressList));
            }
            return null;
        }

        #region Private Methodes

        //Is on sign back?
        public bool IsClientSignBack
        {
            get
            {
                try
                {
                    ILogger theLogger = ServiceLocator.Current.GetInstance<ILogger>();
                    theLogger.Write(TraceEventType.Verbose, LOGTAG + "communicator status " + GetClient().State);

                    // SigningIn counts as signed back alongside SignedIn, while Invalid,
                    // Uninitialized and the signing-out states give false, as does any failure.
                    // The state is read once for the log and again here, so the two readings can
                    // differ.
                    switch (GetClient().State)
                    {
                        case ClientState.Invalid:
                        case ClientState.Uninitialized:
                        case ClientState.SignedOut:
                        case ClientState.SigningOut:
                        case ClientState.ShuttingDown:
                            return false;
                        case ClientState.SigningIn:
                        case ClientState.SignedIn:
                            return true;
                        default:
                            return false;
                    }
                }
                catch (OutOfMemoryException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    ILogger theLogger = ServiceLocator.Current.GetInstance<ILogger>();
                    theLogger.Write(TraceEventType.Verbose, LOGTAG + "Check communicator status failed: " + e.Message);
                    return false;
                }
            }
        }
        #endregion

    }
}
