// Stand-in for the Lync 2010 client SDK (Microsoft.Lync.Model.Group): plain in-memory contact groups.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Lync.Model.Group
{
    public class Group : IEnumerable<Contact>
    {
        private readonly List<Contact> contacts = new List<Contact>();

        public Group(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public void Add(Contact contact)
        {
            contacts.Add(contact);
        }

        public bool TryGetContact(string uri, out Contact contact)
        {
            foreach (Contact c in contacts)
            {
                if (string.Equals(c.Uri, uri, StringComparison.OrdinalIgnoreCase))
                {
                    contact = c;
                    return true;
                }
            }
            contact = null;
            return false;
        }

        public IEnumerator<Contact> GetEnumerator()
        {
            return contacts.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class GroupCollection : IEnumerable<Group>
    {
        private readonly List<Group> groups = new List<Group>();

        public int Count
        {
            get { return groups.Count; }
        }

        internal void Add(Group group)
        {
            groups.Add(group);
        }

        public IEnumerator<Group> GetEnumerator()
        {
            return groups.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
