/*
 * Keeps a list of DialogExchange objects for protobuf storage, together with the path it was last
 * opened from or saved to. Open and Save pass through ConversationBase.DataHelpers and set
 * Filespec, and the lookups search the list linearly. CanAddExchange gates additions by rejecting
 * blank, cloned or duplicate Ids. Static helpers handle Ids that carry the "fpcoll:" prefix.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace MembershipModels.LorreZo
{
    [ProtoContract]
    public class DialogExchangeCollection
    {
        public const string _fromParentCollection = "fpcoll:";

        public DialogExchangeCollection()
        {
            this.Exchanges = new List<DialogExchange>();
        }

        [ProtoMember(1360)]
        public List<DialogExchange> Exchanges { get; set; }

        [ProtoIgnore]
        public string Filespec { get; set; }

        /// <summary>
        /// A non-blank argument replaces the stored Filespec and a blank one reuses it. With
        /// neither, the call throws ApplicationException before writing.
        /// </summary>
        public void Save(string filespec)
        {
            if (!string.IsNullOrWhiteSpace(filespec))
            {
                this.Filespec = filespec;
            }
            if (string.IsNullOrWhiteSpace(this.Filespec))
            {
                throw new ApplicationException("Missing filespec: DialogExchangeCollection.Save()");
            }

            ConversationBase.DataHelpers.ProtoBufSave<DialogExchangeCollection>(this.Filespec, this);
        }

        public static bool ResponseIdIsFromDialogExchange(string id)
        {
            if (id.StartsWith(_fromParentCollection))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Strips one leading prefix: "fpcoll:42" gives "42". An Id without the prefix is returned
        /// unchanged.
        /// </summary>
        public static string GetObjectRawId(string id)
        {
            if (id.StartsWith(_fromParentCollection))
            {
                return id.Substring(_fromParentCollection.Length);
            }
            return id;
        }

        /// <summary>
        /// Any failure while reading, such as a missing or unreadable file, yields null instead of
        /// an exception, so callers must check the result.
        /// </summary>
        public static DialogExchangeCollection Open(string filespec)
        {
            try
            {
                var collection = ConversationBase.DataHelpers.ProtoBufOpen<DialogExchangeCollection>(filespec);
                collection.Filespec = filespec;
                return collection;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the first exchange whose Id matches exactly and case-sensitively, or null for a
        /// blank id or no match. CanAddExchange ignores case, so this lookup is stricter than the
        /// duplicate check.
        /// </summary>
        public DialogExchange FindDialogExchange(string exchangeId)
        {
            if (!string.IsNullOrWhiteSpace(exchangeId))
            {
                foreach (DialogExchange exchange in this.Exchanges)
                {
                    if (exchange.Id.Equals(exchangeId))
                    {
                        return exchange;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same ordinal match as FindDialogExchange and returns the position, or -1.
        /// </summary>
        public int FindDialogExchangeIndex(string exchangeId)
        {
            if (!string.IsNullOrWhiteSpace(exchangeId))
            {
                int itemCount = this.Exchanges.Count;
                for (int i = 0; i < itemCount; i++)
                {
                    if (this.Exchanges[i].Id.Equals(exchangeId))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Checks run in order: blank Id, then any Id containing "Cloned", then a case-insensitive
        /// duplicate. msg explains the first failure and is empty on success. The method never adds
        /// the exchange itself.
        /// </summary>
        public bool CanAddExchange(DialogExchange exchange, out string msg)
        {
            if (string.IsNullOrWhiteSpace(exchange.Id))
            {
                msg = "Id cannot be empty or null";
                return false;
            }

            if (exchange.Id.Contains("Cloned"))
            {
                msg = "It is not permitted to add a Clone to the Exchanges collection.";
                return false;
            }

            foreach (DialogExchange existing in this.Exchanges)
            {
                if (StringsAreEqual(existing.Id, exchange.Id))
                {
                    msg = "A Dialog Exchange with the the Id of " + existing.Id + " already exists; it is not permitted to add an Eschange with a duplicate Id.";
                    return false;
                }
            }

            msg = string.Empty;
            return true;
        }

        /// <summary>
        /// Compares with current-culture case folding, so "Abc" and "aBC" are equal. A null str1
        /// makes the conditional call yield null, and null != false is true, so the result is true.
        /// A non-null str1 against a null str2 gives false.
        /// </summary>
        public static bool StringsAreEqual(string str1, string str2)
        {
            if (str1?.Equals(str2, StringComparison.CurrentCultureIgnoreCase) != false)
            {
                return true;
            }
            return false;
        }
    }
}
