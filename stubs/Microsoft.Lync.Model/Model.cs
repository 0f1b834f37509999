// Stand-in for the Lync 2010 client SDK (Microsoft.Lync.Model): a plain in-memory client.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Lync.Model.Extensibility;

namespace Microsoft.Lync.Model
{
    public class LyncClient
    {
        private static LyncClient current;
        private Automation automation;

        public LyncClient(string selfUri)
        {
            Self = new Self(new Contact(selfUri));
            ContactManager = new ContactManager(Self.Contact);
            ConversationManager = new Conversation.ConversationManager(Self.Contact);
            State = ClientState.SignedIn;
        }

        public event EventHandler<ClientStateChangedEventArgs> StateChanged;

        public string Uri
        {
            get { return Self.Contact.Uri; }
        }

        public Self Self { get; }

        public ContactManager ContactManager { get; }

        public Conversation.ConversationManager ConversationManager { get; }

        public ClientState State { get; private set; }

        /// <summary>Sets (or with null clears) the client running on this machine.</summary>
        public static void SetClient(LyncClient client)
        {
            current = client;
        }

        /// <summary>
        /// Returns whatever SetClient last stored, and throws ClientNotFoundException when nothing
        /// is stored. The SDK instead attaches to the Lync process running on the machine.
        /// </summary>
        public static LyncClient GetClient()
        {
            LyncClient client = current;
            if (client == null)
            {
                throw new ClientNotFoundException("No Lync client is running on this machine.");
            }
            return client;
        }

        public static Automation GetAutomation()
        {
            LyncClient client = GetClient();
            return client.automation ?? (client.automation = new Automation(client));
        }

        /// <summary>
        /// In this stub the state changes only through this method, which raises StateChanged on
        /// the calling thread. In the SDK the state follows sign-in and sign-out operations, and
        /// the event arrives later.
        /// </summary>
        public void ChangeState(ClientState newState, int statusCode)
        {
            ClientState oldState = State;
            State = newState;
            StateChanged?.Invoke(this, new ClientStateChangedEventArgs(oldState, newState, statusCode));
        }
    }

    public class ClientStateChangedEventArgs : EventArgs
    {
        public ClientStateChangedEventArgs(ClientState oldState, ClientState newState, int statusCode)
        {
            OldState = oldState;
            NewState = newState;
            StatusCode = statusCode;
        }

        public ClientState OldState { get; }

        public ClientState NewState { get; }

        public int StatusCode { get; }
    }

    public class Self
    {
        public Self(Contact contact)
        {
            Contact = contact;
        }

        public Contact Contact { get; }

        public Phone GetPhone(ContactEndpointType type)
        {
            var endpoints = Contact.GetContactInformation(ContactInformationType.ContactEndpoints) as IEnumerable<object>;
            if (endpoints != null)
            {
                foreach (object item in endpoints)
                {
                    var endpoint = item as ContactEndpoint;
                    if (endpoint != null && endpoint.Type == type)
                    {
                        return new Phone(endpoint);
                    }
                }
            }
            throw new ItemNotFoundException("No " + type + " endpoint for " + Contact.Uri + ".");
        }
    }

    public class Phone
    {
        public Phone(ContactEndpoint endpoint)
        {
            Endpoint = endpoint;
        }

        public ContactEndpoint Endpoint { get; }
    }

    public class ContactEndpoint
    {
        public ContactEndpoint(ContactEndpointType type, string uri)
        {
            Type = type;
            Uri = uri;
        }

        public ContactEndpointType Type { get; }

        public string Uri { get; }
    }

    public class LocaleString
    {
        public LocaleString(int localeId, string value)
        {
            LocaleId = localeId;
            Value = value;
        }

        public int LocaleId { get; }

        public string Value { get; }
    }

    public class Contact
    {
        private readonly Dictionary<ContactInformationType, object> information = new Dictionary<ContactInformationType, object>();

        public Contact(string uri)
        {
            Uri = uri;
        }

        public event EventHandler<ContactInformationChangedEventArgs> ContactInformationChanged;

        public string Uri { get; }

        /// <summary>
        /// The information of that type; null when it isn't set.
        /// </summary>
        public object GetContactInformation(ContactInformationType type)
        {
            object value;
            information.TryGetValue(type, out value);
            return value;
        }

        public IDictionary<ContactInformationType, object> GetContactInformation(IEnumerable<ContactInformationType> types)
        {
            var result = new Dictionary<ContactInformationType, object>();
            foreach (ContactInformationType type in types)
            {
                object value;
                if (information.TryGetValue(type, out value))
                {
                    result[type] = value;
                }
            }
            return result;
        }

        /// <summary>
        /// This setter exists only in the stub. It raises ContactInformationChanged at once for
        /// every key given, even one whose value is unchanged. In the SDK, contact information
        /// changes come from the server.
        /// </summary>
        public void SetContactInformation(ContactInformationType type, object value)
        {
            SetContactInformation(new Dictionary<ContactInformationType, object> { { type, value } });
        }

        public void SetContactInformation(IDictionary<ContactInformationType, object> values)
        {
            var changed = new List<ContactInformationType>();
            foreach (KeyValuePair<ContactInformationType, object> pair in values)
            {
                information[pair.Key] = pair.Value;
                changed.Add(pair.Key);
            }
            ContactInformationChanged?.Invoke(this, new ContactInformationChangedEventArgs(changed));
        }
    }

    public class ContactInformationChangedEventArgs : EventArgs
    {
        public ContactInformationChangedEventArgs(ICollection<ContactInformationType> changed)
        {
            ChangedContactInformation = changed;
        }

        public ICollection<ContactInformationType> ChangedContactInformation { get; }
    }

