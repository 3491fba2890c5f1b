/*
 * Keeps string-valued key/value pairs in a serializable list of ObjectKvp and hands them to the
 * UnityDictionary base through two conversions. The KeyValuePairs getter builds new
 * UnityKeyValuePair objects from the list on each read. The setter appends converted pairs to the
 * list, and SetKeyValuePair edits the list in place.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Soomla.Traceback;

namespace Soomla.Traceback
{
    /// <summary>
    /// A <code>UnityNameValuePair</code>, specifically, for string values.
    /// </summary>
    [Serializable]
    public sealed class ObjectKvp : UnityNameValuePair<string>
    {
        public ObjectKvp(string key, string value)
            : base(key, value)
        { }

        /// <summary>
        /// Public field that holds the stored string, and the Value property reads and writes it.
        /// </summary>
        public string value;

#pragma warning disable 108
        public override string Value
#pragma warning restore 108
        {
            get { return this.value; }
            set { this.value = value; }
        }
    }

    [Serializable]
    public class ObjectDictionary : UnityDictionary<string>
    {
        public List<ObjectKvp> values;

        /// <summary>
        /// Reading a null list first replaces it with an empty one, so the getter then returns an
        /// empty list.
        /// </summary>
        protected override List<UnityKeyValuePair<string, string>> KeyValuePairs
        {
            get
            {
                if (values == null)
                {
                    this.values = new List<ObjectKvp>();
                }

                List<UnityKeyValuePair<string, string>> kvps = new List<UnityKeyValuePair<string, string>>();

                foreach (ObjectKvp okvp in this.values)
                {
                    kvps.Add(ConvertOkvp(okvp));
                }

                return kvps;
            }

            // A null assignment resets the list to empty. Otherwise the pairs are appended after
            // the entries already there, without clearing them first.
            set
            {
                if (value == null)
                {
                    this.values = new List<ObjectKvp>();
                    return;
                }

                foreach (UnityKeyValuePair<string, string> ukvp in value)
                {
                    this.values.Add(ConvertUkvp(ukvp));
                }
            }
        }

        public ObjectKvp ConvertUkvp(UnityKeyValuePair<string, string> ukvp)
        {
            return new ObjectKvp(ukvp.Key, ukvp.Value);
        }

        public UnityKeyValuePair<string, string> ConvertOkvp(ObjectKvp okvp)
        {
            return new UnityKeyValuePair<string, string>(okvp.Key, okvp.Value);
        }

        protected override void SetKeyValuePair(string k, string v)
        {
            // Finds the first entry whose key is equal by string ==. A null v removes that entry;
            // any other value replaces it with a new ObjectKvp.
            int index = this.values.FindIndex(x => x.Key == k);
            if (index != -1)
            {
                if (v == null)
                {
                    this.values.RemoveAt(index);
                    return;
                }
                this.values[index] = new ObjectKvp(k, v);
            }
            else
            {
                this.values.Add(new ObjectKvp(k, v));
            }
        }
    }
}
