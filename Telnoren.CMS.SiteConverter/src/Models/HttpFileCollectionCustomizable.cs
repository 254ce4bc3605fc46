/*
 * Gives a writable HttpFileCollectionBase, backed by the NameObjectCollectionBase storage that the
 * base type inherits. Files can be added, removed or copied from another collection. Every lookup,
 * index and count override reads that shared storage through the Base* helpers, so entries added
 * with AddFile are visible through all of them in insertion order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Telnoren.CMS.SiteConverter.Models
{
    public class HttpFileCollectionCustomizable : HttpFileCollectionBase
    {
        public HttpFileCollectionCustomizable()
        {
        }

        /// <summary>
        /// Copies every entry of the source collection by key, in the source's key order.
        /// </summary>
        public HttpFileCollectionCustomizable(HttpFileCollectionBase files)
        {
            foreach (var key in files.AllKeys)
            {
                AddFile(key, files[key]);
            }
        }

        public void AddFile(String key, HttpPostedFileBase file)
        {
            // BaseAdd doesn't reject an existing key. A duplicate key adds a second entry, and
            // lookup by name returns the first one.
            BaseAdd(key, file);
        }

        /// <summary>
        /// Reads each entry in index order into a typed array, then Array.CopyTo writes them into
        /// dest starting at index. dest must accept HttpPostedFileBase items and have room for
        /// Count items from that position.
        /// </summary>
        public override void CopyTo(Array dest, int index)
        {
            int count = this.Count;
            HttpPostedFileBase[] items = new HttpPostedFileBase[count];
            for (int i = 0; i < count; i++)
            {
                items[i] = Get(i);
            }
            items.CopyTo(dest, index);
        }

        public override HttpPostedFileBase Get(int index)
        {
            return (HttpPostedFileBase)BaseGet(index);
        }

        /// <summary>
        /// BaseGet by name returns null when no entry has that key.
        /// </summary>
        public override HttpPostedFileBase Get(string name)
        {
            return (HttpPostedFileBase)BaseGet(name);
        }

        public override string GetKey(int index)
        {
            return BaseGetKey(index);
        }

        public override string[] AllKeys
        {
            get
            {
                return BaseGetAllKeys();
            }
        }

        public override HttpPostedFileBase this[string name]
        {
            get
            {
                return Get(name);
            }
        }

        public override HttpPostedFileBase this[int index]
        {
            get
            {
                return Get(index);
            }
        }

        public void Remove(string key)
        {
            // BaseRemove drops every entry stored under the key, not just the first.
            BaseRemove(key);
        }
        public override int Count
        {
            get
            {
                // Counts the key array, which holds one key per entry, so duplicate keys are each
                // counted.
                return AllKeys.Count();
            }
        }
    }
}