    public class ContactManager
    {
        private static readonly Dictionary<SearchFields, ContactInformationType> FieldTypes = new Dictionary<SearchFields, ContactInformationType>
        {
            { SearchFields.DisplayName, ContactInformationType.DisplayName },
            { SearchFields.FirstName, ContactInformationType.FirstName },
            { SearchFields.LastName, ContactInformationType.LastName }
        };

        private readonly Contact self;
        private readonly List<Contact> directoryContacts = new List<Contact>();
        private readonly Dictionary<SearchProviders, SearchProviderStatusType> providerStatus = new Dictionary<SearchProviders, SearchProviderStatusType>();

        public ContactManager(Contact self)
        {
            this.self = self;
        }

        public Group.GroupCollection Groups { get; } = new Group.GroupCollection();

        public Group.Group AddGroup(string name)
        {
            var group = new Group.Group(name);
            Groups.Add(group);
            return group;
        }

        /// <summary>Adds a contact known to the address list but in no group.</summary>
        public void AddDirectoryContact(Contact contact)
        {
            directoryContacts.Add(contact);
        }

        public Contact GetContactByUri(string uri)
        {
            foreach (Contact contact in new[] { self }.Concat(KnownContacts()))
            {
                if (string.Equals(contact.Uri, uri, StringComparison.OrdinalIgnoreCase))
                {
                    return contact;
                }
            }
            // A phone number resolves to the contact that has it as an endpoint.
            foreach (Contact contact in new[] { self }.Concat(KnownContacts()))
            {
                object endpoints;
                if (contact.GetContactInformation(new[] { ContactInformationType.ContactEndpoints }).TryGetValue(ContactInformationType.ContactEndpoints, out endpoints)
                    && ((IEnumerable<object>)endpoints).Cast<ContactEndpoint>().Any(e => string.Equals(e.Uri, uri, StringComparison.OrdinalIgnoreCase)))
                {
                    return contact;
                }
            }
            throw new ItemNotFoundException("No contact with uri " + uri + ".");
        }

        public void SetSearchProviderStatus(SearchProviders provider, SearchProviderStatusType status)
        {
            providerStatus[provider] = status;
        }

        public SearchProviderStatusType GetSearchProviderStatus(SearchProviders provider)
        {
            SearchProviderStatusType status;
            return providerStatus.TryGetValue(provider, out status) ? status : SearchProviderStatusType.NotSynced;
        }

        /// <summary>
        /// Searches the group and directory contacts whose information in the given fields contains
        /// the text (ignoring case); a fields value with unknown bits matches nothing. Completes at once.
        /// </summary>
        public IAsyncResult BeginSearch(string searchString, SearchProviders providers, SearchFields searchFields,
            SearchOptions searchOptions, uint maxResults, AsyncCallback callback, object state)
        {
            var types = new List<ContactInformationType>();
            bool known = (searchFields & ~(SearchFields.DisplayName | SearchFields.FirstName | SearchFields.LastName)) == 0;
            foreach (KeyValuePair<SearchFields, ContactInformationType> pair in FieldTypes)
            {
                if (known && (searchFields & pair.Key) != 0)
                {
                    types.Add(pair.Value);
                }
            }

            var found = new List<Contact>();
            foreach (Contact contact in KnownContacts())
            {
                if (found.Count >= maxResults)
                {
                    break;
                }
                foreach (object value in contact.GetContactInformation(types).Values)
                {
                    var text = value as string;
                    if (text != null && searchString != null && text.IndexOf(searchString, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        found.Add(contact);
                        break;
                    }
                }
            }
            return CompletedAsyncResult.Complete(new SearchResults(found), state, callback);
        }

        public SearchResults EndSearch(IAsyncResult asyncResult)
        {
            return (SearchResults)CompletedAsyncResult.End(asyncResult);
        }

        private List<Contact> KnownContacts()
        {
            return Groups.SelectMany(group => group).Concat(directoryContacts).Distinct().ToList();
        }
    }

    public class SearchResults
    {
        public SearchResults(IList<Contact> contacts)
        {
            Contacts = contacts;
        }

        public IList<Contact> Contacts { get; }
    }

    /// <summary>The result of an operation that completed when it began.</summary>
    internal sealed class CompletedAsyncResult : IAsyncResult
    {
        private readonly object value;
        private ManualResetEvent waitHandle;

        private CompletedAsyncResult(object value, object state)
        {
            this.value = value;
            AsyncState = state;
        }

        public object AsyncState { get; }

        public bool CompletedSynchronously
        {
            get { return true; }
        }

        public bool IsCompleted
        {
            get { return true; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get
            {
                return waitHandle ?? (waitHandle = new ManualResetEvent(true));
            }
        }

        /// <summary>
        /// Runs the callback on the calling thread before the Begin method returns, so
        /// CompletedSynchronously reads true. SDK operations complete later, usually on another
        /// thread.
        /// </summary>
        public static IAsyncResult Complete(object value, object state, AsyncCallback callback)
        {
            var result = new CompletedAsyncResult(value, state);
            callback?.Invoke(result);
            return result;
        }

        public static object End(IAsyncResult asyncResult)
        {
            var result = asyncResult as CompletedAsyncResult;
            if (result == null)
            {
                throw new ArgumentException("Not a result of this client.", "asyncResult");
            }
            return result.value;
        }
    }

    public class LyncClientException : Exception
    {
        public LyncClientException(string message)
            : base(message)
        {
        }
    }

    public class ClientNotFoundException : LyncClientException
    {
        public ClientNotFoundException(string message)
            : base(message)
        {
        }
    }

    public class NotStartedByUserException : LyncClientException
    {
        public NotStartedByUserException(string message)
            : base(message)
        {
        }
    }

    public class ItemNotFoundException : LyncClientException
    {
        public ItemNotFoundException(string message)
            : base(message)
        {
        }
    }
}
