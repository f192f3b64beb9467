/*
 * A message exchanged with the server, with content-based equality so that instances from separate
 * fetches compare equal when their identifying and content fields match. Equals ignores Creator,
 * StoreId, AvailableToUTC, CreatedUTC and ReadReceipt. GetHashCode also leaves out UpdatedUTC.
 */
#region Usings

using System;
using Newtonsoft.Json;

#endregion

namespace OrderCentral.Xamarin.DataAccess.Dtos
{
    /// <summary>
    /// DTO över meddelande i kommunikationen mellan server och klient
    /// </summary>
    public class MessageDto : IEquatable<MessageDto>
    {
        #region Properties

        /// <summary>
        /// Appears as lowercase "id" in JSON.
        /// </summary>
        [JsonProperty("id")]
        public string MessageId { get; set; }
        public int Type { get; set; }
        public int SubType { get; set; }
        public string Creator { get; set; }
        public string Sender { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string StoreId { get; set; }
        public string Data { get; set; }
        /// <summary>
        /// DateTimeOffset equality compares instants, so the same moment written with different
        /// offsets counts as equal.
        /// </summary>
        public DateTimeOffset AvailableFromUTC { get; set; }
        public DateTimeOffset AvailableToUTC { get; set; }
        public DateTimeOffset CreatedUTC { get; set; }
        public DateTimeOffset? UpdatedUTC { get; set; }
        public bool ReadReceipt { get; set; }

        #endregion

        #region Comparing logic

        /// <summary>
        /// Returns false for null and true for the same reference; otherwise the fields are
        /// compared one by one.
        /// </summary>
        public bool Equals(MessageDto other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Each string has null replaced by String.Empty before an ordinal comparison.
            return (String.Equals(MessageId ?? String.Empty, other.MessageId ?? String.Empty))
                && (Type.Equals(other.Type))
                && (SubType.Equals(other.SubType))
                && (String.Equals(Sender ?? String.Empty, other.Sender ?? String.Empty))
                && (String.Equals(Title ?? String.Empty, other.Title ?? String.Empty))
                && (String.Equals(Text ?? String.Empty, other.Text ?? String.Empty))
                && (String.Equals(Data ?? String.Empty, other.Data ?? String.Empty))
                && (AvailableFromUTC.Equals(other.AvailableFromUTC))
                && (UpdatedUTC.Equals(other.UpdatedUTC));
        }

        /// <summary>
        /// XORs the hashes of the compared fields, with a null string hashed as an empty one, as
        /// Equals compares it.
        /// </summary>
        public override int GetHashCode()
        {
            var hashMessageId = (MessageId ?? String.Empty).GetHashCode();
            var hashType = Type.GetHashCode();
            var hashSubType = SubType.GetHashCode();
            var hashSender = (Sender ?? String.Empty).GetHashCode();
            var hashTitle = (Title ?? String.Empty).GetHashCode();
            var hashText = (Text ?? String.Empty).GetHashCode();
            var hashData = (Data ?? String.Empty).GetHashCode();
            var hashAvailableFromUTC = AvailableFromUTC.GetHashCode();
            // Int fields hash to their own value, so Type 2 and SubType 3 contribute 2 ^ 3 = 1 to
            // the result.
            return hashMessageId ^ hashType ^ hashSubType
                                   ^ hashSender ^ hashTitle
                                   ^ hashText ^ hashData
                                   ^ hashAvailableFromUTC;
        }

        #endregion
    }
}
