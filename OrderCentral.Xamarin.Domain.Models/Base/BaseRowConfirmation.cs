/*
 * Shared fields for a confirmed line, including an Error flag that also turns on from Status.
 */
using System;
using SQLite;

namespace OrderCentral.Xamarin.Domain.Models.Base
{
    public abstract class BaseRowConfirmation
    {
        private bool error;

        public virtual bool Error
        {
            // True when Status is Error even if the flag was set false; setting false only clears
            // the stored flag.
            get { return Status == ConfirmationStatus.Error || error; }
            set { error = value; }
        }

        public string Message { get; set; }
        public ConfirmationStatus Status { get; set; }

        [NotNull]
        public virtual string ItemId { get; set; }

        public double Quantity { get; set; }

        [Ignore]
        public virtual Item Item { get; set; }

        public virtual DateTimeOffset? DeliveryDate { get; set; }
        public virtual int RowNumber { get; set; }
    }
}
