using System.Collections.Generic;
using OrderCentral.Xamarin.Domain.Models.Base;
using SQLite;

namespace OrderCentral.Xamarin.Domain.Models.Label
{
    /// <summary>
    /// Holds the confirmation for a label request, keyed by its OrderId.
    /// </summary>
    public class LabelOrderConfirmation : BaseConfirmation, IBaseEntity<string>
    {
        public LabelOrderConfirmation()
        {
            LabelConfirmations = new List<LabelRowConfirmation>();
        }

        [Ignore]
        public IList<LabelRowConfirmation> LabelConfirmations { get; set; }

        public string OrderId { get; set; }

        /// <summary>
        /// Mirrors OrderId and ignores writes, so a second confirmation with the same OrderId
        /// collides with the first.
        /// </summary>
        [PrimaryKey]
        public string Id { get { return OrderId; } set { } }
    }
}
